// Stands in for Spine's Spine.Unity.SkeletonDataAsset: a skeleton JSON and its scale, held.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object
    {
        public TextAsset skeletonJSON;
        public float scale;
        private SkeletonData mySkeletonData;

        /// <summary>
        /// The atlas and initialize arguments are ignored here; Spine's version uses the atlas to
        /// load the data.
        /// </summary>
        public static SkeletonDataAsset CreateRuntimeInstance(TextAsset skeletonDataFile, SpineAtlasAsset atlasAsset, bool initialize, float scale) =>
            new SkeletonDataAsset { skeletonJSON = skeletonDataFile, scale = scale, name = skeletonDataFile.name };

        public SkeletonData GetSkeletonData(bool quiet) => mySkeletonData ??= new SkeletonData(skeletonJSON.text);
    }
}
