/*
 * Halts the part's animation by clearing the playing flag on its entity's AnimationComponent;
 * serializes as a bare "stop" tag.
 */
using Editor;
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
    /// <summary>The part's animation stands still.</summary>
    public class StopCommand : KeyFrameCommand
    {
        public override void execute(BaseObject part)
        {
            AnimationComponent animation = part.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
            // Nothing happens when the entity has no AnimationComponent.
            if (animation != null)
            {
                animation.SetPlaying(false);
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("command", "stop");
        }
    }
}
