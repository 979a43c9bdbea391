/*
 * Adds two sub-expressions and records the sum in a result variable, so evaluating the tree also
 * updates that variable.
 */
namespace ni.utils.calc
{
    /// <summary>left + right, also stored in the result variable.</summary>
    public class AddExpression : ICalcVarExpression
    {
        private readonly CalcVarBase myResult;
        private readonly ICalcVarExpression myLeft;
        private readonly ICalcVarExpression myRight;

        public AddExpression(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
        {
            myResult = result;
            myLeft = left;
            myRight = right;
        }

        public float calculate()
        {
            // Left is evaluated before right.
            float value = myLeft.calculate() + myRight.calculate();
            // setValue may clamp or round what it stores and notify listeners, yet the unclamped
            // sum is returned.
            myResult.setValue(value);
            return value;
        }
    }
}
