/*
 * Holds the shared regular expressions used to validate names, addresses, tag paths, query parts
 * and script fragments. The static constructor builds every pattern once, and static getters hand
 * out those same instances. Three getters instead return patterns owned by TagManager and Paths.
 * Patterns without both ^ and $ anchors match anywhere in the input, so calling IsMatch with them
 * only tests whether the text contains a match.
 */
using System.Text.RegularExpressions;

using Kernel.Tag;

namespace Kernel.Helpers
{
    public class RegularExpressions
    {
        static Regex _ipSintaxName;
        static Regex _validScreenTagSintax;
        static Regex _screenTagListSintax;
        static Regex _queryValidSintax;
        static Regex _ipNumberSintax;
        static Regex _tagListSintax;
        static Regex _tagListExternSintax;
        static Regex _tagPickerWithTagInIndexSintax;
        static Regex _queryColumnPreffixValidSintax;
        static Regex _queryColumnSuffixValidSintax;
        static Regex _queryVarNameValidSintax;
        static Regex _onOffMessage;
        static Regex _caption;
        static Regex _rbsPropertyName;
        static Regex _scriptTagRegex;
        static Regex _scriptTagAssignOperation; 
        static Regex _scriptTagGetKeyRegex;
        static Regex _variableSintax;
        static Regex _methodSintax;
        static Regex _variableNameSintax;
        static Regex _stringConstantSintax; 
        static Regex _multilineStringConstantSintax;
        static Regex _whiteSpacesConstantSintax;
        static Regex _charConstantSintax;
        static Regex _booleanStringSintax;
        static Regex _numericConstantSintax;
        static Regex _numericSintax;
        static Regex _isNumericOnly;
        static Regex _scriptTagSintax;
        static Regex _tagExprSintax;
        static Regex _completeRightSideSintax;
        static Regex _rightSideSintax;
        static Regex _isStringSintax;
        static Regex _twilioPhoneNumber;

        public static Regex IPSintaxName
        {
            get { return _ipSintaxName; }
        }

        public static Regex ValidTagSintax
        {
            get { return TagManager.ValidSintax; }
        }

        public static Regex ValidExternTagSintax
        {
            get { return TagManager.ValidExternSintax; }
        }

        public static Regex ValidPathSintax
        {
            get { return Paths.ValidPath; }
        }

        public static Regex ValidScreenTagSintax
        {
            get { return _validScreenTagSintax; }
        }

        public static Regex ScreenTagListSintax
        {
            get { return _screenTagListSintax; }
        }

        public static Regex QueryValidSintax
        {
            get { return _queryValidSintax; }
        }

        public static Regex IPNumberSintax
        {
            get { return _ipNumberSintax; }
        }

        public static Regex TagListSintax
        {
            get { return _tagListSintax; }           
        }

        public static Regex TagListExternSintax
        {
            get { return _tagListExternSintax; }
        }

        public static Regex TagPickerWithTagInIndexSintax
        {
            get { return _tagPickerWithTagInIndexSintax; }            
        }

        public static Regex QueryColumnPreffixValidSintax
        {
            get { return _queryColumnPreffixValidSintax; }            
        }

        public static Regex QueryColumnSuffixValidSintax
        {
            get { return _queryColumnSuffixValidSintax; }            
        }

        public static Regex QueryVarNameValidSintax
        {
            get { return _queryVarNameValidSintax; }            
        }

        public static Regex OnOffMessage
        {
            get { return _onOffMessage; }            
        }

        public static Regex Caption
        {
            get { return _caption; }            
        }

        public static Regex RbsPropertyNaame
        {
            get { return _rbsPropertyName; }            
        }

        public static Regex ScriptTagRegex
        {
            get { return _scriptTagRegex; }
        }

        public static Regex ScriptTagAssignOperation
        {
            get { return _scriptTagAssignOperation; }
        }

        public static Regex ScriptTagGetKeyRegex
        {
            get { return _scriptTagGetKeyRegex; }
        }

