using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Controls;


namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        private void BuildGridStyles()
        {
            System.Windows.Style dgCellStyle = new System.Windows.Style();
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.BackgroundProperty, gridConfig.CellBackground.SelectedBrush));
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.ForegroundProperty, gridConfig.CellForeground.SelectedBrush));

            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.BorderBrushProperty, gridConfig.CellBackground.SelectedBrush));

            //Selected row
            Trigger t = new Trigger();
            t.Property = System.Windows.Controls.DataGridCell.IsSelectedProperty;
            t.Value = true;
            t.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.BackgroundProperty, gridConfig.SelectedCellBackground.SelectedBrush));
            t.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.BorderBrushProperty, gridConfig.SelectedCellBackground.SelectedBrush));
            t.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.ForegroundProperty, gridConfig.SelectedCellForeground.SelectedBrush));

            dgCellStyle.Triggers.Add(t);

            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.FontFamilyProperty, new System.Windows.Media.FontFamily(cellFont.Family)));
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.FontSizeProperty, cellFont.Size));
            // Only a true Italic value gives italic; any other value falls back to Normal.
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.FontStyleProperty, (System.Windows.FontStyle)new System.Windows.FontStyleConverter().ConvertFrom(cellFont.Italic == true ? "Italic" : "Normal")));
            // WPF accepts OpenType weights from 1 to 999 (400 is normal, 700 bold) and throws
            // outside that range.
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.FontWeightProperty, System.Windows.FontWeight.FromOpenTypeWeight(cellFont.Weight)));

            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.BorderThicknessProperty, new System.Windows.Thickness(0)));
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.VerticalContentAlignmentProperty, System.Windows.VerticalAlignment.Top));
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, ToTextAlignment(cellTextAlignment.SelectedIndex)));
            dgCellStyle.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.TextWrappingProperty, ToTextWrapping(textWrapping.SelectedIndex)));

            // A fresh Style is built on every call because WPF seals a Style once it is in use, so
            // setters cannot be added to the applied one later.
            this.dataGrid.CellStyle = dgCellStyle;
            dataGrid.RowHeight = cellHeight.Value;

            for (int i = 0; i < this.dataGrid.Columns.Count; i++)
            {
                // Columns that are not text columns keep their existing element style.
                var column = this.dataGrid.Columns[i] as System.Windows.Controls.DataGridTextColumn;
                if (column != null)
                {
                    // Columns are matched by position, so gridConfig.Columns must hold an entry at
                    // every index present in dataGrid.Columns.
                    Editors.PropertyObjects.DataGridColumn col = gridConfig.Columns[i];

                    System.Windows.Style style = new System.Windows.Style();
                    style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.TextWrappingProperty, ToTextWrapping(textWrapping.SelectedIndex)));
                    // The column's own CellAlign sets the text alignment inside that column,
                    // rather than the grid-wide cell alignment.
                    style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, ToTextAlignment(col.CellAlign)));
                    style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.PaddingProperty, new Thickness(2, 1, 2, 1)));

                    column.ElementStyle = style;
                }
            }
        }

    
        private void RefreshGrid()
        {
            BuildHeaderStyle();
            BuildGridStyles();
        }


#if false // repeat of GDataGrid.8.cs
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // This notification is ignored, so it never reaches the base handler or SetChanged.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (obj == headerFont || obj == headerTextAlignment || obj == headerHeight
                 || (obj == gridConfig && e.PropertyName == "HeaderForeground")
                 || (obj == gridConfig && e.PropertyName == "HeaderBackground")
            )
            {
                BuildHeaderStyle();

                // Editor objects are reported under the property names below; the header colours
                // keep their own names.
                if (obj == headerTextAlignment)
                {
                    SetChanged("HeaderTextAlignment");
                    return;
                }
                if (obj == headerFont)
                {
                    SetChanged("HeaderFormat");
                    return;
                }
                if (obj == headerHeight)
                {
                    SetChanged("HeaderHeight");
                    return;
                }

                SetChanged(e.PropertyName);
                return;
            }

            if (obj == cellFont || obj == cellTextAlignment
                 || (obj == textWrapping)
                 || obj == headerWrapping
                 || (obj == cellHeight)
                 || (obj == gridConfig && e.PropertyName == "CellForeground")
                 || (obj == gridConfig && e.PropertyName == "CellBackground")
                 || (obj == gridConfig && e.PropertyName == "SelectedCellForeground")
                 || (obj == gridConfig && e.PropertyName == "SelectedCellBackground")
            )
            {
                BuildGridStyles();

                // Editor objects are reported under the property names below; the cell colours
                // keep their own names.
                if (obj == cellTextAlignment)
                {
                    SetChanged("CellTextAlignment");
                    return;
                }
                if (obj == cellFont)
                {
                    SetChanged("CellFormat");
                    return;
                }
                if (obj == cellHeight)
                {
                    SetChanged("CellHeight");
                    return;
                }
                if (obj == textWrapping)
                {
                    SetChanged("TextWrapping");
                    return;
                }
                if (obj == headerWrapping)
                {
                    BuildHeaderStyle();
                    SetChanged("HeaderWrapping");
                    return;
                }

                SetChanged(e.PropertyName);
                return;
            }

            if (obj == gridConfig)
            {
                // A Columns change on its own is neither rebuilt nor reported here.
                if (e.PropertyName == "Columns")
                    return;

                // A change to the data source regenerates the column configuration before the
                // columns are rebuilt from it.
                if (e.PropertyName == "Path" || e.PropertyName == "Type" || e.PropertyName == "IsFreeQuery" || e.PropertyName == "Table")
                {
                    gridConfig.UpdateColumns();
                }

                // Columns are built before the styles because the styling loop only reaches
                // columns already in dataGrid.Columns.
                BuildColumns();
                BuildGridStyles();
                SetChanged("DGConfig");
                return;
            }

            if (obj == loadDataBackground)
            {
                SetChanged("LoadDataInBackground");
                return;
            }

            // Senders not handled above go to the base implementation.
            base.ProcessPropertyChanged(obj, e);
        }
#endif
    }
}
