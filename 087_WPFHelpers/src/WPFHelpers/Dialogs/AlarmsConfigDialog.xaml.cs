/*
 * Lets the user edit the project's list of alarm enumerations in a window. The constructor
 * deserializes each stored config string into a list of enumerations, keeps their names in an
 * observable collection bound to the list box, and records a map from hash code to name. Adding,
 * editing, removing and importing change the list and its names at the same index and set a
 * changed flag, while exporting writes one serialized enumeration per line. Saving writes the
 * serialized list back to the project settings and uses the hash map to tell the tag manager to
 * rename or clear tag references. Closing with unsaved changes asks the user whether to save
 * first.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Kernel.Helpers.Paths;


namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for AlarmsConfigDialog.xaml
    /// </summary>
    public partial class AlarmsConfigDialog : Window, IDisposable
    {

        /// <summary>
        /// Runs in step with m_ocItems: index i in both refers to the same enumeration, and remove
        /// and edit depend on this because they apply the list box index to both collections.
        /// </summary>
        private List<Kernel.Alarm.AlarmEnumeration>? m_lAlarmEnumerations;
        private ObservableCollection<string>? m_ocItems;
        /// <summary>
        /// Maps each loaded enumeration's hash code to its name at load time. On save, every key is
        /// matched against the current list so tags holding that name get the new name, or an empty
        /// one if the enumeration was removed.
        /// </summary>
        private Dictionary<long, string> m_dKeys;
        /// <summary>
        /// Set by every add, edit, remove and import, and cleared only by saving.
        /// OnCallClosingEvent reads it to decide whether to ask about saving.
        /// </summary>
        private bool m_boEquipamentChanged;
        private bool m_boDisposed;

        #region constructors

        public AlarmsConfigDialog()
        {
            this.Closing += OnCallClosingEvent;

            InitializeComponent();

            m_lAlarmEnumerations = new List<Kernel.Alarm.AlarmEnumeration>();
            m_ocItems = new ObservableCollection<string>();
            m_dKeys = new Dictionary<long, string>();

            // Entries that deserialize to null are skipped in both collections, so they stay
            // aligned. If two enumerations share a hash code, only the first one's name is
            // recorded for that code.
            foreach (string cfgList in ConfigSuite.ProjectSettings.ProjectSettingsHandler.AlarmEnumerationConfig)
            {
                Kernel.Alarm.AlarmEnumeration? curr = Kernel.Alarm.AlarmEnumeration.Deserialize(cfgList);
                if (curr != null)
                {
                    m_lAlarmEnumerations.Add(curr);
                    m_ocItems.Add(curr.Name);
                    if (!m_dKeys.ContainsKey(curr.GetHashCode()))
                        m_dKeys.Add(curr.GetHashCode(), curr.Name);
                }
            }

            // FillDataGrid with no argument collapses the details panel, because nothing is
            // selected yet.
            lbItens.ItemsSource = m_ocItems;

            FillDataGrid();
        }
        #endregion constructors
        #region events

        #region control event methods
        /// <summary>
        /// Opens the item dialog on a new, empty enumeration and passes CanAddAlarmEnumerationName
        /// so the dialog can check that the name is unique. Both collections gain the result only
        /// when the dialog returns true. New entries get no key in m_dKeys, so saving sends no tag
        /// update for them.
        /// </summary>
        private void AddAlarmEnumeration_Click(object sender, RoutedEventArgs e)
        {
            AlarmConfigDlg alarmconfigitemdlg = new(new Kernel.Alarm.AlarmEnumeration())
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            alarmconfigitemdlg.RegisterCanAddAlarmEnumerationName(this.CanAddAlarmEnumerationName);
            bool? result = alarmconfigitemdlg.ShowDialog();
            
            if (result.HasValue && result.Value)
            {
                m_lAlarmEnumerations.Add(alarmconfigitemdlg.AlarmEnumeration);
                m_ocItems.Add(alarmconfigitemdlg.AlarmEnumeration.Name);
                m_boEquipamentChanged = true;
            }

            // The name check is unregistered once the dialog has closed, whatever its result.
            alarmconfigitemdlg.UnregisterCanAddAlarmEnumerationNameEvent(this.CanAddAlarmEnumerationName);
        }

        /// <summary>
        /// Removes the selected index from both collections, and does nothing when there is no
        /// selection (-1). The entry's key stays in m_dKeys, so on save no current enumeration
        /// matches it and tags that use the old name are given an empty name.
        /// </summary>
        private void RemoveAlarmEnumeration_Click(object sender, RoutedEventArgs e)
        {
            int pos;
            if ((pos = lbItens.SelectedIndex) < 0) return;
            m_lAlarmEnumerations.RemoveAt(pos);
            m_ocItems.RemoveAt(pos);
            m_boEquipamentChanged = true;
        }

        private void EditAlarmEnumeration_Click(object sender, RoutedEventArgs e)
        {
            if (lbItens.SelectedItem == null) return;
            int pos;
            if ((pos = lbItens.SelectedIndex) < 0) return;

            // Looks up the enumeration by the selected name, but the result is written back at the
            // selected index.
            var enumToChange = m_lAlarmEnumerations.FirstOrDefault(a => a.Name == lbItens.SelectedItem.ToString());

            if (enumToChange == null)
                return;

            AlarmConfigDlg alarmconfigitemdlg = new(enumToChange )
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            alarmconfigitemdlg.RegisterCanAddAlarmEnumerationName(this.CanAddAlarmEnumerationName);
            bool? result = alarmconfigitemdlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                string value;

                m_ocItems[pos] =  alarmconfigitemdlg.AlarmEnumeration.Name;
                m_lAlarmEnumerations[pos] = alarmconfigitemdlg.AlarmEnumeration;
                m_boEquipamentChanged = true;

                // Moves the load-time name under the edited enumeration's hash code so saving can
                // still find it. Example: "Pumps" loaded with hash H1 and renamed to "Motors" with
                // hash H2 turns H1→"Pumps" into H2→"Pumps", so saving calls
                // UpdateAlarmEnumeration("Pumps", "Motors").
                if (m_dKeys.TryGetValue(enumToChange.GetHashCode(), out value))
                {
                    m_dKeys.Remove(enumToChange.GetHashCode());
                    m_dKeys.Add(alarmconfigitemdlg.AlarmEnumeration.GetHashCode(), value);
                }
            }

            alarmconfigitemdlg.UnregisterCanAddAlarmEnumerationNameEvent(this.CanAddAlarmEnumerationName);
        }

        /// <summary>
        /// Reads the chosen file one line at a time and treats each non-blank line as one
        /// serialized enumeration. Items with empty values are dropped, names that already exist
        /// are skipped, and lines that throw are ignored. Imported entries get no key in m_dKeys.
        /// </summary>
        private void ImporAlarmEnumeration_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = (string.Format(ConfigSuite.Internationalization.StringTable.Filter_Json + "|*.json"))
            };
            var equipamentFileStream = Kernel.Helpers.Paths.AlarmsPath;
            openFileDialog.InitialDirectory = equipamentFileStream;

            bool? result = openFileDialog.ShowDialog();

            // Cancelling the file dialog returns before any file is opened.
            if (!result.HasValue) return;
            if (!result.Value) return;

            using var fileStream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);

            using var textoJson = new StreamReader(fileStream);

            var line = textoJson.ReadLine();

            while (line != null)
            {
                if (!string.IsNullOrEmpty(line))
                    try
                    {
                        Kernel.Alarm.AlarmEnumeration? newAlarmEnum;

                        if ((newAlarmEnum = Kernel.Alarm.AlarmEnumeration.Deserialize(line)) != null)
                        {
                            newAlarmEnum.Items = new List<Kernel.Alarm.AlarmEnumerationConfig>(
                                newAlarmEnum.Items.Where(i => !i.IsEmptyValue()).ToList());

                            if (!m_ocItems.Contains(newAlarmEnum.Name))
                            {
                                m_lAlarmEnumerations.Add(newAlarmEnum);
                                m_ocItems.Add(newAlarmEnum.Name);
                            }
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                line = textoJson.ReadLine();
            }

            // Set whenever a file was chosen, even if no line was added.
            m_boEquipamentChanged = true;
        }

        /// <summary>
        /// Writes the same one-enumeration-per-line format that the import reads back.
        /// FileMode.Create overwrites a file that already exists.
        /// </summary>
        private void ExportEquipament_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new SaveFileDialog
            {
                Filter = string.Format("json files (*.json)|*.json")
            };

            var lastUsedFolder = Kernel.Helpers.Paths.AlarmsPath;
            openFileDialog.InitialDirectory = lastUsedFolder;
            bool? result = openFileDialog.ShowDialog();

            if (!result.HasValue)
                return;
            if (!result.Value)
                return;

            using FileStream fileStream = new FileStream(openFileDialog.FileName, FileMode.Create, FileAccess.Write);
            using StreamWriter textoJson = new StreamWriter(fileStream);

            foreach (var item in m_lAlarmEnumerations)
                textoJson.WriteLine(item.Serialize());
        }

        /// <summary>
        /// Public so the item dialog can call it through the registered callback. It checks the
        /// candidate against the current names using exact string equality.
        /// </summary>
        public bool CanAddAlarmEnumerationName(string newName)
        {
            return !m_ocItems.Contains(newName);
        }

        private void OnDeleteListItemKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    // Reuses the remove handler for the Delete key; that handler does not read its
                    // event arguments.
                    RemoveAlarmEnumeration_Click(sender, null);
                    break;
            }
        }

        private void OnListItemSelected(object sender, MouseButtonEventArgs e)
        {
            // Opening the editor from a mouse event reuses the edit button's path.
            EditAlarmEnumeration_Click(sender, null);
        }

        /// <summary>
        /// Refreshes the details panel on every selection change. When the selection is cleared the
        /// item is null, so the panel collapses.
        /// </summary>
        private void ListItem_OnSelected(object sender, SelectionChangedEventArgs e) =>

            FillDataGrid(lbItens.SelectedItem?.ToString());

        private void SaveChanges_Click(object sender, RoutedEventArgs e)
        {
            List<string> aux = new List<string>();
            // Replaces the whole stored config with the current list in list order.
            foreach (Kernel.Alarm.AlarmEnumeration alarm in m_lAlarmEnumerations!)
                aux.Add(alarm.Serialize());
            ConfigSuite.ProjectSettings.ProjectSettingsHandler.AlarmEnumerationConfig = aux;

            // For each load-time key, finds the current enumeration with that hash code. If one is
            // found, tags move from the load-time name to the current name; if none is found, tags
            // get an empty name.
            foreach (KeyValuePair<long, string> key in m_dKeys)
            {
                Kernel.Alarm.AlarmEnumeration ae = m_lAlarmEnumerations.FirstOrDefault(ae => ae.GetHashCode() == key.Key);

                if (ae != null)
                    Kernel.Tag.TagManager.UpdateAlarmEnumeration(key.Value, ae.Name);

                else
                    Kernel.Tag.TagManager.UpdateAlarmEnumeration(key.Value, "");
            }

            // Cleared before DialogResult closes the window, so the Closing handler does not ask
            // about saving again.
            m_boEquipamentChanged = false;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Runs on every way of closing. Nothing unsaved means the window closes silently. An
        /// answer other than Yes closes without saving, and Yes saves first.
        /// </summary>
        private void OnCallClosingEvent(object sender, CancelEventArgs e)
        {
            if (m_boEquipamentChanged == false)
                return;

            if (MockHelper.Mock.notification.Show(this, ConfigSuite.Internationalization.StringTable.SaveChanges_Dlg,
                    ConfigSuite.Internationalization.StringTable.Notification, MessageBoxButton.YesNo,
                    MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            SaveChanges_Click(null, null);
        }

        #endregion  control event methods
        #endregion  events
        #region implementations

        /// <summary>
        /// Returns while the details grid does not exist yet. Otherwise it clears the previous
        /// labels so they do not pile up across selections.
        /// </summary>
        private void FillDataGrid(string? item = null)
        {
            if (gPropGrid == null)
                return;

            spValues.Children.Clear();

            if (item == null)
            {
                gPropGrid.Visibility = Visibility.Collapsed;
                return;
            }

            gPropGrid.Visibility = Visibility.Visible;

            string aux = item;
            tbName.Text = aux;

            // The enumeration is found by the list box's selected item, not by the item argument;
            // the argument only fills the name box.
            Kernel.Alarm.AlarmEnumeration? ae = m_lAlarmEnumerations?.FirstOrDefault(a => a.Name == lbItens.SelectedItem.ToString());

            if (ae == null)
                return;

            // Shows one label per config that has a non-empty value.
            foreach (Kernel.Alarm.AlarmEnumerationConfig cfg in ae.Items)
                if (!string.IsNullOrEmpty(cfg.Value))
                {
                    var label = new TextBlock();
                    label.Text = cfg.GetLabelInfo();
                    spValues.Children.Add(label);
                }

        }

        #endregion implementations
        #region parameters

        /// <summary>
        /// A second call does nothing, because m_boDisposed is already set.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the Closing handler, disposes every enumeration, then clears both collections
        /// and sets them to null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_boDisposed)
            {
                if (disposing)
                {
                    Closing -= OnCallClosingEvent;

                    if (m_lAlarmEnumerations != null)
                        foreach (var item in m_lAlarmEnumerations)
                            item.Dispose();

                    m_lAlarmEnumerations?.Clear();
                    m_ocItems?.Clear();

                    m_lAlarmEnumerations = null;
                    m_ocItems = null;
                }


                m_boDisposed = true;
            }
        }
        #endregion parameters

    }
}
