// Stand-in for the Prime31 JSON helper (Prime31.Json), written for running the game outside the app store; it hands on to System.Text.Json.
using System.Text.Json;
using UnityEngine;

namespace Prime31 {
    public static class Json {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        public static string jsonEncode(object obj) {
            return obj == null ? "null" : JsonSerializer.Serialize(obj, obj.GetType(), _options);
        }

        /// <summary>Reads a T from the JSON (from its rootElement member when one is named); malformed input gives default(T).</summary>
        public static T decode<T>(string json, string rootElement = null) {
            try {
                if (string.IsNullOrEmpty(rootElement)) return JsonSerializer.Deserialize<T>(json, _options);
                using (var doc = JsonDocument.Parse(json)) {
                    if (!doc.RootElement.TryGetProperty(rootElement, out var e)) return default(T);
                    return e.Deserialize<T>(_options);
                }
            } catch (JsonException e) {
                Debug.LogError("Json.decode: " + e.Message);
                return default(T);
            }
        }
    }
}
