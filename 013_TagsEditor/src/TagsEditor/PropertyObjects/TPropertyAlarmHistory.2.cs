/*
 * Backs the alarm-history section of a tag's property grid with two combo boxes: the save type and
 * the database connection. The constructor fills both option lists, selects the entries that match
 * the given strings, and enables the connection combo only when the second save-type option is
 * selected. Each combo's change events are then forwarded as changing and changed notifications
 * under the public property name. Dispose releases both combos.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyAlarmHistory : TProperty
    {
        private PropCombo _saveType;
        private PropCombo _connectionItem;
        /// <summary>
        /// Optional override for the connection names. When it is null or empty, ConnectionItems
        /// falls back to the project's database connections.
        /// </summary>
        private List<string> _connectionItems;

        [AttributeDisplayName(nameof(StringTable.DisplayName_SaveType))]
        [AttributeCategory(nameof(StringTable.Category_Alarm))]
        [OrderCategory(CategoryIndex.Alarm)]
        [Order(40)]
        [AttributeDescription(nameof(StringTable.Description_SaveType))]
        [AttributeTooltip(nameof(StringTable.PropertyGrid_Tag_AlarmConfig_SaveType))]
        public PropCombo SaveType
        {
            get => _saveType;
            set => _saveType = value;
        }

        [AttributeDisplayName(nameof(StringTable.DisplayName_ConnectionItem))]
        [AttributeCategory(nameof(StringTable.Category_Alarm))]
        [OrderCategory(CategoryIndex.Alarm)]
        [Order(40)]
        [AttributeDescription(nameof(StringTable.Description_ConnectionItem))]
        [AttributeTooltip(nameof(StringTable.PropertyGrid_Tag_AlarmConfig_ConnectionItem))]
        public PropCombo ConnectionItem
        {
            get => _connectionItem;
            set => _connectionItem = value;
        }

        [System.ComponentModel.Browsable(false)]
        public List<string> ConnectionItems
        {
            get
            {
                // The fallback builds a new list from the DataBaseConnections keys on every read
                // and never stores it, so it reflects the current project settings.
                if(_connectionItems == null || _connectionItems.Count == 0)
                {
                    var connections = new List<string>();
                    foreach (string s in ProjectSettingsHandler.DataBaseConnections.Keys)
                        connections.Add(s);
                    return connections;
                }

                return _connectionItems;
            }

            set => _connectionItems = value;
        }


        [System.ComponentModel.Browsable(false)]
        public override object TagObject => null;

        public override Kernel.Messages.EditorReference GetEditorReference() => new Kernel.Messages.TagEditorReference();

        public TPropertyAlarmHistory([NotNull] string saveType, [NotNull] string connectionItem)
        {
            int index;

            _saveType = new PropCombo();
            _connectionItem = new PropCombo();

            _saveType.Options = new List<string>();

            _saveType.Options.Add(StringTable.History_Owner);
            _saveType.Options.Add(StringTable.History_Database);
            _saveType.Options.Add(StringTable.NoneEditor_Name);
            // IndexOf returns -1 when saveType matches none of the three options, so the combo
            // starts with no selection.
            index = _saveType.Options.IndexOf(saveType);
            _saveType.SelectedIndex = index;

            _connectionItem.Options = new List<string>();

            // A blank entry sits at index 0, so each connection's index is one more than its
            // position in ConnectionItems.
            _connectionItem.Options.Add("");
            // _connectionItems has not been set yet at this point, so the options always come from
            // the project's database connections.
            foreach (string item in ConnectionItems)
                _connectionItem.Options.Add(item);

            index = _connectionItem.Options.IndexOf(connectionItem);
            _connectionItem.SelectedIndex = index;

            // Index 1 is the History_Database option. For example, a saveType equal to
            // StringTable.History_Database selects index 1 and enables the connection combo, while
            // an unknown value (-1) disables it.
            _connectionItem.IsEnabled = _saveType.SelectedIndex == 1;

            SetNotificationChanges();
        }

        public override string getIndex() => "TagAlarmView.html";

        public void SetNotificationChanges()
        {
            // SaveType
            _saveType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _saveType.RegisterOnPropertyChanging(ProcessPropertyChanging);
            // ConnectionItem
            _connectionItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _connectionItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }

        public void ProcessPropertyChanged([NotNull] object sender, [NotNull] System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == _saveType)
            {
                // The enabled state is updated before the change is reported, so it already
                // matches the new save type when SetChanged runs.
                _connectionItem.IsEnabled = _saveType.SelectedIndex == 1;
                SetChanged(nameof(TPropertyAlarmHistory.SaveType));
                return;
            }
            if (sender == _connectionItem)
            {
                SetChanged(nameof(TPropertyAlarmHistory.ConnectionItem));
                return;
            }
        }

        public void ProcessPropertyChanging([NotNull] object sender, [NotNull] System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (sender == _connectionItem)
            {
                SetChanging(nameof(TPropertyAlarmHistory.ConnectionItem));
                return;
            }
            if (sender == _saveType)
            {
                SetChanging(nameof(TPropertyAlarmHistory.SaveType));
                return;
            }
        }

        public void SelectTagsSettings([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            // Reports a change under the name "TagsSettings", which is not one of this class's
            // properties.
            SetChanged("TagsSettings");
        }

        protected override void Dispose(bool disposing)
        {
            // A second call to Dispose does nothing.
            if(_disposed)
                return;

            if (disposing)
            {
                ((AbstractPropertyContainer)_saveType)?.Dispose();
                // The fields are set to null after disposal, so the SaveType and ConnectionItem
                // getters return null from then on.
                _saveType = null;
                ((AbstractPropertyContainer)_connectionItem)?.Dispose();
                _connectionItem = null;
            }

            base.Dispose(disposing);
        }
    }
}
