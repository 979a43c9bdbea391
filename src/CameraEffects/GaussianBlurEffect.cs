/*
 * Configures a Gaussian blur pass: updateOnAwake binds the shader, updateShader sends radius,
 * resolution, both step sizes and brightness to the material, and the serialization pair saves and
 * restores those five floats under the names the material uses. A restore with callout set runs
 * onCreated last, once all five are back.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.serialization;
using ni.camera;
using ni.camera.effects.queue;


namespace CameraEffects {
    [ExecuteInEditMode]
    public class GaussianBlurEffect : BaseCameraEffect {

        /// <summary>
        /// The Range limits apply only to Inspector sliders; values restored by getFloat are not
        /// clamped to them.
        /// </summary>
        [Range(0.0f, 30.0f)]public float _Radius = 15;
        /// <summary>
        /// No Range attribute, so the Inspector shows a plain number field rather than a slider.
        /// </summary>
        public float _Resolution = 800.0f;
        [Range(0.0f, 100.0f)]public float _HorizontalStep = 0.5f;
        [Range(0.0f, 100.0f)]public float _VerticalStep = 0.5f;
        [Range(0.0f, 2.0f)] public float _Brightness = 1;
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Blur/GaussianBlur");
        }

        public override void updateShader() {
            material.SetFloat("_Radius", _Radius);
            material.SetFloat("_Resolution", _Resolution);
            material.SetFloat("_HorizontalStep", _HorizontalStep);
            material.SetFloat("_VerticalStep", _VerticalStep);
            material.SetFloat("_Brightness", _Brightness);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_Radius", _Radius);
            serializer.add("_Resolution", _Resolution);
            serializer.add("_HorizontalStep", _HorizontalStep);
            serializer.add("_VerticalStep", _VerticalStep);
            serializer.add("_Brightness", _Brightness);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // false keeps the callout for this override, so onCreated sees the restored blur
            // values.
            base._unSerializeImpl(serializer,false);
            _Radius = serializer.getFloat("_Radius");
            _Resolution = serializer.getFloat("_Resolution");
            _HorizontalStep = serializer.getFloat("_HorizontalStep");
            _VerticalStep = serializer.getFloat("_VerticalStep");
            _Brightness = serializer.getFloat("_Brightness");
            if (callout) onCreated();
        }
        

        #endregion
    }
}
