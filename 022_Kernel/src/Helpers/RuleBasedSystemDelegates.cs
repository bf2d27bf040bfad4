using System.Collections.Generic;

namespace Kernel.Helpers
{
    // The hooks of RuleBasedSystemHelper: the rule-based system engine registers them, the function
    // library (SVRuleBasedSystem) raises them; each returns the engine's result code.
    public delegate int RunFlowchart(string flowchartName);

    public delegate int RunAllFlowcharts(string ruleSetName);

    public delegate int StopFlowchart(string flowchartName);

    public delegate int StopAllFlowcharts(string ruleSetName);

    public delegate int ResetAssertions(string ruleSetName);

    public delegate int InsertAssertions(string ruleSetName, List<string> assertions);

    // Deletes the listed assertions, or, when the list is null, those that contain the filter.
    public delegate int DeleteAssertions(string ruleSetName, List<string> assertions, string filter);

    public delegate List<string> GetAssertions(string ruleSetName);
}
