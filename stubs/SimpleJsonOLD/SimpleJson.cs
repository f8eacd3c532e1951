// Stand-in for SimpleJson (the older JSON serialiser, namespace SimpleJsonOLD): serialising and
// deserialising handed on to System.Text.Json.
using System;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJsonOLD
{
    public static partial class SimpleJson
    {
        // Plain output: characters such as '+' in base64 text stay as they are.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string SerializeObject(object json) => JsonSerializer.Serialize(json, json?.GetType() ?? typeof(object), options);

        public static object DeserializeObject(string json, Type type) => JsonSerializer.Deserialize(json, type, options);

        public static T DeserializeObject<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
