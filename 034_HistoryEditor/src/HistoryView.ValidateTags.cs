/*
 * Checks each history item's tag name against the document's tags and reacts to property changes
 * on items. HandlePropertyChanged marks the document dirty for most property names and requests a
 * table check on start for storage-related ones. When a HistoryItem's TagName changes, it calls
 * RemoveFilteredItems and then reruns ValidateTags. ValidateTags writes an error string into each
 * item and sets the shared dirty flag when any item fails a check.
 */
using Kernel;
using Kernel.Tag;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Linq;

namespace HistoryEditor
{
    /// <summary>
    /// Lógica de interacción para HistoryView.xaml
    /// </summary>
    public partial class HistoryView : ScrollViewer
    {
        private void ValidateTags()
        {
            try
            {
                if (isDisposed)
                    return;

                // Reset before the loop, so dirty ends true only if some item fails a check in
                // this pass.
                dirty = false;
                // Holds the tags claimed by earlier items, so the first item to claim a tag stays
                // valid and any later item sharing one of its tags is marked duplicated.
                HashSet<ITag> itags = new HashSet<ITag>();
                foreach (HistoryItem item in historyItems)
                {
                    // Items without a tag name are skipped and keep whatever error they already
                    // had.
                    if (string.IsNullOrEmpty(item.TagName))
                        continue;

                    List<ITag> current = document.GetItemITags(item.TagName);

                    if (current.Count == 0)
                    {
                        item.Error = "Tag doesn't exists";
                        dirty = true;
                        continue;
                    }
                    else if (current.Count == 1)
                    {
                        if (current[0].AtomicName == "Invalid Tag")
                        {
                            item.Error = "Invalid Tag";
                            dirty = true;
                            continue;
                        }
                    }

                    bool duplicated = false;
                    // Tags not seen before are added even when the item turns out duplicated, so
                    // later items are still checked against them.
                    foreach (ITag it in current)
                    {
                        if (itags.Contains(it))
                        {
                            duplicated = true;
                        }
                        else
                        {
                            itags.Add(it);
                        }
                    }

                    if (duplicated)
                    {
                        item.Error = "Duplicated Tag";
                        dirty = true;
                        continue;
                    }

                    // Strips commas, dots, brackets and whitespace, then requires only digits to
                    // remain; for example "[1, 2]" leaves "12" and passes, while "a1" keeps a
                    // letter and fails.
                    if (Regex.Replace(item.Tag, @"[,\.\[\]\s]", "").Any(c => !char.IsDigit(c)))
                    {
                        item.Error = "Duplicated Tag";
                        dirty = true;
                        continue;
                    }

                    // An item that reaches this point passed every check, so any earlier error is
                    // cleared.
                    if (!string.IsNullOrEmpty(item.Error))
                    {
                        item.Error = string.Empty;
                    }
                }
            }
            catch
            {
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These names don't mark the document dirty, but the ValidateItem and EndCellEdit
            // calls below still run for every property.
            if (e.PropertyName != "IsValid" && e.PropertyName != "IsDirty" &&
                e.PropertyName != "Name" && e.PropertyName != "Path" &&
                e.PropertyName != "FullName" && e.PropertyName != "RelativeFolder" &&
                e.PropertyName != "Folder")
            {
                if (e.PropertyName == "TagName" || e.PropertyName == "Tag" ||
                    e.PropertyName == "StoreQuality" || e.PropertyName == "HistoryType" ||
                    e.PropertyName == "TableType" || e.PropertyName == "TsFormatTypeIndex" ||
                    e.PropertyName == "DatabaseConnection" || e.PropertyName == "TableName")
                {
                    Document.DefaultItem.CheckTablesOnStart = true;
                }
                Document.IsDirty = true;
                if (e.PropertyName == "TagName" && sender is HistoryItem)
                {
                    // A tag name change can alter which tags are duplicated across all items, so
                    // every item is revalidated, not only the sender.
                    RemoveFilteredItems();
                    ValidateTags();
                }
            }
            ValidateItem(null);
            EndCellEdit();
        }
    }
}
