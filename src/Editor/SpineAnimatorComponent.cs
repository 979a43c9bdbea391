/*
 * Holds a Spine animator for an entity and writes its name and the "spineAnimator" type ahead of
 * the base data. An animator must be set before serialize runs.
 */
using App;
using EditorEvents;
using ni.serialization;
using ni.utils.str;

namespace Editor
{
    public class SpineAnimatorComponent : ComponentKey
    {
        public static readonly Str str_spineAnimator = Str.create("spineAnimator");

        #region Variables

        public ni.animation.mesh.SpineAnimator spineAnimator;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(SpineAnimatorComponent)).GetIndex();
        #endregion

        public override void Reset()
        {
            spineAnimator = null;
        }

        public override void serialize(JsonSerializer serializer)
        {
            // The name and type are added before base.serialize, so they come ahead of the base
            // data. Nothing here reads them back.
            serializer.add("name", spineAnimator.getName());
            serializer.add("type", str_spineAnimator);
            base.serialize(serializer);
        }
    }
}
