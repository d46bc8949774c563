/*
 * Builds an HttpClient on start. Pressing an on-screen button sends an echo request, and its reply
 * callback sends the same request a second time. Send returns a routine that runs only once passed
 * to StartCoroutine. The second send starts inside the first reply's callback, so the two round
 * trips run one after the other.
 */
using UnityEngine;
using GX;

public class HttpTest : MonoBehaviour
{
    void Start()
    {
        HTTP = new HttpClient
        {
            LoginUrl = "http://server.login.example:7000/httplogin",
            GameID = 306,
            ZoneID = 301,
        };
    }

    public HttpClient HTTP
    {
        get;
        private set;
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(100, 100, 100, 40), "TEST"))
        {
            var request = new HttpRequest("echo", null);
            request["message"] = "hello world";
            var ret = HTTP.Send(request, (reply) =>
            {
                Debug.Log("1st return: " + reply);
                // The same request object, with its message field already set, is sent again.
                var r = HTTP.Send(request, (reply2) =>
                {
                    Debug.Log("2nd return: "+reply2);
                    Debug.Log(string.Format("Error={0}: {1}", reply2.IsError, reply2.Data<string>("message")));
                    Debug.Log("<color=green>OK</color>");
                });
                StartCoroutine(r);
            });
            StartCoroutine(ret);
        }

    }

}
