namespace Kernel
{
    /// <summary>
    /// A rule-based system document's type (045 RBSDocument.Type: 0 rule set, 1 rule, 2 facts,
    /// 3 assertions) under the names the rule editor's Import and Export compare: the rules of a
    /// rule document, the facts of a facts document.
    /// </summary>
    public static class DataType
    {
        public const int RuleSet = 1;
        public const int RuleSetAdvanced = 2;
    }

    /// <summary>A rule document's view (045 RulesConfig.ModeView): Basic is the blocks view.</summary>
    public static class RuleView
    {
        public const int Basic = 1;
    }
}
