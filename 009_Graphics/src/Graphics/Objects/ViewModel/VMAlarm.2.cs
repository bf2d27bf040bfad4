using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Controls;
using System.ComponentModel;

using Graphics.Objects.Properties;
using ConfigSuite;
using ConfigSuite.ProjectSettings;

using Kernel.Tag;
using Kernel.Alarm;
using Kernel.Helpers;
using System.Globalization;


#pragma warning disable CS0067
#pragma warning disable CS0108


namespace Graphics.Objects.ViewModel
{
	public partial class VMAlarm : IAlarmEvent, IOrderedAlarmEvent, IExportToCsv, INotifyPropertyChanged, IComparable, IEquatable<VMAlarm>
	{
		private IAlarm _alarm;
#if false // repeat of VMAlarm.cs
        public IAlarm Alarm
        {
			get 
			{ 
				return this._alarm; 
			}
		}
#endif

		private GAlarmItem _alarmItem;
#if false // repeat of VMAlarm.cs
		public GAlarmItem AlarmItem
		{
			get 
			{ 
				return this._alarmItem; 
			}
		}
#endif

		private int _alarmType;
#if false // repeat of VMAlarm.cs
        public int AlarmTypeIndex
        {
			get 
			{ 
				return this._alarmType; 
			}
		}
#endif

		private IUserEvent _event;
#if false // repeat of VMAlarm.cs
		public IUserEvent Event
		{
			get 
			{ 
				return this._event; 
			}
		}
#endif

		private AlarmEnumeration _enumerationInfo;

#if false // repeat of VMAlarm.cs
		public string TypeAlarm
		{
			get
			{
                // For enumeration alarms, the type text comes from the tag's enumeration
                // configuration. The match is found by the name stored in the tag's Enum property
                // and cached after the first hit. Without a name, a match or a mapped value, the
                // plain Type text is returned.
                if ((AlarmType == AlarmFields.ENUMERATION))
                {
                    if (_enumerationInfo == null)
                    {
                        var tagEnum = ViewerTagManager.GetTagProperty(AlarmItem.TagFullName, tagProperty.Enum, false);
                        if (tagEnum != null)
                        {
                            string path = tagEnum.ValueString;
                            if (string.IsNullOrEmpty(path))
                                return Type;

                            // Every configured entry is deserialized until one matches by name.
                            // When nothing matches, the cache stays null and the search repeats on
                            // the next read.
                            foreach (var c in ConfigSuite.ProjectSettings.ProjectSettingsHandler.AlarmEnumerationConfig)
                            {
                                var oAssetTmp = AlarmEnumeration.Deserialize(c);
                                if ((oAssetTmp != null) && (oAssetTmp.Name == path))
                                {
                                    _enumerationInfo = oAssetTmp;
                                    break;
                                }
                            }
                        }
                    }

                    string type = AlarmsEditor.Util.AlarmsUtil.GetEnumerationType(_enumerationInfo, AlarmItem.TagValue);
                    if (type != null)
                        return type;
                    else
                        return Type;
                }

				return this.Type;
			}
		}
#endif

        private System.Timers.Timer TimerChanged;
		private GPropEditDateTime _alarmDates;

#if false // repeat of VMAlarm.cs
		public VMAlarm(GAlarmItem oAlarm, int iAlarmType, AlarmHandler handler, GPropEditDateTime alarmDates)
		{
			// The message is cloned so that filling in tag values edits this row's copy only, and
			// OriginalMessage keeps the template.
			_alarmItem = oAlarm;
			_alarmType = iAlarmType;
			if (this.OriginalMessage != null)
				_message = (ITagProperty)((ICloneable)this.OriginalMessage).Clone();
			initProperties(handler, alarmDates);
		}

        public VMAlarm(IAlarm oAlarm, AlarmHandler handler, GPropEditDateTime alarmDates)
		{
			_alarm = oAlarm;
			// A live alarm's own message is cloned when present. Rewrites then land on this row's
			// copy and the alarm's message keeps the template.
			if (oAlarm.Message != null)
				_message = (ITagProperty)((ICloneable)oAlarm.Message).Clone();
			else if (OriginalMessage != null)
				_message = (ITagProperty)((ICloneable)this.OriginalMessage).Clone();
			initProperties(handler,alarmDates);
		}