        public static Regex VariableSintax
        {
            get { return _variableSintax; }
        }

        public static Regex MethodSintax
        {
            get { return _methodSintax; }
        }

        public static Regex VariableNameSintax
        {
            get { return _variableNameSintax; }
        }

        public static Regex StringConstantSintax
        {
            get { return _stringConstantSintax; }
        }

        public static Regex MultilineStringConstantSintax
        {
            get { return _multilineStringConstantSintax; }
        }

        public static Regex WhiteSpacesConstantSintax
        {
            get { return _whiteSpacesConstantSintax; }
        }

        public static Regex CharConstantSintax
        {
            get { return _charConstantSintax; }
        }

        public static Regex BooleanStringSintax
        {
            get { return _booleanStringSintax; }
        }

        public static Regex NumericConstantSintax
        {
            get { return _numericConstantSintax; }
        }

        public static Regex NumericSintax
        {
            get { return _numericSintax; }
        }

        public static Regex IsNumericOnly
        {
            get { return _isNumericOnly; }
        }

        public static Regex ScriptTagSintax
        {
            get { return _scriptTagSintax; }
        }

        public static Regex TagExprSintax
        {
            get { return _tagExprSintax; }
        }

        public static Regex CompleteRightSideSintax
        {
            get { return _completeRightSideSintax; }
        }

        public static Regex RightSideSintax
        {
            get { return _rightSideSintax; }
        }

        public static Regex IsStringSintax
        {
            get { return _isStringSintax; }
        }

        public static Regex TwilioPhoneNumber
        {
            get { return _twilioPhoneNumber; }
        }

        /// <summary>
        /// Carries no state; every member is static, so an instance adds nothing.
        /// </summary>
        public RegularExpressions()
        {            
        }

