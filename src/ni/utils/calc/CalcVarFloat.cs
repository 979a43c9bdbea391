/*
 * Holds a float variable: the base class clamps each new value to its range, then store writes it
 * unchanged, and getValue returns the boxed float.
 */
using System;
using ni.utils.str;

namespace ni.utils.calc
{
    public class CalcVarFloat : CalcVarBase
    {
        private float myValue;
        /// <summary>
        /// Only read through getDefaultValue, which the base setDefaultValue uses to reset the
        /// variable.
        /// </summary>
        private readonly float myDefaultValue;

        public CalcVarFloat(Str name, float value) : this(name, value, value, "")
        {
        }

        public CalcVarFloat(Str name, float value, float defaultValue, string range) : base(name, range)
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

        protected override void store(float value)
        {
            myValue = value;
        }
    }
}
