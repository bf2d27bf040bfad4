/*
 * Raises and returns an enumeration alarm on a tag: the tag's current value is looked up in a
 * named alarm enumeration from project settings, and the matching entry supplies the alarm state,
 * priority, message and type. Two tag properties hold the setup: a string name in parameter slot
 * NumParams and a boolean enabled flag in slot NumParams + 1. The constructor, initProperties or
 * SetTag bind these properties and the Tag field to a tag. UpdateEnumeration creates or disposes
 * the name property to follow the enabled flag. Check caches the resolved enumeration and a value
 * lookup across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// 枚举报警值
    /// </summary>
    [DataContract(Name = "EnumerationAlarm", Namespace = "Kernel.Alarm")]
    public class EnumerationAlarm : AbstractAlarm, IEnumerationAlarm
    {
        /// <summary>
        /// 标记
        /// </summary>
        private bool canPush = true;

        /// <summary>
        /// 全部报警属性标记
        /// </summary>
        public bool CanPush
        {
            get { return canPush; }
            set { canPush = value; }
        }

        /// <summary>
        /// 枚举报警名称
        /// </summary>
        [DataMember(Name = "Name", Order = 5)]
        private TagProperty name;

        /// <summary>
        /// 是否启用
        /// </summary>
        [DataMember(Name = "IsEnabled", Order = 6)]
        private TagProperty isEnabled;

        /// <summary>
        /// Leaves name, isEnabled and Tag null; isEnabled must be set before Check or
        /// UpdateEnumeration, because both read its value without a null check.
        /// </summary>
        public EnumerationAlarm()
        {
        }

        public EnumerationAlarm(ITag tag, bool isEnabled)
            : base(tag)
        {
            // The name property takes parameter slot NumParams here and in
            // UpdateEnumeration. The enabled flag always takes slot NumParams + 1.
            if (isEnabled)
            {
                // When the alarm is built disabled, no name property exists, so NameString reads
                // as empty and ignores writes until UpdateEnumeration creates it.
                name = new TagProperty(tag);
                name.Init(EnumTagType.String, NumParams);
            }

            this.isEnabled = new TagProperty(tag);
            this.isEnabled.Init(EnumTagType.Boolean, (byte)(NumParams + 1));
            this.isEnabled.ValueBool = isEnabled;

            // Check and UpdateEnumeration use this reference instead of the tag passed to the base
            // constructor.
            Tag = tag;
        }

        public ITagProperty Name
        {
            get { return name; }
        }

        public ITagProperty IsEnabled
        {
            get { return isEnabled; }
        }

        /// <summary>
        /// 枚举的名称
        /// </summary>
        public string NameString
        {
            get
            {
                // Returns an empty string when there is no name property, either because the alarm
                // was built disabled or because UpdateEnumeration disposed it.
                if (name != null)
                    return name.ValueString;

                return "";
            }
            set
            {
                if (name != null)
                {
                    name.ValueString = value;
                }
            }
        }

        /// <summary>
        /// 枚举的IDname
        /// </summary>
        public string EnumerationType
        {
            get
            {
                // Only Check sets enumerationID, from the matched entry's Type, so before the
                // first match this falls back to text built from Type and the name property.
                if (!string.IsNullOrEmpty(enumerationID))
                {
                    return enumerationID;
                }
                return string.Format("{0}({1}", Type, name);
            }
        }

        #region Member

        private Kernel.Tag.ITag Tag;

        /// <summary>
        /// 枚举报警集合类
        /// </summary>
        private AlarmEnumeration enumeration;

        /// <summary>
        /// 枚举结构ID
        /// </summary>
        private string enumerationID;

        /// <summary>
        /// 枚举列表
        /// </summary>
        private Dictionary<double, AlarmEnumerationConfig> varIDLookup
            = new Dictionary<double, AlarmEnumerationConfig>();

        #endregion

        #region Override
        /// <summary>
        /// 报警类型
        /// </summary>
        public override string Type
        {
            get { return "Enumeration"; }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public override object Clone(object tag)
        {
            EnumerationAlarm alarm = base.Clone(tag) as EnumerationAlarm;

            // The copy made by base.Clone gets its own clones of the two properties, made against
            // the given tag; the cached enumeration, lookup and Tag field are not touched here.
            alarm.name = this.name == null ? null : this.name.Clone(tag) as TagProperty;
            alarm.isEnabled = this.isEnabled == null ? null : this.isEnabled.Clone(tag) as TagProperty;
            return alarm;
        }
        #endregion

        #region Function
        /// <summary>
        /// 更新枚举报警值
        /// </summary>
        public void UpdateEnumeration()
        {
            if (isEnabled.ValueBool)
            {
                if (name == null)
                {
                    name = new TagProperty(Tag);
                    name.Init(EnumTagType.String, NumParams); //使用枚举参数[N]
                }

                // The enabled path passes the tag and true to updateAlarm; the disabled path below
                // passes null and false.
                updateAlarm(Tag, true);
            }
            else
            {
                if (name != null)
                {
                    // The property is disposed and set to null, so NameString returns empty and
                    // Check stops before searching for an enumeration.
                    name.Dispose();
                    name = null;
                }

                updateAlarm(null, false);
            }
        }

        /// <summary>
        /// 初始化属性
        /// </summary>
        /// <param name="tag">标签</param>
        public override void initProperties(ITag tag)
        {
            // 位号相关的属性赋值
            base.initProperties(tag);

            Tag = tag;

            initTypedProperties(tag);
        }

        /// <summary>
        /// Connect
        /// 将属性连接到标签
        /// </summary>
        ///
        /// <param name="tag">标签</param>
        public override void SetTag(ITag tag)
        {
            // SetTag fills only references that are still null, so a tag already bound to Tag or
            // to a property is kept; base.SetTag still receives the new tag.
            if (Tag == null)
                Tag = tag;

            if (isEnabled != null && isEnabled.Tag == null)
                isEnabled.Tag = tag;

            if (name != null && name.Tag == null)
                name.Tag = tag;

            base.SetTag(tag);
        }

        /// <summary>
        /// 为属性初始化赋值。
        /// 根据参数及位号值等将属性赋值。
        /// </summary>
        ///
        /// <param name="tag"></param>
        private void initTypedProperties(ITag tag)
        {
            // A property with no tag, such as one that came from deserialization, gets its slot
            // index set again and is bound to the tag. An already bound property keeps its index.
            if (name != null && name.Tag == null)
            {
                name.Index = NumParams;
                name.Tag = tag;
            }

            if (isEnabled != null && isEnabled.Tag == null)
            {
                isEnabled.Index = (byte)(NumParams + 1);
                isEnabled.Tag = tag;
            }

            AlarmType = AlarmFields.Enumeration;
        }
        #endregion

        #region Check
        /// <summary>
        /// 报警检查
        /// </summary>
        public override void Check()
        {
            // Check returns early when the alarm is disabled or has no tag. While no enumeration
            // is cached, it also returns when the name is missing or empty.
            if (!this.IsEnabled.ValueBool)
                return;

            if (Tag == null)
                return;

            if (enumeration == null)
            {
                if (name == null)
                    return;

                string enumerationName = this.name.ValueString;
                if (string.IsNullOrEmpty(enumerationName))
                    return;

                // Each configured entry is deserialized, and the first one whose Name equals the
                // name property is cached. Entries that fail to deserialize are skipped. Once an
                // enumeration is cached, it is not searched again, even if the name changes.
                foreach (string varID in ConfigSuite.ProjectSettings.ProjectSettingsHandler.AlarmEnumerationConfig)
                {
                    AlarmEnumeration alarm = AlarmEnumeration.Deserialize(varID);
                    if (alarm == null)
                        continue;

                    if (alarm.Name != enumerationName)
                        continue;

                    enumeration = alarm;

                    break;
                }
            }

            // If no entry matched, enumeration stays null, so the search runs again on the next
            // Check.
            if (enumeration == null)
                return;

            // The lookup is rebuilt whenever its size differs from the item count, which includes
            // the first pass: 3 items and 0 cached keys trigger a rebuild. Items that map to the
            // same key collapse into one entry, and the later item wins.
            if (enumeration.Items.Count != varIDLookup.Count)
            {
                varIDLookup.Clear();
                foreach (AlarmEnumerationConfig varID in enumeration.Items)
                {
                    double value;
                    // Each value is parsed as a decimal number first and then as hexadecimal. For
                    // example, "1A" fails double.TryParse, Convert.ToUInt32("1A", 16) gives 26,
                    // and the item is keyed 26.0.
                    if (!double.TryParse(varID.Value, out value))
                    {
                        try
                        {
                            value = Convert.ToUInt32(varID.Value, 16);
                        }
                        catch (Exception ex)
                        {
                            // If both parses fail, the error is logged and the loop goes on to
                            // store the item.
                            Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Messages.RuntimeSource.Alarm, ex);
                        }
                    }
                    varIDLookup[value] = varID;
                }
            }

            // The tag's real value must equal a key exactly. A value of 26.0 matches the "1A"
            // item, while 26.5 matches nothing, so Check returns with no change.
            if (!varIDLookup.TryGetValue(Tag.Value.ValueReal, out AlarmEnumerationConfig state))
                return;

            // The entry's State text must parse as an EnumAlarmState name; otherwise nothing is
            // updated.
            if (!Enum.TryParse(typeof(EnumAlarmState), state.State, out object result))
                return;

            // Priority, message and enumeration ID are taken from the matched entry before either
            // state branch runs.
            Priority.Value = state.Priority;
            Message.Value = state.Message;
            enumerationID = state.Type;

            // For an Active entry, AlarmState goes from 1 to 0 before SetAlarmPropsActive runs.
            // For any other parsed state, it goes from 2 to 0 and the alarm is marked
            // ReturnedUnack. Both branches pass the tag's value as text.
            if ((EnumAlarmState)result == EnumAlarmState.Active)
            {
                if (AlarmState.ValueInt == 1)
                    AlarmState.ValueInt = 0;

                SetAlarmPropsActive(Tag.Value.ValueString);
            }
            else
            {
                if (AlarmState.ValueInt == 2)
                    AlarmState.ValueInt = 0;

                SetAlarmPropsReturned(EnumAlarmState.ReturnedUnack, Tag.Value.ValueString);
            }
        }
        #endregion
    }
}
