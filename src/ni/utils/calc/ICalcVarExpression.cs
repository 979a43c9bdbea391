namespace ni.utils.calc
{
    public interface ICalcVarExpression
    {
        /// <summary>Computes the expression's value.</summary>
        float calculate();
    }
}
