namespace ni.utils.calc
{
    /// <summary>Builds the expression for one operator of a "variable op value" text.</summary>
    public static class CalcVarExpressionCreator
    {
        public delegate ICalcVarExpression OPDelegate(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right);

        public static ICalcVarExpression createAddOperation(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
        {
            return new AddExpression(result, left, right);
        }

        public static ICalcVarExpression createMinusOperation(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
        {
            return new MinusExpression(result, left, right);
        }

        public static ICalcVarExpression createMulOperation(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
        {
            return new MulExpression(result, left, right);
        }

        /// <summary>left = right: the left side is only the variable assigned to.</summary>
        public static ICalcVarExpression createAssignmentOperation(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
        {
            return new AssignmentExpression(result, right);
        }
    }
}
