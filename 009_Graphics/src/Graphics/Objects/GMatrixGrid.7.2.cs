using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

using ConfigSuite.ProjectSettings;

using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using Graphics.Helpers;
using WPFHelpers.Converters;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GMatrixGrid.7.cs
        /// <summary>
        /// atualiza todas as células com o tag passado como argumento
        /// </summary>
        /// <param name="tag"></param>
        public void UpdateFromDataSource(string tag)
        {
            // The map is rebuilt on every call, so an edit can only be written back to cells bound
            // during the most recent update.
            cellEntries = new Dictionary<CellKey, CellBinding>();

            // The "@" marker is removed before looking up tag values.
            Dictionary<TagKey, ITagProperty> updtagsProperties = ViewerTagManager.GetTagsProperties(ViewerTagManager.GetTagValues(tag.Replace("@", ""), "").ToList());

            using (IEnumerator<CellHelper> parentEnumerator = cellItems.GetEnumerator())
            {
                while (parentEnumerator.MoveNext())
                {
                    CellHelper hcList = parentEnumerator.Current;

                    using (IEnumerator<object> ennumerator = hcList.List.GetEnumerator())
                    {
                        while (ennumerator.MoveNext())
                        {
                            object[] helper = ennumerator.Current as object[];
                            string v = (helper[0] as string);

                            // Cells are matched by tag name with attribute 0, which holds the
                            // displayed value.
                            TagKey key = new TagKey(v, (byte)0);

                            if (updtagsProperties.ContainsKey(key))
                            {
                                bool badQuality = false;

                                ITagProperty tpOverride = ViewerTagManager.GetTagProperty(new TagKey(v, (byte)116), false);

                                // When the property read with attribute 116 is present and true,
                                // the quality check is skipped and the live value is shown.
                                if (tpOverride == null || !tpOverride.ValueBool)
                                {
                                    ITagProperty tpQuality = ViewerTagManager.GetTagProperty(new TagKey(v, (byte)4), false);

                                    // A missing quality property counts as good quality. Any
                                    // quality value other than 192 shows the cell as bad.
                                    if (tpQuality != null && tpQuality.ValueInt != 192)
                                    {
                                        badQuality = true;
                                    }
                                }

                                int colIndx = hcList.List.IndexOf(ennumerator.Current);
                                int rowIndx = cellItems.IndexOf(hcList);

                                ITagProperty tpValue = updtagsProperties[key];

                                string value;

                                if (badQuality)
                                {
                                    value = "----";
                                }
                                else
                                {
                                    value = tpValue.ValueString;

                                    if (tpValue.Type == EnumTagType.Float)
                                    {
                                        ExponentialToDoubleConverter ec = new ExponentialToDoubleConverter();
                                        value = ec.Convert(value, tpValue.GetType(), NumberOfDecimals.Value, CultureInfo.CurrentCulture).ToString();
                                    }
                                }

                                helper[1] = value;

                                CellKey cellKey = new CellKey();
                                cellKey.Column = colIndx;
                                cellKey.Row = rowIndx;

                                CellBinding binding = new CellBinding();
                                binding.TagProperty = tpValue;
                                binding.Key = cellKey;

                                helper[2] = binding;

                                // If two entries resolve to the same row and column, the first
                                // binding is kept and later ones are not added.
                                if (!cellEntries.ContainsKey(cellKey))
                                {
                                    cellEntries.Add(cellKey, binding);
                                }
                            }
                        }
                    }
                }
            }
        }
#endif

        #region SETUP CONTROL

        private void CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The Enter state is read first so it reflects the key that ended the edit. It later
            // decides whether the selected expression is updated.
            var enterPressed = Keyboard.IsKeyDown(Key.Enter);

            CellKey key = new CellKey();
            key.Column = e.Column.DisplayIndex;
            // The row comes from the item's position in the grid and the column from its display
            // order. Both must match the indexes used when the cells were bound.
            key.Row = dataGrid.Items.IndexOf(e.Row.DataContext);

            if (cellEntries.Count <= 0)
                return;

            var tb = e.EditingElement as TextBox;

            if (tb == null)
                return;

            CellBinding binding;
            if (!cellEntries.TryGetValue(key, out binding))
                return;

            // Unchanged text causes no write and no signature prompt.
            if (binding.TagProperty.ValueString == tb.Text)
                return;

            //se existir validação "online" (Esign)
            if (ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                esignConfig.ValueParam = tb.Text;

                // When the signature is rejected, the edit is undone by restoring the previous
                // text, formatted when the value is a float, and nothing is written.
                if (!EsignHelper.ShowEsignWindow(this, ""))
                {
                    if (binding.TagProperty != null && binding.TagProperty.Type == EnumTagType.Float)
                    {
                        ExponentialToDoubleConverter ec = new ExponentialToDoubleConverter();
                        tb.Text = ec.Convert(binding.TagProperty.ValueString, binding.TagProperty.GetType(), NumberOfDecimals.Value, CultureInfo.CurrentCulture).ToString();
                    }
                    else
                    {
                        tb.Text = binding.TagProperty.ValueString;
                    }
                    return;
                }
            }

            binding.TagProperty.ValueString = tb.Text;

            // The setter may store a different text than the one typed. In that case the cell
            // shows the stored value, reformatted as a number with the configured decimals when it
            // parses.
            if (binding.TagProperty.ValueString != tb.Text)
            {
                double v = 0;
                if (double.TryParse(binding.TagProperty.ValueString, out v))
                {
                    ExponentialToDoubleConverter ec = new ExponentialToDoubleConverter();
                    // A negative decimals setting is treated as zero before formatting.
                    int decimals = NumberOfDecimals.Value < 0 ? 0 : NumberOfDecimals.Value;
                    string formatted = ec.Convert(binding.TagProperty.ValueString, typeof(double), decimals, Thread.CurrentThread.CurrentCulture).ToString();
                    tb.Text = string.IsNullOrEmpty(formatted) ? tb.Text : formatted;
                }
                else
                {
                    tb.Text = binding.TagProperty.ValueString;
                }
            }

            // The selected expression is only updated when the edit was not ended with Enter.
            if (!string.IsNullOrEmpty(selectedValue.Expr) && !enterPressed)
            {
                selectedValue.Expression = tb.Text;
            }
        }

        #endregion SETUP CONTROL

        private void dg_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGrid.SelectedCells.Count > 0)
            {
                UpdateIndexExpressions();
            }
        }
    }
}
