namespace DorvaRex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO.Ports;

    /// <summary>
    /// Various functions converting byte-values to strings and back.
    /// </summary>
    public class Converters
    {
        /// <summary>
        ///     Converts a string to a parity value
        /// </summary>
        /// <param name="sParity">The parity as string value.</param>
        /// <returns>
        ///     The value as officiall parity enumeration value.
        /// </returns>
        public static Parity ConvertStringToParity(string sParity)
        {
            // Null, empty and unrecognised texts all fall back to no parity, and matching ignores
            // case.
            if (String.IsNullOrEmpty(sParity)) return Parity.None;
            switch (sParity.ToLower())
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
            }
            return Parity.None;
        }

        /// <summary>
        ///     Converts a string to a stop bits value
        /// </summary>
        /// <param name="sStopBits">The stop bits as string value.</param>
        /// <returns>
        ///     The value as officiall stop bit enumeration value.
        /// </returns>
        public static StopBits ConvertStringToStopBits(string sStopBits)
        {
            // Null, empty and unrecognised texts all fall back to one stop bit.
            if (String.IsNullOrEmpty(sStopBits)) return StopBits.One; // default
            string sCompStopBits = sStopBits.ToLower();
            if (sCompStopBits == "none")
                return StopBits.None;
            else if (sCompStopBits == "1")
                return StopBits.One;
            else if (sCompStopBits == "1.5")
                return StopBits.OnePointFive;
            else if (sCompStopBits == "2")
                return StopBits.Two;
            return StopBits.One;
        }

        /// <summary>
        ///     Converts a string to a RTS enable value
        /// </summary>
        /// <param name="sRtsEnable">The RTS enable setting as string value.</param>
        /// <returns>
        ///     True if RTS is enabled.
        /// </returns>
        public static bool ConvertStringToRtsEnable(string sRtsEnable)
        {
            // Only "enable" in any case turns RTS on; everything else leaves it off.
            if (String.IsNullOrEmpty(sRtsEnable)) return false; // default
            string sCompRtsEnable = sRtsEnable.ToLower();
            if (sCompRtsEnable == "disable")
                return false;
            else if (sCompRtsEnable == "enable")
                return true;
            return false;
        }

        /// <summary>
        ///     Converts a list of object to an array of bool
        /// </summary>
        /// <param name="values">The values to be converted.</param>
        /// <returns>
        ///     The values as bool array.
        /// </returns>
        public static bool[] ConvertValuesToBoolArray(List<object> values)
        {
            // A null element makes ToString throw, which is caught and returns an empty array,
            // discarding values already converted.
            try
            {
                // Create the new output array
                if (values == null) return new bool[]{};
                bool[] oBool = new bool[values.Count];

                int i = 0;
                foreach (var value in values) // Iterate through all values and convert them to boolean
                {
                    bool temp;

                    // Values are compared by their text; "1" and "0" are accepted besides boolean
                    // words, and any other text gives false.
                    if (value.ToString().ToUpper() == "1") // Value is 1
                        temp = true;

                    else if (value.ToString().ToUpper() == "0") // Value is 0
                        temp = false;
                    else // Value is another
                        Boolean.TryParse(value.ToString(), out temp); // Try to parse the value[i] to bool

                    oBool[i] = temp;
                    i++;
                }
                return oBool;
            }
            catch (Exception ) { }
            return new bool[] {};
        }

        /// <summary>
        ///     Converts an array of bool to a List of objects
        /// </summary>
        /// <param name="array">The array to be converted.</param>
        /// <returns>
        ///     The result of the conversion.
        /// </returns>
        public static List<object> ConvertArrayToListObject(bool[] array)
        {
            var list = new List<object>();
            foreach (var value in array)
                list.Add(value);
            return list;
        }

        /// <summary>
        ///     Converts an array of ushort to a List of objects
        /// </summary>
        /// <param name="array">The array to be converted.</param>
        /// <param name="byteSwap">Swaps the bytes if it's a 32bit value</param>
        /// <returns>
        ///     The result of the conversion.
        /// </returns>
        public static List<object> ConvertArrayToListObject(ushort[] array, int lenght, int bit, string type, string byteSwap)
        {
            var list = new List<object>();
            string ascii = string.Empty;
            for (int i = 0; i < array.Length; i++)
            {
                switch (type.ToLower())
                {
                    case "bit":
                        // A negative start bit makes the whole conversion return null rather than
                        // an empty list.
                        if (bit < 0) return null;
                        string valueBinary = DecimalToBinary(array[i]);
                        for (int y = 0; y < lenght; y++) 
                        {
                            // Get the corresponding bit from the byte
                            if (valueBinary.Length > bit - 1 && valueBinary.Length - bit - 1 >= 0)
                                list.Add(valueBinary[valueBinary.Length - bit - 1].ToString());
                            else
                                list.Add(0);
                            bit++;
                        }
                        break;
                    case "word signed":
                        ushort temp = array[i];
                        list.Add(ConvertUshortToShort(temp));
                        break;
                    case "dword signed":
                        // Dword, float and signed dword types consume two registers per value by
                        // advancing i inside the call, so an odd-length array throws
                        // IndexOutOfRangeException on its last element.
                        int val = ConvertToInt(array[i], array[++i], byteSwap);
                        list.Add(val);
                        break;
                    case "dword":
                    case "dword unsigned":
                        uint val2 = ConvertToUint(array[i], array[++i], byteSwap);
                        list.Add(val2);
                        break;
                    case "string":
                        var binary = DecimalToBinary(array[i]);

                        // The low 8 bits form one character and the remaining high bits the other;
                        // a zero byte adds no character, so padding zeros in a register are
                        // dropped from the text.
                        var str1 = binary.Length > 8 ? binary.Substring(binary.Length - 8, 8) : "0";
                        // For a value below 256 the binary string has at most 8 digits, so str1 is
                        // taken as "0" and str2 holds the whole low byte.
                        var str2 = binary.Length > 8 ? binary.Substring(0, (binary.Length - 8)) : binary;
                        var int8 = BinaryToDecimal(str1);
                        var int7 = BinaryToDecimal(str2);
                        // All string registers are concatenated into one text that is added as a
                        // single element after the loop, not one element per register.
                        if (String.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian"))
                            ascii += (int7 != 0 ? Char.ConvertFromUtf32(int7) : "") + (int8 != 0 ? Char.ConvertFromUtf32(int8) : "");
                        else
                            ascii += (int8 != 0 ? Char.ConvertFromUtf32(int8) : "") + (int7 != 0 ? Char.ConvertFromUtf32(int7) : "");
                        break;
                    case "float":
                        float val3 = ConvertToFloat(array[i], array[++i], byteSwap);
                        list.Add(val3);
                        break;
                    default:
                        list.Add(array[i]);
                        break;
                }
            }
            // Only an empty result text is skipped, so a string type whose registers are all zero
            // contributes no element.
            if (!String.IsNullOrEmpty(ascii)) // String
                list.Add(ascii);
            return list;
        }

        /// <summary>
        ///     Converts 2 registers in a hex value
        /// </summary>
        /// <param name="valUshort1">The higher register</param>
        /// <param name="valUshort2">The lower register</param>
        /// <param name="byteSwap">Check if the byteswap will return precise value</param>
        /// <returns>
        ///     utilisé dans le driver
        /// </returns>
        public static string GetHexaFromUshorts(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            string stringBin1 = Convert.ToString(valUshort1, 2);
            string stringBin2 = Convert.ToString(valUshort2, 2);

            // Pads the second register first, then the first, until both are 16 digits, so each
            // register always yields exactly four hex digits.
            while (true)
            {

                if (stringBin2.Length < 16)
                    stringBin2 = "0" + stringBin2;


                else if (stringBin1.Length < 16)
                    stringBin1 = "0" + stringBin1;


                else break;
            }

            // The swap test is case sensitive, unlike the endian tests, and it swaps the two bytes
            // inside each register, not the two registers.
            if (byteSwap != null && byteSwap.Contains("swap"))
                SwapBytes(ref stringBin1, ref stringBin2);

            string hex = BinaryToHex(stringBin1);
            string hex2 = BinaryToHex(stringBin2);
            // The first register becomes the high half of the 8-digit hex string, for example
            // 0x1234 and 0x5678 give "12345678".
            return hex + hex2;
        }

        /// <summary>
        ///     Converts 2 registers in a double integer value
        /// </summary>
        /// <param name="valUshort1">The higher register</param>
        /// <param name="valUshort2">The lower register</param>
        /// <param name="byteSwap">Check if the byteswap will return precise value</param>
        public static int ConvertToInt(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            string hex = GetHexaFromUshorts(valUshort1, valUshort2, byteSwap);

            // Convert.ToInt32 with base 16 reads a value of 0x80000000 or above as a negative
            // two's complement number, which gives the signed result.
            int val = Convert.ToInt32(hex, 16);
            // Any non-empty setting that does not mention big-endian reverses all four bytes, so
            // "12345678" is read as 0x78563412.
            if (!String.IsNullOrEmpty(byteSwap) && !byteSwap.ToLower().Contains("big-endian"))
            {
                byte[] arrByte = HexaToByteArray(hex);
                Array.Reverse(arrByte);
                val = Convert.ToInt32(ByteArrayToString(arrByte), 16);
            }
            return val;
        }

        /// <summary>
        ///     Converts 2 registers in a unsigned double integer value
        /// </summary>
        /// <param name="valUshort1">The higher register</param>
        /// <param name="valUshort2">The lower register</param>
        /// <param name="byteSwap">Check if the byteswap will return precise value</param>
        public static uint ConvertToUint(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            string hex = GetHexaFromUshorts(valUshort1, valUshort2, byteSwap);

            uint val;
            if (!String.IsNullOrEmpty(byteSwap) && !byteSwap.ToLower().Contains("big-endian"))
            {
                byte[] arrByte = HexaToByteArray(hex);
                Array.Reverse(arrByte);
                val = Convert.ToUInt32(ByteArrayToString(arrByte), 16);
            }

            else val = Convert.ToUInt32(hex, 16);
            return val;
        }

        /// <summary>
        ///     Converts 2 registers in a double float value
        /// </summary>
        /// <param name="valUshort1">The higher register</param>
        /// <param name="valUshort2">The lower register</param>
        /// <param name="byteSwap">Check if the byteswap will return precise value</param>
        public static float ConvertToFloat(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            float val;
            byte[] arrBin = HexaToByteArray(GetHexaFromUshorts(valUshort1, valUshort2, byteSwap));

            // BitConverter reads bytes in machine order; reversing the big-endian bytes assumes a
            // little-endian host, and the non-reversed branch then reads the value little-endian.
            if (String.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian"))
            {
                Array.Reverse(arrBin);
                val = BitConverter.ToSingle(arrBin, 0);
            }
            else val = BitConverter.ToSingle(arrBin, 0);
            return val;
        }

        /// <summary>
        ///     Converts an ushort (16 bit length unsigned value) to an ushort (References all the registers)
        /// </summary>
        /// <param name="val">The ushort to be converted (16 bit length).</param>
        /// <param name="byteSwap">Swap the ushort value.</param>
        /// <returns>
        ///     utilisé dans le driver
        /// </returns>
        public static ushort ConvertUShortToUShort(ushort val, string byteSwap)
        {
            ushort iOutput;

            // A little-endian setting swaps the two bytes, for example 0x1234 becomes 0x3412; null
            // or big-endian leaves the value unchanged.
            if (!String.IsNullOrEmpty(byteSwap) && !byteSwap.ToLower().Contains("big-endian"))
            {
                string binary = DecimalToBinary(val);
                string strBinaryJoined;

                while (true)
                {
                    if (binary.Length < 16)
                        binary = "0" + binary;
                    else break;
                }

                string first8 = binary.Substring(0, 8);
                strBinaryJoined = binary.Substring(8, 8) + first8;
                iOutput = BinaryToUshort(strBinaryJoined);
            }
            else
                // Return the value as ushort
                iOutput = val;
            return iOutput;
        }

        /// <summary>
        ///     Converts an Ushort (16 bit length unsigned value)  to an short (16 bit signed value).
        /// </summary>
        /// <param name="val">The Uushort (16 bit length unsigned value) to be converted.</param>
        /// <returns>
        ///     The short(16bit) value.
        /// </returns>
        public static short ConvertUshortToShort(ushort val)
        {
            // Convert.ToInt16 with base 2 treats a 16-digit string starting with 1 as negative, so
            // 65535 becomes -1.
            return BinaryToShort(DecimalToBinary(val));
        }

        /// <summary>
        ///     Converts an UInt (32 bit unsigned value) to an int (32 bit signed value)
        /// </summary>
        /// <param name="val">The UInt (32 bit length unsigned value) to be converted.</param>
        /// <returns>
        ///     The Integer(32bit) value.
        /// </returns>
        public static int ConvertUintToInt(uint val)
        {
            return BinaryToInt(DecimalToBinary(val));
        }

        /// <summary>
        ///     Converts a list of value to an array of ushort
        /// </summary>
        /// <param name="values">The values to be converted.</param>
        /// <param name="type">type of the conversion to be made.</param>
        /// <param name="byteSwap">Swap the ushort value.</param>
        /// <returns>
        ///     The values as ushort array.
        /// </returns>
        public static ushort[] ConvertValuesToUshortArray(List<object> values, int length, string type, string byteSwap)
        {
            if (values == null || type == null)
                return new ushort[]{};
            type = type.ToLower();
            // Each dword or float value needs two registers, so the register length is doubled;
            // for strings it later sets the maximum character count to twice this length.
            if (type.Contains("dword") || type.Contains("float"))
                length *= 2;

            var list = new List<ushort>();
            // Iterate through all values and convert to ushort
            for (int i = 0; i < values.Count; i++)
            {
                // A value that fails to convert is skipped silently, so the output can hold fewer
                // registers than there were inputs.
                try
                {
                    switch (type)
                    {
                        // Bit values cannot be written through this method and always return null.
                        case "bit":
                            return null;
                        case "word signed":
                            ushort? uVal = WordSignedToUshort(values[i]);
                            if(uVal != null)
                                list.Add((ushort)uVal);
                            break;
                        case "dword signed":
                            var val = ConvertToInt(values[i], byteSwap);
                            if (val != null)
                            {
                                list.Add((val[0]));
                                list.Add((val[1]));
                            }
                            break;
                        case "dword unsigned":
                        case "dword":
                            var ival = ConvertToDword(values[i], byteSwap);
                            if (ival != null)
                            {
                                list.Add((ival[0]));
                                list.Add((ival[1]));
                            }
                            break;
                        case "string":
                            // Each register holds two characters, so 2 * length is the character
                            // limit and the result is padded with zero registers up to that size.
                            var strVal = ConvertStringToUshortArray(values[i].ToString(), 2 * length, byteSwap);
                            if (strVal != null)
                                list.AddRange(strVal);
                            break;
                        case "float":
                            var val2 = ConvertToFloatArray(values[i], byteSwap);
                            if (val2 != null)
                            {
                                list.Add((val2[0]));
                                list.Add((val2[1]));
                            }
                            break;
                        default:
                            ushort result;
                            if (ushort.TryParse(values[i].ToString(), out result))
                                list.Add(result);
                            break;
                    }
                }
                catch (Exception ) 
                {
                }
            }
            return list.ToArray();
        }

        /// <summary>
        ///     Converts a variable in array size 2 of Ushorts.(DWORD)
        /// </summary>
        /// <param name="c">The value to be sent.</param>
        /// <param name="o">Swap the value or not.</param>
        /// <returns>
        ///     The same value in array size 2.
        /// </returns>
        private static ushort[] ConvertToInt(object c, object o)
        {
            try
            {
                if (c == null) return null;
                string hex, hex1, hex2;
                // The value is parsed as int; a negative value yields a 32-digit two's complement
                // string from Convert.ToString, which is why padding only applies to non-negative
                // values.
                if (!int.TryParse(c.ToString(), out var imput)) return null;
                hex = System.Convert.ToString(imput, 2);

                while (hex.Length < 32)
                    hex = "0" + hex;

                hex1 = hex.Substring(0, 16);
                hex2 = hex.Substring(16, 16);

                // Here the endian test looks for "little-endian", while the reading side treats
                // any setting without "big-endian" as little-endian.
                if (o != null && ((string)o).ToLower().Contains("little-endian"))
                {
                    hex = ConvertBytesToBinary(hex1, hex2, "int");
                    hex1 = hex.Substring(0, 16);
                    hex2 = hex.Substring(16, 16);
                }

                // Endian reordering runs before the in-register byte swap, so both can apply to
                // the same value.
                if (o != null && ((string)o).Contains("swap"))
                    SwapBytes(ref hex1, ref hex2);

                var shorts = new ushort[2];
                shorts[0] = BinaryToUshort(hex1);
                shorts[1] = BinaryToUshort(hex2);
                return shorts;
            }
            catch (Exception ) { }
            return null;
        }

        /// <summary>
        ///     Converts a variable in array size 2 of Ushorts.(DWORD)
        /// </summary>
        /// <param name="c">The value to be sent.</param>
        /// <param name="o">Swap the value or not.</param>
        /// <returns>
        ///     The same value in array size 2.
        /// </returns>
        private static ushort[] ConvertToDword(object c, object o)
        {
            try
            {
                if (c == null) return null;
                string hex, hex1, hex2;
                // Parsing as long accepts the full uint range; negative values and values above
                // 4294967295 are rejected and return null.
                if (!long.TryParse(c.ToString(), out var imput)) return null;
                if (imput < 0 || imput > uint.MaxValue) return null;
                hex = System.Convert.ToString(imput, 2);

                while (hex.Length < 32)
                    hex = "0" + hex;

                hex1 = hex.Substring(0, 16);
                hex2 = hex.Substring(16, 16);

                if (o != null && ((string)o).ToLower().Contains("little-endian"))
                {
                    hex = ConvertBytesToBinary(hex1, hex2, "uint");
                    hex1 = hex.Substring(0, 16);
                    hex2 = hex.Substring(16, 16);
                }

                if (o != null && ((string)o).Contains("swap"))
                    SwapBytes(ref hex1, ref hex2);

                var shorts = new ushort[2];
                shorts[0] = BinaryToUshort(hex1);
                shorts[1] = BinaryToUshort(hex2);
                return shorts;
            }
            catch (Exception ) { }
            return null;
        }

        /// <summary>
        ///     Converts a variable in array size 2 of Ushorts.(FLOAT)
        /// </summary>
        /// <param name="c">The value to be sent.</param>
        /// <param name="o">Swap the value or not.</param>
        /// <returns>
        ///     The same value in array size 2.
        /// </returns>
        private static ushort[] ConvertToFloatArray(object c, object o)
        {
            try
            {
                if (c == null) return null;
                string hex, hex1, hex2;
                float uinput;
                if (!float.TryParse(c.ToString(), out uinput)) return null;
                // The float is converted to its exact 32-bit IEEE pattern, so 1.0f gives
                // 0x3F800000 as registers 0x3F80 and 0x0000.
                hex = FloatToString(uinput);

                while (hex.Length < 32)
                    hex = "0" + hex;

                hex1 = hex.Substring(0, 16);
                hex2 = hex.Substring(16, 16);

                if (o != null && ((string)o).ToLower().Contains("little-endian"))
                {
                    hex = ConvertBytesToBinary(hex1, hex2, "float");
                    hex1 = hex.Substring(0, 16);
                    hex2 = hex.Substring(16, 16);
                }

                if (o != null && ((string)o).Contains("swap"))
                    SwapBytes(ref hex1, ref hex2);

                var shorts = new ushort[2];
                shorts[0] = BinaryToUshort(hex1);
                shorts[1] = BinaryToUshort(hex2);
                return shorts;
            }
            catch (Exception ) { }
            return null;
        }

        /// <summary>
        ///     Converts a string in an array of Ushorts, two ASCII characters per register.
        /// </summary>
        /// <param name="c">The string to be sent.</param>
        /// <param name="o">Maximal number of characters.</param>
        /// <param name="t">Byte order of the characters.</param>
        /// <returns>
        ///     The registers, padded with zeros up to the requested length.
        /// </returns>
        private static ushort[] ConvertStringToUshortArray(object c, int o, object t)
        {
            try
            {
                // Text longer than the limit o is cut to o characters before encoding.
                if (((string)c).Length > o)
                    c = ((string)c).Substring(0, o);

                var list = new List<ushort>();
                // Characters outside ASCII become the replacement byte from Encoding.ASCII.
                byte[] bytes = Encoding.ASCII.GetBytes((string)c);
                int[] codes = new int[bytes.Length];
                string[] binaries = new string[codes.Length];

                for (int i = 0; i < bytes.Length; i++)
                {
                    int code;
                    int.TryParse(bytes[i].ToString(), out code);
                    codes[i] = code;
                    binaries[i] = DecimalToBinary(codes[i]);
                    while (binaries[i].Length < 8)
                        binaries[i] = "0" + binaries[i];
                }

                // An odd character count adds one more register whose missing byte is zero, so
                // that character lands in the high byte for big-endian and the low byte for
                // little-endian.
                string[] words = new string[binaries.Length / 2 + binaries.Length % 2];
                int index = 0;
                for (int k = 0; k < words.Length; k++)
                {
                    string first = binaries.Length > index ? binaries[index] : "";
                    string second = binaries.Length > index + 1 ? binaries[index + 1] : "00000000";
                    // Big-endian or an empty setting puts the first character in the high byte, so
                    // "AB" becomes 0x4142.
                    if (String.IsNullOrEmpty((string)t) || ((string)t).ToLower().Contains("big-endian"))
                        words[k] = first + second;
                    else
                        words[k] = second + first;
                    index += 2;
                }

                for (int k = 0; k < words.Length; k++)
                {
                    while (words[k].Length < 8)
                        words[k] = "0" + words[k];
                    list.Add((ushort)BinaryToDecimal(words[k]));
                }

                // Fill the remaining registers with zeros
                for (int k = words.Length; k < o / 2 + o % 2; k++)
                    list.Add(0);

                return list.ToArray();
            }
            catch (Exception ) { }
            return null;
        }

        /// <summary>
        ///     Converts a float to its 32 bit binary representation
        /// </summary>
        /// <param name="f">The value to be sent.</param>
        /// <returns>
        ///     The string in binary
        /// </returns>
        private static string FloatToString(float f)
        {
            var result = new char[32];
            int cpt = 32;

            // The float bit pattern is read as an int so the sign bit can be tested with the same
            // mask loop.
            int bits = System.BitConverter.ToInt32(System.BitConverter.GetBytes(f), 0);
            for (int i = 0; i < cpt; i++)
            {
                // For i = 31 the mask is negative, so a set sign bit gives a negative value and
                // the test bit > 0 fails; that writes '-' as the first character, which is
                // replaced with '1' below.
                int bit = bits & (1 << i);

                if (bit > 0)
                    bit = 1;
                result[cpt - i - 1] = bit.ToString()[0];
            }

            if (cpt <= 0) return new string(result);
            {
                var result2 = new char[cpt];
                for (int i = 0; i < cpt; i++)
                    result2[i] = result[i];
                if (result2[0] == '-')
                    result2[0] = '1';
                return new string(result2);
            }
        }

        /// <summary>
        ///     Places each sub string in the right order when byteswap is needed.
        /// </summary>
        /// <param name="c">First substring.</param>
        /// <param name="d">Second substring.</param>
        private static void SwapBytes(ref string c, ref string d)
        {
            string[] list = new string[2];
            string[] list2 = new string[2];

            list[0] = c.Substring(0, 8);
            list[1] = c.Substring(8, 8);
            c = list[1] + list[0];

            list2[0] = d.Substring(0, 8);
            list2[1] = d.Substring(8, 8);
            d = list2[1] + list2[0];
        }

        /// <summary>
        ///     Reads the bytes of two binary registers in little-endian order as the given type
        /// </summary>
        /// <param name="c">The first register in binary.</param>
        /// <param name="o">The second register in binary.</param>
        /// <param name="t">Type of the conversion: uint, int or float.</param>
        /// <returns>
        ///     The value as 32 bit binary string.
        /// </returns>
        static string ConvertBytesToBinary(object c, object o, object t)
        {
            // The two registers are joined as four bytes in their current order, then BitConverter
            // reads them in machine order.
            var array = HexaToByteArray(BinaryToHex((string)c) + BinaryToHex((string)o));
            string bin;

            // The uint result is widened to long so Convert.ToString gives its unsigned binary
            // form without a sign.
            if ((string)t == "uint")
                bin = Convert.ToString((long)BitConverter.ToUInt32(array, 0), 2);
            else if ((string)t == "int")
                bin = Convert.ToString(BitConverter.ToInt32(array, 0), 2);
            else if ((string)t == "float")
                bin = FloatToString(BitConverter.ToSingle(array, 0));
            else
                bin = Convert.ToString((long)BitConverter.ToUInt32(array, 0), 2);

            // The result is padded to 32 digits so callers can split it into two 16-digit
            // registers.
            while (true)
            {

                if (bin.Length >= 32)
                    break;
                bin = "0" + bin;
            }
            return bin;
        }

        /// <summary>
        ///     Sets bits of a ushort register from a list of values
        /// </summary>
        /// <param name="values">The values of the bits, 0/1 or boolean.</param>
        /// <param name="fullValue">The ushort value</param>
        /// <param name="bit">The first bit to be set</param>
        /// <returns>
        ///     The same register many bit (the one desired).
        /// </returns>
        public static ushort ConvertValuesToUShortBit(List<object> values, ushort fullValue, int bit)
        {
            // Bits are set one after another starting at bit, each value to the next higher
            // position.
            ushort fullValu = fullValue;
            for (int i = 0; i < values.Count; i++)
            {
                fullValu = SetBit(fullValu, values[i].ToString(), bit);
                bit++;
            }
            return fullValu;
        }

        /// <summary>
        ///     Converts a binary value to a ushort
        /// </summary>
        /// <param name="bin">Value in binary</param>
        /// <returns>
        ///     Ushort Value
        /// </returns>
        public static ushort BinaryToUshort(string bin)
        {
            return Convert.ToUInt16(bin, 2);
        }

        /// <summary>
        ///     Converts a binary value to a short
        /// </summary>
        /// <param name="bin">Value in binary</param>
        /// <returns>
        ///     Short Value
        /// </returns>
        public static short BinaryToShort(string bin)
        {
            return Convert.ToInt16(bin, 2);
        }

        /// <summary>
        ///     Converts a binary value to an int
        /// </summary>
        /// <param name="bin">Value in binary</param>
        /// <returns>
        ///     Int Value
        /// </returns>
        public static int BinaryToInt(string bin)
        {
            return Convert.ToInt32(bin, 2);
        }

        /// <summary>
        ///     Converts a binary value to a decimal value
        /// </summary>
        /// <param name="bin">Value in binary</param>
        /// <returns>
        ///     Int Value
        /// </returns>
        public static int BinaryToDecimal(string bin)
        {
            return (int)Convert.ToInt64(bin, 2);
        }

        /// <summary>
        ///     Converts a binary value to a hex value
        /// </summary>
        /// <param name="binary">Value in binary</param>
        /// <returns>
        ///     Hex string Value
        /// </returns>
        public static string BinaryToHex(string binary)
        {
            StringBuilder result;
            int num;
            string byteString;
            // Input is padded on the left to whole bytes, so "101" gives "05".
            if (binary.Length % 8 != 0)
                binary = binary.PadLeft((binary.Length / 8 + 1) * 8, '0');

            result = new StringBuilder(binary.Length / 8 + 1);

            num = 0;
            while (num < binary.Length)
            {
                byteString = binary.Substring(num, 8);
                result.AppendFormat("{0:X2}", Convert.ToByte(byteString, 2));
                num += 8;
            }

            return result.ToString();
        }

        /// <summary>
        ///     Converts a byte value to a string
        /// </summary>
        /// <param name="ba">Value in byte array</param>
        /// <returns>
        ///     String Value
        /// </returns>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex;
            byte[] array;
            byte b;
            int num;
            hex = new StringBuilder(ba.Length * 2);
            array = ba;
            num = 0;
            while (num < array.Length)
            {
                b = array[num];
                hex.AppendFormat("{0:x2}", b);
                num++;
            }
            return hex.ToString();
        }

        /// <summary>
        ///     Converts a string value to a byte array value
        /// </summary>
        /// <param name="hex">Value in hex string</param>
        /// <returns>
        ///     Byte Value
        /// </returns>
        public static byte[] HexaToByteArray(string hex)
        {
            // Reads two hex digits per byte; an odd-length string makes Substring throw.
            return (from x in Enumerable.Range(0, hex.Length) where x % 2 == 0 select hex.Substring(x, 2)).Select(x => Convert.ToByte(x, 16)).ToArray();
        }

        /// <summary>
        ///     Converts a decimal value to a binary value
        /// </summary>
        /// <param name="Decimal">Value in decimal</param>
        /// <returns>
        ///     Value in binary string
        /// </returns>
        public static string DecimalToBinary(long Decimal)
        {
            string results = "";
            // Zero and negative inputs produce no digits and fall through to "0", so negative
            // values never get a sign or two's complement form.
            while (Decimal > 0)
            {
                long temp = Decimal % 2;
                results += temp.ToString();
                Decimal /= 2;
            }
            char[] charray = results.ToCharArray();
            Array.Reverse(charray);
            results = new string(charray);

            if (String.IsNullOrEmpty(results))
                results = "0";
            return results;
        }

        /// <summary>
        ///     Converts a word signed to ushort value
        /// </summary>
        /// <param name="c">Input to be converted</param>
        /// <returns>
        ///     ushort?
        /// </returns>
        private static ushort? WordSignedToUshort(object c)
        {
            short val;
            if (!Int16.TryParse(c.ToString(), out val))
                return null;
            ushort outp = 0;
            // A negative short maps to its two's complement register value, for example -1 gives
            // 65535.
            if (val < 0)
                outp = (ushort)(ushort.MaxValue + val + 1);
            else
            {
                if (!UInt16.TryParse(c.ToString(), out outp))
                    return null;
            }
            return outp;
        }

        /// <summary>
        ///     Changes only one bit of a ushort value
        /// </summary>
        /// <param name="c">Ushort input to be altered</param>
        /// <param name="o">New value for the bit to be put</param>
        /// <param name="t">on which bit it should be put</param>
        /// <returns>
        ///     ushort value with the bit
        /// </returns>
        private static ushort SetBit(ushort c, object o, int t)
        {
            bool v = false;
            // The bit value accepts "1", "0" or a boolean text; anything else clears the bit.
            if ((string)o == "1")
                v = true;
            else if ((string)o == "0")
                v = false;
            else
                bool.TryParse((string)o, out v);

            string starter = DecimalToBinary(c);
            string s2 = "";
            // Pads with leading zeros so the target bit position exists in the string.
            while (starter.Length - 1 < t)
                starter = "0" + starter;

            int i4 = 1;
            for (int i3 = starter.Length; i3 > 0; i3--)
            {
                // Position t counts from the least significant bit, so t = 0 replaces the last
                // character.
                if (i3 == starter.Length - t)
                    s2 = (v ? 1 : 0).ToString() + s2;
                else
                    s2 = starter[starter.Length - i4] + s2;
                i4++;
            }
            return (ushort)BinaryToDecimal(s2);
        }
    }
}
