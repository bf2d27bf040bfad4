namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// The extra condition of a rule expression (RuleExpression.ConditionExpression): a date, a
    /// numeric range, an alarm type or an assertion. Written from its implementations in
    /// Properties/ConditionExpression and from RuleExpression, which asks it for its status, checks
    /// it, compares it and clones it.
    /// </summary>
    public interface IConditionExpression
    {
        /// <summary>A RuleElementStatus value: ELEMENT_OK when the condition is complete.</summary>
        int GetStatus();

        bool Validate();

        bool Equals(IConditionExpression obj);

        IConditionExpression Clone();
    }

    /// <summary>
    /// A condition between two values: the lower bound (OperatorBefore, ValueBefore) joins the
    /// expression's own operator and value (LambaExpressionHelper, RuleExpression.GetBlockLabel).
    /// </summary>
    public interface IConditionBetween
    {
        string OperatorBefore { get; set; }

        string ValueBefore { get; set; }

        string GetBlockLabel(string property);
    }
}
