/*
 * Binds a rain shader that takes no settings from this class; updateShader is empty, and
 * serialization saves and restores just the base state.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects {
    [ExecuteInEditMode]
    public class RainEffect : BaseCameraEffect {

            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Other/RainShader");
        }

        public override void updateShader() {
           
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
         
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            base._unSerializeImpl(serializer,false);

            // Runs onCreated only when callout is set, after the base restore was called with
            // false.
            if (callout) onCreated();
        }
        

        #endregion
    }
}
