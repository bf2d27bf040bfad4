namespace Kernel.Helpers
{
    /// <summary>
    /// The kind of a folder the studio's project tree creates (005 StudioTreeView.CreateNewFolder): it sets the new
    /// folder node's icon and flags. The tree's pieces name the kinds in two spellings; each pair is one value.
    /// </summary>
    public enum FolderTypeEnum
    {
        NORMAL,
        Undefined,
        BasicRuleSet,
        AdvancedRuleSet,
        Device,
        RULE_BASED_ADVANCED_RULE_SET = BasicRuleSet,
        RULE_BASED_ADVANCED_RULE_SETS = AdvancedRuleSet,
        DEVICES = Device,
    }
}
