/*
 * Starts or stops a particles part's emission, as set by a flag fixed at construction, and writes
 * that flag with its command tag.
 */
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
    /// <summary>A particles part starts or stops emitting.</summary>
    public class ParticleCommand : KeyFrameCommand
    {
        private readonly bool myPlay;

        public ParticleCommand(bool play)
        {
            myPlay = play;
        }

        public override void execute(BaseObject part)
        {
            // Parts that are not ParticlesObject are skipped, so on them the command does nothing
            // rather than failing.
            ParticlesObject particles = part as ParticlesObject;
            if (particles == null)
            {
                return;
            }
            if (myPlay)
            {
                particles.play();
            }
            else
            {
                particles.stop();
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("command", "particle");
            serializer.add("play", myPlay);
        }
    }
}
