/*
 * Adds, removes and pastes tags in the tag list of a TView, and records each change on the
 * undo/redo history so it can be reverted. Inserting picks the first free "NewTag" plus number
 * name, adds the tag and gives it focus. Removing asks for confirmation, deletes the selected rows
 * from the highest index down under one compound undo step, then renumbers the rows and refills
 * the grid. Pasting parses tab-separated lines, overwrites existing rows from the paste index
 * onward and inserts newly allocated tags there. Large operations show a progress popup, and each
 * path marks the document dirty.
 */
namespace TagsEditor
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using ConfigSuite.Internationalization;
  using Editors;
  using Errors;
  using InsertManyTagMementos;
  using Kernel;
  using Kernel.Tag;
  using Memento;
  using RemoveLastTagMementos;
  using RemoveManyTagMementos;
  using WPFHelpers.DataVirtualization;
  using WPFHelpers.Dialogs;

  public partial class TView : Grid, ISelectable, IView, IDisposable
  {
    /// <summary>
    /// Verify if all tags are correctly settled
    /// </summary>
    /// <returns> True if all properties of all tags are correctly filled, false otherwise </returns>
    private bool ValidateTags()
    {
      // Null items are skipped. The loop stops at the first tag whose wrapper reports errors, so
      // only one message is shown; an empty list returns true.
      for (int i = 0; i < TagList.Items.Count; i++)
      {
        if (TagList.Items[i] != null && ((DataWrapper<Controls.TagsList.TagWrapper>)TagList.Items[i]).Data.HasErrors)
        {
          WPFHelpers.Dialogs.CustomMessageBox.Show(Window.GetWindow(this), StringTable.Tag_Save_Error_Name);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Tags can't have the same name as a UDT
    /// </summary>
    private void VerifyTagTypes()
    {
      // The loop only does work for DTE documents. It throws TagEditorException carrying the name
      // of the first tag whose type VerifyUDTCrossReference flags against the manager name, so
      // callers must catch it.
      for (int i = 0; i < TagList.Items.Count; i++)
      {
        TagsEditor.Controls.TagsList.TagWrapper tag = ((DataWrapper<Controls.TagsList.TagWrapper>)TagList.Items[i]).Data;

        // Handle UDT version part
        if (document.IsDTE)
        {
          // Tag versions can only be compared with UDT version
          if (TagManager.VerifyUDTCrossReference(this.document.Manager.Name, tag.Type))
          {
            throw new TagEditorException(tag.Name);
          }
        }
      }
    }

    /// <summary>
    /// Implements the command InsertTag.
    /// </summary>
    private void InsertTag()
    {
      string tagName;

      // This flag stays true for the whole insertion and is cleared at the end of the method.
      isAlarmViewActive = true;

      // Outside DTE the global TagsMap is also checked, with an upper-cased key. Example: if
      // NewTag1 and NewTag2 are taken, the loop tries 1 and 2 and settles on NewTag3.
      if (!this.document.IsDTE)
      {
        int idCount = 0;

        // Auto-detect next free default tag name
        do
        {
          idCount++;
          tagName = "NewTag" + idCount.ToString();
        } while (TagManager.TagsMap.ContainsKey(tagName.ToUpper()) || (this.tagNames.Contains(tagName) || this.reservedNames.Contains(tagName)));
      }
      else
      {
        // DTE documents only check this view's tagNames and reservedNames.
        int idCount = 0;

        // Auto-detect next free default tag name
        do
        {
          idCount++;
          tagName = "NewTag" + idCount.ToString();
        } while (this.tagNames.Contains(tagName) || this.reservedNames.Contains(tagName));
      }

      // The tag is inserted before the RemoveLastTagMemento is pushed, so undo removes it again.
      var newTag = Insert(null, tagName);

      // Push a memento
      undoRedoHistory.Do(new RemoveLastTagMemento());

      // Find the newly added tag
      foreach (var item in TagList.Items)
      {
        var wrapper = (DataWrapper<TagsEditor.Controls.TagsList.TagWrapper>)item;
        // The match is made by name, which is unique by the search above. Only the first match is
        // scrolled into view and focused.
        if (newTag.Data.Name == wrapper.Data.Name)
        {
          // Scroll the newly added tag into view
          TagList.ScrollIntoView(wrapper);

          // Set focus on the newly added item
          TagList.SetFocusTagName(TagList.Items.IndexOf(wrapper), true);

          break;
        }
      }

      document.IsDirty = true;
      isAlarmViewActive = false;
    }

    /// <summary>
    /// Updates the Index property of each tag wrapper to match its position in the collection
    /// </summary>
    private void RenumberTags(VirtualizingCollection<Controls.TagsList.TagWrapper> tags)
    {
      // Both the row wrapper and the tag data hold the position. Example: after removing rows 1
      // and 3 out of 0..4, the three remaining rows get 0, 1 and 2.
      for (var i = 0; i < tags.Count; i++)
      {
        // Refresh Indices
        tags[i].Index = i;
        tags[i].Data.Index = i;
      }
    }

    /// <summary>
    /// Implements the command RemoveTag.
    /// </summary>
    private void RemoveTag()
    {
      // If selected tags
      if (!TagList.HasItemSelected())
      {

        // With nothing selected, nothing is removed and no memento is pushed.
        WPFHelpers.Dialogs.CustomMessageBox.Show(Window.GetWindow(this), StringTable.Tags_SelectOne, StringTable.Notification);
        return;
      }

      // The singular or plural wording is chosen by CompareSelectedItemsWithOne; answering No
      // aborts before any change.
      if (MessageBoxResult.No == WPFHelpers.Dialogs.CustomMessageBox.Show(Window.GetWindow(this), TagList.CompareSelectedItemsWithOne(true) ? StringTable.RemoveTag_Confirm_Text : StringTable.RemoveTags_Confirm_Text, StringTable.RemoveTag_Confirm_Caption, MessageBoxButton.YesNo))
      {
        return;
      }

      // The threshold counts the whole list, not the selection.
      if (TagList.Items.Count >= 1000)
      {
        ProgressBarPopup.Start(StringTable.ProgressBar_RemovingTags, 0d, 0d, true);
      }

      var indexList = TagList.GetIndexesSelected();

      // Rows are deleted highest first so earlier removals don't shift indexes still pending.
      // Example: a selection of 2 and 5 removes 5, then 2.
      indexList = indexList.OrderByDescending(i => i).ToList();

      // EndCompoundDo is reached even when the collection is null, so the compound step is always
      // closed.
      undoRedoHistory.BeginCompoundDo();

      var tags = TagList.GetVirtualizingCollection();

      if (tags != null)
      {
        var wrappers = new List<TagsEditor.Controls.TagsList.TagWrapper>();

        foreach (var i in indexList)
        {
          // The tag data is captured before removal and in the same descending order as indexList,
          // so the memento pairs each index with its tag.
          wrappers.Add(tags[i].Data);
        }

        // Push a memento
        PushTagMemento(new InsertManyTagsMemento(indexList, wrappers));

        tags.RemoveMany(indexList, wrappers);
        // Positions shift after removal, so indexes are refreshed before the grid is refilled.
        RenumberTags(tags);
        TagList.FillDataGrid(tags);

        // When hosted in a Grid inside a TDock, OnSelected is raised again on that dock.
        var grid = this.Parent as Grid;
        if (grid != null)
        {
          var dockable = grid.Parent as DockableWindow.TDock;

          if (dockable != null)
          {
            dockable.OnSelected();
          }
        }
      }

      undoRedoHistory.EndCompoundDo();
      document.IsDirty = true;
      // Close is called whether or not the popup was started.
      ProgressBarPopup.Close();
    }

    /// <summary>
    /// Called when paste tags.
    /// </summary>
    /// <param name="pastedTags"> Tags to paste </param>
    /// <param name="indexToPaste"> Where to paste tags </param>
    /// <param name="type"> Type of tags to paste </param>
    private void PasteTags(List<string> pastedTags, int indexToPaste, int type)
    {
      // A null or empty paste does nothing at all.
      if (pastedTags != null && pastedTags.Count > 0)
      {
        if (pastedTags.Count > 1000)
        {
          ProgressBarPopup.Start(StringTable.ProgressBar_PastingTags, 0d, 0d, true);
        }

        // A paste inside the list replaces rows from indexToPaste onward with the pasted lines; a
        // paste at or past the end only inserts.
        if (indexToPaste < Items.Count)
        {
          // Remove tags
          VirtualizingCollection<Controls.TagsList.TagWrapper> collection = TagList.GetVirtualizingCollection();
          if (collection != null)
          {
            List<Controls.TagsList.TagWrapper> removedTags = new List<Controls.TagsList.TagWrapper>();
            List<int> removedIndexes = new List<int>();

            // How many tags
            int count = pastedTags.Count;

            int i1 = Math.Min(Items.Count, count + indexToPaste) - 1;
            int i2 = i1 - indexToPaste;

            for (int i = i1; i >= indexToPaste; i--)
            {
              removedIndexes.Add(i);
              DataWrapper<Controls.TagsList.TagWrapper> wrapper = collection[i];
              string pastedTag = pastedTags[i2];
              // Each overwriting line passes through checkPastedTag with the old tag, and the
              // result replaces the line before parsing.
              pastedTag = checkPastedTag(type, pastedTag, wrapper.Data);
              pastedTags[i2] = pastedTag;
              i2--;

              removedTags.Add(wrapper.Data);
            }

            // The removed rows, listed in descending order, go into the memento so undo can put
            // them back.
            var m = new InsertManyTagsMemento(removedIndexes, removedTags);

            // Push a memento
            PushTagMemento(m);

            collection.RemoveMany(removedIndexes, removedTags);
          }
        }

        List<object> addedTags = new List<object>();
        int cpt = 0;

        foreach (string item in pastedTags)
        {
          // Skip empty lines
          if (!string.IsNullOrEmpty(item))
          {
            string[] data = item.Split('\t');
            // A seven-field line is a full row starting at the name. Shorter lines are mapped
            // starting at column type, so with type 1 the first field is the type name.
            int column = data.Length == 7 ? 0 : type;

            // Skip bad format lines
            if (data.Length > 0)
            {
              string name = null;
              // These defaults apply to any field that is absent or doesn't parse.
              string typeName = "Integer";
              int dimensions = 0;
              int rows = 0;
              int columns = 0;
              int extraDim = 0;
              bool isAtomicArray = false;

              for (int i = 0; i < data.Length; i++)
              {
                // Fields past column 6 match no case and are ignored.
                switch (column++)
                {
                  case 0:
                    name = data[i];
                    continue;

                  case 1:
                    typeName = data[i];
                    continue;

                  case 2:
                    int v;
                    if (TagsEditor.Controls.TagsObject.TryParseDimension(data[i], out v))
                    {
                      dimensions = v;
                    }

                    continue;

                  case 3:
                    int h;
                    if (int.TryParse(data[i], out h))
                    {
                      rows = h;
                    }

                    continue;

                  case 4:
                    int cols;

                    // Columns and the extra size are only read once dimensions, which comes
                    // earlier in the line, is large enough.
                    if (dimensions > 1 && int.TryParse(data[i], out cols))
                    {
                      columns = cols;
                    }

                    continue;

                  case 5:
                    int e;
                    if (dimensions > 2 && int.TryParse(data[i], out e))
                    {
                      extraDim = e;
                    }

                    continue;

                  case 6:
                    bool isAtomic;

                    if (bool.TryParse(data[i], out isAtomic))
                    {
                      isAtomicArray = isAtomic;
                    }

                    continue;
                }
              }

              // if tag is compatible with an atomic array, set default number rows and default columns to 1 for any compatible dimensions that have not been set
              if (!isAtomicArray)
              {
                // Non-atomic arrays get at least 1 for every size up to their dimension count.
                // Example: dimensions 2, rows 0 and columns -3 become 1 and 1.
                if (dimensions >= 1 && rows <= 0)
                {
                  rows = 1;
                }

                if (dimensions >= 2 && columns <= 0)
                {
                  columns = 1;
                }

                if (dimensions >= 3 && extraDim <= 0)
                {
                  extraDim = 1;
                }
              }

              object tag;

              // Any dimension count other than 1 to 3 allocates a plain scalar.
              switch (dimensions)
              {
                case 1:

                  // Atomic vectors are allocated with at least one row and renamed to their
                  // AtomicName. They are then reallocated as atomic, and a dynamic result gets one
                  // Add per row.
                  if (isAtomicArray)
                  {
                    // Create a scalar first (it inherits atomic properties, fix by realloc into a vector)
                    tag = TagsEditor.Controls.TagsList.TagWrapper.Allocator.alloc(typeName, rows == 0 ? 1 : rows);

                    if (typeof(AbstractVector).IsInstanceOfType(tag))
                    {
                      AbstractVector vector = (AbstractVector)tag;
                      vector.SetName(this.document.Manager, vector.AtomicName);

                      // Realloc properly into a vector by inputting a scalar type and the atomic boolean
                      tag = TagsEditor.Controls.TagsList.TagWrapper.Allocator.realloc(tag, typeName, true);
                      if (typeof(DynamicVector).IsInstanceOfType(tag))
                      {
                        DynamicVector dynVector = (DynamicVector)tag;
                        for (int i = 0; i < rows; i++)
                        {
                          dynVector.Add(true, true);
                        }
                      }
                    }
                  }
                  else
                  {
                    tag = TagsEditor.Controls.TagsList.TagWrapper.Allocator.alloc(typeName, rows);
                  }

                  break;

                case 2:
                  tag = TagsEditor.Controls.TagsList.TagWrapper.Allocator.alloc(typeName, rows, columns);
                  break;

                case 3:
                  tag = TagsEditor.Controls.TagsList.TagWrapper.Allocator.alloc(typeName, rows, columns, extraDim);
                  break;

                default:

                  tag = TagsEditor.Controls.TagsList.TagWrapper.Allocator.alloc(typeName);
                  break;
              }

              // A line the allocator can't turn into a tag is dropped silently, which shortens
              // addedTags.
              if (tag != null)
              {
                // Check if name is OK
                // Give an "decent" default name
                if (name == null)
                {
                  // Each unnamed row searches for a free number, continuing from the last one
                  // used.
                  if (cpt == 0)
                  {
                    // The first unnamed line searches for a free number from 1.
                    string tagName = "";
                    if (!this.document.IsDTE)
                    {
                      do
                      {
                        cpt++;
                        tagName = "NewTag" + cpt.ToString();
                      } while (TagManager.TagsMap.ContainsKey(tagName.ToUpper()) || (this.tagNames.Contains(tagName) || reservedNames.Contains(tagName)));
                    }
                    else
                    {
                      do
                      {
                        cpt++;
                        tagName = "NewTag" + cpt.ToString();
                      } while (this.tagNames.Contains(tagName) || reservedNames.Contains(tagName));
                    }
                  }
                  else
                  {
                    // Later unnamed lines continue from the previous number, because names made
                    // earlier in this paste are not yet in tagNames. Example: if NewTag1 is taken,
                    // the lines get NewTag2, then NewTag3.
                    string tagName;
                    do
                    {
                      cpt++;
                      tagName = "NewTag" + cpt.ToString();
                    } while ((!this.document.IsDTE && TagManager.TagsMap.ContainsKey(tagName.ToUpper())) || this.tagNames.Contains(tagName) || reservedNames.Contains(tagName));
                  }

                  // This rebuilds the last candidate, which the loop above found free.
                  name = "NewTag" + cpt.ToString();
                }

                ((ITypeString)tag).SetName(document.Manager, name);

                // Push the tag
                addedTags.Add(tag);
              }
            }
          }
        }

        if (addedTags.Count > 0)
        {
          List<int> mementoIndexToPaste = new List<int>();

          // The indexes are contiguous and count only the tags actually created. Example: index 3
          // with two tags gives 3 and 4.
          for (int i = indexToPaste; i < (indexToPaste + addedTags.Count); i++)
          {
            mementoIndexToPaste.Add(i);
          }

          var m = new RemoveManyTagsMemento(mementoIndexToPaste);

          // Push a memento
          PushTagMemento(m);

          // The memento is pushed before the insertion, matching the order used in the removal
          // branch.
          InsertTags(addedTags, indexToPaste);
          document.IsDirty = true;
        }

        // The popup is closed even when it was not started.
        WPFHelpers.Dialogs.ProgressBarPopup.Close();
      }
    }
  }
}
