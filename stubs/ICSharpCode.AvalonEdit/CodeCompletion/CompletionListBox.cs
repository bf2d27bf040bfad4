// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.CodeCompletion): the list box of a completion
// list.
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public class CompletionListBox : ListBox
    {
    }
}
