using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Resources;
using RadioButton = System.Windows.Controls.RadioButton;
using Style = System.Windows.Style;
using Setter = System.Windows.Setter;
using SystemColors = System.Windows.SystemColors;
using DataGridRowHeader = System.Windows.Controls.Primitives.DataGridRowHeader;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Cleaning

        public override void CleanContainer()
        {
            base.CleanContainer();

            // The five expression fields are detached after the base container has been cleaned.
            matrixSource.Container = null;
            selectedValue.Container = null;
            columnIndex.Container = null;
            rowIndex.Container = null;
            depthIndex.Container = null;
        }

        #endregion

        #region LoadComponentData

        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;

            base.LoadComponentData();

            RefreshPreview();

            if (Program.IsRuntime)
            {
                dataGrid.Width = Size._Width;

                // The grid gets the control height minus the footer and a 10-unit margin; with a
                // height of 200 and a footer of 40 that gives 150.
                var height = Size._Height - footerPanel.Height - 10;
                // With a height of 40 and a footer of 40 the result would be -10. WPF rejects a
                // negative Height, so it is clamped to 0.
                if (height < 0)
                    height = 0;

                dataGrid.Height = height;
            }
            else
            {
                // In the editor, the index and selection fields are always enabled and scrolling
                // is turned off.
                columnIndex.IsEnabled = true;
                depthIndex.IsEnabled = true;
                rowIndex.IsEnabled = true;
                selectedValue.IsEnabled = true;

                dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }

        #endregion

        internal ObservableCollection<CellHelper> GetCellHelpers() => cellItems;

        public string GetSourceType() 
        {
            ITypeString tag = null;
            string expression = DataSource.Expression;

            // Expressions starting with '#' are typed by GetTagType, without going through the tag
            // enumerator.
            if (expression.StartsWith('#'))
                return GetTagType(expression);

            // Strips at most one leading '@' and adds it back, so "@Tank.Level" and "Tank.Level"
            // both reach the enumerator as "@Tank.Level".
            string value = expression.StartsWith("@") ? expression.Remove(0, 1) : expression;
            try
            {
                GeneralTagEnumerator enumerator = new GeneralTagEnumerator("@" + value);
                KeyValuePair<EnumTagStringErrors, string> error;
                // Only the first token of the expression is looked up, and only when it parsed
                // with NoError; otherwise tag stays null and the method returns "".
                if (enumerator.MoveNext())
                {
                    error = enumerator.Current.ErrorCode;
                    if (error.Key == EnumTagStringErrors.NoError)
                    {
                        tag = enumerator.FindTag(enumerator.Current);
                    }
                }
                enumerator.Dispose();
            }
            catch
            {
                // Any failure while parsing or finding the tag reports an unknown type as an empty
                // string.
                return "";
            }

            // A vector tag reports the type of its sample element, or "" when it has no sample.
            AbstractVector vector = tag as AbstractVector;
            if (vector != null)
            {
                ITag sample = vector.getSample() as ITag;
                if (sample == null)
                    return "";

                return sample.StringType;
            }

            ITag found = tag as ITag;
            if (found != null)
                return found.StringType;

            return "";
        }

#if false // repeat of GMatrixGrid.3.2.cs (ApplyBrushes, CreateRowHeaderStyle) and GMatrixGrid.4.2.cs (BuildHeaderStyle)
        private void ApplySelectionBrushes()
        {
            // A null brush leaves the grid's current value in place.
            if (lineColor.SelectedBrush != null)
                dataGrid.RowBackground = lineColor.SelectedBrush;

            if (alternateLineColor.SelectedBrush != null)
                dataGrid.AlternatingRowBackground = alternateLineColor.SelectedBrush;

            if (selectedLine.SelectedBrush != null)
            {
                // ResourceDictionary.Add throws on an existing key, so the old highlight brush is
                // removed before the new one is added.
                if (dataGrid.Resources.Contains(SystemColors.HighlightBrushKey))
                    dataGrid.Resources.Remove(SystemColors.HighlightBrushKey);

                dataGrid.Resources.Add(SystemColors.HighlightBrushKey, selectedLine.SelectedBrush);
            }

            if (foreground.SelectedBrush != null)
            {
                dataGrid.Foreground = foreground.SelectedBrush;

                if (dataGrid.Resources.Contains(SystemColors.HighlightTextBrushKey))
                    dataGrid.Resources.Remove(SystemColors.HighlightTextBrushKey);

                dataGrid.Resources.Add(SystemColors.HighlightTextBrushKey, foreground.SelectedBrush);
            }

            if (backgroundColor.SelectedBrush != null)
            {
                dataGrid.Background = backgroundColor.SelectedBrush;
            }

            dataGrid.RowHeaderStyle = CreateRowHeaderStyle();
            dataGrid.ColumnHeaderStyle = CreateColumnHeaderStyle();
        }

        private System.Windows.Style CreateRowHeaderStyle()
        {
            Style style = new Style(typeof(DataGridRowHeader));

            var backgroundSetter = new Setter(BackgroundProperty, rowHeaderBgd.SelectedBrush);
            var foregroundSetter = new Setter(ForegroundProperty, rowHeaderFgd.SelectedBrush);
            var borderThicknessSetter = new Setter(BorderThicknessProperty, new System.Windows.Thickness(0.5));

            var borderBrushSetter = new Setter(BorderBrushProperty, System.Windows.Media.Brushes.LightGray);

            var AlignmentSetter = new Setter(HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);

            // Row header text is bound to the Title property of each row's data item.
            var headerDataBindingSetter = new Setter()
            {
                Property = ContentProperty,
                Value = new System.Windows.Data.Binding("Title")
            };
            style.Setters.Add(backgroundSetter);
            style.Setters.Add(foregroundSetter);
            style.Setters.Add(borderThicknessSetter);
            style.Setters.Add(borderBrushSetter);
            style.Setters.Add(AlignmentSetter);
            style.Setters.Add(headerDataBindingSetter);

            return style;
        }

        private System.Windows.Style CreateColumnHeaderStyle()
        {
            // Unlike the row header style, this has no target type and no content binding.
            Style style = new Style();

            var backgroundSetter = new Setter(BackgroundProperty, columnHeaderBgd.SelectedBrush);
            var foregroundSetter = new Setter(ForegroundProperty, columnHeaderFgd.SelectedBrush);
            var borderThicknessSetter = new Setter(BorderThicknessProperty, new System.Windows.Thickness(0.5));

            var borderBrushSetter = new Setter(BorderBrushProperty, System.Windows.Media.Brushes.LightGray);
            var AlignmentSetter = new Setter(HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);

            style.Setters.Add(backgroundSetter);
            style.Setters.Add(foregroundSetter);
            style.Setters.Add(borderThicknessSetter);

            style.Setters.Add(borderBrushSetter);
            style.Setters.Add(AlignmentSetter);

            return style;
        }
#endif

        #region preview

        public void RefreshPreview()
        {
            if(dataGrid == null)
                return;

            // Stays 0 when not subscribed, when the depth expression is empty, or when it is not
            // an integer.
            int parsed = 0;

            if (IsSubscribed && !string.IsNullOrEmpty(depthIndex.Expr))
                int.TryParse(depthIndex.Expression, out parsed);

            // The cell is reselected only when the parsed index differs from the current one.
            if (parsed != currentIndex)
                SelectCurrentCell(parsed, true);

            CreateColumns();

            ApplyBrushes();

            SetLineStyle();

            UpdateTagVisibility();

            if (IsSubscribed)
            {
                ValidateIndexExpressions();
            }
        }


        #endregion
    }
}
