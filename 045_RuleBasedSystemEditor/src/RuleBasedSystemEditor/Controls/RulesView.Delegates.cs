namespace RuleBasedSystemEditor.Controls
{
    public partial class RulesView
    {
        /// <summary>Begins (true) or ends (false) a group of edits undone in one step, as FactsView's and AssertionsView's.</summary>
        public delegate void CompoundDoHandler(bool begin);

        /// <summary>The rules view switched its mode: true for the blocks (basic) view (RulesView.SwitchMode.cs).</summary>
        public delegate void RbsRuleViewSwitchModeHandler(bool isBlockSettings);
    }
}
