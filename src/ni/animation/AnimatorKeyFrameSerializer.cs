using ni.serialization;
using ni.utils.str;

namespace ni.animation
{
    /// <summary>
    ///     A key frame written by the importer, in the form KeyFrame reads: at a frame, a part of a composite
    ///     shows a sequence from a camera, takes the tween values and runs the commands.
    /// </summary>
    public class AnimatorKeyFrameSerializer
    {
        public readonly JsonSerializer Serializer = new JsonSerializer();
        public readonly JsonSerializer.Array Tweens;
        public readonly JsonSerializer.Array Commands;

        public AnimatorKeyFrameSerializer(int frame, Str partName, Str sequenceName, int camera)
        {
            Serializer.add("frame", frame);
            Serializer.add("part", partName);
            Serializer.add("sequence", sequenceName);
            Serializer.add("camera", camera);
            Tweens = Serializer.addArray("tweens");
            Commands = Serializer.addArray("commands");
        }
    }
}
