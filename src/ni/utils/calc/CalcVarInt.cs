/*
 * Holds an integer variable whose values arrive as floats through the base setValue, are clamped
 * there and then rounded here.
 */
using System;
using ni.utils.str;

namespace ni.utils.calc
{
    public class CalcVarInt : CalcVarBase
    {
        private int myValue;
        private readonly int myDefaultValue;

        public CalcVarInt(Str name, int value, int defaultValue, string range) : base(name, range)
        {
            myValue = value;
            myDefaultValue = defaultValue;
        }

        public override IComparable getValue()
        {
            return myValue;
        }

        public override IComparable getDefaultValue()
        {
            return myDefaultValue;
        }

        /// <summary>Rounds to the nearest whole number.</summary>
        protected override void store(float value)
        {
            // Math.Round rounds halves to even, so 2.5 stores 2 and 3.5 stores 4; listeners then
            // see the rounded value.
            myValue = (int)Math.Round(value);
        }
    }
}
