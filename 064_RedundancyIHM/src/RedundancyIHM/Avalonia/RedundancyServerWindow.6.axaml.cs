/*
 * Builds the redundancy server window's interface in code: styles, a grid of status, run/stop,
 * server indicators, port and folder fields, action buttons and a log table, all bound by property
 * name.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using System.ComponentModel;
using ConfigSuite;
using ConfigSuite.Internationalization;

namespace RedundancyIHM.Avalonia
{
    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        #region Private Methods
        #region System events
        /// <summary>
        /// Both "..." buttons share RunClickAsync and differ only by Tag, "0" or "1". Each element
        /// in the final array has a Name set, and registering them lets lookups by name find them.
        /// </summary>
        private void InitializeComponent()
        {
            Title = StringTable.Main_ProjectSettings_Redundancy_Title;
            Height = 500;
            Width = 525;
            Styles.Add(new Style(y => y.OfType<Window>())
            {
                Setters =
                {
                    new Setter(Window.FontFamilyProperty, new FontFamily("Segoe UI")),
                    new Setter(Window.FontSizeProperty, 12.0),
                }
            });
            Styles.Add(new Style(y => Selectors.Or(y.OfType<Button>(), y.OfType<ToggleButton>()))
            {
                Setters = {
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF000000)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0)),
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0xFFDDDDDD))
                }
            });
            Styles.Add(new Style(y => Selectors.Or(
                y.OfType<Button>().Class(":pointerover").Template().OfType<ContentPresenter>(),
                y.OfType<ToggleButton>().Class(":pointerover").Template().OfType<ContentPresenter>()))
            {
                Setters = {
                    new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0xFFADD8E6)),
                    new Setter(ContentPresenter.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF00008B))
                }
            });
            Styles.Add(new Style(y => y.OfType<ToggleButton>().Class(":checked").Template().OfType<ContentPresenter>())
            {
                Setters = {
                    new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0xFFADD8E6)),
                    new Setter(ContentPresenter.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF00008B)),
                    new Setter(ContentPresenter.ForegroundProperty, new ImmutableSolidColorBrush(0xFF000000))
                }
            });
            Styles.Add(new Style(y => y.OfType<TextBox>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(0xFFDDDDDD)),
                }
            });
            Styles.Add(new Style(y => y.OfType<TextBox>().Class(":focus"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0))
                }
            });
            Styles.Add(new Style(y => y.OfType<TextBox>().Class(":focus").Template().OfType<Border>())
            {
                Setters =
                {
                    new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF0000FF)),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1))
                }
            });

            Styles.Add(new Style(y => y.OfType<Label>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.FontSizeProperty, 12.0),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF808080)),
                }
            });
            Styles.Add(new Style(y => y.OfType<CheckBox>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.FontSizeProperty, 12.0),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(5, 2, 5, 2)),
                    new Setter(CheckBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                }
            });
            Grid global = new()
            {
                Margin = new Thickness(5, 10, 5, 10)
            };
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) }); //Port
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) }); //Project file path
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            global.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            global.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            global.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            global.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });

            Grid topGrid = new()
            {
                Margin = new Thickness(3, 3, 3, 3)
            };
            topGrid.RowDefinitions.Add(new RowDefinition());
            topGrid.RowDefinitions.Add(new RowDefinition());

            topGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            topGrid.ColumnDefinitions.Add(new ColumnDefinition());
            topGrid.ColumnDefinitions.Add(new ColumnDefinition());

            StackPanel spStatus = new()
            {
                Orientation = Orientation.Horizontal
            };
            StackPanel status = new()
            {
                Orientation = Orientation.Horizontal,
                Width = 110,
                Margin = new Thickness(5, 5, 0, 5)
            };
            Ellipse eFlag = new Ellipse()
            {
                Width = 25,
                Height = 25,
                VerticalAlignment = VerticalAlignment.Center,
                Stroke = new ImmutableSolidColorBrush(0xFF000000),
                StrokeThickness = 0.5,
                [!Ellipse.FillProperty] = new Binding("LocalStatusColor"),
                Name = "eFlag"
            };
            status.Children.Add(eFlag);
            TextBlock lblStatus = new TextBlock()
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                [!TextBlock.TextProperty] = new Binding("LocalStatusString"),
                Name = "lblStatus"
            };
            status.Children.Add(lblStatus);
            spStatus.Children.Add(status);
            ToggleButton btnRunStop = new ToggleButton()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 100, Height = 30,
                [!ToggleButton.IsCheckedProperty] = new Binding("IsRunning", BindingMode.OneWay),
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                [!ContentControl.ContentProperty] = new Binding("ButtonContent"),
                Name = "btnRunStop"
            };
            Grid.SetColumn(btnRunStop, 1);
            btnRunStop.Click += OnRunClicked;
            Grid gridInfo = new Grid() { Name = "gridInfo" };
            Grid.SetColumn(gridInfo, 2);
            gridInfo.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            gridInfo.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            gridInfo.ColumnDefinitions.Add(new ColumnDefinition());

            gridInfo.RowDefinitions.Add(new RowDefinition());
            gridInfo.RowDefinitions.Add(new RowDefinition());
            Ellipse elServer1 = new Ellipse() { Name = "elServer1" };
            Grid.SetColumn(elServer1, 0);
            Grid.SetRow(elServer1, 0);
            elServer1.Fill = new ImmutableSolidColorBrush(0xFFFF0000);
            elServer1.Height = 10;
            elServer1.Width = 10;
            gridInfo.Children.Add(elServer1);

            TextBlock lbl = new TextBlock() { Text = StringTable.RedundancyServer_Server1, Margin = new Thickness(2, 0, 2, 0) };
            Grid.SetColumn(lbl, 1);
            Grid.SetRow(lbl, 0);
            gridInfo.Children.Add(lbl);

            TextBlock tbServer1 = new TextBlock() { Name = "tbServer1" };
            Grid.SetColumn(tbServer1, 2);
            Grid.SetRow(tbServer1, 0);
            gridInfo.Children.Add(tbServer1);

            Ellipse elServer2 = new Ellipse() { Name = "elServer2" };
            Grid.SetColumn(elServer2, 0);
            Grid.SetRow(elServer2, 1);
            elServer2.Fill = new ImmutableSolidColorBrush(0xFFFF0000);
            elServer2.Height = 10;
            elServer2.Width = 10;
            gridInfo.Children.Add(elServer2);

            lbl = new TextBlock() { Text = StringTable.RedundancyServer_Server2, Margin = new Thickness(2, 0, 2, 0) };
            Grid.SetColumn(lbl, 1);
            Grid.SetRow(lbl, 1);
            gridInfo.Children.Add(lbl);

            TextBlock tbServer2 = new TextBlock() { Name = "tbServer2" };
            Grid.SetColumn(tbServer2, 2);
            Grid.SetRow(tbServer2, 1);
            gridInfo.Children.Add(tbServer2);

            topGrid.Children.Add(spStatus);
            topGrid.Children.Add(btnRunStop);
            topGrid.Children.Add(gridInfo);

            Grid.SetRow(topGrid, 1);
            Grid.SetColumnSpan(topGrid, 3);
            global.Children.Add(topGrid);

            TextBlock lblPort = new TextBlock() { Text = StringTable.Redundancy_Port, Margin = new Thickness(2) };
            global.Children.Add(lblPort);

            Grid.SetRow(lblPort, 2);
            Grid.SetColumn(lblPort, 0);
            lblPort.VerticalAlignment = VerticalAlignment.Center;

            TextBox txtPort = new TextBox()
            {
                Height = 25,
                [!TextBox.TextProperty] = new Binding("Port"),
                Name = "txtRedundancyPort"
            };
            global.Children.Add(txtPort);
            Grid.SetRow(txtPort, 2);
            Grid.SetColumn(txtPort, 1);
            txtPort.Margin = new Thickness(2);
            txtPort.VerticalContentAlignment = VerticalAlignment.Center;

            TextBlock lblProjectFolder = new TextBlock() { Text = StringTable.Redundancy_ProjectFolder, Margin = new Thickness(2) };
            global.Children.Add(lblProjectFolder);

            Grid.SetRow(lblProjectFolder, 3);
            Grid.SetColumn(lblProjectFolder, 0);
            lblProjectFolder.VerticalAlignment = VerticalAlignment.Center;


            TextBox txtProjectFolder = new TextBox()
            {
                [!TextBox.TextProperty] = new Binding("DBProjectFolder", BindingMode.TwoWay),
                Height = 25,
                Name = "txtProjectPath"
            };
            global.Children.Add(txtProjectFolder);
            Grid.SetRow(txtProjectFolder, 3);
            Grid.SetColumn(txtProjectFolder, 1);
            txtProjectFolder.Margin = new Thickness(2);
            txtProjectFolder.VerticalContentAlignment = VerticalAlignment.Center;

            Button btnChangeProjectPath = new Button()
            {
                Name = "btnChangeProjectFolder",
                Content = "...",
                Height = 25,
                Width = 25,
                Margin = new Thickness(2),
                Tag = "0"
            };
            btnChangeProjectPath.Click += RunClickAsync;
            global.Children.Add(btnChangeProjectPath);
            Grid.SetRow(btnChangeProjectPath, 3);
            Grid.SetColumn(btnChangeProjectPath, 2);


            TextBlock lblLoggerFolder = new TextBlock() { Text = StringTable.Redundancy_LoggerFolder, Margin = new Thickness(2) };
            global.Children.Add(lblLoggerFolder);

            Grid.SetRow(lblLoggerFolder, 4);
            Grid.SetColumn(lblLoggerFolder, 0);
            lblLoggerFolder.VerticalAlignment = VerticalAlignment.Center;

            TextBox txtLoggerPath = new TextBox()
            {
                [!TextBox.TextProperty] = new Binding("LoggerPath", BindingMode.TwoWay),
                Height = 25,
                Name = "txtLoggerPath"
            };
            global.Children.Add(txtLoggerPath);
            Grid.SetRow(txtLoggerPath, 4);
            Grid.SetColumn(txtLoggerPath, 1);
            txtLoggerPath.Margin = new Thickness(2);
            txtLoggerPath.VerticalContentAlignment = VerticalAlignment.Center;

            Button btnChangeLoggerPath = new Button()
            {
                Name = "btnChangeLoggerFolder",
                Content = "...",
                Height = 25,
                Width = 25,
                Margin = new Thickness(2),
                Tag = "1"
            };
            btnChangeLoggerPath.Click += RunClickAsync;
            global.Children.Add(btnChangeLoggerPath);
            Grid.SetRow(btnChangeLoggerPath, 4);
            Grid.SetColumn(btnChangeLoggerPath, 2);


            Button btnDownload = new Button()
            {
                Content = StringTable.RedundancyServer_DownloadApp,
                Name = "btnDownload",
                Margin = new Thickness(15, 0, 15, 0),
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            btnDownload.Click += OnDownloadClicked;
            Button btnStartViewer = new Button()
            {
                Content = StringTable.RedundancyServer_StartViewer,
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            btnStartViewer.Click += StartAsyncOperation;
            StackPanel spButtons = new StackPanel()
            {
                Name = "spButtons",
                Margin = new Thickness(0, 10, 0, 10),
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                Children =
                {
                    btnDownload,
                    btnStartViewer
                }
            };
            Border border = new()
            {
                Margin = new Thickness(0, 15, 0, 15),
                BorderThickness = new Thickness(1),
                BorderBrush = new ImmutableSolidColorBrush(0xFFA9A9A9),
                Child = spButtons
            };
            Grid.SetRow(border, 5);
            Grid.SetColumnSpan(border, 3);
            global.Children.Add(border);


            Grid gridLogger = new()
            {
                MinHeight = 70,
                MinWidth = 400
            };
            DataGrid dg_Logger = new()
            {
                Name = "dgLogger",
                IsReadOnly = true,
                GridLinesVisibility = DataGridGridLinesVisibility.All,
                CanUserSortColumns = false,
                CanUserResizeColumns = true,
                [!DataGrid.ItemsSourceProperty] = new Binding("LoggerItems"),
                Columns =
                {
                    new DataGridTextColumn { Header = StringTable.Redundancy_Message, Binding = new Binding("Message") },
                    new DataGridTextColumn { Header = StringTable.Redundancy_DateTime, Binding = new Binding("LogDateTime") }
                }
            };
            MenuItem miClear = new MenuItem()
            {
                Header = StringTable.Redundancy_Clear,
                FontSize = 12
            };
            miClear.Click += ClearLog;
            ContextMenu cm = new ContextMenu()
            {
                Items =
                {
                    miClear
                }
            };
            dg_Logger.ContextMenu = cm;
            gridLogger.Children.Add(dg_Logger);

            Grid.SetRow(gridLogger, 6);
            Grid.SetColumnSpan(gridLogger, 3);
            global.Children.Add(gridLogger);

            Content = global;

            NameScope nameScope = new NameScope();
            foreach (StyledElement named in new StyledElement[] { eFlag, lblStatus, btnRunStop, gridInfo, elServer1, tbServer1, elServer2, tbServer2, txtPort, txtProjectFolder, btnChangeProjectPath, txtLoggerPath, btnChangeLoggerPath, spButtons, btnDownload, dg_Logger })
                nameScope.Register(named.Name!, named);
            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();

        }
        #endregion System events
        #endregion Private Methods
    }
}
