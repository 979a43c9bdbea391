namespace ni.utils.calc
{
    /// <summary>A change to a variable, applied on commit.</summary>
    public abstract class CalcVarOperation
    {
        public abstract void commit();

        /// <summary>Sets the target variable to the expression's value.</summary>
        public class Set : CalcVarOperation
        {
            private readonly CalcVarBase myTarget;
            private readonly ICalcVarExpression myExpression;

            public Set(CalcVarBase target, ICalcVarExpression expression)
            {
                myTarget = target;
                myExpression = expression;
            }

            public override void commit()
            {
                myTarget.setValue(myExpression.calculate());
            }
        }
    }
}
