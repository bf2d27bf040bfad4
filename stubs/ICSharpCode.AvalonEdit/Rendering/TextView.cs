// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Rendering): the element that shows the text of
// a text area. Here it holds the text area's scrolled text; drag-and-drop events over the text
// reach it before the text area handles them.
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class TextView : Decorator
    {
        public TextView()
        {
            AllowDrop = true;
        }
    }
}
