// Stand-in for JsonFx.Json (JsonReader, JsonReaderSettings, JsonConverter, JsonWriter): the
// parsing and writing are handed on to Newtonsoft.Json. Untyped values come back as
// Dictionary<string, object>, object[], string, int (long when too big), double or bool.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public abstract class JsonConverter
    {
        public abstract bool CanConvert(Type type);
        public abstract object ReadJson(Type type, Dictionary<string, object> values);
        public abstract Dictionary<string, object> WriteJson(Type type, object value);
    }

    public class JsonReaderSettings
    {
        internal readonly List<JsonConverter> converters = new List<JsonConverter>();
        public void AddTypeConverter(JsonConverter converter) { converters.Add(converter); }
    }

    public class JsonReader
    {
        readonly string input;
        readonly JsonReaderSettings settings;

        public JsonReader(string input) : this(input, new JsonReaderSettings()) { }
        public JsonReader(string input, JsonReaderSettings settings) { this.input = input; this.settings = settings; }

        public object Deserialize() { return Untyped(JToken.Parse(input)); }

        public T Deserialize<T>()
        {
            if (typeof(T) == typeof(object)) return (T)Deserialize();
            var serializer = new JsonSerializer();
            foreach (var c in settings.converters) serializer.Converters.Add(new Adapter(c));
            return JToken.Parse(input).ToObject<T>(serializer);
        }

        internal static object Untyped(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Untyped(p.Value));
                case JTokenType.Array: return token.Select(Untyped).ToArray();
                case JTokenType.Integer:
                    var l = token.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: return null;
                default: return token.ToString();
            }
        }

        class Adapter : Newtonsoft.Json.JsonConverter
        {
            readonly JsonConverter converter;
            public Adapter(JsonConverter converter) { this.converter = converter; }
            public override bool CanConvert(Type objectType) { return converter.CanConvert(objectType); }

            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return converter.ReadJson(objectType, (Dictionary<string, object>)Untyped(JToken.Load(reader)));
            }

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, converter.WriteJson(value.GetType(), value));
            }
        }
    }

    public static class JsonWriter
    {
        public static string Serialize(object value) { return JsonConvert.SerializeObject(value); }
    }
}
