/*
 * Orders key frames in ascending frame number, with equal frames comparing as zero.
 */
namespace ni.animation.mesh
{
    public class KeyFrameIndexComparator : System.Collections.Generic.IComparer<KeyFrame>
    {
        public int Compare(KeyFrame a, KeyFrame b)
        {
            return a.myFrame > b.myFrame ? 1 : (a.myFrame == b.myFrame ? 0 : -1);
        }
    }
}
