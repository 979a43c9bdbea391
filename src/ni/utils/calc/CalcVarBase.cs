using System;
using System.Collections.Generic;
using ni.utils.math;
using ni.utils.str;

namespace ni.utils.calc
{
    /// <summary>
    ///     Named numeric variable of the game logic. Listeners hear each change of its value.
    /// </summary>
    public abstract class CalcVarBase
    {
        public delegate void ValueListener(CalcVarBase calcVar, float oldValue, float newValue);

        private static ulong myLastListenerId;

        private readonly Str myName;
        private readonly List<KeyValuePair<ulong, ValueListener>> myListeners = new List<KeyValuePair<ulong, ValueListener>>();
        private readonly float myMin = float.MinValue;
        private readonly float myMax = float.MaxValue;

        /// <param name="range">"min,max" bounds the value; either side may be left empty; "" leaves it unbounded.</param>
        protected CalcVarBase(Str name, string range)
        {
            myName = name;
            if (string.IsNullOrEmpty(range))
                return;
            string[] bounds = range.Split(',');
            if (bounds[0].Trim().Length > 0)
                myMin = NIMathUtils.ParseToFloat(bounds[0]);
            if (bounds.Length > 1 && bounds[1].Trim().Length > 0)
                myMax = NIMathUtils.ParseToFloat(bounds[1]);
        }

        /// <summary>An int variable when the text is a whole number, a float one otherwise.</summary>
        public static CalcVarBase createFromStringValue(Str name, string value)
        {
            int intValue;
            if (NIMathUtils.TryParse(value, out intValue))
                return new CalcVarInt(name, intValue, intValue, "");
            float floatValue = NIMathUtils.ParseToFloat(value);
            return new CalcVarFloat(name, floatValue, floatValue, "");
        }

        public Str getName()
        {
            return myName;
        }

        public abstract IComparable getValue();

        public abstract IComparable getDefaultValue();

        /// <summary>Stores the value in the variable's own type, within its range.</summary>
        public void setValue(float value)
        {
            float oldValue = getValue().asFloat();
            store(Math.Min(Math.Max(value, myMin), myMax));
            float newValue = getValue().asFloat();
            if (newValue == oldValue)
                return;
            var listeners = myListeners.ToArray();
            for (int i = 0; i < listeners.Length; i++)
                listeners[i].Value(this, oldValue, newValue);
        }

        public void setDefaultValue()
        {
            setValue(getDefaultValue().asFloat());
        }

        public void inc(float delta = 1f)
        {
            setValue(getValue().asFloat() + delta);
        }

        public void dec(float delta = 1f)
        {
            setValue(getValue().asFloat() - delta);
        }

        /// <summary>Returns the id that removes the listener again.</summary>
        public ulong addValueListener(ValueListener listener)
        {
            ulong id = ++myLastListenerId;
            myListeners.Add(new KeyValuePair<ulong, ValueListener>(id, listener));
            return id;
        }

        public void removeValueListener(ulong id)
        {
            myListeners.RemoveAll(entry => entry.Key == id);
        }

        protected abstract void store(float value);
    }
}
