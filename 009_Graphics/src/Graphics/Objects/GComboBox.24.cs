/*
 * Gives the combo box graphic object its copy, validation and e-signature behaviour. Clone
 * deep-copies every property and rebuilds the clone's display items from its copied item list.
 * HasError and Validate both gather results from the base object, the optional selection-changed
 * logic, the expression and brush properties and each display item. ContainsItem searches the
 * pending items, and the e-signature config supplies audit data.
 */
using System;
using System.Collections.Generic;
using Graphics.Objects.Properties;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects;

public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
{
    public override object Clone()
    {
        GComboBox clone = (GComboBox)base.Clone();

        // The clone is passed to the logic copy, so the copied handler is built against the new
        // combo box rather than the source.
        clone.SelectionChanged = SelectionChanged.Clone(clone) as GLogic;
        clone.InputEnabled = InputEnabled.Clone() as GBool;
        clone.ItemsList = ItemsList.Clone() as GItemList;

        foreach (GItem item in clone.ItemsList.Items)
        {
            // An item whose header has no error takes the header expression as its last valid
            // value and text. An item with an error keeps its earlier LastValidItem.
            if (string.IsNullOrEmpty(item.Header.Error))
            {
                item.LastValidItem = item.Header.Expression;
                item.Text = item.Header.Expression;
            }

            // One GText is built per copied item and loaded into the clone's container, so CBItems
            // follows ItemsList order and count.
            GText gItem = new();
            gItem.LoadContainer(clone);
            // A null LastValidItem gives empty display text, and LastValidText is then left unset.
            gItem.Text.Expression = item.LastValidItem?.Trim() ?? "";
            if (item.LastValidItem != null)
            {
                gItem.LastValidText.Expression = item.LastValidItem.Trim();
            }

            clone.CBItems.Add(gItem);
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
        // A rename only reaches the handler when one exists; for Name "Combo1" it becomes
        // "Combo1_SelectionChanged".
        if (selectionChanged != null)
        {
            SelectionChanged.ResetFunctionName($"{Name.Text}_SelectionChanged");
        }
    }

    public override string getIndex()
    {
        return "combobox.htm";
    }

    public System.Windows.Controls.ComboBox GetPreviewObject()
    {
        var root = this.Component;
        // This expects a Grid whose first child is the ComboBox; the `as` cast gives null if that
        // child is another control.
        return ((System.Windows.Controls.Grid)(object)ContentControlComponent).Children[0] as System.Windows.Controls.ComboBox;
    }

    public override bool HasError
    {
        get
        {
            if (base.HasError)
            {
                return true;
            }

            if (selectionChanged != null && selectionChanged.HasError)
            {
                return true;
            }

            if (inputEnabled.HasError
                || selectedIndex.HasError
                || selectedText.HasError
                || foreground.HasError
                || highlightItem.HasError)
            {
                return true;
            }

            foreach (GText item in comboItems)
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
        bool result = base.Validate(ref errors, fileName, filePath);

        // A missing selection-changed handler counts as valid.
        bool selectionResult = selectionChanged == null
            || selectionChanged.Validate(selectionChanged.Code, ref errors, "Selection Changed", Name.Text, fileName, "");
        // The non-short-circuit & lets every later validator still run and add its messages after
        // a failure.
        result = result & selectionResult;

        result &= inputEnabled.Validate(inputEnabled.Expression, ref errors, "Input Enabled", Name.Text, fileName, "");
        result &= selectedIndex.Validate(selectedIndex.Expression, ref errors, "Selected Index", Name.Text, fileName, "");
        result &= selectedText.Validate(selectedText.Expression, ref errors, "Selected Text", Name.Text, fileName, "");
        result &= foreground.Validate("", ref errors, "Foreground", Name.Text, fileName, "")
                  && background.Validate("", ref errors, "Background", Name.Text, fileName, "");
        result &= highlightItem.Validate("", ref errors, "HighlightItem", Name.Text, fileName, "");

        foreach (GText item in comboItems)
        {
            result &= item.Validate("", ref errors, "Items", Name.Text, fileName, "");
        }

        return result;
    }

    private bool ContainsItem(object obj)
    {
        bool result = false;
        foreach (object first in pendingItems)
        {
            // When both objects are runtime items, their own Equals is used; any other pair uses
            // object Equals.
            if (first is GComboBoxRuntimeItem runtimeItem && obj is GComboBoxRuntimeItem other)
            {
                result = runtimeItem.Equals(other);
            }
            else
            {
                result = first.Equals(obj);
            }

            // The loop stops at the first match, and an empty pendingItems gives false.
            if (result)
            {
                return result;
            }
        }

        return result;
    }

    public bool HasEsign()
    {
        // With no e-signature config, HasEsign is false and the audit message is empty.
        if (esign != null)
        {
            return esign.HasEsign;
        }

        return false;
    }

    public override string GetAuditMessage()
    {
        if (esign != null)
        {
            return esign.GetMessage();
        }

        return "";
    }
}
