/*
 * Keeps a WPF combo box in step with the object's bound selection expressions. When the user picks
 * an item, the selection handler may require an electronic signature and restores the previous
 * choice if the signature window returns false. Otherwise it writes the item's text and index into
 * selectedText and selectedIndex, copies the item's font onto the combo box and runs the
 * selection-changed logic unit. Expression writes are bracketed by InUndoRedo flags, and the logic
 * run is skipped while either flag is set. Before serialization, the combo items are rebuilt from
 * the item list.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Security;
using System;
using System.Runtime.Serialization;
using System.Windows.Controls;

namespace Graphics.Objects
{
  public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
  {
    #region Private Methods

    public override void UpdateLanguageChanged()
    {
      if (!LanguageHelper.IsLanguageEnabled)
        return;

      foreach (ComboBoxItem item in comboBox.ItemContainerGenerator.Items)
      {
        // Only items recorded in itemTexts are translated, and the stored key is resolved each
        // time rather than the item's current content.
        if (itemTexts.TryGetValue(item, out string value))
          item.Content = LanguageHelper.GetLanguageValue(value);
      }
      base.UpdateLanguageChanged();
    }
    private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ComboBoxItem comboBoxItem;

      if (initializing)
        return;

      // The signature check runs only while esignInProgress is set. On refusal the flag is cleared
      // and the removed item is reselected; that reselection raises this handler again, which
      // skips the check because the flag is now false.
      if (esignInProgress && ProjectSettingsHandler.AuditEnabled && HasEsign())
      {
        ComboBoxItem selectedItem = comboBox.SelectedItem as ComboBoxItem;
        if (selectedItem != null)
          esign.ValueParam = selectedItem.Content.ToString();
        if (!EsignHelper.ShowEsignWindow(this, ""))
        {
          esignInProgress = false;
          if (e.RemovedItems.Count > 0)
            comboBox.SelectedItem = e.RemovedItems[0];
          else
            comboBox.SelectedItem = null;
          return;
        }
      }

      esignInProgress = true;

      if (e.AddedItems.Count > 0)
      {
        comboBoxItem = e.AddedItems[0] as ComboBoxItem;
        UpdateSelectedTextFromItem(comboBoxItem);
        UpdateSelectedIndexFromItem(comboBoxItem);
        CopyItemFontToComboBox(comboBoxItem);
      }

      // Runs even when no item was added, for example when the selection is cleared.
      SyncSelectionLogic();
    }
    private void SyncSelectionLogic()
    {
      if (selectionChanged == null)
        return;
      if (selectionChanged.LogicalUnit == null)
        return;
      if (!PermissionHandler.CanEditDoAction(this))
        return;
      if (selectedText.InUndoRedo || selectedIndex.InUndoRedo)
        return;

      // The logic unit is subscribed on its first run rather than in advance.
      if (!selectionChanged.LogicalUnit.IsSubscribed)
        selectionChanged.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(selectionChanged.LogicalUnit), true);
      selectionChanged.LogicalUnit.Execute(new object[] { selectionChanged.LogicalUnit });
    }

    private void CopyItemFontToComboBox(ComboBoxItem comboBoxItem)
    {
      if (comboBoxItem == null)
        return;
      // The method returns early only if all five font properties already match; otherwise all
      // five are copied together.
      if (comboBox.FontFamily == comboBoxItem.FontFamily)
        if (comboBox.FontSize == comboBoxItem.FontSize)
          if (comboBox.FontStyle == comboBoxItem.FontStyle)
            if (comboBox.FontStretch == comboBoxItem.FontStretch)
              if (comboBox.FontWeight == comboBoxItem.FontWeight)
                return;
      comboBox.FontFamily = comboBoxItem.FontFamily;
      comboBox.FontSize = comboBoxItem.FontSize;
      comboBox.FontStyle = comboBoxItem.FontStyle;
      comboBox.FontStretch = comboBoxItem.FontStretch;
      comboBox.FontWeight = comboBoxItem.FontWeight;
    }

    private void UpdateSelectedTextFromItem(ComboBoxItem comboBoxItem)
    {
      string str;

      if (comboBoxItem != null)
        str = comboBoxItem.Content != null ? comboBoxItem.Content.ToString() : "";
      else
        return;
      // An empty SelectedText.Expr means the selected text is not written at all.
      if (SelectedText.Expr == "")
        return;
      if (selectedText.Expression != str)
      {
        selectedText.InUndoRedo = true;
        selectedText.Expression = str;
        selectedText.InUndoRedo = false;
      }
    }

    private void UpdateSelectedIndexFromItem(ComboBoxItem comboBoxItem)
    {
      string indexString;

      if (comboBoxItem == null)
      {
        // A cleared selection is stored as "-1", and nothing is written if the expression already
        // holds "-1".
        if (selectedIndex.Expression == "-1") return;
        indexString = "-1";
      }
      else
      {
        if (string.IsNullOrEmpty(SelectedIndex.Expr)) return;

        // For example, picking the third item gives IndexOf 2, which is stored as "2".
        int indexOfItem = comboBox.Items.IndexOf(comboBoxItem);

        if (selectedIndex.Expression == indexOfItem.ToString())
          return;
        indexString = indexOfItem.ToString();
      }

      // The flag is true only for the duration of the assignment.
      selectedIndex.InUndoRedo = true;

      selectedIndex.Expression = indexString;

      selectedIndex.InUndoRedo = false;
    }
    private void RebuildItemsFromList()
    {
      // Clearing first means a rebuild never duplicates items; empty list text leaves the
      // collection empty.
      comboItems.Clear();
      if (string.IsNullOrEmpty(itemsList.TextBlock.Text))
        return;
      foreach (GItem item in itemsList.Items)
      {
        // Only headers without an error update LastValidItem, so an item whose header has an error
        // keeps its last valid text.
        if (string.IsNullOrEmpty(item.Header.Error))
        {
          item.LastValidItem = item.Header.Expression;
          item.Text = item.Header.Expression;
        }
        GText text = new GText();
        text.LoadContainer(this);
        // A null LastValidItem becomes empty text.
        text.Text.Expression = item.LastValidItem?.Trim() ?? "";
        if (item.LastValidItem != null)
          text.LastValidText.Expression = item.LastValidItem.Trim();
        text.setExpressionAddressITag();
        comboItems.Add(text);
      }
    }
    public override Type getScriptWrapper()
    {
      return typeof(IComboBox);
    }
    public override IAbstractGObject getScriptWrapperObject()
    {
      return new ScriptWrappers.ComboBoxScript(this);
    }
    #endregion Private Methods

    #region Serializer
    [OnSerializing]
    void PrepareForSerialization(StreamingContext context)
    {
      if (isInitialized)
      {
        // The rebuild happens once per initialization, because clearing the flag stops later
        // serializations from repeating it.
        RebuildItemsFromList();
        isInitialized = false;
      }
      CheckSave(ref selectionChanged);
    }
    #endregion Serializer
  }
}
