/*
 * Translates text settings into System.IO.Ports enums, and converts lists of loosely typed values
 * to and from arrays of 16-bit registers. Reading goes through ConvertArrayToListObject, which
 * decodes registers by a type name such as bit, word signed, dword, float or string. Writing goes
 * through ConvertValuesToUshortArray and ConvertValuesToUShortBit, which encode values back into
 * registers. Most steps build or reparse strings of binary or hex digits using the small helpers
 * near the end. The byteSwap text selects the layout: "swap" exchanges the two bytes inside each
 * word, and "little-endian" or "big-endian" choose the order of the four bytes of a 32-bit value.
 * The class keeps no state, and every method is static, so calls can come in any order.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace DorvaRex
{
    public class Converters
    {
        /// <summary>Convierte un parametro de tipo string que representa la paridad equivalente a la enumeracion Parity</summary>
        public static Parity ConvertStringToParity(string sParity)
        {
            // Lowercasing makes the match case-insensitive, so "EVEN" and "Even" both give
            // Parity.Even; null, empty and any unrecognized text fall to the default and yield
            // Parity.None.
            switch (string.IsNullOrEmpty(sParity) ? string.Empty : sParity.ToLower())
            {
                case "none":
                    return Parity.None;
                case "even":
                    return Parity.Even;
                case "odd":
                    return Parity.Odd;
                case "mark":
                    return Parity.Mark;
                case "space":
                    return Parity.Space;
                default:
                    return Parity.None;
            }
        }

        /// <summary>Convierte un parametro de tipo string que representa el stop bit equivalente a la enumeracion StopBits</summary>
        public static StopBits ConvertStringToStopBits(string sStopBits)
        {
            // Matching is case-insensitive and "1.5" maps to OnePointFive; null, empty or unknown
            // text such as "3" falls back to StopBits.One, not None.
            switch (string.IsNullOrEmpty(sStopBits) ? string.Empty : sStopBits.ToLower())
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

        /// <summary>Convierte un parametro de tipo string que representa si el RTS esta habilitado o no</summary>
        public static bool ConvertStringToRtsEnable(string sRtsEnable)
        {
            // Only the word "enable", in any letter case, turns RTS on; "disable", null, empty or
            // any other text returns false.
            if (!string.IsNullOrEmpty(sRtsEnable))
            {
                switch (sRtsEnable.ToLower())
                {
                    case "enable":
                        return true;
                    case "disable":
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each element to a bool in the same order. The texts "1" and "0" are taken directly;
        /// anything else goes through bool.TryParse, which accepts "true" or "false" in any case
        /// and leaves false when parsing fails.
        /// </summary>
        public static bool[] ConvertValuesToBoolArray(List<object> values)
        {
            try
            {
                if (values == null) return new bool[0];

                bool[] newValues = new bool[values.Count];
                int index = 0;

                foreach (object value in values)
                {
                    bool res;

                    // A null element makes ToString throw, and the catch below then discards the
                    // work done so far, so the method returns an empty array instead of a partial
                    // one.
                    if (value.ToString().ToUpper() == "1")
                        res = true;
                    else if (value.ToString().ToUpper() == "0")
                        res = false;
                    else
                        bool.TryParse(value.ToString(), out res);

                    newValues[index] = res;
                    ++index;
                }

                return newValues;
            }
            catch (Exception) { }

            return new bool[0];
        }

        /// <summary>
        /// Boxes each bool into the list in array order; a null array makes the foreach throw.
        /// </summary>
        public static List<object> ConvertArrayToListObject(bool[] array)
        {
            List<object> values = new List<object>();
            foreach (var item in array)
            {
                values.Add(item);
            }
            return values;
        }

        /// <summary>
        /// Decodes raw registers by type, matched case-insensitively. Single-register types add one
        /// entry per register. The two-register types dword signed, dword, dword unsigned and float
        /// consume a pair. The string type gathers characters from every register into one text,
        /// appended after the loop. Unknown types pass each ushort through unchanged.
        /// </summary>
        public static List<object> ConvertArrayToListObject(ushort[] array, int lenght, int bit, string type, string byteSwap)
        {
            var values = new List<object>();
            string texto = string.Empty;

            for (int i = 0; i < array.Length; ++i)
            {
                switch (type.ToLower())
                {
                    case "bit":
                        // A negative start position makes the method return null instead of a
                        // list.
                        if (bit < 0)
                            return null;

                        // DecimalToBinary gives the digits most significant first with no leading
                        // zeros, so index Length - bit - 1 addresses bit number bit counted from
                        // the least significant end. For 5 ("101") and bit 2 the index is 0 and
                        // gives "1". For bit 3 the index is -1, so the integer 0 is added instead
                        // of a digit string.
                        var binario = DecimalToBinary(array[i]);

                        for (int j = 0; j < lenght; j++)
                        {
                            if (binario.Length > bit - 1 && binario.Length - bit - 1 >= 0)
                                values.Add(binario[binario.Length - bit - 1].ToString());
                            else
                                values.Add(0);

                            // bit is not reset for the next register, so with lenght 2 and bit 0
                            // the first register yields bits 0 and 1 and the second register
                            // yields bits 2 and 3.
                            ++bit;
                        }
                        break;
                    case "word signed":
                        var ushortToShortA = array[i];
                        // ConvertUshortToShort reads the 16 bits as two's complement, so 65535 is
                        // added as -1.
                        values.Add(ConvertUshortToShort(ushortToShortA));
                        break;
                    case "dword signed":
                        // The pre-increment takes the next register as the low word and moves i
                        // past it. The array must hold that second register, or indexing throws.
                        var tmpInt = ConvertToInt(array[i], array[++i], byteSwap);
                        values.Add(tmpInt);
                        break;
                    case "dword":
                    case "dword unsigned":
                        // Pairs registers the same way as dword signed but decodes them as
                        // unsigned; both type names share this code.
                        var tmpUint = ConvertToUint(array[i], array[++i], byteSwap);
                        values.Add(tmpUint);
                        break;
                    case "string":
                        // Splits the register into its low 8 bits (text) and its remaining high
                        // bits (otraVariable). For 0x4142 the high part is 65 and the low part is
                        // 66, so "AB" is appended. A value below 256 has at most 8 digits, so it
                        // is taken as a lone high character and text becomes "0".
                        var binaryVal = DecimalToBinary(array[i]);
                        string text = binaryVal.Length > 8 ? binaryVal.Substring(binaryVal.Length - 8, 8) : "0";
                        string otraVariable = binaryVal.Length > 8 ? binaryVal.Substring(0, binaryVal.Length - 8) : binaryVal;

                        var valuesString1 = BinaryToDecimal(text);
                        var valuesString2 = BinaryToDecimal(otraVariable);

                        // Zero bytes are skipped, which drops the zero padding that
                        // ConvertStringToUshorts writes after odd-length or short strings.
                        texto += (valuesString2 != 0 ? char.ConvertFromUtf32(valuesString2) : "") + (valuesString1 != 0 ? char.ConvertFromUtf32(valuesString1) : "");
                        break;
                    case "float":
                        // Also consumes the next register, because ConvertToFloat needs both words
                        // of the IEEE 754 value.
                        var tmpFloat = ConvertToFloat(array[i], array[++i], byteSwap);
                        values.Add(tmpFloat);
                        break;
                    default:
                        values.Add(array[i]);
                        break;
                }
            }
            // The characters from all registers form one string entry, added after any other
            // entries; a range of all-zero registers adds nothing.
            if (!string.IsNullOrEmpty(texto))
                values.Add(texto);
            return values;
        }

        /// <summary>
        /// Pads each register to 16 binary digits so each contributes exactly four hex digits,
        /// giving eight uppercase hex digits with the high word first. For 0x1234 and 0xABCD it
        /// returns "1234ABCD". When byteSwap contains "swap" (case-sensitive, unlike the endian
        /// checks), the bytes inside each word are exchanged first, giving "3412CDAB".
        /// </summary>
        public static string GetHexaFromUshorts(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            string binA = Convert.ToString(valUshort1, 2);
            while (binA.Length < 16)
            {
                binA = "0" + binA;
            }
            string binB = Convert.ToString(valUshort2, 2);
            while (binB.Length < 16)
            {
                binB = "0" + binB;
            }

            if (byteSwap != null && byteSwap.Contains("swap"))
                SwapWords(ref binA, ref binB);

            string hexA = BinaryToHex(binA);
            string hexB = BinaryToHex(binB);

            return hexA + hexB;
        }

        /// <summary>
        /// Método que convierte dos ushorts en un int
        /// </summary>
        /// <param name="valUshort1">ushort más significativo</param>
        /// <param name="valUshort2">ushort menos significativo</param>
        /// <returns>int convertido</returns>
        public static int ConvertToInt(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            int result;
            var hexa = GetHexaFromUshorts(valUshort1, valUshort2, byteSwap);

            // With null, empty or big-endian byteSwap the hex is parsed as it is; Convert.ToInt32
            // with base 16 reads a set top bit as negative, so "FFFFFFFE" gives -2.
            if (string.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian"))
                result = Convert.ToInt32(hexa, 16);
            else
            {
                // Any other byteSwap text reverses all four bytes first, so "1234ABCD" is parsed
                // as "cdab3412".
                byte[] bytes = HexaToByteArray(hexa);
                Array.Reverse(bytes);
                result = Convert.ToInt32(ByteArrayToString(bytes), 16);
            }

            return result;
        }

        /// <summary>
        /// Método que convierte dos ushorts en un uint
        /// </summary>
        /// <param name="valUshort1">ushort más significativo</param>
        /// <param name="valUshort2">ushort menos significativo</param>
        /// <returns>uint convertido</returns>
        public static uint ConvertToUint(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            uint result;
            var hexa = GetHexaFromUshorts(valUshort1, valUshort2, byteSwap);

            // Follows the same byte-order rules as ConvertToInt, but Convert.ToUInt32 keeps the
            // top bit as magnitude, so "FFFFFFFE" gives 4294967294.
            if (string.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian"))
                result = Convert.ToUInt32(hexa, 16);
            else
            {
                byte[] bytes = HexaToByteArray(hexa);
                Array.Reverse(bytes);
                result = Convert.ToUInt32(ByteArrayToString(bytes), 16);
            }

            return result;
        }

        /// <summary>
        /// Método para convertir 2 ushort en un float IEEE754
        /// </summary>
        /// <param name="valUshort1">ushort más significativo</param>
        /// <param name="valUshort2">ushort menos significativo</param>
        /// <returns>float IEEE754</returns>
        public static float ConvertToFloat(ushort valUshort1, ushort valUshort2, string byteSwap)
        {
            // The bytes come out in the order of the hex string, high word first.
            byte[] bytes = HexaToByteArray(GetHexaFromUshorts(valUshort1, valUshort2, byteSwap));

            // BitConverter reads in the host's byte order. On a little-endian host this reversal
            // turns 3F 80 00 00 into 00 00 80 3F, so registers 0x3F80 and 0x0000 decode to 1.0.
            // Other byteSwap values skip the reversal and use the bytes as they stand.
            if (string.IsNullOrEmpty(byteSwap) || byteSwap.ToLower().Contains("big-endian"))
                Array.Reverse(bytes);

            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// Rebuilds the bits as a binary string and reparses it as Int16. A 16-digit string with a
        /// leading 1 becomes negative, so 65535 gives -1 and 32768 gives -32768; values below 32768
        /// are unchanged.
        /// </summary>
        public static short ConvertUshortToShort(ushort val)
        {
            var binary = DecimalToBinary(val);
            return BinaryToShort(binary);
        }

        /// <summary>
        /// Applies the same reinterpretation at 32 bits: 4294967295 gives -1.
        /// </summary>
        public static int ConvertUintToInt(uint val)
        {
            var binary = DecimalToBinary(val);
            return BinaryToInt(binary);
        }

        /// <summary>
        /// Encodes each element inside its own try. An element that fails to parse or throws is
        /// skipped, so the result can be shorter than the input. Elements of dword and float types
        /// add two registers each. A null list or type gives an empty array.
        /// </summary>
        public static ushort[] ConvertValuesToUshortArray(List<object> values, int length, string type, string byteSwap)
        {
            if (values == null || type == null)
                return new ushort[0];

            type = type.ToLower();
            // length is doubled for dword and float types, but only the string case reads length,
            // where 2 * length characters fill length registers.
            if (type.Contains("dword") || type.Contains("float"))
                length *= 2;

            List<ushort> list_values = new List<ushort>();
            for (int i = 0; i < values.Count; i++)
            {
                try
                {
                    switch (type)
                    {
                        case "bit":
                            // For the bit type, a non-empty list returns null at its first
                            // element; an empty list skips the loop and gives an empty array.
                            return null;
                        case "word signed":
                            ushort? result = ConvertWordSignedToUshort(values[i]);
                            if (result != null)
                                list_values.Add(result.Value);
                            break;
                        case "dword signed":
                            ushort[] tmpArrayInt = ConvertDwordSignedToUshorts(values[i], byteSwap);
                            if (tmpArrayInt != null)
                            {
                                list_values.Add(tmpArrayInt[0]);
                                list_values.Add(tmpArrayInt[1]);
                            }
                            break;
                        case "dword":
                        case "dword unsigned":
                            ushort[] tmpArrayUint = ConvertDwordUnsignedToUshorts(values[i], byteSwap);
                            if (tmpArrayUint != null)
                            {
                                list_values.Add(tmpArrayUint[0]);
                                list_values.Add(tmpArrayUint[1]);
                            }

                            break;
                        case "string":
                            // ConvertStringToUshorts truncates or zero-fills, so with a positive
                            // length each string element yields exactly length registers.
                            ushort[] tmpArrayString = ConvertStringToUshorts(values[i].ToString(), 2 * length);
                            if (tmpArrayString != null)
                                list_values.AddRange(tmpArrayString);
                            break;
                        case "float":
                            ushort[] tmpArrayFloat = ConvertFloatToUshorts(values[i], byteSwap);
                            if (tmpArrayFloat != null)
                            {
                                list_values.Add(tmpArrayFloat[0]);
                                list_values.Add(tmpArrayFloat[1]);
                            }
                            break;
                        default:
                            // Text that is not a number or lies outside 0 to 65535 is skipped.
                            if (ushort.TryParse(values[i].ToString(), out ushort resultUshort))
                                list_values.Add(resultUshort);
                            break;
                    }
                }
                catch (Exception) { }
            }

            return list_values.ToArray();
        }

        /// <summary>
        /// Parses the value as an int and splits its 32-bit two's complement pattern into high and
        /// low words. Convert.ToString with base 2 already gives 32 digits for negatives, so -1
        /// yields 0xFFFF, 0xFFFF. Returns null when the value is null or not an int, or when
        /// byteSwap is not a string, because that cast throws and the exception is caught.
        /// </summary>
        private static ushort[] ConvertDwordSignedToUshorts(object value, object byteSwap)
        {
            try
            {
                if (value != null)
                {
                    int intValue;

                    if (int.TryParse(value.ToString(), out intValue))
                    {
                        var binValue = Convert.ToString(intValue, 2);

                        while (binValue.Length < 32)
                            binValue = '0' + binValue;

                        var textA = binValue.Substring(0, 16);
                        var textB = binValue.Substring(16, 16);

                        if (byteSwap != null)
                            if (((string)byteSwap).ToLower().Contains("little-endian"))
                            {
                                // little-endian, in any case, reverses all four bytes through
                                // ReorderBinaryBytes, and the halves are then taken again from the
                                // reordered pattern; on a little-endian host 0x12345678 becomes
                                // 0x78563412.
                                binValue = ReorderBinaryBytes(textA, textB, "int");
                                textA = binValue.Substring(0, 16);
                                textB = binValue.Substring(16, 16);
                            }

                        // The case-sensitive swap step runs after the endian step and can combine
                        // with it.
                        if (byteSwap != null)
                            if (((string)byteSwap).Contains("swap"))
                                SwapWords(ref textA, ref textB);

                        var dWord = BinaryToUshort(textA);
                        var dWord2 = BinaryToUshort(textB);

                        // High word first, the order that ConvertToInt takes when reading the pair
                        // back.
                        return new ushort[] { dWord, dWord2 };
                    }
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Parsing through long lets values up to 4294967295 through; negative numbers and text
        /// that is not a number return null.
        /// </summary>
        private static ushort[] ConvertDwordUnsignedToUshorts(object value, object byteSwap)
        {
            try
            {
                if (value != null)
                {
                    long longVal;

                    if (long.TryParse(value.ToString(), out longVal))
                    {
                        if (longVal >= 0)          // Convert.ToString() -not the BitConverter- returns two's complement (negative number returned as positive)
                        {
                            string binValue = Convert.ToString(longVal, 2);

                            while (binValue.Length < 32)
                                binValue = '0' + binValue;

                            string textA = binValue.Substring(0, 16);
                            string textB = binValue.Substring(16, 16);

                            if (byteSwap != null)
                                if (((string)byteSwap).ToLower().Contains("little-endian"))
                                {
                                    // Uses the same four-byte reversal and later word swap as the
                                    // signed variant, with the pattern rebuilt as a uint.
                                    binValue = ReorderBinaryBytes(textA, textB, "uint");
                                    textA = binValue.Substring(0, 16);
                                    textB = binValue.Substring(16, 16);
                                }

                            if (byteSwap != null)
                                if (((string)byteSwap).Contains("swap"))
                                    SwapWords(ref textA, ref textB);

                            var dWord = BinaryToUshort(textA);
                            var dWord2 = BinaryToUshort(textB);

                            return new ushort[] { dWord, dWord2 };
                        }
                    }
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// float.TryParse uses the current culture, so the accepted decimal separator depends on
        /// it. The IEEE 754 pattern is split with the high word first, so 1.0 gives 0x3F80, 0x0000
        /// before any byte reordering.
        /// </summary>
        private static ushort[] ConvertFloatToUshorts(object value, object byteSwap)
        {
            try
            {
                if (value != null)
                {
                    float floatVal;

                    if (float.TryParse(value.ToString(), out floatVal))
                    {
                        string binA = FloatToBinary(floatVal);

                        var tA = binA.Substring(0, 16);
                        var tB = binA.Substring(16, 16);

                        if (byteSwap != null)
                            if (((string)byteSwap).ToLower().Contains("little-endian"))
                            {
                                binA = ReorderBinaryBytes(tA, tB, "float");
                                tA = binA.Substring(0, 16);
                                tB = binA.Substring(16, 16);
                            }

                        if (byteSwap != null)
                            if (((string)byteSwap).Contains("swap"))
                                SwapWords(ref tA, ref tB);

                        var uA = BinaryToUshort(tA);
                        var uB = BinaryToUshort(tB);

                        return new ushort[] { uA, uB };
                    }
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Función que separa cada string en dos partes iguales e invierte su orden
        /// Los string se pasan por referencia y se modifican
        /// </summary>
        /// <param name="first">1º string</param>
        /// <param name="second">2º string</param>
        private static void SwapWords(ref string first, ref string second)
        {
            // Both strings need at least 16 digits, and only the first 16 are kept. Their 8-digit
            // halves are exchanged, so 0x1234 in binary becomes 0x3412.
            string[] arrayA = new string[2];
            arrayA[0] = first.Substring(0, 8);
            arrayA[1] = first.Substring(8, 8);

            string[] arrayB = new string[2];
            arrayB[0] = second.Substring(0, 8);
            arrayB[1] = second.Substring(8, 8);

            first = arrayA[1] + arrayA[0];
            second = arrayB[1] + arrayB[0];
        }

        /// <summary>
        /// Método que interpreta dos strings de 16 bits como el tipo indicado y devuelve su binario de 32 bits
        /// </summary>
        /// <param name="binaryHigh">primer string de 16 bits</param>
        /// <param name="binaryLow">segundo string de 16 bits</param>
        /// <param name="type">tipo a devolver</param>
        private static string ReorderBinaryBytes(object binaryHigh, object binaryLow, object type)
        {
            // The two words give four bytes in big-endian order, and BitConverter reads them in
            // host order. On a little-endian host the value is therefore byte-reversed: 12 34 56
            // 78 reads as 0x78563412. The result goes back to binary and is left-padded to 32
            // digits.
            string val16 = BinaryToHex((string)binaryHigh);
            string val16b = BinaryToHex((string)binaryLow);

            byte[] bytes = HexaToByteArray(val16 + val16b);

            string result;
            switch (type)
            {
                case "float":
                    // Takes the float case through FloatToBinary, so the pattern comes from the
                    // float's bits rather than a numeric conversion.
                    result = FloatToBinary(BitConverter.ToSingle(bytes, 0));
                    break;
                case "int":
                    result = Convert.ToString(BitConverter.ToInt32(bytes, 0), 2);
                    break;
                case "uint":
                    result = Convert.ToString(BitConverter.ToUInt32(bytes, 0), 2);
                    break;
                default:
                    result = Convert.ToString(BitConverter.ToUInt32(bytes, 0), 2);
                    break;
            }

            while (result.Length < 32)
                result = '0' + result;

            return result;
        }

        /// <summary>
        /// Convierte una float en un string que representa dicho float en binario mediante su mapa de bits
        /// </summary>
        private static string FloatToBinary(float value)
        {
            // Reads the float's bits as an int and writes them most significant first, one
            // character per bit, always 32 characters.
            int num = 32;
            char[] binary = new char[num];
            int intVal = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);

            for (int j = 0; j < num; j++)
            {
                var mask = 1 << j;
                var bin = intVal & mask;
                // Each masked result is reduced to 1 or 0, except at j = 31, where the mask is
                // int.MinValue. A set sign bit then leaves bin negative, so its first character is
                // '-'.
                if (bin > 0)
                    bin = 1;
                binary[num - j - 1] = bin.ToString()[0];
            }

            // Turns the '-' from the sign-bit case into '1'; it can only appear at index 0,
            // because j = 31 writes there.
            if (binary[0] == '-')
            {
                binary[0] = '1';
            }

            return new string(binary);
        }

        /// <summary>
        /// Método que asigna estados a los bits de un ushort de la posición que necesitamos y con los datos que necesitamos
        /// </summary>
        /// <param name="fullValue">El valor ushort completo que vamos a modificar los bits</param>
        /// <param name="bit">La posición del bit al que queremos acceder</param>
        /// <param name="values">Valors que introduciremos a los bits del ushort</param>
        /// <returns>El ushort modificado</returns>
        public static ushort ConvertValuesToUShortBit(List<object> values, ushort fullValue, int bit)
        {
            // Writes one bit per value, starting at bit and moving upward, and leaves the other
            // bits of fullValue as they are. With fullValue 0, bit 2 and values "1","1" the result
            // is 12.
            ushort result = fullValue;
            for (int i = 0; i < values.Count; ++i)
            {
                result = SetBitValue(result, values[i].ToString(), bit);
                ++bit;
            }

            return result;
        }

        /// <summary>
        /// Método que pasa un string de tipo binario a ushort.
        /// </summary>
        /// <param name="bin">String en formato binario.</param>
        /// <returns>Binario a ushort de 16 bits.</returns>
        public static ushort BinaryToUshort(string bin)
        {
            // Throws when the text is not binary or has more than 16 significant digits.
            return Convert.ToUInt16(bin, 2);
        }

        /// <summary>
        ///  Método que pasa un string de tipo binario a short.
        /// </summary>
        /// <param name="bin">String en formato binario.</param>
        /// <returns>Binario a short de 16 bits.</returns>
        public static short BinaryToShort(string bin)
        {
            // Reads a 16-digit string with a leading 1 as two's complement, so "1111111111111111"
            // is -1.
            return Convert.ToInt16(bin, 2);
        }

        /// <summary>
        /// Método que pasa un string de tipo binario a int.
        /// </summary>
        /// <param name="bin">String en formato binario.</param>
        /// <returns>Binario a int de 32 bits.</returns>
        public static int BinaryToInt(string bin)
        {
            // Likewise, a 32-digit string with a leading 1 gives a negative int.
            return Convert.ToInt32(bin, 2);
        }

        /// <summary>
        /// Método que pasa un string de tipo binario a decimal.
        /// </summary>
        /// <param name="bin">String en formato binario.</param>
        /// <returns>Binario a Decimal de 16 bits.</returns>
        public static int BinaryToDecimal(string bin)
        {
            // Parses as a long and casts to int; 16 or fewer digits give 0 to 65535.
            return (int)Convert.ToInt64(bin, 2);
        }

        /// <summary>
        /// Método que hace un cast de binario a hexadecimal.
        /// </summary>
        /// <param name="binary">Variable con el binario que se transformará a hexa.</param>
        /// <returns>El parámetro de entrada en hexadecimal.</returns>
        public static string BinaryToHex(string binary)
        {
            // Left-pads to whole bytes and writes two uppercase hex digits per byte, so "101"
            // becomes "05" and 16 digits become four hex digits.
            var sb = new StringBuilder(binary.Length / 8 + 1);

            if (binary.Length % 8 != 0)
            {
                binary = binary.PadLeft(((binary.Length / 8) + 1) * 8, '0');
            }

            for (int i = 0; i < binary.Length; i += 8)
            {
                string part = binary.Substring(i, 8);
                sb.AppendFormat("{0:X2}", Convert.ToByte(part, 2));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Método que cambia el tipo de un array de bytes a un string en concreto
        /// </summary>
        /// <param name="ba">Array de bytes que se recibirá</param>
        /// <returns>Devuelve el array en tipo string</returns>
        public static string ByteArrayToString(byte[] ba)
        {
            // Writes two lowercase hex digits per byte in array order; the base-16 parsers that
            // read this text back accept either case.
            var hex = new StringBuilder(ba.Length * 2);
            byte[] bytes = ba;
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }

        /// <summary>
        /// Parses two hex digits at each even index, so "3F80" gives 0x3F, 0x80. The text needs an
        /// even length, because a trailing single digit makes Substring throw.
        /// </summary>
        public static byte[] HexaToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                    .Where(x => x % 2 == 0)
                    .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                    .ToArray();
        }

        /// <summary>
        /// Método que pasa un int a un string de tipo binario.
        /// </summary>
        /// <param name="Decimal">int que se quiere pasar a binario.</param>
        /// <returns>int a binario en formato string.</returns>
        public static string DecimalToBinary(long Decimal)
        {
            // Collects remainders least significant first and reverses them at the end, so 6 gives
            // "011" and then "110". No leading zeros are added, and the do-while makes 0 produce
            // "0". The callers here pass only ushort, uint or byte values, so the input is
            // non-negative.
            string Binary = "";

            do
            {
                long tmp = Decimal % 2;

                Binary += tmp;

                Decimal = Decimal / 2;
            } while (Decimal > 0);

            if (string.IsNullOrEmpty(Binary))
                Binary = "0";

            char[] array = Binary.ToCharArray();
            Array.Reverse(array);
            Binary = new string(array);
            return Binary;
        }

        /// <summary>
        /// Accepts only text that fits a short. Negatives become their 16-bit two's complement, so
        /// -1 gives 65535 and -32768 gives 32768; 0 to 32767 pass unchanged. Text such as 40000
        /// lies outside the short range and returns null, so the caller adds no register.
        /// </summary>
        private static ushort? ConvertWordSignedToUshort(object value)
        {
            if (short.TryParse(value.ToString(), out short svalue))
            {
                ushort uvalue = 0;

                if (svalue < 0)
                    uvalue = (ushort)(65535 + svalue + 1);
                else if (!ushort.TryParse(value.ToString(), out uvalue))
                {
                    return null;
                }

                return uvalue;
            }

            return null;
        }

        /// <summary>
        /// Cuts the text to maxLength characters and packs the ASCII bytes two per register, with
        /// characters outside ASCII encoded as '?'. Zero registers then follow up to maxLength / 2
        /// + maxLength % 2, so "ABC" with maxLength 4 gives 0x4142, 0x4300.
        /// </summary>
        private static ushort[] ConvertStringToUshorts(object value, int maxLength)
        {
            try
            {
                if (((string)value).Length > maxLength)
                    value = ((string)value).Substring(0, maxLength);

                var valuesU = new List<ushort>();
                byte[] auxB = Encoding.ASCII.GetBytes((string)value);
                var texto = new int[auxB.Length];
                var finalUtxo = new string[texto.Length];

                for (int k = 0; k < texto.Length; k++)
                {
                    // Each byte is written as decimal text and parsed back, then turned into
                    // binary and left-padded to exactly 8 digits so each character fills one byte.
                    int.TryParse(auxB[k].ToString(), out texto[k]);
                    finalUtxo[k] = DecimalToBinary(texto[k]);

                    while (finalUtxo[k].Length < 8)
                        finalUtxo[k] = '0' + finalUtxo[k];
                }

                // Characters are paired into words, first character high and second low. An odd
                // final character becomes that word's high byte, since its low byte is padded
                // with zeros on the right.
                var texto2 = new string[finalUtxo.Length / 2 + finalUtxo.Length % 2];

                for (int j = 0, w = 0; j < texto2.Length; j++, w += 2)
                {
                    texto2[j] = string.Concat(finalUtxo.Length > w ? finalUtxo[w] : "", finalUtxo.Length > w + 1 ? finalUtxo[w + 1] : "");
                }

                for (int j = 0; j < texto2.Length; j++)
                {
                    // Right padding puts a lone last character into the high byte, where the
                    // string decoder reads a character first.
                    while (texto2[j].Length < 16)
                        texto2[j] = texto2[j] + '0';

                    valuesU.Add((ushort)BinaryToDecimal(texto2[j]));
                }

                // Zero registers fill the remaining count; text that already reaches the limit
                // gets none.
                for (int j = texto2.Length; j < maxLength / 2 + maxLength % 2; j++)
                    valuesU.Add(0);

                return valuesU.ToArray();
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Accepts "1", "0" or a bool text; anything unparsable clears the bit. The binary form is
        /// left-padded until position bit exists, then rebuilt from the least significant end with
        /// that position replaced. For fullValue 5 ("101"), bit 1 and "1" the result is 7.
        /// </summary>
        private static ushort SetBitValue(ushort fullValue, object value, int bit)
        {
            bool flag;

            if ((string)value == "1")
                flag = true;
            else if ((string)value == "0")
                flag = false;
            else
                bool.TryParse((string)value, out flag);

            var binary = DecimalToBinary(fullValue);

            while (binary.Length - 1 < bit)
                binary = '0' + binary;

            var n = (flag == true ? 1 : 0);

            var c = "";
            for (int j = 0; j < binary.Length; j++)
            {
                if (j == bit)
                    c = n.ToString() + c;
                else
                    c = binary[binary.Length - 1 - j] + c;
            }

            // In the default unchecked context the ushort cast keeps only the low 16 bits, so a
            // position of 16 or more leaves the register unchanged.
            return (ushort)BinaryToDecimal(c);
        }
    }
}
