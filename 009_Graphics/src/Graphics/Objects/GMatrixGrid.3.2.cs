using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Override methods

#if false // repeat of GMatrixGrid.2.cs, GMatrixGrid.3.cs
        public override void LoadContainer()
        {
            // Returns before any container is linked when the calling thread is named
            // "SaveHTMLThread".
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
            {
                return;
            }

            // Base loading runs first, then each property is pointed back to this object;
            // CleanContainer clears the same set.
            base.LoadContainer();
            dataSource.Container = this;
            columnIndex.Container = this;
            rowIndex.Container = this;
            depthIndex.Container = this;
            selectedValue.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            dataSource.Container = null;
            selectedValue.Container = null;
            columnIndex.Container = null;
            rowIndex.Container = null;
            depthIndex.Container = null;
        }

        protected override void LoadComponentData()
        {
            // Skips all loading, including preview and sizing, when the base viability check
            // fails.
            if (!base.CheckViability())
                return;

            base.LoadComponentData();
            RefreshPreview();

            if (RuntimeConfiguration.Program.IsRuntime)
            {
                dataGrid.Width = Size._Width;
                // At runtime the grid fills the object minus the toolbar and a 10-unit margin,
                // e.g. 300 - 40 - 10 = 250; negatives clamp to 0.
                double newHeight = Size._Height - ToolbarPanel.Height - 10;
                if (newHeight < 0)
                    newHeight = 0;
                dataGrid.Height = newHeight;
            }
            else
            {
                // Design-time editing enables the index and selection properties and turns off
                // scrolling.
                columnIndex.IsEnabled = true;
                depthIndex.IsEnabled = true;
                rowIndex.IsEnabled = true;
                selectedValue.IsEnabled = true;
                dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }
#endif

        #endregion
        #region Private methods

        internal ObservableCollection<CellHelper> GetItems()
        {
            return cellItems;
        }

#if false // repeat of GMatrixGrid.3.cs
        public string GetSourceType()
        {
            ITypeString sample = null;
            string tagExpr = DataSource.Expression;

            // A leading '#' is resolved by GetTagType and skips the enumerator lookup below.
            if (tagExpr.StartsWith('#'))
            {
                return GetTagType(tagExpr);
            }

            // Strips one leading '@' so the enumerator always gets exactly one, whether or not the
            // expression had it.
            string tagName = tagExpr.StartsWith('@'.ToString()) ? tagExpr.Remove(0, 1) : tagExpr;

            // Any exception during the lookup yields an empty type string instead of propagating
            // to the caller.
            try
            {
                GeneralTagEnumerator generalTagEnumerator = new GeneralTagEnumerator("@" + tagName, (Dictionary<string, string>)null);
                if (generalTagEnumerator.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> tError = generalTagEnumerator.Current.ErrorCode;
                    if (tError.Key == EnumTagStringErrors.noErrors)
                    {
                        sample = generalTagEnumerator.FindTag(generalTagEnumerator.Current);
                    }
                }

                // Dispose is reached only when no exception is thrown before it.
                generalTagEnumerator.Dispose();
            }
            catch
            {
                return "";
            }

            // For a vector, the type comes from its sample element, not from the vector itself; an
            // empty string means no typed sample.
            AbstractVector vectorSample = sample as AbstractVector;
            if (vectorSample != null)
            {
                ITag sampleTag = vectorSample.getSample() as ITag;
                if (sampleTag is null)
                {
                    return "";
                }

                return ((ITypeString)sampleTag).StringType;
            }

            // A sample that is neither a vector nor an ITag, including a failed lookup, gives an
            // empty string.
            ITag stringType = sample as ITag;
            if (stringType is null)
            {
                return "";
            }

            return ((ITypeString)stringType).StringType;
        }
#endif

        private void ApplyBrushes()
        {
            if (background.SelectedBrush != null)
            {
                dataGrid.Background = background.SelectedBrush;
            }

            if (alternatedLineColor.SelectedBrush != null)
            {
                dataGrid.AlternatingRowBackground = alternatedLineColor.SelectedBrush;
            }

            if (lineColor.SelectedBrush != null)
            {
                dataGrid.RowBackground = lineColor.SelectedBrush;
            }

            if (selectedLine.SelectedBrush != null)
            {
                // Resources.Add throws on a duplicate key, so any earlier highlight brush is
                // removed before re-adding.
                if (dataGrid.Resources.Contains(SystemColors.HighlightBrushKey))
                {
                    dataGrid.Resources.Remove(SystemColors.HighlightBrushKey);
                }

                dataGrid.Resources.Add(SystemColors.HighlightBrushKey, selectedLine.SelectedBrush);
            }

            if (foreground.SelectedBrush != null)
            {
                dataGrid.Foreground = foreground.SelectedBrush;
                if (dataGrid.Resources.Contains(SystemColors.HighlightTextBrushKey))
                {
                    dataGrid.Resources.Remove(SystemColors.HighlightTextBrushKey);
                }

                dataGrid.Resources.Add(SystemColors.HighlightTextBrushKey, foreground.SelectedBrush);
            }

            // Header styles are rebuilt on every call, even when no colour brush was chosen.
            dataGrid.RowHeaderStyle = CreateRowHeaderStyle();
            dataGrid.ColumnHeaderStyle = BuildHeaderStyle();
        }

        private Style CreateRowHeaderStyle()
        {
            Style rowHeaderStyle = new Style(typeof(DataGridRowHeader));

            // Despite the variable name, this sets the row header background.
            Setter setFgd = new Setter(Control.BackgroundProperty, rowHeaderBackground.SelectedBrush);
            rowHeaderStyle.Setters.Add(setFgd);

            Setter foreColor = new Setter(Control.ForegroundProperty, rowHeaderForeground.SelectedBrush);
            rowHeaderStyle.Setters.Add(foreColor);

            Setter setBorder = new Setter(Control.BorderBrushProperty, Brushes.LightGray);
            rowHeaderStyle.Setters.Add(setBorder);

            Setter borderThickness = new Setter(Control.BorderThicknessProperty, new Thickness(0.5));
            rowHeaderStyle.Setters.Add(borderThickness);

            Setter setAlignmentStyle = new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            rowHeaderStyle.Setters.Add(setAlignmentStyle);

            // Each row header shows the Title property of its row item.
            Setter setBind = new Setter();
            setBind.Property = ContentControl.ContentProperty;
            setBind.Value = new Binding("Title");
            rowHeaderStyle.Setters.Add(setBind);

            return rowHeaderStyle;
        }

        #endregion
    }
}
