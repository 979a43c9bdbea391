/*
 * Tints the image: updateShader sets the tint color and its intensity on the material, and
 * serialize and _unSerializeImpl store them under the same names, the color as a SerializerHelper
 * string, then call onCreated on request.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class TintEffect : BaseCameraEffect {
     
        public float _Intensity = 0.1f;
        /// <summary>
        /// Starts at Color's zero value, (0,0,0,0), until set in the Inspector or restored.
        /// </summary>
        public Color _Tint;

            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Other/TintShader");
        }

        public override void updateShader() {
            material.SetColor("_Tint", _Tint);
            material.SetFloat("_Intensity", _Intensity);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_Tint", SerializerHelper.stringFromColor(_Tint));
            serializer.add("_Intensity",_Intensity);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // The base is told false so onCreated waits for the tint fields below.
            base._unSerializeImpl(serializer,false);
            _Tint = SerializerHelper.colorFromString(serializer.getString("_Tint"));
            _Intensity = serializer.getFloat("_Intensity");
            if (callout) onCreated();
        }
        

        #endregion
    }
}
