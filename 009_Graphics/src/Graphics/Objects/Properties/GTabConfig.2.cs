using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Column layout of a tab-style display element: an ordered list of columns, the selected
	/// column, change notifications for undo and refresh, comparison, cloning and validation.
	/// </summary>
	public partial class GTabConfig : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDragDropProperty, IDisposable, ITooltip
	{
		[DataMember(Name = "ColumnsFields")]
		private PHIObservableCollectionWpf<GTabItem> _ColumnsFields = new PHIObservableCollectionWpf<GTabItem>();

		private bool _EnableCheckColumn = false;

		private string _Owner;

		private GTabItem _SelectedItem = new GTabItem();

		private int _SelectedIndex = -1;

		private bool _IsCommonPropertyEqual = true;

		private bool _isMoving;

		private bool _garbagecollect = false;

		private bool _disposed = false;

#if false // repeat of GTabConfig.cs
		[Browsable(false)]
		public string TooltipTabConfig
		{
			get
			{
				if (!ProjectSettingsHandler.ShowTooltip)
				{
					return null;
				}
				return StringTable.PropertyGrid_Config_TabConfig;
			}
		}

		public bool InUndoRedo { get; set; } = false;

		public GTabConfig()
		{
			SetNotificationChanges(false);
		}

		public void SetNotificationChanges(bool subscribed)
		{
			_EnableCheckColumn = subscribed;
			// The changing handler on the collection is attached only when the check column is
			// off, matching the per-column wiring below.
			if (!_EnableCheckColumn)
			{
				_ColumnsFields.RegisterOnPropertyChanging(_ColumnsFields_OnPropertyChanging);
			}
			_ColumnsFields.RegisterOnCollectionChanged(_ColumnsFields_OnCollectionChanged);
			foreach (GTabItem columnsField in _ColumnsFields)
			{
				columnsField.SetNotificationChanges(_EnableCheckColumn);
				columnsField.RegisterOnPropertyChanged(ColumnsFields_OnPropertyChanged);
				if (!_EnableCheckColumn)
				{
					columnsField.RegisterOnPropertyChanging(ColumnsFields_OnPropertyChanging);
				}
			}
		}
#endif

		private void ColumnsFields_OnPropertyChanging(object? sender, PropertyChangingEventArgs args)
		{
			SetChanging("ColumnsFields");
		}

		private void ColumnsFields_OnPropertyChanged(object? sender, PropertyChangedEventArgs args)
		{
			SetChanged("ColumnsFields");
		}

		private void _ColumnsFields_OnPropertyChanging(object? sender, PropertyChangingEventArgs args)
		{
			SetChanging("ColumnsFields");
		}

		private void _ColumnsFields_OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
		{
			SetChanged("ColumnsFields");
			// Columns added later get the same wiring as those present at construction. Removed
			// columns are not unwired here.
			if (args.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (GTabItem item in args.NewItems)
				{
					item.SetNotificationChanges(_EnableCheckColumn);
					item.RegisterOnPropertyChanged(ColumnsFields_OnPropertyChanged);
					if (!_EnableCheckColumn)
					{
						item.RegisterOnPropertyChanging(ColumnsFields_OnPropertyChanging);
					}
				}
			}
			// AllowColumnConfig depends on the column count, so any collection change may flip it.
			SetChanged("AllowColumnConfig");
		}

#if false // repeat of GTabConfig.cs
		public string Owner
		{
			get
			{
				return _Owner;
			}
			set
			{
				_Owner = value;
			}
		}

		public bool IsColumnsFieldsEqual(PHIObservableCollectionWpf<GTabItem>? oFiels)
		{
			if (oFiels.Count != ColumnsFields.Count)
			{
				return false;
			}
			// The comparison is by position, so the same columns in another order are unequal:
			// [A,B] against [B,A] returns false.
			for (int i = 0; i < oFiels.Count; i++)
			{
				if (oFiels[i].CompareTo(ColumnsFields[i]) != 0)
				{
					return false;
				}
			}
			return true;
		}

		public PHIObservableCollectionWpf<GTabItem> ColumnsFields
		{
			get
			{
				return _ColumnsFields;
			}
			set
			{
				if (!IsColumnsFieldsEqual(value))
				{
					// During undo or redo the changing notification is skipped so the replay is
					// not recorded as a new undoable step.
					if (!InUndoRedo)
					{
						SetChanging("ColumnsFields");
					}
					_ColumnsFields = value;
					SetNotificationChanges(_EnableCheckColumn);
					SetChanged("ColumnsFields");
				}
			}
		}

		public void SetColumnsFields(PHIObservableCollectionWpf<GTabItem>? collection)
		{
			if (!IsColumnsFieldsEqual(collection))
			{
				SetChanging("ColumnsFields");
				// The existing collection instance is refilled rather than replaced, so handlers
				// attached to it stay in place.
				ColumnsFields.SetCollection(collection);
				SetChanged("ColumnsFields");
			}
		}

		public GTabItem SelectedItem
		{
			get
			{
				// The field starts as a new GTabItem, so this fallback applies only after it has
				// been set to null or cleared on dispose. It returns the first column, or null
				// when there are none.
				if (_SelectedItem == null)
				{
					if (ColumnsFields.Count <= 0)
					{
						return null;
					}
					return ColumnsFields[0];
				}
				return _SelectedItem;
			}
			set
			{
				// A null current value always counts as a change, and it is then overwritten
				// without calling Equals.
				if (_SelectedItem == null || !_SelectedItem.Equals(value))
				{
					_SelectedItem = value;
					SetChanged("SelectedItem");
				}
			}
		}

		public int SelectedIndex
		{
			get
			{
				return _SelectedIndex;
			}
			set
			{
				if (_SelectedIndex != value)
				{
					_SelectedIndex = value;
					SetChanged("SelectedIndex");
					// GroupBoxVisibility is derived from SelectedIndex and must be refreshed with
					// it.
					SetChanged("GroupBoxVisibility");
				}
			}
		}

		public Visibility GroupBoxVisibility
		{
			get
			{
				// An index of -1 means no column is selected, which hides the group box.
				if (SelectedIndex != -1)
				{
					return Visibility.Visible;
				}
				return Visibility.Hidden;
			}
		}

		public bool AllowColumnConfig
		{
			get
			{
				if (ColumnsFields.Count == 0)
				{
					return false;
				}
				return true;
			}
		}

		protected void SetChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		public event PropertyChangedEventHandler? PropertyChanged;

		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// While the application is being validated no handler is attached at all.
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			if (PropertyChanged != null)
			{
				// Any handler with the same method is removed first, whatever its target, so
				// registering again leaves one subscription per method instead of stacking
				// duplicates.
				Delegate[] invocationList = PropertyChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate val = invocationList[i];
					if (val.Method == handler.Method)
					{
						PropertyChanged -= (PropertyChangedEventHandler)val;
					}
				}
			}
			PropertyChanged += handler;
		}

		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
			{
				Delegate[] invocationList = PropertyChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate val = invocationList[i];
					if (val.Method == handler.Method)
					{
						PropertyChanged -= (PropertyChangedEventHandler)val;
					}
				}
			}
		}

		protected void SetChanging(string name)
		{
			if (PropertyChanging != null)
			{
				PropertyChanging(this, new PropertyChangingEventArgs(name));
			}
		}

		public event PropertyChangingEventHandler? PropertyChanging;

		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			// As with PropertyChanged: skipped during validation, and a handler with the same
			// method replaces any earlier one.
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			if (PropertyChanging != null)
			{
				Delegate[] invocationList = PropertyChanging.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate val = invocationList[i];
					if (val.Method == handler.Method)
					{
						PropertyChanging -= (PropertyChangingEventHandler)val;
					}
				}
			}
			PropertyChanging += handler;
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (PropertyChanging != null)
			{
				Delegate[] invocationList = PropertyChanging.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate val = invocationList[i];
					if (val.Method == handler.Method)
					{
						PropertyChanging -= (PropertyChangingEventHandler)val;
					}
				}
			}
		}

		public object Clone()
		{
			GTabConfig val = new GTabConfig();
			val.ColumnsFields = (PHIObservableCollectionWpf<GTabItem>)ColumnsFields.Clone();
			return val;
		}

		public int CompareTo(object? obj)
		{
			GTabConfig val = obj as GTabConfig;
			// Only 0 (same columns in the same order) or 1 is returned, so this gives equality,
			// not a sort order.
			if (val != null && val.IsColumnsFieldsEqual(ColumnsFields))
			{
				return 0;
			}
			return 1;
		}

		public void SetValue(object newValue, string propertyName)
		{
			GTabConfig val = newValue as GTabConfig;
			if (!(val == null))
			{
				SetColumnsFields(val.ColumnsFields);
			}
		}

		[Browsable(false)]
		public bool IsCommonPropertyEqual
		{
			get
			{
				return _IsCommonPropertyEqual;
			}
			set
			{
				if (_IsCommonPropertyEqual != value)
				{
					_IsCommonPropertyEqual = value;
					SetChanged("IsCommonPropertyEqual");
				}
			}
		}

		public virtual void CloneValidationEvents(object oTargetObject)
		{
		}

		[Browsable(false)]
		public bool HasError
		{
			get
			{
				foreach (GTabItem item in _ColumnsFields)
				{
					if (item.HasError)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			bool result = true;
			foreach (GTabItem item in _ColumnsFields)
			{
				// &= keeps going after a failure so that every column adds its errors to the list.
				result &= item.Validate("", ref errors, propertyName, objectName, fileName);
			}
			return result;
		}

		public void UpdateTooltip()
		{
			SetChanged("TooltipName");
		}

		public bool IsMoving
		{
			get
			{
				return _isMoving;
			}
			set
			{
				if (_isMoving != value)
				{
					_isMoving = value;
				}
			}
		}

		public event ItemMovingHandler ItemMoving;

		public void OnItemMoving()
		{
			// Changing notifications from the collection are held back while an item is being
			// moved, and are restored in OnItemMoved.
			_ColumnsFields.UnregisterOnPropertyChanging(_ColumnsFields_OnPropertyChanging);
			if (ItemMoving != null)
			{
				ItemMoving(this);
			}
		}

		public event ItemMovingHandler ItemMoved;

		public void OnItemMoved()
		{
			_ColumnsFields.RegisterOnPropertyChanging(_ColumnsFields_OnPropertyChanging);
			if (ItemMoved != null)
			{
				ItemMoved(this);
			}
		}

		public bool InGarbageCollect => _garbagecollect;

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose does nothing.
			if (_disposed)
			{
				return;
			}
			if (disposing)
			{
				// InGarbageCollect reads true only while this teardown runs.
				_garbagecollect = true;
				if (_ColumnsFields != null)
				{
					_ColumnsFields.UnregisterOnCollectionChanged(_ColumnsFields_OnCollectionChanged);
					_ColumnsFields.UnregisterOnPropertyChanging(_ColumnsFields_OnPropertyChanging);
					for (int i = 0; i < _ColumnsFields.Count; i++)
					{
						_ColumnsFields[i].UnregisterOnPropertyChanged(ColumnsFields_OnPropertyChanged);
						_ColumnsFields[i].UnregisterOnPropertyChanging(ColumnsFields_OnPropertyChanging);
						_ColumnsFields[i].Dispose();
						// Entries are set to null before Clear so the collection no longer holds
						// the disposed columns.
						_ColumnsFields[i] = null;
					}
					_ColumnsFields.Clear();
					_ColumnsFields = null;
				}
				_Owner = null;
				_SelectedItem = null;
				_garbagecollect = false;
			}
			_disposed = true;
		}
#endif
	}
}
