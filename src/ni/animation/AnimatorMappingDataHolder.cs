/*
 * Holds one mapping entry in read-only fields that the constructor sets once. The class has no
 * logic of its own.
 */
using Collections;
using ni.utils.str;

namespace ni.animation
{
    /// <summary>One line of Config/meshAnimatorMapping: an animator copied under another name and category.</summary>
    public class AnimatorMappingDataHolder
    {
        public readonly Str myName;
        public readonly Str myTargetName;
        public readonly Str myTargetCategory;
        public readonly Str myHideIntoCategory;
        public readonly KeyValueMap<Str, Str> mySequences;

        public AnimatorMappingDataHolder(Str name, Str targetName, Str targetCategory, Str hideIntoCategory, KeyValueMap<Str, Str> sequences)
        {
            myName = name;
            myTargetName = targetName;
            myTargetCategory = targetCategory;
            myHideIntoCategory = hideIntoCategory;
            // The sequences map is stored by reference and is not copied. Whoever built it can
            // still change what this holder sees.
            mySequences = sequences;
        }
    }
}
