/*
 * Works out a three-state "all selected" value for an alarm item from its condition flags, and
 * compares two items field by field. AllSelected is true when either the full analog set (HiHi,
 * Hi, Lo, LoLo, Deviation, Freeze, WatchDog) or the full True/False/Enumeration set is checked. It
 * is null when only some flags are checked, which SomeSelected detects, and false otherwise.
 */
namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem
    {
        #region Properties
        public bool? AllSelected
        {
            get
            {
                if
               (Hi == true && HiHi == true && Lo == true && LoLo == true && Deviation == true && Freeze == true && WatchDog == true)
                    return true;
                // With True, False and Enumeration checked, the result is true even when every
                // analog flag is unchecked.
                if (True == true && False == true && Enumeration == true)
                    return true;
                // With only Lo checked, SomeSelected is true, so the result is null
                // (indeterminate).
                if (SomeSelected)
                    return null;
                else
                    return false;
            }
            set
            {
                // Both null and false store false, and the getter never reads this field back.
                AllSelectedAux = value == true;
            }
        }

        /// <summary>
        /// The getter is computed from the flags, so call this after changing them for listeners to
        /// see the new value.
        /// </summary>
        public void SetChangedAllSelected()
        {
            OnPropertyChanged("AllSelected");
        }
        #endregion

        /// <summary>
        /// A flag that is null counts as unselected, since only == true matches.
        /// </summary>
        public bool SomeSelected
        {
            get
            {
                if (HiHi == true)
                    return true;
                    if (Hi == true)
                    return true;
                if (Lo == true)
                    return true;
                if (LoLo == true)
                    return true;
                if (Deviation == true)
                    return true;
                if (Freeze == true)
                    return true;
                if (WatchDog == true)
                    return true;
                if (True == true)
                    return true;
                if (False == true)
                    return true;
                if (Enumeration == true)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Nullable comparison treats null and false as different values.
        /// </summary>
        public bool IsEqual(GAlarmItem item)
        {
            if (TagName != item.TagName)
                return false;
            if (IsGroup != item.IsGroup)
                return false;
            if (HiHi != item.HiHi)
                return false;
            if (Hi != item.Hi)
                return false;
            if (Lo != item.Lo)
                return false;
            if (LoLo != item.LoLo)
                return false;
            if (Deviation != item.Deviation)
                return false;
            if (Freeze != item.Freeze)
                return false;
            if (WatchDog != item.WatchDog)
                return false;
            if (True != item.True)
                return false;
            if (False != item.False)
                return false;
            if (Enumeration != item.Enumeration)
                return false;
            return true;
        }
    }
}
