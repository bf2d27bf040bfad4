/*
 * A boolean tag that can carry two optional alarms: one watches for the true value and one for the
 * false value. Each alarm's ten fields are exposed as numbered tag properties, 94–103 for the true
 * alarm and 104–113 for the false alarm, and index 114 holds a computed "alarm active" flag. The
 * serialization hooks, the constructor and Clone attach the alarms to the tag and register those
 * properties. The enable setters create or dispose an alarm and add or remove its properties.
 * Value checks run each enabled alarm and then recompute index 114. Parameter export and import
 * place the alarm parameters after the base ones, true alarm first.
 */
using ConfigSuite;
using RuntimeConfiguration = ConfigSuite.RuntimeConfiguration;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;

using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Kernel.Tag
{
	/// <summary>
	/// Boolean Tag class inherited from AbstractTag
	/// defines methods and properties specific for BOOL tag
	/// </summary>
	[DataContract(Name = "BooleanTag", Namespace = "Kernel.Tag")]
	public class TagBool : AbstractTag, ITagBool
	{
		#region Optional params

		/// <summary>
		/// Alarm for the true value. It is null when not configured, and Serializing creates a
		/// disabled one before writing.
		/// </summary>
		[DataMember(Name = "BooleanAlarm", Order = 19)]
		private BooleanAlarm boolAlarmTrue = null;
		[DataMember(Name = "BooleanAlarmFalse", Order = 20)]
		private BooleanAlarm boolAlarmFalse = null;
		/// <summary>
		/// Index 114. It is created in SetInit, and its changing handler only accepts the value
		/// ComputeAlarmActive yields.
		/// </summary>
		private ITagProperty propAlarmActive;
		private bool disposed;

		#endregion

		#region constructor
		
		/// <summary>
		/// Passing true runs SetInit now. With the parameterless constructor, property 114 is
		/// registered later, by Deserialized or Clone.
		/// </summary>
		public TagBool(bool bInit)
			: base(bInit)
		{
			if (bInit)
			{
				SetInit();
			}
		}

		public TagBool()
			: base(false)
		{
		}

		/// <summary>
		/// Both alarms are created disabled (third argument false) if missing, so the serialized
		/// form always carries both alarm members.
		/// </summary>
		protected override void Serializing(StreamingContext context)
		{
			base.Serializing(context);
			if (boolAlarmTrue == null)
			{
				boolAlarmTrue = new BooleanAlarm(this, AlarmFields.True, false);
			}
			if (boolAlarmFalse == null)
			{
				boolAlarmFalse = new BooleanAlarm(this, AlarmFields.False, false);
			}
			if (!RuntimeConfiguration.Program.IsRuntime)
			{
				InitOptional(null);
			}
		}

		/// <summary>
		/// SetInit rebinds the deserialized alarms to this tag and registers property 114. Only in
		/// runtime mode are the alarm field properties added here, while Serializing adds them only
		/// outside runtime mode.
		/// </summary>
		protected override void Deserialized(StreamingContext context)
		{
			base.Deserialized(context);
			SetInit();
			if (RuntimeConfiguration.Program.IsRuntime)
			{
				InitOptional(null);
			}
		}

		/// <summary>
		/// A null alarm selects both alarms, and otherwise only the one that is the same instance
		/// is handled. The false alarm's indexes are the true alarm's plus ten, for example Message
		/// is 95 versus 105. Enabled alarms also get initProperties.
		/// </summary>
		public void InitOptional(IAlarm alarm)
		{
			if ((boolAlarmTrue != null) && ((boolAlarmTrue == alarm) || (alarm == null)))
			{
				AddProperty(94, boolAlarmTrue.IsEnabled);
				AddProperty(95, boolAlarmTrue.Message);
				AddProperty(96, boolAlarmTrue.Priority);
				AddProperty(97, boolAlarmTrue.AlarmState);
				AddProperty(98, boolAlarmTrue.LastAlarmState);
				AddProperty(99, boolAlarmTrue.Ack);
				AddProperty(100, boolAlarmTrue.StartTime);
				AddProperty(101, boolAlarmTrue.ReturnTime);
				AddProperty(102, boolAlarmTrue.AckTime);
				AddProperty(103, boolAlarmTrue.Group);
				if (boolAlarmTrue.IsEnabled.ValueBool)
				{
					boolAlarmTrue.initProperties(this);
				}
			}
			if ((boolAlarmFalse != null) && ((boolAlarmFalse == alarm) || (alarm == null)))
			{
				AddProperty(104, boolAlarmFalse.IsEnabled);
				AddProperty(105, boolAlarmFalse.Message);
				AddProperty(106, boolAlarmFalse.Priority);
				AddProperty(107, boolAlarmFalse.AlarmState);
				AddProperty(108, boolAlarmFalse.LastAlarmState);
				AddProperty(109, boolAlarmFalse.Ack);
				AddProperty(110, boolAlarmFalse.StartTime);
				AddProperty(111, boolAlarmFalse.ReturnTime);
				AddProperty(112, boolAlarmFalse.AckTime);
				AddProperty(113, boolAlarmFalse.Group);
				if (boolAlarmFalse.IsEnabled.ValueBool)
				{
					boolAlarmFalse.initProperties(this);
				}
			}
		}

		/// <summary>
		/// Removes the ten properties InitOptional added for the matching alarm. Only one branch
		/// runs, true alarm first.
		/// </summary>
		private void RemoveOptional(IAlarm alarm)
		{
			if (boolAlarmTrue == alarm)
			{
				RemoveProperty(94, boolAlarmTrue.IsEnabled);
				RemoveProperty(95, boolAlarmTrue.Message);
				RemoveProperty(96, boolAlarmTrue.Priority);
				RemoveProperty(97, boolAlarmTrue.AlarmState);
				RemoveProperty(98, boolAlarmTrue.LastAlarmState);
				RemoveProperty(99, boolAlarmTrue.Ack);
				RemoveProperty(100, boolAlarmTrue.StartTime);
				RemoveProperty(101, boolAlarmTrue.ReturnTime);
				RemoveProperty(102, boolAlarmTrue.AckTime);
				RemoveProperty(103, boolAlarmTrue.Group);
			}
			else if (boolAlarmFalse == alarm)
			{
				RemoveProperty(104, boolAlarmFalse.IsEnabled);
				RemoveProperty(105, boolAlarmFalse.Message);
				RemoveProperty(106, boolAlarmFalse.Priority);
				RemoveProperty(107, boolAlarmFalse.AlarmState);
				RemoveProperty(108, boolAlarmFalse.LastAlarmState);
				RemoveProperty(109, boolAlarmFalse.Ack);
				RemoveProperty(110, boolAlarmFalse.StartTime);
				RemoveProperty(111, boolAlarmFalse.ReturnTime);
				RemoveProperty(112, boolAlarmFalse.AckTime);
				RemoveProperty(113, boolAlarmFalse.Group);
			}
		}

		/// <summary>
		/// Same selection rule as InitOptional. It refreshes nine fields per alarm, but not
		/// IsEnabled (94/104).
		/// </summary>
		public void UpdatePropertiesAlarm(IAlarm alarm)
		{
			if ((boolAlarmTrue != null) && ((boolAlarmTrue == alarm) || (alarm == null)))
			{
				UpdateProperty(boolAlarmTrue.Message, 95);
				UpdateProperty(boolAlarmTrue.Priority, 96);
				UpdateProperty(boolAlarmTrue.AlarmState, 97);
				UpdateProperty(boolAlarmTrue.LastAlarmState, 98);
				UpdateProperty(boolAlarmTrue.Ack, 99);
				UpdateProperty(boolAlarmTrue.StartTime, 100);
				UpdateProperty(boolAlarmTrue.ReturnTime, 101);
				UpdateProperty(boolAlarmTrue.AckTime, 102);
				UpdateProperty(boolAlarmTrue.Group, 103);
			}
			if ((boolAlarmFalse != null) && ((boolAlarmFalse == alarm) || (alarm == null)))
			{
				UpdateProperty(boolAlarmFalse.Message, 105);
				UpdateProperty(boolAlarmFalse.Priority, 106);
				UpdateProperty(boolAlarmFalse.AlarmState, 107);
				UpdateProperty(boolAlarmFalse.LastAlarmState, 108);
				UpdateProperty(boolAlarmFalse.Ack, 109);
				UpdateProperty(boolAlarmFalse.StartTime, 110);
				UpdateProperty(boolAlarmFalse.ReturnTime, 111);
				UpdateProperty(boolAlarmFalse.AckTime, 112);
				UpdateProperty(boolAlarmFalse.Group, 113);
			}
		}

		/// <summary>
		/// In runtime mode an enabled alarm gets full initProperties, while a disabled one is only
		/// bound back with SetTag. AlarmType is set in either mode, so a deserialized alarm always
		/// matches the field it sits in.
		/// </summary>
		private void SetInit()
		{
			if (boolAlarmTrue != null)
			{
				if (RuntimeConfiguration.Program.IsRuntime)
				{
					if (boolAlarmTrue.IsEnabled.ValueBool)
					{
						boolAlarmTrue.initProperties(this);
					}
					else
					{
						boolAlarmTrue.SetTag(this);
					}
				}
				boolAlarmTrue.AlarmType = AlarmFields.True;
			}
			if (boolAlarmFalse != null)
			{
				if (RuntimeConfiguration.Program.IsRuntime)
				{
					if (boolAlarmFalse.IsEnabled.ValueBool)
					{
						boolAlarmFalse.initProperties(this);
					}
					else
					{
						boolAlarmFalse.SetTag(this);
					}
				}
				boolAlarmFalse.AlarmType = AlarmFields.False;
			}
			// AddProperty's returned index is narrowed to byte and looked up, so propAlarmActive
			// holds the registered property object.
			propAlarmActive = GetProperty((byte)AddProperty(114, propAlarmActive,
				EnumTagType.Boolean));
			// The handler is attached to the property just registered. Dispose detaches an equal
			// delegate built from the same method.
			propAlarmActive.RegisterOnChanging(new PropertyChangingHandler(AlarmActiveChanging));
		}

		/// <summary>
		/// Accepts a write only if it parses as bool and equals the computed state. For example,
		/// "True" while neither alarm is ActiveAck or ActiveUnack returns false, and text such as
		/// "1" fails TryParse and is refused.
		/// </summary>
		public bool AlarmActiveChanging(ITagProperty sender, int index, object newValue)
		{
			if (!bool.TryParse(newValue.ToString(), out bool value))
			{
				return false;
			}
			bool alarm = ComputeAlarmActive();
			return value == alarm;
		}

		#region Properties

		/// <summary>
		/// Type of Tag
		/// </summary>
		public override EnumTagType Type
		{
			get
			{
				return EnumTagType.Boolean;
			}
		}

		/// <summary>
		/// Setting true passes straight through. Setting false is re-derived from both alarm flags,
		/// so disabling one alarm while the other stays enabled leaves the base flag true.
		/// </summary>
		public override bool IsAlarmEnabled
		{
			get => base.IsAlarmEnabled;
			set
			{
				if (value)
				{
					base.IsAlarmEnabled = value;
				}
				else
				{
					base.IsAlarmEnabled = IsBooleanAlarmFalseEnabled ||
						IsBooleanAlarmTrueEnabled;
				}
			}
		}

		#endregion

		/// <summary>
		/// With no parent, the reference uses an empty parent name.
		/// </summary>
		public override EditorReference GetEditorReference()
		{
			if (GetParent() != null)
			{
				return new TagEditorReference(GetParent().Name, AtomicName, false);
			}
			return new TagEditorReference("", AtomicName, false);
		}

		#region IAlarmBool interface

		/// <summary>
		/// OnMsg and OffMsg always return null in this class.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ITagProperty OnMsg
		{
			get
			{
				return null;
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ITagProperty OffMsg
		{
			get
			{
				return null;
			}
		}

		public ITagProperty AlarmActive
		{
			get => propAlarmActive;
		}

		public IBooleanAlarm BooleanAlarm { get { return boolAlarmTrue; } }

		public IBooleanAlarm BooleanAlarmFalse { get { return boolAlarmFalse; } }

		/// <summary>
		/// A missing alarm reads as disabled.
		/// </summary>
		public bool IsBooleanAlarmFalseEnabled
		{
			get
			{
				if (boolAlarmFalse != null)
				{
					return boolAlarmFalse.IsEnabled.ValueBool;
				}
				return false;
			}
			set
			{
				// Enabling always builds a new enabled alarm and registers only its properties.
				// Disabling removes the properties before disposing, because RemoveOptional still
				// reads the alarm's fields.
				if (value)
				{
					boolAlarmFalse = new BooleanAlarm(this, AlarmFields.False, true);
					InitOptional(boolAlarmFalse);
				}
				else if (boolAlarmFalse != null)
				{
					RemoveOptional(boolAlarmFalse);
					boolAlarmFalse.Dispose();
					boolAlarmFalse = null;
				}
				// On false, the IsAlarmEnabled setter rechecks both alarms instead of clearing the
				// flag outright.
				IsAlarmEnabled = value;
			}
		}

		/// <summary>
		/// Same as the false-alarm property, working on boolAlarmTrue.
		/// </summary>
		public bool IsBooleanAlarmTrueEnabled
		{
			get
			{
				if (boolAlarmTrue != null)
				{
					return boolAlarmTrue.IsEnabled.ValueBool;
				}
				return false;
			}
			set
			{
				if (value)
				{
					boolAlarmTrue = new BooleanAlarm(this, AlarmFields.True, true);
					InitOptional(boolAlarmTrue);
				}
				else if (boolAlarmTrue != null)
				{
					RemoveOptional(boolAlarmTrue);
					boolAlarmTrue.Dispose();
					boolAlarmTrue = null;
				}
				IsAlarmEnabled = value;
			}
		}

		#endregion

		#region ITag interface

		#region Get Params

		protected override byte NumParams
		{
			get
			{
				// Counts the parameters of every alarm object that exists, enabled or not. The sum
				// is narrowed to byte.
				return (byte)(base.NumParams + (boolAlarmTrue == null ? 0 : boolAlarmTrue.NumParams) +
					(boolAlarmFalse == null ? 0 : boolAlarmFalse.NumParams));
			}
		}

		/// <summary>
		/// Order is base, then true alarm, then false alarm, and SetParams reads offsets in this
		/// same order.
		/// </summary>
		protected override void GetParams(StringLine sl)
		{
			base.GetParams(sl);
			if (IsBooleanAlarmTrueEnabled)
			{
				boolAlarmTrue.GetParams(sl);
			}
			if (IsBooleanAlarmFalseEnabled)
			{
				boolAlarmFalse.GetParams(sl);
			}
		}

		/// <summary>
		/// Headers follow the same order as GetParams, so each header lines up with its value.
		/// </summary>
		protected override void GetHeader(StringLine sl)
		{
			base.GetHeader(sl);
			if (IsBooleanAlarmTrueEnabled)
			{
				boolAlarmTrue.GetHeader(sl);
			}
			if (IsBooleanAlarmFalseEnabled)
			{
				boolAlarmFalse.GetHeader(sl);
			}
		}

		#endregion

		#region Setparams

		/// <summary>
		/// Assigns params to Tag
		/// </summary>
		/// <param name="sl"></param>
		protected override void SetParams(StringLine sl)
		{
			base.SetParams(sl);
			// pars[0] is tag type
			string s = sl.GetElement(0);
			// Alarm parameters are read only when element 0 names a compatible type.
			if (IsTypeCompatible(s))
			{
				if (IsBooleanAlarmTrueEnabled)
				{
					boolAlarmTrue.SetParams(sl, base.NumParams);
				}
				if (IsBooleanAlarmFalseEnabled)
				{
					// The false alarm starts after the true alarm's block. For example, with 10
					// base parameters and 12 for the true alarm it starts at 22, or at 10 if the
					// true alarm is disabled.
					boolAlarmFalse.SetParams(sl, (byte)(base.NumParams + (IsBooleanAlarmTrueEnabled ?
						boolAlarmTrue.NumParams : 0)));
				}
			}
		}

		#endregion

		/// <summary>
		/// Only the base copy runs here, and alarms are not copied.
		/// </summary>
		internal override void CopyProperties(AbstractTag tag)
		{
			base.CopyProperties(tag);
		}

		/// <summary>
		/// gets Property Index by Propety name
		/// </summary>
		/// <param name="prop"></param>
		/// <returns></returns>
		public override int GetPropertyIndex(string prop)
		{
			// Upper-cases the name and splits it at the first dot. For example, "false.Message"
			// gives FALSE and MESSAGE, which returns 105.
			string p1 = prop.ToUpper();
			int pos = p1.IndexOf('.');
			string p0;
			if (pos == -1)
			{
				p0 = p1;
				p1 = "";
			}
			else
			{
				p0 = p1.ToUpper().Substring(0, pos);
				p1 = p1.ToUpper().Substring(pos + 1);
			}

			switch (p0)
			{
				case "ALARMTRUE":
				case "TRUE":
					// A prefix naming an absent alarm, or an unknown field under it, returns -1
					// without consulting the base.
					if (boolAlarmTrue == null)
					{
						return -1;
					}
					switch (p1)
					{
						case "ISENABLED":
							return 94;
						case "MESSAGE":
							return 95;
						case "PRIORITY":
							return 96;
						case "STATE":
							return 97;
						case "LASTSTATE":
							return 98;
						case "ACK":
							return 99;
						case "STARTTIME":
							return 100;
						case "RETURNTIME":
							return 101;
						case "ACKTIME":
							return 102;
						case "GROUP":
							return 103;
					}
					return -1;
				case "ALARMFALSE":
				case "FALSE":
					if (boolAlarmFalse == null)
					{
						return -1;
					}
					switch (p1)
					{
						case "ISENABLED":
							return 104;
						case "MESSAGE":
							return 105;
						case "PRIORITY":
							return 106;
						case "STATE":
							return 107;
						case "LASTSTATE":
							return 108;
						case "ACK":
							return 109;
						case "STARTTIME":
							return 110;
						case "RETURNTIME":
							return 111;
						case "ACKTIME":
							return 112;
						case "GROUP":
							return 113;
					}
					return -1;
				case "ALARMACTIVE":
					// Only a bare "AlarmActive" maps to 114. With a dot it falls through to the
					// base lookup with the original string.
					if (pos == -1)
					{
						return 114;
					}
					break;
			}
            return base.GetPropertyIndex(prop);
		}

		/// <summary>
		/// Gets Property name by Property index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override string GetPropertyName(int index)
		{
			string s;
			// An empty string from the base means the index is not a base property.
			s = base.GetPropertyName(index);
			if (s != "")
			{
				return s;
			}
			switch (index)
			{
				// Both alarms return the same bare field names with no TRUE/FALSE prefix, so a
				// name alone cannot tell 95 from 105.
				case 94:
					return "ISENABLED";
				case 95:
					return "MESSAGE";
				case 96:
					return "PRIORITY";
				case 97:
					return "STATE";
				case 98:
					return "LASTSTATE";
				case 99:
					return "ACK";
				case 100:
					return "STARTTIME";
				case 101:
					return "RETURNTIME";
				case 102:
					return "ACKTIME";
				case 103:
					return "GROUP";
				case 104:
					return "ISENABLED";
				case 105:
					return "MESSAGE";
				case 106:
					return "PRIORITY";
				case 107:
					return "STATE";
				case 108:
					return "LASTSTATE";
				case 109:
					return "ACK";
				case 110:
					return "STARTTIME";
				case 111:
					return "RETURNTIME";
				case 112:
					return "ACKTIME";
				case 113:
					return "GROUP";
				case 114:
					return "ALARMACTIVATE";
			}
			return "";
		}

		/// <summary>
		/// checks Alarm
		/// </summary>
		/// <param name="prop"></param>
		public override void CheckAlarm(ITagProperty prop)
		{
			// Reacts only when prop is the very IsEnabled property object of an alarm. In that
			// case it refreshes the alarm and checks it if enabled.
			if (boolAlarmTrue != null && boolAlarmTrue.IsEnabled == prop)
			{
				boolAlarmTrue.updateBooleanAlarm();
				if (boolAlarmTrue.IsEnabled.ValueBool)
				{
					boolAlarmTrue.Check();
				}
				else if (boolAlarmTrue.LastAlarmState != null)
				{
					// When the alarm is disabled, the state becomes 2 unless the last state
					// already was 2, in which case it becomes 3. For example, last 1 gives 2, and
					// last 2 gives 3.
					if (boolAlarmTrue.LastAlarmState.ValueInt != 2)
					{
						boolAlarmTrue.AlarmState.ValueInt = 2;
					}
					else
					{
						boolAlarmTrue.AlarmState.ValueInt = 3;
					}
				}
				// Returning here keeps the base handler from also processing this property.
				return;
			}

			if (boolAlarmFalse != null && boolAlarmFalse.IsEnabled == prop)
			{
				boolAlarmFalse.updateBooleanAlarm();
				if (boolAlarmFalse.IsEnabled.ValueBool)
				{
					boolAlarmFalse.Check();
				}
				else if (boolAlarmFalse.LastAlarmState != null)
				{
					if (boolAlarmFalse.LastAlarmState.ValueInt != 2)
					{
						boolAlarmFalse.AlarmState.ValueInt = 2;
					}
					else
					{
						boolAlarmFalse.AlarmState.ValueInt = 3;
					}
				}
				return;
			}

			// All other properties go to the base handler.
			base.CheckAlarm(prop);
		}

		public override string StringType
		{
			get { return "Boolean"; }
		}

		/// <summary>
		/// Checks alarm
		/// </summary>
		protected override void CheckValueAlarm()
		{
			// Nothing runs unless the tag-level flag is set. After the checks, index 114 is
			// refreshed from the new states.
			if (IsAlarmEnabled)
			{
				if (IsBooleanAlarmTrueEnabled)
				{
					boolAlarmTrue.Check();
				}
				if (IsBooleanAlarmFalseEnabled)
				{
					BooleanAlarmFalse.Check();
				}
				UpdateAlarmActive();
			}
		}
		#endregion
		#region private methods

		/// <summary>
		/// Gets boolean value of active alarm
		/// </summary>
		/// <returns></returns>
		private bool ComputeAlarmActive()
		{
			// True if either alarm is ActiveAck or ActiveUnack. A missing alarm counts as
			// inactive.
			if (IsAlarmActive(boolAlarmTrue))
			{
				return true;
			}
			if (IsAlarmActive(boolAlarmFalse))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does nothing before SetInit has created property 114. The value written is exactly what
		/// AlarmActiveChanging accepts.
		/// </summary>
		public void UpdateAlarmActive()
		{
			if (propAlarmActive != null)
			{
				bool b = ComputeAlarmActive();
				propAlarmActive.Value = b;
			}
		}

		private bool IsAlarmActive(AbstractAlarm alarm)
		{
			if (alarm != null)
			{
				return (alarm.AlarmStateEnum == EnumAlarmState.ActiveAck) ||
					(alarm.AlarmStateEnum == EnumAlarmState.ActiveUnack);
			}
			return false;
		}
		#endregion

		#region IDispose interface

		/// <summary>
		/// The disposed flag makes repeat calls return at once. Managed members are released only
		/// when disposing is true, but the base is always called.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}
			if (disposing)
			{
				if (boolAlarmTrue != null)
				{
					boolAlarmTrue.Dispose();
					boolAlarmTrue = null;
				}
				if (boolAlarmFalse != null)
				{
					boolAlarmFalse.Dispose();
					boolAlarmFalse = null;
				}
				if (propAlarmActive != null)
				{
					// A new delegate for the same method and target compares equal, so this
					// detaches the handler added in SetInit.
					propAlarmActive.UnregisterOnChanging(new PropertyChangingHandler(AlarmActiveChanging));
					propAlarmActive.Dispose();
					propAlarmActive = null;
				}
			}

			base.Dispose(disposing);
			disposed = true;
		}

		#endregion

		public override object Clone()
		{
			TagBool c = (TagBool)base.Clone();
			System.Reflection.PropertyInfo[] pi;

			// Copies every public property that is both readable and writable from this tag onto
			// the clone.
			pi = c.GetType().GetProperties();
			for (int i = 0; i < pi.Length; i++)
			{
				System.Reflection.PropertyInfo p = pi[i];
				if (p.CanRead || p.CanWrite)
				{
					if (p.CanRead && p.CanWrite)
					{
						p.SetValue(c, p.GetValue(this, null), null);
					}
				}
			}
			// Each non-null alarm is cloned with c as its owner and stored in c.
			if (boolAlarmTrue != null)
			{
				c.boolAlarmTrue = boolAlarmTrue.Clone(c) as BooleanAlarm;
			}
			if (boolAlarmFalse != null)
			{
				c.boolAlarmFalse = boolAlarmFalse.Clone(c) as BooleanAlarm;
			}
			// SetInit binds the clone's alarms and registers its own property 114 before
			// Init(true) runs.
			c.SetInit();
			c.Init(true);
			return c;
		}

		/// <summary>
		/// Does only the alarm-cloning part, on a caller-supplied tag, and returns that same
		/// instance.
		/// </summary>
		public object initClone(TagBool ret)
		{
			if (boolAlarmTrue != null)
			{
				ret.boolAlarmTrue = boolAlarmTrue.Clone(ret) as BooleanAlarm;
			}
			if (boolAlarmFalse != null)
			{
				ret.boolAlarmFalse = boolAlarmFalse.Clone(ret) as BooleanAlarm;
			}
			return ret;
		}

		#endregion
	}
}
