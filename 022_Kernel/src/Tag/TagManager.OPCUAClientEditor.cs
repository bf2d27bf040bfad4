using System.Text;

namespace Kernel.Tag
{
    /// <summary>
    /// The tag names of the OPC UA client's tag integration (041 OpcUaTagIntegrationDlg), made from
    /// the browse names of the server's nodes.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The name with each character a tag name can't hold (ValidSintax: letters, digits and
        /// '_', not starting with a digit) replaced by the given one, and the replacement put in
        /// front of a leading digit: "Line 1.Speed" gives "Line_1_Speed", "1st" gives "_1st".
        /// </summary>
        public static string FixInvalidTagName(string name, char replacement)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var fixedName = new StringBuilder(name.Length + 1);
            foreach (char c in name)
                fixedName.Append(c == '_' || char.IsAsciiLetterOrDigit(c) ? c : replacement);
            if (char.IsAsciiDigit(fixedName[0]))
                fixedName.Insert(0, replacement);
            return fixedName.ToString();
        }
    }
}
