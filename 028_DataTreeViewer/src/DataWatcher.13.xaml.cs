/*
 * Builds the data watcher control in code. It stacks a status line, connection fields, a toolbar
 * and a filter box above a four-column tree list whose cells are text boxes bound to each node's
 * row. Filtering narrows the full tag name list and rebuilds the tree only when the result differs
 * from the current top-level tags. Each cell box copies an edit into its row before running its
 * handler.
 */
using Aga.Controls.Tree;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Tag;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using WPFHelpers.Controls;

namespace DataTreeViewer
{
	public partial class DataWatcher : UserControl, IEventHandler
	{
		static DataWatcher()
		{
			modeCodes = new byte[] { 0, 3, 4 };
			syncLock = new object();
			runtimeProcess = null;
			IsFilteringProperty = DependencyProperty.Register("IsFiltering", typeof(bool), typeof(DataWatcher), new PropertyMetadata(false));
		}

		/// <summary>
		/// Permite configurar si el Control esta realizando operaciones de filtrado
		/// </summary>
		public bool IsFiltering
		{
			get => (bool)GetValue(IsFilteringProperty);
			set => SetValue(IsFilteringProperty, value);
		}

		/// <summary>
		/// Limpiar los elementos observables del DataWatcher
		/// </summary>
		private void CleanDataWatcher()
		{
			InitializeWatcher(true);
		}
		/// <summary>
		/// Construye un objeto de seleccion dependiendod de la expresión que se ingrese
		/// </summary>
		/// <param name="filter">Expesión utilizada para la busqueda</param>
		private void FilterTags(string filter)
		{
			// With no tag names loaded there is nothing to filter, so the method returns before
			// touching the cursor.
			if (allTagNames == null)
				return;

			// The previous override cursor is kept so the finally block restores it even when
			// loading or building throws.
			Cursor cursor = Mouse.OverrideCursor;
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				// A null or empty filter keeps every name. Otherwise the match is a case-sensitive
				// substring test, so "Pump" keeps "Pump1" but not "pump1".
				List<string> suscriptions = !string.IsNullOrEmpty(filter)
						? allTagNames.Where(tagname => tagname.Contains(filter)).ToList()
						: allTagNames.ToList();
				List<string> zeroLevelTags = GetZeroLevelTagNames();

				// The comparison is order-sensitive. When the names already match the top-level
				// tags, the tree and IsFiltering are left unchanged.
				if (!suscriptions.SequenceEqual(zeroLevelTags))
				{
					RefreshRowEvents();
					List<DataWatcherItem> items = ViewerTagManager.LoadAllTagsDataWatcher(true, false, suscriptions);
					BuildTagTree(items);
					IsFiltering = !string.IsNullOrEmpty(filter);
				}
			}
			catch
			{

			}
			finally
			{
				Mouse.OverrideCursor = cursor;
			}
		}

		public void InitializeComponent()
		{
			ucDataWatcher = this;

			elpStatus = new Ellipse { Width = 12, Height = 12, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left };
			tblStatus = new TextBlock { Margin = new Thickness(22, 4, 4, 4), VerticalAlignment = VerticalAlignment.Center };
			gridStatus = new Grid();
			gridStatus.Children.Add(elpStatus);
			gridStatus.Children.Add(tblStatus);

			ipTextBox = new PhiTextBox { MinWidth = 120 };
			ptbPort = new PhiTextBox { MinWidth = 60 };
			btnConnect = new Button();
			btnConnect.Click += OnConnectClicked;
			spConnection = new StackPanel { Orientation = Orientation.Horizontal };
			spConnection.Children.Add(ipTextBox);
			spConnection.Children.Add(ptbPort);
			spConnection.Children.Add(btnConnect);

			bLoadAllTags = new Button { Content = StringTable.DataWatcher_LoadAllTags };
			bLoadAllTags.Click += OnFilterChanged;
			bCleanDataWatcher = new Button { Content = StringTable.DataWatcher_Clean };
			bCleanDataWatcher.Click += OnShowHideSystemTagsClick;
			cbShowHideSystemTags = new CheckBox { Content = StringTable.DataWatcher_ShowSystemTags };
			cbShowHideSystemTags.Click += RefreshTagRows;
			Button toolbarButton = new Button { Content = StringTable.DataWatcher_SaveTree };
			toolbarButton.Click += btnSave_Click;
			Button loadTreeButton = new Button { Content = StringTable.DataWatcher_LoadTree };
			loadTreeButton.Click += OnLoadTreeClicked;
			AlwaysOnTop = new CheckBox { Content = StringTable.DataWatcher_AlwaysOnTop };
			AlwaysOnTop.Click += AlwaysOnTop_Checked;
			StackPanel toolbar = new StackPanel { Orientation = Orientation.Horizontal };
			toolbar.Children.Add(bLoadAllTags);
			toolbar.Children.Add(bCleanDataWatcher);
			toolbar.Children.Add(cbShowHideSystemTags);
			toolbar.Children.Add(toolbarButton);
			toolbar.Children.Add(loadTreeButton);
			toolbar.Children.Add(AlwaysOnTop);

			ptbFilter = new PhiTextBox();
			ptbFilter.ValorChangedEvent += OnFilterBoxLoaded;
			Button clearFilterButton = new Button { Content = StringTable.DataWatcher_ClearFilter };
			clearFilterButton.Click += OnClearFilterClicked;
			gFilter = new Grid();
			gFilter.ColumnDefinitions.Add(new ColumnDefinition());
			gFilter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			Grid.SetColumn(clearFilterButton, 1);
			gFilter.Children.Add(ptbFilter);
			gFilter.Children.Add(clearFilterButton);

			FrameworkElementFactory expander = new FrameworkElementFactory(typeof(RowExpander));
			expander.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(OnExpanderClick));
			FrameworkElementFactory nameBox = CreateValueBox("tagName", ClickText);
			nameBox.AddHandler(UIElement.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(SelectFocusedNode));
			FrameworkElementFactory namePanel = new FrameworkElementFactory(typeof(StackPanel));
			namePanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			namePanel.AppendChild(expander);
			namePanel.AppendChild(nameBox);
			col1 = new GridViewColumn { Header = StringTable.DataWatcher_Tag, CellTemplate = new DataTemplate { VisualTree = namePanel } };