		public VMAlarm(IUserEvent oEvent, AlarmHandler handler, GPropEditDateTime alarmDates)
		{
			_event = oEvent;
			initProperties(handler, alarmDates);
		}

		/// <summary>
		/// Builds a sample row with fixed group, priority 0 and message text, stamped with the
		/// current time. The acknowledge time is set only for ONLINEACK and the return time only
		/// for OFFLINE.
		/// </summary>
		public VMAlarm(EnumAlarmState state, AlarmHandler handler, GPropEditDateTime alarmDates)
		{
			this._alarm = new LimitAlarm();
			if (_alarm.AlarmState != null)
			{
				_alarm.AlarmState.ValueInt = (int) state;
			}
			if (state == EnumAlarmState.ONLINEACK)
			{
				if (_alarm.AckTime != null)
				{
	                _alarm.AckTime.ValueDateTime = DateTime.Now;
				}
			}
			if (state == EnumAlarmState.OFFLINE)
			{
				if (_alarm.ReturnTime != null)
				{
	                _alarm.ReturnTime.ValueDateTime = DateTime.Now;
				}
			}
			if (_alarm.StartTime != null)
			{
                _alarm.StartTime.ValueDateTime = DateTime.Now;
			}
			if (_alarm.Group != null)
			{
				_alarm.Group.ValueString = "Group";
			}
			if (_alarm.Priority != null)
			{
                _alarm.Priority.ValueInt = 0;
			}
			if (_alarm.Message != null)
			{
				_alarm.Message.ValueString = "Alarm Message";
			}
			this.initProperties(handler, alarmDates);
		}

		public void Dispose()
		{
			this.Dispose(true);

			System.GC.SuppressFinalize(this);
		}
#endif

        private bool disposed = false;

#if false // repeat of VMAlarm.cs
		/// <summary>
		/// The timer is released first so no tick runs against fields that are being cleared. The
		/// second and later calls do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				if (TimerChanged != null)
				{
					TimerChanged.Dispose();
					TimerChanged = null;
				}

				if (_alarm != null)
				{
					((IDisposable)_alarm).Dispose();
					_alarm = null;
				}

				if (_alarmItem != null)
				{
					_alarmItem.Dispose();
					_alarmItem = null;
				}

				if (_event != null)
				{
					((IDisposable)_event).Dispose();
					_event = null;
				}

				// This runs last, removing any entry whose method matches the grid handler still
				// held by the event.
				UnregisterRemoveHandler(this.RemoveFromGrid);
			}

			disposed = true;
		}
#endif

		#region Events Handlers

#if false // repeat of VMAlarm.cs
		public delegate void        AlarmHandler(VMAlarm alarm);
		public event AlarmHandler   RemoveFromGrid;
