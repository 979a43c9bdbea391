using ni.serialization;
using UnityEngine;

namespace ni.camera.effects.queue
{
    /// <summary>
    ///     A camera's post effect: the shader its subclass names on waking, and the material that
    ///     carries the effect's parameters to that shader (updateShader). Nothing is drawn here.
    /// </summary>
    public abstract class BaseCameraEffect : MonoBehaviour
    {
        private Shader myShader;
        private Material myMaterial;

        /// <summary>The effect's shader; a new one gets a fresh material.</summary>
        public Shader shader
        {
            get { return myShader; }
            set
            {
                myShader = value;
                myMaterial = null;
            }
        }

        public Material material
        {
            get { return myMaterial ?? (myMaterial = new Material(myShader)); }
        }

        /// <summary>Names the effect's shader.</summary>
        public abstract void updateOnAwake();

        /// <summary>Hands the effect's parameters to its material.</summary>
        public abstract void updateShader();

        private void Awake()
        {
            updateOnAwake();
        }

        /// <summary>The effect's parameters were loaded: they go to the material.</summary>
        protected void onCreated()
        {
            updateShader();
        }

        public void destroy()
        {
            Destroy(this);
        }

        public virtual void serialize(JsonSerializer serializer)
        {
            serializer.add("enabled", enabled);
        }

        protected virtual void _unSerializeImpl(JsonSerializer serializer, bool callout)
        {
            enabled = serializer.getBool("enabled", true);
            if (callout) onCreated();
        }
    }
}
