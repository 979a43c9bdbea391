/*
 * Configures a water-shine shader with a cell size and two colors spelled out as separate float
 * channels: ground red, green and blue, plus shine red, green, blue and alpha. updateShader copies
 * all eight into same-named material properties, serialize writes them under those keys, and
 * _unSerializeImpl reads them back before firing onCreated when asked. Since every channel is
 * already a float, no SerializerHelper color conversion is involved.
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
    public class WaterShineEffect : BaseCameraEffect {
        [Range(0,1000)] public float _CellSize = 8.0f;
        /// <summary>
        /// Ground defaults to 0.6, 0.6, 0.8; the 0 to 1 Range limits only the Inspector slider, not
        /// values set by code or restored.
        /// </summary>
        [Range(0,1)] public float _RedGround = 0.6f;
        [Range(0,1)] public float _GreenGround = 0.6f;
        [Range(0,1)] public float _BlueGround = 0.8f;
        [Range(0,1)] public float _RedShine = 0.85f;
        [Range(0,1)] public float _GreenShine = 0.9f;
        [Range(0,1)] public float _BlueShine = 1.0f;
        [Range(0,1)] public float _AlphaShine = 0.1f;


        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Water/WaterShine");
        }
    
        public override void updateShader() {
            material.SetFloat("_CellSize", _CellSize);
            material.SetFloat("_RedGround", _RedGround);
            material.SetFloat("_GreenGround", _GreenGround);
            material.SetFloat("_BlueGround", _BlueGround);
            material.SetFloat("_RedShine", _RedShine);
            material.SetFloat("_GreenShine", _GreenShine);
            material.SetFloat("_BlueShine", _BlueShine);
            material.SetFloat("_AlphaShine", _AlphaShine);
        }
        
        /// <summary>
        /// The eight keys here must match those read in _unSerializeImpl, one for one.
        /// </summary>
        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("_CellSize",_CellSize);
            serializer.add("_RedGround",_RedGround);
            serializer.add("_GreenGround",_GreenGround);
            serializer.add("_BlueGround",_BlueGround);
            serializer.add("_RedShine",_RedShine);
            serializer.add("_GreenShine",_GreenShine);
            serializer.add("_BlueShine",_BlueShine);
            serializer.add("_AlphaShine",_AlphaShine);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer,bool callout) {
            // false keeps onCreated from firing before the eight channels are restored.
            base._unSerializeImpl(serializer,false);
            _CellSize = serializer.getFloat("_CellSize");
            _RedGround = serializer.getFloat("_RedGround");
            _GreenGround = serializer.getFloat("_GreenGround");
            _BlueGround = serializer.getFloat("_BlueGround");
            _RedShine = serializer.getFloat("_RedShine");
            _GreenShine = serializer.getFloat("_GreenShine");
            _BlueShine = serializer.getFloat("_BlueShine");
            _AlphaShine = serializer.getFloat("_AlphaShine");
            if (callout) onCreated();
        }
    
    }
}
