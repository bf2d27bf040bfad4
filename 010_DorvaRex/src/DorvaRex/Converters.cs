/*
 * Static helpers that turn text settings into serial-port enums and flags, and that translate
 * between lists of loosely typed values and arrays of 16-bit registers in both directions. Reading
 * goes through ConvertArrayToListObject, which picks a decoding per type name and, for 32-bit
 * types, combines register pairs through GetHexaFromUshorts and ConvertToInt, ConvertToUint or
 * ConvertToFloat. Writing goes through ConvertValuesToUshortArray, whose private helpers split
 * each value into a high and a low register, or pack text as ASCII. Most conversions pass through
 * intermediate binary or hexadecimal strings, so DecimalToBinary, BinaryToHex and HexaToByteArray
 * sit under almost every path. No state is shared; every method is static and works only on its
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace DorvaRex{
    public class Converters
    {
        //
        //  Il metodo riceve in input la stringa che descrive il valore di Parity ("None" "Even" "Odd" etc..)
        //  e la trasforma nel corrispondente valore dell'enum. Con stringa vuota il valore è "None", con valore non riconosciuto "Even".
        //
        public static Parity ConvertStringToParity(string sParity)
        {
            if (string.IsNullOrEmpty(sParity)) return Parity.None;
            // Matching is case-insensitive because the text is lowercased first, so "ODD" and
            // "Odd" both give Parity.Odd.
            var value = sParity.ToLower();
            switch (value)
            {
                case "none":
                    return Parity.None;
                case "odd":
                    return Parity.Odd;
                case "even":
                    return Parity.Even;
                case "mark":
                    return Parity.Mark;
                case "space":
                    return Parity.Space;
                default:
                    return Parity.Even;
            }
        }



        //
        //  Il metodo riceve in input la stringa che descrive il valore del bit di Stop ("1" "1.5" "2") e lo trasforma nel corrispondente enum.
        //  Il valore di default è 1.
        //
        public static StopBits ConvertStringToStopBits(string sStopBits)
        {
            if (string.IsNullOrEmpty(sStopBits)) return StopBits.One;
            var value = sStopBits.ToLower();

            // Only these exact strings match; "1,5" or " 2" with a leading space fall to the
            // default and give StopBits.One.
            switch (value)
            {
                case "none":
                    return StopBits.None;
                case "1":
                    return StopBits.One;
                case "1.5":
                    return StopBits.OnePointFive;
                case "2":
                    return StopBits.Two;
                default:
                    return StopBits.One;
            }
        }


        //
        //  Il metodo riceve in input la stringa che descrive se attivare o meno l'enable del bit rts e la trasforma su booleano
        //  Il valore di default è false.
        //
        public static bool ConvertStringToRtsEnable(string sRtsEnable)
        {
            if (string.IsNullOrEmpty(sRtsEnable)) return false;
            var value = sRtsEnable.ToLower();

            // Only "enable", in any letter case, turns RTS on; every other text, including "true"
            // or "1", gives false.
            switch (value)
            {
                case "disable":
                    return false;
                case "enable":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds one bool per input value, keeping order and count; a null list gives an empty
        /// array.
        /// </summary>
        public static bool[] ConvertValuesToBoolArray(List<object>? values)
        {
            try
            {
                if (values == null)
                {
                    return Array.Empty<bool>();
                }
                var array = new bool[values.Count];
                var i = 0;
                foreach (var val in values)
                {
                    bool boolVal;
                    // "1" and "0" are tested before bool.TryParse so numeric flags work; anything
                    // else goes through "true"/"false" parsing, and a failed parse leaves false,
                    // so "yes" becomes false.
                    if (val.ToString().ToUpper() == "1")
                    {
                        boolVal = true;
                    }
                    else if (val.ToString().ToUpper() == "0")
                    {
                        boolVal = false;
                    }
                    else
                    {
                        bool.TryParse(val.ToString(), out boolVal);
                    }
                    array[i] = boolVal;
                    i++;
                }
                return array;
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached only after an exception, for example from a null element whose ToString
            // fails; the whole result is then dropped and an empty array comes back instead of a
            // partial one.
            return Array.Empty<bool>();
        }

        

        /// <summary>
        /// Boxes each bool into the list in the same order, the inverse direction of
        /// ConvertValuesToBoolArray.
        /// </summary>
        public static List<object> ConvertArrayToListObject(bool[] array)
        {
            var res = new List<object>();
            foreach (var el in array)
            {
                res.Add(el);
            }
            return res;
        }

        /// <summary>
        /// Decodes raw registers by type name, matched case-insensitively. "dword signed", "dword",
        /// "dword unsigned" and "float" consume two registers per value, the first as the high word
        /// before any byte-order handling, and advance i past the second; an odd register count for
        /// these types makes array[++i] run past the end and throw. Unknown type names pass each
        /// register through as a boxed ushort.
        /// </summary>
        public static List<object> ConvertArrayToListObject(ushort[] array, int lenght, int bit, string type, string byteSwap)
        {
            var res = new List<object>();
            var strComp = string.Empty;
            for (var i = 0; i < array.Length; i++)
            {
                switch (type.ToLower())
                {

                    case "bit":
                        {
                            // A negative bit index makes the whole call return null rather than a
                            // list.
                            if (bit < 0) return null;
                            // Bit index 0 is the least significant bit. DecimalToBinary drops
                            // leading zeros, so positions above the highest set bit fall outside
                            // bin and yield the integer 0, while positions inside yield the
                            // strings "0" or "1". Example: register 5 gives "101"; with bit 0 and
                            // lenght 3 the result is "1", "0", "1", read from bin[2], bin[1],
                            // bin[0].
                            var bin = DecimalToBinary(array[i]);
                            for (var j = 0; j < lenght; j++)
                            {
                                res.Add(bin.Length > bit - 1 && bin.Length - bit - 1 >= 0 ? bin[bin.Length - bit - 1].ToString() : 0);
                                // bit is never reset, so with several registers each later
                                // register is read from where the previous one left off, not from
                                // the starting index.
                                bit++;
                            }
                        }
                        break;

                    case "word signed":
                        var val = array[i];
                        // ConvertUshortToShort reads the 16 bits as two's complement, so 65535
                        // becomes -1 and 32768 becomes -32768.
                        res.Add(ConvertUshortToShort(val));
                        break;

                    case "dword signed":
                        var Int32Val = ConvertToInt(array[i], array[++i], byteSwap);
                        res.Add(Int32Val);
                        break;

                    case "dword":
                    case "dword unsigned":
                        var UInt32Val = ConvertToUint(array[i], array[++i], byteSwap);
                        res.Add(UInt32Val);
                        break;

                    case "string":
                        // Each register holds two characters, high byte first: 0x4142 gives "AB".
                        // Zero bytes are skipped, so padding registers add nothing, and all
                        // registers are joined into one string.
                        var bin2 = DecimalToBinary(array[i]);
                        var firstWord = bin2.Length <= 8 ? "0" : bin2.Substring(bin2.Length - 8, 8);
                        // Words of eight bits or fewer give a bin2.Length - 8 that is not
                        // positive, so such a word is kept whole as its single character.
                        var secondWord = bin2.Length > 8 ? bin2.Substring(0, bin2.Length - 8) : bin2;
                        var UInt16Val = BinaryToDecimal(firstWord);
                        var SecondUInt16Val = BinaryToDecimal(secondWord);
                        strComp += (SecondUInt16Val != 0 ? char.ConvertFromUtf32(SecondUInt16Val) : "") + (UInt16Val != 0 ? char.ConvertFromUtf32(UInt16Val) : "");
                        break;

                    case "float":
                        var floatVal = ConvertToFloat(array[i], array[++i], byteSwap);
                        res.Add(floatVal);
                        break;

                    default:
                        res.Add(array[i]);
                        break;
                }
            }

            // The joined text is appended once, after the loop, as the last element, and only when
            // at least one non-zero byte was found.
            if (!string.IsNullOrEmpty(strComp)) res.Add(strComp);
            return res;
        }

        /// <summary>
        /// Renders two registers as eight uppercase hex digits, first register first: 0x1234 and
        /// 0x5678 give "12345678". A byteSwap text containing "swap", matched case-sensitively,
        /// exchanges the two bytes inside each register, giving "34127856".
        /// </summary>
        public static string GetHexaFromUshorts(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            var bin = Convert.ToString(valUshort1, 2);
            var bin2 = Convert.ToString(valUshort2, 2);
            //gestione per 32 bit sempre
            while (bin.Length < 16) bin = "0" + bin;
            while (bin2.Length < 16) bin2 = "0" + bin2;
            // Both strings were padded to 16 digits above because ConvertStringToSwap cuts fixed
            // 8-digit halves; a shorter string would make Substring throw.
            if (byteSwap != null && byteSwap.Contains("swap"))
                ConvertStringToSwap(ref bin, ref bin2);

            var HexPlcFirstValue = BinaryToHex(bin);
            var HexPlcSecVlaue = BinaryToHex(bin2);
            return HexPlcFirstValue + HexPlcSecVlaue;
        }

        /// <summary>
        /// Convert.ToInt32 with base 16 reads eight hex digits as two's complement, so "FFFFFFFF"
        /// gives -1. With no byteSwap, or one containing "big-endian" in any case, the first
        /// register is the high word.
        /// </summary>
        public static int ConvertToInt(ushort valUshort1,ushort valUshort2 , string byteSwap)
        {
            var ret = 0;
            var hexVal = GetHexaFromUshorts(valUshort1, valUshort2, byteSwap);
            // gestione big-endian
            if (string.IsNullOrEmpty(byteSwap))
            {
                ret = Convert.ToInt32(hexVal, 16);
            }
            else
            {
                if (!byteSwap.ToLower().Contains("big-endian"))
                {
                    // Any other non-empty byteSwap reverses all four bytes, so "12345678" is read
                    // as 0x78563412; the "swap" step in GetHexaFromUshorts has already run before
                    // this reversal.
                    var bL = HexaToByteArray(hexVal);
                    Array.Reverse(bL);
                    ret = Convert.ToInt32(ByteArrayToString(bL), 16);
                }else ret = Convert.ToInt32(hexVal, 16);
            }
            return ret;
        }

        /// <summary>
        /// Same byte-order rules as ConvertToInt but read unsigned, so "FFFFFFFF" gives 4294967295.
        /// </summary>
        public static uint ConvertToUint(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            var hexVal = GetHexaFromUshorts(valUshort1, valUshort2, byteSwap);
            uint ret;
            // gestione big endian
            if (string.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian"))
            {
                ret = Convert.ToUInt32(hexVal, 16);
            }
            else
            {
                var bL = HexaToByteArray(hexVal);
                Array.Reverse(bL);
                ret = Convert.ToUInt32(ByteArrayToString(bL), 16);
            }
            return ret;
        }

        public static float ConvertToFloat(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            float val;
            var bL = HexaToByteArray(GetHexaFromUshorts(valUshort1, valUshort2, byteSwap));
            // BitConverter.ToSingle reads bytes in the machine's order, so on a little-endian host
            // the array is reversed to make the first hex byte most significant. Example: 0x3F80
            // and 0x0000 give "3F800000", reversed to 00 00 80 3F, which is 1.0f. For other
            // byteSwap texts the array stays as built, and on such a host the last byte becomes
            // the most significant.
            if (string.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian")) Array.Reverse(bL);
            
            val = BitConverter.ToSingle(bL, 0);

            return val;
        }

        /// <summary>
        /// DecimalToBinary drops leading zeros, and Convert.ToInt16 treats only a full 16-digit
        /// string starting with 1 as negative, which is exactly the range 32768 to 65535.
        /// </summary>
        public static short ConvertUshortToShort(ushort val)
        {
            var value = DecimalToBinary(val);
            return BinaryToShort(value);
        }

        /// <summary>
        /// Same approach for 32 bits: 4294967295 becomes -1, and values below 2^31 stay unchanged.
        /// </summary>
        public static int ConvertUintToInt(uint val)
        {
            var value = DecimalToBinary(val);
            return BinaryToInt(value);
        }

        /// <summary>
        /// Each element that fails to parse or throws is skipped without a placeholder, so the
        /// result can hold fewer registers than the values suggest; a null list or type gives an
        /// empty array.
        /// </summary>
        public static ushort[] ConvertValuesToUshortArray(List<object>? values, int length, string type, string byteSwap)
        {
            if (values == null || type == null)
            {
                return Array.Empty<ushort>();
            }

            type = type.ToLower();

            if (type.Contains("dword") || type.Contains("float")) length *= 2;

            var ushortList = new List<ushort>();

            for (var i = 0; i < values.Count; i++)
            {
                try
                {
                    switch (type)
                    {
                        // Returns null as soon as the list has an element; with an empty list the
                        // loop never runs and an empty array comes back.
                        case "bit":
                            return null;
                        case "word signed":
                            var val_word_signed = ConvertWordSignedToUshort(values[i]);
                            if (val_word_signed.HasValue) ushortList.Add(val_word_signed.Value);
                            break;
                        case "dword signed":
                            var val_dInt = ConvertDIntToUshorts(values[i], byteSwap);
                            if (val_dInt == null) break;
                            ushortList.Add(val_dInt[0]);
                            ushortList.Add(val_dInt[1]);
                            break;
                        case "dword":
                        case "dword unsigned":
                            var val_Udint = ConvertUDIntToUshorts(values[i], byteSwap);
                            if (val_Udint == null) break;
                            ushortList.Add(val_Udint[0]);
                            ushortList.Add(val_Udint[1]);
                            break;
                        case "string":
                            // For strings, length counts registers: ConvertStringToUshorts gets
                            // length * 2 characters and returns exactly length registers, so "AB"
                            // with length 2 becomes 0x4142, 0x0000.
                            var val_string = ConvertStringToUshorts(values[i].ToString(), length * 2);
                            if (val_string == null) break;
                            ushortList.AddRange(val_string);
                            break;
                        case "float":
                            var val_float = ConvertFloatToUshorts(values[i], byteSwap);
                            if (val_float == null) break;
                            ushortList.Add(val_float[0]);
                            ushortList.Add(val_float[1]);
                            break;
                        default:
                            // Plain words accept only 0 to 65535; negative or larger numbers and
                            // non-numeric text are dropped.
                            if (!ushort.TryParse(values[i].ToString(), out var parsed)) break;
                            ushortList.Add(parsed);
                            break;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return ushortList.ToArray();
        }

        /// <summary>
        /// Writes values into consecutive bits of one register, starting at bit (0 is least
        /// significant) and keeping every other bit of fullValue. Example: fullValue 0, bit 2,
        /// values "1" and "1" give binary 1100, which is 12. values must be non-null, since Count
        /// is read without a check.
        /// </summary>
        public static ushort ConvertValuesToUShortBit(List<object>? values, ushort fullValue, int bit)
        {
            var res = fullValue;
            for (var i = 0; i < values.Count; i++)
            {
                res = SetBit(res, values[i].ToString(), bit);
                bit++;
            }

            return res;
        }

        /// <summary>
        /// Convert.ToUInt16 with base 2 throws on more than 16 digits or on characters other than 0
        /// and 1.
        /// </summary>
        public static ushort BinaryToUshort(string bin)
        {
            return Convert.ToUInt16(bin, 2);
        }

        /// <summary>
        /// A 16-digit string with a leading 1 comes back negative; sixteen ones give -1.
        /// </summary>
        public static short BinaryToShort(string bin)
        {
            return Convert.ToInt16(bin, 2);
        }

        public static int BinaryToInt(string bin)
        {
            return Convert.ToInt32(bin, 2);
        }

        /// <summary>
        /// Parses up to 64 digits as a long, then the cast to int keeps only the low 32 bits.
        /// </summary>
        public static int BinaryToDecimal(string bin)
        {
            return (int)Convert.ToInt64(bin, 2);
        }

        /// <summary>
        /// Left-pads to whole bytes and writes two uppercase hex digits per byte: "101" becomes
        /// "00000101" and then "05"; a 16-digit input always gives four digits.
        /// </summary>
        public static string BinaryToHex(string binary)
        {
            var builder = new System.Text.StringBuilder(binary.Length / 8 + 1);
            if (binary.Length % 8 != 0)
                binary = binary.PadLeft(((binary.Length / 8) + 1) * 8, '0');
            for (var i = 0; i < binary.Length; i += 8)
            {
                var tempBinary = binary.Substring(i, 8);
                builder.AppendFormat("{0:X2}", Convert.ToByte(tempBinary, 2));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Lowercase hex, two digits per byte; the case does not matter to the Convert calls that
        /// parse it back with base 16.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            var hex = new System.Text.StringBuilder(ba.Length * 2);
            foreach (var b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Takes each pair of hex digits as one byte, in order: "3F80" gives 0x3F, 0x80. An
        /// odd-length string makes the last Substring throw.
        /// </summary>
        public static byte[] HexaToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        /// <summary>
        /// Collects remainders least significant first, then reverses them: 6 gives "011", reversed
        /// to "110". Zero and negative inputs skip the loop and give "0". The result has no leading
        /// zeros, so callers pad it where a fixed width is needed.
        /// </summary>
        public static string DecimalToBinary(long Decimal)
        {
            var binary = "";
            while (Decimal > 0)
            {
                binary += (Decimal % 2).ToString();
                Decimal = Decimal / 2;
            }

            if (!string.IsNullOrEmpty(binary))
            {
                var charArray = binary.ToCharArray();
                Array.Reverse(charArray);
                binary = new string(charArray);
            }
            else binary = "0";

            return binary;
        }

        /// <summary>
        /// Accepts only -32768 to 32767. Negatives map to their two's complement register: -1 gives
        /// 65535, -32768 gives 32768. Text such as "40000" fails short.TryParse and gives null, so
        /// the caller skips it.
        /// </summary>
        private static ushort? ConvertWordSignedToUshort(object val)
        {
            if (short.TryParse(val.ToString(), out var res))
            {
                ushort ret = 0;
                if (res < 0) ret = (ushort)(65535 + res + 1);
                else if (!ushort.TryParse(val.ToString(), out ret))
                {
                    return null;
                }

                return ret;
            }

            return null;
        }

        /// <summary>
        /// Convert.ToString(int, 2) yields all 32 bits for negatives, so -1 gives 0xFFFF, 0xFFFF.
        /// Example: 305419896 (0x12345678) gives 0x1234, 0x5678; with "little-endian" the bytes are
        /// reversed first, giving 0x7856, 0x3412, which ConvertToInt reverses back when reading
        /// with the same byteSwap.
        /// </summary>
        private static ushort[] ConvertDIntToUshorts(object o, string byteSwap)
        {
            try
            {
                if (o != null && int.TryParse(o.ToString(), out var val))
                {
                    var bin = Convert.ToString(val, 2);
                    while (bin.Length < 32) bin = "0" + bin;
                    var high = bin.Substring(0, 16);
                    var low = bin.Substring(16, 16);

                    if (byteSwap != null && byteSwap.ToLower().Contains("little-endian"))
                    {
                        bin = ConvertToLittleEndian(high, low, "int");
                        high = bin.Substring(0, 16);
                        low = bin.Substring(16, 16);
                    }

                    // Unlike the "little-endian" test, "swap" is matched case-sensitively, and it
                    // runs after any little-endian reordering.
                    if (byteSwap != null && byteSwap.Contains("swap"))
                        ConvertStringToSwap(ref high, ref low);

                    return new ushort[2] { BinaryToUshort(high), BinaryToUshort(low) };
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Unsigned counterpart of ConvertDIntToUshorts: parsing goes through long, and negative
        /// numbers are rejected with null.
        /// </summary>
        private static ushort[] ConvertUDIntToUshorts(object o, string byteSwap)
        {
            try
            {
                if (o != null && long.TryParse(o.ToString(), out var val) && val >= 0)
                {
                    var bin = Convert.ToString(val, 2);
                    while (bin.Length < 32) bin = "0" + bin;
                    var high = bin.Substring(0, 16);
                    var low = bin.Substring(16, 16);

                    if (byteSwap != null && byteSwap.ToLower().Contains("little-endian"))
                    {
                        bin = ConvertToLittleEndian(high, low, "uint");
                        high = bin.Substring(0, 16);
                        low = bin.Substring(16, 16);
                    }

                    if (byteSwap != null && byteSwap.Contains("swap"))
                        ConvertStringToSwap(ref high, ref low);

                    return new ushort[2] { BinaryToUshort(high), BinaryToUshort(low) };
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// float.TryParse uses the current culture, so the decimal separator must match it.
        /// Example: 1.0 has bits 0x3F800000 and gives registers 0x3F80, 0x0000.
        /// </summary>
        private static ushort[] ConvertFloatToUshorts(object o, string byteSwap)
        {
            try
            {
                if (o != null && float.TryParse(o.ToString(), out var val))
                {
                    var bin = FloatToBinary(val);
                    while (bin.Length < 32) bin = "0" + bin;
                    var high = bin.Substring(0, 16);
                    var low = bin.Substring(16, 16);

                    if (byteSwap != null && byteSwap.ToLower().Contains("little-endian"))
                    {
                        bin = ConvertToLittleEndian(high, low, "float");
                        high = bin.Substring(0, 16);
                        low = bin.Substring(16, 16);
                    }

                    if (byteSwap != null && byteSwap.Contains("swap"))
                        ConvertStringToSwap(ref high, ref low);

                    return new ushort[2] { BinaryToUshort(high), BinaryToUshort(low) };
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Builds the 32 IEEE 754 bits, most significant first, by testing bit i and writing it at
        /// position 31 - i: 1.0f gives 001111111 followed by 23 zeros.
        /// </summary>
        private static string FloatToBinary(float value)
        {
            var length = 32;
            var chars = new char[length];
            var bits = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
            for (var i = 0; i < length; i++)
            {
                // 1 << i binds before &, so this masks a single bit. For i = 31 the mask is
                // int.MinValue, and a set sign bit yields a negative number that fails the > 0
                // test and prints as "-2147483648"; its first character '-' lands in chars[0] and
                // is replaced below.
                var bit = bits & 1 << i;
                if (bit > 0) bit = 1;
                chars[length - i - 1] = bit.ToString()[0];
            }

            // il bit di segno produce un valore negativo
            if (length > 0 && chars[0] == '-') chars[0] = '1';
            return new string(chars);
        }

        /// <summary>
        /// Exchanges the two bytes inside each 16-digit string independently: "0001001000110100"
        /// becomes "0011010000010010", that is 0x1234 to 0x3412. Both strings need at least 16
        /// characters.
        /// </summary>
        private static void ConvertStringToSwap(ref string first, ref string second)
        {
            var firstBytes = new string[2];
            firstBytes[0] = first.Substring(0, 8);
            firstBytes[1] = first.Substring(8, 8);
            first = firstBytes[1] + firstBytes[0];

            var secondBytes = new string[2];
            secondBytes[0] = second.Substring(0, 8);
            secondBytes[1] = second.Substring(8, 8);
            second = secondBytes[1] + secondBytes[0];
        }

        /// <summary>
        /// Packs high and low into four bytes in that order and lets BitConverter read them in
        /// machine order, which on a little-endian host reverses the byte order of the 32-bit
        /// value. The int and uint paths print the result back in base 2, the float path uses
        /// FloatToBinary, and all are padded to 32 digits.
        /// </summary>
        private static string ConvertToLittleEndian(string high, string low, string type)
        {
            var bytes = HexaToByteArray(BinaryToHex(high) + BinaryToHex(low));
            string bin;
            if (type == "int")
                bin = Convert.ToString(BitConverter.ToInt32(bytes, 0), 2);
            else if (type == "float")
                bin = FloatToBinary(BitConverter.ToSingle(bytes, 0));
            else
                bin = Convert.ToString(BitConverter.ToUInt32(bytes, 0), 2);

            while (bin.Length < 32) bin = "0" + bin;
            return bin;
        }

        /// <summary>
        /// Packs ASCII text two characters per register, first character in the high byte, after
        /// cutting it to length characters. Encoding.ASCII turns characters outside ASCII into '?'.
        /// </summary>
        private static ushort[] ConvertStringToUshorts(object o, int length)
        {
            try
            {
                var text = (string)o;
                if (text.Length > length) text = text.Substring(0, length);

                var ushortList = new List<ushort>();
                var bytes = Encoding.ASCII.GetBytes(text);
                var values = new int[bytes.Length];
                var binaries = new string[values.Length];

                for (var i = 0; i < bytes.Length; i++)
                {
                    // The TryParse round trip only copies the byte value; DecimalToBinary and the
                    // padding then give an 8-digit string per byte.
                    int.TryParse(bytes[i].ToString(), out var val);
                    values[i] = val;
                    binaries[i] = DecimalToBinary(values[i]);
                    while (binaries[i].Length < 8) binaries[i] = "0" + binaries[i];
                }

                // An odd number of bytes leaves the last word with only a high byte. For example,
                // "ABC" gives 0x4142 and 0x4300.
                var words = new string[binaries.Length / 2 + binaries.Length % 2];
                for (int i = 0, j = 0; i < words.Length; i++, j += 2)
                {
                    words[i] = (binaries.Length > j ? binaries[j] : "") + (binaries.Length > j + 1 ? binaries[j + 1] : "00000000");
                }

                for (var i = 0; i < words.Length; i++)
                {
                    while (words[i].Length < 8) words[i] = "0" + words[i];
                    ushortList.Add((ushort)BinaryToDecimal(words[i]));
                }

                // Pads with zero registers up to ceil(length / 2), so the result always has that
                // many registers: "AB" with length 4 gives 0x4142, 0x0000, and empty text gives
                // only zeros.
                var count = length / 2 + length % 2;
                for (var i = words.Length; i < count; i++) ushortList.Add(0);

                return ushortList.ToArray();
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// bitValue must be a string or null, since the casts throw on other types. "1" and "true"
        /// set the bit; "0", "false", null and unparsable text clear it.
        /// </summary>
        private static ushort SetBit(ushort value, object bitValue, int bit)
        {
            var actbool = false;
            if ((string)bitValue == "1") actbool = true;
            else if ((string)bitValue == "0") actbool = false;
            else bool.TryParse((string)bitValue, out actbool);

            var val = DecimalToBinary(value);
            var ff = "";
            while (val.Length - 1 < bit) val = "0" + val;

            // Rebuilds the number from the least significant digit up, replacing only position
            // bit: 5 ("101") with bit 1 and "1" gives "111", which is 7. Bit indexes of 16 or more
            // land above the 16 bits that the ushort cast keeps, so they have no effect.
            for (var i = 0; i < val.Length; i++)
            {
                if (i == bit) ff = (actbool ? "1" : "0") + ff;
                else ff = val[val.Length - 1 - i].ToString() + ff;
            }

            return (ushort)BinaryToDecimal(ff);
        }
    }
}