#endif

		/// <summary>
		/// A null handler, or a source that is neither a historic alarm nor an event item, leaves
		/// the row without a removal handler, window or timer.
		/// </summary>
		private void initProperties(AlarmHandler handler, GPropEditDateTime alarmDates)
		{
			if (handler == null)
				return;

			if (!(Alarm is AlarmHistItem) && !(_event is EventItem))
				return;

			RegisterRemoveHandler(handler);

			_alarmDates = alarmDates;

			GAlarm oGAlarmTmp = handler.Target as GAlarm;

			if ((oGAlarmTmp != null) && (oGAlarmTmp.AlarmConfiguration != null) && (oGAlarmTmp.AlarmConfiguration.AlarmType.SelectedIndex == 2))
				return;

			// The one-second timer polls the row against the date window. Only historic alarms and
			// user events get here, and no timer is started when the owning GAlarm's configured
			// alarm type index is 2.
			TimerChanged = new System.Timers.Timer(1000);
			TimerChanged.Elapsed += new System.Timers.ElapsedEventHandler(TimerChanged_Elapsed);
			TimerChanged.Start();
		}

		/// <summary>
		/// Stops the timer first so a slow check cannot overlap the next tick. It restarts at the
		/// end only if the row was not removed.
		/// </summary>
		private void TimerChanged_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (TimerChanged != null)
			{
				TimerChanged.Stop();
			}

			DateTime? startDate = _alarmDates.StartDate;
			if (startDate.HasValue)
			{
				DateTime? endDate = _alarmDates.EndDate;
				// Rows are removed only when both bounds are set and the window is not absolute.
				// An absolute window leaves every row in place.
				if (endDate.HasValue && !_alarmDates.IsAbsolut)
				{
					// Both bounds are exclusive. A row whose OrderTime equals the start or the end
					// is removed too. For a window of 08:00 to 16:00, a row at 08:00 goes and a
					// row at 08:01 stays.
					if ((this.OrderTime <= startDate.Value) || (this.OrderTime >= endDate.Value))
					{
						if (RemoveFromGrid != null)
						{
							// The handler runs before it is unregistered and the timer is
							// disposed, so the grid sees the row while it still holds its data.
							// After the return the timer is gone and the row is never checked
							// again.
							RemoveFromGrid(this);
							UnregisterRemoveHandler(RemoveFromGrid);
						}
						if (TimerChanged != null)
						{
							TimerChanged.Dispose();
							TimerChanged = null;
						}
						return;
					}
				}
			}

			if (TimerChanged != null)
			{
				TimerChanged.Start();
			}
		}
	
		/// <summary>
		/// Any earlier registration with the same method is removed before adding. This keeps at
		/// most one copy of this handler, so the grid is not asked twice to remove the row.
		/// </summary>
		private void RegisterRemoveHandler(AlarmHandler handler)
		{
			if (RemoveFromGrid != null)
			{
				UnregisterRemoveHandler(handler);
			}
			this.RemoveFromGrid += handler;
		}
	
		/// <summary>
		/// Entries are matched by method only, not by target. A handler of the same method on
		/// another instance also counts as a match.
		/// </summary>
		private void UnregisterRemoveHandler(AlarmHandler handler)
		{
			if (RemoveFromGrid == null)
				return;
		
			Delegate[] invocationList = RemoveFromGrid.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				if (invocationList[i].Method == handler.Method)
				{
					this.RemoveFromGrid -= handler;
				}
			}
		}

#if false // repeat of VMAlarm.cs
        /// <summary>
        /// Each field is read from the alarm item first, then the live or historic alarm, then the
        /// event. The first source present wins.
        /// </summary>
        public ITagProperty Priority
        {
            get
            {
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "Priority");
                }
                if (Alarm != null)
                {
                    return Alarm.Priority;
                }
                if (Event != null)
                {
                    return Event.Priority;
                }
                return null;
            }
        }
#endif

        private ITagProperty _message;

#if false // repeat of VMAlarm.cs
		public ITagProperty OriginalMessage
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "Message");
                }
                if (Alarm != null)
                {
                    return Alarm.Message;
                }
                if (Event != null)
                {
                    return Event.Message;
                }
                return null;
            }
		}

		public ITagProperty Group
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "Group");
                }
                if (Alarm != null)
                {
                    return Alarm.Group;
                }
                if (Event != null)
                {
                    return Event.Group;
                }
                return null;
			}
		}

		public ITagProperty StartTime
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "StartTime");
                }
                if (Alarm != null)
                {
                    return Alarm.StartTime;
                }
                return null;
			}
		}

		public ITagProperty ReturnTime
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "ReturnTime");
                }
                if (Alarm != null)
                {
                    return Alarm.ReturnTime;
                }
                return null;
			}
		}

		public ITagProperty AckTime
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "AckTime");
                }
                if (Alarm != null)
                {
                    return Alarm.AckTime;
                }
                return null;
			}
		}

		public ITagProperty AlarmState
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "State");
                }
                if (Alarm != null)
                {
                    return Alarm.AlarmState;
                }
                return null;
			}
		}

		public ITagProperty LastAlarmState
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "LastState");
                }
                if (Alarm != null)
                {
                    return Alarm.LastAlarmState;
                }
                return null;
			}
		}

		public ITagProperty Ack
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.GetAlarmProperty(AlarmTypeIndex, "Ack");
                }
                if (Alarm != null)
                {
                    return Alarm.Ack;
                }
                return null;
            }
		}



		public string Type
		{
			get
			{   
                if (AlarmItem != null)
                {
                    return Enum.Format(typeof(AlarmFields), this.AlarmType, "g");
                }
                if (Alarm != null)
                {
                    return Alarm.Type;
                }
                return null;
			}
		}

        public bool IsEnumeration
        {
            get 
            {
                return (AlarmType == AlarmFields.ENUMERATION);
            }
        }

		public string TagName
		{
			get
			{
                string strTmp = null;

                if (AlarmItem != null)
                {
                    strTmp = AlarmItem.TagName;
                }
                else if (Alarm != null)
                {
					strTmp = this.Alarm.TagName;
                }

                // A leading '@' reference marker is stripped for display. Only one character is
                // removed.
                if (!string.IsNullOrEmpty(strTmp))
                {
                    if (strTmp.StartsWith('@'))
                    {
                        strTmp = strTmp.Substring(1);
                    }
                    return strTmp;
                }

				return strTmp;
			}
		}
