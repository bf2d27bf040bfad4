using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Tag;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region tag functions

        private void RebuildItems()
        {
            if (!string.IsNullOrEmpty(itemsList.TextBlock.Text))
            {
                itemsList.TextBlock.Text.Split(';');
                // The list is cleared before refilling, so each rebuild replaces the items and
                // never appends duplicates.
                comboItems.Clear();
                foreach (GItem item in itemsList.Items)
                {
                    // An item's LastValidItem and Text are updated only when its header parses
                    // without error.
                    if (string.IsNullOrEmpty(item.Header.Error))
                    {
                        item.LastValidItem = item.Header.Expression;
                        item.Text = item.Header.Expression;
                    }
                    GText cbText = new GText();
                    cbText.LoadContainer(this);
                    // Trim is called only when LastValidItem is set; an item whose header has an
                    // error falls back to its last valid text.
                    if (item.LastValidItem != null)
                    {
                        cbText.Text.Expression = item.LastValidItem.Trim();
                        cbText.LastValidText.Expression = item.LastValidItem.Trim();
                    }
                    cbText.setExpressionAddressITag();
                    comboItems.Add(cbText);
                }
            }
            else
            {
                // Empty item text means no entries, so any earlier items are dropped.
                comboItems.Clear();
            }
        }

#if false // repeat of GComboBox.12.cs
        [OnSerializing()]
        void changetagvalues(StreamingContext context)
        {
            // The rebuild runs once per initialization; clearing the flag makes later
            // serializations skip it until something sets it again.
            if (initialized == true)
            {
                RebuildItems();
                initialized = false;
            }
            // Runs on every serialization, whether or not the items were rebuilt.
            CheckSave(ref selectionChanged);
        }
#endif

        #endregion
#if false // repeat of GComboBox.12.cs
        public override Type getScriptWrapper()
        {
            return typeof(Graphics.Objects.ScriptObjects.IComboBox);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ComboBoxScriptObject(this);
        }
#endif

        public override void UpdateLanguageExpression()
        {
            #region Header
            if (!LanguageHelper.IsLanguageEnabled)
            {
                foreach (GItem item in itemsList.Items)
                {
                    // Headers containing '@' or '#' are skipped in both branches, so their
                    // expressions are never cleared or added to the language dictionary.
                    if (item.Header.LogicalExpr == null)
                        continue;
                    if (item.Header.Expr.Contains('@'))
                        continue;
                    if (item.Header.Expr.Contains('#'))
                        continue;
                    RemoveExpr(item.Header.LogicalExpr);
                    item.Header.UpdateLanguageExpression(null);
                }
            }
            else if (!inputEnabled.ExpressionBool)
            {
                foreach (GItem item in itemsList.Items)
                {
                    if (!LanguageHelper.IsLanguageEnabled)
                        continue;
                    if (string.IsNullOrEmpty(item.Header.Expression))
                        continue;
                    if (item.Header.Expression.Contains('@'))
                        continue;
                    if (item.Header.Expression.Contains('#'))
                        continue;
                    LanguageHelper.UpdateLanguageDictionary(item.Header.Expression);
                }
            }
            #endregion
            // The base update runs after the item headers in every case.
            base.UpdateLanguageExpression();
        }
    }
}
