/*
 * Raises a watchdog alarm on a tag whose value stops changing within a set number of seconds.
 * Check compares the tag's current value with the last one seen; any change clears the alarm and
 * stores the value, which also resets the timestamp. TimeCheck raises the alarm once the time
 * since that timestamp exceeds the Time property, then restarts the window. The enable flag and
 * timeout are stored as tag properties placed after the base alarm's parameters, and are also read
 * and written through a StringLine in the order enable, then time.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Runtime.Serialization;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.Alarm
{
    [DataContract(Namespace = "Kernel.Alarm", Name = "WatchDogAlarm")]
    public class WatchDogAlarm : AbstractAlarm,IWatchDogAlarm
    {
		[DataMember(Name = "Time", Order = 5)]
		TagProperty time;
		[DataMember(Name = "IsEnabled", Order = 6)]
		TagProperty isEnabled;

		ITag parent;
		double? lastValue;
		TagProperty propLastValidValue;
		DateTime? dateLastValue;
		bool canPush = true;
		bool isDisposed;

		public ITag ParentTag {
			get { return parent; }
            set { parent = value; }
		}
		public WatchDogAlarm()
		{
			canPush = true;
		}

		public WatchDogAlarm(ITag tag, bool isEnabled)
			: base(tag)
		{
			canPush = true;

			if (isEnabled)
			{
				// The timeout property is created only when the alarm starts enabled. Otherwise it
				// stays null until initWatchDog or updateWatchDog creates it.
				time = new TagProperty(tag);
				time.Init(EnumTagType.Integer, base.NumParams);
			}
			propLastValidValue = new TagProperty(tag);
			propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 1));
			this.isEnabled = new TagProperty(tag);
			this.isEnabled.Init(EnumTagType.Boolean, (byte)(base.NumParams + 2));
			this.isEnabled.ValueBool = isEnabled;
			parent = tag;
		}

		public bool CanPush
        {
            get { return canPush; }
            set { canPush = value; }
        }        

		public override void initProperties(ITag tag)
		{
			base.initProperties(tag);
			parent = tag;
			// Seeding lastValue and the timestamp here means the first TimeCheck measures from
			// initialisation instead of returning early.
			lastValue = parent.Value.ValueReal;
			DateLastValue = DateTime.Now;
			initWatchDog(tag);
		}

		public override void SetTag(ITag tag)
		{
			if (parent == null)
				parent = tag;
			// Only properties not yet bound to a tag get this one, so earlier bindings are kept.
			if (isEnabled != null && isEnabled.Tag == null)
				isEnabled.Tag = tag;
			if(time != null && time.Tag == null)
				time.Tag = tag;
			base.SetTag(tag);
		}

		private void initWatchDog(ITag c)
		{
			if (time != null && time.Tag == null)
			{
				time.Index = base.NumParams;
				time.Tag = c;
			}
			if(isEnabled != null)
			{
				if (propLastValidValue == null && isEnabled.ValueBool)
				{
					propLastValidValue = new TagProperty(c);
					propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 1));
				}
				if (isEnabled.Tag == null)
				{
					isEnabled.Index = (byte)(base.NumParams + 2);
					isEnabled.Tag = c;
				}
				// For a numeric tag, the tag's own setting overrides any enable value already
				// stored, such as one restored by deserialisation.
				if (c is TagNumeric)
					isEnabled.ValueBool = ((TagNumeric)c).IsWatchDogAlarmEnabled;
				if (isEnabled.ValueBool)
				{
					if (time == null)
					{
						time = new TagProperty(c);
						time.Init(EnumTagType.Integer, base.NumParams);
					}
					if (propLastValidValue == null)
					{
						propLastValidValue = new TagProperty(c);
						propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 1));
					}
				}
			}
			AlarmType = AlarmFields.WatchDog;
		}

		/// <summary>
		/// When enabled, creates any missing properties and calls updateAlarm with the parent tag.
		/// When disabled, disposes and drops them and calls updateAlarm with null.
		/// </summary>
		public void updateWatchDog()
		{
			if (isEnabled.ValueBool)
			{
				if (time == null)
				{
					time = new TagProperty(parent);
					time.Init(EnumTagType.Integer, base.NumParams);
				}
				if (propLastValidValue == null)
				{
					propLastValidValue = new TagProperty(parent);
					propLastValidValue.Init(EnumTagType.Float, (byte)(base.NumParams + 1));
				}
				updateAlarm(parent, true);
			}
			else
			{
				if(time != null)
					time.Dispose();
				time = null;
				if (propLastValidValue != null)
				{
					propLastValidValue.Dispose();
					propLastValidValue = null;
				}
				updateAlarm(null, false);
			}
		}
		
		protected override void Deserialized(StreamingContext context)
		{
			base.Deserialized(context);
		}

		public override string Type
		{
			get { return "WatchDog"; }
		}

		public override void Check()
		{
			try
			{
				if(IsEnabled.ValueBool)
				{
					// With no stored value yet, the first reading is only recorded and raises
					// nothing.
					if (lastValue.HasValue)
					{
						if (parent != null)
						{
							double currentValue = parent.Value.ValueReal;
							// A change clears the alarm and stores the new value through
							// LastValue, which also restarts the TimeCheck window.
							if (currentValue != LastValue)
							{
								setAlarm(false, currentValue.ToString());
								LastValue = currentValue;
							}
						}
					}
					else if (parent != null)
						LastValue = parent.Value.ValueReal;
				}
			}
			catch (Exception e)
			{
				// Errors are logged and not rethrown, so a failing check does not stop the caller.
				RuntimeLogger.Log(MessageSeverity.error, RuntimeSource.Alarm, "WatchDogAlarm Check " + e.Message, e);
			}
		}
		public void TimeCheck()
		{
			var valueDate = DateLastValue;
			if (!valueDate.HasValue)
				return;

			if (!IsEnabled.ValueBool)
				return;
			var dTnow = DateTime.Now;
			var valueDrr = DateLastValue.Value;
			// DateTime ticks are 100 ns, so the timeout in seconds is multiplied by 10^7. Example:
			// Time = 5 gives 50,000,000 ticks, so a value unchanged for 6 s (60,000,000 ticks)
			// raises the alarm.
			if (dTnow.Ticks - valueDrr.Ticks > Time.ValueInt * Math.Pow(10, 7))
			{
				double? currentValue = null;
				if (lastValue.HasValue && parent != null)
					currentValue = parent.Value.ValueReal;
				setAlarm(true, currentValue.HasValue ? currentValue.ToString() : "");
				// Resetting the date means that while the value stays frozen, the alarm is raised
				// again after each full timeout.
				DateLastValue = DateTime.Now;
			}
		}

		double LastValue
		{
			get { return lastValue.GetValueOrDefault(); }
			// Every stored value is also mirrored to the last-valid-value property when it exists,
			// and the timestamp is stamped.
			set
			{
				lastValue = value;
				if(propLastValidValue != null)
					propLastValidValue.ValueReal = value;
				DateLastValue = DateTime.Now;
			}
		}

		DateTime? DateLastValue
		{
			get { return dateLastValue; }
			set { dateLastValue = value; }
		}

		public ITagProperty Time {
			get { return time; }
		}
		public ITagProperty PropLastValidValue {
			get { return propLastValidValue; }
		}
		public ITagProperty IsEnabled {
			get { return isEnabled; }
		}

		internal override byte NumParams {
			get {
				return (byte)(base.NumParams + 2); 
			}
		}

		internal override void GetParams(StringLine sl)
		{
			base.GetParams(sl);
			// The enable value comes first, then the timeout. An empty string is written when no
			// timeout exists, keeping column positions aligned with GetHeader.
			sl.Add(isEnabled.ValueString);
			sl.Add(time != null ? time.ValueString : string.Empty);
		}

		internal override void SetParams(StringLine sl, int offSet)
		{
			base.SetParams(sl, offSet);
			// The offset plus the base parameter count gives the enable column, and the column
			// after it holds the timeout. The timeout column is read only if the property exists.
			isEnabled.ValueString = sl.GetElement(offSet + base.NumParams);
			if (time != null)
				time.ValueString = sl.GetElement(offSet + base.NumParams + 1);
		}
        internal override void GetHeader(StringLine sl)
        {     
			base.GetHeader(sl);
			sl.Add(StringTable.FreezeWatchDogAlarm_Header_Enable);
			sl.Add(StringTable.FreezeWatchDogAlarm_Header_Time);
        }

		public override void Dispose(bool disposing)
		{
			// The isDisposed flag makes repeated Dispose calls do nothing.
			if (isDisposed)
				return;
			if (disposing)
			{
				if (isEnabled != null)
					isEnabled.Dispose();
				isEnabled = null;
				if (time != null)
					time.Dispose();
				time = null;
				if (propLastValidValue != null)
					propLastValidValue.Dispose();
				propLastValidValue = null;
				lastValue = null;
				dateLastValue = null;
				parent = null;
			}
			base.Dispose(disposing);
			isDisposed = true;
		}

        public override object Clone(object tag)
		{
            var clone = base.Clone(tag) as WatchDogAlarm;

            // The clone gets its own copies of the enable and timeout properties, each cloned with
            // the given tag.
            if (isEnabled != null) clone.isEnabled = isEnabled.Clone(tag) as TagProperty;
            if (time != null) clone.time = time.Clone(tag) as TagProperty;

			return clone;
		}
	}
}
