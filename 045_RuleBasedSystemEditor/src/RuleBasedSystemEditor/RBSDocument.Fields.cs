using System.Collections.Generic;
using RuleBasedSystemEditor.Objects;

namespace RuleBasedSystemEditor
{
    public partial class RBSDocument
    {
        /// <summary>The flowchart's elements (GetFlowchartDiagramItems): expressions, actions, operators, flowchart rules, goals.</summary>
        private List<IDiagramItem> flowchartItems;

        /// <summary>The elements of each cycle of the flowchart (GetFlowchartCycle), by cycle.</summary>
        private Dictionary<int, List<IDiagramItem>> flowchartCycles;
    }
}
