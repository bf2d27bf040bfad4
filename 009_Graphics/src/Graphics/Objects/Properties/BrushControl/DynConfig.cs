using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Editors.Controls;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// The Dynamic tab of the brush dialog: an expression and the colours it selects
    /// (DynamicColors, one row per value), with DefaultColor for a value no row names. The
    /// dialog reads Expression, DynamicColors and DefaultColor back on OK; the rows are copies, so
    /// a cancelled dialog leaves the caller's colours as they were. SelectedColor is the colour a
    /// new row starts with. Every expression typed is also checked by the handlers of
    /// ExpressionBox_ValidateExpressionEvent (the Suite's main window registers one).
    /// </summary>
    public class DynConfig : UserControl, INotifyPropertyChanged
    {
        /// <summary>What the expression belongs to.</summary>
        public enum EnumExpressionType
        {
            /// <summary>An object's expression of tags.</summary>
            Expression,
            /// <summary>A MultiTagViewer cell's: the expression may name the cell's value as val.</summary>
            ItemControl
        }

        /// <summary>Checks for the expression of every dynamic colour configuration.</summary>
        public static event ExpressionBox.ValidateExpressionHandler ExpressionBox_ValidateExpressionEvent;

        private readonly Button defaultButton;
        private readonly DataGrid grid;
        private string expression = "";
        private Brush defaultColor = Brushes.LightGray;
        private PHIObservableCollectionWpf<DynamicColorColumns> dynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();

        public event PropertyChangedEventHandler PropertyChanged;

        public DynConfig()
        {
            var expressionBox = new ExpressionBox { Margin = new Thickness(4) };
            expressionBox.SetBinding(ExpressionBox.TextProperty, new Binding(nameof(Expression)) { Source = this, Mode = BindingMode.TwoWay });
            expressionBox.RegisterOnAditionalValidateExpression(ValidateExpression);

            defaultButton = new Button { Width = 40, Height = 20, Margin = new Thickness(4), Background = defaultColor };
            defaultButton.Click += (sender, e) =>
            {
                Brush chosen = PickBrush(DefaultColor, false, false);
                if (chosen != null)
                    DefaultColor = chosen;
            };

            grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                MinHeight = 150,
                Margin = new Thickness(4),
                ItemsSource = dynamicColors
            };
            grid.Columns.Add(new DataGridTextColumn { Header = "Value", Binding = new Binding(nameof(DynamicColorColumns.Value)), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            var colorButton = new FrameworkElementFactory(typeof(Button));
            colorButton.SetBinding(BackgroundProperty, new Binding(nameof(DynamicColorColumns.Color)));
            colorButton.AddHandler(Button.ClickEvent, new RoutedEventHandler(RowColor_Click));
            grid.Columns.Add(new DataGridTemplateColumn { Header = "Color", Width = 60, CellTemplate = new DataTemplate { VisualTree = colorButton } });

            var add = new Button { Content = "+", MinWidth = 30, Margin = new Thickness(4) };
            add.Click += (sender, e) => DynamicColors.Add(new DynamicColorColumns
            {
                Color = SelectedColor?.SelectedBrush ?? Brushes.LightGray,
                Index = DynamicColors.Count
            });
            var remove = new Button { Content = "-", MinWidth = 30, Margin = new Thickness(4) };
            remove.Click += (sender, e) =>
            {
                if (grid.SelectedItem is DynamicColorColumns row)
                    DynamicColors.Remove(row);
            };

            var expressionRow = new DockPanel();
            var expressionLabel = new TextBlock { Text = "Expression", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
            DockPanel.SetDock(expressionLabel, Dock.Left);
            expressionRow.Children.Add(expressionLabel);
            expressionRow.Children.Add(expressionBox);
            var defaultRow = new StackPanel { Orientation = Orientation.Horizontal };
            defaultRow.Children.Add(new TextBlock { Text = "Default", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) });
            defaultRow.Children.Add(defaultButton);
            defaultRow.Children.Add(add);
            defaultRow.Children.Add(remove);

            var panel = new DockPanel { MinWidth = 320 };
            DockPanel.SetDock(expressionRow, Dock.Top);
            DockPanel.SetDock(defaultRow, Dock.Top);
            panel.Children.Add(expressionRow);
            panel.Children.Add(defaultRow);
            panel.Children.Add(grid);
            Content = panel;
        }

        public EnumExpressionType ExpressionType { get; set; } = EnumExpressionType.Expression;

        /// <summary>The colour a new row starts with.</summary>
        public GPropBrush SelectedColor { get; set; }

        /// <summary>The colour shown when no row's value matches.</summary>
        public Brush DefaultColor
        {
            get => defaultColor;
            set
            {
                defaultColor = value;
                defaultButton.Background = value;
                SetChanged(nameof(DefaultColor));
            }
        }

        public string Expression
        {
            get => expression;
            set
            {
                if (expression == value)
                    return;
                expression = value ?? "";
                SetChanged(nameof(Expression));
            }
        }

        /// <summary>The rows; assigning copies the given rows (null: none).</summary>
        public PHIObservableCollectionWpf<DynamicColorColumns> DynamicColors
        {
            get => dynamicColors;
            set
            {
                var copy = new PHIObservableCollectionWpf<DynamicColorColumns>();
                if (value != null)
                    foreach (DynamicColorColumns row in value)
                        copy.Add((DynamicColorColumns)row.Clone());
                dynamicColors = copy;
                grid.ItemsSource = copy;
                SetChanged(nameof(DynamicColors));
            }
        }

        private void SetChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ValidateExpression(ExpressionBox box, string text, ref StringBuilder errors)
        {
            if (ExpressionType == EnumExpressionType.ItemControl && text?.Trim() == "val")
                return;
            ExpressionBox_ValidateExpressionEvent?.Invoke(box, text, ref errors);
        }

        private void RowColor_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is not DynamicColorColumns row)
                return;
            Brush chosen = PickBrush(row.Color, row.HasGradient, row.HasImage);
            if (chosen != null)
                row.Color = chosen;
        }

        /// <summary>The brush dialog without its Dynamic tab; null when cancelled.</summary>
        private Brush PickBrush(Brush current, bool hasGradient, bool hasImage)
        {
            var dialog = new BrushControlDlg(new GPropBrush { SelectedBrush = current ?? Brushes.White }, hasGradient, hasImage)
            {
                Owner = Window.GetWindow(this)
            };
            return dialog.ShowDialog() == true ? dialog.SelectedBrush.SelectedBrush : null;
        }
    }
}
