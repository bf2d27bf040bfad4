/*
 * These are the settings properties of the driver document for polling reads, writes, device
 * status, driver type and device passwords, each backed by a field. Every setter except Type
 * checks the new value against the stored one. Only when they differ does it call SetChanging with
 * the property name, store the value, and then call SetChanged, so assigning an equal value raises
 * nothing. IsFirstReadDelayEnabled and IsFirstReadDelayEnabledAndChecked are computed and have no
 * setters. The setters of the fields they read therefore also announce them. TriggerRead,
 * TriggerWrite and Status read back a null field as an empty string.
 */
using System;
using Editors;
using Kernel;
using Kernel.Helpers;

namespace DriverEditor
{
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        #region Poll

        public bool IsTriggerRead
        {
            set
            {
                if (isTriggerRead != value)
                {
                    // SetChanging runs while isTriggerRead still holds the old value, and
                    // SetChanged only after the new value is stored.
                    SetChanging ("IsTriggerRead");
                    isTriggerRead = value;

                    // Both derived first-read-delay flags read isTriggerRead and have no setter of
                    // their own, so their change must be announced here as well.
                    SetChanged ("IsTriggerRead");
                    SetChanged ("IsFirstReadDelayEnabled");
                    SetChanged ("IsFirstReadDelayEnabledAndChecked");
                }
            }
            get
            {
                return isTriggerRead;
            }
        }

        public bool IsRefreshTimeRead
        {
            set
            {
                if (isRefreshTimeRead != value)
                {
                    SetChanging ("IsRefreshTimeRead");
                    isRefreshTimeRead = value;

                    SetChanged ("IsRefreshTimeRead");
                    // This mirrors IsTriggerRead: refresh-time reading feeds both derived flags,
                    // so both are announced after the store.
                    SetChanged ("IsFirstReadDelayEnabled");
                    SetChanged ("IsFirstReadDelayEnabledAndChecked");
                }
            }
            get
            {
                return isRefreshTimeRead;
            }
        }

        public bool IsFirstReadDelayEnabled
        {
            get
            {
                // The first-read delay is available only for refresh-time reads without a trigger.
                // For example, refresh true and trigger false gives true, while refresh true and
                // trigger true gives false.
                return isRefreshTimeRead && !isTriggerRead;
            }
        }

        public bool IsFirstReadDelayEnabledAndChecked
        {
            get
            {
                // This combines availability with the stored flag. A set IsFirstReadDelayed still
                // reads as false here whenever trigger reading is on or refresh-time reading is
                // off.
                return IsFirstReadDelayEnabled && IsFirstReadDelayed;
            }
        }

        public bool IsFirstReadDelayed
        {
            set
            {
                if (firstReadDelayedFlag != value)
                {
                    SetChanging ("IsFirstReadDelayed");
                    firstReadDelayedFlag = value;

                    SetChanged ("IsFirstReadDelayed");
                    // IsFirstReadDelayEnabled is not announced because it does not read
                    // firstReadDelayedFlag.
                    SetChanged ("IsFirstReadDelayEnabledAndChecked");
                }
            }
            get
            {
                return firstReadDelayedFlag;
            }
        }

        public string TriggerRead
        {
            get
            {
                // The getter maps null to "", but the setter compares against the raw field.
                // Assigning "" while the field is null therefore counts as a change and raises
                // both notifications.
                return triggerRead?? "";
            }
            set
            {
                if (triggerRead != value)
                {
                    SetChanging ("TriggerRead");
                    triggerRead = value;

                    SetChanged ("TriggerRead");
                }
            }
        }
        public int RefreshTime
        {
            set
            {
                if (refreshTime != value)
                {
                    SetChanging ("RefreshTime");
                    // refreshTime is the backing field for the refresh time. No range check is
                    // applied here, so zero and negative values are stored as given.
                    refreshTime = value;
                    SetChanged ("RefreshTime");
                }
            }
            get
            {
                return refreshTime;
            }
        }

