/*
 * Drives a cartoon water image effect: updateOnAwake looks up its shader by name, and updateShader
 * copies six floats and two colors into material properties with the same names. The class defines
 * no serialize or _unSerializeImpl override of its own.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ni.camera.effects;
using ni.camera.effects.queue;
using ni.camera;
using ni.serialization;

namespace CameraEffects{
    [ExecuteInEditMode]
    public class CartoonWaterEffect : BaseCameraEffect {

        /// <summary>
        /// Range only shapes the Inspector slider; values assigned from code are not clamped and
        /// reach the shader as given.
        /// </summary>
        [Range(0, 1000)]public float _WaveSpeed = 0.85f;
        [Range(0, 1000)]public float _Scale = 256;
        [Range(0,1000)]public float _Fallof = 64;
        [Range(0, 1000)]public float _Spread = 10;
        [Range(0, 1000)]public float _TTT = 512;
        [Range(0, 1)] public float _FinalAlpha = 0.2f;
        public Color _GroundColor;
        public Color _ShineColor;
            
            
        public override void updateOnAwake() {
            shader = Shader.Find("VellaLio/Water/CartoonWater");
        }

        public override void updateShader() {
            material.SetFloat("_WaveSpeed",_WaveSpeed);
            material.SetFloat("_Scale",_Scale);
            material.SetFloat("_Fallof",_Fallof);
            material.SetFloat("_Spread",_Spread); 
            material.SetFloat("_TTT", _TTT);
            material.SetColor("_GroundColor", _GroundColor);
            material.SetColor("_ShineColor", _ShineColor);
            material.SetFloat("_FinalAlpha", _FinalAlpha);
        }
    }
}
