namespace Graphics.Objects
{
    using ConfigSuite;
    using ConfigSuite.AttributeHelper;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings.LogLevel;
    using Graphics.Objects.Properties;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Tag;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void InitializeControls()
        {
            try
            {
                // Defaults are applied only while the element is not disposed.
                if (!this.disposed)
                {
                    this.backgroundBrush.SelectedBrush = new System.Windows.Media.SolidColorBrush(Color.FromRgb(240, 240, 240));
                    this.headerBackgroundBrush.SelectedBrush = Brushes.GhostWhite;
                    this.headerForegroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
                    this.headerForegroundBrush.ShowImage = Visibility.Collapsed;
                    this.borderColorBrush.SelectedBrush = Brushes.Gray;
                    this.borderColorBrush.ShowImage = Visibility.Collapsed;
                    this.lineStyle.SelectedBrush = Brushes.White;
                    this.lineStyle.ShowImage = Visibility.Collapsed;
                    this.selectedLineStyle.SelectedBrush = System.Windows.SystemColors.HighlightBrush;
                    this.selectedLineStyle.ShowImage = Visibility.Collapsed;
                    this.alternatedLineStyle.SelectedBrush = System.Windows.Media.Brushes.Beige;
                    this.alternatedLineStyle.ShowImage = Visibility.Collapsed;
                    this.esignConfig.HasEsign = false;
                    this.rowHeight.Value = 25.0;
                    this.spaceBetweenCells.Value = 0.0;
                    this.showHeader.Value = true;
                    this.selectedGridIndex.PropertyName = "Selected Grid Index";
                    this.selectedArrayIndex.PropertyName = "Selected Array Index";
                }
            }
            catch (Exception ex)
            {
                if (RuntimeConfiguration.Program.IsRuntime)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                }
            }
        }

        public void Resize(int width, int height)
        {
            // Grid and stored Size are set together so they keep the same dimensions.
            this.dataGrid.Width = width;
            this.dataGrid.Height = height;
            this.Size._Width = width;
            this.Size._Height = height;
        }

        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Config_SelectedGridIndex")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Configuration)]
        [AttributeDescription("Description_SelectedGridIndex")]
        public GExpr SelectedGridIndex
        {
            get
            {
                return this.selectedGridIndex;
            }
            set
            {
                this.selectedGridIndex = value;
            }
        }

        [OrderCategory(3)]
        [AttributeTooltip("PropertyGrid_Config_SelectedIndex")]
        [AttributeDescription("Description_SelectedArrayIndex")]
        [AttributeDisplayName("DisplayName_SelectedIndex")]
        [AttributeCategory("Category_Configuration")]
        public GExpr SelectedIndex
        {
            get
            {
                return this.selectedArrayIndex;
            }
            set
            {
                this.selectedArrayIndex = value;
            }
        }

        public string GetHTMLParameters()
        {
            // With no data source, no parameters are produced at all.
            if (string.IsNullOrEmpty(this.config.DataSource))
            {
                return string.Empty;
            }

            string text = "";
            // Builds a quoted list such as ['a','b']; with no columns it becomes an empty
            // list [].
            for (int i = 0; i < this.Config.ColumnsFields.Count; i++)
            {
                text = string.Concat(text, i == 0 ? "['" : ",'", this.Config.ColumnsFields[i].Path, "'");
            }

            text += this.Config.ColumnsFields.Count > 0 ? "]" : "[]";

            // Output starts with ", " so it can be appended after earlier arguments. Booleans are
            // lower-cased to "true"/"false"; the cell spacing is written with the invariant culture.
            return string.Concat(new string[]
            {
                ", '",
                this.config.DataSource,
                "', ",
                text,
                ", '",
                this.NumberOfDecimals.Value.ToString(),
                "', ",
                this.SpaceBetweenCells.Value.ToString(CultureInfo.InvariantCulture),
                ", ",
                this.Esign.HasEsign.ToString().ToLower(),
                ", ",
                this.Config.UseCount.ToString().ToLower(),
                ", ",
                this.Config.StartIndex.ToString(),
                ", ",
                this.Config.Count.ToString()
            });
        }

        private void SaveRowIndexes()
        {
            try
            {
                string filename = this.ParentDocument.Path;
                // A screen with an empty path has no place for the file, so nothing is saved.
                if (filename.Length <= 0)
                {
                    return;
                }

                // The file is the screen path plus "_", the element name and ".mtvo"; for a screen
                // "Plant.scr" and element "MTV1" this gives "Plant.scr_MTV1.mtvo".
                string suffix = string.Concat("_", this.Name.Text, ".mtvo");
                filename = string.Concat(filename, suffix);

                try
                {
                    using (StreamWriter streamWriter = new StreamWriter(filename))
                    {
                        foreach (MultiTagViewerRow row in this.rows)
                        {
                            // One row Index per line, in the current display order.
                            streamWriter.WriteLine(row.Index);
                        }
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, StringTable.ErrorSaveListMTV, ex);
                }
            }
            catch (Exception ex)
            {
                if (RuntimeConfiguration.Program.IsRuntime)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                }
            }
        }

        /// <summary>
        /// Moves the selected row one place by offset (-1 up, +1 down) within this.rows and saves
        /// the new order. Does nothing when no row is selected.
        /// </summary>
        private void ShiftRow(int offset, DataGrid grid)
        {
            if (grid.SelectedIndex == -1)
            {
                return;
            }

            lock (this.rows)
            {
                // Scan starts at the end the row moves away from: index 0 when moving up (offset
                // -1), the last item when moving down.
                int index = offset < 0 ? 0 : grid.Items.Count - 1;
                while (offset < 0 ? index < grid.Items.Count : index > -1)
                {
                    if (grid.Items[index] == grid.SelectedItem && offset != 0)
                    {
                        // A row already at the top cannot move up, nor the last row down; the list
                        // is left unchanged and not saved.
                        bool atEdge = offset < 0 ? index <= 0 : index >= grid.Items.Count - 1;
                        if (!atEdge)
                        {
                            int neighbour = offset > 0 ? index + 1 : index - 1;
                            // The move is done only when the neighbour is a different item, but
                            // the order file is rewritten either way.
                            if (grid.Items[neighbour] != grid.SelectedItem)
                            {
                                this.RefreshAllColumns();
                                this.dataGrid.BeginInit();
                                // ItemsSource is cleared while the list is edited and assigned
                                // again afterwards, so the grid rebuilds its rows from the new
                                // order.
                                this.dataGrid.ItemsSource = null;
                                MultiTagViewerRow row = this.rows[index];
                                this.rows.RemoveAt(index);
                                // With offset -1 and index 3, the row is taken out at 3 and put
                                // back at 2, swapping places with the row above.
                                this.rows.Insert(index + offset, row);
                                this.dataGrid.ItemsSource = this.rows;
                                this.dataGrid.EndInit();
                                // Rebinding makes new row containers, so row handlers are
                                // registered again here.
                                this.RegisterRowHandlers();
                            }

                            this.SaveRowIndexes();
                        }
                    }

                    // Steps against the offset, so with offset -1 index goes 0, 1, 2 up to
                    // Items.Count; with +1 it goes down to -1. An offset of 0 would repeat the
                    // same index forever, so callers must pass a non-zero offset.
                    index -= offset;
                }
            }
        }

#if false // repeat of MultiTagViewer.12.cs
        /// <summary>
        /// The position argument is not used; the currently selected row moves up.
        /// </summary>
        public void MoveUp(int position)
        {
            this.ShiftRow(-1, this.dataGrid);
        }
#endif
    }
}
