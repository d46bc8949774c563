// Stand-in for Unity's components and services that hold state only (audio, animation, camera,
// renderers, textures, collider), for PlayerPrefs (kept in one JSON file), Resources (the JSON
// tables copied beside the assembly), WWW (a real POST through System.Net.Http, so the standard
// http_proxy setting applies, and SSL_CERT_FILE names the authorities trusted for https) and the
// Android bridge. The bridge stands in for the billing service: a payment is always answered
// unpaid, "<productId>:false" sent to Global.ShopReturn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Animation : Behaviour
    {
        public string playing;
        public bool Play(string name) { playing = name; return true; }
    }

    public class Animator : Behaviour
    {
        public string playing;
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void Play(string name) { playing = name; }
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public class Camera : Behaviour
    {
        public float aspect = (float)Screen.width / Screen.height;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 1f;
        public static Camera main { get { var go = GameObject.FindWithTag("MainCamera"); return go == null ? null : go.camera; } }

        /// <summary>Orthographic projection onto this camera's part of the screen, in pixels.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            return new Vector3(rect.x * Screen.width + ((p.x - c.x) / (orthographicSize * aspect) + 1) / 2 * w,
                rect.y * Screen.height + ((p.y - c.y) / orthographicSize + 1) / 2 * h, p.z - c.z);
        }
    }

    public class Material : Object
    {
        public int renderQueue = 2000;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class Sprite : Object { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }
    public class Texture : Object { }
    public class BoxCollider : Component { public Vector3 center; }
    public class TextAsset : Object { public string text; }

    public static class Resources
    {
        /// <summary>A TextAsset read from Resources/&lt;path&gt;.json beside the assembly, or null.</summary>
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } : null;
        }
    }

    public static class PlayerPrefs
    {
        static string s_path = "PlayerPrefs.json";
        static Dictionary<string, object> s_values;

        /// <summary>The file the preferences live in; a relative path is in the working folder.</summary>
        public static string FilePath { get { return s_path; } set { s_path = value; s_values = null; } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(s_path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(s_path)) : new Dictionary<string, object>();
                return s_values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllText(s_path, JsonConvert.SerializeObject(Values)); }
    }

    public class WWW
    {
        static readonly Dictionary<string, System.Net.Http.HttpClient> s_clients = new Dictionary<string, System.Net.Http.HttpClient>();
        internal readonly Task task;
        internal bool delivered;
        public string error { get; private set; }
        public string text { get; private set; }
        /// <summary>True once the host has waited for the answer (see Engine.AwaitRequests).</summary>
        public bool isDone { get { return delivered; } }

        public WWW(string url, byte[] postData)
        {
            task = Post(url, postData);
            lock (Engine.requests) Engine.requests.Add(this);
        }

        /// <summary>
        /// A client for the http_proxy and SSL_CERT_FILE settings as they are now (read on every
        /// request). SSL_CERT_FILE, as for OpenSSL, names the authorities that https certificates
        /// must chain to, in place of the machine's own.
        /// </summary>
        static System.Net.Http.HttpClient Client()
        {
            var proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
            var authorities = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            var pem = File.Exists(authorities) ? File.ReadAllText(authorities) : "";
            lock (s_clients)
            {
                System.Net.Http.HttpClient client;
                if (!s_clients.TryGetValue(proxy + pem, out client))
                {
                    var handler = new System.Net.Http.SocketsHttpHandler { UseProxy = proxy != "", Proxy = proxy == "" ? null : new System.Net.WebProxy(proxy) };
                    if (pem != "")
                    {
                        var policy = new X509ChainPolicy { TrustMode = X509ChainTrustMode.CustomRootTrust, RevocationMode = X509RevocationMode.NoCheck };
                        policy.CustomTrustStore.ImportFromPem(pem);
                        handler.SslOptions.CertificateChainPolicy = policy;
                    }
                    s_clients[proxy + pem] = client = new System.Net.Http.HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                }
                return client;
            }
        }

        async Task Post(string url, byte[] postData)
        {
            try
            {
                var reply = await Client().PostAsync(url, new System.Net.Http.ByteArrayContent(postData)).ConfigureAwait(false);
                text = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = "";
                error = e.Message;
            }
        }
    }

    public static partial class Engine
    {
        internal static readonly List<WWW> requests = new List<WWW>();

        /// <summary>
        /// Blocks until every WWW request in flight has its answer (or the timeout passes) and hands
        /// the answers to the game: a reply reaches the game only while time passes.
        /// </summary>
        public static void AwaitRequests(TimeSpan timeout)
        {
            WWW[] open;
            lock (requests) { open = requests.ToArray(); requests.Clear(); }
            if (open.Length > 0) Task.WaitAll(open.Select(w => w.task).ToArray(), timeout);
            foreach (var w in open)
                if (w.task.IsCompleted) w.delivered = true;
                else lock (requests) requests.Add(w);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T GetStatic<T>(string fieldName) { return (T)Activator.CreateInstance(typeof(T), fieldName, new object[0]); }

        /// <summary>The activity's "Payment" call: the billing stand-in answers unpaid, as UnitySendMessage would.</summary>
        public void Call(string methodName, params object[] args)
        {
            if (methodName != "Payment") return;
            var receiver = GameObject.Find("Global");
            if (receiver != null) receiver.SendMessage("ShopReturn", args[0] + ":false");
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
