/*
 * Reacts to a change in the tag-format combo box by warning the user once, in a localized message
 * box. The warning appears only when isFilling is false, the document's default item has a nonzero
 * TsFormatIndex, and formatIndex is set (not -1) and differs from the new selection. Events whose
 * sender is not a ComboBox are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using Kernel;

namespace HistoryEditor
{
    public partial class HistoryView : ScrollViewer
    {
        private void OnTagFormatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            if (combobox == null)
                return;

            if (!isFilling)
            {
                if (Document != null)
                {
                    if (Document.DefaultItem != null)
                    {
                        if (Document.DefaultItem.TsFormatIndex != 0)
                        {
                            if (formatIndex != -1 && formatIndex != combobox.SelectedIndex)
                            {
                                MessageBox.Show(StringTable.HistoryItem_TsFormatIndex_WarningDescription, StringTable.HistoryItem_TsFormatIndex_WarningTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                                // Once formatIndex is -1, later selection changes show no warning
                                // until formatIndex is set again.
                                formatIndex = -1;
                            }
                        }
                    }
                }
            }
        }
    }
}
