/*
 * Turns a change notice from one of the combo box's sub-objects into the name of the combo box
 * property it affects and reports it through SetChanging. It also applies a background brush to a
 * WPF ComboBox and its items. Checks run in a fixed order, the first match reports and returns,
 * and anything unmatched goes to the base class.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{

    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Does nothing when either argument is null. Each entry in Items must be a ComboBoxItem,
        /// because the foreach casts every item to that type.
        /// </summary>
        private void ApplyItemBackground(ComboBox comboBox, Brush brush)
        {
            if(comboBox == null || brush == null)
            {
                return;
            }
            comboBox.Background = brush;
            foreach(ComboBoxItem cbItem in comboBox.Items)
            {
                // An image brush is set on the combo itself only, and its items get plain white.
                // Any other brush is shared by the combo and all its items.
                cbItem.Background = brush is ImageBrush ? Brushes.White : brush;
            }
        }

        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == null)
            {
                return;
            }
            if (obj == selectionChanged)
            {
                SetChanging("SelectionChanged");
                return;
            }
            if (obj == inputEnabled)
            {
                SetChanging("InputEnabled");
                return;
            }
            if (obj == selectedIndex)
            {
                SetChanging("SelectedIndex");
                return;
            }
            if (obj == selectedTextExpr)
            {
                SetChanging("SelectedText");
                return;
            }

            // A change on itemsList counts only for the listed property names. For example,
            // "Font.Size" reports "ItemsList", while any other name moves on to the remaining
            // checks and may reach the base class.
            var isChanging = false;
            if (obj == itemsList)
            {
                switch (e.PropertyName)
                {
                    case "Font":
                    case "Items":
                    case "Font.Bold":
                    case "Font.Size":
                    case "Font.Family":
                    case "Font.Italic":
                    case "SelectedIndexVertical":
                    case "SelectedIndexHorizontal":
                        isChanging = true;
                        break;
                }
            }
            if (isChanging)
            {
                SetChanging("ItemsList");
                return;
            }

            if (obj == esignConfig)
            {
                SetChanging("ComboEsign");
                return;
            }
            // Reading Expression here needs backgroundBrush to be set, and the same holds for the
            // foreground and highlight checks below. A change to the brush or to its expression is
            // reported under the same name.
            if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("ComboBackground");
                return;
            }
            if (obj == cornerRadius)
            {
                SetChanging("CBCornerRadius");
                return;
            }
            if (obj == foregroundBrush || obj == foregroundBrush.Expression)
            {
                SetChanging("ComboForeground");
                return;
            }
            if (obj == highlightItem || obj == highlightItem.Expression)
            {
                SetChanging("ComboHighlightItem");
                return;
            }
            if (obj == numberOfDecimals)
            {
                SetChanging("INumberOfDecimals");
                return;
            }
            base.ProcessPropertyChanging(obj, e);
        }
    }

}
