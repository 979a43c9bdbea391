using System;
using ni.utils.str;

namespace ni.utils.calc
{
    /// <summary>A named value, as a level or scene object keeps its properties.</summary>
    public class Variable
    {
        private readonly Str myName;
        private readonly IComparable myValue;

        public Variable(Str name, IComparable value)
        {
            myName = name;
            myValue = value;
        }

        public Str getName()
        {
            return myName;
        }

        public IComparable getValue()
        {
            return myValue;
        }
    }
}
