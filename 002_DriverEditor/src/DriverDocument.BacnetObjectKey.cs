/*
 * Turns a three-part object reference into a single key string. The first part is matched against
 * the numbers 0 to 24 to get an object type name. That name and DriverName are used to fetch a
 * property list from JsonHelper, and the third part indexes into that list to pick a property
 * name. The property name is then grouped into a numeric kind. Type name, second part, property
 * name and kind are joined with a separator.
 */
#region Using

using System.Collections.Generic;

using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;

#endregion

namespace DriverEditor
{
    public partial class DriverDocument : AbstractDocument,IDriverDocument,IDriverAsDeviceDocument
    {
        /// <summary>
        /// Returns an empty string unless parts has exactly three entries; otherwise the result
        /// always has four separated fields, even when lookups fail.
        /// </summary>
        private string BuildObjectReferenceKey(string[] parts)
        {
            string ds = string.Empty;
            // execption_type is only the field separator; it is written before every field,
            // including the first, so the key starts with it.
            string execption_type = "¨";
            List<string> mlist = null;
            int tempnum;
            int propertyKind;

            if (parts == null || parts.Length != 3)
                return ds;

            string tempdeep = "";
            string ircbid = "";
            string ID = parts[0];

            // The number is compared as text, so "01" or " 1" match no case. An unmatched ID
            // leaves ircbid empty, and that empty name is still passed to the lookup below.
            switch (ID)
            {
                case "0":
                    ircbid = "Accumulator";
                    break;
                case "1":
                    ircbid = "Analog_Input";
                    break;
                case "2":
                    ircbid = "Analog_Output";
                    break;
                case "3":
                    ircbid = "Analog_Value";
                    break;
                case "4":
                    ircbid = "Averaging";
                    break;
                case "5":
                    ircbid = "Binary_Input";
                    break;
                case "6":
                    ircbid = "Binary_Output";
                    break;
                case "7":
                    ircbid = "Binary_Value";
                    break;
                case "8":
                    ircbid = "Calendar";
                    break;
                case "9":
                    ircbid = "Command";
                    break;
                case "10":
                    ircbid = "Device";
                    break;
                case "11":
                    ircbid = "Event_Enrollment";
                    break;
                case "12":
                    ircbid = "File";
                    break;
                case "13":
                    ircbid = "Group";
                    break;
                case "14":
                    ircbid = "Life_Safety_Point";
                    break;
                case "15":
                    ircbid = "Life_Safety_Zone";
                    break;
                case "16":
                    ircbid = "Loop";
                    break;
                case "17":
                    ircbid = "Multi_State_Input";
                    break;
                case "18":
                    ircbid = "Multi_State_Output";
                    break;
                case "19":
                    ircbid = "Multi_State_Value";
                    break;
                case "20":
                    ircbid = "Notification_Class";
                    break;
                case "21":
                    ircbid = "Program";
                    break;
                case "22":
                    ircbid = "Pulse_Converter";
                    break;
                case "23":
                    ircbid = "Schedule";
                    break;
                case "24":
                    ircbid = "Trend_Log";
                    break;
            }

            // The property list depends on both the driver and the object type, so the same index
            // can name different properties for different types.
            mlist = JsonHelper.GetItemsDepedentValue(DriverName, ircbid);

            // A third part that is not a number, is negative, or is past the end of the list
            // leaves tempdeep empty; the key is still built, with an empty property field and kind
            // 1.
            if (int.TryParse(parts[2], out tempnum) && tempnum >= 0 && mlist.Count > tempnum)
                tempdeep = mlist[tempnum];

            // Property names are grouped into kinds 2, 3 and 4, or given single values 44, 60 and
            // 61. Any other name, including an empty one, gets kind 1.
            switch (tempdeep)
            {
                case "Prescale":
                case "Limit_Enable":
                case "Last_Restore_Time":
                case "Time_Of_Device_Restart":
                case "Time_Of_Active_Time_Reset":
                case "Time_Of_State_Count_Reset":
                    propertyKind = 2;
                    break;

                case "Event_Enable":
                case "Acked_Transitions":
                case "Event_Time_Stamps":
                case "Event_Message_Texts":
                case "Device_Address_Binding":
                case "Event_Message_Texts_Config":
                    propertyKind = 3;
                    break;

                case "Status_Flags":
                case "Object_Property_Reference":
                    propertyKind = 4;
                    break;

                case "Protocol_Services_Supported":
                    propertyKind = 44;
                    break;

                case "Protocol_Object_Types_Supported":
                    propertyKind = 60;
                    break;

                case "Object_List":
                    propertyKind = 61;
                    break;

                default:
                    propertyKind = 1;
                    break;
            }

            // Example: parts {"1","5","3"} gives Analog_Input; if mlist[3] is "Status_Flags", the
            // key is "¨Analog_Input¨5¨Status_Flags¨4". The second part is copied through
            // unchanged.
            ds = execption_type + ircbid + execption_type + parts[1] + execption_type + tempdeep + execption_type + propertyKind.ToString();
            return ds;
        }
    }
}
