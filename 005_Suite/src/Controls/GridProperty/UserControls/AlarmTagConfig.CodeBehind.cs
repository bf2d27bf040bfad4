/*
 * Edits the list of alarm items held by the GAlarmTagEdit in TagsConfiguration. Single tags come
 * from the general tag picker and tag groups from the group text box. They are shown in two list
 * boxes and a list view. Every add goes through SaveTagItem, which rejects a name already present
 * (ignoring case), builds a new collection from the list view source plus the pending _item, and
 * passes it to TagsConfiguration.UpdateItems; deletions clone Items, drop one entry and hand the
 * copy back the same way. The list view's header check boxes summarize each alarm flag as checked,
 * mixed or unchecked, and clicking one sets that flag on every applicable item, while
 * ignore_Updates keeps the repaint of those headers from being handled as clicks. _item,
 * _bTriggerEvent and tagNameToCheckForBeforeUpdateToList are shared between the picker handlers,
 * so a tag is added whether Enter or validation arrives first; CSV export and import move names
 * and group flags in and out.
 */
namespace Suite.Controls.GridProperty.UserControls
{
    using System;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Editors.Controls;
    using Graphics.Objects.Properties;
    using WPFHelpers;
    using WPFHelpers.Collections;
    using Xceed.Wpf.Toolkit.PropertyGrid;
    using WPFHelpers.Controls;
    using Microsoft.Windows.Controls.Ribbon;
    using System.Windows.Controls.Ribbon;
    using System.Windows;
    using Kernel.Tag;
    using Kernel.Helpers;
    using ConfigSuite.ProjectSettings;
    using Microsoft.Win32;
    using ConfigSuite.Internationalization;
    using ConfigSuite.Configuration;
    using Kernel.Messages;
    using System.Collections.Generic;
    using System.IO;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

    /// <summary>
    /// Interaction logic for AlarmTagConfig.xaml
    /// </summary>
    public partial class AlarmTagConfig : UserControl, WPFHelpers.InterfacesWpf.IPGUserControl
    {
        /// <summary>
        /// callback function to call
        /// </summary>
        public delegate void GetScreenTagsHandler();

        /// <summary>
        /// Callback list of the functions that get the current screen tags
        /// </summary>
        private event GetScreenTagsHandler GetCurrentScreenTags;

        #region "Private Variables"

        /// <summary>
        /// dependecny property
        /// </summary>
        public static readonly System.Windows.DependencyProperty TagsConfigurationProperty = System.Windows.DependencyProperty.Register("TagsConfiguration", typeof(object), typeof(AlarmTagConfig), new System.Windows.PropertyMetadata());

        /// <summary>
        /// Item to add to the list
        /// </summary>
        private Graphics.Objects.Properties.GAlarmItem _item;
        /// <summary>
        /// true until the first header checkbox is loaded
        /// </summary>
        private bool isFirstLoad;
        /// <summary>
        /// true to add the tag of the general tag picker at its next validation
        /// </summary>
        private bool _bTriggerEvent;
        /// <summary>
        /// Header check boxes stored by ListViewHeaderCheckBox_Loaded as each one loads, keyed by
        /// its DataContext text. Each stays null until its box has loaded, and loadHeaderCheckBoxes
        /// leaves every header untouched until all nine are set.
        /// </summary>
        private CheckBox HeaderHi;
        private CheckBox HeaderHiHi;
        private CheckBox HeaderLo;
        private CheckBox HeaderLoLo;
        private CheckBox HeaderDeviation;
        private CheckBox HeaderWatchDog;
        private CheckBox HeaderFreeze;
        private CheckBox HeaderTrue;
        private CheckBox HeaderFalse;

        /// <summary>
        /// true if will ignore updates
        /// </summary>
        private bool ignore_Updates;
        /// <summary>
        /// tag name to check for before update the list
        /// </summary>
        private string tagNameToCheckForBeforeUpdateToList;
        /// <summary>
        /// Ignore the update of the List procedure
        /// </summary>
        private bool bIgnoreUpdateList;
        #endregion

        #region "Own Properties"

        /// <summary>
        /// get or set the tags configuration
        /// </summary>
        public GAlarmTagEdit TagsConfiguration
        {
            // The property is registered with type object, so only a GAlarmTagEdit or null may be
            // stored in it; the cast here throws InvalidCastException for any other type.
            get { return (GAlarmTagEdit)GetValue(TagsConfigurationProperty); }
            set { SetValue(TagsConfigurationProperty, value); }
        }
        #endregion

        #region "Handlers"
        #region others
        /// <summary>
        /// Register an external function to the callbac list
        /// </summary>
        /// <param name="handler">The function to add</param>
        public void RegisterOnGetScreenTag(GetScreenTagsHandler handler)
        {
            // If list is null
            if (GetCurrentScreenTags == null)
            {
                // Unregister the function
                UnregisterOnGetScreenTag(handler);
            }

            // Insert the function in the list
            this.GetCurrentScreenTags += handler;
        }

