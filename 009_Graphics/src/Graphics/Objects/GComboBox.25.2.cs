using ConfigSuite;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using WPFHelpers;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Clone


#if false // repeat of GComboBox.24.cs
        public override object Clone()
        {
            // Each style, list and setting object is cloned one by one so that editing the copy
            // never changes the source element.
            GComboBox clone = (GComboBox)base.Clone();
            clone.Foreground = Foreground.Clone() as GPropBrush;
            clone.Background = Background.Clone() as GPropBrush;
            clone.HighlightItem = HighlightItem.Clone() as GPropBrush;
            clone.InputEnabled = InputEnabled.Clone() as GBool;
            // The handler is cloned against the new element, not this one, so it belongs to the
            // copy.
            clone.SelectionChanged = SelectionChanged.Clone(clone) as GLogic;
            clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;

            clone.ItemsList = ItemsList.Clone() as GItemList;
            // Preview items are rebuilt from the cloned list, one per entry in order, so CBItems
            // keeps the same count and order as ItemsList.Items.
            foreach (GItem item in clone.ItemsList.Items)
            {
                // Only a header with no error becomes the last valid text; a header with an error
                // keeps the previous valid value.
                if (String.IsNullOrEmpty(item.Header.Error))
                {
                    item.LastValidItem = item.Header.Expression;
                    item.Text = item.Header.Expression;
                }
                GText newItem = new GText();
                newItem.LoadContainer(clone);
                // An entry with no valid value yet gets a preview item with empty text, so the
                // indexes still line up.
                if (item.LastValidItem != null)
                {
                    newItem.Text.Expression = item.LastValidItem.Trim();
                    newItem.LastValidText.Expression = item.LastValidItem.Trim();
                }
                clone.CBItems.Add(newItem);
            }
            clone.SelectedIndex = SelectedIndex.Clone() as GExpr;
            clone.SelectedText = SelectedText.Clone() as GExpr;
            clone.Esign = Esign.Clone() as GEsignConfig;
            clone.CornerRadius = CornerRadius.Clone() as GCornerRadius;
            return clone;
        }
#endif
        #endregion

        #region Methods
#if false // repeat of GComboBox.24.cs
        public override void ResetFunctionNames()
        {
            base.ResetFunctionNames();
            // The name is only reset when a handler exists; without this check a null handler
            // would throw.
            if (selectionChanged != null)
                SelectionChanged.ResetFunctionName(string.Format("{0}_{1}", Name.Text, "SelectionChanged"));
        }
        public override string getIndex() => "combobox.htm";
        public System.Windows.Controls.ComboBox GetPreviewObject()
        {
            // When Component is set, the combo box is the second child of the grid, otherwise the
            // first.
            var grid = (System.Windows.Controls.Grid)ContentControlComponent;
            var obj = grid.Children[0];
            if (Component != null)
            {
                obj = grid.Children[1];
            }
            return obj as System.Windows.Controls.ComboBox;
        }
        public override bool HasError
        {
            get
            {
                bool result =
                    base.HasError ||
                    comboItems.Any(item => item.HasError) ||
                    selectedTextExpr.HasError ||
                    selectedIndex.HasError ||
                    foregroundBrush.HasError ||
                    (selectionChanged != null ? selectionChanged.HasError : false) ||
                    inputEnabled.HasError ||
                    highlightItem.HasError
                    ;

                return result;
            }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // Every check runs even after a failure so that the errors list collects all messages,
            // not just the first.
            bool result = base.Validate(ref errors, fileName, filePath); ;

            foreach (GText item in comboItems)
            {
                result &= item.Validate("", ref errors, "Items", Name.Text, fileName, "");
            }

            result &= inputEnabled.Validate(inputEnabled.Expression, ref errors, "Input Enabled", Name.Text, fileName);

            result &= selectedTextExpr.Validate(selectedTextExpr.Expression, ref errors, "Selected Text", Name.Text, fileName);
            result &= selectedIndex.Validate(selectedIndex.Expression, ref errors, "Selected Index", Name.Text, fileName);
            result &= (selectionChanged != null ? selectionChanged.Validate(selectionChanged.Code, ref errors, "Selection Changed", Name.Text, fileName) : true);
            // The && skips the second brush check when the first one fails, so only one brush
            // error is reported.
            result &= foregroundBrush.Validate("", ref errors, "Background", Name.Text, fileName) && backgroundBrush.Validate("", ref errors, "Foreground", Name.Text, fileName);
            result &= highlightItem.Validate("", ref errors, "HighlightItem", Name.Text, fileName);
           return result;
        }
#endif

        private bool ContainsRuntimeItem(object item)
        {
            bool result = false;
            foreach (object element in pendingObjects)
            {
                // Runtime items are compared with their own Equals; any other pair falls back to
                // object Equals.
                if (element is GComboBoxRuntimeItem && item is GComboBoxRuntimeItem)
                {
                    result = ((GComboBoxRuntimeItem)element).Equals((GComboBoxRuntimeItem)item);
                    if (result)
                        break;
                }
                else
                {
                    result = element.Equals(item);
                }
                if (result)
                    break;
            }
            return result;
        }
        #endregion

        #region Esign Methods
#if false // repeat of GComboBox.24.cs
        public bool HasEsign()
        {
            // Without an e-signature configuration the element needs no signature and its audit
            // text is empty.
            if (esignConfig == null)
            {
                return false;
            }
            return esignConfig.HasEsign;
        }

        public override string GetAuditMessage()
        {
            if (esignConfig == null)
            {
                return "";
            }
            return esignConfig.GetMessage();
        }
#endif

        #endregion
    }
}
