/*
 * Implements the tag view's row formatting for pasted cells, its import and export flow, and its
 * undo and redo handling. Export and import first offer to save a dirty document; export then runs
 * from a one-time Saved callback, while import simply stops if the document is still dirty. Undo,
 * redo and compound steps act on the shared undo history and, when it is the selected property, on
 * the sample tag property's own history. The canReselect flag is cleared while a selection is
 * dropped for an undo or redo step.
 */
using Editors;
using ConfigSuite;
using Kernel;
using Kernel.Helpers;
using Memento;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using WPFHelpers.DataVirtualization;
using ConfigSuite.CommonMessages;
using ConfigSuite.Common;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using WPFHelpers.XmlAdvisor;
using System.Windows.Media.Effects;
using Kernel.Licences;
using ConfigSuite.ProjectSettings;
using System.Diagnostics;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
	public partial class TView : Grid, IView
	{
		#region ===================================================== Private member functions

		/// <summary>
		/// Builds a seven-column tab-separated row. Columns before nOffset come from the selected
		/// tag, then the tab-split data, then the tag's remaining columns. With nOffset 2 and data
		/// "a\tb", it yields Name, Type, a, b, Size2, Size3 and Dynamic. Returns an empty string
		/// when the tag is null or the data is empty.
		/// </summary>
		private string FormatTagRow(int nOffset, string strData, TagWrapper List_Selected)
		{
			StringBuilder sb = new StringBuilder();

			if ((List_Selected == null) || string.IsNullOrEmpty(strData))
			{
				return sb.ToString();
			}

			string[] _lines = strData.Split('\t');

			for (int i = 0; i < nOffset; ++i)
			{
				switch (i)
				{
					case 0: sb.Append(List_Selected.Name); break;
					case 1: sb.Append(List_Selected.Type); break;
					case 2: sb.Append(List_Selected.Dimension); break;
					case 3: sb.Append(List_Selected.Size1); break;
					case 4: sb.Append(List_Selected.Size2); break;
					case 5: sb.Append(List_Selected.Size3); break;
					case 6: sb.Append(List_Selected.Dynamic); break;
					default: break;
				}
				sb.Append('\t');
			}

			for (int i = nOffset; i < nOffset + _lines.Length; ++i)
			{
				sb.Append(_lines[i - nOffset]);
				sb.Append('\t');
			}

			// A tab follows each column except the seventh, so the row gets no trailing tab when
			// the tag fills the last column.
			for (int i = nOffset + _lines.Length; i < 7; ++i)
			{
				switch (i)
				{
					case 0: sb.Append(List_Selected.Name); break;
					case 1: sb.Append(List_Selected.Type); break;
					case 2: sb.Append(List_Selected.Dimension); break;
					case 3: sb.Append(List_Selected.Size1); break;
					case 4: sb.Append(List_Selected.Size2); break;
					case 5: sb.Append(List_Selected.Size3); break;
					case 6: sb.Append(List_Selected.Dynamic); break;
					default: break;
				}

				if (i < 6)
				{
					sb.Append('\t');
				}
			}

			return sb.ToString();
		}

		private void Export()
		{
			if (document == null)
			{
				return;
			}

			// A clean document is exported at once, with no prompt.
			if (!document.IsDirty)
			{
				PerformExport();
				return;
			}

			if (CustomMessageBox.Show(Window.GetWindow(this), StringTable.TView_ImportExport_Confirm_Text, StringTable.TView_Export_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
			{
				return;
			}

			// Export is deferred until the save finishes. OnDocumentSaved runs it and then
			// unregisters itself, so later saves do not export again.
			document.RegisterSaved(OnDocumentSaved);
			MenuCommand("Save");
		}

		private void PerformExport()
		{
			try
			{
				// Runs ExportTags synchronously on the UI thread. Its exceptions are logged rather
				// than raised.
				Dispatcher.Invoke(new Action(ExportTags));
			}
			catch (Exception ex)
			{
				Logger.Log(LogLevel.MessageSeverity.Error, StringTable.Export_Message + " " + ex.Message);
			}
		}

		private void OnDocumentSaved(object sender, EventArgs e)
		{
			PerformExport();

			var doc = document;
			if (doc != null)
				doc.UnregisterSaved(OnDocumentSaved);
		}

		private void Import()
		{
			// Saves only if the user agrees. If they decline, or the document is still dirty after
			// the save, the import is abandoned.
			if (document.IsDirty &&
				CustomMessageBox.Show(Window.GetWindow(this), StringTable.TView_ImportExport_Confirm_Text, StringTable.TView_Import_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
			{
				MenuCommand("Save");
			}

			if (document.IsDirty)
				return;
			try
			{
				Dispatcher.Invoke(new Action(ImportTags));
			}
			catch (Exception ex)
			{
				// Only IO failures are shown to the user, but every failure is logged.
				if (ex is IOException)
				{
					CustomMessageBox.Show(ex.Message, StringTable.Import_ErrorMessage);
				}

				Logger.Log(LogLevel.MessageSeverity.Error, StringTable.Import_ErrorMessage + " " + ex.Message);
			}
		}

		#endregion

		#region ===================================================== Public member functions

		public Boolean CanReselectInUndoRedo
		{
			get
			{
				return canReselect;
			}
		}

		public void Undo()
		{
			if (!undoHistory.CanUndo)
				return;

			// Captured before the undo, so the scroll below depends on the counts as they were
			// before the change.
			var olditems = tagObjects.Count != indexTagWrappers.Count;
			// Either the selection is cleared and reselection disabled during the undo, or the
			// selected sample tag property undoes its own change first.
			if (TagList.CompareSelectedItemsWithOne(false, true, false))
			{
				TagList.SelectedIndex = -1;
				canReselect = false;
			}
			else
			{
				if (SelectedTProperty is TPropertySampleTag)
				{
					((TPropertySampleTag)SelectedTProperty).Undo();
				}
			}
			undoHistory.Undo();

			canReselect = true;

			// Marked dirty, then the history may clear that flag on the document.
			document.IsDirty = true;

			undoHistory.ClearIsDirty(document);

			if (!olditems)
				return;

			var _listItems = (CollectionView)TagList.Items;
			if (_listItems.Count <= 0)
				return;

			TagList.ScrollIntoView(TagList.Items[0]);
		}

		public void Redo()
		{
			if (!undoHistory.CanRedo)
				return;

			if (TagList.CompareSelectedItemsWithOne(false, true, false))
			{
				TagList.SelectedIndex = -1;
				canReselect = false;
			}
			else
			{
				if (SelectedTProperty is TPropertySampleTag)
				{
					((TPropertySampleTag)SelectedTProperty).Redo();
				}
			}

			undoHistory.Redo();

			canReselect = true;

			// Marks the document dirty only while undo steps remain.
			if (undoHistory.UndoCount != 0)
				document.IsDirty = true;

			var listItems = ((CollectionView)TagList.Items);
			if (listItems.Count <= 0)
				return;

			// Unlike Undo, the counts are compared after the step.
			if (tagObjects.Count != indexTagWrappers.Count)
			{
				TagList.ScrollIntoView(TagList.Items[0]);
			}
		}

		public void BeginComposedMemento()
		{
			// The shared history opens first and the sample tag property second, and
			// EndComposedMemento closes them in reverse order so the two stay nested.
			undoHistory.BeginCompoundDo();
			if (SelectedTProperty is TPropertySampleTag)
			{
				((TPropertySampleTag)SelectedTProperty).BeginCompoundDo();
			}
		}

		public void EndComposedMemento()
		{
			if (SelectedTProperty is TPropertySampleTag)
			{
				((TPropertySampleTag)SelectedTProperty).EndCompoundDo();
			}
			undoHistory.EndCompoundDo();
		}

		public Boolean IsCompoundindDo
		{
			get
			{
				// Reports false when no undo history exists.
				return undoHistory?.IsCompoundindDo ?? false;
			}
		}

		/// <summary>
		/// Backed by isFocusPending rather than a separate field.
		/// </summary>
		public bool IsPastingCells
		{
			get
			{
				return isFocusPending;
			}
			set
			{
				isFocusPending = value;
			}
		}
		#endregion
	}
}
