using System.Collections.Generic;
using System.Windows.Controls;
using Kernel.Helpers;
using Kernel.Tag;

namespace Editors.Controls
{
    public partial class TagsGrid
    {
        // The pieces read these fields and methods under these names.

        /// <summary>The root element of TagsGrid.xaml (x:Name TGrid), set by Connect.</summary>
        internal TagsGrid TGrid;

        /// <summary>Set once InitializeComponent has loaded the view.</summary>
        private bool _contentLoaded;

        /// <summary>Set by Dispose.</summary>
        private bool _disposed;

        /// <summary>The row as it was before the current edit (ItemOldValue).</summary>
        private TagsListItem itemOldValue = new TagsListItem();

        /// <summary>The rows added, changed or deleted since the last save (UpdatedItems).</summary>
        private List<TagsListItem> updatedItems = new List<TagsListItem>();

        /// <summary>The selected index kept across a reorder (OldSelectedIndex).</summary>
        private int oldSelectedIndex;

        /// <summary>Set while a cell of the grid is in edit (IsEditingCell).</summary>
        private bool isEditingCell;

        /// <summary>The row in edit (EditingItem).</summary>
        private TagsListItem editingItem;

        /// <summary>The grid's group: the document name after its first separator, with '\'.</summary>
        private string gridGroup;

        /// <summary>The grid's server (the document's ServerType name).</summary>
        private string gridServer;

        /// <summary>The handlers of UpdateViewEvent.</summary>
        private static UpdateView updateViewEvent;

        /// <summary>The handlers of InsertNewTagEvent.</summary>
        private static InsertNewTag insertNewTagEvent;

        /// <summary>Cleared while TagsGrid_Highlight changes the selection, so no tree update is sent.</summary>
        private bool updateTreeOnSelection = true;

        /// <summary>Set while a message box of the grid is open.</summary>
        private bool isMessageBoxOpen;

        /// <summary>Set to ignore UpdateGrid calls.</summary>
        private bool ignoreUpdates;

        /// <summary>The loaded rows not yet moved into the grid (CachItemsToList moves 200 at a time).</summary>
        private List<TagsListItem> cachedItems = new List<TagsListItem>();

        /// <summary>The tag managers changed by the grid, by name, saved by SaveManagers.</summary>
        private Dictionary<string, TagManager> changedManagers = new Dictionary<string, TagManager>();

        /// <summary>The tags and vectors changed by the grid, whose views SaveTagsGrid refreshes.</summary>
        private List<ITypeString> changedTags = new List<ITypeString>();

        /// <summary>The conflicts found while saving, shown in TagsGridErrors.</summary>
        private List<TagsListErrorItem> saveErrors = new List<TagsListErrorItem>();

        /// <summary>Released by Dispose.</summary>
        private object QLcwmEGZLOw;

        /// <summary>Set by a paste of an empty row: the row index does not move on.</summary>
        private bool pastedEmptyRow;

        /// <summary>The result AddNewItem gives for a pasted value that was taken.</summary>
        private bool skipPastedRow;

        /// <summary>Set while a paste runs (IsPasting).</summary>
        private bool isPasting;

        /// <summary>
        /// The server a tag without communication has (InitializeDummyTag sets it): it does not link
        /// the tag to a server.
        /// </summary>
        private string dummyServer = ServerType.SCADA.ToString();

        /// <summary>
        /// The group that does not link a tag elsewhere: the grid's own (as the driver editor's
        /// check skips the document's own group).
        /// </summary>
        private string wildcardGroup { get { return gridGroup; } }
    }
}
