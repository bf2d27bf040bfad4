using System.Windows.Media.Imaging;
using Editors;

namespace Suite.Controls
{
    /// <summary>
    /// The pieces of StudioTreeNode name the node's state under two sets of names: the fields are those of
    /// StudioTreeNode.Core.cs, and here the other pieces' names (StudioTreeNode.cs, StudioTreeNode.Naming.cs, StudioTreeNode.RenameNode.cs) read and set the same fields.
    /// _renaming (a rename of the files running, StudioTreeNode.RenameNode.cs) and isSafeRenaming (cleared after a safe rename,
    /// StudioTreeNode.Naming.cs) were declared in no piece.
    /// </summary>
    public partial class StudioTreeNode
    {
        private BitmapImage icon { get => nodeIcon; set => nodeIcon = value; }

        private IDocument document { get => doc; set => doc = value; }

        private IEditor editor { get => nodeEditor; set => nodeEditor = value; }

        private int rbsRulesetDataType { get => ruleSetDataType; set => ruleSetDataType = value; }

        private string _nodeName { get => nodeName; set => nodeName = value; }

        private bool _renaming;

        private bool isSafeRenaming;
    }
}
