namespace ni.utils.math
{
    /// <summary>
    ///     Seedable xorshift pseudo-random generator: the same seed gives the same sequence.
    /// </summary>
    public class FastRandom
    {
        private uint myState = 2463534242u;

        public void setSeed(int seed)
        {
            myState = (uint)seed ^ 2463534242u;
            if (myState == 0)
                myState = 2463534242u;
        }

        private uint next()
        {
            myState ^= myState << 13;
            myState ^= myState >> 17;
            myState ^= myState << 5;
            return myState;
        }

        /// <summary>A uniformly distributed integer in [min, max); min when the range is empty.</summary>
        public int randomNormal(int min, int max)
        {
            if (max <= min)
                return min;
            return min + (int)(next() % (uint)(max - min));
        }
    }
}
