namespace Suite.Controls
{
    /// <summary>
    /// The status of a rule-based-system document (RBSDocument.Status, or RulesConfig.RuleStatus for a rule) whose icon
    /// the project tree shows (StudioTreeNode.Core.cs UpdateRbsConditionRuleIcon), with the numbers the studio and the rule
    /// editor give: a rule set 0, its facts 1, its assertions 7 (StudioTreeView.MenuCommands.cs), a new rule 2 (a flowchart 8), and
    /// RulesConfig.UpdateRuleStatus's 2 empty, 3 an error, 4 incomplete, 5 complete, 6 disabled, 8/9 a flowchart
    /// enabled/disabled. The second group are the names of the other version of the icon switch (StudioTreeNode.RbsStatusIcon.cs
    /// ApplyRbsStatusIcon) at the value of the icon each shows; that version showed its Disabled with the flowchart's
    /// disabled icon and its CompileFailed with RbsIconDisabled, so those two stand swapped there.
    /// </summary>
    public enum RbsStatus
    {
        Solved = 0,
        Facts = 1,
        Stopped = 2,
        Error = 3,
        Running = 4,
        Success = 5,
        Disabled = 6,
        Assertion = 7,
        FlowchartEnabled = 8,
        FlowchartDisabled = 9,

        AssertionsFound = Solved,
        Fact = Facts,
        ErrorsFound = Error,
        OKWarningsPresent = Running,
        OK = Success,
        AssertionsToCheck = Assertion,
        NotCompiled = FlowchartEnabled,
        CompileFailed = FlowchartDisabled
    }
}
