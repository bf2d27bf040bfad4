namespace RuleBasedSystemAdvancedEngine.Classes
{
    /// <summary>
    /// A node of the advanced engine's data, listed by the goal's assertion editor
    /// (NodeAssertionListProperty.DataNodes, NodeAssertionListPropertyEditorControl.DataNodes). The
    /// advanced engine is not in the repository and its callers read no member of it.
    /// </summary>
    public class DataNode
    {
    }

    /// <summary>
    /// An assertion of a goal's node (NodeAssertionCollection); as DataNode, its callers read no
    /// member of it.
    /// </summary>
    public class NodeAssertion
    {
    }
}
