using ni.utils.str;

namespace rescueteam
{
    /// <summary>A booster of the level and the time (ms from the start) it becomes available.</summary>
    public class BoosterTimePair
    {
        public Str boosterName;
        /// <summary>
        /// Plain public fields; nothing here orders the pairs or checks the time.
        /// </summary>
        public float timeToEnable;
    }
}
