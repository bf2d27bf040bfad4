/*
 * Compares alarm items by their alarm settings and rebuilds the alarm property dictionary from the
 * bound tag, using numeric handling when the tag is numeric and boolean handling otherwise.
 */
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        #region Interface
        /// <summary>
        /// Returns 0 only when every listed field matches and 1 otherwise, including for null or a
        /// non-GAlarmItem, so it never orders items and works only as an equality test.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is GAlarmItem item))
                return 1;

            if (IsNumeric != item.IsNumeric)
                return 1;

            if (IsBool != item.IsBool)
                return 1;

            if (Name != item.Name)
                return 1;

            if (IsGroup != item.IsGroup)
                return 1;

            if (HiHi != item.HiHi)
                return 1;

            if (Hi != item.Hi)
                return 1;

            if (Lo != item.Lo)
                return 1;

            if (LoLo != item.LoLo)
                return 1;

            if (Deviation != item.Deviation)
                return 1;

            if (Freeze != item.Freeze)
                return 1;

            if (WatchDog != item.WatchDog)
                return 1;

            if (True != item.True)
                return 1;

            if (False != item.False)
                return 1;

            if (Enumeration != item.Enumeration)
                return 1;

            return 0;
        }


        #endregion

        public void UpdateAlarmPropertiesDictionary()
        {
            // A new dictionary replaces the old one on each call, so entries from an earlier tag
            // are dropped; a tag that is neither numeric nor boolean leaves it empty.
            alarmProperties = new Dictionary<int, List<GAlarmTagProperty>>();

            //Numeric tag
            ITagNumeric numericTag = Tag as ITagNumeric;
            // The numeric check runs first, so a tag implementing both interfaces gets only
            // numeric properties.
            if (numericTag != null)
            {
                BuildAlarmProperties(numericTag);
                return;
            }

            //Bool tag
            ITagBool boolTag = Tag as ITagBool;
            if (boolTag != null)
            {
                BuildBooleanAlarmProperties(boolTag);
                return;
            }
        }
    }
}
