using JsonFx.Json;

namespace GX
{
    /// <summary>JSON for tables and saved data, over JsonFx.</summary>
    public static class Json
    {
        public static string Serialize(object value)
        {
            return JsonWriter.Serialize(value);
        }

        public static T Deserialize<T>(string text)
        {
            return new JsonReader(text).Deserialize<T>();
        }
    }
}