        /// <summary>
        /// UnRegister an external function to the callbac list
        /// </summary>
        /// <param name="handler">The function to remove</param>
        public void UnregisterOnGetScreenTag(GetScreenTagsHandler handler)
        {
            // If list is not null
            if (GetCurrentScreenTags != null)
            {
                // Loop to all the list with a callback registered 
                foreach (GetScreenTagsHandler item in GetCurrentScreenTags.GetInvocationList())
                {
                    // Check if the function is the search one
                    if (item.Method == handler.Method)
                    {
                        // Removes the function from the list
                        this.GetCurrentScreenTags -= handler;
                    }
                }
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// constructor of AlarmTagConfig
        /// </summary>
        public AlarmTagConfig()
        {
            // InitializeComponent creates the named elements (lsbItems, lsbItemsGroups, lvItems,
            // oTagPickerGeral, ptbGroup) that every handler below reads, so it must run before
            // anything touches them.
            this.InitializeComponent();
            // The pending item starts empty; btnAdd_Click replaces it with one built from the
            // picker text while its Tag is still null.
            _item = new Graphics.Objects.Properties.GAlarmItem();
            // Lets only the first header check box to load subscribe to collection changes of
            // TagsConfiguration.Items.
            isFirstLoad = true;
            // Empty means no name has been validated ahead of an Enter key press; the Enter
            // handler tests it with IsNullOrEmpty before comparing names.
            tagNameToCheckForBeforeUpdateToList = "";

            // These handlers are wired here in code. Unloaded and LostKeyboardFocus both collapse
            // open inline tag pickers, and SizeChanged keeps the single-tag list narrower than the
            // control.
            this.Unloaded += new System.Windows.RoutedEventHandler(UserControl_Unloaded);
            this.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(UserControl_LostKeyboardFocus);
            this.SizeChanged += new SizeChangedEventHandler(AlarmTagConfig_SizeChanged);
        }

        /// <summary>
        /// Keyboard editing of the single-tag list. Delete removes the selected item only while its
        /// inline picker is closed, so Delete inside an open picker edits text instead of deleting
        /// the row; F2 opens the picker and Escape closes it. With no GAlarmItem selected, every
        /// key is ignored.
        /// </summary>
        void lsbItem_KeyDown(object sender, KeyEventArgs e)
        {
            var item = lsbItems.SelectedItem as GAlarmItem;
            if (e.Key == Key.Delete && item != null)
            {
                if (item.ShowTagPicker != System.Windows.Visibility.Visible)
                {
                    // The sender is cast to ListBox; RemoveItem deletes from its ItemsSource only
                    // when that source is an ObservableCollection<GAlarmItem>.
                    this.RemoveItem((ListBox)sender);
                }
            }
            else if (e.Key == Key.F2)
            {
                if (item != null)
                {
                    item.ShowTagPicker = System.Windows.Visibility.Visible;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (item != null && item.ShowTagPicker == System.Windows.Visibility.Visible)
                {
                    item.ShowTagPicker = System.Windows.Visibility.Collapsed;
                }
            }
        }

        void lsbItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the list box 10 units narrower than the control so it does not reach the right
        /// edge.
        /// </summary>
        void AlarmTagConfig_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: at ActualWidth 250, MaxWidth becomes 240. Widths of 10 or less are skipped,
            // so MaxWidth is never set to zero or a negative value, which WPF would not accept as
            // a layout limit.
            if (this.ActualWidth > 10)
            {
                lsbItems.MaxWidth = this.ActualWidth - 10;

            }
        }

        /// <summary>
        /// Collapses every open inline picker in the single-tag list when focus moves to a ribbon
        /// button, to any toggle button, to a button or text box while the mouse is over the
        /// general picker, or to a scroll viewer when the focus change came from a list item or a
        /// text box. Focus moving anywhere else leaves the pickers open, so editing can continue
        /// inside a row.
        /// </summary>
        private void UserControl_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Sub menu buttons of toolbox
            if (e.NewFocus is RibbonButton ||
                (e.NewFocus is Button && oTagPickerGeral.IsMouseOver)||
                (e.NewFocus is TextBox && this.oTagPickerGeral.IsMouseOver)||
                (e.NewFocus is System.Windows.Controls.Primitives.ToggleButton) ||
                (e.NewFocus is ScrollViewer && ((e.OriginalSource is ListBoxItem) || (e.OriginalSource is TextBox) )))
                {
                // Each entry of lsbItems is cast to GAlarmItem, so the list must hold only alarm
                // items.
                foreach (GAlarmItem alarmItem in this.lsbItems.Items)
                {
                    if (alarmItem.ShowTagPicker == Visibility.Visible)
                    {
                        alarmItem.ShowTagPicker = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Items keep their ShowTagPicker value as data, so an item whose picker is left visible
        /// would show it open again when the control is next loaded; closing them here on unload
        /// resets that state.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (GAlarmItem alarmItem in this.lsbItems.Items)
            {
                if (alarmItem.ShowTagPicker == Visibility.Visible)
                {
                    alarmItem.ShowTagPicker = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Adds the tag typed in the general tag picker. It acts only when the typed name is
        /// non-empty and the picker reports no error.
        /// </summary>
        private void btnAdd_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (!(oTagPickerGeral.TPNameTag == null) && oTagPickerGeral.TPNameTag.Length > 0 && !oTagPickerGeral.TPHasError)
            {
                // A fresh item is built from the picker text only when a pending item exists and
                // its Tag is still null. If _item is null, as after a deletion, SaveTagItem
                // returns without adding anything, and an existing pending item keeps the name set
                // by the focus or key handlers.
                if (_item != null && _item.Tag == null)
                {
                    _item = new GAlarmItem();
                    _item.TagName = oTagPickerGeral.TPNameTag;
                }
                // Passing true makes SaveTagItem refresh and select in lsbItemsGroups and clear
                // ptbGroup afterwards, not the single-tag list.
                SaveTagItem(true);
                // Find the text box inside the TagPicker
                PhiTextBox oTagTextBox = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                if (oTagTextBox != null)
                {
                    // Clears the picker's text box after the add, whether or not SaveTagItem added
                    // an item.
                    oTagTextBox.TextBox.Text = "";
                }
            }
         }

        /// <summary>
        /// Deletes the item bound to the clicked button's Tag from the single-tag list. The removal
        /// works on a clone of TagsConfiguration.Items, so the loop does not modify the collection
        /// it enumerates. The copy, one entry shorter, is handed back through UpdateItems.
        /// </summary>
        private void btnDelList_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {

            if (sender is Button)
            {
                var oAlarmItem = ((Button)sender).Tag as Graphics.Objects.Properties.GAlarmItem; ;
                if (oAlarmItem != null)
                {
                    // Only items actually present in the list box are deleted; a button whose item
                    // has already gone does nothing.
                    if (lsbItems.Items.Contains(oAlarmItem))
                    {
                        PHIObservableCollectionWpf<GAlarmItem> TagItemsCpy = TagsConfiguration.Items.Clone() as PHIObservableCollectionWpf<GAlarmItem>;
                        foreach (GAlarmItem lItem in TagItemsCpy)
                        {
                            // Names are compared in upper case, so 'tank1' and 'TANK1' count as
                            // the same tag. The loop breaks after the first match, which also
                            // makes Remove safe because enumeration stops right after the copy
                            // changes.
                            if (lItem.TagName.ToUpper().CompareTo(oAlarmItem.TagName.ToUpper()) == 0)
                            {
                                TagItemsCpy.Remove(lItem);
                                break;
                            }
                        }
                        // UpdateItems replaces the configuration's items with the shortened copy.
                        TagsConfiguration.UpdateItems(TagItemsCpy);
                        // Find the text box inside the TagPicker
                        PhiTextBox oTagTextBox = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);


                        // The pending item is cleared; a later add needs _item to be set again, as
                        // OTagPickerGeral_LostFocus and the Enter and validation handlers do.
                        _item = null;
                        if (oTagTextBox != null)
                        {
                            oTagTextBox.Valor = "";
                        }
                        // If an entry in the list view source has the same Name as the deleted
                        // item, the tag references are refreshed once through UpdateTags(true) and
                        // the loop stops.
                        foreach (GAlarmItem lItem in this.lvItems.ItemsSource)
                        {
                            if (lItem.Name.Equals(oAlarmItem.Name))
                            {
                                TagsConfiguration.UpdateTags(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports Alarm Tags
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportar_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Writes a CSV file: a version line, a header line, then one row of name and group
            // flag per item with a non-empty TagName, all joined with the project's export
            // separator. Any exception is logged as an error instead of being shown.
            try
            {
                string Separador = ProjectSettingsHandler.ExportSeparator;
                SaveFileDialog df = new SaveFileDialog();
                df.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                df.InitialDirectory = Paths.ProjectPath;

                bool? result = df.ShowDialog();
                // A cancelled or closed dialog returns null or false, and nothing is written.
                if (!result.HasValue || !result.Value)
                {
                    return;
                }

                // File formating
                System.IO.StreamWriter SW = new System.IO.StreamWriter(new System.IO.FileStream(df.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write));
                // First line: a label and the configuration version. Import reads the second field
                // of this line and stops when CanImportFile refuses it.
                SW.WriteLine("Quamelin Smartview version" + Separador + ConfigSuite.Configuration.Version.JalleTixVersion);
                // Header row; import skips a line that matches it exactly.
                SW.WriteLine("Name" + Separador + "IsGroup");

                foreach (GAlarmItem item in TagsConfiguration.Items)
                {
                    if (!string.IsNullOrEmpty(item.TagName))
                    {
                        // Example: with separator ';' a group named Area1 is written as
                        // 'Area1;True' and a single tag Tank1 as 'Tank1;False', because
                        // bool.ToString gives 'True' or 'False'.
                        SW.WriteLine(item.TagName + Separador + item.IsGroup.ToString());
                    }
                }
                SW.Close();

            }
            catch (Exception ex)
            {
                MessageData msg = new MessageData(string.Format(StringTable.Import_ErrorMessage,
                                                                ex.Message), "");
                // Failures such as a locked or unwritable file are logged with the exception
                // message.
                Logger.Log(LogLevel.MessageSeverity.ERROR, msg);
            }
        }

        /// <summary>
        /// Imports Alarm tags from file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImportar_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads a CSV file in the export format and appends each row whose name is not already
            // present, keeping its group flag. The additions are made between setting
            // TagsConfiguration.CompoundDo to true and back to false.
            try
            {
                string l; // Current line of the file
                string Separador = ProjectSettingsHandler.ExportSeparator;
                OpenFileDialog df = new OpenFileDialog();
                df.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                df.InitialDirectory = Paths.ProjectPath;
                bool? result = df.ShowDialog();


                // A cancelled dialog leaves the configuration untouched, before CompoundDo is set.
                if (!result.HasValue || !result.Value)
                {
                    return;
                }
                // File formating
                TagsConfiguration.CompoundDo = true;
                System.IO.StreamReader SR = new System.IO.StreamReader(new System.IO.FileStream(df.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                // Version line of the file
                l = SR.ReadLine();
                // Counts lines already consumed at the start of the file; only position 0 is
                // treated as the version line.
                int FileLinePosition = 0;

                while (l != null)
                {


                    // On the first pass the version line is split on the first character of the
                    // separator. If CanImportFile refuses its second element, the loop ends and
                    // nothing is added.
                    if (FileLinePosition == 0)
                    {
                        //Version line
                        StringLine vline = new StringLine(l, Separador[0]);
                        if (!new ConfigSuite.Configuration.Version().CanImportFile(vline.GetElement(1)))
                        {
                            l = null;
                            break;
                        }
                        // Two reads: the first skips the header row, the second loads the first
                        // data row. The position becomes 2, so this branch never runs again.
                        l = SR.ReadLine();
                        l = SR.ReadLine();
                        FileLinePosition += 2;
                        continue;
                    }
                    // A header row appearing further down the file is skipped as well.
                    if (l == "Name" + Separador + "IsGroup")
                    {
                        l = SR.ReadLine();
                        continue;
                    }
                    // The line is split on the whole separator string. Rows with fewer than two
                    // fields, such as blank lines, are ignored.
                    string[] spl = l.Split(Separador);

                    if (spl.Length > 1)
                    {
                        string tagName = spl[0];
                        bool isGroup;
                        // An unparsable second field leaves isGroup false, so a row such as
                        // 'Tank1;yes' imports as a single tag.
                        bool.TryParse(spl[1], out isGroup);

                        // Names are compared exactly here: 'Tank1' is skipped when 'Tank1' exists,
                        // but 'TANK1' would still be added.
                        if (TagsConfiguration.Items.FirstOrDefault(x => x.TagName == tagName) == null)
                        {
                            GAlarmItem it = new GAlarmItem(tagName, isGroup);
                            // New items go straight into TagsConfiguration.Items rather than
                            // through UpdateItems.
                            TagsConfiguration.Items.Add(it);
                        }
                    }
                    l = SR.ReadLine();
                } // Done file reading
                SR.Close();
                TagsConfiguration.CompoundDo = false;
            }
            catch (Exception ex)
            {
                MessageData msg = new MessageData(string.Format(StringTable.Import_ErrorMessage,
                                                                ex.Message), "");
                // Errors while reading, such as a missing or locked file, are logged with the
                // exception message.
                Logger.Log(LogLevel.MessageSeverity.ERROR, msg);

            }
        }
        #endregion
        #endregion
        #region "Methods"

        /// <summary>
        /// Focuses the single-tag list, then selects and scrolls to the first item whose ToString
        /// matches aux, ignoring case. With no match the focus moves but the selection is
        /// unchanged; the method always returns null.
        /// </summary>
        public System.Windows.FrameworkElement FocusTag(Guid id, string aux)
        {
            lsbItems.Focus();
            foreach (GAlarmItem item in lsbItems.Items)
            {
                if (item.ToString().ToUpper() == aux.ToUpper())
                {
                    lsbItems.SelectedItem = item;
                    lsbItems.ScrollIntoView(item);
                    break;
                }
            }
            return null;
        }
        #region Checkboxes configs

        #region Collection changed event
        /// <summary>
        /// Runs on every change of TagsConfiguration.Items but acts only while an undo or redo is
        /// in progress: it refreshes the tag references, repaints the header check boxes from the
        /// restored items, and clears the item notification.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (TagsConfiguration.InUndoRedo)
            {
                TagsConfiguration.UpdateTags(true);
                this.loadHeaderCheckBoxes();
                // Clears the item notification that SaveTagItem sets with the pending item before
                // UpdateItems.
                TagsConfiguration.SetItemsNotificationChanges(null);
            }
        }
        #endregion
        /// <summary>
        /// Runs as each header check box loads. It stores the box in the field named by its
        /// DataContext text and sets its starting state from the list view's current items.
        /// </summary>
        private void ListViewHeaderCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes only on the first header to load, so the collection handler is not added
            // once per header.
            if (isFirstLoad)
            {
                TagsConfiguration.Items.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(Items_CollectionChanged));
            }
            isFirstLoad = false;

            if (sender is CheckBox && ((CheckBox)sender).DataContext != null)
            {
                var chkBoxItems = ((CheckBox)sender).DataContext.ToString();

                // Counts every item in the source, whether numeric, boolean or neither.
                int nAlarmsAdded = 0;
                foreach (GAlarmItem item in lvItems.ItemsSource)
                {
                    nAlarmsAdded++;
                }

                    // Starts checked. The first applicable item whose flag is not true makes it
                    // null (mixed), and it becomes false only when that count reaches
                    // nAlarmsAdded. Example: three numeric items with Hi true, false, false give 2
                    // off out of 3, so the box ends null; with all three off it ends false.
                    bool? isChecked = true;
                    int parseIncrementetor = 0;
                    // Cases are the header texts. A DataContext text not listed here leaves the
                    // box checked and stores it in no field.
                    switch (chkBoxItems)
                    {
                        case "Hi":
                            HeaderHi = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.Hi != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        case "HiHi":
                            HeaderHiHi = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.HiHi != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        case "Lo":
                            HeaderLo = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.Lo != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        case "LoLo":
                            HeaderLoLo = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.LoLo != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        case "Deviation":
                            HeaderDeviation = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.Deviation != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        // The case text has a space, matching the header, while the item property
                        // is WatchDog.
                        case "Watch Dog":
                            HeaderWatchDog = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.WatchDog != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        case "Freeze":
                            HeaderFreeze = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsNumeric)
                                {
                                    if (item.Freeze != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        // The True and False headers look only at boolean items; numeric items are
                        // skipped.
                        case "True":
                            HeaderTrue = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsBool)
                                {
                                    if (item.True != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                        case "False":
                            HeaderFalse = (CheckBox)sender;
                            foreach (GAlarmItem item in lvItems.ItemsSource)
                            {
                                if (item.IsBool)
                                {
                                    if (item.False != true)
                                    {
                                        parseIncrementetor++;
                                        isChecked = null;
                                    }
                                    if (parseIncrementetor == nAlarmsAdded)
                                    {
                                        isChecked = false;
                                    }
                                }
                            }
                            break;
                    }

                    ((CheckBox)sender).IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Load's the Checkboxes in the ListView Header
        /// </summary>
        private void loadHeaderCheckBoxes()
        {
            // Set for the whole repaint, so the IsChecked changes below are not handled by
            // ListViewItemCheckCheckBox_Changed as clicks; every return path sets it back to
            // false.
            ignore_Updates = true;
            int HiCount = 0;
            int HiHiCount = 0;
            int LoCount = 0;
            int LoLoCount = 0;
            int DeviationCount = 0;
            int WatchDogCount = 0;
            int FreezeCount = 0;
            int TrueCount = 0;
            int FalseCount = 0;

            // Numeric and boolean items are counted separately. An item that is neither is in
            // neither total and never affects a header.
            int nAlarmsAdded = 0;
            int nBoolAlarmsAdded = 0;
            foreach (GAlarmItem item in lvItems.ItemsSource)
            {
                if(item.IsNumeric)
                    nAlarmsAdded++;
                else if(item.IsBool)
                    nBoolAlarmsAdded++;
            }

            // Leaves the headers as they are until all nine are loaded, and when there are no
            // numeric or boolean tags.
            if (HeaderHi == null 
                || HeaderHiHi == null 
                || HeaderLo == null 
                || HeaderLoLo == null 
                || HeaderDeviation == null 
                || HeaderWatchDog == null 
                || HeaderFreeze == null
                || HeaderTrue == null
                || HeaderFalse == null
                || (nAlarmsAdded == 0 && nBoolAlarmsAdded == 0))
            {
                // Nothing is repainted until all nine headers have loaded, or when the list has
                // neither numeric nor boolean tags.
                ignore_Updates = false;
                return;
            }

            // Every header starts as checked. The loop lowers it to null at the first tag that is
            // off, and to false once every applicable tag is off. With no numeric tags, the
            // numeric headers keep their state.
            if (nAlarmsAdded != 0)
            {
                // Numeric headers are reset only when numeric tags exist; otherwise they keep
                // their current state.
                HeaderHi.IsChecked = true;
                HeaderHiHi.IsChecked = true;
                HeaderLo.IsChecked = true;
                HeaderLoLo.IsChecked = true;
                HeaderDeviation.IsChecked = true;
                HeaderWatchDog.IsChecked = true;
                HeaderFreeze.IsChecked = true;
            }
            // The boolean headers are always reset to checked. With no boolean tags
            // nBoolAlarmsAdded is 0 and no item lowers them, so they stay checked.
            HeaderTrue.IsChecked = true;
            HeaderFalse.IsChecked = true;

            // Example: two numeric items with Hi false and true. HiCount reaches 1, not 2, so
            // HeaderHi ends null; if both were false it would reach 2 and end false. Each flag
            // keeps its own count, so one item can lower several headers.
            foreach (GAlarmItem item in lvItems.ItemsSource)
            {
                if (item.IsNumeric)
                {
                    if (item.Hi != true && HeaderHi != null)
                    {
                        HiCount++;
                        HeaderHi.IsChecked = null;
                        if (HiCount == nAlarmsAdded)
                        {
                            HeaderHi.IsChecked = false;
                        }
                    }
                    if (item.HiHi != true && HeaderHiHi != null)
                    {
                        HiHiCount++;
                        HeaderHiHi.IsChecked = null;
                        if (HiHiCount == nAlarmsAdded)
                        {
                            HeaderHiHi.IsChecked = false;
                        }
                    }
                    if (item.Lo != true && HeaderLo != null)
                    {
                        LoCount++;
                        HeaderLo.IsChecked = null;
                        if (LoCount == nAlarmsAdded)
                        {
                            HeaderLo.IsChecked = false;
                        }
                    }
                    if (item.LoLo != true && HeaderLoLo != null)
                    {
                        LoLoCount++;
                        HeaderLoLo.IsChecked = null;
                        if (LoLoCount == nAlarmsAdded)
                        {
                            HeaderLoLo.IsChecked = false;
                        }
                    }
                    if (item.Deviation != true && HeaderDeviation != null)
                    {
                        DeviationCount++;
                        HeaderDeviation.IsChecked = null;
                        if (DeviationCount == nAlarmsAdded)
                        {
                            HeaderDeviation.IsChecked = false;
                        }
                    }
                    if (item.WatchDog != true && HeaderWatchDog != null)
                    {
                        WatchDogCount++;
                        HeaderWatchDog.IsChecked = null;
                        if (WatchDogCount == nAlarmsAdded)
                        {
                            HeaderWatchDog.IsChecked = false;
                        }
                    }
                    if (item.Freeze != true && HeaderFreeze != null)
                    {
                        FreezeCount++;
                        HeaderFreeze.IsChecked = null;
                        if (FreezeCount == nAlarmsAdded)
                        {
                            HeaderFreeze.IsChecked = false;
                        }
                    }
                }
                if(item.IsBool)
                {
                    if (item.True != true && HeaderTrue != null)
                    {
                        TrueCount++;
                        HeaderTrue.IsChecked = null;
                        // Boolean headers compare against the boolean total, so one boolean tag
                        // with True off among three numeric tags gives HeaderTrue false.
                        if(TrueCount == nBoolAlarmsAdded)
                        {
                            HeaderTrue.IsChecked = false;
                        }
                    }
                    if (item.False != true && HeaderFalse != null)
                    {
                        FalseCount++;
                        HeaderFalse.IsChecked = null;
                        if (FalseCount == nBoolAlarmsAdded)
                        {
                            HeaderFalse.IsChecked = false;
                        }
                    }
                }
            }
            ignore_Updates = false;
        }

        /// <summary>
        /// Handles a click on a header check box. If any applicable item has the flag off, every
        /// applicable item is set to true; if all have it on, all are set to false. The header's
        /// own IsChecked value is never read. Example: numeric items with Hi true and false both
        /// become true; with true and true both become false.
        /// </summary>
        private void ListViewItemCheckCheckBox_Changed(object sender, RoutedEventArgs e)
        {

            // Ignored during the header repaint in loadHeaderCheckBoxes, and when the source check
            // box has no DataContext to name the column.
            if (e.OriginalSource is CheckBox && ((CheckBox)(e.OriginalSource)).DataContext != null && ignore_Updates == false)
            {
                bool isUpdateNecessary = false;
                bool newChecked = false;
                // objList holds the same item objects as the list view source, so setting a flag
                // changes the items themselves; the new collection is then passed to UpdateItems.
                var objList = new PHIObservableCollectionWpf<GAlarmItem>();

                foreach (GAlarmItem lItem in this.lvItems.ItemsSource)
                {
                    objList.Add(lItem);
                }

                // The flag changes made by the switch are bracketed by CompoundDo true and false.
                TagsConfiguration.CompoundDo = true;

                var treatCase = ((CheckBox)(e.OriginalSource)).DataContext.ToString();
                switch (treatCase)
                {
                    case "Hi":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            // First pass: any numeric item with Hi not true makes the new value
                            // true.
                            if(objList[i].Hi != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        // Second pass writes only where the value differs, and records that an
                        // update is needed.
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].Hi != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].Hi = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "HiHi":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].HiHi != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].HiHi != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].HiHi = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "Lo":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].Lo != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].Lo != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].Lo = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "LoLo":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].LoLo != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].LoLo != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].LoLo = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "Deviation":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].Deviation != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].Deviation != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].Deviation = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "Watch Dog":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].WatchDog != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].WatchDog != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].WatchDog = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "Freeze":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].Freeze != true && objList[i].IsNumeric == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].Freeze != newChecked && objList[i].IsNumeric == true)
                            {
                                objList[i].Freeze = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "True":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].True != true && objList[i].IsBool == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].True != newChecked && objList[i].IsBool == true)
                            {
                                objList[i].True = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;

                    case "False":
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if(objList[i].False != true && objList[i].IsBool == true)
                            {
                                newChecked = true;
                            }
                        }
                        for (int i = 0; i < objList.Count; i++)
                        {
                            if (objList[i].False != newChecked && objList[i].IsBool == true)
                            {
                                objList[i].False = newChecked;
                                isUpdateNecessary = true;
                            }
                        }
                        break;
                }
                TagsConfiguration.CompoundDo = false;
                // UpdateItems runs only when at least one item's flag actually changed.
                if (TagsConfiguration != null && isUpdateNecessary)
                {
                    TagsConfiguration.UpdateItems(objList);
                }
                // The headers are repainted from the updated items, so the clicked header ends
                // checked or unchecked to match them, whatever state the click gave it.
                this.loadHeaderCheckBoxes();
            }
        }
        #endregion Checkboxes Configs

        #region Lists Events
        /// <summary>
        /// Adds the pending _item unless an item with the same name already exists, ignoring case.
        /// The new list is the list view source plus _item, applied through UpdateItems; then tags
        /// are refreshed, the list chosen by isNew is refreshed with its last row selected, _item
        /// is cleared and the matching text box emptied. Nothing happens when _item or Items is
        /// null.
        /// </summary>
        private void SaveTagItem(bool isNew)
        {
            if (_item != null && TagsConfiguration.Items != null)
            {       // Check if the Item already exist. If exists leave the function
                // Iterates over a copy, so null entries can be removed from Items inside the loop
                // without breaking the enumeration.
                foreach (GAlarmItem tagItem in new List<GAlarmItem>(TagsConfiguration.Items))
                {
                    if (tagItem == null)
                    {
                        TagsConfiguration.Items.Remove(tagItem);
                    }
                    else if (tagItem.TagName.ToUpper().CompareTo(_item.TagName.ToUpper()) == 0)
                    {
                        // Duplicate name: returns early, leaving _item and the typed text as they
                        // are.
                        return;
                    }
                }


                // Save the item to the list
                PHIObservableCollectionWpf<GAlarmItem> TagItems = new PHIObservableCollectionWpf<GAlarmItem>();
                foreach (GAlarmItem lItem in lvItems.ItemsSource)
                {
                    TagItems.Add(lItem);
                }

                // Notification setup is done before UpdateItems; Items_CollectionChanged clears
                // the item notification again after an undo or redo.
                TagsConfiguration.SetItemsNotificationChanges(_item);
                TagsConfiguration.SetNotificationChanges(false);

                TagItems.Add(_item);

                TagsConfiguration.UpdateItems(TagItems);

                TagsConfiguration.UpdateTags(true);
                PhiTextBox oTagTextBox = null;

                // isNew true comes from btnAdd_Click and SaveGroupItem and targets the group list
                // and ptbGroup. False comes from the general picker's Enter and validation
                // handlers and targets the single-tag list and the picker's text box.
                if (isNew)
                {
                    lsbItemsGroups.Items.Refresh();
                    // Selects the last row, where the appended item is expected; on an empty list
                    // this is -1, which means no selection.
                    lsbItemsGroups.SelectedIndex = lsbItemsGroups.Items.Count - 1;
                    oTagTextBox = ptbGroup;
                }
                else
                {
                    lsbItems.Items.Refresh();
                    lsbItems.SelectedIndex = lsbItems.Items.Count - 1;
                    oTagTextBox = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                }

                // Cleared so that the same item cannot be saved twice by a later event.
                _item = null;


                //Clean the text box
                if (oTagTextBox != null)
                {
                    oTagTextBox.Valor = "";
                }
            }

    }

        #endregion
        #region "Tag Picker Events"
        
        /// <summary>
        /// Enter closes the selected item's inline picker, but only when the picker reports no
        /// error. The sender is cast to TagPicker, so this handler must be attached to a tag
        /// picker.
        /// </summary>
        private void lsbItem_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (lsbItems.SelectedItem != null && ((GAlarmItem)lsbItems.SelectedItem).ShowTagPicker == Visibility.Visible
                            && ((TagPicker)sender).TPHasError == false)
                {
                    ((GAlarmItem)lsbItems.SelectedItem).ShowTagPicker = Visibility.Collapsed;
                }
            }
        }

        private void OTagPickerGeral_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((oTagPickerGeral.NameTag != null) & oTagPickerGeral.NameTag != "")
            {
                _item = new Graphics.Objects.Properties.GAlarmItem();
                _item.TagName = oTagPickerGeral.NameTag.Replace((Convert.ToString('@')), "");
            }
        }

        /// <summary>
        /// Enter and tag validation can arrive in either order. If validation already stored this
        /// name, Enter saves it at once; otherwise _bTriggerEvent asks
        /// oTagPickerGeral_OnValidateTagEvent to save it when validation comes. Any other key
        /// cancels that request.
        /// </summary>
        private void oTagPickerGeral_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Acts only once the picker's text box exists in the visual tree.
                if (WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral) != null)
                {
                    string tagName = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace(Convert.ToString('@'), "") : "";
                    // The tag was already validated, add it now
                    if (!String.IsNullOrEmpty(tagNameToCheckForBeforeUpdateToList) && tagName == tagNameToCheckForBeforeUpdateToList)
                    {
                        _item = new Graphics.Objects.Properties.GAlarmItem();
                        _item.TagName = tagName;
                        SaveTagItem(false);
                        // Cleared so that pressing Enter again does not add the same name a second
                        // time.
                        tagNameToCheckForBeforeUpdateToList = "";
                        return;
                    }
                    // Add the tag when it gets validated
                    _bTriggerEvent = true;
                }
            }
            else
            {
                _bTriggerEvent = false;
            }
        }

        /// <summary>
        /// With _bTriggerEvent set, Enter came first: a non-empty validated name is saved and the
        /// picker text cleared. Otherwise the name is remembered for the next Enter.
        /// </summary>
        private void oTagPickerGeral_OnValidateTagEvent()
        {
            string tagName = oTagPickerGeral.NameTag != null ? oTagPickerGeral.NameTag.Replace(Convert.ToString('@'), "") : "";
            if (_bTriggerEvent)
            {
                if (tagName != "")
                {
                    _item = new Graphics.Objects.Properties.GAlarmItem();
                    _item.TagName = tagName;
                    SaveTagItem(false);
                    WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral).TextBox.Text = "";
                }
                // The request is consumed even when the name was empty.
                _bTriggerEvent = false;
                return;
            }
            // Stored even when empty; the Enter handler ignores an empty stored name.
            tagNameToCheckForBeforeUpdateToList = tagName;
        }

        /// <summary>
        /// Writes the list view's current items back through UpdateItems and repaints the headers.
        /// bIgnoreUpdateList stops a nested call while UpdateItems runs from doing the same work
        /// again.
        /// </summary>
        private void BtnSaveList_Click(object sender, RoutedEventArgs e)
        {
            if (!bIgnoreUpdateList)
            {
                bIgnoreUpdateList = true;
                var auxList = new PHIObservableCollectionWpf<GAlarmItem>();
                foreach (GAlarmItem lItem in this.lvItems.ItemsSource)
                {
                    auxList.Add(lItem);
                }
                if (TagsConfiguration != null)
                {
                    TagsConfiguration.UpdateItems(auxList);
                }
                bIgnoreUpdateList = false;
                this.loadHeaderCheckBoxes();

            }
        }

        /// <summary>
        /// Closes the inline picker of the item that lost the selection. Nothing happens when the
        /// selection is cleared (SelectedIndex -1) or nothing was previously selected.
        /// </summary>
        private void lsbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sn = sender as ListBox;
            if (sn != null)
            {
                if (sn.SelectedIndex >= 0 && e.RemovedItems.Count > 0)
                {
                    var oldItem = e.RemovedItems[0] as GAlarmItem;
                    if (oldItem != null && oldItem.ShowTagPicker == Visibility.Visible)
                    {
                        oldItem.ShowTagPicker = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// When an item's inline picker becomes visible, it gets the screen tag dictionary of its
        /// data context if there is one, then the selected item's name. UpdateLayout and
        /// ApplyTemplate build its template first, so that focus and select-all reach the inner
        /// text box.
        /// </summary>
        private void tagPickerAux_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender is TagPicker) && lsbItems.SelectedItem is GAlarmItem && ((bool)e.NewValue))
            {

                if (((TagPicker)sender).DataContext is ScreenTagDic)
                {
                    Dictionary<string, string> DictionaryScreenTags = ((ScreenTagDic)(((TagPicker)sender).DataContext)).ScreenTagDic;
                    if (DictionaryScreenTags != null)
                    {
                        ((TagPicker)sender).ScreenTagsDictionary = DictionaryScreenTags;
                    }
                }
                ((TagPicker)sender).NameTag = ((GAlarmItem)lsbItems.SelectedItem).TagName;
                ((TagPicker)sender).UpdateLayout();
                ((TagPicker)sender).ApplyTemplate();
                ((TagPicker)sender).GetFocus();
                ((TagPicker)sender).SelectAllText();
            }
        }

        /// <summary>
        /// Selects the row of the clicked button's item and opens its inline picker. A Tag that is
        /// not a GAlarmItem in the list does nothing.
        /// </summary>
        private void btnShowTextBoxStyle_Click(object sender, RoutedEventArgs e)
        {
            var sn = sender as Button;
            var aux = sn.Tag as GAlarmItem;

            if (aux != null)
            {
                int index = lsbItems.Items.IndexOf(aux);
                if (index > -1)
                {
                    lsbItems.SelectedIndex = index;
                    var Selecteditem = lsbItems.SelectedItem as GAlarmItem;
                    if (Selecteditem != null)
                    {
                        Selecteditem.ShowTagPicker = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Renames the selected item from its inline picker. It finds the row container, builds its
        /// template and compares the picker's name with the item's. An empty or unchanged name does
        /// nothing; a name used by another row is logged as a warning and rejected, leaving the
        /// picker open.
        /// </summary>
        private void LostFocusInit()
        {
            var item = lsbItems.SelectedItem as GAlarmItem;
            if (item != null)
            {
                // Gets the container of the selected row; UpdateLayout and ApplyTemplate make its
                // template parts reachable by FindVisualChild.
                ListBoxItem listItem = WPFHelpers.MockHelper.Mock.ContainerFromIndex(this.lsbItems.ItemContainerGenerator, this.lsbItems.SelectedIndex, true) as ListBoxItem;
                listItem.UpdateLayout();
                listItem.ApplyTemplate();
                TagPicker oTagPicker = WPFHelpers.WPFHelper.FindVisualChild<TagPicker>(listItem);
                if (oTagPicker != null && !String.IsNullOrEmpty(oTagPicker.NameTag) && oTagPicker.NameTag != ((GAlarmItem)lsbItems.SelectedItem).TagName)
                {
                    string valueSearch = oTagPicker.NameTag;
                    //Check if exist
                    foreach (var obj in lsbItems.Items)
                    {
                        // Names are compared exactly, so a name differing only in case from
                        // another row is accepted.
                        if (((GAlarmItem)obj).TagName == valueSearch && ((GAlarmItem)lsbItems.SelectedItem).TagName != valueSearch)
                        {
                            Logger.Log(LogLevel.MessageSeverity.WARN, string.Format(StringTable.Alarm_Edit_SameName, valueSearch));
                            return;
                        }
                    }

                    ((GAlarmItem)lsbItems.SelectedItem).TagName = oTagPicker.NameTag;
                    // The picker is closed only after a successful rename.
                    item.ShowTagPicker = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Removes the list's selected item from its ItemsSource when that source is an
        /// ObservableCollection&lt;GAlarmItem&gt; or a type derived from it; any other source
        /// leaves the list unchanged.
        /// </summary>
        private void RemoveItem(ListBox sender)
        {
            var item = sender.SelectedItem as GAlarmItem;
            if (item != null)
            {
                ObservableCollection<GAlarmItem> aux = sender.ItemsSource as ObservableCollection<GAlarmItem>;
                if (aux != null)
                {
                    aux.Remove(item);
                }
            }
        }

        /// <summary>
        /// Check if the tag entered in the Tag_Selector exists
        /// </summary>
        private void tagPickerAux_OnValidateTagEvent()
        {
            // Validating an item's inline picker commits the rename through LostFocusInit.
            LostFocusInit();
        }

        /// <summary>
        /// Rebuilds the picker's screen tag dictionary from the configuration's ScreenTagDic items
        /// when its keys or values differ. The data context must be a PropertyItem; for a name
        /// listed twice, the first type is kept.
        /// </summary>
        private void TagPicker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TagPicker tp = sender as TagPicker;
            if (tp != null)
            {
                GAlarmTagEdit dataContext = ((PropertyItem)tp.DataContext).Value as GAlarmTagEdit;
                if (dataContext != null)
                {
                    var ScreenTagDictionaryObj = dataContext.ScreenTagDic;

                    // Refresh Screen Tags Only when is click twice
                    if (ScreenTagDictionaryObj != null)
                    {
                        // Create the dictionary
                        var newDictionary = new Dictionary<string, string>();
                        foreach (ScreenTagItem objScreenTag in ScreenTagDictionaryObj.Items)
                        {
                            if (!newDictionary.ContainsKey(objScreenTag.Name))
                            {
                                newDictionary.Add(objScreenTag.Name, objScreenTag.Type);
                            }
                        }

                        // Check if the Dictionary and the TagPicker Dictionary is the same
                        bool refreshTree = false;
                        // A different count is enough to replace the dictionary; otherwise each
                        // entry is checked for a missing key or a different type. Example: {A:
                        // int} against {A: bool} has the same count but a different value, so it
                        // is replaced.
                        if (tp.ScreenTagsDictionary.Count != newDictionary.Count)
                        {
                            refreshTree = true;
                        }
                        else
                        {
                            foreach (var item in tp.ScreenTagsDictionary)
                            {
                                if (!newDictionary.ContainsKey(item.Key) || newDictionary[item.Key] != item.Value)
                                {
                                    refreshTree = true;
                                    break;
                                }
                            }
                        }

                        // if is different create a new one
                        if (refreshTree)
                        {
                            // The dictionary is replaced only when it differs, so resizes with
                            // unchanged screen tags leave the picker's dictionary as it is.
                            tp.ScreenTagsDictionary = newDictionary;
                        }
                    }

                }
            }
        }
        #endregion
        #region TagItem Groups events

        private void btnAdd2_Click(System.Object sender,
                                                 System.Windows.RoutedEventArgs e)
        {
            // Same add path as pressing Enter in the group text box.
            SaveGroupItem();
        }

        /// <summary>
        /// Deletes the clicked group from the configuration, as btnDelList_Click does for single
        /// tags. Membership is checked in the group list, and _item and the group text box are left
        /// unchanged.
        /// </summary>
        private void btnDelList2_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var oAlarmItem = ((Button)sender).Tag as Graphics.Objects.Properties.GAlarmItem; ;
                if (oAlarmItem != null)
                {
                    if (lsbItemsGroups.Items.Contains(oAlarmItem))
                    {
                        PHIObservableCollectionWpf<GAlarmItem> TagItemsCpy = TagsConfiguration.Items.Clone() as PHIObservableCollectionWpf<GAlarmItem>;
                        foreach (GAlarmItem lItem in TagItemsCpy)
                        {
                            // Case-insensitive match; only the first matching entry in the clone
                            // is removed.
                            if (lItem.TagName.ToUpper().CompareTo(oAlarmItem.TagName.ToUpper()) == 0)
                            {
                                TagItemsCpy.Remove(lItem);
                                break;
                            }
                        }
                        TagsConfiguration.UpdateItems(TagItemsCpy);

                        foreach (GAlarmItem lItem in this.lvItems.ItemsSource)
                        {
                            if (lItem.Name.Equals(oAlarmItem.Name))
                            {
                                TagsConfiguration.UpdateTags(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renames the selected group from the text box in its row. The new name must be an
        /// existing tags group and must not be used by another group row; on success the item is
        /// renamed and its editor closed.
        /// </summary>
        private void BtnSaveList2_Click(object sender, RoutedEventArgs e)
        {
            var item = lsbItemsGroups.SelectedItem as GAlarmItem;
            if (item != null)
            {
                ListBoxItem listItem = WPFHelpers.MockHelper.Mock.ContainerFromIndex(this.lsbItemsGroups.ItemContainerGenerator, this.lsbItemsGroups.SelectedIndex, true) as ListBoxItem;
                if (listItem != null)
                {
                    listItem.UpdateLayout();
                    listItem.ApplyTemplate();
                    var oTagTextBox = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(listItem);
                    if (oTagTextBox != null && !String.IsNullOrEmpty(oTagTextBox.Valor) && oTagTextBox.Valor != item.TagName)
                    {
                        string valueSearch = oTagTextBox.Valor;
                        // An unknown group is logged by VerifyTreeTagsExists, and the editor stays
                        // open for correction.
                        if (VerifyTreeTagsExists(valueSearch))
                        {
                            //Check if exist
                            foreach (var obj in lsbItemsGroups.Items)
                            {
                                if (((GAlarmItem)obj).TagName == valueSearch && item.TagName != valueSearch)
                                {
                                    // A duplicate is logged as a warning and the rename is
                                    // dropped, leaving the editor open.
                                    Logger.Log(LogLevel.MessageSeverity.WARN, string.Format(StringTable.Alarm_Edit_SameName, valueSearch));
                                    return;
                                }
                            }

                            item.TagName = oTagTextBox.Valor;
                            item.ShowTagPicker = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enter closes the selected group's row editor, but not while the autocomplete drop-down
        /// is open, so Enter used to pick a suggestion leaves the editor open.
        /// </summary>
        private void epTag2_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                PhiTextBox p = sender as PhiTextBox;

                var item = lsbItemsGroups.SelectedItem as GAlarmItem;

                if (item != null && p != null && !p.ACBox.IsDropDownOpen && item.ShowTagPicker == Visibility.Visible)
                {
                    item.ShowTagPicker = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Selects the clicked button's group row and opens its editor; a Tag not in the group list
        /// does nothing.
        /// </summary>
        private void btnShowTextBoxStyle2_Click(object sender, RoutedEventArgs e)
        {
            var sn = sender as Button;
            var aux = sn.Tag as GAlarmItem;

            if (aux != null)
            {
                int index = lsbItemsGroups.Items.IndexOf(aux);
                if (index > -1)
                {
                    lsbItemsGroups.SelectedIndex = index;
                    var Selecteditem = lsbItemsGroups.SelectedItem as GAlarmItem;
                    if (Selecteditem != null)
                    {
                        Selecteditem.ShowTagPicker = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// When a group row's text box becomes visible, it is filled with the selected group's
        /// name, then focused and fully selected so that typing replaces the name.
        /// </summary>
        private void epTag2PrintAux_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                PhiTextBox inputTextBox = sender as PhiTextBox;
                if (inputTextBox != null)
                {
                    GAlarmItem selectedItem = lsbItemsGroups.SelectedItem as GAlarmItem;
                    if (selectedItem != null)
                    {
                        inputTextBox.Valor = selectedItem.TagName;
                        inputTextBox.UpdateLayout();
                        inputTextBox.ApplyTemplate();
                        inputTextBox.Focus();
                        inputTextBox.SelectAll();
                    }
                }
            }
        }

        /// <summary>
        /// Enter in the group text box adds the group, but not while the autocomplete drop-down is
        /// open or when it does not exist.
        /// </summary>
        private void epTag2Aux_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && this.ptbGroup.ACBox != null && !this.ptbGroup.ACBox.IsDropDownOpen)
            {
                SaveGroupItem();
            }
        }

        /// <summary>
        /// Same Delete, F2 and Escape handling as lsbItem_KeyDown, for the group list and on key
        /// up.
        /// </summary>
        private void lsbItemsGroups_KeyUp(object sender, KeyEventArgs e)
        {
            var item = lsbItemsGroups.SelectedItem as GAlarmItem;
            if (item != null)
            {
                if (e.Key == Key.Delete)
                {
                    if (item != null && item.ShowTagPicker != Visibility.Visible)
                    {
                        this.RemoveItem(lsbItemsGroups);
                    }
                }
                else if (e.Key == Key.F2)
                {
                    if (item != null)
                    {
                        item.ShowTagPicker = Visibility.Visible;
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    if (item != null && item.ShowTagPicker == Visibility.Visible)
                    {
                        item.ShowTagPicker = Visibility.Collapsed;

                    }
                }
            }
        }
        /// <summary>
        /// Adds the tags group entered in the group text box, if it exists
        /// </summary>
        private void SaveGroupItem()
        {
            // Builds a group item (isGroup true) from the text only when the group exists, then
            // saves it. The text box is cleared even when SaveTagItem found a duplicate and
            // returned without adding.
            string valueSearch = ptbGroup.Valor;

            if (VerifyTreeTagsExists(valueSearch))
            {
                _item = new GAlarmItem(valueSearch, true);

                SaveTagItem(true);

                this.ptbGroup.Valor = "";
            }
        }

        /// <summary>
        /// Looks up a name among TagManager.GetTagsGroup("") ignoring case, so 'area1' matches
        /// 'Area1'. An unknown name logs a warning and returns false; a null or empty name returns
        /// false with no log.
        /// </summary>
        private bool VerifyTreeTagsExists(String pValue)
        {
            if (!String.IsNullOrEmpty(pValue))
            {
                var treeValues = TagManager.GetTagsGroup("");
                foreach (var item in treeValues)
                {
                    if (item.ToUpper() == pValue.ToUpper())
                    {
                        return true;
                    }
                }
                Logger.Log(LogLevel.MessageSeverity.WARN, String.Format("There is no tags group with the name '{0}'", pValue));
            }
            return false;
        }

        #endregion
        #endregion
    }
}
