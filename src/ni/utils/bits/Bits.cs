using System;

namespace ni.utils.bits
{
    /// <summary>
    ///     A set of bit flags (the component and mask bits of entities).
    /// </summary>
    public class Bits
    {
        private ulong[] myWords = new ulong[1];

        public void clear()
        {
            Array.Clear(myWords, 0, myWords.Length);
        }
    }
}
