namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Kind of a post-process rule. Stored as a number in the RuleType column and written to reports
    /// by name.
    /// </summary>
    public enum PostProcessRuleType
    {
        /// <summary>ReduceIfEmptyPostProcessRule; uses ConditionNode and ConditionValue.</summary>
        ReduceIfEmpty = 0,
        /// <summary>ExpressionPostProcessRule; uses Expression and ExpressionResult.</summary>
        Expression = 1
    }
}
