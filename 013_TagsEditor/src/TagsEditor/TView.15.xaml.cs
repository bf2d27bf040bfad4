/*
 * Part of the tag editor's view, a Grid that hosts the tag list and the alarm view for one
 * TDocument. The constructor hooks per-instance handlers into static registration points on
 * TagsGrid, TagViewer, ViewUpdater, TagManager, NewTag and the TagList, then assigns the document.
 * Paste start and end signals from both lists are folded into compound undo steps. The Delete key,
 * mouse presses and new-tag notifications are routed through the handlers below, which read the
 * current Document and the TagList selection.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using Editors;
using System;
using System.Linq;
using TagsEditor.Controls.TagsList;
using Editors.Helper;
using Editors.PropertyControls;
using Editors.PropertyControls.TagProperties;
using Kernel;
using Kernel.Helpers;
using Memento;
using TagsEditor.PropertyObjects;
using TagsEditor.PropertyControls;
using Kernel.Tag;
using TagsEditor.Controls;
using Editors.Controls;
using WPFHelpers.DataVirtualization;
using System.Threading;
using Kernel.Messages;
using Editors.Templates;
using AlarmsEditor;
using WPFHelpers.Converters;
using AvalonDock;

namespace TagsEditor
{
   public partial class TView : Grid, IView, ISelectable, IDisposable
   {
      #region fields
      private TDocument document;
      /// <summary>
      /// Undo history over the virtualized tag wrappers; while it is null, paste grouping in
      /// HandleUndoRedoPaste is skipped.
      /// </summary>
      private UndoRedoHistory<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> undoHistory;

      public static bool allowUndoRedo;

      /// <summary>
      /// Both sets use case-insensitive current-culture comparison, so "Tag1" and "TAG1" count as
      /// the same entry.
      /// </summary>
      private HashSet<string> TagNames;
      private HashSet<string> excludedNames;
      private List<IndexTagWrapper> indexTagWrappers;
      private IList<object> tagObjects;
      private TProperty m_oTabDataProperty;
      private TProperty m_oTabExecutionProperty;
      public TPropertyAlarmHistory m_oAlarmHistoryProperty;
      private bool openNewTag = false;
      private bool isAlarmMode;
      private bool isModeViewActive;
      private Brush highlightBrush;
      /// <summary>
      /// Static, so handlers added through AlarmViewGridVisibilityChanged are shared by every TView
      /// instance and are invoked by any instance's AlarmViewGridVisibility setter.
      /// </summary>
      private static Action<Visibility> alarmViewGridVisibilityHandlers;
      /// <summary>
      /// Set on each left mouse press, before that press changes the selection.
      /// </summary>
      public int previousSelectionIndex;
      private bool isReadOnly;
      private static CanSaveDataTypeHandler canSaveDataHandler;
      private ADocument alarmDocument;
      private bool isRefreshPending;
      private bool canReselect = true;
      private Thread backgroundThread;
      private TProperty lastProperty;
      private int lastSelectedIndex = -1;
      private TagEditorReference lateHighlightReference;
      private GenericDocProperty DocProperty;
      private bool isDisposed;

      /// <summary>
      /// Reports Collapsed while gridTagsView does not exist yet; the setter ignores a value equal
      /// to the current one.
      /// </summary>
      public Visibility TagsViewGridVisibility
      {
         get
         {
            if (gridTagsView == null)
               return Visibility.Collapsed;
            return gridTagsView.Visibility;
         }
         private set
         {
            if (gridTagsView == null)
               return;
            if (gridTagsView.Visibility == value)
            {
               return;
            }
            gridTagsView.Visibility = value;
         }
      }
      /// <summary>
      /// The setter notifies the static handlers only when the visibility actually changes, so
      /// setting Visible twice produces one notification.
      /// </summary>
      public Visibility AlarmViewGridVisibility
      {
         get
         {
            if (gridAlarmView == null)
               return Visibility.Collapsed;
            return gridAlarmView.Visibility;
         }
         private set
         {
            if (gridAlarmView == null)
               return;
            if (gridAlarmView.Visibility == value)
            {
               return;
            }
            gridAlarmView.Visibility = value;
            if (alarmViewGridVisibilityHandlers != null)
            {
               alarmViewGridVisibilityHandlers(value);
            }
         }
      }
      #endregion

      #region events
      /// <summary>
      /// Custom accessors store subscribers in the static delegate rather than in a per-instance
      /// field.
      /// </summary>
      public static event Action<Visibility> AlarmViewGridVisibilityChanged
      {
         add
         {
            alarmViewGridVisibilityHandlers += value;
         }
         remove
         {
            alarmViewGridVisibilityHandlers -= value;
         }
      }

      public event SelectDocPropertiesHandler SelectDocPropertiesEvent
      {
         add
         {
         }
         remove
         {
         }
      }
      #endregion

      #region ctor

      public TView(TDocument document)
      {
         // Created before InitializeComponent so the sets exist before any handler can use them.
         TagNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
         excludedNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
         this.highlightBrush = new SolidColorBrush(Color.FromArgb(255, 10, 38, 71));
         // Creates btTag, btAlarm, TagList and the grids, so every line below that touches a named
         // control depends on this call running first.
         InitializeComponent();
         isAlarmMode = false;
         SetButtonColors(btTag, btAlarm);
         btTag.Foreground = Brushes.White;
         Editors.Controls.TagsGrid.RegisterUpdateView(TagsGridUpdateView);
         Editors.Controls.TagsGrid.RegisterInsertNewTag(TagsGrid_InsertNewTag);
         Editors.Controls.TagViewer.RegisterUpdateView(TagViewerUpdateView);
         Editors.Controls.ViewUpdater.RegisterUpdateView(TagsGridUpdateView);
         TagManager.RegisterOnTagManagerReloaded(OnTagManagerReloaded);
         Editors.Controls.NewTag.RegisterCanSaveNewTag(PromptSaveIfDirty);
         Editors.Controls.NewTag.RegisterUpdateNewTag(OnNewTagUpdated);
         // Must come before the bModeView line, which reads Document.Name.
         this.Document = document;
         TagList.RegisterPasteNewTag(PasteTags);
         TagList.RegisterInsertTag(InsertTag);
         TagList.RegisterDataGridSelectionChanged(ApplySelection);
         TagsEditor.Controls.TagsList.TagWrapper.SelectTagType += RefreshSelectedTag;
         TagList.PreviewKeyDown += HandleTagListKeyDown;
         TagList.PreviewMouseDown += OnPreviewMouseDown;
         TagList.PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
         GetTemplateChild("cmbTypes");

         // Set visibility for Command panel
         bModeView.Visibility = document.IsDTE  || Document.Name == "SystemTags" ? Visibility.Collapsed : Visibility.Visible;

         // AlarmView and TagList send their paste begin and end signals to the same handler, so a
         // multi-tag paste in either list becomes one undo step.
         AlarmView.RegisterUndoRedoPaste(HandleUndoRedoPaste);
         TagList.RegisterUndoRedoPaste(HandleUndoRedoPaste);
      }
      #endregion

      #region private methods
      /// <summary>
      /// begin true opens a compound operation and false closes it, so the two calls must come in
      /// pairs; for example, three tags pasted between them are undone together.
      /// </summary>
      private void HandleUndoRedoPaste(bool begin)
      {
         if (undoHistory == null)
         {
            return;
         }
         if (begin)
         {
            undoHistory.BeginCompoundDo();
         }
         else
         {
            undoHistory.EndCompoundDo();
         }
      }

      #region PreviewKeyDown
      private void HandleTagListKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
      {
         if (e.Key != System.Windows.Input.Key.Delete)
         {
            return;
         }
         // Tags in the SystemTags document cannot be deleted with the key.
         if (Document.Name == "SystemTags")
            return;
         // The container can be null when nothing is selected or the selected row is virtualized
         // out of view.
         System.Windows.Controls.DataGridRow row = TagList.ItemContainerGenerator.ContainerFromItem(TagList.SelectedItem) as System.Windows.Controls.DataGridRow;
         if (row == null)
         {
            return;
         }
         // If a visible ExtendedColorPicker inside the row has focus, the Delete key belongs to
         // that picker and the tag is kept.
         System.Collections.Generic.List<System.Windows.UIElement> children = WPFHelpers.WPFHelper.FindAllVisualChildFromTypes<System.Windows.UIElement>(row, new List<Type> { typeof(ColorPickerEditLooks.ExtendedColorPicker) });
         List<System.Windows.UIElement> visibleChildren = children.Where(child => child.IsVisible).ToList();
         bool noneFocused = true;
         foreach (var item in visibleChildren)
         {
            if (item.IsFocused)
            {
               noneFocused = false;
               break;
            }
         }
         if (noneFocused)
         {
            RemoveTag();
         }
      }
      #endregion

      #region PreviewMouseRightButtonDown
      private void OnPreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         // Marking right presses handled keeps the DataGrid from acting on them, such as changing
         // the selection on a right-click.
         e.Handled = true;
      }
      #endregion

      #region PreviewMouseDown
      private void OnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
         {
            return;
         }
         // Records the selection as it was before this press can change it.
         previousSelectionIndex = TagList.SelectedIndex;
         // The owning TDock is either the direct parent or the grandparent through an intermediate
         // Grid; if neither is found, nothing is activated or unselected.
         Grid parent = this.Parent as Grid;
         TagsEditor.DockableWindow.TDock navigateToDock = null;
         if (parent == null)
         {
            navigateToDock = this.Parent as TagsEditor.DockableWindow.TDock;
         }
         else
         {
            navigateToDock = parent.Parent as TagsEditor.DockableWindow.TDock;
         }

         if (navigateToDock == null)
         {
            return;
         }
         navigateToDock.Activate();

         // A press outside any DataGridRow, such as on the header or empty space, clears the
         // selection.
         if (WPFHelpers.WPFHelper.GetVisualParent<System.Windows.Controls.DataGridRow>(e.OriginalSource as System.Windows.Media.Visual) == null)
         {
            if (TagList != null)
            {
               TagList.UnselectAll();
            }
         }
      }
      #endregion

      private void OnNewTagUpdated(string tagName)
      {
         // An empty partial path means the document has no path to compare against, so nothing is
         // refreshed.
         string path = Paths.GetParcialPath(Document.FullName);
         if (String.IsNullOrEmpty(path))
         {
            return;
         }
         // Tab separators become slashes before comparing, e.g. "Group\tTags" becomes "Group/Tags"
         // and matches a tagName of "group/tags", which refills the view.
         path = path.Replace("\t", "/");
         if (path.Equals(tagName, StringComparison.CurrentCultureIgnoreCase))
         {
            FillView(true);
         }
      }
      #endregion
   }
}
