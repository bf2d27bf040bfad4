/*
 * Overloads that take the separator as an int cast it to char and hand on to the char overloads,
 * which do the splitting and joining.
 */
namespace Kernel.Helpers
{
    /// <summary>
    /// The element accessors with the separator given as a number, as the driver addresses
    /// write it (0xa8).
    /// </summary>
    public partial class StringLine
    {
        public static string GetElement(string source, int index, int sep)
        {
            // The cast is what selects the char overload; without it the call would bind to this
            // int overload again and recurse until the stack overflowed. In the default unchecked
            // context, a value above 0xFFFF keeps only its low 16 bits: 0x10041 becomes 0x0041.
            return GetElement(source, index, (char)sep);
        }

        public static bool GetElementBool(string source, int index, int sep)
        {
            return GetElementBool(source, index, (char)sep);
        }

        public static byte GetElementByte(string source, int index, int sep)
        {
            return GetElementByte(source, index, (char)sep);
        }

        public static int GetElementInt(string source, int index, int sep)
        {
            return GetElementInt(source, index, (char)sep);
        }

        public static string SetElement(string source, int index, string val, int sep)
        {
            return SetElement(source, index, val, (char)sep);
        }

        public static string SetElementBool(string source, int index, bool val, int sep)
        {
            return SetElementBool(source, index, val, (char)sep);
        }

        public static string SetElementByte(string source, int index, byte val, int sep)
        {
            return SetElementByte(source, index, val, (char)sep);
        }

        public static string SetElementInt(string source, int index, int val, int sep)
        {
            return SetElementInt(source, index, val, (char)sep);
        }
    }
}
