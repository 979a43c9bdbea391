/*
 * Starts the part's animation through the AnimationComponent on its entity, and serializes as a
 * bare "play" tag with no parameters.
 */
using Editor;
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
    /// <summary>The part plays its animation.</summary>
    public class PlayCommand : KeyFrameCommand
    {
        public override void execute(BaseObject part)
        {
            AnimationComponent animation = part.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
            // An entity without an AnimationComponent is skipped silently.
            if (animation != null)
            {
                animation.StartPlaying();
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("command", "play");
        }
    }
}
