/*
 * Holds a spline animator for an entity and writes its name and the "splineAnimator" type ahead of
 * the base data. An animator must be set before serialize runs.
 */
using App;
using EditorEvents;
using ni.animation.mesh;
using ni.serialization;
using ni.utils.str;

namespace Editor
{
    public class SplineAnimatorComponent : ComponentKey
    {
        public static readonly Str str_splineAnimator = Str.create("splineAnimator");

        #region Variables

        public SplineAnimator splineAnimator;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(SplineAnimatorComponent)).GetIndex();
        #endregion

        public override void Reset()
        {
            splineAnimator = null;
        }

        public override void serialize(JsonSerializer serializer)
        {
            // The name and type are added before base.serialize. This class does not override
            // unSerialize.
            serializer.add("name", splineAnimator.getName());
            serializer.add("type", str_splineAnimator);
            base.serialize(serializer);
        }
    }
}
