/*
 * Tints the image with a color tied to a stencil ID: updateShader copies both fields to the
 * material, and serialize and _unSerializeImpl store and restore them under the same names, the
 * color as a SerializerHelper string.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class ComplexTintEffect : BaseCameraEffect {
     
        /// <summary>
        /// Kept as a float because it is sent with SetFloat; a fractional value reaches the shader
        /// as is.
        /// </summary>
        public float _StencilID;
        public Color _Color;
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Other/ComplexTint");
        }

        public override void updateShader() {
            material.SetFloat("_StencilID", _StencilID);
            material.SetColor("_Color", _Color);   
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_StencilID", _StencilID);
            serializer.add("_Color", SerializerHelper.stringFromColor(_Color));
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            base._unSerializeImpl(serializer,false);
            _StencilID = serializer.getFloat("_StencilID");
            _Color = SerializerHelper.colorFromString(serializer.getString("_Color"));
            if (callout) onCreated();
        }
        

        #endregion
    }
}
