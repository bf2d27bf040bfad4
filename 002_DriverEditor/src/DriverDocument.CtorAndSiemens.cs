/*
 * Sets up a driver document with default connection settings and turns older item descriptions
 * into strings of fields joined by "¨". The constructor fills every setting with a default and
 * creates both property collections. CreateDeviceProperties moves the IP, model index and Siemens
 * connection type fields into the Properties list, then clears each field so a repeated call does
 * not add it twice. updateOldSiemensItems and ConvertitDataType only transform the array they are
 * given and never touch document state.
 */
using System.Collections.Generic;

using Editors;

using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Tag;

using DriverEditor.Objects.Properties;

namespace DriverEditor
{
    /// <summary>
    /// Render the document o Driver Editor
    /// </summary>
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        #region internal properties
        /// <summary>
        /// Reads and writes the same list held in propsDocument, so a setter call replaces that
        /// backing list.
        /// </summary>
        internal List<DriverDocumentProperty> Properties
        {
            get => propsDocument;
            set => propsDocument = value;
        }
        #endregion

        /// <summary>
        /// Both collections are created here, so Properties is never null on a newly built
        /// document.
        /// </summary>
        public DriverDocument()
        {
            enable = "TRUE";
            ip = "127.0.0.1";
            port = 502;
            isRefreshTimeRead = true;
            refreshTime = 1000;
            isTagChanged = true;
            snmpTrapPortReceiver = 161;
            snmpTrapPortSender = 162;
            snmpReadCommunity = "public";
            snmpWriteCommunity = "public";
            bacnetDeviceId = "";
            mqttBroker = "";
            mqttUser = "";
            mqttPassword = "";
            timeout = 1000;
            subscribeItems = "TRUE";
            propsDocumentLogics = new Dictionary<int, ILogicalExpr>();
            propsDocument = new List<DriverDocumentProperty>();
            writeOnTagChangedInBlock = false;
        }

        /// <summary>
        /// Needs exactly three parts and returns an empty string otherwise. A known type name in
        /// prms[2] is kept as is; any other type is inferred from the address in prms[0].
        /// </summary>
        public string updateOldSiemensItems(string[] prms, string tagType)
        {
            var str = string.Empty;

            if (prms == null || prms.Length != 3)
                return str;

            var list = new List<string>
            {
                "Bool", "Byte", "Date", "DInt", "DWord",
                "Int", "LReal", "Real", "SInt", "UDInt",
                "USInt", "Word",
            };

            // Example: {"A", "x", "Int"} returns "¨x¨Int", built from prms[1] rather than the
            // address.
            if (list.Contains(prms[2]))
            {
                str = "¨" + prms[1] + "¨" + prms[2];
                return str;
            }

            var type = "Byte";
            var address = prms[0];

            // Strips a one-letter area prefix, or else a two-letter "SM" or "DB" prefix, so the
            // size letter comes first. Example: "MW10" becomes "W10".
            if (address.StartsWith("M")
                || address.StartsWith("T")
                || address.StartsWith("Z")
                || address.StartsWith("C")
                || address.StartsWith("I")
                || address.StartsWith("E")
                || address.StartsWith("A")
                || address.StartsWith("Q"))
                address = address.Substring(1);
            else if (address.StartsWith("SM") || address.StartsWith("DB"))
                address = address.Substring(2);

            // Drops a leading S or U so that "SW" or "UD" is read by its size letter. Example:
            // "DBSW4" becomes "SW4" above and then "W4" here.
            if (address.StartsWith("SB")
                || address.StartsWith("SW")
                || address.StartsWith("SD")
                || address.StartsWith("UB")
                || address.StartsWith("UW")
                || address.StartsWith("UD"))
                address = address.Substring(1);

            var result = address.ToUpper();

            // "DW" is tested before "D" so it gives DWord. A "D" address gives Real only when
            // tagType names the Float tag type. Example: "MD4" with a Float tag gives Real. An
            // address that matches no prefix keeps the Byte default.
            if (result.StartsWith("X")) type = "Bool";
            else if (result.StartsWith("B")) type = "Byte";
            else if (result.StartsWith("W")) type = "Word";
            else if (result.StartsWith("DW")) type = "DWord";
            else if (result.StartsWith("D")) type = tagType == EnumTagType.Float.ToString() ? "Real" : "DWord";
            else if (result.StartsWith("F")) type = "Real";
            else if (result.StartsWith("ST")) type = "String";
            else if (result.StartsWith("SST")) type = "String";

            // The result keeps the original prms[0] and not the stripped address.
            str = "¨" + prms[0] + "¨" + type;
            return str;
        }

        /// <summary>
        /// Each source field is cleared after it is copied, which acts as the "already added"
        /// marker.
        /// </summary>
        private void CreateDeviceProperties()
        {
            if (ip != null)
            {
                var ipProperty = new DriverDocumentProperty()
                {
                    Name = "IP",
                    Type = "string",
                    Value = ip
                };
                Properties.Add(ipProperty);
                ip = null;
            }

            // An index outside 0 to 4 still adds a Model property, but its Value is left unset.
            if (modelIndex != -1)
            {
                var model = new DriverDocumentProperty()
                {
                    Name = "Model",
                    Type = "string"
                };

                switch (modelIndex)
                {
                    case 0: model.Value = "S7_200"; break;
                    case 1: model.Value = "S7_300"; break;
                    case 2: model.Value = "S7_400"; break;
                    case 3: model.Value = "S7_1200"; break;
                    case 4: model.Value = "S7_1500"; break;
                }

                Properties.Add(model);
                modelIndex = -1;
            }

            if (siemensTypeConnection != null)
            {
                var typeConnection = new DriverDocumentProperty()
                {
                    Name = "TypeConnection",
                    Type = "string",
                    Value = siemensTypeConnection
                };
                Properties.Add(typeConnection);
                // Clearing siemensTypeConnection keeps a later call from adding TypeConnection
                // again.
                siemensTypeConnection = null;
            }
        }

        /// <summary>
        /// Needs exactly five parts and returns an empty string otherwise. The numeric code in a[1]
        /// chooses the type name. A null or unknown code leaves BOOL.
        /// </summary>
        private string ConvertitDataType(string[] a)
        {
            var t = string.Empty;

            if (a == null || a.Length != 5)
                return t;

            var type = "BOOL";
            var code = a[1];

            if (code != null)
            {
                if (code.Length == 1)
                {
                    switch (code[0])
                    {
                        case '1': type = "SINT"; break;
                        case '2': type = "INT"; break;
                        case '3': type = "DINT"; break;
                        case '4': type = "REAL"; break;
                        case '5': type = "STRING"; break;
                        case '6': type = "LINT"; break;
                        case '7': type = "USINT"; break;
                        case '8': type = "UINT"; break;
                        case '9': type = "UDINT"; break;
                    }
                }
                else if (code.Length == 2)
                {
                    switch (code)
                    {
                        case "10": type = "ULINT"; break;
                        case "11": type = "LREAL"; break;
                        case "12": type = "DWORD"; break;
                    }
                }
            }

            // a[3] is left out. Example: {"T", "4", "x", "y", "z"} gives "¨T¨REAL¨x¨z".
            t = string.Concat("¨", a[0], "¨", type, "¨", a[2], "¨", a[4]);
            return t;
        }
    }
}
