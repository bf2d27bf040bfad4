/*
 * Hosts a tags list and an alarm view in one WPF grid, and the constructor wires both to the
 * editor's shared static registries so that grid updates, tag insertion, paste and selection
 * changes are routed back into this view's handlers. Both lists report pastes through
 * ToggleCompoundUndo, which brackets them in the undo history when one exists. Keyboard and mouse
 * handlers on the list decide when a Delete press removes tags and when a click activates the
 * hosting dock and clears the selection. The two visibility properties pass only actual changes on
 * to their grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using Editors.Controls;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Utils;
using AlarmsEditor;
using Memento;
using AvalonDock;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.DockableWindow;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
	public partial class TView : Grid, IView, ISelectable, IDisposable
	{
		private TDocument document;
		private UndoRedoHistory<VirtualizingCollection<TagWrapper>> undoRedoHistory;
		/// <summary>
		/// Static, so one flag is shared by every TView instance.
		/// </summary>
		public static bool allowUndoRedo;
		/// <summary>
		/// Both name sets compare with the current culture and ignore case, so "Tag1" and "TAG1"
		/// count as the same entry.
		/// </summary>
		private HashSet<string> tagNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
		private HashSet<string> reservedNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
		private List<IndexTagWrapper> indexTagWrappers;
		private IList<object> selectedItems;
		private TProperty currentProperty;
		private TProperty alarmProperty;
		public TPropertyAlarmHistory m_oAlarmHistoryProperty;
		private bool isFocusPending;
		private bool isPropertyMode;
		private bool isAlarmSelected;
		private readonly Brush backgroundBrush = new SolidColorBrush(Color.FromRgb(226, 232, 240));
		private readonly Brush borderBrush = new SolidColorBrush(Color.FromRgb(201, 211, 223));
		private readonly Brush buttonForeground = new SolidColorBrush(Color.FromRgb(31, 41, 55));
		private readonly Brush mutedForeground = new SolidColorBrush(Color.FromRgb(102, 112, 133));
		private bool isPasting;
		private static CanSaveDataTypeHandler canSaveDataType;
		private ADocument alarmDocument;
		private bool isAlarmViewActive;
		private bool canReselectInUndoRedo = true;
		private Thread disposalThread;
		private TProperty lastProperty;
		private bool isLoading;
		/// <summary>
		/// Starts at -1, before any row index has been stored.
		/// </summary>
		private int lastSelectedIndex = -1;
		private TagEditorReference lateHighlightTarget;
		private GenericDocProperty docProperty;
		private bool isDisposed;

		internal Grid gridTagsView;
		internal TagsObject TagList;
		internal Grid gridAlarmView;
		internal AlarmsObject AlarmView;
		internal Border bModeView;
		internal Button btTag;
		internal Button btAlarm;

		internal static TView Instance;

			public TView(TDocument document)
			{
				InitializeComponent();

				isPropertyMode = false;

				ApplyButtonStyles(btTag, btAlarm);

				TagsGrid.RegisterUpdateView(TagsGridUpdateView);
				TagsGrid.RegisterInsertNewTag(TagsGrid_InsertNewTag);
				TagViewer.RegisterUpdateView(TagViewerUpdateView);
				ViewUpdater.RegisterUpdateView(TagsGridUpdateView);

				TagManager.RegisterOnTagManagerReloaded(OnTagManagerReloaded);

				NewTag.RegisterCanSaveNewTag(ConfirmDiscardChanges);
				NewTag.RegisterUpdateNewTag(NavigateToPath);

				// Document must be assigned before the mode bar check and the AlarmView name
				// fields below, which read it.
				Document = document;

				TagList.RegisterPasteNewTag(PasteTags);
				TagList.RegisterInsertTag(InsertTag);
				TagList.RegisterDataGridSelectionChanged(RefreshSelection);
				TagWrapper.SelectTagType += new SelectTagTypeDelegate(OnTagSelected);
				TagList.PreviewKeyDown += TagList_PreviewKeyDown;
				TagList.PreviewMouseDown += OnTagListPreviewMouseDown;
				TagList.PreviewMouseRightButtonDown += OnTagListPreviewRightButtonDown;

				GetTemplateChild("cmbTypes");

				// The tag/alarm mode bar is hidden for DTE documents and for the document named
				// SystemTags.
				if (document.IsDTE || Document.Name == "SystemTags")
					bModeView.Visibility = Visibility.Collapsed;
				else
					bModeView.Visibility = Visibility.Visible;

				// Both lists share ToggleCompoundUndo, so a paste from either one is wrapped in
				// BeginCompoundDo and EndCompoundDo calls on the same history.
				AlarmView.RegisterUndoRedoPaste(ToggleCompoundUndo);
				TagList.RegisterUndoRedoPaste(ToggleCompoundUndo);

				TagList.dgTags.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				DragDrop.AddDropHandler(TagList.dgTags, OnRowDrop);
				TagList.dgTags.PreviewDragOver += DragOverScroll;

				// Each name is passed as null when there is no document.
				this.AlarmView.DocumentName = Document != null ? Document.Name : null;
				this.AlarmView.DocumentFullName = Document != null ? Document.FullName : null;
				this.AlarmView.DocumentFolder = Document != null ? Document.Folder : null;
			}

			#region Drag and Drop

		/// <summary>
		/// Scrolls the list while something is dragged over it: a pointer within 25 units of the
		/// top edge moves the vertical offset up by one per drag-over event, and one within 25
		/// units of the bottom moves it down by one. With ActualHeight 400, a pointer at Y 390 is
		/// past 375 and scrolls down.
		/// </summary>
		private void DragOverScroll(object sender, DragEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;
			if (element == null)
			{
				return;
			}

			ScrollViewer scrollViewer = UIHelper.FindVisualDescendantByType<ScrollViewer>(element);
			if (scrollViewer == null)
			{
				return;
			}

			Point pos = e.GetPosition(element);
			double posY = pos.Y;

			if (posY < 25)
			{ // top of visible list?
				scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 1);
			}
			else if (posY > element.ActualHeight - 25)
			{ // bottom of visible list?
				scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1);
			}
		}

			#endregion

			#region UndoRedoTag

			/// <summary>
			/// Captured in the preview phase of each left press, before the grid acts on the click.
			/// </summary>
			public int previousSelectionIndex;

			/// <summary>
			/// Does nothing while no undo history exists; otherwise true opens and false closes a
			/// compound entry.
			/// </summary>
			private void ToggleCompoundUndo(bool begin)
			{
				if (undoRedoHistory == null)
				{
					return;
				}

				if (begin)
					undoRedoHistory.BeginCompoundDo();
				else
					undoRedoHistory.EndCompoundDo();
			}

			#endregion

			#region Hot Keys

			/// <summary>
			/// Reacts only to Delete, and the SystemTags document ignores it.
			/// </summary>
			private void TagList_PreviewKeyDown(object sender, KeyEventArgs e)
			{
				if (e.Key != Key.Delete)
				{
					return;
				}

				if (Document.Name == "SystemTags")
				{
					return;
				}

				// If any text box inside the selected row has focus, delete key won't work
				var row = TagList.ItemContainerGenerator.ContainerFromItem(TagList.SelectedItem) as DataGridRow;
				// ContainerFromItem gives null when nothing is selected or the selected row has no
				// generated container, and then nothing is deleted.
				if (row == null)
				{
					return;
				}

				List<UIElement> kids = WPFHelper.FindAllVisualChildFromTypes<UIElement>(row, new List<Type>() { typeof(TextBox) }).Where(x => x.IsVisible).ToList();
				bool canRemove = true;
				foreach (var kid in kids)
				{
					if (kid.IsFocused)
					{
						canRemove = false;
						break;
					}
				}

				if (canRemove)
				{
					RemoveTag();
				}
			}

			private void OnTagListPreviewRightButtonDown(object sender, MouseButtonEventArgs e)
			{
			}

			/// <summary>
			/// A left press records the selection index and then activates the TDock hosting this
			/// view, which is either the direct parent or the grandparent through a wrapping Grid.
			/// </summary>
			private void OnTagListPreviewMouseDown(object sender, MouseButtonEventArgs e)
			{
				if (e.LeftButton != MouseButtonState.Pressed)
				{
					return;
				}

				previousSelectionIndex = TagList.SelectedIndex;

				TDock dock;
				if (Parent is Grid)
					dock = ((Grid)Parent).Parent as TDock;
				else
					dock = Parent as TDock;

				if (dock == null)
				{
					return;
				}

				dock.Activate();

				// Presses inside a row stop here so the grid handles the selection itself; presses
				// on empty space go on to clear it.
				if (WPFHelpers.WPFHelper.GetVisualParent<DataGridRow>(e.OriginalSource as Visual) != null)
				{
					return;
				}

				if (TagList == null)
				{
					return;
				}

				TagList.UnselectAll();

				// A press directly on the ScrollViewer also moves keyboard focus to the list.
				if (e.OriginalSource is ScrollViewer)
				{
					TagList.Focus();
				}
			}

			#endregion

			#region Events

			/// <summary>
			/// Handlers added here are discarded, so none of them is ever called.
			/// </summary>
			public event SelectDocPropertiesHandler SelectDocPropertiesEvent
			{
				add { }
				remove { }
			}

			#endregion

			#region Properties

			/// <summary>
			/// Reads Collapsed while the grid field is unset; the setter ignores writes until then
			/// and skips values equal to the current one.
			/// </summary>
			public Visibility TagsViewGridVisibility 
			{
				get { return gridTagsView != null ? gridTagsView.Visibility : Visibility.Collapsed; }
				private set
				{
					if (gridTagsView == null)
					{
						return;
					}

					if (gridTagsView.Visibility == value)
					{
						return;
					}

					gridTagsView.Visibility = value;
				}
			}

			/// <summary>
			/// Uses the same guards as TagsViewGridVisibility, and only an actual change raises the
			/// static AlarmViewGridVisibilityChanged event.
			/// </summary>
			public Visibility AlarmViewGridVisibility 
			{
				get { return gridAlarmView != null ? gridAlarmView.Visibility : Visibility.Collapsed; }
				private set
				{

					if (gridAlarmView == null)
					{
						return;
					}

					if (gridAlarmView.Visibility == value)
					{
						return;
					}

					gridAlarmView.Visibility = value;

					if (AlarmViewGridVisibilityChanged != null)
					{
						AlarmViewGridVisibilityChanged(value);
					}

				}
			}

			/// <summary>
			/// Static, so subscribers hear visibility changes from every TView instance.
			/// </summary>
			public static event Action<Visibility> AlarmViewGridVisibilityChanged;

			#endregion
	}
}
