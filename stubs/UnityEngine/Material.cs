// Stands in for Unity's UnityEngine.Material: a shader with its property values (by name or Shader.PropertyToID), held; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, object> myProperties = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            myProperties = new Dictionary<int, object>(source.myProperties);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(int nameID, float value) => myProperties[nameID] = value;
        public void SetInt(int nameID, int value) => myProperties[nameID] = (float)value;
        public void SetColor(int nameID, Color value) => myProperties[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => myProperties[nameID] = value;
        public void SetVectorArray(int nameID, Vector4[] values) => myProperties[nameID] = values.Clone();
        public void SetTexture(int nameID, Texture value) => myProperties[nameID] = value;

        /// <summary>
        /// A property that was never set reads as default here, while a Unity material starts out
        /// with its shader's default values.
        /// </summary>
        public Color GetColor(int nameID) => myProperties.TryGetValue(nameID, out object v) && v is Color c ? c : default;
        public Texture GetTexture(int nameID) => myProperties.TryGetValue(nameID, out object v) ? v as Texture : null;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
    }
}
