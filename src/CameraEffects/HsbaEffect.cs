/*
 * Passes a range pair and a four-component adjust vector to the HSBA shader's material; serialize
 * and _unSerializeImpl save and restore the two range floats under the names used in the material.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class HsbaEffect : BaseCameraEffect {
        
        [Range(0.0f,1.0f)] public float _HSLRangeMin;
        /// <summary>
        /// Min defaults to 0 and max to 1, so the default range spans the whole 0 to 1 slider.
        /// </summary>
        [Range(0.0f,1.0f)] public float _HSLRangeMax = 1;
        /// <summary>
        /// Components default to 0, 0, 0 and 1 and go to the material as one property through
        /// SetVector.
        /// </summary>
        public Vector4 _HSLAAdjust = new Vector4(0f, 0.0f, 0, 1);
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Other/HSBA");
        }

        public override void updateShader() {
            material.SetFloat("_HSLRangeMin", _HSLRangeMin);
            material.SetFloat("_HSLRangeMax", _HSLRangeMax);
            material.SetVector("_HSLAAdjust", _HSLAAdjust);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_HSLRangeMin", _HSLRangeMin);
            serializer.add("_HSLRangeMax", _HSLRangeMax);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            base._unSerializeImpl(serializer,false);
            _HSLRangeMin = serializer.getFloat("_HSLRangeMin");
            _HSLRangeMax = serializer.getFloat("_HSLRangeMax");
            if (callout) onCreated();
        }
        

        #endregion
    }
}
