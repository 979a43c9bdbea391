/*
 * Feeds a ghost shader with five floats: iterations, radius, time scale, shadow brightness and
 * brightness go to the material in updateShader and through serialize and _unSerializeImpl under
 * identical keys. The keys written and read must stay matched for a restore to find each value.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class GhostEffect : BaseCameraEffect {
     
        /// <summary>
        /// A float because it is passed with SetFloat; a fractional count reaches the shader
        /// unchanged.
        /// </summary>
        public float _Iterations = 10;
        public float _Radius = 0.01f;
        public float _TimeScale = 0.1f;
        public float _ShadowBrightness = 500;
        public float _Brightness = 0.5f;
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Other/GhostShader");
        }

        public override void updateShader() {
            material.SetFloat("_Iterations", _Iterations);
            material.SetFloat("_Radius", _Radius);
            material.SetFloat("_TimeScale", _TimeScale);
            material.SetFloat("_ShadowBrightness", _ShadowBrightness);
            material.SetFloat("_Brightness", _Brightness);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_Iterations", _Iterations);
            serializer.add("_Radius", _Radius);
            serializer.add("_TimeScale", _TimeScale);
            serializer.add("_ShadowBrightness", _ShadowBrightness);
            serializer.add("_Brightness", _Brightness);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // The base restore gets false so onCreated is not triggered before these five fields
            // are read.
            base._unSerializeImpl(serializer,false);
            _Iterations = serializer.getFloat("_Iterations");
            _Radius  = serializer.getFloat("_Radius");
            _TimeScale = serializer.getFloat("_TimeScale");
            _ShadowBrightness = serializer.getFloat("_ShadowBrightness");
            _Brightness = serializer.getFloat("_Brightness");
            // Fires only when the caller asked for the callout, after every field is assigned.
            if (callout) onCreated();
        }
        

        #endregion
    }
}
