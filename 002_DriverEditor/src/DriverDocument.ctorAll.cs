/*
 * Exposes a driver document's connection settings (SNMP trap ports and communities, BACnet device
 * id, Allen-Bradley and Siemens model choices, subscribed items, timeout) as properties that raise
 * SetChanging before and SetChanged after a store, and only when the value differs. Several flags
 * are computed from stored fields, so the setters of their inputs also announce those flags.
 * ABType and SiemensType reads depend on DriversMBVibibility, which checks on every read whether a
 * library file exists under the install path. It also gives indexed access to document properties
 * and to the logic expressions that enable them.
 */
using Editors;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Kernel;
using Kernel.Helpers;
using DriverEditor.Objects.Properties;
using Kernel.Logic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System;
using System.Windows;

namespace DriverEditor
{
    [KnownType(typeof(LogicalExpr))]
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Each setter here compares first, so assigning the current value raises no notifications.
        /// </summary>
        public int SnmpTrapPortReceiver
        {
            get => snmpTrapPortReceiver;
            set
            {
                if (snmpTrapPortReceiver != value)
                {
                    SetChanging(nameof(SnmpTrapPortReceiver));
                    snmpTrapPortReceiver = value;
                    SetChanged(nameof(SnmpTrapPortReceiver));
                }
            }
        }

        public int SnmpTrapPortSender
        {
            get => snmpTrapPortSender;
            set
            {
                if (snmpTrapPortSender != value)
                {
                    SetChanging(nameof(SnmpTrapPortSender));
                    snmpTrapPortSender = value;
                    SetChanged(nameof(SnmpTrapPortSender));
                }
            }
        }

        public string SnmpReadComunity
        {
            get => snmpReadCommunity;
            set
            {
                if (snmpReadCommunity != value)
                {
                    SetChanging(nameof(SnmpReadComunity));
                    snmpReadCommunity = value;
                    SetChanged(nameof(SnmpReadComunity));
                }
            }
        }

        public string SnmpWriteComunity
        {
            get => snmpWriteCommunity;
            set
            {
                if (snmpWriteCommunity != value)
                {
                    SetChanging(nameof(SnmpWriteComunity));
                    snmpWriteCommunity = value;
                    SetChanged(nameof(SnmpWriteComunity));
                }
            }
        }

        public string BacnetDeviceId
        {
            get => bacnetDeviceId;
            set
            {
                if (bacnetDeviceId != value)
                {
                    SetChanging(nameof(BacnetDeviceId));
                    bacnetDeviceId = value;
                    SetChanged(nameof(BacnetDeviceId));
                }
            }
        }

        /// <summary>
        /// IsABLegacy and ShowABModel are computed from modelIndex and have no setters of their
        /// own, so this setter announces them too.
        /// </summary>
        public int ModelIndex
        {
            get => modelIndex;
            set
            {
                if (modelIndex != value)
                {
                    SetChanging(nameof(ModelIndex));
                    modelIndex = value;
                    SetChanged(nameof(ModelIndex));
                    SetChanged(nameof(IsABLegacy));
                    SetChanged(nameof(ShowABModel));
                }
            }
        }

        public string SiemensTypeConnection
        {
            get => siemensTypeConnection;
            set
            {
                if (siemensTypeConnection != value)
                {
                    SetChanging(nameof(SiemensTypeConnection));
                    siemensTypeConnection = value;
                    SetChanged(nameof(SiemensTypeConnection));
                }
            }
        }

        public string SubscribeItems
        {
            get => subscribeItems;
            set
            {
                if (subscribeItems != value)
                {
                    SetChanging(nameof(SubscribeItems));
                    subscribeItems = value;
                    SetChanged(nameof(SubscribeItems));
                }
            }
        }
        public bool ReadOnlyOnScreen
        {
            get => readOnlyOnScreen;
            set
            {
                if (readOnlyOnScreen != value)
                {
                    SetChanging(nameof(ReadOnlyOnScreen));
                    readOnlyOnScreen = value;
                    SetChanged(nameof(ReadOnlyOnScreen));
                }
            }
        }

        /// <summary>
        /// Any model index other than 0 and 1 counts as legacy: 2 gives true, 1 gives false.
        /// ShowABModel also needs ABType to read 0, which cannot happen while the library file is
        /// absent, because ABType then reads 1.
        /// </summary>
        public bool IsABLegacy => modelIndex != 0 && modelIndex != 1;
        public bool ShowABModel => ABType == 0 && modelIndex != 0 && modelIndex != 1;

