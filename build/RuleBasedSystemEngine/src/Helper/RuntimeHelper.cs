using System;
using RuleBasedSystemEngine.Runtime;

namespace RuleBasedSystemEngine.Helper
{
    /// <summary>
    /// The entry of a rule set's generated code (045 ReflectionHelper.CreateRuleSetAssembly): each
    /// rule's SvAction&lt;rule&gt;.ExecuteActionN calls ExecuteAction with the rule's name and the
    /// facts its condition held for (one fact object, or a list of them). The engine runs a rule
    /// set's rules on one thread and calls the actions from there, so the rule set is the one that
    /// thread runs.
    /// </summary>
    public static class RuntimeHelper
    {
        [ThreadStatic]
        private static RuleSetRuntime running;

        /// <summary>The rule set this thread runs, while it runs (RuleSetRuntime.Run).</summary>
        internal static RuleSetRuntime Running
        {
            get { return running; }
            set { running = value; }
        }

        /// <summary>Runs the actions of the rule of that name in the rule set this thread runs; outside a run, nothing.</summary>
        public static void ExecuteAction(string ruleName, object facts)
        {
            running?.ExecuteActions(ruleName, facts);
        }
    }
}
