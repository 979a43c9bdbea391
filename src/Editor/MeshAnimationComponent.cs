/*
 * Connects a MeshAnimator to an entity and saves or restores its playback state. Setting an
 * animator copies the animator's name into the owner's NameComponent. serialize writes the
 * sequence name, writes the frame rate only when it differs from the expected rate, writes the
 * camera index only when it is not 0, and lets the animator add its own data. unSerialize reads
 * the same keys back, so an animator must be set before either call.
 */
using App;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.logic;
using ni.serialization;

namespace Editor
{
    public class MeshAnimationComponent : ComponentKey
    {
        public bool AutoUpdate = true;

        private MeshAnimator myMeshAnimator;
        /// <summary>
        /// Switch type used when unSerialize sets the saved sequence; Reset puts it back to Normal.
        /// </summary>
        public SequenceSwitchType myForceSwitchingSequence;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(MeshAnimationComponent)).GetIndex();

        public override void Reset()
        {
            AutoUpdate = true;
            setAnimator(null);
            myForceSwitchingSequence = SequenceSwitchType.Normal;
        }

        public MeshAnimator Animator()
        {
            return myMeshAnimator;
        }

        public void setAnimator(MeshAnimator value)
        {
            myMeshAnimator = value;
            if (myMeshAnimator != null)
            {
                // The owner must have a NameComponent. Passing null leaves the current name as it
                // is.
                GetOwner().GetComponent<NameComponent>(NameComponent.index).Name = myMeshAnimator.getName();
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("type", SystemStrings.str_meshAnimator);
            base.serialize(serializer);
            serializer.add("sequenceName", Animator().getCurrentSequenceName(false));

            var animatorFPS = Animator().getCurrentSequenceFPS();
            var initialFPS = AnimatorRegistry.getFPSFromRegistry(Animator().getName().String,
                Animator().getCurrentSequenceName(false).String);
            // && binds tighter than ||. If the registry lists 24 fps, 24 is not written and 30 is.
            // If the registry has no entry (-1), only rates other than 30 are written.
            if (initialFPS != -1 && animatorFPS != initialFPS || initialFPS == -1 && animatorFPS != 30)
            {
                serializer.add("fps", Animator().getCurrentSequenceFPS());
            }

            if (Animator().getCamerasCount() > 0 && Animator().getCameraIndex() != 0)
            {
                serializer.add("camera", Animator().getCameraIndex());
            }

            Animator().serializeExtra(serializer);
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            try
            {
                Animator().setSequence(serializer.getStr("sequenceName"), myForceSwitchingSequence);
            }
            catch (ParseException)
            {
                // If setting the saved sequence throws ParseException, the animator falls back to
                // its default sequence with a Normal switch.
                Animator().setSequence(Animator().getDefaultSequence(), SequenceSwitchType.Normal);
            }

            var fps = serializer.getInt("fps", -1);
            // A missing "fps" key reads as -1 and keeps the sequence's own rate.
            if (fps > -1)
            {
                Animator().setCurrentSequenceFPS(fps);
            }

            var camera = serializer.getInt("camera", 0);
            // The camera is set on every load, and a missing key means camera 0.
            Animator().setCameraIndex(camera);
            Animator().unSerializeExtra(serializer);
        }
    }
}
