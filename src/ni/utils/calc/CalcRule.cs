/*
 * Binds a target variable to a computed value: each source variable gets a change listener that
 * reruns delegateCalcFunction and writes its result to the target, and removeRule detaches those
 * listeners again.
 */
using System;
using System.Collections.Generic;
using ni.utils.str;

namespace ni.utils.calc
{
    /// <summary>
    ///     Keeps a target variable equal to what delegateCalcFunction computes, recalculating whenever one of the
    ///     source variables changes, until the rule is removed.
    /// </summary>
    public class CalcRule
    {
        /// <summary>
        /// While this is null, recalculate leaves the target untouched.
        /// </summary>
        public Func<float> delegateCalcFunction;

        private readonly Str myName;
        private readonly CalcVarBase myTarget;
        private readonly List<KeyValuePair<CalcVarBase, ulong>> mySources = new List<KeyValuePair<CalcVarBase, ulong>>();

        public CalcRule(Str name, CalcVarBase target)
        {
            myName = name;
            myTarget = target;
        }

        public void addSourceValue(CalcVarBase source, bool recalculateNow)
        {
            // The listener ignores its arguments; CalcVarBase.setValue fires it only when a
            // source's stored value actually changes.
            ulong id = source.addValueListener((calcVar, oldValue, newValue) => recalculate());
            mySources.Add(new KeyValuePair<CalcVarBase, ulong>(source, id));
            if (recalculateNow)
                recalculate();
        }

        public void removeRule()
        {
            // Each saved listener id detaches exactly the listener this rule added.
            for (int i = 0; i < mySources.Count; i++)
                mySources[i].Key.removeValueListener(mySources[i].Value);
            mySources.Clear();
        }

        private void recalculate()
        {
            if (delegateCalcFunction != null)
                myTarget.setValue(delegateCalcFunction());
        }
    }
}