        /// <summary>
        /// Runs once before the first static member is used and assigns each field, so no getter in
        /// this class returns null afterwards.
        /// </summary>
        static RegularExpressions()
        {
            // The first character must be a letter or digit, and the rest may add hyphens, so
            // "plc-01" matches and "-plc" does not.
            _ipSintaxName = new Regex("^[A-Za-z0-9][A-Za-z0-9-]*$");
            // This pattern is unanchored, so "a #x1 b" matches through "#x1".
            _validScreenTagSintax = new Regex("[#][_A-Za-z][_A-Za-z0-9]*");
            // A dotted path in which each segment is an identifier with an optional index of one
            // to three numbers, separated by a comma and at most one whitespace character, as in
            // "#Tank[1, 2].Level"; the leading '#' is optional.
            _screenTagListSintax = new Regex("#?[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?)(\\.[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?))*");
            // The first character must be a letter, digit or underscore.
            _queryValidSintax = new Regex("^[A-Za-z0-9_][A-Za-z0-9-_]*$");
            _ipNumberSintax = new Regex("^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            // The anchored form of the screen tag path without the '#', so the whole string must
            // be one path.
            _tagListSintax = new Regex("^[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?)(\\.[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?))*$");
            // Same as the tag list pattern but allows one leading '@'.
            _tagListExternSintax = new Regex("^@?[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?)(\\.[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?))*$");
            // Only the first segment's index may hold '@'-prefixed names as well as numbers, as in
            // "@Arr[@Idx, 2].Value", while later segments still accept only numeric indexes.
            _tagPickerWithTagInIndexSintax = new Regex("^@?[_A-Za-z]([_A-Za-z0-9]*(\\[@?[_A-Za-z0-9]+(,\\s?@?[_A-Za-z0-9]+){0,2}\\])?)(\\.[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?))*$");
            // Accepts either a name token or a lone '[' (the suffix pattern below accepts a lone
            // ']', and the variable-name pattern a lone '?').
            _queryColumnPreffixValidSintax = new Regex("^(([A-Za-z0-9_][A-Za-z0-9-_]*)|\\[)$");
            _queryColumnSuffixValidSintax = new Regex("^(([A-Za-z0-9_][A-Za-z0-9-_]*)|\\])$");
            _queryVarNameValidSintax = new Regex("^(([A-Za-z0-9_][A-Za-z0-9-_]*)|\\?)$");
            // Only these four spellings are accepted, so "ON" fails.
            _onOffMessage = new Regex("^(On|on|Off|off)$");
            // One to 100 characters; because '.' does not match a line feed, an embedded line
            // break makes it fail.
            _caption = new Regex("^.{1,100}$");
            // Dotted identifiers, each optionally prefixed with '@'; \w also admits Unicode
            // letters and digits after the first character.
            _rbsPropertyName = new Regex("^@?[a-zA-Z_]\\w*(\\.@?[a-zA-Z_]\\w*)*$");
            _scriptTagRegex = new Regex("(ScriptTagValues\\[[\\w(\\\"\\/\\;\\)\\]]+)");
            // Requires "ScriptTagValues", one assignment operator or ++/--, and a ';' on the same
            // line; a comparison such as "==" fails because neither side may contain another '='.
            _scriptTagAssignOperation = new Regex("ScriptTagValues[^=\n]*((=)|(\\+=)|(\\-=)|(\\*=)|(\\=)|(%=)|(\\+\\+)|(\\-\\-))[^=\n]*;");
            _scriptTagGetKeyRegex = new Regex("GetKey\\([^\\)]+\\)");
            _variableSintax = new Regex("([ +-=(]+)([\\w.]+)");
            // Group 3 is greedy, so it runs to the last ')' on the line and can include nested
            // calls.
            _methodSintax = new Regex("([ +-=(]+)([\\w.]+)\\((.*)\\)");
            _variableNameSintax = new Regex("[\\w.]+");
            _stringConstantSintax = new Regex("^(.*)$");
            // Quoted text may span lines only through CRLF pairs, because a bare line feed matches
            // neither '.' nor "\r\n".
            _multilineStringConstantSintax = new Regex("^\\\"(.|(\\r\\n))*\\\"$");
            _whiteSpacesConstantSintax = new Regex("^[\\s]+$");
            // Greedy, so in "'a' + 'b'" group 1 captures "a' + 'b".
            _charConstantSintax = new Regex("\\'(.*)\\'");
            _booleanStringSintax = new Regex("\\\"true|false\\\"", RegexOptions.IgnoreCase);
            _numericConstantSintax = new Regex("([\\s+-=(]+)(\\d+)([\\s+-=;))]+)");
            // An optional minus followed by digits: "-12" matches, while "+12" and "1.5" do not.
            _numericSintax = new Regex("^[-]?\\d+$");
            // The '*' also lets an empty string match.
            _isNumericOnly = new Regex("^[0-9]*$");
            // Group 1 takes the tag path after '@', so "@Tank[1,2].Level;" yields
            // "Tank[1,2].Level".
            _scriptTagSintax = new Regex("@([\\w.\\[\\]\\,]+)");
            _tagExprSintax = new Regex("( *@\\w([\\.\\w]|[\\.\\w\\[\\]]|[^.( |;)])*($|; *$| *$))");
            // Group 1 is the text after '=' up to the first ';', '|' or ')', so "x += a + b;"
            // yields " a + b".
            _completeRightSideSintax = new Regex("[+-]?=([^;|\\)]+)[;|\\)]");
            // It stops at the first ',' or ';', and no terminator is needed, so the value may run
            // to the end of the input.
            _rightSideSintax = new Regex("[+-]?=([^,;]+)");
            // Group 1 is the text between the first pair of double quotes; escaped quotes are not
            // recognised.
            _isStringSintax = new Regex("\"([^\"]*)\"");
            // A '+' followed by 2 to 15 digits, the first of them nonzero, so "+12" matches and
            // "+1" does not.
            _twilioPhoneNumber = new Regex("^\\+[1-9]\\d{1,14}$");
        }
    }
}
