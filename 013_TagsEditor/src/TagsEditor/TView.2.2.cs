/*
 * Validates, inserts, removes and pastes tags in the editor's tag list, recording undo mementos
 * and marking the document dirty after each change. Insertion and paste both make unused names by
 * counting up a numeric suffix on the localized new-tag prefix, and they check the tag manager's
 * map only when the document is not DTE. Removal and paste-over read rows from the virtualizing
 * collection in descending index order and push a TagRemovalMemento before calling RemoveMany.
 * Paste then pushes an IndexSelectionMemento for the new rows before InsertTags. Large batches
 * show a progress popup, which is closed at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigurationErrors;
using Kernel.Tag;
using TagsEditor.Controls.TagsList;
using TagsEditor.DockableWindow;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
	public partial class TView : System.Windows.Controls.Grid, Editors.IView, Editors.ISelectable, System.IDisposable, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Stops at the first row whose wrapped tag reports errors, shows one message and returns
		/// false. Null rows are skipped, so an empty list returns true.
		/// </summary>
		bool ValidateTags()
		{
			for (int index = 0; index < TagList.Items.Count; index++)
			{
				var item = (DataWrapper<TagWrapper>)TagList.Items[index];
				if (item != null && item.Data.HasErrors)
				{
					CustomMessageBox.Show(Window.GetWindow(this), StringTable.Tag_Save_Error_Name);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs only for DTE documents and throws on the first tag for which
		/// VerifyUDTCrossReference, given the manager name and the tag's type, returns true. The
		/// exception carries that tag's name.
		/// </summary>
		void CheckUdtCrossReferences()
		{
			if (!((TDocument)Document).IsDTE)
			{
				return;
			}

			for (int index = 0; index < TagList.Items.Count; index++)
			{
				TagWrapper tag = ((DataWrapper<TagWrapper>)TagList.Items[index]).Data;
				if (TagManager.VerifyUDTCrossReference(((TDocument)Document).Manager.Name, tag.Type))
				{
					throw new ConfigurationException(tag.Name);
				}
			}
		}

		/// <summary>
		/// The flag is held for the whole insert and cleared only after focus has moved to the new
		/// row.
		/// </summary>
		void InsertTag()
		{
			isInsertingTag = true;
			string name = "";
			int number = 0;

			// With number starting at 0, the first candidate ends in 1, and the loop climbs until
			// it finds a name that is not taken. The map lookup upper-cases the candidate, so
			// names that differ from a map key only in case count as taken. DTE documents skip the
			// map.
			if (!((TDocument)Document).IsDTE)
			{
				do
				{
					number++;
					name = StringTable.InsertTag_NewTag + number.ToString();
				}
				while (TagManager.TagsMap.ContainsKey(name.ToUpper()) || TagNames.Contains(name) || excludedNames.Contains(name));
			}
			else
			{
				do
				{
					number++;
					name = StringTable.InsertTag_NewTag + number.ToString();
				}
				while (TagNames.Contains(name) || excludedNames.Contains(name));
			}

			DataWrapper<TagWrapper> inserted = Insert(null, name);
			undoHistory.Do(new InsertTagMemento());

			// Finds the inserted row by name, then scrolls to it and puts focus on its name cell.
			foreach (DataWrapper<TagWrapper> item in TagList.Items)
			{
				if (inserted.Data.Name == item.Data.Name)
				{
					TagList.ScrollIntoView(item);
					TagList.SetFocusTagName(TagList.Items.IndexOf(item), true);
					break;
				}
			}

			document.IsDirty = true;
			isInsertingTag = false;
		}

		void RemoveTag()
		{
			if (!TagList.HasItemSelected())
			{
				CustomMessageBox.Show(Window.GetWindow(this), StringTable.Tags_SelectOne, StringTable.Notification, MessageBoxButton.OK);
				return;
			}

			// The result picks the singular or the plural confirmation text.
			bool singleSelected = TagList.CompareSelectedItemsWithOne(true, false, false);
			string confirmText = singleSelected ? StringTable.RemoveTag_Confirm_Text : StringTable.RemoveTags_Confirm_Text;
			if (CustomMessageBox.Show(Window.GetWindow(this), confirmText, StringTable.RemoveTag_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
			{
				return;
			}

			// The popup is shown only for lists of 1000 or more rows, but it is closed at the end
			// in every case.
			if (TagList.Items.Count >= 1000)
			{
				ProgressBarPopup.Start(StringTable.ProgressBar_RemovingTags, 0d, 0d, true);
			}

			List<int> indexes = TagList.GetIndexesSelected();
			// Sorted highest first, the same order PasteTags gives to RemoveMany.
			indexes = indexes.OrderByDescending(index => index).ToList();

			// Everything pushed between the Begin and End calls is grouped as one undo step.
			undoHistory.BeginCompoundDo();

			VirtualizingCollection<TagWrapper> collection = TagList.GetVirtualizingCollection();
			if (collection != null)
			{
				List<TagWrapper> removedTags = new List<TagWrapper>();
				foreach (int index in indexes)
				{
					// The tags are collected before removal so the memento can restore them at
					// their old indexes.
					DataWrapper<TagWrapper> item = collection[index];
					removedTags.Add(item.Data);
				}

				TagRemovalMemento memento = new TagRemovalMemento(indexes, removedTags);
				PushTagMemento(memento);
				collection.RemoveMany(indexes, removedTags);
				TagList.FillDataGrid(collection);

				// Walks up two parents to a TDock and calls its OnSelected after the list has been
				// refilled.
				Grid parentGrid = Parent as Grid;
				if (parentGrid != null)
				{
					TDock dock = parentGrid.Parent as TDock;
					if (dock != null)
					{
						dock.OnSelected();
					}
				}
			}

			undoHistory.EndCompoundDo();
			document.IsDirty = true;
			ProgressBarPopup.Close();
		}

		void PasteTags(List<string> lines, int startIndex, int firstColumn)
		{
			if (lines == null || lines.Count == 0)
			{
				return;
			}

			// The popup starts only above 1000 lines.
			if (lines.Count > 1000)
			{
				ProgressBarPopup.Start(StringTable.ProgressBar_PastingTags, 0d, 0d, true);
			}

			// When the paste starts inside the existing rows, those rows are overwritten: each one
			// is removed and its line is rebuilt by FormatTagRow from the old tag.
			if (startIndex < Items.Count)
			{
				VirtualizingCollection<TagWrapper> collection = TagList.GetVirtualizingCollection();
				if (collection != null)
				{
					List<TagWrapper> replacedTags = new List<TagWrapper>();
					List<int> replacedIndexes = new List<int>();
					int lastRow = Math.Min(Items.Count, lines.Count + startIndex) - 1;
					int lineIndex = lastRow - startIndex;

					// Walks both rows and lines from lastRow back, so each line pairs with its own row.
					// Descending indexes also keep earlier positions valid while RemoveMany runs.
					for (int row = lastRow; row >= startIndex; row--)
					{
						replacedIndexes.Add(row);
						DataWrapper<TagWrapper> item = collection[row];
						lines[lineIndex] = FormatTagRow(firstColumn, lines[lineIndex], item.Data);
						lineIndex--;
						replacedTags.Add(item.Data);
					}

					TagRemovalMemento removal = new TagRemovalMemento(replacedIndexes, replacedTags);
					PushTagMemento(removal);
					collection.RemoveMany(replacedIndexes, replacedTags);
				}
			}

			List<object> newTags = new List<object>();
			int number = 0;

			foreach (string line in lines)
			{
				if (string.IsNullOrEmpty(line))
				{
					continue;
				}

				string[] fields = line.Split('\t');
				// A line with exactly 7 fields is read from column 0. Any other line is read
				// starting at firstColumn.
				int column = fields.Length == 7 ? 0 : firstColumn;
				if (fields.Length == 0)
				{
					continue;
				}

				string name = null;
				string type = "Integer";
				int dimensions = 0;
				int size1 = 0;
				int size2 = 0;
				int size3 = 0;
				bool reallocate = false;

				// Fields map to columns in order: name, type, dimensions, three sizes, reallocate
				// flag. Text that does not parse keeps the default.
				for (int fieldIndex = 0; fieldIndex < fields.Length; column++, fieldIndex++)
				{
					string field = fields[fieldIndex];
					int parsedNumber;
					switch (column)
					{
						case 0:
							name = field;
							break;
						case 1:
							type = field;
							break;
						case 2:
							if (int.TryParse(field, out parsedNumber))
							{
								dimensions = parsedNumber;
							}
							break;
						case 3:
							if (int.TryParse(field, out parsedNumber))
							{
								size1 = parsedNumber;
							}
							break;
						case 4:
							// The second and third sizes are read only once dimensions has been
							// set above 1 or 2. Example: firstColumn 1 and the line "Real\t1\t5"
							// give type Real, 1 dimension and size1 5, with no name.
							if (dimensions > 1 && int.TryParse(field, out parsedNumber))
							{
								size2 = parsedNumber;
							}
							break;
						case 5:
							if (dimensions > 2 && int.TryParse(field, out parsedNumber))
							{
								size3 = parsedNumber;
							}
							break;
						case 6:
							bool parsedFlag;
							if (bool.TryParse(field, out parsedFlag))
							{
								reallocate = parsedFlag;
							}
							break;
					}
				}

				object tag;
				// A dimensions value of 0 or anything above 3 makes a tag with no sizes. The
				// reallocate flag is used only for one-dimensional tags.
				switch (dimensions)
				{
					case 1:
						tag = TagWrapper.Allocator.alloc(type, size1);
						if (reallocate)
						{
							tag = TagWrapper.Allocator.realloc(tag, type, true);
						}
						break;
					case 2:
						tag = TagWrapper.Allocator.alloc(type, size1, size2);
						break;
					case 3:
						tag = TagWrapper.Allocator.alloc(type, size1, size2, size3);
						break;
					default:
						tag = TagWrapper.Allocator.alloc(type);
						break;
				}

				// A line whose allocation returns null adds no tag.
				if (tag == null)
				{
					continue;
				}

				if (name == null)
				{
					// The free-name search runs for each generated name and continues from the
					// last number used, so every name is checked against existing names.
					if (number == 0)
					{
						string candidate = "";
						if (!((TDocument)Document).IsDTE)
						{
							do
							{
								number++;
								candidate = StringTable.InsertTag_NewTag + number.ToString();
							}
							while (TagManager.TagsMap.ContainsKey(candidate.ToUpper()) || TagNames.Contains(candidate) || excludedNames.Contains(candidate));
						}
						else
						{
							do
							{
								number++;
								candidate = StringTable.InsertTag_NewTag + number.ToString();
							}
							while (TagNames.Contains(candidate) || excludedNames.Contains(candidate));
						}
					}
					else
					{
						bool checkMap = !((TDocument)Document).IsDTE;
						string candidate;
						do
						{
							number++;
							candidate = StringTable.InsertTag_NewTag + number.ToString();
						}
						while ((checkMap && TagManager.TagsMap.ContainsKey(candidate.ToUpper())) || TagNames.Contains(candidate) || excludedNames.Contains(candidate));
					}

					// Rebuilt from the number the search stopped on, so it equals the last
					// candidate.
					name = StringTable.InsertTag_NewTag + number.ToString();
				}

				((ITypeString)tag).SetName(document.Manager, name);
				newTags.Add(tag);
			}

			if (newTags.Count > 0)
			{
				List<int> insertedIndexes = new List<int>();
				// The new tags fill consecutive indexes from startIndex. Example: startIndex 8
				// with 5 tags gives 8 to 12.
				for (int index = startIndex; index < startIndex + newTags.Count; index++)
				{
					insertedIndexes.Add(index);
				}

				IndexSelectionMemento selection = new IndexSelectionMemento(insertedIndexes);
				PushTagMemento(selection);
				InsertTags(newTags, startIndex);
				document.IsDirty = true;
			}

			ProgressBarPopup.Close();
		}
	}
}
