using System;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;

#nullable enable

namespace Graphics.Objects
{
    /// <summary>
    ///     Class response to build a combobox object
    /// </summary>
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GComboBox.12.cs
        /// <summary>
        /// Updates the content of the Combo box when the language changes
        /// </summary>     
        public override void UpdateLanguageChanged()
        {
            // With languages disabled, item texts stay as they are.
            if (!LanguageHelper.IsLanguageEnabled) return;
            foreach (var item in comboBox.ItemContainerGenerator.Items)
                if (item is ComboBoxItem cbItem &&
                    itemTextMap.TryGetValue(cbItem, out var value))
                {
                    cbItem.Content = LanguageHelper.GetLanguageValue(value);
                }
            base.UpdateLanguageChanged();
        }

        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised while the control is being initialized are ignored.
            if (isInitializing) return;

            // The signature prompt runs only while checkEsign is set; it is cleared before a
            // refused change is reverted so the revert's own SelectionChanged skips the prompt,
            // and line 68 sets it again after that pass.
            if (checkEsign && ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                ComboBoxItem? dbCboItem = comboBox.SelectedItem as ComboBoxItem;

                if (dbCboItem != null)
                {
                    esignConfig.ValueParam = dbCboItem.Content.ToString(); //this should store text value
                }

                if (!EsignHelper.ShowEsignWindow(this, ""))
                {
                    checkEsign = false;

                    // A refused change restores the previously selected item, or clears the
                    // selection when there was none, and returns before any expression sync or
                    // selection logic runs.
                    if (e.RemovedItems.Count > 0)
                    {
                        comboBox.SelectedItem = e.RemovedItems[0];
                    }
                    else
                    {
                        comboBox.SelectedItem = null;
                    }

                    return;
                }
            }

            checkEsign = true;

            if (e.AddedItems.Count > 0)
            {
                ComboBoxItem? addedItem = e.AddedItems[0] as ComboBoxItem;
                SyncSelectedText(addedItem);
                SyncSelectedIndex(addedItem);
                CopyFontFromItem(addedItem);
            }

            SubscribeSelectionLogic();
        }
#endif

        private void SubscribeSelectionLogic()
        {
            if (selectionChanged == null || selectionChanged.LogicalUnit == null) return;

            if (!PermissionHandler.CanEditDoAction(this)) return;

            // Expression writes made by SyncSelectedText and SyncSelectedIndex hold InUndoRedo, so
            // selection logic is not executed while an undo or redo is being applied.
            if (selectedTextExpr.InUndoRedo || selectedIndex.InUndoRedo) return;

            if (!selectionChanged.LogicalUnit.IsSubscribed)
            {
                selectionChanged.LogicalUnit.Subscribe(_engine, this, GetLogicID(selectionChanged.LogicalUnit), true);
            }

            selectionChanged.LogicalUnit.Execute(selectionChanged.LogicalUnit);
        }

        private void CopyFontFromItem(ComboBoxItem? item)
        {
            if (item == null) return;

            // Fonts are assigned only when at least one of the five properties differs.
            if (comboBox.FontFamily == item.FontFamily &&
                comboBox.FontSize == item.FontSize &&
                comboBox.FontStyle == item.FontStyle &&
                comboBox.FontStretch == item.FontStretch &&
                comboBox.FontWeight == item.FontWeight)
            {
                return;
            }

            comboBox.FontFamily = item.FontFamily;
            comboBox.FontSize = item.FontSize;
            comboBox.FontStyle = item.FontStyle;
            comboBox.FontStretch = item.FontStretch;
            comboBox.FontWeight = item.FontWeight;
        }

        private void SyncSelectedText(ComboBoxItem? a)
        {
            if (a == null) return;

            // An empty SelectedText expression means the text is not bound, so nothing is written.
            if (SelectedText.Expr == "") return;

            string value = string.Empty;

            if (a.Content != null)
            {
                value = a.Content.ToString()!;
            }

            if (selectedTextExpr.Expression != value)
            {
                // InUndoRedo is raised only around this write and dropped right after it.
                selectedTextExpr.InUndoRedo = true;
                selectedTextExpr.Expression = value;
                selectedTextExpr.InUndoRedo = false;
            }
        }

        private void SyncSelectedIndex(ComboBoxItem? dbCboItem)
        {
            string value = string.Empty;

            if (dbCboItem == null)
            {
                // A null item writes "-1", the WPF index for no selection, even when SelectedIndex
                // is not bound; the write is skipped when "-1" is already stored.
                if (selectedIndex.Expression != "-1")
                {
                    value = "-1";
                }
            }
            else
            {
                if (string.IsNullOrEmpty(SelectedIndex.Expr)) return;

                // For example, choosing the third item writes "2", because IndexOf is zero-based.
                int index = comboBox.Items.IndexOf(dbCboItem);
                if (selectedIndex.Expression != index.ToString())
                {
                    value = index.ToString();
                }
            }

            // An empty value means the stored expression already matches, so no write happens.
            if (string.IsNullOrEmpty(value)) return;

            selectedIndex.InUndoRedo = true;
            selectedIndex.Expression = value;
            selectedIndex.InUndoRedo = false;
        }
    }
}
