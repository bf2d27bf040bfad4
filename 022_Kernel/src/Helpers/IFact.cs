using System.Collections.Generic;
using Kernel.RuleBasedSystem;

namespace Kernel.Helpers
{
    // A fact the rule-based system editor offers for autocompletion (AutoCompleteHelper.AutoCompleteFacts):
    // its type ("Tag", "Assertion", ...) and the columns its members are checked against.
    public interface IFact
    {
        string Type { get; }

        List<ColumnInfo> ColumnInfos { get; }

        void Dispose(bool disposing);
    }
}
