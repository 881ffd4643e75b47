namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Which rows an expression post-process rule selects. Stored as int in the ExpressionResult
    /// column.
    /// </summary>
    public enum PostProcessExpressionRuleResult
    {
        /// <summary>The rows for which the expression is true.</summary>
        SumValue = 0,
        /// <summary>The rows for which the expression is false.</summary>
        SumExcluded = 1
    }
}
