namespace RuleBasedSystemEditor
{
    // The values the studio's tree (005 StudioTreeNode.Core.cs) passes to RBSEditor.CreateRbsDocument and compares with
    // RBSDocument's Type and RuleSetDataType, under the names it gives them; the numbers are those the other version
    // of that code passes (StudioTreeNode.StateRefresh.cs: a rule set's assertions type 3 status 7 data type 1, its facts type 2
    // status 1 data type 0, both with mode 1) and compares (StudioTreeNode.RbsStatusIcon.cs: a rule document, type 1).

    /// <summary>RBSDocument.Type: a rule (whose status RulesConfig holds), a rule set's facts, its assertions.</summary>
    public enum RbsDocumentType
    {
        AdvancedFacts = 1,
        Facts = 2,
        Assertions = 3
    }

    /// <summary>RBSDocument.RuleSetDataType: a rule set with facts (Fact.rbs) or an advanced one (Assertions.rbs).</summary>
    public enum RuleSetDataType
    {
        Default = 0,
        Advanced = 1
    }

    /// <summary>The mode CreateRbsDocument is given for facts and assertions (RulesConfig.ModeView's 1).</summary>
    public enum SolverEvaluationOption
    {
        First = 1
    }
}
