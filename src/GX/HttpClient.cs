using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GX
{
    /// <summary>
    /// Talks to the game server: each request is a POST of
    /// {"gameid":..,"zoneid":..,"uid":"..","cmd":"<name>","data":{..}} to LoginUrl. The uid that the
    /// first reply gives is kept in the saved data and sent with every later request, in later
    /// starts too.
    /// </summary>
    public class HttpClient
    {
        const string UidKey = "GX.HttpClient.Uid";

        public string LoginUrl { get; set; }
        public int GameID { get; set; }
        public int ZoneID { get; set; }

        public string Uid
        {
            get { return PlayerPrefs.GetString(UidKey); }
            private set
            {
                PlayerPrefs.SetString(UidKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// The request goes out when the coroutine starts; callback, if any, gets the reply.
        /// </summary>
        public IEnumerator Send(HttpRequest request, Action<GALLERA.HttpResponse> callback)
        {
            var body = new Dictionary<string, object>
            {
                { "gameid", GameID },
                { "zoneid", ZoneID },
                { "uid", Uid ?? "" },
                { "cmd", request.Name },
                { "data", request.Data },
            };
            var www = new WWW(LoginUrl, Encoding.UTF8.GetBytes(Json.Serialize(body)));
            yield return www;
            var response = new GALLERA.HttpResponse(www.error == null ? www.text : null);
            if (string.IsNullOrEmpty(Uid) && !string.IsNullOrEmpty(response.Uid))
                Uid = response.Uid;
            if (callback != null)
                callback(response);
        }
    }
}
