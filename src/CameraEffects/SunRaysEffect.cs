/*
 * Sets up a sun-rays shader from a float _X, two ray colors and two speeds: updateShader copies
 * them to the material, and serialize and _unSerializeImpl save and restore them, each color as a
 * string via SerializerHelper. Restoring with callout set calls onCreated after all five values
 * are back.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class SunRaysEffect : BaseCameraEffect {
     
        public float _X;
        /// <summary>
        /// Both ray colors start at Color's zero value, (0,0,0,0), until set in the Inspector or
        /// restored.
        /// </summary>
        public Color _RayColor1;
        public Color _RayColor2;
        public float _Speed1 = 1.5f;
        public float _Speed2 = 1.1f;
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Sun/SunRays");
        }

        public override void updateShader() {
            material.SetFloat("_X", _X);
            material.SetColor("_RayColor1", _RayColor1);   
            material.SetColor("_RayColor2", _RayColor2);   
            material.SetFloat("_Speed1", _Speed1);
            material.SetFloat("_Speed2", _Speed2);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_X", _X);
            serializer.add("_RayColor1", SerializerHelper.stringFromColor(_RayColor1));
            serializer.add("_RayColor2", SerializerHelper.stringFromColor(_RayColor2));
            serializer.add("_Speed1", _Speed1);
            serializer.add("_Speed2", _Speed2);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            base._unSerializeImpl(serializer,false);
            _X = serializer.getFloat("_X");
            // Each key must match the one serialize used for that color, so the two ray colors
            // stay in their own fields.
            _RayColor1 = SerializerHelper.colorFromString(serializer.getString("_RayColor1"));
            _RayColor2 = SerializerHelper.colorFromString(serializer.getString("_RayColor2"));
            _Speed1 = serializer.getFloat("_Speed1");
            _Speed2 = serializer.getFloat("_Speed2");
            if (callout) onCreated();
        }
        

        #endregion
    }
}
