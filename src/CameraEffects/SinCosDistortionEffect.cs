/*
 * Parameterises a sine/cosine distortion: the A and B values per axis plus a time scale go to the
 * material in updateShader, into the serializer under the same names, and back from it in
 * _unSerializeImpl, which fires onCreated last when asked.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.serialization;
using ni.camera.effects;
using ni.camera.effects.queue;


namespace CameraEffects {
    [ExecuteInEditMode]
    public class SinCosDistortionEffect : BaseCameraEffect {
        /// <summary>
        /// No Range attributes here, so the Inspector shows plain fields and any float, negative
        /// included, reaches the shader.
        /// </summary>
        public float _AX = 25;
        public float _AY = 25;
        public float _BX = 0.01f;
        public float _BY = 0.01f;
        public float _TimeScale = 1;
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Distortion/SinCosDistortion");
        }

        public override void updateShader() {
            material.SetFloat("_AX",_AX);
            material.SetFloat("_AY",_AY);
            material.SetFloat("_BX",_BX);
            material.SetFloat("_BY",_BY);
            material.SetFloat("_TimeScale",_TimeScale);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_AX",_AX);
            serializer.add("_AY",_AY);
            serializer.add("_BX",_BX);
            serializer.add("_BY",_BY);
            serializer.add("_TimeScale",_TimeScale);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // false keeps onCreated from running before the five distortion values are read.
            base._unSerializeImpl(serializer,false);
            _AX = serializer.getFloat("_AX");
            _AY = serializer.getFloat("_AY");
            _BX = serializer.getFloat("_BX");
            _BY = serializer.getFloat("_BY");
            _TimeScale = serializer.getFloat("_TimeScale");
            if (callout) onCreated();
        }

        #endregion
    }
}
