/*
 * Evaluates one sub-expression, writes it into a result variable and passes the same value on to
 * the caller.
 */
namespace ni.utils.calc
{
    /// <summary>The right side's value, also stored in the result variable.</summary>
    public class AssignmentExpression : ICalcVarExpression
    {
        private readonly CalcVarBase myResult;
        private readonly ICalcVarExpression myRight;

        public AssignmentExpression(CalcVarBase result, ICalcVarExpression right)
        {
            myResult = result;
            myRight = right;
        }

        public float calculate()
        {
            float value = myRight.calculate();
            // The caller receives the raw value even when the result variable clamps it to its
            // range or rounds it.
            myResult.setValue(value);
            return value;
        }
    }
}
