/*
 * Provides cloning, handler naming, error checks, validation and the audit message for a list box
 * object. Clone copies the base object, swaps in cloned sub-objects, then rebuilds one display
 * text per item from the cloned item list. HasError and Validate check the same expressions,
 * brushes and display items, with the selection handler optional.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows;

using Kernel;
using Kernel.Graphics;
using Kernel.Interfaces;
using Kernel.Messages;
using Kernel.Tag;
using Graphics.Barcodes;

using Utility.Overloads;

using Common;
using Graphics.Objects.Properties;
using Graphics.Tools;
using Kernel.Messages.Categories.Producer.ConfigMachines.Graphics;

namespace Graphics.Objects
{
  partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler,
    INumberOfDecimals
  {
    #region Methods

    public override object Clone()
    {
      GListBox clone = (GListBox)base.Clone();
      // The logic clone is given the new list box, presumably so the handler belongs to the copy.
      clone.SelectionChanged = SelectionChanged.Clone(clone) as GLogic;
      clone.ItemsList = ItemsList.Clone() as GItemList;

      // Items whose header has no error take the header expression as their last valid value.
      // Items with an error keep their previous value.
      foreach (GItem item in clone.ItemsList.Items)
      {
        if (String.IsNullOrEmpty(item.Header.Error))
        {
          item.LastValidItem = item.Header.Expression;
          item.Text = item.Header.Expression;
        }

        // One display text per item, bound to the clone and appended in order, so LBItems lines up
        // with ItemsList. A null last valid value gives empty text.
        GText temp = new GText();
        temp.LoadContainer(clone);
        temp.Text.Expression = item.LastValidItem?.Trim() ?? "";

        if (item.LastValidItem != null)
        {
          temp.LastValidText.Expression = item.LastValidItem.Trim();
        }

        clone.LBItems.Add(temp);
      }

      clone.SelectedIndex = SelectedIndex.Clone() as GExpr;
      clone.SelectedText = SelectedText.Clone() as GExpr;
      clone.CornerRadius = CornerRadius.Clone() as GCornerRadius;
      clone.Foreground = Foreground.Clone() as GPropBrush;
      clone.Background = Background.Clone() as GPropBrush;
      clone.HighlightItem = HighlightItem.Clone() as GPropBrush;
      clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
      clone.Esign = Esign.Clone() as GEsignConfig;
      return clone;
    }

    public override void ResetFunctionNames()
    {
      base.ResetFunctionNames();

      if(_selectionChanged != null)
      {
        // For a list box named List1 the handler becomes "List1_" followed by
        // SelectionChangedSuffix.
        SelectionChanged.ResetFunctionName(String.Format("{0}_{1}", Name.Text, SelectionChangedSuffix));
      }
    }

    public override string getIndex()
    {
      return "listbox.html";
    }

    public override bool HasError
    {
      get
      {
        // A missing selection handler counts as no error. Any failing part stops the check early.
        if (base.HasError ||
            (_selectionChanged != null && _selectionChanged.HasError) ||
            m_exprSelectedIndex.HasError ||
            m_exprSelectedText.HasError ||
            _foreground.HasError ||
            _background.HasError ||
            _highlightItem.HasError)
        {
          return true;
        }

        foreach (GText item in _items)
        {
          if (item.HasError)
          {
            return true;
          }
        }

        return false;
      }
    }

    public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
    {
      bool ret = base.Validate(ref errors, fileName, filePath);

      // Using &= runs every validation even after a failure, so all errors are collected.
      ret &= _selectionChanged != null ? _selectionChanged.Validate(_selectionChanged.Code, ref errors, "Selection Changed", Name.Text, fileName) : true;

      ret &= m_exprSelectedIndex.Validate(m_exprSelectedIndex.Expression, ref errors, "Selected Index", Name.Text, fileName);
      ret &= m_exprSelectedText.Validate(m_exprSelectedText.Expression, ref errors, "Selected Text", Name.Text, fileName);

      // Because && stops early, Background is validated only when Foreground passes.
      ret &= _foreground.Validate("", ref errors, "Foreground", Name.Text, fileName) && _background.Validate("", ref errors, "Background", Name.Text, fileName);
      ret &= _highlightItem.Validate("", ref errors, "HighlightItem", Name.Text, fileName);

      foreach (GText item in _items)
      {
        ret &= item.Validate("", ref errors, "Items", Name.Text, fileName);
      }

      return ret;
    }
    
    public override string GetAuditMessage()
    {
      // Without e-sign settings there is no audit text.
      if(_esign == null)
      {
        return "";
      }

      return _esign.GetMessage();
    }
    #endregion
  }
}
