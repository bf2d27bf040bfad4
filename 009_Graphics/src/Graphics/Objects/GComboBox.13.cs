/*
 * Keeps combo item headers in step with the language dictionary and, after deserialization, fills
 * in state that came back null with defaults. When the item list is empty after loading, it is
 * rebuilt either from the semicolon-separated list text or from CBItems. The selection properties,
 * brushes, corner radius, esign and decimals settings are also enabled or given defaults.
 */
#region

using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

#endregion

namespace Graphics.Objects;

public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
{
  /// <summary>
  /// With language on and input disabled, plain headers are added to the dictionary. With language
  /// off, their logical expressions are removed and the header's language expression is cleared. In
  /// both cases the base update runs last.
  /// </summary>
  public override void UpdateLanguageExpression()
  {
    if (LanguageHelper.IsLanguageEnabled)
    {
      if (!inputEnabled.ExpressionBool)
        foreach (var item in itemsList.Items)
        {
          if (!LanguageHelper.IsLanguageEnabled) continue;
          if (string.IsNullOrEmpty(item.Header.Expression)) continue;
          // Headers containing '@' or '#' are kept out of the dictionary.
          if (item.Header.Expression.Contains('@')) continue;
          if (!item.Header.Expression.Contains('#'))
            LanguageHelper.UpdateLanguageDictionary(item.Header.Expression);
        }
    }
    else
    {
      foreach (var item in itemsList.Items)
      {
        // A header with no logical expression has nothing to remove, so it is skipped before its
        // Expr is inspected.
        if (item.Header.LogicalExpr is null) continue;
        if (item.Header.Expr.Contains('@')) continue;
        if (item.Header.Expr.Contains('#')) continue;
        RemoveExpr(item.Header.LogicalExpr);
        item.Header.UpdateLanguageExpression(null);
      }
    }

    base.UpdateLanguageExpression();
  }

  /// <summary>
  /// The serializer calls this after loading, so any field restored as null is created here before
  /// use.
  /// </summary>
  [OnDeserialized]
  private void RestoreComboState(StreamingContext context)
  {
    InitLogic(selectionChanged);
    if (selectionChanged is not null) selectionChanged.IsEnabled = true;

    if (selectedText is not null)
    {
      selectedText.IsEnabled = true;
      // Selected Text accepts only string constants, while Selected Index below accepts only
      // numeric ones.
      selectedText.AcceptStringConstants = true;
      selectedText.AcceptNumericConstants = false;
      selectedText.PropertyName = "Selected Text";
    }

    if (selectedIndex is not null)
    {
      selectedIndex.IsEnabled = true;
      selectedIndex.AcceptStringConstants = false;
      selectedIndex.AcceptNumericConstants = true;
      selectedIndex.PropertyName = "Selected Index";
    }

    if (cornerRadius is null)
    {
      cornerRadius = new GCornerRadius();
      // The style is refreshed only once the control itself exists.
      if (comboBox is not null) UpdateComboBoxStyle();
    }

    if (esign is null)
    {
      esign = new GEsignConfig();
      esign.HasEsign = false;
    }

    if (itemsList is not null)
    {
      itemsList.ParentType = "ComboBox";
      itemsList.UpdateTextExpression();
      itemsList.UpdateTextExpression();
      // Items are rebuilt only when none were restored.
      if (itemsList.Items.Count == 0)
      {
        if (!string.IsNullOrEmpty(itemsList.Text.Expression))
        {
          // Empty entries are kept, so "A;;B" yields three items, one with an empty header.
          var b = itemsList.TextBlock.Text.Split(';', StringSplitOptions.None);
          comboItems.Clear();
          for (var c = 0; c < b.Length; c++)
          {
            var d = b[c];
            var m = new GItem();
            m.Header.Expression = d;
            itemsList.Items.Add(m);
          }
        }
        else
        {
          // Indexes follow CBItems order: 0, 1, 2 and so on.
          var f = 0;
          foreach (var h in CBItems)
          {
            var s = new GItem();
            s.Header.Expression = h.Text.Expression;
            s.Index = f;
            s.Text = h.Text.Expression;
            itemsList.Items.Add(s);
            f++;
          }
        }
      }

      // A font size of 0 is replaced with 12.
      if (itemsList.Font.Size == 0) itemsList.Font.Size = 12;
    }

    foreach (var p in comboItems)
    {
      p.Text.AddressesITag = false;
      p.setExpressionAddressITag();
      // Only non-empty expressions that do not start with a quote get the property-changed
      // handler.
      if (!p.Text.Expression.StartsWith("\"") && p.Text.Expression != "")
        p.RegisterOnPropertyChanged(ProcessPropertyChanged);
    }

    if (foreground is null)
    {
      foreground = new GPropBrush();
      foreground.SelectedBrush = comboBox is not null ? comboBox.Foreground : Brushes.Black;
    }
    else if (foreground.SelectedBrush is ImageBrush)
    {
      // An image brush is not kept for the foreground; it falls back to black, and the image
      // option is hidden below.
      foreground.SelectedBrush = Brushes.Black;
    }

    foreground.ShowImage = Visibility.Collapsed;

    if (background is null)
    {
      background = new GPropBrush();
      background.SelectedBrush = comboBox is not null ? comboBox.Background : Brushes.White;
    }

    if (highlightItem is null)
    {
      highlightItem = new GPropBrush();
      highlightItem.SelectedBrush = Brushes.Blue;
    }

    highlightItem.ShowImage = Visibility.Collapsed;

    if (numberOfDecimals is null)
    {
      numberOfDecimals = new GNumberOfDecimals();
      numberOfDecimals.UseDefault = true;
    }
  }
}
