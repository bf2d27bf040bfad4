/*
 * Imports tags chosen in a dialog into this driver's tag grid. TagIntegration sends Snmp drivers
 * to their own routine and otherwise shows the dialog. For each chosen item it finds or resolves a
 * comm tag and passes it to AddTagIntegrationItemToTheDriver. That method builds the row's item
 * string, replaces any row for the same tag, adds the new row and records an undo memento. All of
 * this forms one compound undo step, which ends after empty rows are removed and a blank row is
 * appended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DriverRemoval;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using Memento;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;

namespace DriverEditor
{
	public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
	{
        public void TagIntegration()
		{
			if (m_oDocument == null)
				return;

			// Snmp drivers skip the generic dialog entirely.
			if (m_oDocument.DriverType == "Snmp")
			{
				SnmpTagIntegration();
				return;
			}

			var dlg = new Dialogs.TagIntegrationDlg(m_oDocument.DriverType, m_oDocument.PropsDocument, isReadOnly);

			var result = dlg.ShowDialog();

			// A cancelled or closed dialog leaves the driver untouched.
			if (result == null || result.Value == false)
				return;

			List<TagIntegrationItem> tags = dlg.Tags;

			if (tags == null)
				return;

			// add to undo.
			undoHistory.BeginCompoundDo();

			foreach (TagIntegrationItem tag in tags)
			{
				// A missing or dummy runtime tag falls back to ResolveTagComm using the dialog's
				// tags document.
				ITagComm itag = TagManager.GetRuntimeTagFromTagName(tag.TagName) as ITagComm;

				// check if it doesn't exist or is a special tag, like memory, script, and custom.
				if (itag == null || TagManager.IsDummyTag(itag as ITag))
					itag = ResolveTagComm(tag, dlg.TagsDocument);

				AddTagIntegrationItemToTheDriver(itag, tag);
			}

			// show it.
            Application app = Application.Current;
            Window win = app?.MainWindow;
            IViewContainer viewcont = win as IViewContainer;
			// The tag count refreshes only when the main window implements IViewContainer.
			if (viewcont != null)
				viewcont.UpdateNumberOfTags();

			RemoveEmptyItems();

			AppendNewItem(true);

			undoHistory.EndCompoundDo();
		}

		/// <summary>
		/// Cria novo uri, preenche-o e adiciona o tag integration item ao driver.
		/// </summary>
		private void AddTagIntegrationItemToTheDriver(ITagComm tag, TagIntegrationItem tagIntegrationItem)
		{
			if (tag == null || tagIntegrationItem == null)
				return;

			#region extrai mnemonica da tag

			ICommURI uri = new CommURI("")
			{
				Server = ServerType.Driver.ToString(),
				Group = m_oDocument.FullNameDocument,
			};

			// Values are joined positionally by tagNames, with a missing header contributing an
			// empty slot; headers A,B with only B=5 give "¨¨5¨".
			string commURIItemIndex = '¨'.ToString();
			foreach (string strHeader in tagNames)
			{
                if (tagIntegrationItem.Comm.ContainsKey(strHeader))
					commURIItemIndex = commURIItemIndex + tagIntegrationItem.Comm[strHeader];

				commURIItemIndex = commURIItemIndex + '¨';
			}

			uri.Item = commURIItemIndex;

			string strTagName = null;

            ITag iTag = tag as ITag;
            if (iTag != null)
			{
                // Keeps the text after the last '/'; with no '/', LastIndexOf gives -1 and nothing
                // is removed.
                strTagName = iTag.Name.ValueString.Remove(0, iTag.Name.ValueString.LastIndexOf('/') + 1);
			}
			else
			{
				TagManager tagManager = tag as TagManager;
				if (tagManager != null)
					strTagName = Paths.GetParcialPath(tagManager.Name);
			}

			// Without a usable name no row is added.
			if (string.IsNullOrEmpty(strTagName))
				return;
			#endregion

			#region preenche uri com os outros comms os dados.

			IDriverItem item1 =
				driverItems2.FirstOrDefault(x =>
				x is TagsGridDriverItem item
				&& item.Tag == tagIntegrationItem.TagName);

			// An existing row for the same tag is removed first so the tag appears only once.
			if (item1 != null)
			{
				List<int> indexes = new List<int>();

				int iIndex = driverItems2.IndexOf(item1);
				indexes.Add(iIndex);

				RemoveSelectedItems(indexes, true);

                item1.Dispose();
			}

			item1 = new TagsGridDriverItem(uri.Uri, strTagName);
			driverItems2.Add(item1);

			// The memento stores the grid's cache index and the new row, so undo can remove it.
			RemoveDriverMemento oJanela =
				new RemoveDriverMemento(arrayListCache.IndexOf(gridTags), item1);

			undoHistory.Do(oJanela);
			#endregion

			m_oDocument.IsDirty = true;
		}
    }
}
