/*
 * Turns a BACnet object type name and a property name into a BacnetPropertyIds value by handing
 * the property name to a parser chosen for that object type. The type name is narrowed first by
 * its length and then usually by one character, and only then compared in full, so each name costs
 * at most two full string comparisons. Matching is exact and case-sensitive and expects
 * underscores between words, as in "Analog_Input". A null or unrecognised type name falls back to
 * the parser used for Analog_Input.
 */
using System.IO.BACnet;

namespace DorvaRex;

public partial class BacnetConverterHelper
{
    /// <summary>
    /// The property name is passed unchanged to whichever parser is chosen; only the type name is
    /// inspected here, and the result is whatever that parser returns.
    /// </summary>
    public static BacnetPropertyIds ConvertBacnetProperty(string type, string property)
    {
        // A null type skips the whole dispatch and goes to the fallback at the end, so it behaves
        // like any unknown type rather than throwing.
        if (type != null)
        {
            // Switching on length first groups the names; for example "Device" has length 6 and is
            // the only name checked under case 6, while a length with no case, such as 10, goes
            // straight to the fallback.
            switch (type.Length)
            {
                case 4:
                    // Both "File" and "Loop" have length 4, so the first character chooses which
                    // full comparison to make.
                    switch (type[0])
                    {
                        case 'F':
                            // The full comparison is still needed because only the length and
                            // first letter have matched; a name like "Fxyz" reaches this point,
                            // fails, breaks out and ends at the fallback.
                            if (type == "File")
                            {
                                return ParseFilePropertyId(property);
                            }

                            break;
                        case 'L':
                            if (type == "Loop")
                            {
                                return ResolvePropertyId(property);
                            }

                            break;
                    }

                    break;
                case 5:
                    // Each single-name length case still checks equality, so another five-letter
                    // name does not pick up the Group parser.
                    if (type == "Group")
                    {
                        return ParseGeneralPropertyId(property);
                    }

                    break;
                case 6:
                    if (type == "Device")
                    {
                        return ParsePropertyId4(property);
                    }

                    break;
                case 7:
                    switch (type[0])
                    {
                        case 'C':
                            if (type == "Command")
                            {
                                return ResolveCommandPropertyId(property);
                            }

                            break;
                        case 'P':
                            if (type == "Program")
                            {
                                return ToPropertyId2(property);
                            }

                            break;
                    }

                    break;
                case 8:
                    switch (type[0])
                    {
                        case 'C':
                            if (type == "Calendar")
                            {
                                return ResolveObjectPropertyId(property);
                            }

                            break;
                        case 'S':
                            if (type == "Schedule")
                            {
                                return ParsePropertyId8(property);
                            }

                            break;
                    }

                    break;
                case 9:
                    switch (type[0])
                    {
                        case 'A':
                            if (type == "Averaging")
                            {
                                return ParseStatisticsPropertyId(property);
                            }

                            break;
                        case 'T':
                            if (type == "Trend_Log")
                            {
                                return ParsePropertyId3(property);
                            }

                            break;
                    }

                    break;
                case 11:
                    if (type == "Accumulator")
                    {
                        return ParsePropertyId2(property);
                    }

                    break;
                case 12:
                    switch (type[0])
                    {
                        case 'A':
                            // "Analog_Input" and "Analog_Value" share both length 12 and the
                            // letter 'A', so they are told apart by two comparisons in a row.
                            if (type == "Analog_Input")
                            {
                                return ResolvePropertyId2(property);
                            }

                            if (type == "Analog_Value")
                            {
                                return ParseObjectPropertyId(property);
                            }

                            break;
                        case 'B':
                            // The Binary names share length 12 and the letter 'B' in the same way,
                            // so two comparisons are made in turn.
                            if (type == "Binary_Input")
                            {
                                return PropertyIdFromName2(property);
                            }

                            if (type == "Binary_Value")
                            {
                                return ResolveBinaryValuePropertyId(property);
                            }

                            break;
                    }

                    break;
                case 13:
                    switch (type[0])
                    {
                        case 'A':
                            if (type == "Analog_Output")
                            {
                                return PropertyIdFromName(property);
                            }

                            break;
                        case 'B':
                            if (type == "Binary_Output")
                            {
                                return ConvertToBacnetPropertyIdentifierBinaryOutput(property);
                            }

                            break;
                    }

                    break;
                case 15:
                    if (type == "Pulse_Converter")
                    {
                        return ParsePropertyId6(property);
                    }

                    break;
                case 16:
                    switch (type[0])
                    {
                        case 'E':
                            if (type == "Event_Enrollment")
                            {
                                return ParseEventPropertyId(property);
                            }

                            break;
                        case 'L':
                            if (type == "Life_Safety_Zone")
                            {
                                return ParsePropertyId(property);
                            }

                            break;
                    }

                    break;
                case 17:
                    // All three 17-letter names are switched on index 12 instead of 0 because two
                    // of them begin with 'M'; the character after the prefix "Multi_State_" or
                    // "Life_Safety_" is 'I', 'V' or 'P'. The length check guarantees that index 12
                    // exists.
                    switch (type[12])
                    {
                        case 'I':
                            if (type == "Multi_State_Input")
                            {
                                return GetPropertyId(property);
                            }

                            break;
                        case 'P':
                            // "Life_Safety_Point" is reached through index 12 ('P'), while
                            // "Life_Safety_Zone", at length 16, is handled under its first letter
                            // 'L'.
                            if (type == "Life_Safety_Point")
                            {
                                return ParsePropertyId5(property);
                            }

                            break;
                        case 'V':
                            if (type == "Multi_State_Value")
                            {
                                return MapBacnetPropertyName(property);
                            }

                            break;
                    }

                    break;
                case 18:
                    // "Multi_State_Output" and "Notification_Class" both have length 18 and differ
                    // in their first letter, so index 0 is enough here.
                    switch (type[0])
                    {
                        case 'M':
                            if (type == "Multi_State_Output")
                            {
                                return ParsePropertyId7(property);
                            }

                            break;
                        case 'N':
                            if (type == "Notification_Class")
                            {
                                return MapBacnetPropertyNameAlternate(property);
                            }

                            break;
                    }

                    break;
            }
        }

        // Reached for a null type, a length with no case, and every failed full comparison after a
        // break. It uses the same parser as "Analog_Input", so "Analog_Input" and an unknown type
        // such as "Foo" give the same result for the same property name.
        return ResolvePropertyId2(property);
    }
}
