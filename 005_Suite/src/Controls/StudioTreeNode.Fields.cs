using System.Windows.Media.Imaging;
using Editors;

namespace Suite.Controls
{
    /// <summary>
    /// The pieces of StudioTreeNode name the node's state under two sets of names: the fields are those of
    /// StudioTreeNode.11.cs, and here the other pieces' names (StudioTreeNode.cs, .6, .7) read and set the same fields.
    /// _renaming (a rename of the files running, StudioTreeNode.7.cs) and WZg8M45utwa (cleared after a safe rename,
    /// StudioTreeNode.6.cs) were declared in no piece.
    /// </summary>
    public partial class StudioTreeNode
    {
        private BitmapImage icon { get => nodeIcon; set => nodeIcon = value; }

        private IDocument document { get => doc; set => doc = value; }

        private IEditor editor { get => nodeEditor; set => nodeEditor = value; }

        private int rbsRulesetDataType { get => ruleSetDataType; set => ruleSetDataType = value; }

        private string _nodeName { get => nodeName; set => nodeName = value; }

        private bool _renaming;

        private bool WZg8M45utwa;
    }
}
