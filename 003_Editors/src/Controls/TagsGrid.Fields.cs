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
        private bool IeVwmYrvbbI;

        /// <summary>Set by Dispose.</summary>
        private bool XQ4wmFKnLGO;

        /// <summary>The row as it was before the current edit (ItemOldValue).</summary>
        private TagsListItem PXHwmVF4Os7 = new TagsListItem();

        /// <summary>The rows added, changed or deleted since the last save (UpdatedItems).</summary>
        private List<TagsListItem> scMwmDZDNXd = new List<TagsListItem>();

        /// <summary>The selected index kept across a reorder (OldSelectedIndex).</summary>
        private int iCGwmGEiRnI;

        /// <summary>Set while a cell of the grid is in edit (IsEditingCell).</summary>
        private bool ERpwmel8KHr;

        /// <summary>The row in edit (EditingItem).</summary>
        private TagsListItem Uopwm0mVHNp;

        /// <summary>The grid's group: the document name after its first separator, with '\'.</summary>
        private string SElwmKOwjtJ;

        /// <summary>The grid's server (the document's ServerType name).</summary>
        private string teiwmq3F0GU;

        /// <summary>The handlers of UpdateViewEvent.</summary>
        private static UpdateView ts0wmBoH9T6;

        /// <summary>The handlers of InsertNewTagEvent.</summary>
        private static InsertNewTag APswmvn5b4p;

        /// <summary>The handlers of RefreshEvent (the field-like event of TagGrid.xaml.cs).</summary>
        private static Refresh UVhwm6yvlFc { get { return RefreshEvent; } set { RefreshEvent = value; } }

        /// <summary>The handlers of SaveDocumentEvent.</summary>
        private static SaveDocument XBhwmR04b3N { get { return SaveDocumentEvent; } set { SaveDocumentEvent = value; } }

        /// <summary>The handlers of DocumentExistsEvent.</summary>
        private static DocumentExists SPkwm3op7gV { get { return DocumentExistsEvent; } set { DocumentExistsEvent = value; } }

        /// <summary>The handlers of UpdateLogicalTreeEvent.</summary>
        private static UpdateLogicalTree BbMwmXn7oyN { get { return UpdateLogicalTreeEvent; } set { UpdateLogicalTreeEvent = value; } }

        /// <summary>Cleared while TagsGrid_Highlight changes the selection, so no tree update is sent.</summary>
        private bool WU1wm1gLh5m = true;

        /// <summary>Set while a message box of the grid is open.</summary>
        private bool Leywmm5ALTb;

        /// <summary>Set to ignore UpdateGrid calls.</summary>
        private bool OT9wmTWBujg;

        /// <summary>The loaded rows not yet moved into the grid (CachItemsToList moves 200 at a time).</summary>
        private List<TagsListItem> RZ4wmrNO21c = new List<TagsListItem>();

        /// <summary>The tag managers changed by the grid, by name, saved by SaveManagers.</summary>
        private Dictionary<string, TagManager> JrHwmWjiGUc = new Dictionary<string, TagManager>();

        /// <summary>The tags and vectors changed by the grid, whose views SaveTagsGrid refreshes.</summary>
        private List<ITypeString> wjhwmAxqM9L = new List<ITypeString>();

        /// <summary>The conflicts found while saving, shown in TagsGridErrors.</summary>
        private List<TagsListErrorItem> dH8wmZ7cMoA = new List<TagsListErrorItem>();

        /// <summary>Released by Dispose.</summary>
        private object QLcwmEGZLOw;

        /// <summary>Set by a paste of an empty row: the row index does not move on.</summary>
        private bool F7IwmfFxWsl;

        /// <summary>The result AddNewItem gives for a pasted value that was taken.</summary>
        private bool a3vwmhyRW7v;

        /// <summary>Set while a paste runs (IsPasting).</summary>
        private bool F8LwmCPAIq7;

        /// <summary>
        /// The server a tag without communication has (InitializeDummyTag sets it): it does not link
        /// the tag to a server.
        /// </summary>
        private string dummyServer = ServerType.SCADA.ToString();

        /// <summary>
        /// The group that does not link a tag elsewhere: the grid's own (as the driver editor's
        /// check skips the document's own group).
        /// </summary>
        private string wildcardGroup { get { return SElwmKOwjtJ; } }

        private void S3YwmQUy4Ip(TagsListItem tag, ITag modelTag) { InitializeDummyTag(tag, modelTag); }

        private bool e7CwmtjS8DK(TagsListItem item, ITag serverTag) { return HasDriverConnection(item, serverTag); }

        private void yyBwh4D3sKZ(TagsListItem curr, ITag t, TagManager manager) { CheckTagOnServer(curr, t, manager); }

        private ICommURI X79whzIrv6g(TagsListItem curr) { return GetCommURI(curr); }

        private void f6Jwhk2CVBA() { CachItemsToList(); }

        private void i7UwhMIQZ0u() { SaveManagers(); }

        private void e9jwhy0HQGH(TagsListItem editItem) { RunTagUpdate(editItem); }

        private bool IrRwmNZT3Q2(TagsListItem tagItem) { return HasTagManager(tagItem); }

        private bool n3MwmldWoyo(TagsGrid grid, int rowIndex, int colindex, string value) { return AddNewItem(grid, rowIndex, colindex, value); }

        private void W4QwmIpfMaf(TagsGrid grid, int rowIndex, string rowText) { PasteRow(grid, rowIndex, rowText); }

        private void lprwm2cfs4w(DataGrid dataGrid) { CopySelectedCellsToClipboard(dataGrid); }

        private void MVmwmu40UWu(DataGrid dataGrid) { DeleteSelectedCells(dataGrid); }

        private void VVVwmHoNTsQ(object sender, DataGridCellEditEndingEventArgs e) { TagsGrid_CellEditEnding(sender, e); }
    }
}
