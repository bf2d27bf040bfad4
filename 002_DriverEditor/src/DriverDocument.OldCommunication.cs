/*
 * Converts a tag's old communication text into the newer per-driver item string, but only while
 * the document needs its DLL recompiled. UpdateOldCommunication reads the Comm text from an ITag
 * or a DynamicVector, takes the third tab-separated field, splits it on '¨' and passes the pieces
 * to a builder chosen by DriverName. The Modbus, Mqtt and Snmp builders shown here turn numeric
 * codes into names and join the result with '¨', starting with a leading '¨'. Missing text, too
 * few fields or an unlisted driver yield null.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System.Runtime.Loader;
using Microsoft.CSharp;
using System.CodeDom.Compiler;

namespace DriverEditor
{
    public partial class DriverDocument : AbstractDocument,IDriverDocument,IDriverAsDeviceDocument
    {
        #region Public Methods

        #region VECCHIAMENTE , 


        public string UpdateOldCommunication (ITypeString tag)
        {
            ITag typTag = tag as ITag;
            DynamicVector dv = tag as DynamicVector;
			string comm;          
            // ITag is tested before DynamicVector, so an object that is both takes its text from
            // typTag.Comm.ValueString.
            if (NeedRecompileDll)
            {

                if (typTag != null)
                    comm = typTag.Comm.ValueString;
                else if (dv != null)
                    comm = dv.Comm;
                else
                    comm = null;
                
            }
            else
            {
                return null;
            }

			if (comm == null || string.IsNullOrEmpty(comm)) { return null; }

			// With "a\tb\t100¨3¨1¨x", vec[2] is "100¨3¨1¨x" and items becomes ["100","3","1","x"].
			// Text with fewer than three tab fields returns null.
			string[] vec = comm.Split('\t');
            if (vec.Length <= 2) { return null; }

            string[] items = vec[2].Split('¨');

			string type = this.DriverName;
            // Names are compared exactly and case-sensitively. "AB" and "Allen-Bradley" share one
            // converter, and Siemens also receives the tag's StringType.
            if (type == "Snmp") return BuildSnmpItem(items);
            else if (type == "Modbus") return BuildModbusItems(items);
            else if (type == "Bacnet") return BuildObjectReferenceKey(items);
            else if (type == "Mqtt")   return BuildMqttItem(items);
            else if (type == "AB" || type == "Allen-Bradley") return ConvertitDataType(items);
            else if (type == "Siemens")return updateOldSiemensItems(items, tag.StringType);
            else return null;
            
        }

        /// <summary>
        /// Needs exactly four items, or it returns an empty string rather than null. The output
        /// puts the area name before the address, so ["100","3","1","x"] becomes
        /// "¨HoldingRegister¨100¨Word¨x". Unknown area or type codes are copied through unchanged.
        /// </summary>
        private string BuildModbusItems(string[] a)
        {
            string comm = string.Empty;
            if (a != null && a.Length == 4)
            {
                comm += "¨";

                if (a[1] == "0") comm += "CoilStatus" + "¨";
                else if (a[1] == "1") comm += "InputStatus" + "¨";
                else if (a[1] == "2") comm += "InputRegister" + "¨";
                else if (a[1] == "3") comm += "HoldingRegister" + "¨";
                else comm += a[1] + "¨";

                comm += a[0] + "¨";

                if (a[2] == "0") comm += "bit" + "¨";
                else if (a[2] == "1") comm += "Word" + "¨";
                else if (a[2] == "2") comm += "DWord" + "¨";
                else if (a[2] == "3") comm += "String" + "¨";
                else if (a[2] == "4") comm += "Float" + "¨";
                else comm += a[2] + "¨";

                comm += a[3];
            }

            return comm;
        }
        /// <summary>
        /// Keeps all three items in order behind a leading '¨'. Any other count gives an empty
        /// string.
        /// </summary>
        private string BuildMqttItem(string[] a)
        {
            string comm = string.Empty;
            if (a != null && a.Length == 3)
            {
                comm = "¨"+a[0] + "¨" + a[1] + "¨" + a[2];
            }



            return comm;
        }
        /// <summary>
        /// Needs exactly five items, or it returns an empty string. Unmatched codes fall back to
        /// v1, INT and COLDSTART rather than being copied, so ["9","1.3","2","0","p"] gives
        /// "¨v1¨1.3¨OCTETSTRINGHEX¨COLDSTART¨p".
        /// </summary>
        private string BuildSnmpItem(string[] a)
        {
            string comm = string.Empty;
            if (a != null && a.Length == 5)
            {
                comm += "¨";

                if (a[0] == "1") comm += "v2";
                else if (a[0] == "2") comm += "v3";
                else comm += "v1";

                comm += "¨" + a[1] + "¨";

                if (a[2] == "1") comm += "OCTETSTRING";
                else if (a[2] == "2") comm += "OCTETSTRINGHEX";
                else if (a[2] == "3") comm += "OID";
                else if (a[2] == "4") comm += "IPADDRESS";
                else if (a[2] == "5") comm += "COUNTER32";
                else if (a[2] == "6") comm += "GAUGE";
                else if (a[2] == "7") comm += "TIMETICKS";
                else if (a[2] == "8") comm += "OPAQUE";
                else if (a[2] == "9") comm += "COUNTER64";
                else if (a[2] == "10") comm += "UINT";
                else comm += "INT";

                comm += "¨";

                if (a[3] == "1") comm += "WARMSTART";
                else if (a[3] == "2") comm += "LINKDOWN";
                else if (a[3] == "3") comm += "LINKUP";
                else if (a[3] == "4") comm += "AUTHFAIL";
                else comm += "COLDSTART";

                comm += "¨" + a[4];
            }
            return comm;
        }
        #endregion  VECCHIAMENTE 


        #endregion Public Methods
    }
}