        public int FirstReadDelay
        {
            get
            {
                return firstReadDelay;
            }
            set
            {
                if (firstReadDelay != value)
                {
                    SetChanging ("FirstReadDelay");
                    firstReadDelay = value;
                    SetChanged ("FirstReadDelay");
                }
            }
        }

        public string StatusRead
        {
            get
            {
                // Unlike TriggerRead, this returns the field without mapping null to "".
                return statusRead;
            }
            set
            {
                if (statusRead != value)
                {
                    SetChanging ("StatusRead");
                    statusRead = value;
                    SetChanged ("StatusRead");
                }
            }
        }


        #endregion

        #region Write

        /// <summary>
        /// Write triggering does not feed any derived flag, so only its own name is announced.
        /// </summary>
        public bool IsTriggerWrite
        {
            set
            {
                if (isTriggerWrite != value)
                {
                    SetChanging ("IsTriggerWrite");
                    isTriggerWrite = value;
                    SetChanged ("IsTriggerWrite");
                }
            }
            get
            {
                return isTriggerWrite;
            }
        }

        public bool IsTagChanged
        {
            set
            {
                if (isTagChanged != value)
                {
                    SetChanging ("IsTagChanged");
                    isTagChanged = value;
                    SetChanged ("IsTagChanged");
                }
            }
            get
            {
                return isTagChanged;
            }
        }

        public string TriggerWrite
        {
            get
            {
                // As with TriggerRead, a null field reads as "", while the setter compares the raw
                // field value.
                return triggerWrite?? "";
            }
            set
            {
                if (triggerWrite != value)
                {
                    SetChanging ("TriggerWrite");
                    triggerWrite = value;

                    SetChanged ("TriggerWrite");
                }
            }
        }

        public string StatusWrite
        {
            get
            {
                return statusWrite;
            }
            set
            {
                if (statusWrite != value)
                {
                    SetChanging ("StatusWrite");
                    statusWrite = value;
                    SetChanged ("StatusWrite");
                }
            }
        }

        #endregion

        #region device

        public string Status
        {
            get
            {
                // The null-to-"" mapping applies to reads only, and the setter stores null as
                // given.
                return status?? "";
            }
            set
            {
                if (status != value)
                {
                    SetChanging ("Status");
                    status = value;
                    SetChanged ("Status");
                }
            }
        }
        #endregion

        #region driver

        public bool WriteOnTagChangedInBlock
        {
            get
            {
                // While the nullable field has no value, the getter reports true.
                return writeOnTagChangedInBlock.HasValue ? writeOnTagChangedInBlock.Value : true;
            }
            set
            {
                // An unset field counts as a change even when value is true. The first assignment
                // therefore always stores the value and notifies, and from then on HasValue is
                // true.
                if (!writeOnTagChangedInBlock.HasValue || writeOnTagChangedInBlock.Value != value)
                {
                    SetChanging ("WriteOnTagChangedInBlock");
                    writeOnTagChangedInBlock = value;
                    SetChanged ("WriteOnTagChangedInBlock");
                }
            }
        }

        public DriverTypes Type
        {
            get
            {
                return driverType;
            }
            set
            {
                if (driverType != value)
                {
                    // Only SetChanged is called for Type, and no SetChanging precedes the store.
                    driverType = value;
                    SetChanged ("Type");
                }
            }
        }

        #endregion

        #region Device

        public string AuthPassword
        {
            get
            {
                return authPassword;
            }
            set
            {
                // The passwords follow the same guard: the new string is stored as given, with no
                // check for null or empty values, and each change raises both notifications.
                if (authPassword != value)
                {
                    SetChanging("AuthPassword");
                    authPassword = value;
                    SetChanged("AuthPassword");
                }
            }
        }

        public string PrivPassword
        {
            get
            {
                return privPassword;
            }
            set
            {
                if (privPassword != value)
                {
                    SetChanging("PrivPassword");
                    privPassword = value;
                    SetChanged("PrivPassword");
                }
            }
        }
        #endregion
    }
}
