using System.Collections.Generic;
using System.Text.RegularExpressions;
using Kernel.Logic;

namespace Editors
{
    public partial class AbstractPropertyContainer
    {
        /// <summary>
        /// Help entries of the container, released on Dispose.
        /// </summary>
        private List<object> _helpIndexes;

        /// <summary>
        /// Set once the constructor has run.
        /// </summary>
        private bool _resourcesInitialized;

        /// <summary>
        /// The logic units that Dispose releases: the list AddUnit fills.
        /// </summary>
        private IList<ILogicalUnit> _logicalUnits
        {
            get { return this.list; }
            set { this.list = value; }
        }

        /// <summary>
        /// The expressions that Dispose releases: the list AddExpr fills.
        /// </summary>
        private IList<ILogicalExpr> _logicalExprs
        {
            get { return this.exprList; }
            set { this.exprList = value; }
        }

        /// <summary>
        /// The second argument of a multi-tag viewer's Add/Filter call: a quoted word or a
        /// ScriptTagValues lookup is passed as it is, any other is a dictionary expanded into its
        /// keys and values.
        /// </summary>
        private static string ExpandDictionaryArgument(string argument)
        {
            if (!Regex.IsMatch(argument, "\\\"[\\w]+\\\"") && !Regex.IsMatch(argument, " ScriptTagValues\\[.+\\]"))
                return argument + htmlDictionaryKeysSufix + ", " + argument + htmlDictionaryValuesSufix;
            return argument;
        }
    }
}
