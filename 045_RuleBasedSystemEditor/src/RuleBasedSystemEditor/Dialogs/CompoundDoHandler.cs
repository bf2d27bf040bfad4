namespace RuleBasedSystemEditor.Dialogs
{
    /// <summary>
    /// Begins (true) or ends (false) a group of edits that undo takes back in one step, as the
    /// views' own CompoundDoHandler (EditRuleExpressionDlg.CompoundDoEvent).
    /// </summary>
    public delegate void CompoundDoHandler(bool begin);
}
