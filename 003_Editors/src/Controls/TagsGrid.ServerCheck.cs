/*
 * Points a tag's communication address at this grid's server and group. A conflict error goes into
 * saveErrors when the row already has a driver connection. The tag's URI is then cleared and
 * rebuilt from GetCommURI, and the tag and its manager are recorded in changedTags and
 * changedManagers.
 */
using System;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;
using Kernel.Helpers;
using Kernel.Tag;

namespace Editors.Controls
{
    /// <summary>
    /// Logica di interazione per TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : DataGridFix, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private void CheckTagOnServer(TagsListItem curr, ITag t, TagManager manager)
        {
            TagsListErrorItem conflictitem;
            InitializeDummyTag(curr, t);

            // The conflict is only reported; the tag is still reassigned below.
            if (HasDriverConnection(curr, t))
            {
                conflictitem = new TagsListErrorItem();
                conflictitem.Tag = new TagsListItem() { Tag = t.AtomicName, Action = TGAction.New };
                conflictitem.Message = string.Format(StringTable.TagsGrid_CommConfiguredAnotherServer, curr.Tag);
                saveErrors.Add(conflictitem);
            }

            // The URI is reset to that of an empty CommURI before server, group and item are set.
            ICommURI newvaluecomm = new CommURI("");
            t.CommUri.Uri = newvaluecomm.Uri;
            newvaluecomm.Dispose();

            ICommURI oldvaluecomm = GetCommURI(curr);
            t.CommUri.Server = oldvaluecomm.Server;
            t.CommUri.Group = oldvaluecomm.Group;
            t.CommUri.Item = oldvaluecomm.Item;
            t.Comm.Value = oldvaluecomm.Uri;

            // Managers are keyed by name, so a manager is added once however many of its tags
            // change.
            if (!changedManagers.ContainsKey(manager.Name))
                changedManagers.Add(manager.Name, manager);

            if (!changedTags.Contains(t))
                changedTags.Add(t);
        }

        /// <summary>
        /// Combines the grid-wide gridServer and gridGroup with the row's own Item.
        /// </summary>
        private ICommURI GetCommURI(TagsListItem curr)
        {
            ICommURI commuri = new CommURI("");
            commuri.Server = gridServer;
            commuri.Group = gridGroup;
            commuri.Item = curr.Item;
            return commuri;
        }
    }
}
