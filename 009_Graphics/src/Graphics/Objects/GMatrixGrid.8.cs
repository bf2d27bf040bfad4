/*
 * Builds the WPF visual for the matrix grid object: a Grid whose star-sized row holds the DataGrid
 * inside a StackPanel and whose auto-sized bottom row holds a navigation footer. The DataGrid
 * field is created once and reused, so each call to CreateComponent detaches it from its old panel
 * and re-subscribes its handlers without duplicating them, while the Grid, panels and footer
 * controls are rebuilt every call. SetNavigationVisible shows or collapses the shared footerPanel
 * field, and arrow-key releases in the DataGrid refresh the index expressions for the current cell
 * selection.
 */
using System;

using Kernel;
using Kernel.Tag;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

using SWF=System.Windows.Forms;

using ConfigSuite;
using Graphics.Objects.Properties;
using System.Windows.Input;
using Binding=System.Windows.Data.Binding;
using System.Windows.Threading;
using System.Reflection.Emit;
using System.Dynamic;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        #region methods
        /// <summary>
        /// Returns a freshly built Grid on every call and stores it in the grid field; only the
        /// DataGrid survives between calls.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            grid = new Grid();
            grid.Background = Brushes.Transparent; 
            // Rows 0 and 2 are fixed 5-pixel gaps, row 1 takes the remaining height for the
            // DataGrid, and row 3 sizes to the footer.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            // The styles and IsReadOnly are set only when the DataGrid is first created, so this
            // method does not reapply a later change to inputEnable.
            if (dataGrid == null)
            {
                dataGrid = new DataGrid();
                dataGrid.EnableColumnVirtualization = true;
                dataGrid.EnableRowVirtualization = true;
                dataGrid.Resources = new ResourceDictionary();

                // These styles are added under explicit keys, so WPF does not apply them
                // implicitly; they reach only elements that reference those keys.
                Style st = new Style(typeof(TextBlock));
                Setter setter = new Setter(TextBlock.MarginProperty, 0);
                st.Setters.Add(setter);
                dataGrid.Resources.Add("TextBlockMargin", st);
                st = new Style(typeof(TextBox));
                setter = new Setter(TextBox.MarginProperty, 0);
                st.Setters.Add(setter);
                dataGrid.Resources.Add("TextBoxMargin", st);

                st = new Style(typeof(Button));
                setter = new Setter(Button.MarginProperty, 0);
                st.Setters.Add(setter);
                dataGrid.Resources.Add("ButtonMargin", st);

                // At runtime the grid is editable only when inputEnable is true; outside runtime
                // it is always read-only.
                dataGrid.IsReadOnly = ConfigSuite.RuntimeConfiguration.Program.IsRuntime ? !inputEnable.Value : true;
            }

            // Bindings inside the DataGrid resolve against this object.
            dataGrid.DataContext = this;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.SelectionMode = DataGridSelectionMode.Extended;
            // Each handler is removed before it is added, so a reused DataGrid keeps a single
            // subscription every time CreateComponent runs.
            dataGrid.PreviewMouseUp -= OnGridMouseDown;
            dataGrid.PreviewMouseUp += OnGridMouseDown;
            dataGrid.CellEditEnding -= OnCellEditEnding;
            dataGrid.CellEditEnding += OnCellEditEnding;
            dataGrid.SelectedCellsChanged -= OnSelectedCellsChanged;
            dataGrid.SelectedCellsChanged += OnSelectedCellsChanged;

            dataGrid.PreviewKeyUp -= OnPreviewKeyUp;
            dataGrid.PreviewKeyUp += OnPreviewKeyUp;
            dataGrid.RowHeaderWidth = 20;
            dataGrid.FontFamily = gFont.GetFontFamily();
            gFont.Load(dataGrid);

            dataGrid.Margin = new Thickness(0);
            dataGrid.VerticalAlignment = VerticalAlignment.Stretch;
            dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            // A NaN row height lets each row size to its content, and SizeToCells sizes columns by
            // their cells; otherwise the fixed rowHeight and columnWidth values apply.
            if (cellAutoSize.Value)
            {
                dataGrid.RowHeight = double.NaN;
                dataGrid.ColumnWidth = System.Windows.Controls.DataGridLength.SizeToCells;
            }
            else
            {
                dataGrid.RowHeight = rowHeight.Value;
                dataGrid.ColumnWidth = columnWidth.Value;
            }

            StackPanel baseStackPanel = new StackPanel();
            baseStackPanel.VerticalAlignment = VerticalAlignment.Stretch;
            baseStackPanel.Margin = new Thickness(0);
            // A WPF element can have only one logical parent, so the reused DataGrid must leave
            // the StackPanel from a previous call before it is added here, otherwise Children.Add
            // throws.
            Panel previousPanel = dataGrid.Parent as Panel;
            if (previousPanel != null)
                previousPanel.Children.Remove(dataGrid);
            baseStackPanel.Children.Add(dataGrid);

            // Footer order, left to right, is first, previous, position text box, next, last;
            // these controls are new on each call, so their Click and KeyUp handlers are attached
            // without first being removed.
            Button btnFirst = new Button();
            btnFirst.Content = "|<<";
            btnFirst.Name = "btnFirst";
            btnFirst.VerticalAlignment = VerticalAlignment.Center;
            btnFirst.Width = 30;
            btnFirst.Height = 22;
            btnFirst.Margin = new Thickness(0);
            btnFirst.VerticalContentAlignment = VerticalAlignment.Center;

            Button btnBefore = new Button();
            btnBefore.Content = "<";
            btnBefore.Name = "btnBefore";
            btnBefore.VerticalAlignment = VerticalAlignment.Center;
            btnBefore.Width = 25;
            btnBefore.Height = 22;
            btnBefore.Margin = new Thickness(2, 0, 2, 0);
            btnBefore.VerticalContentAlignment = VerticalAlignment.Center;

            TextBox txtZIndex = new TextBox();
            // The position box starts at 0 until the navigation handlers change it.
            txtZIndex.Text = "0";
            txtZIndex.Name = "txtZIndex";
            txtZIndex.VerticalAlignment = VerticalAlignment.Center;
            txtZIndex.Width = 35;
            txtZIndex.Height = 22;
            txtZIndex.Margin = new Thickness(0);
            txtZIndex.TextAlignment = TextAlignment.Center;
            txtZIndex.VerticalContentAlignment = VerticalAlignment.Center;

            Button btnNext = new Button();
            btnNext.Content = ">";
            btnNext.Name = "btnNext";
            btnNext.VerticalAlignment = VerticalAlignment.Center;
            btnNext.Width = 25;
            btnNext.Height = 22;
            btnNext.Margin = new Thickness(2, 0, 2, 0);
            btnNext.VerticalContentAlignment = VerticalAlignment.Center;

            Button btnLast = new Button();
            btnLast.Content = ">>|";
            btnLast.Name = "btnLast";
            btnLast.VerticalAlignment = VerticalAlignment.Center;
            btnLast.Width = 30;
            btnLast.Height = 22;
            btnLast.Margin = new Thickness(0);
            btnLast.VerticalContentAlignment = VerticalAlignment.Center;

            btnFirst.Click += OnFirstClick;
            btnBefore.Click += Before_Click;
            btnNext.Click += OnNextClick;
            btnLast.Click += OnLastClick;
            txtZIndex.KeyUp += OnTagKeyDown;

            footerPanel = new StackPanel();
            footerPanel.Orientation = Orientation.Horizontal;
            footerPanel.HorizontalAlignment = HorizontalAlignment.Left;
            footerPanel.Children.Add(btnFirst);
            footerPanel.Children.Add(btnBefore);
            footerPanel.Children.Add(txtZIndex);
            footerPanel.Children.Add(btnNext);
            footerPanel.Children.Add(btnLast);

            // Navigation is disabled only in design mode when the object is not subscribed; at
            // runtime it stays enabled here.
            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                btnFirst.IsEnabled = false;
                btnBefore.IsEnabled = false;
                btnNext.IsEnabled = false;
                btnLast.IsEnabled = false;
                txtZIndex.IsEnabled = false;
            }

            grid.Children.Add(baseStackPanel);
            grid.Children.Add(footerPanel);
            Grid.SetRow(baseStackPanel, 1);
            Grid.SetRow(footerPanel, 3);
            UpdateTagVisibility();
            // The handler is attached to the new Grid, so each built Grid carries exactly one
            // subscription.
            grid.SizeChanged += OnGridSizeChanged;

            // These data source flags are reapplied on every call, after the visual tree has been
            // built.
            dataSource.AddressesITag=false;
            dataSource.CanAddressVectors = true;
            dataSource.AcceptsDataType = false;
            dataSource.InsertBracketInVectors = false;
            return grid;
        }

        /// <summary>
        /// Showing gives the footer a fixed 25-pixel height; hiding collapses it and zeroes the
        /// height so the auto-sized row 3 takes no space.
        /// </summary>
        private void SetNavigationVisible(bool v)
        {
            if (v)
            {
                footerPanel.Height = 25;
                footerPanel.Visibility = Visibility.Visible;
            }
            else
            {
                footerPanel.Visibility = Visibility.Collapsed;
                footerPanel.Height = 0;
            }
        }

        /// <summary>
        /// The DataGrid moves the current cell on key down, so by key up the selection already
        /// reflects the arrow move; other keys, and arrow keys with no selected cells, are ignored.
        /// </summary>
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Down)
            {
                if (dataGrid.SelectedCells.Count > 0)
                    UpdateIndexExpressions();
            }
        }
        #endregion
    }
}
