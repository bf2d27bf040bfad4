using AlarmsEditor;
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using TagsEditor.PropertyObjects;
using AlarmHistoryType = AlarmsEditor.Util.EventSaveType;

namespace TagsEditor
{
    /// <summary>
    /// Tags & Alarms Window
    /// Contains: 
    /// - gridTagView control 
    /// - gridAlarmView control
    /// - some Buttons and a Border for Switching the active Control
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        static TView()
        {
            allowUndoRedo = true;
        }

        /// <summary>
        /// Whether tags can currently be pasted into the tag list.
        /// </summary>
        public bool CanPasteTagsObject
        {
            // Pasting is allowed only in property mode and once TagList exists.
            get { return isPropertyMode && TagList != null && TagList.CanPasteTags; }
        }

        /// <summary>
        /// Method to Switch between Tag and Alarm View
        /// </summary>
        /// <param name="isTagsSettings">if set to <c>true</c> [is tags settings].</param>
        public void SelectView(bool isTagsSettings)
        {
            if (isTagsSettings)
            {
                isPropertyMode = false;
                isAlarmSelected = true;
                ApplyButtonStyles(btTag, btAlarm);

                TagsViewGridVisibility = Visibility.Visible;
                AlarmViewGridVisibility = Visibility.Collapsed;
                currentProperty = null;

                Grid parent = this.Parent as Grid;
                if (parent != null)
                {
                    if (parent.Parent is DockableWindow.TDock dock)
                    {
                        // In the tag view the dock shows the document's own property.
                        dock.OnSelected(dock.getPropertyForDoc());
                    }
                }
            }
            else
            {
                isPropertyMode = true;
                isAlarmSelected = false;
                ApplyButtonStyles(btAlarm, btTag);
                // The tag selection is cleared when leaving the tag view.
                TagList.UnselectAll();

                TagsViewGridVisibility = Visibility.Collapsed;
                AlarmViewGridVisibility = Visibility.Visible;

                // The alarm history property is built on the first switch to the alarm view and
                // then reused, so its change handlers are registered once. If no alarm document
                // exists it stays null.
                if (m_oAlarmHistoryProperty == null)
                    InitAlarmHistory();

                currentProperty = m_oAlarmHistoryProperty;

                // The property panel is only updated when this grid sits in a Grid whose parent is
                // a TDock; otherwise nothing is shown.
                if (this.Parent is Grid parent2)
                {
                    if (parent2.Parent is DockableWindow.TDock dock)
                    {
                        dock.OnSelected(currentProperty);
                    }
                }
            }

            // Reset after every switch so no selection index carries over into the other view.
            this.lastSelectedIndex = -1;
        }

        /// <summary>
        /// Hovering Event for Tag/Alarm-Control Switch Button
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonMouseEnter(object sender, RoutedEventArgs e)
        {
            if ((sender as Control).Background != backgroundBrush && sender is Button button)
                button.Foreground = buttonForeground;
        }

        /// <summary>
        /// MouseLeave-Event for Tag/Alarm-Control Switch Button
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonMouseLeave(object sender, RoutedEventArgs e)
        {
            // The button with backgroundBrush keeps buttonForeground; the other returns to
            // mutedForeground.
            if ((sender as Button) != null)
                (sender as Button).Foreground = ((sender as Button).Background == backgroundBrush) ? buttonForeground : mutedForeground;
        }

        /// <summary>
        /// Returns the Tag/Alarm Switch Button that carries the name of the given element
        /// </summary>
        /// <param name="nButton">The element.</param>
        /// <returns></returns>
        private Button FindButtonByName(object nButton)
        {
            // Any element not named "btAlarm" maps to btTag.
            return ((nButton as FrameworkElement).Name == "btAlarm") ? btAlarm : btTag;
        }

        /// <summary>
        /// Creates a new AlarmsHistoryProperty for the alarm document and registers its events.
        /// </summary>
        private void InitAlarmHistory()
        {
            ADocument doc = GetOrCreateAlarmDocument();

            // Without an alarm document no property is created, so currentProperty stays null.
            if (doc == null)
                return;

            //Create new property
            AlarmHistoryType type = (AlarmHistoryType)doc.AlarmType;
            m_oAlarmHistoryProperty = new TPropertyAlarmHistory(type, doc.DatabaseConnection, doc.FormattedTs);

            m_oAlarmHistoryProperty.RegisterOnPropertyChanging(AlarmsHistoryPropertyChanging);
            m_oAlarmHistoryProperty.RegisterOnPropertyChanged(AlarmsHistoryPropertyChanged);
        }

        /// <summary>
        /// Builds the Tag and Alarm Controls and the Switch Buttons
        /// </summary>
        public void InitializeComponent()
        {
            if (contentLoaded)
                return;

            contentLoaded = true;

            gridTagsView = new Grid { Name = "gridTagsView" };
            TagList = new TagsObject { Name = "TagList" };
            gridTagsView.Children.Add(TagList);
            Children.Add(gridTagsView);

            gridAlarmView = new Grid { Name = "gridAlarmView" };
            AlarmView = new AlarmsObject { Name = "AlarmView" };
            gridAlarmView.Children.Add(AlarmView);
            Children.Add(gridAlarmView);

            btTag = new Button { Name = "btTag" };
            btTag.Click += SyncAlarmViewSelection;
            btTag.MouseEnter += OnButtonMouseEnter;
            btTag.MouseLeave += OnButtonMouseLeave;

            btAlarm = new Button { Name = "btAlarm" };
            btAlarm.Click += SyncAlarmViewSelection;
            btAlarm.MouseEnter += OnButtonMouseEnter;
            btAlarm.MouseLeave += OnButtonMouseLeave;

            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal };
            buttonPanel.Children.Add(btTag);
            buttonPanel.Children.Add(btAlarm);

            bModeView = new Border { Name = "bModeView", Child = buttonPanel };
            Children.Add(bModeView);
        }

        /// <summary>
        /// Export Tags as External Tag File
        /// </summary>
        private void ExportTags()
        {
            TagManager clone = ((TDocument)this.Document).Manager.Clone() as TagManager;

            // Export is aborted with a generic error unless the view's item count equals the tag
            // count of the cloned manager, so a file is only written when both lists agree.
            if (this.Items.Count != clone.Tags.Count)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.ImportExport_GenericError);
                return;
            }

            System.Windows.Forms.FileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            fileDialog.Filter = string.Format("Exported Tags (*.csv)| *.csv");
            fileDialog.InitialDirectory = Paths.TagsPath;

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                new ImportExport(clone, false)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,

                    FileName = fileDialog.FileName.Replace(".extg", ".csv")
                }
                .ExportClick();
            }
        }
    }
}
