using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Kernel.Tag;
using System.Linq;
using Kernel;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Controls;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;

namespace Editors.Controls
{
    public partial class TagsGrid : DataGridFix, IDisposable
    {
	//	storing group name taken from the document name, without the part before the first separator
	public void ForceUpdateGroup(string documentName)
	{
	    string name = "";
	    // Only the first "/" counts; a "\" is looked for only when the name has no "/". Example:
	    // "Area/Pumps/P1" gives "Pumps/P1".
	    int index = documentName.IndexOf("/");
	    if (index < 0)
	    {
		index = documentName.IndexOf("\\");
	    }
	    // A separator at position 0 is not stripped, so the whole name is kept.
	    if (index > 0)
	    {
		name = documentName.Substring(index + 1);
	    }
	    else
	    {
		name = documentName;
	    }
	    // Slashes become backslashes, e.g. "Pumps/P1" becomes "Pumps\P1", the form that is
	    // compared with CommUri.Group.
	    name = name.Replace("/", "\\");
	    gridGroup = name;
	}

	/// <summary>
	/// Initializes dummy tag
	/// </summary>
	/// <param name="tag">Tag list item</param>
	/// <param name="modelTag">Model tag item</param>
	private void InitializeDummyTag(TagsListItem tag, ITag modelTag = null)
	{
	    GeneralTagEnumerator path = new GeneralTagEnumerator("@" + tag.Tag, null);
	    if (path.MoveNext())
	    {
		TagManager manager = TagManager.GetManagerFromTagName(path.Current.MainTag);
		// Without a manager nothing is reset or collected; the enumerator is still disposed before
		// returning.
		if (manager == null)
		{
		    path.Dispose();
		    return;
		}
		if (modelTag == null)
		{
		    modelTag = manager.GetTag(tag.Tag, false);
		}

		if (TagManager.IsDummyTag(modelTag))
		{
		    DynamicVector vector = path.FindTag(path.Current) as DynamicVector;
		    if (vector != null)
		    {
			ICommURI commuri = new CommURI("");
			vector.Comm = commuri.Uri;
			// Each manager and each tag is collected only once, however many rows refer to it.
			if (!changedManagers.ContainsKey(manager.Name))
			{
			    changedManagers.Add(manager.Name, manager);
			}
			if (!changedTags.Contains(vector))
			{
			    changedTags.Add(vector);
			}
                        commuri.Dispose();
			commuri = null;
		    }
		}
		else if (gridGroup == modelTag.CommUri.Group)
		{
		    // Only tags whose group equals gridGroup are reset here: the value, group and URI
		    // are cleared and the server is set to SCADA.
		    ICommURI commuri = new CommURI("");
		    modelTag.Comm.Value = "";
		    modelTag.CommUri.Group = "";
		    modelTag.CommUri.Server = ServerType.SCADA.ToString();
		    modelTag.CommUri.Uri = commuri.Uri;
                    commuri.Dispose();
		    commuri = null;

		    if (changedManagers == null)
		    {
			changedManagers = new Dictionary<string, TagManager>();
		    }
		    if (!changedManagers.ContainsKey(manager.Name))
		    {
			changedManagers.Add(manager.Name, manager);
		    }
		    if (!changedTags.Contains(modelTag))
		    {
			changedTags.Add(modelTag);
		    }
		}
	    }
	    else
	    {
		// Reached when the enumerator yields nothing, so the modelTag argument names the tag when
		// given, else the row's tag name is used.
		string message = string.Format(StringTable.TagsGrid_TagPropertyError, modelTag != null ? modelTag.AtomicName : tag.Tag);
		// isMessageBoxOpen is true only while the message box is open.
		isMessageBoxOpen = true;
		CustomMessageBox.Show(message, "Tag is UDT");
		isMessageBoxOpen = false;
	    }
	    path.Dispose();
	    path = null;
	}

	/// <summary>
	/// Removes the selected tag items, except the last row of the grid
	/// </summary>
	/// <param name="a">Datagrid control</param>
	private void InitializeDummyEnum(DataGrid a)
	{
	    List<TagsListItem> items = new List<TagsListItem>();
	    foreach (object o in a.SelectedItems)
	    {
		// The grid's last row is never removed, even when selected.
		if (o is TagsListItem && Items.IndexOf(o) < Items.Count - 1)
		{
		    items.Add(o as TagsListItem);
		}
	    }
	    RemoveItemsList(items);
	}
    }
}
