/*
 * Turns a property name given as an object into a BACnet property identifier. It switches on the
 * first character of the name and then compares the whole name for exact, case-sensitive equality.
 * A null, empty or unrecognised name yields PROP_OBJECT_IDENTIFIER rather than an error, so
 * callers cannot tell an unknown name from a real "Object_Identifier".
 */
using System.IO.BACnet;
namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Returns the matching identifier, or PROP_OBJECT_IDENTIFIER when nothing matches. The
        /// argument must be null or a string: any other runtime type makes the string casts throw
        /// InvalidCastException.
        /// </summary>
        static BacnetPropertyIds ParsePropertyId8(object i)
        {
            int len;
            char firstbyte;
            if (i != null)
            {
                // An empty string skips the switch, because indexing [0] on it would throw, and
                // ends at the fallback below.
                len = ((string)i).Length;
                if (len > 0)
                {
                    firstbyte = ((string)i)[0];
                    // Switching on the first character limits how many full-string comparisons
                    // run. For example, "Present_Value" reaches case 'P' and is tested against
                    // only three names.
                    switch (firstbyte)
                    {
                        case 'D':
                            // The == operator on strings is ordinal and case-sensitive, so
                            // "description" starts with 'd', reaches the default case and yields
                            // PROP_OBJECT_IDENTIFIER.
                            if ((string)i == "Description")
                            {
                                return BacnetPropertyIds.PROP_DESCRIPTION;
                            }
                            // A known first letter with an unmatched name, such as "Descr", breaks
                            // out of the switch and falls to the return after it.
                            break;
                        case 'L':
                            if ((string)i == "List_Of_Object_Property_References")
                            {
                                return BacnetPropertyIds.PROP_LIST_OF_OBJECT_PROPERTY_REFERENCES;
                            }
                            break;
                        case 'E':
                            if ((string)i == "Exception_Schedule")
                            {
                                return BacnetPropertyIds.PROP_EXCEPTION_SCHEDULE;
                            }
                            else if ((string)i == "Effective_Period")
                            {
                                return BacnetPropertyIds.PROP_EFFECTIVE_PERIOD;
                            }
                            break;
                        case 'S':
                            if ((string)i == "Status_Flags")
                            {
                                return BacnetPropertyIds.PROP_STATUS_FLAGS;
                            }
                            else if ((string)i == "Schedule_Default")
                            {
                                return BacnetPropertyIds.PROP_SCHEDULE_DEFAULT;
                            }
                            break;
                        case 'W':
                            if ((string)i == "Weekly_Schedule")
                            {
                                return BacnetPropertyIds.PROP_WEEKLY_SCHEDULE;
                            }
                            break;
                        case 'O':
                            if ((string)i == "Out_Of_Service")
                            {
                                return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                            }
                            else if ((string)i == "Object_Name")
                            {
                                return BacnetPropertyIds.PROP_OBJECT_NAME;
                            }
                            else if ((string)i == "Object_Type")
                            {
                                return BacnetPropertyIds.PROP_OBJECT_TYPE;
                            }
                            else if ((string)i == "Object_Identifier")
                            {
                                return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                            }
                            break;
                        case 'P':
                            if ((string)i == "Profile_Name")
                            {
                                return BacnetPropertyIds.PROP_PROFILE_NAME;
                            }
                            else if ((string)i == "Priority_For_Writing")
                            {
                                return BacnetPropertyIds.PROP_PRIORITY_FOR_WRITING;
                            }
                            else if ((string)i == "Present_Value")
                            {
                                return BacnetPropertyIds.PROP_PRESENT_VALUE;
                            }
                            break;
                        case 'R':
                            if ((string)i == "Reliability")
                            {
                                return BacnetPropertyIds.PROP_RELIABILITY;
                            }
                            break;
                        // Any first letter without its own case returns the fallback at once,
                        // giving the same result as the path through the final return.
                        default:
                            return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                    }
                }
            }
            // Reached for null, empty, or a name whose first letter has a case but which matches
            // none of that case's names.
            return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
        }
    }
}
