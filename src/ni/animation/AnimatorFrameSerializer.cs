using ni.serialization;

namespace ni.animation
{
    /// <summary>
    ///     One frame of a sequence: pivot (PX, PY) and size (W, H) in world units, place in the atlas (U, V, CU, CV),
    ///     whether it lies turned in the atlas (Rotation) and the untrimmed picture it was cut from (Src...).
    /// </summary>
    public class AnimatorFrameSerializer
    {
        public readonly JsonSerializer Serializer = new JsonSerializer();

        public float PX { get { return Serializer.getFloat("px"); } set { Serializer.add("px", value); } }
        public float PY { get { return Serializer.getFloat("py"); } set { Serializer.add("py", value); } }
        public float W { get { return Serializer.getFloat("w"); } set { Serializer.add("w", value); } }
        public float H { get { return Serializer.getFloat("h"); } set { Serializer.add("h", value); } }
        public float U { get { return Serializer.getFloat("u"); } set { Serializer.add("u", value); } }
        public float V { get { return Serializer.getFloat("v"); } set { Serializer.add("v", value); } }
        public float CU { get { return Serializer.getFloat("cu"); } set { Serializer.add("cu", value); } }
        public float CV { get { return Serializer.getFloat("cv"); } set { Serializer.add("cv", value); } }
        public int Rotation { get { return Serializer.getInt("r"); } set { Serializer.add("r", value); } }
        public float SrcX { get { return Serializer.getFloat("sx"); } set { Serializer.add("sx", value); } }
        public float SrcY { get { return Serializer.getFloat("sy"); } set { Serializer.add("sy", value); } }
        public float SrcWidth { get { return Serializer.getFloat("sw"); } set { Serializer.add("sw", value); } }
        public float SrcHeight { get { return Serializer.getFloat("sh"); } set { Serializer.add("sh", value); } }
    }
}
