namespace Kernel.Helpers
{
    /// <summary>
    /// The kind of rule document the studio creates (005 NewRbsFileDlg, StudioTreeView): a rule set or a rule, in the
    /// order of RuleBasedSystemEditor.RbsTypes (RULESET, RULE) that DockLayoutController casts a document's Type to.
    /// </summary>
    public enum RbsTypes
    {
        RuleSet,
        Rule
    }
}
