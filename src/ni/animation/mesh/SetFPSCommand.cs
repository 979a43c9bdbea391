/*
 * Changes the playback rate of a MeshAnimator part's current sequence to a frame rate fixed at
 * construction, and writes that rate beside its "fps" tag.
 */
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
    /// <summary>The part plays its sequence at another speed.</summary>
    public class SetFPSCommand : KeyFrameCommand
    {
        private readonly int myFPS;

        public SetFPSCommand(int fps)
        {
            myFPS = fps;
        }

        public override void execute(BaseObject part)
        {
            MeshAnimator animator = part as MeshAnimator;
            // Only MeshAnimator parts are affected; any other part is ignored.
            if (animator != null)
            {
                animator.setCurrentSequenceFPS(myFPS);
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("command", "fps");
            serializer.add("fps", myFPS);
        }
    }
}
