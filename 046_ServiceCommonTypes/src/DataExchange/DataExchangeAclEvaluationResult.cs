namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Outcome of DataExchangeAclEvaluator.EvaluateWrite, with a message naming the deciding rule.
    /// </summary>
    public class DataExchangeAclEvaluationResult
    {
        public bool Allowed { get; set; }

        public string Message { get; set; } = "";
    }
}
