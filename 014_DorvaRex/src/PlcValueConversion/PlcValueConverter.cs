/*
 * Converts values to and from the VarType and PlcDeviceType enums of MelsecProtocol.Mitsubishi,
 * and between .NET values and lists of boxed objects. ParseVarType and ParseDeviceType turn
 * configuration text into enum values. ToWordList flattens a scalar, array or string into a list,
 * and ConvertToValue turns such a list back into a scalar or typed array for a chosen VarType.
 * ExtractBit and MergeBits read and write one bit of a value through its BitConverter byte array,
 * using the same byte-and-bit indexing as IsBitSet. The class has no fields, so its static methods
 * share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using MelsecProtocol.Mitsubishi;

namespace PlcValueConversion
{
    internal abstract class PlcValueConverter
    {
        /// <summary>
        /// Matching is case-insensitive through ToLower, so "Signed Word" and "signed word" both
        /// give Short. Any text not listed, including a misspelling, gives ByteArray rather than
        /// failing. The argument must be a string: another type throws InvalidCastException at the
        /// cast, and null throws when ToLower is called.
        /// </summary>
        public static VarType ParseVarType(object i)
        {
            string o = ((string)i).ToLower();

            switch (o)
            {
                case "bit":
                    return VarType.Bit;
                case "unsigned word":
                    return VarType.Word;
                case "signed word":
                    return VarType.Short;
                case "unsigned dword":
                    return VarType.DWord;
                case "signed dword":
                    return VarType.Int;
                case "float":
                    return VarType.Float;
                case "string":
                    return VarType.String;
                default:
                    return VarType.ByteArray;
            }
        }

        /// <summary>
        /// Input is upper-cased. Two-letter codes are tried first, then one-letter codes, so "sm"
        /// gives SM and "x" gives X. Longer text such as "XY", or an unlisted letter, gives
        /// PlcDeviceType.None. As in ParseVarType, the argument must be a string.
        /// </summary>
        public static PlcDeviceType ParseDeviceType(object i)
        {
            string o = ((string)i).ToUpper();
            switch (o)
            {
                case "SM":
                    return PlcDeviceType.SM;
                case "SD":
                    return PlcDeviceType.SD;
                case "CS":
                    return PlcDeviceType.CS;
                case "SB":
                    return PlcDeviceType.SB;
                case "SW":
                    return PlcDeviceType.SW;
                case "ST":
                    return PlcDeviceType.ST;
                case "TS":
                    return PlcDeviceType.TS;
                case "SC":
                    return PlcDeviceType.SC;
            }
            int s = o.Length, u;
            if (s == 1)
            {
                // u holds the character code, which the case labels compare against as char
                // constants.
                u = o[0];
                switch (u)
                {
                    case 'B':
                        return PlcDeviceType.B;
                    case 'C':
                        return PlcDeviceType.C;
                    case 'D':
                        return PlcDeviceType.D;
                    case 'F':
                        return PlcDeviceType.F;
                    case 'L':
                        return PlcDeviceType.L;
                    case 'M':
                        return PlcDeviceType.M;
                    case 'R':
                        return PlcDeviceType.R;
                    case 'S':
                        return PlcDeviceType.S;
                    case 'T':
                        return PlcDeviceType.T;
                    case 'W':
                        return PlcDeviceType.W;
                    case 'X':
                        return PlcDeviceType.X;
                    case 'Y':
                        return PlcDeviceType.Y;
                    case 'Z':
                        return PlcDeviceType.Z;
                    default:
                        break;
                }
            }
            return PlcDeviceType.None;
        }

        /// <summary>
        /// Copies the elements of a TElement[] into an object list in order, boxing each one. A
        /// null array gives a list holding one null, and an empty array gives an empty list. The
        /// caller must pass an array of exactly TElement, or the cast throws.
        /// </summary>
        private static List<object> ArrayToList<TElement>(object i)
        {
            List<object> o = new List<object>();
            TElement[] s = (TElement[])i;
            if (s != null)
            {
                if (s.Length != 1)
                {
                    for (int t = 0; t < s.Length; t++)
                    {
                        o.Add(s[t]);
                    }
                }
                else
                {
                    o.Add(s[0]);
                }
            }
            else
            {
                o.Add(null);
            }
            return o;
        }

        /// <summary>
        /// Flattens a value into the list form that ConvertToValue reads back. The runtime type
        /// name picks the branch. A scalar gives a one-element list, an array gives one entry per
        /// element, and a string is cut into two-character pieces. A null input gives an empty
        /// list, while an unsupported type gives a list holding a single null.
        /// </summary>
        public static List<object> ToWordList(object i)
        {
            List<object> o = new List<object>();
            if (i != null)
            {
                string r = i.GetType().Name, y;
                switch (r)
                {
                    case "Boolean":
                        o.Add((bool)i);
                        break;

                    case "Boolean[]":
                        o = ArrayToList<bool>(i);
                        break;

                    case "UInt16":
                        o.Add((ushort)i);
                        break;

                    case "UInt16[]":
                        o = ArrayToList<ushort>(i);
                        break;
                    case "UInt32":
                        o.Add((uint)i);
                        break;

                    case "UInt32[]":
                        o = ArrayToList<uint>(i);
                        break;

                    case "Int16":
                        o.Add((short)i);
                        break;

                    case "Int16[]":
                        o = ArrayToList<short>(i);
                        break;

                    case "Int32":

                        o.Add((int)i);
                        break;

                    case "Int32[]":
                        o = ArrayToList<int>(i);
                        break;

                    case "Single":
                        o.Add((float)i);
                        break;

                    case "Single[]":
                        o = ArrayToList<float>(i);
                        break;

                    case "String":
                        string k = i.ToString();
                        int l = k.Length;

                        if (l > 2)
                        {
                            // m is the chunk count, the length divided by two and rounded up.
                            // Every chunk holds two characters except the last, which holds one
                            // when the length is odd. For "ABCDE", l is 5 and m is 2 + 1 = 3, so
                            // the chunks are "AB", "CD" and "E".
                            int m = ((l % 2) == 0) ? (l / 2) : (l / 2 + l % 2);
                            for (int n = 0; n < m; n++)
                            {
                                if (n == (m - 1))
                                {
                                    if ((l % 2) == 0)
                                    {
                                        y = k.Substring(n * 2, 2);
                                    }
                                    else
                                    {
                                        y = k.Substring(n * 2, 1);
                                    }
                                }
                                else
                                {
                                    y = k.Substring(n * 2, 2);
                                }
                                o.Add(y);
                            }
                        }else
                        {
                            // Strings of at most two characters are kept whole as a single entry.
                            o.Add(k);
                        }
                        break;

                    default:
                        o.Add(null);
                        break;
                }
            }
            return o;
        }

        /// <summary>
        /// Treats o as a bit index across the whole byte array. The loop splits it into a byte
        /// index t and a bit position within that byte. For example, o = 10 gives t = 1 and tests
        /// mask 1 &lt;&lt; 2 = 4 in byte 1. The array must hold enough bytes to reach index t, or
        /// indexing throws.
        /// </summary>
        private static bool IsBitSet(object i, int o)
        {
            int t = 0;
            while (o >= 8)
            {
                t++;
                o -= 8;
            }

            return (((byte[])i)[t] & (1 << o)) != 0;
        }

        /// <summary>
        /// Returns the text of the first element for a non-empty array, and otherwise the value's
        /// own text. The numeric branches of ExtractBit parse this text back into their type, which
        /// lets one case serve both a scalar and its array form.
        /// </summary>
        private static string ElementText(object i)
        {
            Array a = i as Array;
            return (a != null && a.Length > 0) ? a.GetValue(0).ToString() : i.ToString();
        }
        /// <summary>
        /// Reads bit o of a number or of the first two characters of a text. The result is a
        /// one-element list holding a bool, or null when the type is unsupported or o lies past the
        /// value's width. Array type names are matched too, and the bit is read from the first
        /// element.
        /// </summary>
        public static List<object> ExtractBit(object i, int o)
        {
            List<object> s = new List<object>();

            if (i != null)
            {
            switch (i.GetType().Name)
            {
                case "UInt16":
                case "UInt16[]":
                    if (o >= 16)
                    {
                        s.Add(null);
                        break;

                    }
                    // The value is turned into text and parsed back to its own type.
                    // BitConverter.GetBytes then gives its bytes in the machine's byte order, and
                    // IsBitSet indexes them from byte 0.
                    byte[] t = BitConverter.GetBytes(ushort.Parse(ElementText(i)));
                    s.Add(IsBitSet(t, o));
                    break;

                case "Int16":
                case "Int16[]":
                    if (o >= 16)
                    {
                        s.Add(null);
                        break;

                    }
                    t = BitConverter.GetBytes(short.Parse(ElementText(i)));
                    s.Add(IsBitSet(t, o));
                    break;

                case "UInt32":
                case "UInt32[]":
                    if (o >= 32)
                    {
                        s.Add(null);
                        break;

                    }
                    t = BitConverter.GetBytes(uint.Parse(ElementText(i)));
                    s.Add(IsBitSet(t, o));
                    break;

                case "Int32":
                case "Int32[]":
                    if (o >= 32)
                    {
                        s.Add(null);
                        break;

                    }
                    t = BitConverter.GetBytes(int.Parse(ElementText(i)));
                    s.Add(IsBitSet(t, o));
                    break;

                case "Single":
                case "Single[]":
                    if (o >= 32)
                    {
                        s.Add(null);
                        break;

                    }
                    // For Single, the bit comes from the IEEE 754 bit pattern of the parsed float,
                    // not from an integer value.
                    t = BitConverter.GetBytes(float.Parse(ElementText(i)));
                    s.Add(IsBitSet(t, o));
                    break;

                case "String":
                    if (o >= 16)
                    {
                        s.Add(null);
                        break;

                    }
                    char[] u = i.ToString().ToCharArray();
                    // Only the first two characters are encoded as UTF-8. Because o is below 16,
                    // only the first two bytes can be tested. For "AB" the bytes are 0x41 and
                    // 0x42, so bit 0 is set and bit 8 is clear.
                    t = System.Text.Encoding.UTF8.GetBytes(u, 0, 2);
                    s.Add(IsBitSet(t, o));
                    break;

                default:
                    s.Add(null);
                    break;
            }
            }
            return s;
        }

        /// <summary>
        /// Returns the value with bit o replaced by the lowest bit of s, working on the
        /// BitConverter bytes as ExtractBit does. Null and Boolean inputs come back unchanged.
        /// Array types and other unsupported types give null. An o at or beyond the value's width,
        /// 16 or 32 bits, also gives null.
        /// </summary>
        public static object MergeBits(object i, int o, int s)
        {
            object t = i;
            if (i == null)
            {
                return t;
            }

            byte[] u;
            int v;
            string w = i.GetType().Name;
            switch (w)
            {
                case "Boolean":
                    return t;
                case "UInt16":
                    u = BitConverter.GetBytes(ushort.Parse(t.ToString()));
                    v = 16;
                    break;
                case "Int16":
                    u = BitConverter.GetBytes(short.Parse(t.ToString()));
                    v = 16;
                    break;
                case "UInt32":
                    u = BitConverter.GetBytes(uint.Parse(t.ToString()));
                    v = 32;
                    break;
                case "Int32":
                    u = BitConverter.GetBytes(int.Parse(t.ToString()));
                    v = 32;
                    break;
                case "Single":
                    u = BitConverter.GetBytes(float.Parse(t.ToString()));
                    v = 32;
                    break;
                case "String":
                    char[] z = t.ToString().ToCharArray();
                    // A string contributes at most its first two characters as UTF-8 bytes, padded
                    // with zero bytes to a length of two. Its result comes back as a UInt16 rather
                    // than as a string.
                    u = System.Text.Encoding.UTF8.GetBytes(z, 0, Math.Min(z.Length, 2));
                    if (u.Length < 2)
                    {
                        Array.Resize(ref u, 2);
                    }
                    v = 16;
                    break;
                default:
                    return null;
            }

            if (o >= v)
            {
                return null;
            }

            // Splits o into the byte index x and the bit position within that byte, as IsBitSet
            // does.
            int x = 0;
            while (o > 7)
            {
                x++;
                o -= 8;
            }
            int m = 1 << o;
            // Clears the target bit, then ORs in s shifted to that position and masked, so only
            // bit 0 of s counts and s = 2 clears the bit. Example: ushort 5 has bytes 05 00. With
            // o = 1 and s = 1, m is 2, byte 0 becomes 0x07, and the result is 7.
            u[x] = (byte)((u[x] & ~m) | ((s << o) & m));

            // Rebuilds the original numeric type from the start of u. The UInt16, Int16 and String
            // cases read only two bytes.
            switch (w)
            {
                case "String":
                case "UInt16":
                    t = BitConverter.ToUInt16(u, 0);
                    break;
                case "Int16":
                    t = BitConverter.ToInt16(u, 0);
                    break;
                case "UInt32":
                    t = BitConverter.ToUInt32(u, 0);
                    break;
                case "Int32":
                    t = BitConverter.ToInt32(u, 0);
                    break;
                case "Single":
                    t = BitConverter.ToSingle(u, 0);
                    break;
            }

            return t;
        }

        /// <summary>
        /// Converts each boxed element to TElement with Convert.ChangeType, which accepts numbers
        /// of another type and numeric text alike. So "12" and 12 both become ushort 12. An element
        /// that cannot be converted, or that is out of range, throws.
        /// </summary>
        private static object ToTypedArray<TElement>(List<object> i)
        {
            int s = i.Count;
            object[] x = i.ToArray();
            TElement[] y = new TElement[s];
            for (int t = 0; t < s; t++)
            {
                y[t] = (TElement)Convert.ChangeType(x[t], typeof(TElement));
            }
            return y;
        }

        /// <summary>
        /// Reverses ToWordList for a given VarType. A null or empty list gives null. A single
        /// element is parsed from its text into a scalar, and more elements give a typed array.
        /// Only Bit and the numeric types have an array form, so String with several elements, and
        /// ByteArray with any count, leave the result null.
        /// </summary>
        public static object ConvertToValue(List<object> i, VarType o)
        {
            object s = null;

            if (i != null && i.Count > 0)
            {
                if (i.Count == 1)
                {
                    switch (o)
                    {
                        case VarType.Bit:
                            string r = i[0].ToString();
                            // A one-character text is read as a digit: "0" is false and any other
                            // single character is true. Longer text, such as "True" from a boxed
                            // bool, goes to bool.Parse, which throws on anything but true or false
                            // in any letter case.
                            if (r.Length == 1)
                            {
                                r = r == "0" ? "false" : "true";
                            }

                            s = bool.Parse(r);
                            break;
                        case VarType.Word:
                            s = ushort.Parse(i[0].ToString());
                            break;
                        case VarType.Short:
                            s = short.Parse(i[0].ToString());
                            break;
                        case VarType.DWord:
                            s = uint.Parse(i[0].ToString());
                            break;
                        case VarType.Int:
                            s = int.Parse(i[0].ToString());
                            break;
                        case VarType.Float:
                            s = float.Parse(i[0].ToString());
                            break;
                        case VarType.String:
                            s = i[0].ToString();
                            break;
                    }
                    return s;
                }

                int n = i.Count;
                object[] p;
                switch (o)
                {
                    // Each element is read as in the single-element Bit case, so a list of 1, 0
                    // and true gives true, false and true.
                    case VarType.Bit:
                        bool[] arr_bool = new bool[n];
                        p = i.ToArray();
                        for (int l = 0; l < n; l++)
                        {
                            string m = p[l].ToString();
                            if (m.Length == 1)
                            {
                                m = m == "0" ? "false" : "true";
                            }
                            arr_bool[l] = bool.Parse(m);
                        }
                        s = arr_bool;
                        break;
                    case VarType.Word:
                        s = ToTypedArray<ushort>(i);
                        break;
                    case VarType.Short:
                        s = ToTypedArray<short>(i);
                        break;
                    case VarType.DWord:
                        s = ToTypedArray<uint>(i);
                        break;
                    case VarType.Int:
                        s = ToTypedArray<int>(i);
                        break;
                    case VarType.Float:
                        s = ToTypedArray<float>(i);
                        break;
                }
            }
            return s;
        }
    }
}