        public int ABLegacyDriverIndex
        {
            get => abLegacyDriverIndex;
            set
            {
                if (abLegacyDriverIndex != value)
                {
                    SetChanging(nameof(ABLegacyDriverIndex));
                    abLegacyDriverIndex = value;
                    SetChanged(nameof(ABLegacyDriverIndex));
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises no change notifications.
        /// </summary>
        public bool IsDriverDevice
        {
            get => isDriverDevice;
            set
            {
                if (isDriverDevice != value)
                {
                    isDriverDevice = value;
                }
            }
        }

        public int SiemensType
        {
            // When the library file is absent, reads return 1 whatever is stored. The setter
            // compares against the stored field, so storing 0 then still notifies, yet reads keep
            // returning 1.
            get => DriversMBVibibility != Visibility.Visible ? 1 : siemensType;
            set
            {
                if (siemensType != value)
                {
                    SetChanging(nameof(SiemensType));
                    siemensType = value;
                    SetChanged(nameof(SiemensType));
                    // IsNotABSiemensGE reads SiemensType, so it is announced here by its literal
                    // name.
                    SetChanged("IsNotABSiemensGE");
                }
            }
        }

        public int ABType
        {
            // This is the inverse of SiemensType: the stored value shows only while the library
            // file is present, otherwise reads return 1.
            get => DriversMBVibibility == Visibility.Visible ? abType : 1;
            set
            {
                if (abType != value)
                {
                    SetChanging(nameof(ABType));
                    abType = value;
                    SetChanged(nameof(ABType));
                    SetChanged("ShowABModel");
                    SetChanged("IsNotABSiemensGE");
                }
            }
        }

        public List<DriverDocumentProperty> PropsDocument { get => PropsDocument_; set => PropsDocument_ = value; }

        /// <summary>
        /// Returns null for an index at or past the end of the list.
        /// </summary>
        public string GetPropsDocumentValue(int index)
        {
            if (PropsDocument_.Count > index)
            {
                return PropsDocument_[index].Value;
            }
            return null;
        }

        public void CreatePropDocumentLogic()
        {
            // Passes the index of the last entry, so it acts on the most recently appended
            // property; with an empty list the index is -1.
            UpdatePropsLogic(PropsDocument_.Count - 1);
        }

        public string GetDriverKey()
        {
            // The channel name is computed once and reused; a null or empty result is recomputed
            // on the next call.
            if (string.IsNullOrEmpty(cachedText))
            {
                cachedText = GetChannelName(false);
            }
            return cachedText;
        }

        public bool IsPropDocumentLocigEnabled(int index)
        {
            // An index with no entry, or with a null expression, counts as enabled; otherwise the
            // expression is evaluated as a bool on each call.
            if (propsDocumentLogics.ContainsKey(index))
            {
                var expr = propsDocumentLogics[index];
                if (expr != null) return expr.Execute<bool>();
            }
            return true;
        }

        public int Timeout
        {
            // Reads fall back to 1000 when the stored value is zero or negative, while the setter
            // stores the raw value, so setting -5 stores -5 and reads give 1000.
            get => timeout > 0 ? timeout : 1000;
            set
            {
                if (timeout != value)
                {
                    SetChanging(nameof(Timeout));
                    timeout = value;
                    SetChanged(nameof(Timeout));
                }
            }
        }

        /// <summary>
        /// This hits the file system on each read, and ABType, SiemensType and the flags built on
        /// them call it repeatedly.
        /// </summary>
        public Visibility DriversMBVibibility => File.Exists(Paths.AppendInstallPath("AutomatedSolutions.ASComm.dll")) ? Visibility.Visible : Visibility.Collapsed;

        public bool IsNotABSiemensGE
        {
            get
            {
                // Trace: S7 with SiemensType 0 gives false, S7 with SiemensType 1 falls through to
                // true, GEF_Fanuc gives false, AB_Eip gives true only when ABType reads 1, and
                // every other type gives true.
                if (Type == DriverTypes.S7 && SiemensType != 1) return false;
                if (Type == DriverTypes.GEF_Fanuc) return false;
                if (Type == DriverTypes.AB_Eip) return ABType == 1;
                return true;
            }
        }
    }
}
