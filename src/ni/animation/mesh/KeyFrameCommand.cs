using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
    /// <summary>Something a key frame does to its part once, when the composite reaches the key frame.</summary>
    public abstract class KeyFrameCommand
    {
        public abstract void execute(BaseObject part);

        public abstract void serialize(JsonSerializer serializer);

        /// <summary>Reads one item of a key frame's commands ({"command": "play"}, ...); null for an unknown command.</summary>
        public static KeyFrameCommand create(JsonSerializer serializer)
        {
            switch (serializer.getString("command"))
            {
                case "play":
                    return new PlayCommand();
                case "stop":
                    return new StopCommand();
                case "visible":
                    return new VisibleCommand(true);
                case "invisible":
                    return new VisibleCommand(false);
                case "fps":
                    return new SetFPSCommand(serializer.getInt("fps", 30));
                case "particle":
                    return new ParticleCommand(serializer.getBool("play", true));
            }
            return null;
        }
    }
}
