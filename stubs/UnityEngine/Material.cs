// Stands in for Unity's UnityEngine.Material: a shader with its property values, held; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> myProperties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            myProperties = new Dictionary<string, object>(source.myProperties);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(string name, float value) => myProperties[name] = value;
        public void SetInt(string name, int value) => myProperties[name] = (float)value;
        public void SetColor(string name, Color value) => myProperties[name] = value;
        public void SetVector(string name, Vector4 value) => myProperties[name] = value;
        public void SetTexture(string name, Texture value) => myProperties[name] = value;

        public float GetFloat(string name) => myProperties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public int GetInt(string name) => (int)GetFloat(name);
        public Color GetColor(string name) => myProperties.TryGetValue(name, out object v) && v is Color c ? c : default;
        public Texture GetTexture(string name) => myProperties.TryGetValue(name, out object v) ? v as Texture : null;
    }
}
