using System.Globalization;

namespace Kernel.Helpers
{
    /// <summary>
    /// Fixed values the parsers of scripts and tag expressions share. Partial, so the parts that
    /// own other fixed values (drivers, alarms) add them beside these.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// Separators that cut a line of C# into words (LogicalUnit.ParseIdentifiers): "int x = 5;"
        /// gives "int", "x", "5".
        /// </summary>
        public static readonly string[] Operators =
        {
            " ", "\t", "\r", "(", ")", "{", "}", "[", "]", ";", ",", "=", "+", "-", "*", "/", "%",
            "<", ">", "!", "&", "|", "^", "?", ":"
        };

        /// <summary>
        /// <see cref="Operators"/> without the braces, so a lone "{" stays a word of its own.
        /// </summary>
        public static readonly string[] OperatorsWithoutOpenCloseBrace =
        {
            " ", "\t", "\r", "(", ")", "[", "]", ";", ",", "=", "+", "-", "*", "/", "%",
            "<", ">", "!", "&", "|", "^", "?", ":"
        };

        /// <summary>The arithmetic operators of an index expression.</summary>
        public static readonly char[] OperatorsBasicArithmetic = { '+', '-', '*', '/', '%' };

        /// <summary>Type names a script may declare its variables with.</summary>
        public static readonly string[] CSharpTypes =
        {
            "bool", "byte", "sbyte", "char", "short", "ushort", "int", "uint", "long", "ulong",
            "float", "double", "decimal", "string", "object", "var", "DateTime"
        };

        /// <summary>Characters that end a tag name inside an expression.</summary>
        public static readonly char[] TagTerminators =
        {
            ' ', '\t', '\r', '\n', '(', ')', ';', ',', '=', '+', '-', '*', '/', '%', '<', '>', '!',
            '&', '|', '^', '?', ':', '"', '\''
        };

        /// <summary>First character of a screen tag ("#Pump1").</summary>
        public const char ScreenTagId = '#';

        /// <summary>Separates a tag from its member or property ("Pump1.Value").</summary>
        public const string MemberOrPropertyOper = ".";

        /// <summary>Characters a folder or document name may not hold.</summary>
        public static readonly char[] InvalidFolderChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// Number format of values typed by the user and of values written in project files: the
        /// invariant one, so '.' is the decimal separator on every machine.
        /// </summary>
        public static NumberFormatInfo CurrentFloatFormat => NumberFormatInfo.InvariantInfo;
    }
}
