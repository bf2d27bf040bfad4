using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Stand-in for Aga.Controls' tree model: what a TreeList asks of the program's items. An item is the
    /// program's own object, kept in TreeNode.Tag; the model makes it and tells its children.
    /// </summary>
    public interface ITreeModel
    {
        /// <summary>The children of an item (a TreeNode's Tag).</summary>
        IEnumerable GetChildren(object parent);

        /// <summary>Whether an item (a TreeNode's Tag) can have children; its row then shows an expander.</summary>
        bool HasChildren(object parent);

        /// <summary>The item of an empty row, the one the user types a name into.</summary>
        object NewNode();

        /// <summary>An item with a name and a timestamp, for a row the program adds.</summary>
        object NewNode(object o, string name, bool isEnabled, string unixTime, Type type);

        /// <summary>Whether a row (a TreeNode) holds no item yet.</summary>
        bool IsEmpty(object node);

        /// <summary>The item of a row (a TreeNode) made again from the name its item has now.</summary>
        object GetNode(object node);

        /// <summary>The item of a row (a TreeNode) whose name is wrong, shown as an error.</summary>
        object GetNodeWithVectorError(object node);
    }
}
