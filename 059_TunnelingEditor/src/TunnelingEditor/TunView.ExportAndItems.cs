/*
 * Exports the tunnel items to a user-chosen CSV file, reports undo and redo counts, and keeps the
 * item list tidy. New rows are appended only when the grid is empty or its last row has a tag, so
 * blank rows never stack up. RebuildItemList then trims trailing blank rows, holding the
 * document's IsOpening flag true while it removes them.
 */
using System.Collections.Generic;

namespace TunnelingEditor
{
    using System;
    using System.IO;
    using System.Windows;
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using Editors;
    using Kernel.Helpers;
    using Microsoft.Win32;
    using TunnelingEditor.Objects;
    using TunnelingEditor.Objects.Properties;

    public partial class TunView
    {
        private void ExportToCsv()
        {
            // Declared outside the try so the finally block can close it, including when writing
            // fails partway through.
            StreamWriter streamWriter = null;
            try
            {
                var dialog = new SaveFileDialog();
                dialog.Filter = string.Format($"{StringTable.ImportExport_BrowseFilter}|*.csv");
                dialog.InitialDirectory = Paths.TunnelingPath;
                // On cancel nothing is written and the writer stays null.
                if (dialog.ShowDialog() == true)
                {
                    streamWriter = new StreamWriter(
                        new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write));
                    // Only the first character of the configured separator is used.
                    var sep = ProjectSettingsHandler.ExportSeparator[0];
                    streamWriter.WriteLine(
                        $"Quamelin Smartview version{sep}{ConfigSuite.Configuration.Version.JalleTixVersion}");
                    var list = new StringLine(sep);
                    // The embedded newline splits this into two lines: a section title and a
                    // header row.
                    streamWriter.WriteLine($"Document Settings\nEnable{sep}Filter Left{sep}Filter Rigth{sep}");
                    streamWriter.WriteLine(
                        $"{this.tunDocument.Enable}{sep}{this.fromEditor.Name}{sep}{this.toEditor.Name}\r");
                    list.Add("From");
                    list.Add("Direction");
                    list.Add("To");
                    streamWriter.WriteLine(list.ToString());
                    foreach (var item in this.Settings.Items)
                    {
                        list = new StringLine(sep);
                        // Semicolons inside a tag become spaces, so a tag such as "A;B" is written
                        // as "A B".
                        if (item.TagLeft.ToString().Contains(";"))
                        {
                            list.Add(item.TagLeft.ToString().Replace(";", " "));
                        }
                        else
                        {
                            // An empty tag is written as a single space so the column still has a
                            // value.
                            list.Add(string.IsNullOrEmpty(item.TagLeft) ? " " : item.TagLeft);
                        }

                        // Format "G" writes the enum member's name, such as its direction name,
                        // rather than its number.
                        list.Add(Enum.Format(typeof(TunDirection), item.Direction, "G"));

                        if (item.TagRight.ToString().Contains(";"))
                        {
                            list.Add(item.TagRight.ToString().Replace(";", " "));
                        }
                        else
                        {
                            list.Add(string.IsNullOrEmpty(item.TagRight) ? " " : item.TagRight);
                        }

                        streamWriter.WriteLine(list.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an I/O error, is shown to the user as a notification
                // instead of being rethrown.
                WPFHelpers.MockHelper.Mock.notification.Show(
                    Window.GetWindow(this),
                    $"{StringTable.Export_Message}{ex.Message}");
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }

        public int UndoCount => this.undoHistory.UndoCount;

        public int RedoCount => this.undoHistory.RedoCount;

        public IPropertyContainer getPropertyForDoc()
        {
            if (this.docProperty == null)
            {
                // Created on first call and cached; later calls return the same instance.
                this.docProperty = new TunDocProperty((TunDocument)this.Document);
            }

            return this.docProperty;
        }

        private void NewItemAdd(bool addArray = false)
        {
            // This prevents stacking blank rows: a row is added only if the grid is empty or its
            // last row has a left or right tag.
            if (this.dgTunItem.Items.Count == 0 || this.HasTags(this.dgTunItem.Items[this.dgTunItem.Items.Count - 1] as TunItem))
            {
                this.AppendItems(addArray);
            }
        }

        private void AppendItems(bool addArray = false)
        {
            var item = new TunItem();
            // The row number is the count before adding, so it is zero-based: with 3 items, the
            // new one gets 3.
            item.ItemRow = this.tunDocument.Items.Count;
            this.tunDocument.Items.Add(item);
            if (addArray && !this.tunDocument.InternalItems.Contains(item))
            {
                this.tunDocument.InternalItems.Add(item);
            }

            // Hooked after the item is in the document.
            this.HookExpressionBoxes(item);
        }

        private void RebuildItemList()
        {
            var positions = new List<int>();
            var trailing = true;
            // Scans backwards and stops at the first non-blank row. Index 0 is never examined, so
            // the first row is always kept.
            for (int newPosition = this.Settings.Items.Count - 1;
                 trailing && newPosition != 0 && this.Settings.Items.Count != 0;
                 newPosition--)
            {
                TunItem tun = this.Settings.Items[newPosition];
                if (tun.ParseLeftTagList.Count == 0
                    && tun.ParseRightTagList.Count == 0
                    && string.IsNullOrEmpty(tun.TagLeft)
                    && string.IsNullOrEmpty(tun.TagRight))
                {
                    // Indexes are collected in descending order, such as [4, 3], so each removal
                    // leaves the lower indexes still valid.
                    positions.Add(newPosition);
                }
                else
                {
                    trailing = false;
                }
            }

            ((TunDocument)this.Document).IsOpening = true;
            foreach (var i in positions)
            {
                this.Settings.RemoveItemAt(i);
            }

            ((TunDocument)this.Document).IsOpening = false;
        }

        private bool HasTags(TunItem item)
        {
            var state = false;
            // A null item, such as a row that is not a TunItem, counts as having no tags.
            if (item == null)
            {
                return state;
            }

            if (!string.IsNullOrEmpty(item.TagLeft) || !string.IsNullOrEmpty(item.TagRight))
            {
                state = true;
            }

            return state;
        }
    }
}
