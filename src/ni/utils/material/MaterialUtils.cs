/*
 * Finds the shaders once, when the class is first used, and turns property names into ids so
 * materials can be set by int rather than by string. Materials made through the alloc methods are
 * kept in one set until freeMaterial or clearCache destroys them, and getMaterialsCount reports
 * how many are still held.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ni.utils.material
{
    /// <summary>
    ///     The game's sprite and particle shaders, the ids of their properties, and the materials
    ///     made with them (counted until freed).
    /// </summary>
    public static class MaterialUtils
    {
        /// <summary>
        /// Looked up by name once, in the static initialiser.
        /// </summary>
        public static readonly Shader shaderHSBA = Shader.Find("VellaLio/Sprites/HSBA");
        public static readonly Shader shaderHSBAWithTiling = Shader.Find("VellaLio/Sprites/HSBAWithTiling");
        public static readonly Shader shaderComplexTint = Shader.Find("VellaLio/Sprites/ComplexTint");
        public static readonly Shader shaderUVParticles = Shader.Find("VellaLio/Particles/UVParticles");
        public static readonly Shader shaderAdditiveSoft = Shader.Find("VellaLio/Particles/AdditiveSoft");
        public static readonly Shader shaderAlphaBlended = Shader.Find("VellaLio/Particles/AlphaBlended");

        /// <summary>
        /// Unity gives the same id to the same name throughout a session, so these ids can be
        /// passed to material setters in place of the names.
        /// </summary>
        public static readonly int _Color = Shader.PropertyToID("_Color");
        public static readonly int _DEBUG_FOW = Shader.PropertyToID("_DEBUG_FOW");
        public static readonly int _Darken = Shader.PropertyToID("_Darken");
        public static readonly int _DarkenBeginTime = Shader.PropertyToID("_DarkenBeginTime");
        public static readonly int _DarkenEndTime = Shader.PropertyToID("_DarkenEndTime");
        public static readonly int _HSLAAdjust = Shader.PropertyToID("_HSLAAdjust");
        public static readonly int _MainTex = Shader.PropertyToID("_MainTex");
        public static readonly int _MyDstMode = Shader.PropertyToID("_MyDstMode");
        public static readonly int _MySrcMode = Shader.PropertyToID("_MySrcMode");
        public static readonly int _Outline = Shader.PropertyToID("_Outline");
        public static readonly int _Ranges = Shader.PropertyToID("_Ranges");
        public static readonly int _RangesColors = Shader.PropertyToID("_RangesColors");
        public static readonly int _RangesLength = Shader.PropertyToID("_RangesLength");
        public static readonly int _StencilComp = Shader.PropertyToID("_StencilComp");
        public static readonly int _StencilMask = Shader.PropertyToID("_StencilMask");
        public static readonly int _TilesX = Shader.PropertyToID("_TilesX");
        public static readonly int _TilesY = Shader.PropertyToID("_TilesY");
        public static readonly int _Tint = Shader.PropertyToID("_Tint");
        public static readonly int _USE_FOW = Shader.PropertyToID("_USE_FOW");
        public static readonly int _UVX0 = Shader.PropertyToID("_UVX0");
        public static readonly int _UVX1 = Shader.PropertyToID("_UVX1");
        public static readonly int _UVY0 = Shader.PropertyToID("_UVY0");
        public static readonly int _UVY1 = Shader.PropertyToID("_UVY1");

        /// <summary>
        /// Holds each material made here until it is freed; a material can appear only once.
        /// </summary>
        private static readonly HashSet<Material> myMaterials = new HashSet<Material>();

        public static Material allocMaterialHSBA(string name)
        {
            return allocMaterial(name, shaderHSBA);
        }

        public static Material allocMaterialComplexTint(string name)
        {
            return allocMaterial(name, shaderComplexTint);
        }

        /// <summary>
        /// Each new material is registered before it is returned, so it counts until it is freed.
        /// </summary>
        private static Material allocMaterial(string name, Shader shader)
        {
            var material = new Material(shader);
            material.name = name;
            myMaterials.Add(material);
            return material;
        }

        public static void freeMaterial(Material material)
        {
            // Destroys only materials made here and not yet freed; a second free, or a material
            // from elsewhere, does nothing.
            if (myMaterials.Remove(material))
            {
                // Unity's Object.Destroy takes effect after the current frame's update, not at
                // once.
                Object.Destroy(material);
            }
        }

        public static int getMaterialsCount()
        {
            return myMaterials.Count;
        }

        /// <summary>Frees every material made here.</summary>
        public static void clearCache()
        {
            // Destroys inside the loop and clears afterwards, since removing items while
            // enumerating a HashSet throws.
            foreach (Material material in myMaterials)
            {
                Object.Destroy(material);
            }
            myMaterials.Clear();
        }
    }
}
