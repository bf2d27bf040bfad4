using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.Serialization;
using Kernel.Tag;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using System;
using System.Windows.Media;

namespace Graphics.Objects
{
#if false // repeat of GMatrixGrid.21.cs
    [AttributeDisplayName("DisplayName_GMatrixGrid")]
    [DataContract(Name = "GMatrixGrid", Namespace = "Graphics.Objects")]
#endif
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Component
#if false // repeat of GMatrixGrid.8.cs
        protected override FrameworkElement CreateComponent()
        {
            grid = new Grid();
            grid.Background = Brushes.Transparent;
            // Row layout: 0 and 2 are fixed 5-pixel spacers, 1 takes all remaining height for the
            // table, and 3 sizes to the pager toolbar below it.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // The DataGrid and its margin styles are built only once; later calls reuse the same
            // instance and only rewire its settings and handlers below.
            if (dataGrid == null)
            {
                dataGrid = new DataGrid();
                dataGrid.EnableColumnVirtualization = true;
                dataGrid.EnableRowVirtualization = true;
                dataGrid.Resources = new ResourceDictionary();
                Style _js = new Style(typeof(TextBlock));
                Setter _ss = new Setter(TextBlock.MarginProperty, 0);
                _js.Setters.Add(_ss);
                dataGrid.Resources.Add("TextBlockMargin", _js);
                _js = new Style(typeof(TextBox));
                _ss = new Setter(TextBox.MarginProperty, 0);
                _js.Setters.Add(_ss);
                dataGrid.Resources.Add("TextBoxMargin", _js);
                _js = new Style(typeof(Button));
                _ss = new Setter(Button.MarginProperty, 0);
                _js.Setters.Add(_ss);
                dataGrid.Resources.Add("ButtonMargin", _js);
                // Cells are editable only at run time and only when input is enabled; in the
                // designer the grid is always read-only.
                dataGrid.IsReadOnly = ConfigSuite.RuntimeConfiguration.Program.IsRuntime ? !inputEnable.Value : true;
            }
            // Column bindings resolve against this object, so the DataContext must be set before
            // RefreshTagBinding builds them.
            dataGrid.DataContext = this;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            // Each handler is removed before it is added, so a reused DataGrid keeps a single
            // subscription every time CreateComponent runs.
            dataGrid.PreviewMouseUp -= OnGridPreviewMouseUp;
            dataGrid.PreviewMouseUp += OnGridPreviewMouseUp;
            dataGrid.CellEditEnding -= OnCellEditEnding;
            dataGrid.CellEditEnding += OnCellEditEnding;
            dataGrid.SelectedCellsChanged -= OnSelectedCellsChanged;
            dataGrid.SelectedCellsChanged += OnSelectedCellsChanged;
            dataGrid.PreviewKeyUp -= OnGridKeyUp;
            dataGrid.PreviewKeyUp += OnGridKeyUp;
            dataGrid.RowHeaderWidth = 20;
            dataGrid.FontFamily = font.GetFontFamily();
            font.Load(dataGrid);
            dataGrid.Margin = new Thickness(0);
            dataGrid.VerticalAlignment = VerticalAlignment.Stretch;
            dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            // With auto size on, a NaN row height and SizeToCells width let the content decide;
            // otherwise the configured fixed height and width apply.
            if (cellAutoSize.Value)
            {
                dataGrid.RowHeight = double.NaN;
                dataGrid.ColumnWidth = DataGridLength.SizeToCells;
            }
            else
            {
                dataGrid.RowHeight = rowHeight.Value;
                dataGrid.ColumnWidth = (DataGridLength)columnWidth.Value;
            }
            StackPanel _sp = new StackPanel();
            _sp.VerticalAlignment = VerticalAlignment.Stretch;
            _sp.Margin = new Thickness(0);
            Panel _op = dataGrid.Parent as Panel;
            if (_op != null) _op.Children.Remove(dataGrid);
            _sp.Children.Add(dataGrid);
            //
            Button _rj = new Button() { Content = "|<<", Name = "btnFirst", VerticalAlignment = VerticalAlignment.Center, Width = 30, Height = 22, Margin = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
            Button _yA = new Button() { Content = "<", Name = "btnBefore", VerticalAlignment = VerticalAlignment.Center, Width = 25, Height = 22, Margin = new Thickness(2, 0, 2, 0), VerticalContentAlignment = VerticalAlignment.Center };
            TextBox _xm = new TextBox() { Text = "0", Name = "txtZIndex", VerticalAlignment = VerticalAlignment.Center, Width = 35, Height = 22, Margin = new Thickness(0), TextAlignment = TextAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            Button _if = new Button() { Content = ">", Name = "btnNext", VerticalAlignment = VerticalAlignment.Center, Width = 25, Height = 22, Margin = new Thickness(2, 0, 2, 0), VerticalContentAlignment = VerticalAlignment.Center };
            Button _nJ = new Button() { Content = ">>|", Name = "btnLast", VerticalAlignment = VerticalAlignment.Center, Width = 30, Height = 22, Margin = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
            _rj.Click += OnFirstClick;
            _yA.Click += OnBeforeClick;
            _if.Click += OnNextClick;
            _nJ.Click += OnLastClick;
            // The index box reacts to KeyUp even though the handler name says KeyDown.
            _xm.KeyUp += OnTagInputKeyDown;
            ToolbarPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            ToolbarPanel.Children.Add(_rj);
            ToolbarPanel.Children.Add(_yA);
            ToolbarPanel.Children.Add(_xm);
            ToolbarPanel.Children.Add(_if);
            ToolbarPanel.Children.Add(_nJ);
            // In the designer, when not subscribed, paging has no data to move through, so the
            // buttons and index box are disabled.
            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                _rj.IsEnabled = false;
                _yA.IsEnabled = false;
                _if.IsEnabled = false;
                _nJ.IsEnabled = false;
                _xm.IsEnabled = false;
            }
            grid.Children.Add(_sp);
            grid.Children.Add(ToolbarPanel);
            // Row 1 is the star row that stretches, and row 3 is the auto row under the second
            // spacer.
            Grid.SetRow(_sp, 1);
            Grid.SetRow(ToolbarPanel, 3);
            // Runs after the toolbar and grid exist, because the binding refresh may touch both.
            RefreshTagBinding();
            grid.SizeChanged += OnSizeChanged;
            // Data source rules for this element: vector addresses are allowed, but they are
            // written without brackets and no data type is taken.
            dataSource.CanAddressVectors = true;
            dataSource.AddressesITag = false;
            dataSource.AcceptsDataType = false;
            dataSource.InsertBracketInVectors = false;
            return grid;
        }
#endif
        #endregion
        #region SetPagerVisible
        /// <summary>
        /// Besides collapsing the pager, the height is forced to 0 when hidden and 25 when shown,
        /// so the auto-sized toolbar row follows.
        /// </summary>
        private void SetPagerVisible(bool a)
        {
            if (a)
            {
                ToolbarPanel.Visibility = Visibility.Visible;
                ToolbarPanel.Height = 25;
            }
            else
            {
                ToolbarPanel.Visibility = Visibility.Collapsed;
                ToolbarPanel.Height = 0;
            }
        }
        #endregion
        #region OnGridKeyUp
        /// <summary>
        /// Runs on key release so the arrow key has already moved the selected cell when the index
        /// is read.
        /// </summary>
        private void OnGridKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // With no selected cell there is no index to take, so nothing is updated.
                if (dataGrid.SelectedCells.Count > 0)
                { UpdateIndexExpressions(); }
            }
            else if (e.Key == Key.Down)
            {
                if (dataGrid.SelectedCells.Count > 0)
                { UpdateIndexExpressions(); }
            }
            else if (e.Key == Key.Right)
            {
                if (dataGrid.SelectedCells.Count > 0)
                { UpdateIndexExpressions(); }
            }
            else if (e.Key == Key.Left)
            {
                if (dataGrid.SelectedCells.Count > 0)
                { UpdateIndexExpressions(); }
            }
        }
        #endregion
    }
}
