namespace RuleBasedSystemEditor.Mementos
{
    /// <summary>
    /// Marker with no members, as IRbsActionRefreshViewMemento: mementos implementing it change the
    /// rules and need the rules view refreshed after undo or redo (RBSView.Undo/Redo).
    /// </summary>
    public interface IRbsRuleRefreshViewMemento
    {
    }
}
