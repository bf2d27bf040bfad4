namespace Editors.Dialogs
{
    /// <summary>
    /// Checks a script before it is kept (GLogic.ValidateCodeEvent, LogicDlg.ValidateCodeEvent; the
    /// studio's main window answers both). Returns the error text, or null or empty when the code
    /// compiles. name is the script's name, parameters its parameter list ("(ref object val, int
    /// index)" for a MultiTagViewer column, "" otherwise), isEvent is set for the event scripts of
    /// a .NET control, document is the document that holds the script, or null.
    /// </summary>
    public delegate string ValidateCodeHandler(string code, string name, string parameters, bool isMultiTagViewer, bool isExpression, bool isEvent, IDocument document);
}
