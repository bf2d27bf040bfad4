/*
 * Turns a BACnet property name plus a raw value into a typed value: a string, int, uint, bool,
 * BacnetBitString or BacnetDeviceObjectPropertyReference. Both static helpers work the same way.
 * They return null for a null name or value, narrow the name by its length and one character,
 * confirm it with an exact, case-sensitive string comparison, and only then convert.
 * convertValueCOV handles event, fault and notification properties, while convertValue handles the
 * Archive, Read_Only, File_*, Record_Count and Modification_Date set. A name that matches nothing
 * gives null, but an exception from Convert or Parse reaches the caller, because the conversions
 * run after the try block.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Объекты устройства допускающие подписку COV
        /// </summary>
        static object convertValueCOV(string p, object o)
        {
            // Stays null on every path that does not reach a matching conversion, so the caller
            // gets null for an unknown property.
            object convertOut = null;
            // A null value is checked before the name, so null is returned for any property, known
            // or not, and no conversion is tried.
            if (o == null) return convertOut;
            try
            {
                // Without this guard, reading Length on the next line would fail for a null name.
                if (p == null) return convertOut;

                // The length is the first filter. For example, "Status_Flags" has 12 characters,
                // so only the three 12-character names are checked next.
                int pLen = ((string)p).Length;

                char i;

                // A length with no case, such as 8 or 13, leaves the switch and returns null at
                // the end of the try block.
                switch (pLen)
                {
                    //Event_Type
                    //Fault_Type
                    case 10:
                        // Every case-10 name is 10 characters long, so index 0 is in range. 'E'
                        // and 'F' are enough to tell Event_Type from Fault_Type.
                        i = p[0];
                        switch (i)
                        {
                            case 'E':
                                goto labelWordEventType;
                            case 'F':
                                goto labelWordFault;
                        }
                        // Reached when the first letter matches neither candidate, for example
                        // "Xvent_Type", and the method then returns null.
                        break;

                    //Description
                    //Event_State
                    //Notify_Type
                    //Object_Name
                    //Object_Type
                    //Reliability
                    case 11:
                        // For 11-character names, 'O' cannot tell Object_Name from Object_Type, so
                        // the labelWordObject block compares the name against both.
                        i = p[0];
                        switch (i)
                        {
                            case 'D':
                                goto labelWordDescription;
                            case 'E':
                                goto labelEventState;
                            case 'N':
                                goto labelWordNotification;
                            case 'O':
                                goto labelWordObject;
                            case 'R':
                                goto labelWordReliability;
                        }
                        break;

                    //Event_Enable
                    //Profile_Name
                    //Status_Flags
                    case 12:
                        i = p[0];
                        switch (i)
                        {
                            case 'E':
                                goto labelWordEvent;
                            case 'P':
                                goto labelWordProfileName;
                            case 'S':
                                goto labelWordStatusFlags;
                        }
                        break;

                    //Event_Parameters
                    //Fault_Parameters
                    case 16:
                        i = p[0];
                        switch (i)
                        {
                            case 'E':
                                goto labelWordEventParameters;
                            case 'F':
                                goto labelWordFaultParameters;
                        }
                        break;

                    //Acked_Transitions
                    //Event_Time_Stamps
                    //Object_Identifier
                    //Time_Delay_Normal
                    case 17:
                        i = p[0];
                        switch (i)
                        {
                            case 'A':
                                goto labelWordAcked;
                            case 'E':
                                goto labelWordEventTimeStamps;
                            case 'O':
                                goto labelWordObjectIdentifier;
                            case 'T':
                                goto labelWordTime;
                        }
                        break;

                    //Notification_Class
                    case 18:
                        // Lengths 18, 19, 22, 25 and 26 each belong to a single known name, so no
                        // character test is needed here. The exact comparison at the label still
                        // rejects other names of the same length.
                        goto labelWordNotificationClass;

                    //Event_Message_Texts
                    case 19:
                        goto labelWordEventMessageTexts;

                    //Event_Detection_Enable
                    case 22:
                        goto labelWordEventDetectionEnable;

                    //Object_Property_Reference
                    case 25:
                        goto labelWordObjectPropertyReference;

                    //Event_Message_Texts_Config
                    case 26:
                        goto labelWordEventMessageTextsConfig;
                }

            }
            catch (Exception)
            {
                // The bare throw rethrows the exception with its stack trace unchanged. Only the
                // dispatch code runs inside the try, so conversion errors raised after the labels
                // are not handled here either.
                throw;
            }

            // Reached when the length or the selected character matched no label. A close miss
            // such as "status_flags" also ends here, because the character tests are
            // case-sensitive.
            return convertOut;

        // Each label repeats a full ordinal comparison because the length and one character only
        // narrow the choice. "Event_Tipe", for example, reaches this label but returns null
        // through labelExceptOut.
        labelWordEventType:
            if (p == "Event_Type")
            {
                // Convert.ToInt32 accepts numeric types and numeric strings. Text such as "abc"
                // throws FormatException, and a value outside the Int32 range throws
                // OverflowException.
                convertOut = Convert.ToInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordFault:
            if (p == "Fault_Type")
            {
                convertOut = Convert.ToInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordDescription:
            if (p == "Description")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelEventState:
            if (p == "Event_State")
            {
                // A negative value such as -1 makes Convert.ToUInt32 throw OverflowException
                // instead of returning null.
                convertOut = Convert.ToUInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordNotification:
            if (p == "Notify_Type")
            {
                convertOut = Convert.ToUInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordObject:
            if (p == "Object_Name")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            // Reached only when the name was not Object_Name. This second test picks out the other
            // 11-character 'O' name.
            if (p == "Object_Type")
            {
                convertOut = Convert.ToUInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordReliability:
            if (p == "Reliability")
            {
                convertOut = Convert.ToUInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordEvent:
            if (p == "Event_Enable")
            {
                // The value is passed as text, whatever its original type, so the bit string is
                // parsed from o.ToString().
                convertOut = BacnetBitString.Parse(o.ToString());
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordProfileName:
            if (p == "Profile_Name")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordStatusFlags:
            if (p == "Status_Flags")
            {
                convertOut = BacnetBitString.Parse(o.ToString());
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordEventParameters:
            if (p == "Event_Parameters")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordFaultParameters:
            if (p == "Fault_Parameters")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordAcked:
            if (p == "Acked_Transitions")
            {
                convertOut = BacnetBitString.Parse(o.ToString());
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordEventTimeStamps:
            if (p == "Event_Time_Stamps")
            {
                // Time stamps are kept as the value's text and not parsed into a structured type.
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordObjectIdentifier:
            if (p == "Object_Identifier")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordTime:
            if (p == "Time_Delay_Normal")
            {
                convertOut = Convert.ToInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordNotificationClass:
            if (p == "Notification_Class")
            {
                convertOut = Convert.ToUInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordEventMessageTexts:
            if (p == "Event_Message_Texts")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordEventDetectionEnable:
            if (p == "Event_Detection_Enable")
            {
                // Convert.ToBoolean accepts bool, numbers (non-zero means true) and the strings
                // "True" or "False" in any letter case. Any other string throws FormatException.
                convertOut = Convert.ToBoolean(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordObjectPropertyReference:
            if (p == "Object_Property_Reference")
            {
                // This is the only property in either method that is parsed into a device object
                // property reference, again from the value's text.
                convertOut = BacnetDeviceObjectPropertyReference.Parse(o.ToString());
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordEventMessageTextsConfig:
            if (p == "Event_Message_Texts_Config")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        // This label is reached only after a successful conversion, so convertOut is non-null here
        // unless ToString itself returned null.
        labelFExit:
            return convertOut;
        // The name reached a label but differed from the expected name, so null is returned just
        // as it is for an unknown length.
        labelExceptOut:
            return null;
        }

        /// <summary>
        /// Сборщик объектов в один метод
        /// </summary>
        /// <param name="p">Property</param>
        /// <param name="o">Value</param>
        /// <returns>Объект определенного типа</returns>
        static object convertValue(string p, object o)
        {
            // Like convertValueCOV, this method returns null for a null value or name and for any
            // unrecognised property name.
            object convertOut = null;
            if (o == null) return convertOut;
            try
            {
                if (p == null) return convertOut;

                int pLen = ((string)p).Length;

                char i;

                // These names are not split by their first letter. Same-length names are told
                // apart by the first position where they differ.
                switch (pLen)
                {
                    //Archive
                    case 7:
                        goto labelWordArchive;

                    //Read_Only
                    //File_Size
                    //File_Type
                    case 9:
                        // For nine-character names, index 5 holds the first letter after the
                        // underscore: 'O' in Read_Only, 'S' in File_Size and 'T' in File_Type.
                        i = p[5];
                        switch (i)
                        {
                            case 'O':
                                goto labelWordReadOnly;
                            case 'S':
                                goto labelWordFileSize;
                            case 'T':
                                goto labelWordFileType;
                        }
                        break;

                    //Object_Name
                    //Object_Type
                    //Description
                    case 11:
                        // Index 7 separates the 11-character names: 'N' in Object_Name, 'T' in
                        // Object_Type and lowercase 't' in Description (D-e-s-c-r-i-p-t). Because
                        // of this, the lowercase case label matters.
                        i = p[7];
                        switch (i)
                        {
                            case 'N':
                                goto labelWordObjectName;
                            case 'T':
                                goto labelWordObjectType;
                            case 't':
                                goto labelWordDescription;
                        }
                        break;

                    //Profile_Name
                    //Record_Count
                    case 12:
                        i = p[0];
                        switch (i)
                        {
                            case 'P':
                                goto labelProfileName;
                            case 'R':
                                goto labelWordRecordCount;
                        }
                        // An unmatched first letter on a 12-character name falls through to the
                        // jump after the try block and returns null.
                        break;

                    //Modification_Date
                    //Object_Identifier
                    case 17:
                        i = p[0];
                        switch (i)
                        {
                            case 'M':
                                goto labelModificationDate;
                            case 'O':
                                goto labelWordObjectIdentifier;
                        }
                        break;

                    //File_Access_Method
                    case 18:
                        // File_Access_Method is the only 18-character name here. The label still
                        // compares it exactly.
                        goto labelWordFileAccessMethod;
                }

            }
            catch (Exception)
            {
                throw;
            }
            // Unlike convertValueCOV, the no-match path jumps to the shared null exit label, with
            // the same null result.
            goto labelExceptOut;

        labelWordArchive:
            if (p == "Archive")
            {
                // Archive and Read_Only both go through Convert.ToBoolean. The string "yes" would
                // throw, while 0 gives false and 1 gives true.
                convertOut = Convert.ToBoolean(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordReadOnly:
            if (p == "Read_Only")
            {
                convertOut = Convert.ToBoolean(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordFileSize:
            if (p == "File_Size")
            {
                // File_Size and Record_Count become Int32, so a count above int.MaxValue throws
                // OverflowException.
                convertOut = Convert.ToInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordFileType:
            if (p == "File_Type")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordObjectName:
            if (p == "Object_Name")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordObjectType:
            if (p == "Object_Type")
            {
                convertOut = Convert.ToUInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordDescription:
            if (p == "Description")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelProfileName:
            if (p == "Profile_Name")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordRecordCount:
            if (p == "Record_Count")
            {
                convertOut = Convert.ToInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        labelModificationDate:
            if (p == "Modification_Date")
            {
                // The modification date is kept as the value's text and not parsed as a date, so
                // its format depends on the value's ToString.
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordObjectIdentifier:
            if (p == "Object_Identifier")
            {
                convertOut = o.ToString();
                goto labelFExit;
            }
            goto labelExceptOut;

        labelWordFileAccessMethod:
            if (p == "File_Access_Method")
            {
                // The access method becomes an Int32 from any value that Convert.ToInt32 accepts,
                // such as 0 or "1".
                convertOut = Convert.ToInt32(o);
                goto labelFExit;
            }
            goto labelExceptOut;

        // Returns the converted value, which can be a string, int, uint or bool depending on the
        // property matched.
        labelFExit:
            return convertOut;
        // Reached when the name matched no label, or when a label's exact comparison failed.
        labelExceptOut:
            return null;
        }
    }
}
