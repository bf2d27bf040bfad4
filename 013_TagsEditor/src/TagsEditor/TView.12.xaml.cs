/*
 * Switches a panel between a tags view and an alarm-history view, and exports its tags to CSV.
 * SelectView flips the mode flags, swaps which child grid is visible, recolors the two mode
 * buttons and passes the active property object to the enclosing TDock. The alarm-history property
 * object is built the first time alarm mode is chosen and reused after that. InitializeComponent
 * creates the grids, lists and buttons that the other members use.
 */
using AlarmsEditor;

using Editors;

using Kernel.Helpers;
using Kernel.Tag;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using TagsEditor.Controls;
using TagsEditor.DockableWindow;
using TagsEditor.PropertyObjects;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
    using DialogResult = System.Windows.Forms.DialogResult;

    /// <summary>
    /// Logica di interazione per TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// allowUndoRedo is set in the static constructor, so undo/redo is on as soon as the type
        /// is first used.
        /// </summary>
        static TView()
        {
            allowUndoRedo = true;
        }

        #region Modality

        /// <summary>
        /// True only when TagList exists, the view is in tag mode and TagList reports pasteable
        /// content.
        /// </summary>
        public bool CanPasteTagsObject
        {
            get
            {
                if (TagList == null)
                    return false;

                // Pasting is reported as possible only in tag mode.
                if (!isAlarmMode)
                    return TagList.CanPasteTags;
                return false;
            }
        }

        /// <summary>
        /// Cambia la visualizzazione della TView (e di conseguenza del Document / File) in base al particolare input
        /// </summary>
        public void SelectView(bool isTagsSettings)
        {
            // Both branches run in the same order: set the mode flags, recolor the buttons with
            // the selected one first, swap grid visibility, choose the property, then notify the
            // dock.
            if (isTagsSettings)
            {
                isAlarmMode = false;
                isModeViewActive = true;
                SetButtonColors(btTag, btAlarm);
                TagsViewGridVisibility = Visibility.Visible;
                AlarmViewGridVisibility = Visibility.Collapsed;
                currentProperty = null;

                // The dock must be the parent of this view's parent Grid; if either link is
                // missing, nothing is reported. Tag mode asks the dock for its document property.
                var container = this.Parent as Grid;
                if (container != null)
                {
                    var parent = container.Parent as TDock;
                    if (parent != null)
                        parent.OnSelected(parent.getPropertyForDoc());
                }

                if (!btTag.IsMouseOver)
                    btTag.Foreground = Brushes.White;
            }
            else
            {
                isAlarmMode = true;
                isModeViewActive = false;
                SetButtonColors(btAlarm, btTag);
                // Entering alarm mode clears the tag selection.
                TagList.UnselectAll();
                TagsViewGridVisibility = Visibility.Collapsed;
                AlarmViewGridVisibility = Visibility.Visible;
                // If no alarm document is found, the property stays null, so null goes to
                // currentProperty and the dock.
                if (m_oAlarmHistoryProperty == null)
                {
                    this.CreateAlarmHistory();
                }
                currentProperty = m_oAlarmHistoryProperty;

                var container = this.Parent as Grid;
                if (container != null)
                {
                    var parent = container.Parent as TDock;
                    if (parent != null)
                        parent.OnSelected(currentProperty);
                }

                if (!btAlarm.IsMouseOver)
                    btAlarm.Foreground = Brushes.White;
            }
            // -1 means no row index is remembered after a mode switch.
            lastSelectedIndex = -1;
        }

        #endregion

        private void OnButtonMouseLeave(object s, RoutedEventArgs e)
        {
            // Text turns white only on buttons whose background is highlightBrush, compared by
            // reference. The cast throws if the sender is not a Control.
            if (((Control)s).Background != highlightBrush)
                return;

            var a = s as Button;
            if (a != null)
                a.Foreground = Brushes.White;
        }

        private void OnButtonMouseEnter(object s, RoutedEventArgs e)
        {
            // Only buttons with white text get highlight-colored text on hover.
            if (((Control)s).Foreground != Brushes.White)
                return;

            var a = s as Button;
            if (a != null)
                a.Foreground = highlightBrush;
        }

        private Button GetButtonByName(object s)
        {
            if (((FrameworkElement)s).Name == "btTag")
                return btTag;
            else if (((FrameworkElement)s).Name == "btAlarm")
                return btAlarm;
            // Any other name falls back to btTag.
            return btTag;
        }

        private void CreateAlarmHistory()
        {
            ADocument document = GetAlarmDocument();
            if (document == null)
                return;

            // The document's AlarmType is cast to AlarmHistoryType, and that enum name plus the
            // database connection set up the property.
            AlarmHistoryType alarmType = (AlarmHistoryType)document.AlarmType;
            m_oAlarmHistoryProperty = new TPropertyAlarmHistory(alarmType.ToString(), document.DatabaseConnection);

            m_oAlarmHistoryProperty.RegisterOnPropertyChanging(AlarmsHistoryPropertyChanging);

            m_oAlarmHistoryProperty.RegisterOnPropertyChanged(AlarmsHistoryPropertyChanged);
        }

        /// <summary>
        /// Builds the child tree in code, once because of the isInitialized guard. Both buttons
        /// share the same click and hover handlers, so those handlers tell them apart by sender.
        /// </summary>
        public void InitializeComponent()
        {
            if (isInitialized)
                return;
            isInitialized = true;

            gridTagsView = new Grid();
            TagList = new TagsObject();
            gridTagsView.Children.Add(TagList);
            Children.Add(gridTagsView);

            gridAlarmView = new Grid();
            AlarmView = new AlarmsObject();
            gridAlarmView.Children.Add(AlarmView);
            Children.Add(gridAlarmView);

            btTag = new Button { Name = "btTag" };
            btTag.Click += OnTagButtonClick;
            btTag.MouseEnter += OnButtonMouseEnter;
            btTag.MouseLeave += OnButtonMouseLeave;

            btAlarm = new Button { Name = "btAlarm" };
            btAlarm.Click += OnTagButtonClick;
            btAlarm.MouseEnter += OnButtonMouseEnter;
            btAlarm.MouseLeave += OnButtonMouseLeave;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(btTag);
            buttons.Children.Add(btAlarm);

            bModeView = new Border { Child = buttons };
            Children.Add(bModeView);
        }

        #region CSV IMPORT / EXPORT

        private void ExportTags()
        {
            TagManager manager = ((TDocument)Document).Manager.Clone() as TagManager;
            // If the view lists a different number of items than the cloned manager holds tags
            // (for example 10 against 9), an error is shown and nothing is exported.
            if (Items.Count != manager.Tags.Count)
            {
                CustomMessageBox.Show(StringTable.ImportExport_GenericError); return;
            }

            var dialog = new SaveFileDialog();
            dialog.Filter = string.Format("Exported Tags (*.csv)| *.csv");
            dialog.InitialDirectory = Paths.TagsPath;

            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            // The exporter is centered on the main window and gets the chosen path, with ".extg"
            // replaced by ".csv".
            new ImportExport(manager, false) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, FileName = dialog.FileName.Replace(".extg", ".csv") }.ExportClick();
        }

        #endregion
    }
}
