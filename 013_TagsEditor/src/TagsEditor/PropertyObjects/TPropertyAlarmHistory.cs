/*
 * Presents a tag's alarm-history settings as three combo boxes for a property grid: the save type,
 * a database connection, and a timestamp format. The constructor fills each combo's options, maps
 * the incoming values to selected indices and sets which combos are enabled, then subscribes the
 * change handlers. The handlers keep that enablement in step. The connection is editable only when
 * the second save option is selected. The timestamp format is editable only when that also holds
 * and the connection selection is not the leading blank entry. Each combo change is forwarded as a
 * notification named after its property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Editors.PropertyObjects;
using AlarmHistoryType = AlarmsEditor.Util.EventSaveType;

namespace TagsEditor.PropertyObjects
{
	public class TPropertyAlarmHistory : TProperty
	{
		private PropCombo _saveType = new PropCombo();

		private PropCombo _connectionItem = new PropCombo();

		private PropCombo _formattedTs = new PropCombo();

		private List<string> _connectionItems;

		[Browsable(false)]
		public override object TagObject => null;

		public override EditorReference GetEditorReference()
		{
			return new TagEditorReference();
		}

		public TPropertyAlarmHistory(AlarmHistoryType saveType, string connectionItem, int formattedTs)
		{
			_saveType.Options = new List<string>
			{
				StringTable.History_Owner,
				StringTable.History_Database,
				StringTable.NoneEditor_Name
			};
			// An out-of-range save type leaves the combo with no selection; for example, 3 against
			// three options gives -1.
			_saveType.SelectedIndex = (((int)saveType >= 0 && (int)saveType < _saveType.Options.Count) ? ((int)saveType) : (-1));
			// The leading blank entry takes index 0 and stands for "no connection". IndexOf gives
			// -1 when the passed name is not listed, which the later `!= 0` checks treat as a
			// chosen connection.
			_connectionItem.Options = new List<string> { "" }.Concat(ConnectionItems).ToList();
			_connectionItem.SelectedIndex = _connectionItem.Options.IndexOf(connectionItem);
			_connectionItem.IsEnabled = _saveType.SelectedIndex == 1;
			_formattedTs.Options = new List<string>
			{
				StringTable.History_FormattedTsDisabled,
				StringTable.History_FormattedTsGMT,
				StringTable.History_FormattedTsLocal
			};
			// Unlike the save type, the incoming timestamp index is assigned without a range
			// check.
			_formattedTs.IsEnabled = _connectionItem.IsEnabled && _connectionItem.SelectedIndex != 0;
			_formattedTs.SelectedIndex = formattedTs;
			// Handlers are attached only after the initial values are set, so the setup above is
			// never routed through ProcessPropertyChanged.
			SetNotificationChanges();
		}

		[AttributeCategory("Category_Alarm")]
		[OrderCategory(CategoryIndex.Alarms)]
		[AttributeDisplayName("DisplayName_SaveType")]
		[AttributeDescription("Description_SaveType")]
		[AttributeTooltip("PropertyGrid_Tag_AlarmConfig_SaveType")]
		[Order(40)]
		public PropCombo SaveType
		{
			get
			{
				return _saveType;
			}
			set
			{
				_saveType = value;
			}
		}

		[AttributeCategory("Category_Alarm")]
		[OrderCategory(CategoryIndex.Alarms)]
		[AttributeDisplayName("DisplayName_ConnectionItem")]
		[AttributeDescription("Description_ConnectionItem")]
		[AttributeTooltip("PropertyGrid_Tag_AlarmConfig_ConnectionItem")]
		[Order(40)]
		public PropCombo ConnectionItem
		{
			get
			{
				return _connectionItem;
			}
			set
			{
				_connectionItem = value;
			}
		}

		[AttributeCategory("Category_Alarm")]
		[OrderCategory(CategoryIndex.Alarms)]
		[AttributeDisplayName("DisplayName_FormattedTs")]
		[AttributeDescription("Description_FormattedTs")]
		[AttributeTooltip("PropertyGrid_Tag_AlarmConfig_FormattedTs")]
		[Order(40)]
		public PropCombo FormattedTs
		{
			get
			{
				return _formattedTs;
			}
			set
			{
				_formattedTs = value;
			}
		}

		[Browsable(false)]
		public List<string> ConnectionItems
		{
			get
			{
				// With no list assigned, or an empty one, a fresh list of the project's database
				// connection names is built on each read.
				if (_connectionItems == null || _connectionItems.Count == 0)
				{
					return ProjectSettingsHandler.DataBaseConnections.Keys.ToList();
				}
				return _connectionItems;
			}
			set
			{
				_connectionItems = value;
			}
		}

		public override string getIndex()
		{
			return "TagAlarmView.html";
		}

		public void SetNotificationChanges()
		{
			_saveType.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_saveType.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_connectionItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_connectionItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_formattedTs.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_formattedTs.RegisterOnPropertyChanging(ProcessPropertyChanging);
		}

		public void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Senders are matched by reference against the current fields. A combo assigned
			// through a setter is not subscribed until SetNotificationChanges runs again.
			if (sender == _saveType)
			{
				_connectionItem.IsEnabled = _saveType.SelectedIndex == 1;
				_formattedTs.IsEnabled = _connectionItem.IsEnabled && _connectionItem.SelectedIndex != 0;
				SetChanged("SaveType");
			}
			else if (sender == _connectionItem)
			{
				// This is the same condition as in the save-type branch, written out directly
				// instead of reusing the connection combo's enabled flag.
				_formattedTs.IsEnabled = _saveType.SelectedIndex == 1 && _connectionItem.SelectedIndex != 0;
				SetChanged("ConnectionItem");
			}
			else if (sender == _formattedTs)
			{
				SetChanged("FormattedTs");
			}
		}

		public void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (sender == _saveType)
			{
				SetChanging("SaveType");
			}
			else if (sender == _connectionItem)
			{
				SetChanging("ConnectionItem");
			}
			else if (sender == _formattedTs)
			{
				SetChanging("FormattedTs");
			}
		}

		/// <summary>
		/// The signature fits a WPF routed event handler. It only raises a "TagsSettings" change
		/// and touches no field.
		/// </summary>
		public void SelectTagsSettings(object sender, RoutedEventArgs e)
		{
			SetChanged("TagsSettings");
		}

		protected override void Dispose(bool disposing)
		{
			// This guard turns repeated Dispose calls into no-ops. The combos are disposed and
			// nulled only on the managed path, while the base call runs in both cases.
			if (_disposed)
			{
				return;
			}
			if (disposing)
			{
				_saveType?.Dispose();
				_saveType = null;
				_connectionItem?.Dispose();
				_connectionItem = null;
				_formattedTs?.Dispose();
				_formattedTs = null;
			}
			base.Dispose(disposing);
		}
	}
}
