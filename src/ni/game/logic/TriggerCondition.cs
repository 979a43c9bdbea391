/*
 * A leaf compares one variable with a fixed value, both turned to float; a group holds when every
 * sub-condition holds, checked in order and stopped at the first that fails, and groups can nest
 * since sub-conditions are TriggerConditions.
 */
using System;
using System.Collections.Generic;
using App;
using ni.utils.calc;
using ni.utils.math;

namespace ni.game.logic
{
    /// <summary>
    ///     A condition of a trigger: "variable op value" (op one of == != &gt; &gt;= &lt; &lt;=), or a group of such
    ///     sub-conditions that holds when all of them hold.
    /// </summary>
    public class TriggerCondition
    {
        private static readonly string[] myOps = { "==", "!=", ">", ">=", "<", "<=" };

        private readonly CalcVarBase myCalcVar;
        private readonly string myOp;
        private readonly IComparable myValue;
        private readonly List<TriggerCondition> mySubConditions;

        public TriggerCondition(CalcVarBase calcVar, string op, IComparable value)
        {
            // Operators are checked here, so the switch in check needs no case for an unknown one
            // and its default stands for "<=".
            if (Array.IndexOf(myOps, op) < 0)
                throw new ParseException("Unknown condition operator '" + op + "' for " + calcVar.getName());
            myCalcVar = calcVar;
            myOp = op;
            myValue = value;
        }

        public TriggerCondition(List<TriggerCondition> subConditions)
        {
            mySubConditions = subConditions;
        }

        public bool check()
        {
            // An empty group holds.
            if (mySubConditions != null)
            {
                for (int i = 0; i < mySubConditions.Count; i++)
                {
                    if (!mySubConditions[i].check())
                        return false;
                }
                return true;
            }

            // Both sides become floats, so "==" is exact float equality: value 3 against limit 3
            // holds, 2.9999 against 3 does not.
            float value = myCalcVar.getValue().asFloat();
            float limit = myValue.asFloat();
            switch (myOp)
            {
                case "==": return value == limit;
                case "!=": return value != limit;
                case ">": return value > limit;
                case ">=": return value >= limit;
                case "<": return value < limit;
                default: return value <= limit;
            }
        }

        public string getOp()
        {
            return myOp;
        }

        public IComparable getValue()
        {
            return myValue;
        }

        /// <summary>
        /// Null for a group.
        /// </summary>
        public CalcVarBase getCalcVar()
        {
            return myCalcVar;
        }

        /// <summary>
        /// Only for a group: a leaf has no sub-condition list.
        /// </summary>
        public TriggerCondition getSubCondition(int index)
        {
            return mySubConditions[index];
        }

        public int getSubConditionsCount()
        {
            return mySubConditions.Count;
        }
    }
}
