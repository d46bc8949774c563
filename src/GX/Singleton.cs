using UnityEngine;

namespace GX
{
    /// <summary>
    /// A MonoBehaviour that exists once: Instance creates its GameObject, named after the type, on
    /// first use and keeps it across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<T>();
                }
                return s_instance;
            }
        }
    }
}
