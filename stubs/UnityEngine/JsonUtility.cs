// Stand-in for Unity's UnityEngine.JsonUtility: JSON over an object's public fields (properties are left out).
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static JsonSerializerOptions Options(bool pretty)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object)
                    return;
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                    if (!(info.Properties[i].AttributeProvider is FieldInfo))
                        info.Properties.RemoveAt(i);
            });
            // Only public fields are written here, while Unity's JsonUtility also writes private
            // fields marked SerializeField.
            return new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty, TypeInfoResolver = resolver };
        }

        private static readonly JsonSerializerOptions myCompact = Options(false);
        private static readonly JsonSerializerOptions myPretty = Options(true);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? myPretty : myCompact);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, myCompact);
    }
}
