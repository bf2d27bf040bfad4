/*
 * Tree view item that adds no behaviour to TreeViewItem.
 */
using System.Windows.Controls;

namespace Editors
{
    public class FolderEditorNode: TreeViewItem
    {
        public FolderEditorNode()
        {
            
        }
    }
}