#endif

		private string _originalName;
#if false // repeat of VMAlarm.cs
		public string OriginalName
		{
			get
			{
                if (AlarmItem != null)
                {
					return AlarmItem.OriginalName;
                }

                // Without an alarm item, the name set through the setter is used. An unset name
                // reads as an empty string, never null.
                if (!string.IsNullOrEmpty(_originalName))
                {
					return _originalName;
                }

				return "";
			}
			set
			{
				_originalName = value;
			}
		}

		public string TagDescription
		{
			get
			{
                if (AlarmItem != null)
                {
                    return AlarmItem.TagDescription;
                }
                if (Alarm != null)
                {
					return Alarm.TagDescription;
                }
                return null;
            }
		}

        public string Commentary
        {
            get
            {
                if (AlarmItem != null)
                {
                    // The commentary shows only once the alarm is acknowledged, either ONLINEACK
                    // or TOTALACK. Otherwise it is an empty string.
                    if ((AlarmStateEnum == EnumAlarmState.ONLINEACK) || (AlarmStateEnum == EnumAlarmState.TOTALACK))
                    {
                        return AlarmItem.AckCommentary;
                    }
                    return "";
                }
                if ((Alarm != null) && ((Alarm.AlarmStateEnum == EnumAlarmState.ONLINEACK) || (Alarm.AlarmStateEnum == EnumAlarmState.TOTALACK)))
                {
                    return Alarm.Commentary;
                }
                return "";
            }
        }
		public string TagValue
		{
			get
			{
				if (AlarmItem != null)
				{
					return AlarmItem.TagValue;
				}
				if (Alarm != null)
				{
					return Alarm.TagValue;
				}
				return "";
			}
			set
			{
				if (AlarmItem != null)
				{
					AlarmItem.TagValue = value;
				}
				else if (Alarm != null)
				{
                    Alarm.TagValue = value;
				}
				NotifyPropertyChanged("TagValue");
			}
		}

		public AlarmFields AlarmType
		{
			get
			{
                if (AlarmItem != null)
                {
                    // For alarm items the type comes from the index given at construction, cast to
                    // AlarmFields.
                    return (AlarmFields)((System.Enum.ToObject(typeof(AlarmFields), AlarmTypeIndex)));
                }
                if (Alarm != null)
                {
                    return Alarm.AlarmType;
                }
                return default(AlarmFields);
			}
			set
			{
			}
		}

		public DateTime? StartTimeDate
		{
			get
			{
				if (Alarm != null)
				{
					// DateTime.MinValue marks a missing start time for live alarms. Any other
					// value is converted with TimeZoneHelper. Values from an alarm item are
					// returned unconverted.
					return (DateTime?)((Alarm.StartTimeDate == DateTime.MinValue) ? null : new DateTime?(TimeZoneHelper.GetDateFromTimeZone(this.Alarm.StartTimeDate)));
				}
				if (AlarmItem == null)
				{
					return null;
				}
				if ((this.StartTime != null) && (this.StartTime.ValueDateTime != default(DateTime)))
				{
					return new DateTime?(this.StartTime.ValueDateTime);
				}
				return null;
			}
			set
			{
				if (AlarmItem != null)
				{
					if (StartTime != null)
					{
						StartTime.ValueDateTime = value.Value;
                    }
                    return;
				}
				if (Alarm != null)
				{
					Alarm.StartTimeDate = value.Value;
				}
			}
		}

        public DateTime? ReturnTimeDate
        {
            get
            {
                if (Alarm != null)
                {
                    // DateTime.MinValue counts as no return time, as does null.
                    if ((Alarm.ReturnTimeDate != null) && (Alarm.ReturnTimeDate.Value != DateTime.MinValue))
                    {
                        return TimeZoneHelper.GetDateFromTimeZone(Alarm.ReturnTimeDate.Value);
                    }
                    return null;
                }
                if (AlarmItem == null)
                {
                    return null;
                }
                if ((ReturnTime == null) || (ReturnTime.ValueDateTime == default(DateTime)))
                {
                    return null;
                }
                return ReturnTime.ValueDateTime;
            }
            set
            {
                if (AlarmItem != null)
                {
                    if (ReturnTime != null)
                    {
                        ReturnTime.ValueDateTime = value.Value;
                    }
                    return;
                }
                if (Alarm != null)
                {
                    Alarm.ReturnTimeDate = value.Value;
                }
            }
        }

        public DateTime? AckTimeDate
        {
            get
            {
                if (Alarm != null)
                {
                    // Only the date part is compared, so any time on the MinValue day counts as
                    // not acknowledged.
                    if ((Alarm.AckTimeDate != null) && (Alarm.AckTimeDate.Value.Date != DateTime.MinValue.Date))
                    {
                        return TimeZoneHelper.GetDateFromTimeZone(Alarm.AckTimeDate.Value);
                    }
                    return null;
                }
                if (AlarmItem == null)
                {
                    return null;
                }
                if ((AckTime == null) || (AckTime.ValueDateTime == default(DateTime)))
                {
                    return null;
                }
                return AckTime.ValueDateTime;
            }
            set
            {
                if (AlarmItem != null)
                {
                    if (AckTime != null)
                    {
                        AckTime.ValueDateTime = value.Value;
                    }
                }
                else if (Alarm != null)
                {
                    Alarm.AckTimeDate = value.Value;
                }
            }
        }

        /// <summary>
        /// A missing priority property reads as 0.
        /// </summary>
        public int PriorityInt
        {
            get
            {
                if (AlarmItem != null)
                {
                    if (Priority != null)
                    {
                        return Priority.ValueInt;
                    }
                    return 0;
                }
                if (Alarm != null)
                {
                    return Alarm.PriorityInt;
                }
                if (Event != null)
                {
                    return Event.PriorityInt;
                }
                return 0;
            }
            set
            {
                if (AlarmItem != null)
                {
                    if (Priority != null)
                    {
                        Priority.ValueInt = value;
                    }
                }
                else if (Alarm != null)
                {
                    Alarm.PriorityInt = value;
                }
                else if (Event != null)
                {
                    Event.PriorityInt = value;
                }
            }
        }

		public ITagProperty Message
		{
			get
			{
				return this._message;
			}
		}

		public string MessageString
		{
			get
			{
                if (AlarmItem != null)
                {
                    if (Message != null)
                    {
                        return Message.ValueString;
                    }
                    return "";
                }
                if (Alarm != null)
                {
                    return Alarm.MessageString;
                }
                if (Event != null)
                {
                    return Event.MessageString;
                }
                return "";
			}
			set
			{
                if (AlarmItem != null)
                {
                    if (Message != null)
                    {
                        Message.ValueString = value;
                    }
                }
                else if (Alarm != null)
                {
                	Alarm.MessageString = value;
                }
                else if (Event != null)
                {
                	Event.MessageString = value;
                }
			}
		}

		public string GroupString
		{
			get
			{
                if (AlarmItem != null)
                {
                    if (Group != null)
                    {
                        return Group.ValueString;
                    }
                    return "";
                }
                if (Alarm != null)
                {
                    return Alarm.GroupString;
                }
                if (Event != null)
                {
					return Event.GroupString;
                }
                return "";
            }
			set
			{
                if (AlarmItem != null)
                {
                    if (Group != null)
                    {
                        Group.ValueString = value;
                    }
                }
                else if (Alarm != null)
                {
                    Alarm.GroupString = value;
                }
                else if (Event != null)
                {
                    Event.GroupString = value;
                }
			}
		}

		public EnumAlarmState AlarmStateEnum
		{
			get
			{
                if (AlarmItem != null)
                {
                    if (AlarmState != null)
                    {
                        return (EnumAlarmState)AlarmState.ValueInt;
                    }
                    return default(EnumAlarmState);
                }
                if (Alarm != null)
                {
                    return Alarm.AlarmStateEnum;
                }
                return default(EnumAlarmState);
			}
			set
			{
				if (AlarmItem != null)
				{
					if (AlarmState != null)
					{
						AlarmState.ValueInt = (int)value;
					}
                    return;
				}
				if (Alarm != null)
				{
					Alarm.AlarmStateEnum = value;
				}
			}
		}

		public EnumAlarmState LastAlarmStateEnum
		{
			get
			{
                if (AlarmItem != null)
                {
                    if (LastAlarmState != null)
                    {
                        return (EnumAlarmState)LastAlarmState.ValueInt;
                    }
                    return default(EnumAlarmState);
                }
                if (Alarm != null)
                {
                    return Alarm.LastAlarmStateEnum;
                }
                return default(EnumAlarmState);
			}
			set
			{
				if (AlarmItem != null)
				{
					if (LastAlarmState != null)
					{
						LastAlarmState.ValueInt = (int)value;
					}
				}
				else
				{
					if (Alarm != null)
					{
						Alarm.LastAlarmStateEnum = value;
					}
				}
			}
		}

		/// <summary>
		/// Only alarm items can be acknowledged here. The commentary is always stored. The Ack flag
		/// is flipped only in the ONLINE or OFFLINE state, so already acknowledged alarms are not
		/// toggled back.
		/// </summary>
		public void doAck(string commentary)
		{
			if (AlarmItem == null)
				return;

			AlarmItem.AckCommentary = commentary;

			// The raw state property is read first. The enum getter is only a fallback when that
			// property is absent.
			EnumAlarmState alarmState = (this.AlarmState != null) ? (EnumAlarmState)this.AlarmState.ValueInt : this.AlarmStateEnum;
			if ((alarmState == EnumAlarmState.ONLINE) || (alarmState == EnumAlarmState.OFFLINE))
			{
				if (this.Ack != null)
				{
					this.Ack.ValueBool = !this.Ack.ValueBool;
				}
			}
		}

		public object Clone()
		{
			return null;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// An empty name refreshes the message and raises every bound property. A known name raises
		/// only that property and its derived string or date form. Other names raise nothing.
		/// </summary>
		public void updateProperties(string propertyName = "")
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				this.UpdateMessageTagValue(false);
				NotifyPropertyChanged("TagName");
				NotifyPropertyChanged("TagValue");
				NotifyPropertyChanged("TagDescription");
				NotifyPropertyChanged("TagValue");
				NotifyPropertyChanged("Type");
				NotifyPropertyChanged("TypeAlarm");
				NotifyPropertyChanged("Ack");
				NotifyPropertyChanged("EventTime");
				NotifyPropertyChanged("Group");
				NotifyPropertyChanged("GroupString");
				NotifyPropertyChanged("AlarmState");
				NotifyPropertyChanged("AlarmStateEnum");
				NotifyPropertyChanged("LastAlarmState");
				NotifyPropertyChanged("LastAlarmStateEnum");
				NotifyPropertyChanged("Message");
				NotifyPropertyChanged("MessageString");
				NotifyPropertyChanged("Priority");
				NotifyPropertyChanged("PriorityInt");
				NotifyPropertyChanged("StartTime");
				NotifyPropertyChanged("StartTimeDate");
				NotifyPropertyChanged("ReturnTime");
				NotifyPropertyChanged("ReturnTimeDate");
				NotifyPropertyChanged("AckTime");
				NotifyPropertyChanged("AckTimeDate");
				NotifyPropertyChanged("Commentary");
			}
			else
			{
				if (propertyName == "Group")
				{
					NotifyPropertyChanged("Group");
					NotifyPropertyChanged("GroupString");
				}
				else
				{
					if (propertyName == "StartTime")
					{
	                    NotifyPropertyChanged("StartTime");
						NotifyPropertyChanged("StartTimeDate");
	                }
					else
					{
						if (propertyName == "ReturnTime")
						{
                            NotifyPropertyChanged("ReturnTime");
							NotifyPropertyChanged("ReturnTimeDate");
                        }
						else
						{
							if (propertyName == "AckTime")
							{
		                        NotifyPropertyChanged("AckTime");
								NotifyPropertyChanged("AckTimeDate");
		                    }
							else
							{
								if (propertyName == "Ack")
								{
									NotifyPropertyChanged("Ack");
								}
							}
						}
					}
				}
			}
        }

        /// <summary>
        /// Rebuilds the shown message from the original text, so repeated calls do not stack
        /// replacements. Nothing changes when the text is empty or, after '#' expansion, holds no
        /// '@'.
        /// </summary>
        public void UpdateMessageTagValue(bool reset = false)
        {
            string text2;
            if (this.OriginalMessage != null)
            {
                text2 = this.OriginalMessage.ValueString;
            }
            else
            {
                text2 = this.MessageString;
            }

            if (string.IsNullOrEmpty(text2))
            {
                return;
            }

            if (text2.Contains('#'))
            {
                // A '#' is shorthand for this row's tag. OriginalName is used unless it also
                // starts with '#', and then TagName is used instead. The name gets an '@' prefix
                // and a trailing dot. For example, "#Value" on tag Pump1 becomes "@Pump1.Value".
                string tagname = OriginalName;
                if (tagname.StartsWith('#'))
                {
                    tagname = TagName;
                }
                if (!tagname.StartsWith('@'))
                {
                    tagname = "@" + tagname;
                }

                text2 = text2.Replace('#'.ToString(), tagname + ".");
            }

            if (!text2.Contains('@'))
            {
                return;
            }

            // With reset set, the '@' references stay as names and are not replaced by live tag
            // values.
            if (!reset)
            {
                text2 = Kernel.Tag.TagManager.ChangeTagsNameToValue(text2);
            }

            // The result goes to the per-row message copy when one exists, so the source's
            // original text is kept for the next rebuild.
            if (Message != null)
            {
                Message.ValueString = text2;
            }
            else if (Alarm != null)
            {
                Alarm.MessageString = text2;
            }
        }
