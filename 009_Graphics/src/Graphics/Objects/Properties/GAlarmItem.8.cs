using System.Collections.Generic;
using Kernel.Alarm;
using Kernel.Tag;
using Kernel.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.ComponentModel;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        #region

#if false // repeat of GAlarmItem.8.2.cs
        /// <summary>
        /// Dodaj alarm propertije za odredjeni broj
        /// </summary>
        public void AddAlarmProperties(int prop, int[] indexes)
        {
            List<GAlarmTagProperty> props;
            // Fewer than ten indexes, or none at all, adds nothing and gives no signal; entries 0
            // to 9 are read by position.
            if (indexes != null && indexes.Length > 9)
            {
                // The names here must match the ones GetAlarmProperty searches for, and the order
                // matches the index positions read above.
                props = new List<GAlarmTagProperty>
                {
                    new GAlarmTagProperty(indexes[0], "State", false, true),
                    new GAlarmTagProperty(indexes[1], "LastState", false, true),
                    new GAlarmTagProperty(indexes[2], "StartTime", false, true),
                    new GAlarmTagProperty(indexes[3], "ReturnTime", false, true),
                    new GAlarmTagProperty(indexes[4], "AckTime", false, true),
                    new GAlarmTagProperty(indexes[5], "Ack", false, true),
                    new GAlarmTagProperty(indexes[6], "Group", true, true),
                    new GAlarmTagProperty(indexes[7], "Priority", true, false),
                    new GAlarmTagProperty(indexes[8], "Message", true, false),
                    new GAlarmTagProperty(indexes[9], "IsEnabled", true, false)
                };

                // Only the single-bit values 1 to 512 get their own key; anything else, including
                // 0, negative or combined values like 3, is stored under 1.
                switch (prop)
                {
                    case 2:
                        alarmProperties.Add(2, props);
                        break;

                    case 4:
                        alarmProperties.Add(4, props);
                        break;

                    case 8:
                        alarmProperties.Add(8, props);
                        break;

                    case 16:
                        alarmProperties.Add(16, props);
                        break;

                    case 32:
                        alarmProperties.Add(32, props);
                        break;

                    case 64:
                        alarmProperties.Add(64, props);
                        break;

                    case 128:
                        alarmProperties.Add(128, props);
                        break;

                    case 256:
                        alarmProperties.Add(256, props);
                        break;

                    case 512:
                        alarmProperties.Add(512, props);
                        break;

                    case 1:
                    default:
                        alarmProperties.Add(1, props);
                        break;
                }
            }
        }

        /// <summary>
        /// Reset alarm properties. 
        /// </summary>
        public void ResetAlarmsProperties()
        {
            // Clearing empties the map so the lists can be built again through AddAlarmProperties
            // or BuildBooleanAlarmProperties.
            if (alarmProperties != null)
            {
                alarmProperties.Clear();
            }
        }

        /// <summary>
        /// Inicijalizuj Numeric Alarm Properties
        /// </summary>
        public void InitializeNumericAlarmProperties(ITagNumeric oTagNumeric)
        {
            // A tag is initialized only once, and only when this item has an alarm set.
            if (HasAlarmSet && !oTagNumeric.IsPropertiesInitialized)
            {
                oTagNumeric.InitOptional(null);
            }
        }

        /// <summary>
        /// Bool property prilagodjen za Viewer
        /// </summary>
        public void InitializeBooleanAlarmProperties(ITagBool oTagBool)
        {
            if (HasAlarmSet && !oTagBool.IsPropertiesInitialized)
            {
                oTagBool.InitOptional(null);
            }
        }
#endif
        #endregion
        #region GetterMethods

#if false // repeat of GAlarmItem.8.2.cs
        /// <summary>
        /// Get alarm property sa prosledjenim imenom.
        /// </summary>
        public ITagProperty GetAlarmProperty(int alarmType, string propertyName)
        {
            if (alarmProperties.ContainsKey(alarmType))
            {
                // Names are compared with string ==, which is exact and case-sensitive.
                GAlarmTagProperty alarmpg = alarmProperties[alarmType].FirstOrDefault(x => { return x.Name == propertyName; });

                return ViewerTagManager.GetTagProperty(tagFullName, alarmpg.Index, true);
            }

            // Null means no property list is stored for this alarm kind.
            return null;
        }
#endif
        #endregion

        /// <summary>
        /// Builds the alarm lists for a boolean tag: key 128 for BooleanAlarm and key 256 for
        /// BooleanAlarmFalse. Each index is looked up by the alarm's Type plus a suffix, such as
        /// Type + ".State".
        /// </summary>
        private void BuildBooleanAlarmProperties(ITagBool oTagBool)
        {
            if (oTagBool == null) return;
            // Initialization runs before the index lookups below.
            InitializeBooleanAlarmProperties(oTagBool);

            // Both the flag and the alarm object are needed; if either is missing, key 128 is left
            // out.
            if (True.Value && oTagBool.BooleanAlarm != null)
            {
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>();
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".State"), "State", false, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".LastState"), "LastState", false, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".StartTime"), "StartTime", false, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".ReturnTime"), "ReturnTime", false, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".AckTime"), "AckTime", false, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".Ack"), "Ack", false, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".Group"), "Group", true, true));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".Priority"), "Priority", true, false));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".Message"), "Message", true, false));
                props.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarm.Type + ".IsEnabled"), "IsEnabled", true, false));
                // AddAlarmProperties with prop 128 uses this same key.
                alarmProperties.Add(128, props);
            }

            // The false-state alarm is handled separately from the true-state one, so either, both
            // or neither key can be present.
            if (False.Value && oTagBool.BooleanAlarmFalse != null)
            {
                List<GAlarmTagProperty> props2 = new List<GAlarmTagProperty>();
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".State"), "State", false, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".LastState"), "LastState", false, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".StartTime"), "StartTime", false, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".ReturnTime"), "ReturnTime", false, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".AckTime"), "AckTime", false, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".Ack"), "Ack", false, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".Group"), "Group", true, true));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".Priority"), "Priority", true, false));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".Message"), "Message", true, false));
                props2.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(oTagBool.BooleanAlarmFalse.Type + ".IsEnabled"), "IsEnabled", true, false));
                alarmProperties.Add(256, props2);
            }
        }
	}
}
