/*
 * Reads a variable's current value as a float each time the expression is evaluated, so the result
 * follows later changes.
 */
using ni.utils.math;

namespace ni.utils.calc
{
    /// <summary>The current value of a variable.</summary>
    public class VariableExpression : ICalcVarExpression
    {
        private readonly CalcVarBase myVariable;

        public VariableExpression(CalcVarBase variable)
        {
            myVariable = variable;
        }

        public float calculate()
        {
            return myVariable.getValue().asFloat();
        }
    }
}
