/*
 * Handles buttons and clipboard actions inside the property grid. The expression button opens a
 * modal logic dialog, seeded from the text box in the enclosing combo box item, and writes the
 * edited source back into that text box. The trend button calls ConvertTrend on the item's value.
 * Tag rows are copied to the clipboard as tab-delimited text by the context menu or the copy
 * command through CopySelectedTags. The paste menu calls PasteTags, which merges clipboard lines
 * into the grid's tag collection through AddOrUpdateTag inside one compound undo step on the
 * owning view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;
using Editors;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;
using Graphics;
using Graphics.Objects;
using System.Linq;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Editors.Dialogs;
using Graphics.Objects.Properties;

namespace Suite.Controls.GridProperty
{
    public partial class PropertyGrid : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Walks from the clicked button to its PropertyItem (its DataContext) and then to the
        /// nearest ComboBoxItem ancestor; the dialog only opens when both exist and the item's
        /// value is a GExpr.
        /// </summary>
        private void OnEditExpressionClick(object sender, RoutedEventArgs e)
        {
            string logicCode = "";

            if(!(sender is Button senderButton)) return;

            string logicHeader;

			Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem = senderButton.DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
            if (propertyItem == null) return;

            ComboBoxItem comboItem = WPFHelpers.WPFHelper.GetVisualParent<ComboBoxItem>(senderButton);
            if (comboItem == null) return;

            var textBox = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(comboItem);

            if (textBox != null)
                logicCode = textBox.Text;

			// The property item must be a CustomPropertyItem, because this cast is unchecked. A
			// non-GExpr value only resets the parent combo box to index 2.
			GExpr expr2 = ((Xceed.Wpf.Toolkit.PropertyGrid.CustomPropertyItem)propertyItem).Value as GExpr;
            if (expr2 == null)
            {
                (comboItem.Parent as ComboBox).SelectedIndex = 2;
                return;
            }

            // Stores the expression being edited in the cachedExpression field before the dialog
            // opens.
            cachedExpression = expr2;
            AbstractGObject owner = expr2.Container as AbstractGObject;

            // The header gets the owner's name as a prefix only when the expression's container is
            // an AbstractGObject.
            if (owner == null)
                logicHeader = ConfigSuite.Internationalization.StringTable.Expression;
            else
                logicHeader = owner.Name.Text + "_" + ConfigSuite.Internationalization.StringTable.Expression;

            LogicDlg logicDlg = new LogicDlg(logicHeader, "", false, true);
            logicDlg.SourceCode = logicCode;
            logicDlg.Owner = Application.Current.MainWindow;
            logicDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the dialog closes, so the Closed handler has run and
            // SourceCode holds the edited text when the next lines read it.
            logicDlg.Closed += LogicDlg_Closed;
            logicDlg.ShowDialog();

            if(textBox != null)
                textBox.Text = logicDlg.SourceCode;

            // Marks the click as handled and returns the combo box to index 2, the same selection
            // the early return sets.
            e.Handled = true;
            (comboItem.Parent as ComboBox).SelectedIndex = 2;
        }

        private void OnConvertTrendClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null) return;

			Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem = element.DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
            if (propertyItem == null) return;

			GTrendConverter trend =  ((Xceed.Wpf.Toolkit.PropertyGrid.CustomPropertyItem)propertyItem).Value as GTrendConverter;
            // Values that are not a GTrendConverter make this a no-op.
            trend?.ConvertTrend();
        }

        /// <summary>
        /// Handles copy operation for selected items as tab-delimited format
        /// </summary>
        private void CopySelectedTags(DataGridFix dataGrid)
        {
            if (dataGrid == null) return;

            try
            {
                // Cast throws if any selected row is not an ObjectTagItem; the catch below logs
                // it.
                var selectedItems = dataGrid.SelectedItems?.Cast<ObjectTagItem>().ToList() ?? new List<ObjectTagItem>();

                // With an empty selection the clipboard is left unchanged. Two rows A=1 and B=2
                // produce "A\t1\nB\t2" with no trailing newline.
                if (selectedItems.Count > 0)
                {
                    var text = string.Join("\n", selectedItems.Select(item => $"{item.Name}\t{item.Value}"));
                    Clipboard.SetText(text);
                }
            }
            catch (Exception exp)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.ObjectTagsDataGrid_CopyError, exp.Message));
            }
        }

        /// <summary>
        /// Handles paste operation for tab-delimited data
        /// </summary>
        private void PasteTags(DataGridFix dataGrid)
        {
            if (dataGrid == null) return;

            try
            {
                // Only an ObservableCollection<ObjectTagItem> source is supported; any other
                // source makes paste do nothing.
                var itemsList = ((ItemsControl)dataGrid).ItemsSource as ObservableCollection<ObjectTagItem>;
                if (itemsList == null) return;

                var pastedText = Clipboard.GetText();
                if (string.IsNullOrEmpty(pastedText)) return;

                // Splits only on '\n'. A '\r' from CRLF text stays on the last field and is
                // removed by the Trim calls below.
                var lines = pastedText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                // Snapshot of the names before pasting, so tags added by this paste are never
                // targets of value-only lines.
                var existingNames = itemsList.Select(item => item.Name).ToList();

                // When nothing is selected, FirstOrDefault yields 0, so value-only lines start at
                // the first row.
                var firstSelectedIndex = dataGrid.SelectedItems
                    .Cast<ObjectTagItem>()
                    .Select(c => itemsList.IndexOf(c))
                    .OrderBy(x => x)
                    .ToList()
                    .FirstOrDefault();

                // A view is found only when the grid's property value is a
                // GDictionaryOfObjectTags; otherwise the edits are not grouped into a compound
                // step.
                Graphics.GView view = null;
                var propItem = dataGrid.DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
                if (propItem != null)
                {
                    var dictOfTags = (((Xceed.Wpf.Toolkit.PropertyGrid.CustomPropertyItem)propItem).Value) as GDictionaryOfObjectTags;
                    if (dictOfTags != null)
                        view = dictOfTags.GetGview();
                }

                view?.BeginCompoundDo();

                foreach (var line in lines)
                {
                    var parts = line.Split('\t');
                    // The last field, trimmed, is the value for both line shapes handled below.
                    var value = System.Linq.Enumerable.LastOrDefault(parts)?.Trim();

                    // A "name\tvalue" line updates or adds that tag; for example "Speed\t10" sets
                    // Speed to "10". Lines with three or more fields are ignored.
                    if (parts.Length == 2)
                    {
                        var name = parts[0].Trim();
                        AddOrUpdateTag(itemsList, name, value);
                    }
                    else if (parts.Length == 1 && firstSelectedIndex < existingNames.Count)
                    {
                        // Value-only lines fill consecutive existing rows. For example, with names
                        // [A, B, C] and the selection starting at B (index 1), pasting "5\n6" sets
                        // B=5 and C=6. Lines beyond the last row are dropped.
                        var name = existingNames[firstSelectedIndex];
                        AddOrUpdateTag(itemsList, name, value);
                        firstSelectedIndex++;
                    }
                }

                view?.EndCompoundDo();

                ((ItemsControl)dataGrid).ItemsSource = itemsList;
            }
            catch (Exception exp)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.ObjectTagsDataGrid_PasteError, exp.Message));
            }
        }

        private void AddOrUpdateTag(ObservableCollection<ObjectTagItem> list, string name, string value)
        {
            // Matches names with case-sensitive ordinal equality. With duplicate names only the
            // first row is updated; with no match a new row is appended.
            var existing = list.FirstOrDefault(t => t.Name == name);
            if (existing != null)
            {
                existing.Value = value;
            }
            else
            {
                list.Add(new ObjectTagItem { Name = name, Value = value });
            }
        }

        private void OnCopyMenuClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem == null) return;

                // PlacementTarget is the element the context menu was opened on; the menu acts
                // only when that element is a DataGridFix.
                ContextMenu contextMenu = menuItem.Parent as ContextMenu;
                DataGridFix elements = (contextMenu?.PlacementTarget as DataGridFix);

                if (elements != null)
                    CopySelectedTags(elements);
            }
            catch (Exception exc)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.ObjectTagsDataGrid_CopyError, exc.Message));
            }
        }

        private void OnPasteMenuClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem == null) return;

                ContextMenu contextMenu = menuItem.Parent as ContextMenu;
                DataGridFix elements = (contextMenu?.PlacementTarget as DataGridFix);

                if (elements != null)
                    PasteTags(elements);
            }
            catch (Exception exc)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.ObjectTagsDataGrid_PasteError, exc.Message));
            }
        }

        private void OnCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The command is expected to be raised by the grid itself. A sender of another
                // type fails this cast, and the catch logs the error.
                DataGridFix dataGrid = (DataGridFix)sender;
                if (dataGrid != null)
                    CopySelectedTags(dataGrid);
            }
            catch (Exception exc)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.ObjectTagsDataGrid_CopyError, exc.Message));
            }
        }
    }
}
