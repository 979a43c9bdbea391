using App;
using ni.serialization;
using ni.utils.str;

namespace ni.animation
{
    /// <summary>
    ///     Writes one animator data file (…MA.txt): the atlas its pictures come from, the animator type
    ///     and its objects (for spline files, its animations).
    /// </summary>
    public class AnimatorSerializer
    {
        private readonly JsonSerializer mySerializer = new JsonSerializer();
        private readonly JsonSerializer.Array myObjects;

        /// <param name="name">The name of the file, taken by the importer from its source; the path it is written to names it.</param>
        public AnimatorSerializer(Str name, string atlas, AnimatorType type)
        {
            Atlas = Str.create(atlas);
            mySerializer.add("ver", "1.0");
            mySerializer.add("format", type.ToString());
            mySerializer.add("atlas", atlas);
            myObjects = mySerializer.addArray("objects");
        }

        public Str Atlas { get; }

        /// <summary>The animations of a spline file, kept where the objects of the other files are.</summary>
        public JsonSerializer.Array Animations
        {
            get { return myObjects; }
        }

        public void addObject(AnimatorObjectSerializer objectSerializer)
        {
            myObjects.addItem(objectSerializer.Serializer);
        }

        public void writeToFile(string filePath, bool indent)
        {
            new TextFile(filePath).WriteAll(indent ? mySerializer.serialize() : mySerializer.serializeWithoutIndent());
        }
    }
}
