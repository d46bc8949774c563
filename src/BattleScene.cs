/*
 * Finds three child objects under this transform when Start runs and keeps them in static fields,
 * which stay null until then.
 */
using UnityEngine;

public class BattleScene : MonoBehaviour {

    public static string Name { 
        get { 
           return (typeof(BattleScene).ToString());
        } 
    }
		
	void Start(){
		FindStopWindow = transform.Find("StopWindow(Clone)").gameObject;
		LowCullMask = transform.Find("LowCullMask").gameObject;
		HighCullMask = transform.Find("HighCullMask").gameObject;
	}
	
	public static GameObject FindStopWindow;
	public static GameObject LowCullMask;
	public static GameObject HighCullMask;
	
}
