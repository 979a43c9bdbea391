/*
 * Holds the settings of a cloud-layer shader and moves them two ways: updateShader pushes all ten
 * fields into the material under their own names, while serialize and _unSerializeImpl save and
 * restore the same ten values under the same keys. The color is stored as a string made by
 * SerializerHelper.stringFromColor and is parsed back with colorFromString. A restore with callout
 * set ends with onCreated, after every field is filled.
 */
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class CloudsEffect : BaseCameraEffect {
     
        public float _Amount = 0.9f;
        public float _Cloudiness = 1f;
        public float _Direction;
        public float _Speed = 0.001f;
        public float _Transparancy = 0.25f;
        public float _Switch0;
        public float _Switch1;
        public float _Switch2;
        public float _SwitchColor;
        /// <summary>
        /// Starts at Color's zero value, (0,0,0,0), until it is set in the Inspector or restored.
        /// </summary>
        public Color _Color;
            
        public override void updateOnAwake() {
            // Shader.Find returns null when no shader by this name is loaded or included in the
            // build.
            shader = Shader.Find("VellaLio/Clouds/Clouds");
        }

        public override void updateShader() {
            material.SetFloat("_Amount", _Amount);
            material.SetFloat("_Cloudiness", _Cloudiness);
            material.SetFloat("_Direction", _Direction);
            material.SetFloat("_Transparancy", _Transparancy);
            material.SetFloat("_Switch0", _Switch0);
            material.SetFloat("_Switch1", _Switch1);
            material.SetFloat("_Switch2", _Switch2);
            material.SetFloat("_SwitchColor", _SwitchColor);
            material.SetColor("_Color", _Color);   
            material.SetFloat("_Speed", _Speed);
        }

        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_Amount", _Amount);
            serializer.add("_Cloudiness", _Cloudiness);
            serializer.add("_Direction", _Direction);
            serializer.add("_Transparancy", _Transparancy);
            serializer.add("_Switch0", _Switch0);
            serializer.add("_Switch1", _Switch1);
            serializer.add("_Switch2", _Switch2);
            serializer.add("_SwitchColor", _SwitchColor);
            serializer.add("_Color", SerializerHelper.stringFromColor(_Color));
            serializer.add("_Speed", _Speed);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // The base gets false so its restore does not fire the callout early; onCreated runs
            // once below, with every cloud value already loaded.
            base._unSerializeImpl(serializer,false);
            _Amount = serializer.getFloat("_Amount");
            _Cloudiness = serializer.getFloat("_Cloudiness");
            _Direction = serializer.getFloat("_Direction");
            _Transparancy = serializer.getFloat("_Transparancy");
            _Switch0 = serializer.getFloat("_Switch0");
            _Switch1 = serializer.getFloat("_Switch1");
            _Switch2 = serializer.getFloat("_Switch2");
            _SwitchColor = serializer.getFloat("_SwitchColor");
            _Color = SerializerHelper.colorFromString(serializer.getString("_Color"));
            _Speed = serializer.getFloat("_Speed");
            if (callout) onCreated();
        }
        

        #endregion
    }
}
