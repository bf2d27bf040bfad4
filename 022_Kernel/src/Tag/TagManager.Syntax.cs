using System.Text.RegularExpressions;

namespace Kernel.Tag
{
    /// <summary>
    /// The text form of a tag name (RegularExpressions.ValidTagSintax, ValidExternTagSintax): a
    /// letter or underscore, then letters, digits or underscores; the extern form (a tag of
    /// another document, as scripts write it) starts with "@".
    /// </summary>
    public partial class TagManager
    {
        public static readonly Regex ValidSintax = new Regex("^[_A-Za-z][_A-Za-z0-9]*$");

        public static readonly Regex ValidExternSintax = new Regex("^@[_A-Za-z][_A-Za-z0-9]*$");
    }
}
