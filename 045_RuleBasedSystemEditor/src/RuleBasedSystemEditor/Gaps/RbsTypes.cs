namespace RuleBasedSystemEditor
{
    /// <summary>
    /// The kind of diagram element or palette: the kinds RBSDocument.GetDiagramType finds an element
    /// in (Rules, LogicalOperators, Actions, Flowchart, Goals, Unknown), the palettes BlockView
    /// creates (RulesPack, Conditional, LogicalOperator, Action, Goal) and the ends of a connector
    /// (SvConnectorsTo: Connector, BS_TYPE_CONDITION, BS_TYPE_OPERATOR). Saved by name in the
    /// connectors.
    /// </summary>
    public enum DiagramTypesEnum
    {
        Unknown,
        Rules,
        LogicalOperators,
        Actions,
        Flowchart,
        Goals,
        RulesPack,
        Conditional,
        LogicalOperator,
        Action,
        Goal,
        Connector,
        BS_TYPE_CONDITION,
        BS_TYPE_OPERATOR
    }

    /// <summary>The kind of document whose icon the editor shows (RBSEditor.EditorIconUri).</summary>
    public enum RbsTypes
    {
        RULESET,
        RULE,
        FACT
    }

    /// <summary>A rule document's status changed (RBSDocument.RbsUpdateStatusEvent): its path and its status.</summary>
    public delegate void RbsUpdateStatusHandler(string path, int status);
}
