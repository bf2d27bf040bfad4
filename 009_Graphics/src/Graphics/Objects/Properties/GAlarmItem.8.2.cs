/*
 * Builds and looks up lists of alarm sub-properties (state, times, acknowledgement, group,
 * priority, message, enabled flag) for the tag bound to an alarm item, and checks that the bound
 * tag or tag group exists. The lists are stored in the shared alarmProperties map, keyed by an
 * alarm-type number. AddAlarmProperties takes the property indexes from the caller, while the
 * boolean path asks the tag for them by name. GetAlarmProperty later reads that map to turn a
 * property name into a live tag property. ResetAlarmsProperties empties the map so it can be
 * filled again.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Helpers.ScreenTagDic
    {
        #region Alarm Properties Handling

        /// <summary>
        /// Builds one ten-entry list from the first ten indexes and stores it under the alarm-type
        /// key prop, which is expected to be one of the single-bit values 1 to 0x200.
        /// </summary>
        public void AddAlarmProperties(int prop, int[] indexes)
        {
            if (indexes == null) return;
            // Fewer than ten indexes cannot fill the list, so nothing is stored rather than
            // reading past the end of the array.
            if (indexes.Length <= 9) return;

            // The list order matches the index order: indexes[0] becomes State and indexes[9]
            // becomes IsEnabled.
            List<GAlarmTagProperty> loBaseProperties = new List<GAlarmTagProperty>()
            {
                new GAlarmTagProperty(indexes[0], "State", false, true),
                new GAlarmTagProperty(indexes[1], "LastState", false, true),
                new GAlarmTagProperty(indexes[2], "StartTime", false, true),
                new GAlarmTagProperty(indexes[3], "ReturnTime", false, true),
                new GAlarmTagProperty(indexes[4], "AckTime", false, true),
                new GAlarmTagProperty(indexes[5], "Ack", false, true),
                new GAlarmTagProperty(indexes[6], "Group", true, true),
                new GAlarmTagProperty(indexes[7], "Priority", true),
                new GAlarmTagProperty(indexes[8], "Message", true),
                new GAlarmTagProperty(indexes[9], "IsEnabled", true),
            };

            switch (prop)
            {
                case 1: 
                    alarmProperties.Add(1, loBaseProperties);
                    return;
                case 2: 
                    alarmProperties.Add(2, loBaseProperties);
                    return;
                case 0x4:
                    alarmProperties.Add(0x4, loBaseProperties);
                    return;
                case 0x8:
                    alarmProperties.Add(0x8, loBaseProperties);
                    return;
                case 0x10:
                    alarmProperties.Add(0x10, loBaseProperties);
                    return;
                case 0x20:
                    alarmProperties.Add(0x20, loBaseProperties);
                    return;
                case 0x40:
                    alarmProperties.Add(0x40, loBaseProperties);
                    return;
                case 0x80:
                    alarmProperties.Add(0x80, loBaseProperties);
                    return;
                case 0x100:
                    alarmProperties.Add(0x100, loBaseProperties);
                    return;
                case 0x200:
                    alarmProperties.Add(0x200, loBaseProperties);
                    return;
                // Any value outside the listed bit values is stored under key 1, so for example
                // prop 3 ends up as type 1.
                default:
                    alarmProperties.Add(1, loBaseProperties);
                    return;
            }
            
        }
        
        public void ResetAlarmsProperties()
        {
            // Leaves a null map as null and returns without doing anything.
            if (alarmProperties == null) return;
            alarmProperties.Clear();
        }

        public void InitializeNumericAlarmProperties(ITagNumeric oTagNumeric)
        {
            // Only items with an alarm configured make the tag load its optional properties, and
            // only once, guarded by IsPropertiesInitialized.
            if (HasAlarmSet)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                    oTagNumeric.InitOptional(null);
            }
        }

        /// <summary>
        /// For a boolean tag, builds up to two lists, one for the alarm on the true value and one
        /// for the false value, and stores them under keys 128 and 256. These are the same numbers
        /// as 0x80 and 0x100 in AddAlarmProperties.
        /// </summary>
        private void AddBooleanAlarmTagProperties(ITagBool oTagBool)
        {
            bool? bAlarmValue;
            List<GAlarmTagProperty> oPropertiesTrue, oPropertiesFalse;
            if (oTagBool != null)
            {
                // The optional properties must be loaded before GetPropertyIndex is asked for the
                // alarm sub-properties.
                InitializeBooleanAlarmProperties(oTagBool);

                bAlarmValue = True;
                if (bAlarmValue.Value && oTagBool.BooleanAlarm != null)
                {
                    oPropertiesTrue = new List<GAlarmTagProperty>();                                                               
                    // Each index is looked up by the alarm type joined to the sub-property with a
                    // dot. For example, type Alarm and State give the name "Alarm.State".
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "State")), "State", false, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "LastState")), "LastState", false, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "StartTime")), "StartTime", false, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "ReturnTime")), "ReturnTime", false, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "AckTime")), "AckTime", false, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "Ack")), "Ack", false, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "Group")), "Group", true, true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "Priority")), "Priority", true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "Message")), "Message", true));
                    oPropertiesTrue.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarm.Type, "IsEnabled")), "IsEnabled", true));
                    // The true-value list is stored only when True holds and the tag has a
                    // BooleanAlarm.
                    alarmProperties.Add(128, oPropertiesTrue);
                }

                bAlarmValue = False;
                if (bAlarmValue.Value && oTagBool.BooleanAlarmFalse != null)
                {
                    oPropertiesFalse = new List<GAlarmTagProperty>();                  
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "State")), "State", false, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "LastState")), "LastState", false, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "StartTime")), "StartTime", false, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "ReturnTime")), "ReturnTime", false, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "AckTime")), "AckTime", false, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "Ack")), "Ack", false, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "Group")), "Group", true, true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "Priority")), "Priority", true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "Message")), "Message", true));
                    oPropertiesFalse.Add(new GAlarmTagProperty(oTagBool.GetPropertyIndex(String.Format("{0}.{1}", oTagBool.BooleanAlarmFalse.Type, "IsEnabled")), "IsEnabled", true));
                    // The false-value list is stored only when False holds and the tag has a
                    // BooleanAlarmFalse.
                    alarmProperties.Add(256, oPropertiesFalse);
                }
            }
        }

        public void InitializeBooleanAlarmProperties(ITagBool oTagBool)
        {
            if (HasAlarmSet)
            {
                if (!oTagBool.IsPropertiesInitialized)
                    oTagBool.InitOptional(null);
            }
        }

        /// <summary>
        /// Returns null when the alarm type has no stored list or the list has no entry with that
        /// exact, case-sensitive name. Otherwise the stored index is resolved against tagFullName
        /// through ViewerTagManager.
        /// </summary>
        public ITagProperty GetAlarmProperty(int alarmType, string propertyName)
        {
            if (!alarmProperties.ContainsKey(alarmType)) return null;
            GAlarmTagProperty oGAlarmTagProperty = alarmProperties[alarmType].FirstOrDefault(a =>a.Name == propertyName);
            if (oGAlarmTagProperty.Name == null) return null; // none found: the default of the struct
            return Kernel.Tag.ViewerTagManager.GetTagProperty(tagFullName, oGAlarmTagProperty.Index, true);
        }

        #endregion

        #region Validate

        /// <summary>
        /// Returns false only when the tag parser reports an error for a single tag. An empty
        /// tagFullName passes without checks.
        /// </summary>
        public bool Validate(ref List<MessageData> errors, String propertyName = "", String objectName = "", String fileName = "")
        {
            if (!string.IsNullOrEmpty(tagFullName))
            {
                if (!isGroup)
                {
                    // Any '@' characters are removed and one '@' is put in front, so both "Pump1"
                    // and "@Pump1" are parsed as "@Pump1".
                    TagEnumerator oTagEnumerator = new TagEnumerator("@" + tagFullName.Replace("@", ""), null);
                    if (oTagEnumerator.MoveNext() && oTagEnumerator.Current != null)
                    {
                        // Only the first item the enumerator yields is checked, and its error code
                        // and text go into the message.
                        if (oTagEnumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                        {
                            errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error,
                                                  String.Format("{0} - {1}", oTagEnumerator.Current.ErrorCode.Key, oTagEnumerator.Current.ErrorCode.Value), objectName, propertyName), fileName));
                            return false;
                        }
                    }
                    oTagEnumerator.Dispose();
                }
                else
                {
                    // Group names are compared case-insensitively by upper-casing both sides, so
                    // "Line1" matches "LINE1".
                    foreach (string strGroupName in TagManager.GetTagsGroup(""))
                        if (strGroupName.ToUpper() == tagFullName.ToUpper())
                            return true;
                    // When no group matches, a message is added and the method then reaches the
                    // final return, so callers should also check errors.
                    errors.Add(new MessageData(String.Format("There is no tags group with the name '{0}'", tagFullName), fileName));
                }
            }

            return true;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Runs the disposing overload with true. SuppressFinalize then stops the garbage
            // collector from running a finalizer for this object afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
