/*
 * Wraps one reply: the constructor parses the text once into a dictionary, and the members then
 * answer the error check, the uid and the data lookups from it, while ToString gives back the raw
 * text.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace GALLERA
{
    /// <summary>
    /// The server's reply {"errno":0,"uid":"...","data":{...}}; no answer or errno other than 0 is
    /// an error.
    /// </summary>
    public class HttpResponse
    {
        readonly string text;
        readonly Dictionary<string, object> reply;

        public HttpResponse(string text)
        {
            this.text = text ?? "";
            // Malformed JSON, or JSON that is not an object at the top level, leaves reply null,
            // which IsError reports as an error.
            try { reply = string.IsNullOrEmpty(text) ? null : new JsonReader(text).Deserialize() as Dictionary<string, object>; }
            catch (Exception) { reply = null; }
        }

        public bool IsError
        {
            get { return reply == null || !reply.ContainsKey("errno") || !Equals(reply["errno"], 0); }
        }

        public string Uid
        {
            get { return reply != null && reply.ContainsKey("uid") ? reply["uid"] as string : null; }
        }

        public object Data(string key)
        {
            object data, value;
            if (reply == null || !reply.TryGetValue("data", out data)) return null;
            var values = data as Dictionary<string, object>;
            return values != null && values.TryGetValue(key, out value) ? value : null;
        }

        public T Data<T>(string key)
        {
            var value = Data(key);
            if (value == null) return default(T);
            // Values of another type go through Convert.ChangeType, which throws when no
            // conversion exists.
            return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
        }

        public override string ToString()
        {
            return text;
        }
    }
}
