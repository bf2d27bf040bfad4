using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Kernel.Helpers;

namespace Editors
{
    public partial class AbstractPropertyContainer
    {
        /// <summary>
        /// The parameter types the script translator appends to an overloaded function library
        /// call (the same GDocument.GetJSCode cuts from library names).
        /// </summary>
        private static readonly string[] overloadSuffixTypes = { "String", "Int32", "IGroupScreen", "Dictionary" };

        private static readonly Regex overloadedCall = new Regex(@"\b([A-Za-z_]\w*)((?:\$\$[A-Za-z_]\w*)+)(\s*\()", RegexOptions.Compiled);

        /// <summary>
        /// Gives the function library calls of translated script code (an object's HTML events,
        /// the screen's functions) their plain JavaScript names: the translator names an overload
        /// after its parameter types ("SetScreen$$String$$IGroupScreen("), while the web runtime
        /// has one function of the plain name ("SetScreen("). A call is renamed when its name is a
        /// function of a library in PHIFunctionLibraryHelper or when every suffix is one of the
        /// translator's overload types; the text otherwise stays as it is. Runs before
        /// FixObjectCalls, whose patterns look for the plain names.
        /// </summary>
        public string RemovePHIFunctionPolymorphism(string code)
        {
            if (string.IsNullOrEmpty(code) || !code.Contains("$$"))
                return code;
            HashSet<string> libraryFunctions = new HashSet<string>(
                PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Values.SelectMany(functions => functions));
            return overloadedCall.Replace(code, match =>
            {
                string name = match.Groups[1].Value;
                IEnumerable<string> suffixes = match.Groups[2].Value.Split(new[] { "$$" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (libraryFunctions.Contains(name) || suffixes.All(type => overloadSuffixTypes.Contains(type)))
                    return name + match.Groups[3].Value;
                return match.Value;
            });
        }
    }
}