#endif

		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged == null)
				return;
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

#if false // repeat of VMAlarm.cs
		/// <summary>
		/// Returns 0 only for the same instance, or for this row's own item or event reference.
		/// Everything else compares as 1, so this does not give an ordering.
		/// </summary>
		public int CompareTo(object obj)
		{
            if ((obj is VMAlarm) && (obj == this))
            {
                return 0;
            }

			if ((obj is GAlarmItem) && (obj == AlarmItem))
            {
				return 0;
			}

            if ((obj is IUserEvent ) && (obj == Event))
            {
                return 0;
            }

            return 1;
		}

		/// <summary>
		/// The row's sort key is the latest of start, return and acknowledge time. For example,
		/// start 10:00, ack 10:03 and return 10:05 give 10:05. Events use EventTime. With no time
		/// at all the key is DateTime.MinValue, which also drives the window check.
		/// </summary>
		public DateTime OrderTime
		{
			get
			{
				DateTime result = DateTime.MinValue;
				DateTime? dateTime;
				if ((AlarmItem != null) || (Alarm != null))
				{
					dateTime = StartTimeDate;
					if (dateTime != null)
					{
						result = dateTime.Value;
					}
					dateTime = ReturnTimeDate;
					if ((dateTime != null) && (dateTime.Value > result))
					{
						result = dateTime.Value;
					}
					dateTime = AckTimeDate;
					if ((dateTime != null) && (dateTime.Value > result))
					{
						result = dateTime.Value;
					}
					return result;
				}
				if (Event != null)
				{
					dateTime = this.EventTime;
					if (dateTime != null)
					{
						result = dateTime.Value;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Only the start time counts here, so later return or acknowledge times do not move an
		/// online row.
		/// </summary>
		public DateTime OnlineOrderTime
		{
			get
			{
				DateTime result = DateTime.MinValue;
				DateTime? dateTime = this.StartTimeDate;
				if (dateTime != null)
				{
					result = dateTime.Value;
				}
				return result;
			}
		}

        /// <summary>
        /// Builds one field per header in header order. Unknown headers give an empty string, and a
        /// null list gives an empty array.
        /// </summary>
        public object[] ConvertToCsvLineFields(List<string> lHeaders)
        {
            if (lHeaders == null)
                return (new object[0]);

            object[] lRet = new object[lHeaders.Count];
            for (int i = 0; i < lHeaders.Count; i++)
            {
                string tmp = lHeaders[i];
                if (tmp == "TAGNAME")
                {
                    lRet[i] = this.TagName;
                }
                else if (tmp == "MESSAGE")
                {
                    lRet[i] = this.MessageString;
                }
                else if (tmp == "PRIORITY")
                {
                    lRet[i] = this.PriorityInt;
                }
                else if (tmp == "GROUP")
                {
                    lRet[i] = this.GroupString;

                }
                else if (tmp == "STARTTIME")
                {
					// Times are written with the project's historic format and the invariant
					// culture, so the output does not depend on the machine's locale. A missing
					// time becomes an empty field.
					string st = this.StartTimeDate.HasValue ? this.StartTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    lRet[i] = st;
                }
                else if (tmp == "RETURNTIME")
                {
					string rt = this.ReturnTimeDate.HasValue ? this.ReturnTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";						
                    lRet[i] = rt;
                }
                else if (tmp == "ACKTIME")
                {
					string at = this.AckTimeDate.HasValue ? this.AckTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    lRet[i] = at;
                }
                else if (tmp == "TYPE")
                {
                    lRet[i] = this.AlarmType;
                }
                else if (tmp == "EVENTTIME")
                {
					string et = this.EventTime.HasValue ? this.EventTime.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                    lRet[i] = et;
                }
                else if (tmp == "TAGVALUE")
                {
                    lRet[i] = this.TagValue;
                }
				else if (tmp == "TAGDESCRIPTION")
				{
					lRet[i] = this.TagDescription;
				}
				else if (tmp == "COMMENTARY")
				{
					lRet[i] = this.Commentary;
				}
				else if (tmp == "STATE")
				{
					lRet[i] = this.AlarmStateEnum;
				}
				else
                {
                    lRet[i] = "";
                }
            }
            return (lRet);
        }

        public void RegisterOnChanged(PropertyChangedAlarmHandler handler)
        { 
        }

        public void UnregisterOnChanged(PropertyChangedAlarmHandler handler)
        { 
        }

        /// <summary>
        /// Only events have an event time. It is converted with TimeZoneHelper on every read.
        /// </summary>
        public DateTime? EventTime
        {
            get
            {
                if (_event == null)
                {
                    return null;
                }

                return (DateTime?)(Kernel.Helpers.TimeZoneHelper.GetDateFromTimeZone(_event.EventTime));
            }
            set
            {
                if (_event != null)
                {
                    _event.EventTime = value.Value;
                }
            }
        }

        /// <summary>
        /// Equality is by shown content: tag, type, texts, priority, states and all times. Two rows
        /// from different sources can therefore be equal.
        /// </summary>
        public bool Equals(VMAlarm other)
        {
            if (TagName != other.TagName) return false;
            if (TagValue != other.TagValue) return false;
            if (TagDescription != other.TagDescription) return false;
            if (Type != other.Type) return false;
            if (GroupString != other.GroupString) return false;
            if (MessageString != other.MessageString) return false;
            if (PriorityInt != other.PriorityInt) return false;
            if (AlarmStateEnum != other.AlarmStateEnum) return false;
            if (LastAlarmStateEnum != other.LastAlarmStateEnum) return false;

            if (this.StartTimeDate != other.StartTimeDate) return false;
            if (this.ReturnTimeDate != other.ReturnTimeDate) return false;
            if (this.AckTimeDate != other.AckTimeDate) return false;
            if (this.EventTime != other.EventTime) return false;

            if (Commentary != other.Commentary) return false;

            return true;
        }
#endif
	}

}
