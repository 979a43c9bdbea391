// Stands in for Spine's Spine.Unity.SpineAtlasAsset: an atlas text with its textures and material, held.
using UnityEngine;

namespace Spine.Unity
{
    public class SpineAtlasAsset : Object
    {
        public TextAsset atlasFile;
        public Material[] materials;

        public static SpineAtlasAsset CreateRuntimeInstance(TextAsset atlasText, Texture2D[] textures, Material materialPropertySource, bool initialize)
        {
            var materials = new Material[textures.Length];
            for (int i = 0; i < textures.Length; i++)
                materials[i] = new Material(materialPropertySource) { mainTexture = textures[i] };
            return new SpineAtlasAsset { atlasFile = atlasText, materials = materials, name = atlasText.name };
        }
    }
}
