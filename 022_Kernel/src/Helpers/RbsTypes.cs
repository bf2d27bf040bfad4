namespace Kernel.Helpers
{
    /// <summary>
    /// The kind of rule document: the rule-set editor's icon (045 RBSEditor.UpdateEditorIcon, from a document's Type:
    /// RULESET, RULE, FACT) and the kind the studio creates (005 NewRbsFileDlg, StudioTreeView: RuleSet, Rule).
    /// </summary>
    public enum RbsTypes
    {
        RULESET,
        RULE,
        FACT,
        RuleSet = RULESET,
        Rule = RULE
    }
}
