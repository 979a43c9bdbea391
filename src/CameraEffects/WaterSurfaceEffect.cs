/*
 * Sets up a water-surface shader with a horizontal scroll, wave speed, frequency and amplitude:
 * updateShader copies the four floats to the material, and the serialization pair saves and
 * restores them under the same names, calling onCreated last when asked.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.serialization;
using ni.camera;
using ni.camera.effects.queue;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class WaterSurfaceEffect : BaseCameraEffect {
        /// <summary>
        /// RangeAttribute and Range are the same attribute; _ScrollX is the only field here whose
        /// slider goes negative, from -10 to 10.
        /// </summary>
        [RangeAttribute(-10,10)] public float _ScrollX = 0;
        [Range(0,100)] public float _WaveSpeed = 10.0f;
        [Range(0,100)] public float _FrequencyX = 34.0f;
        /// <summary>
        /// The 0.005 default sits near the bottom of its 0 to 100 slider.
        /// </summary>
        [Range(0,100)] public float _AmplitudeX = 0.005f;
    
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Water/WaterSurface");
        }
    
        public override void updateShader() {
            material.SetFloat("_ScrollX",_ScrollX);
            material.SetFloat("_WaveSpeed",_WaveSpeed);
            material.SetFloat("_FrequencyX",_FrequencyX);
            material.SetFloat("_AmplitudeX",_AmplitudeX);
        }
        #region serialization

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_ScrollX",_ScrollX);
            serializer.add("_WaveSpeed",_WaveSpeed);
            serializer.add("_FrequencyX",_FrequencyX);
            serializer.add("_AmplitudeX",_AmplitudeX);
            
        }
        
        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // false holds onCreated back until the four surface values are read.
            base._unSerializeImpl(serializer,false);
            _ScrollX = serializer.getFloat("_ScrollX");
            _WaveSpeed = serializer.getFloat("_WaveSpeed");
            _FrequencyX = serializer.getFloat("_FrequencyX");
            _AmplitudeX = serializer.getFloat("_AmplitudeX");
            if (callout) onCreated();
        }
        

        #endregion
    }
}
