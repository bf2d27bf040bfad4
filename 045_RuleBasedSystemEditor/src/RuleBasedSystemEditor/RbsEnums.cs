namespace RuleBasedSystemEditor
{
    /// <summary>
    /// The kind of diagram element or palette: the kinds RBSDocument.GetDiagramType finds an element
    /// in (Rules, LogicalOperators, Actions, Flowchart, Goals, Unknown), the palettes BlockView
    /// creates (RulesPack, Conditional, LogicalOperator, Action, Goal) and the ends of a connector
    /// (SvConnectorsTo: Connector, BS_TYPE_CONDITION, BS_TYPE_OPERATOR).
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
        // The kinds RBSDocument.GetBlockConnectors gives a connector's target (GetDiagramType):
        // an action no element links to is typed as a condition, and a target that is a logical
        // operator takes that operator's And/Or.
        BS_TYPE_CONDITION = Rules,
        BS_TYPE_OPERATOR = LogicalOperators
    }

    public partial class RBSDocument
    {
        /// <summary>A rule document's status changed (RbsUpdateStatusEvent): its path and its status.</summary>
        public delegate void RbsUpdateStatusHandler(string path, int status);
    }
}

namespace RuleBasedSystemEditor
{
    /// <summary>
    /// The status of a rule element or of a condition (IConditionExpression.GetStatus), as
    /// RuleExpression.GetExpressionStatus counts it: 3 an error, 5 complete.
    /// </summary>
    public enum RuleElementStatus
    {
        ELEMENT_ERROR = 3,
        ELEMENT_OK = 5
    }

    /// <summary>The status a new document starts with (RBSDocument): a rule set's, which is always 0.</summary>
    public enum RuleStatus
    {
        Normal = 0
    }

    /// <summary>
    /// The data of a rule set (RBSDocument.RuleSetDataType): 0 facts (a "Fact.rbs" beside its rules),
    /// 1 assertions (an "Assertions.rbs"), as the studio creates them (005 StudioTreeView.10.xaml.cs).
    /// </summary>
    public enum RBSDocumentAdvancedType
    {
        FlatRuleSet = 0
    }

    /// <summary>RuleSetDataType's values under the names BlockView compares: facts is 0.</summary>
    public static class RuleSetDataTypeEnum
    {
        public const int Facts = 0;
    }

    /// <summary>
    /// RBSDocument.Type under the names BlockView compares: the rule documents of a rule set folder
    /// (type 1) are the rules a flowchart reuses.
    /// </summary>
    public static class RbsDocumentTypeEnum
    {
        public const int RuleSet = 1;
    }

    /// <summary>
    /// RBSDocument.Type under the names RBSView.UpdateZoomVisibility compares: a rule document (1)
    /// has the zoom of its flowchart view; the backward and hypothesis documents of other rule
    /// engines are no document type of this editor (0 to 3).
    /// </summary>
    public static class RBSDocumentType
    {
        public const int RuleBasedSystem = 1;
        public const int Backward = 4;
        public const int Hypothesis = 5;
    }

    /// <summary>RulesConfig.ModeView: 1 the blocks (flowchart) view, 0 the structure (rows) view.</summary>
    public enum ModeViews
    {
        StructureView = 0,
        FlowchartView = 1
    }

    /// <summary>
    /// A rule document's status that RbsHelper changes when a flowchart's rule is renamed or
    /// deleted: the flowchart rule's (RBSEditor.CreateRbsDocument(..., 8, ...), RulesConfig's status 8).
    /// </summary>
    public static class StatusInEdition
    {
        public const int Edition = 8;
    }

    /// <summary>RBSDocument's Type and Status under the names RbsDocProperty compares.</summary>
    public static class RuleBasedSystemLib
    {
        public static class RbsType
        {
            public const int Rules = 1;
            public const int Facts = 2;
            public const int Assertions = 3;
        }

        public static class RbsStatus
        {
            /// <summary>A flowchart rule: its trigger, frequency and database prefix are shown.</summary>
            public const int Script = 8;
        }
    }
}

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    /// <summary>A condition's status (GetStatus) as RuleElementStatus counts it: complete (5) or not.</summary>
    public enum ExpressionStatus
    {
        INVALID_EXPRESSION = 3,
        VALID_EXPRESSION = 5
    }
}

namespace RuleBasedSystemEditor.Objects.Properties
{
    /// <summary>RBSDocument's Status and Type under the names RBSView's constructor compares.</summary>
    public static class Status
    {
        /// <summary>A rule that is being edited: a single rule (RBSEditor.CreateRbsDocument(..., 2, ...)).</summary>
        public const int EDITABLE = 2;
    }

    public static class Type
    {
        public const int FACT = 2;
    }
}
