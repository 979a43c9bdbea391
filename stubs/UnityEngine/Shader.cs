// Stands in for Unity's UnityEngine.Shader: a named shader; Find gives one object per name (nothing is compiled or drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> ourShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ourPropertyIds = new Dictionary<string, int>();

        private Shader() { }

        public static Shader Find(string name)
        {
            if (!ourShaders.TryGetValue(name, out Shader shader) || !shader)
                ourShaders[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>One number per property name, for the Material setters.</summary>
        public static int PropertyToID(string name)
        {
            if (!ourPropertyIds.TryGetValue(name, out int id))
                ourPropertyIds[name] = id = ourPropertyIds.Count + 1;
            return id;
        }
    }
}
