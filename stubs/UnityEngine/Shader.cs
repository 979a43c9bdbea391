// Stands in for Unity's UnityEngine.Shader: a named shader; Find gives one object per name (nothing is compiled or drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> myShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> myPropertyIds = new Dictionary<string, int>();

        private Shader() { }

        public static Shader Find(string name)
        {
            if (!myShaders.TryGetValue(name, out Shader shader) || !shader)
                myShaders[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>One number per property name, for the Material setters.</summary>
        public static int PropertyToID(string name)
        {
            if (!myPropertyIds.TryGetValue(name, out int id))
                myPropertyIds[name] = id = myPropertyIds.Count + 1;
            return id;
        }
    }
}
