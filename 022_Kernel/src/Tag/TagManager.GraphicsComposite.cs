using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// What Graphics' composite objects call on the tag manager and no file declares, written from their
    /// callers: the tags a user object's tag value names (its expressions are evaluated with the tags'
    /// values put in their place) and the multi-tag viewer's cache of dynamic vectors.
    /// </summary>
    public partial class TagManager
    {
        private static readonly Regex indexTagSyntax = new Regex(@"\[([^\]]*)\]");

        /// <summary>
        /// Dynamic vectors by their full name in upper case, as a remote viewer resolves them; the viewer
        /// looks here first and resolves the name itself when it is missing.
        /// </summary>
        public static Dictionary<string, DynamicVector> m_dDynVectors = new Dictionary<string, DynamicVector>();

        /// <summary>
        /// The tags (names without '@') an expression refers to, each once, in their order.
        /// </summary>
        public static List<string> GetTagsFromString(string expression)
        {
            List<string> tags = new List<string>();
            if (string.IsNullOrEmpty(expression))
                return tags;
            foreach (Match match in RegularExpressions.ScriptTagSintax.Matches(expression))
            {
                string name = match.Groups[1].Value.TrimEnd('.', ',');
                if (name.Length > 0 && !tags.Contains(name))
                    tags.Add(name);
            }
            return tags;
        }

        /// <summary>
        /// The tags (names without '@') a tag name uses as indexes: "@Pump[@Sel].Speed" gives "Sel".
        /// </summary>
        public static List<string> GetTagNameAtIndexes(string value)
        {
            List<string> tags = new List<string>();
            if (string.IsNullOrEmpty(value))
                return tags;
            foreach (Match index in indexTagSyntax.Matches(value))
            {
                foreach (string part in index.Groups[1].Value.Split(','))
                {
                    string name = part.Trim();
                    if (name.StartsWith("@") && name.Length > 1 && !tags.Contains(name.Substring(1)))
                        tags.Add(name.Substring(1));
                }
            }
            return tags;
        }

        /// <summary>
        /// The expression with each of the tags given ("@name") replaced by its value as a C# literal:
        /// numbers in invariant form, true and false, text in quotes. A tag without a value is left as it
        /// stands unless keepUnknown is false, when it becomes null; asText quotes every value.
        /// Longer names are replaced first, so "@A1" is not taken for "@A".
        /// </summary>
        public static string UpdateTagsFromString(List<string> tags, string expression, bool asText, bool keepUnknown)
        {
            if (tags == null || string.IsNullOrEmpty(expression))
                return expression;

            List<string> names = new List<string>(tags);
            names.Sort((a, b) => b.Length.CompareTo(a.Length));
            foreach (string name in names)
            {
                ITagProperty property = GetRuntimeTagPropertyFromTagName(name, false);
                string literal;
                if (property == null || property.Value == null)
                {
                    if (keepUnknown)
                        continue;
                    literal = "null";
                }
                else
                {
                    literal = ToLiteral(property.Value, asText);
                }
                expression = expression.Replace("@" + name, literal);
            }
            return expression;
        }

        private static string ToLiteral(object value, bool asText)
        {
            if (!asText)
            {
                switch (value)
                {
                    case bool b:
                        return b ? "true" : "false";
                    case double d:
                        return d.ToString("R", CultureInfo.InvariantCulture);
                    case float f:
                        return f.ToString("R", CultureInfo.InvariantCulture);
                    case decimal m:
                        return m.ToString(CultureInfo.InvariantCulture);
                    case IConvertible c when value is int || value is long || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte:
                        return c.ToString(CultureInfo.InvariantCulture);
                }
            }
            return "\"" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
