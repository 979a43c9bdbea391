using ni.serialization;

namespace ni.animation
{
    /// <summary>
    ///     One sequence of an animator object: name ("walk", or "walk/3" for camera 3 of "walk"), fps,
    ///     frames and key frames.
    /// </summary>
    public class AnimatorSequenceSerializer
    {
        public readonly JsonSerializer Serializer = new JsonSerializer();
        public readonly AnimatorObjectSerializer ObjectSerializer;

        /// <summary>Set by the importer when this camera was copied from another or lent its frames.</summary>
        public bool NeedProcessMissedCameras;

        private JsonSerializer.Array myFrames;
        private JsonSerializer.Array myKeyFrames;

        public AnimatorSequenceSerializer(AnimatorObjectSerializer objectSerializer, string name, int fps = 30)
        {
            ObjectSerializer = objectSerializer;
            Serializer.add("name", name);
            Serializer.add("fps", fps);
            myFrames = Serializer.addArray("frames");
        }

        public string Name
        {
            get { return Serializer.getString("name"); }
        }

        /// <summary>The name without its camera suffix.</summary>
        public string ShortName
        {
            get { return Name.Split('/')[0]; }
        }

        public int FPS
        {
            get { return Serializer.getInt("fps", 30); }
        }

        public JsonSerializer.Array Frames
        {
            get { return myFrames; }
            set
            {
                myFrames = value;
                Serializer.addArray("frames", value.getJSONArray());
            }
        }

        /// <summary>The camera whose frames this camera repeats, -1 for none.</summary>
        public int CopyCamera
        {
            get { return Serializer.getInt("copyCamera", -1); }
            set { Serializer.add("copyCamera", value); }
        }

        public bool isOriginalSequence
        {
            get { return Serializer.getBool("original"); }
            set { Serializer.add("original", value); }
        }

        public bool isFlippedSequence
        {
            get { return Serializer.getBool("flipped"); }
            set { Serializer.add("flipped", value); }
        }

        public void addFrame(AnimatorFrameSerializer frame)
        {
            myFrames.addItem(frame.Serializer);
        }

        public void addKeyFrame(AnimatorKeyFrameSerializer keyFrame)
        {
            if (myKeyFrames == null)
            {
                myKeyFrames = Serializer.getArray("keyframes") ?? Serializer.addArray("keyframes");
            }
            myKeyFrames.addItem(keyFrame.Serializer);
        }

        /// <summary>How many frames a composite plays this sequence for; its own frames when not set.</summary>
        public int getCompositeFrameCount()
        {
            return Serializer.getInt("compositeFrames", myFrames.size());
        }

        public void setCompositeFrameCount(int count)
        {
            Serializer.add("compositeFrames", count);
        }
    }
}
