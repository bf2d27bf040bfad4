using System.Text.RegularExpressions;

namespace Kernel.Tag
{
    /// <summary>
    /// The tag references inside a script or expression (TagsValidationRules.ValidateScript,
    /// GExpr): "@" and a tag name (ValidSintax's form) anywhere in the text; the "@@" form is the
    /// one the editors show as it is, whose match starts one character before the "@" match it hides.
    /// </summary>
    public partial class TagManager
    {
        public static readonly Regex ValidSintaxWithAT = new Regex("@[_A-Za-z][_A-Za-z0-9]*");

        public static readonly Regex ValidSintaxWithATAT = new Regex("@@[_A-Za-z][_A-Za-z0-9]*");
    }
}
