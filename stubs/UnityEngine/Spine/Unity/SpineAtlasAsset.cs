// Stands in for Spine's Spine.Unity.SpineAtlasAsset: an atlas made of a text and its textures, known by its name.
using UnityEngine;

namespace Spine.Unity
{
    public class SpineAtlasAsset : Object
    {
        public static SpineAtlasAsset CreateRuntimeInstance(TextAsset atlasText, Texture2D[] textures, Material materialPropertySource, bool initialize)
        {
            return new SpineAtlasAsset { name = atlasText.name };
        }
    }
}
