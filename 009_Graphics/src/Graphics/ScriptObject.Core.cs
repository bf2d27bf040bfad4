using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// ScriptObject's member the core's script undo steps call (and the view, on a screen's scripts) and no
    /// piece declares, written from those callers and from ValidateOnFocusChange, which reaches the
    /// script a tab edits the same way.
    /// </summary>
    public partial class ScriptObject
    {
        /// <summary>
        /// Writes the editor's text into the script of its tab and checks it; true when it has no error
        /// (or the editor is in no script tab).
        /// </summary>
        public bool ValidateTabsScript(TextEditor textEditor, bool forceInit)
        {
            if (textEditor == null)
                return true;

            // The script is the Tag of the TabItem whose content is the editor's Grid.
            GLogic logic = (WPFHelper.GetVisualParent<Grid>(textEditor)?.Parent as TabItem)?.Tag as GLogic;
            if (logic == null)
                return true;

            if (!logic.IsCompiling && logic.Code != textEditor.Text)
                logic.Code = textEditor.Text;
            logic.ValidateCode(forceInit);
            return !logic.HasError;
        }
    }
}
