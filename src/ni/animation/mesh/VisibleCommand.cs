/*
 * Shows or hides any part by setting its Visible flag.
 */
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
    /// <summary>The part is shown or hidden.</summary>
    public class VisibleCommand : KeyFrameCommand
    {
        private readonly bool myVisible;

        public VisibleCommand(bool visible)
        {
            myVisible = visible;
        }

        public override void execute(BaseObject part)
        {
            part.Visible = myVisible;
        }

        public override void serialize(JsonSerializer serializer)
        {
            // The tag itself carries the flag, "visible" or "invisible", so no separate value is
            // written.
            serializer.add("command", myVisible ? "visible" : "invisible");
        }
    }
}
