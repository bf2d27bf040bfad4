/*
 * Resets the combo box graphic object to its initial items and selection, and binds it to or
 * unbinds it from a data engine. Both methods walk comboItems the same way: plain text items
 * become combo entries directly, while items with AddressTag set or text starting with "#" are
 * subscribed as tags, keyed by their position in the list. Subscribe creates the shared item
 * collections if they are missing. With activate false it unsubscribes monitored tags, clears
 * those collections, detaches the combo event handlers and empties the items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Kernel.Engine;
using Kernel.Tag;
using Kernel.Logic;

using Graphics.Objects.Properties;


using System.Windows.Baml2006;
using System.Xaml;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
  public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
  {
    #region IGObject members ***********************************************************

    /// <summary>
    /// Assegnazione dei valori iniziali a tutte le property
    /// </summary>
    public override void SetObjectInitValues()
    {
      int index;

      // The flag is true only while items, selection and foreground are being reset, and is
      // lowered as the last step.
      initializing = true;

      base.SetObjectInitValues();

      if (clearPending)
      {
        RemoveAllItems();
        pendingItems.Clear();

        // index counts every entry in comboItems, text ones included, so a tag subscription is
        // keyed by list position; a tag item after two text items gets index 2.
        index = 0;
        foreach (GText onItem in comboItems)
        {
          if (!onItem.AddressTag && !onItem.Text.Expr.StartsWith("#"))
          {
            InsertItem(null, onItem.Text.Expr, onItem, 0);
          }
          else
          {
            onItem.SubscribeQualities(Engine, true);
            SubscribeTag(Engine, true, onItem.LastValidText.Expr, index, this, "");
            SubscribeItemTag(onItem.LastValidText.Expr, index, true, "");
          }
          index++;
        }

        clearPending = false;
      }

      if (selectedIndex != null && selectedText != null
          && (selectedIndex.LogicalExpr == null || !selectedIndex.LogicalExpr.HasTagExpression)
          && (selectedText.LogicalExpr == null || !selectedText.LogicalExpr.HasTagExpression))
      {
        // Nessun tag collegato: ripristino dei valori iniziali
        selectedIndex.Expression = selectedIndex.InitialValue;
        selectedText.Expression = selectedText.InitialValue;

        // An initial index that is not an integer falls back to -1, which clears the WPF ComboBox
        // selection.
        if (!int.TryParse(selectedIndex.InitialValue, out int iValIndex))
          iValIndex = -1;

        comboBox.SelectedIndex = iValIndex;
      }

      // Each entry is cast to ComboBoxItem, so every combo entry must be added as a ComboBoxItem.
      foreach (object item in comboBox.Items)
        ((ComboBoxItem)item).Foreground = foreground.InitialValue;

      // Foreground is also set as initial value to avoid the first event will color the text in initial value
      foreground.SelectedBrush = foreground.InitialValue;

      if (actionsByName != null)
      {
        actionsByName.Clear();
      }

      initializing = false;
    }

    /// <summary>
    /// Creazione collegamento con il motore di acquisizione dati
    /// </summary>
    /// <param name="eng"></param>
    /// <param name="activate"></param>
    public override void Subscribe(IEngine eng, bool activate)
    {
      int index;
      char delimiter = ';';

      // Each collection is created only when null, so a repeated Subscribe keeps whatever it
      // already holds.
      if (pendingItems == null)
        pendingItems = new List<object>();
      if (runtimeItems == null)
        runtimeItems = new List<GComboBoxRuntimeItem>();
      if (enabledByItem == null)
        enabledByItem = new Dictionary<GComboBoxRuntimeItem, bool>();
      if (itemEvents == null)
        itemEvents = new Dictionary<GComboBoxRuntimeItem, IEvent>();
      if (tagProperties == null)
        tagProperties = new Dictionary<GComboBoxRuntimeItem, ITagProperty>();

      UpdateLanguageChanged();

      index = 0;
      base.Subscribe(eng, activate);

      foreach (GText onItem in comboItems)
      {
        // Se non è un reference effettua il subscribe altrimenti inserisce l'elemento
        if (onItem.AddressTag || onItem.Text.Expr.StartsWith("#"))
        {
          onItem.SubscribeQualities(eng, activate);
          SubscribeTag(eng, activate, onItem.LastValidText.Expr, index, this, "");
          SubscribeItemTag(onItem.LastValidText.Expr, index, activate, "");
        }
        else if (activate)
          InsertItem(null, onItem.Text.Expression, onItem, 0);
        index++;
      }

      if (!activate)
      {
        if (enabledByItem != null)
        {
          // index is not reset after the item loop, so monitored tags get indices starting at
          // comboItems.Count. TagName is split on ';': part 0 is the tag and part 1 the last
          // argument, so "A;B" gives "A" and "B".
          foreach (KeyValuePair<GComboBoxRuntimeItem, bool> monitoredColItem in enabledByItem)
          {
            if (monitoredColItem.Value)
            {
              SubscribeTag(_engine, activate: false, monitoredColItem.Key.TagName.Split(delimiter)[0], index, this, monitoredColItem.Key.TagName.Split(delimiter)[1]);
            }
            index++;
          }
        }

        if (pendingItems != null)
          pendingItems.Clear();

        if (runtimeItems != null)
          runtimeItems.Clear();

        if (enabledByItem != null)
          enabledByItem.Clear();

        // The handlers are detached before Items.Clear, so emptying the list does not reach
        // OnComboSelectionChanged.
        comboBox.SelectionChanged -= OnComboSelectionChanged;
        comboBox.PreviewKeyUp -= OnComboKeyDown;
        comboBox.PreviewLostKeyboardFocus -= OnKeyboardFocusChanged;
        comboBox.Loaded -= OnLoaded;
        comboBox.DropDownOpened -= OnComboDropDownOpened;

        comboBox.Items.Clear();
        return;
      }

      // Records the item count after the plain text items above have been inserted.
      cachedItemCount = comboBox.Items.Count;

      // To subscribe events after Combobox is initialized
      comboBox.SelectionChanged += OnComboSelectionChanged;
      comboBox.PreviewKeyUp += OnComboKeyDown;
      comboBox.PreviewLostKeyboardFocus += OnKeyboardFocusChanged;
      comboBox.Loaded += OnLoaded;

      // A non-empty selectedIndex always returns here, whether or not it parsed. selectedText is
      // applied below only when selectedIndex is null or empty.
      if (selectedIndex != null && !string.IsNullOrEmpty(selectedIndex.Expr))
      {
        if (!selectedIndex.IsExpression(selectedIndex.Expr) && int.TryParse(selectedIndex.Expr, out int iValIndex))
          comboBox.SelectedIndex = iValIndex;
        return;
      }

      if (selectedText != null && !selectedText.IsExpression(selectedText.Expr))
        SetSelectedText();
    }

    #endregion
  }
}
