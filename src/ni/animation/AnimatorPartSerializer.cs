using ni.game.based;
using ni.serialization;

namespace ni.animation
{
    /// <summary>A part of a composite animator: the animator object it is made from, its name in the composite and its type.</summary>
    public class AnimatorPartSerializer
    {
        public readonly JsonSerializer Serializer = new JsonSerializer();

        public AnimatorPartSerializer(string objectName, string partName, PartTypeEnum partType)
        {
            Serializer.add("object", objectName);
            Serializer.add("name", partName);
            Serializer.add("type", partType.ToString());
        }
    }
}