			FrameworkElementFactory valueBox = CreateValueBox("value", UpdateTagValue);
			valueBox.AddHandler(UIElement.GotMouseCaptureEvent, new MouseEventHandler(txtBoxSelectAll));
			col2 = new GridViewColumn { Header = StringTable.DataWatcher_Value, CellTemplate = new DataTemplate { VisualTree = valueBox } };

			col3 = new GridViewColumn { Header = StringTable.DataWatcher_TimeStamp, CellTemplate = new DataTemplate { VisualTree = CreateValueBox("timeStamp", UpdateTagValue) } };

			FrameworkElementFactory removeButton = new FrameworkElementFactory(typeof(Button));
			removeButton.SetValue(ContentControl.ContentProperty, StringTable.DataWatcher_Remove);
			removeButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(RemoveSelectedRowEvents));
			removeButton.AddHandler(UIElement.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(SelectFocusedNode));
			FrameworkElementFactory eventsPanel = new FrameworkElementFactory(typeof(StackPanel));
			eventsPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			eventsPanel.AppendChild(CreateValueBox("quality", null));
			eventsPanel.AppendChild(removeButton);
			col4 = new GridViewColumn { Header = StringTable.DataWatcher_Quality, CellTemplate = new DataTemplate { VisualTree = eventsPanel } };

			GridView view = new GridView();
			view.Columns.Add(col1);
			view.Columns.Add(col2);
			view.Columns.Add(col3);
			view.Columns.Add(col4);
			tree = new TreeList { View = view };

			DockPanel root = new DockPanel();
			DockPanel.SetDock(gridStatus, Dock.Top);
			DockPanel.SetDock(spConnection, Dock.Top);
			DockPanel.SetDock(toolbar, Dock.Top);
			DockPanel.SetDock(gFilter, Dock.Top);
			root.Children.Add(gridStatus);
			root.Children.Add(spConnection);
			root.Children.Add(toolbar);
			root.Children.Add(gFilter);
			root.Children.Add(tree);
			Content = root;
		}

		private FrameworkElementFactory CreateValueBox(string member, PhiTextBox.ValorChanged valueChanged)
		{
			FrameworkElementFactory box = new FrameworkElementFactory(typeof(PhiTextBox));
			// The box shows its row's member (the row is the item's RowStruct); what the user types
			// reaches the row only through OnRowEdited, so the row's own changes never run the handler.
			box.SetValue(FrameworkElement.MinWidthProperty, 140.0);
			// The explicit trigger means the box never writes to the row by itself; OnRowEdited
			// does that write.
			box.SetBinding(PhiTextBox.ValorProperty, new Binding("Tag." + member) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit });
			valueChanged = OnRowEdited(typeof(RowStruct).GetProperty(member), valueChanged);
			box.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(DisableSubtreeExpansion));
			box.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(EnableSubtreeExpansion));
			if (valueChanged != null)
			{
				box.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
				{
					PhiTextBox textBox = (PhiTextBox)sender;
					// Removing first keeps a single subscription when Loaded fires again for the
					// same box.
					textBox.ValorChangedEvent -= valueChanged;
					textBox.ValorChangedEvent += valueChanged;
				}));
			}
			return box;
		}

		/// <summary>
		/// The handler of a cell box runs when the box's text differs from its row's member: the text was
		/// typed (or set by the program), not brought by the row. The text is put in the row first, as the
		/// handlers read the row.
		/// </summary>
		private static PhiTextBox.ValorChanged OnRowEdited(PropertyInfo member, PhiTextBox.ValorChanged valueChanged)
		{
			if (valueChanged == null)
				return null;
			return sender =>
			{
				PhiTextBox textBox = (PhiTextBox)sender;
				RowStruct row = (textBox.DataContext as TreeNode)?.Tag as RowStruct;
				// A null Valor counts as empty. If the row holds "5" and the binding brings "5",
				// nothing runs; typing "6" stores "6" in the row, then calls the handler.
				if (row == null || (textBox.Valor ?? "") == (string)member.GetValue(row))
					return;
				member.SetValue(row, textBox.Valor ?? "");
				valueChanged(sender);
			};
		}
	}
}
