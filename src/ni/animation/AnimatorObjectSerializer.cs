using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace ni.animation
{
    /// <summary>One object of an animator data file: name, category, sequences and (for a composite) its parts.</summary>
    public class AnimatorObjectSerializer
    {
        public readonly JsonSerializer Serializer = new JsonSerializer();
        public readonly JsonSerializer.Array Sequences;
        public readonly List<AnimatorSequenceSerializer> SequenceSerializers = new List<AnimatorSequenceSerializer>();

        /// <summary>Set by the importer when a camera of some sequence had to be copied from another.</summary>
        public bool NeedProcessMissedCameras;

        /// <summary>The importer's gatherer of the sequence being read into this object.</summary>
        public AnimatorImporter.SequenceHelper SequenceHelper;

        private JsonSerializer.Array myParts;

        /// <param name="ownFrames">The object's pictures are its own frames in the file's atlas (false for composites, drawn by their parts).</param>
        public AnimatorObjectSerializer(Str name, string category, bool composite, bool ownFrames)
        {
            Name = name;
            Category = category;
            if (composite)
            {
                Serializer.add("composite", true);
            }
            Sequences = Serializer.addArray("sequences");
        }

        public Str Name
        {
            get { return Serializer.getStr("name"); }
            set { Serializer.add("name", value); }
        }

        public string Category
        {
            get { return Serializer.getString("t", ""); }
            set { Serializer.add("t", value); }
        }

        public void addSequence(AnimatorSequenceSerializer sequence)
        {
            Sequences.addItem(sequence.Serializer);
            SequenceSerializers.Add(sequence);
        }

        public void addPart(AnimatorPartSerializer part)
        {
            if (myParts == null)
            {
                myParts = Serializer.addArray("parts");
            }
            myParts.addItem(part.Serializer);
        }

        /// <summary>Whether one of the first <paramref name="count"/> sequences has this name before its camera suffix.</summary>
        public bool hasSequenceByShortName(string shortName, int count)
        {
            for (int i = 0; i < count && i < SequenceSerializers.Count; i++)
            {
                if (SequenceSerializers[i].ShortName == shortName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
