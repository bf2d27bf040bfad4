using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Tag;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Helper;
using RuleBasedSystemEditor.Properties;
using Action = RuleBasedSystemEditor.Properties.Action;
using EditorRuntimeHelper = RuleBasedSystemEditor.Helper.RuntimeHelper;
using EngineRuntimeHelper = RuleBasedSystemEngine.Helper.RuntimeHelper;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace RuleBasedSystemEngine.Runtime
{
    /// <summary>
    /// One basic rule set at run time: its rule set document (its Enable, Trigger and Frequency),
    /// the rule documents of its folder and the facts it may use (the project's facts document,
    /// then its own). Loading builds its Enable library, the script actions' library of each rule
    /// and the code of its facts and rules (ReflectionHelper.CreateRuleSetAssembly, against this
    /// assembly). While enabled it runs when its Trigger tag changes, or every Frequency ms when it
    /// has none: the facts are read (a fact object a row), each enabled rule's condition is built
    /// from its expressions (LambaExpressionHelper: the rows' operators, or in the blocks view the
    /// links of its logical operators) and, for each combination of the facts it names that the
    /// condition holds for, the rule's generated SvAction calls RuntimeHelper.ExecuteAction, which
    /// runs the rule's actions with those facts.
    /// </summary>
    internal sealed class RuleSetRuntime
    {
        private readonly RbsEngine engine;
        private readonly List<RBSDocument> rules;
        private readonly List<Fact> facts;
        private readonly string docName;
        private Assembly assembly;
        private IEvent run;
        private ITagProperty triggerTag;
        private Timer timer;

        public RuleSetRuntime(RbsEngine engine, RBSDocument ruleSet, IEnumerable<RBSDocument> rules, IEnumerable<Fact> facts)
        {
            this.engine = engine;
            RuleSet = ruleSet;
            this.rules = rules.ToList();
            this.facts = facts.ToList();
            // The name the generated code and the log give the rule set: its path with "_" for the
            // folder separators ("Set_Set" is logged as "Set\Set").
            docName = ruleSet.FullNameDocument.Replace('\\', '_').Replace('/', '_');
        }

        public RBSDocument RuleSet { get; }

        private RuleSetsConfig Config => RuleSet.RuleSetsConfig;

        private string LogName => docName.Replace("_", "\\");

        /// <summary>The Enable library, the rules' script libraries and the rule set's code; false when its code does not build (logged).</summary>
        public bool Load()
        {
            Config.Build(true, RuleSet.Name, RuleSet.Folder);

            foreach (RBSDocument rule in rules.Where(r => r.RulesConfig != null && r.RulesConfig.Actions.Any(a => a.Type == "Script")))
            {
                rule.RulesConfig.Build(true, rule.Name, rule.Folder);
                rule.RulesConfig.LoadActionDll(rule.Name, rule.Folder);
            }

            assembly = ReflectionHelper.CreateRuleSetAssembly(docName, facts, rules.Select(r => r.Name).ToList(), true);
            return assembly != null;
        }

        /// <summary>The Enable's tags, and the Trigger tag or the Frequency timer, send the engine their events.</summary>
        public void Start()
        {
            Config.Subscribe(engine, this, RbsEngine.EnableEvent, true);
            Config.EnableChanged();

            run = engine.CreateEvent(EngEventType.Simple);
            run.Info = this;
            run.Id = RbsEngine.RunEvent;

            if (!string.IsNullOrEmpty(Config.Trigger))
            {
                triggerTag = TagManager.GetITagFromVector(Config.Trigger)?.Value;
                triggerTag?.Subscribe(run, true);
            }
            else if (Config.Frequency > 0)
            {
                // A run still queued is not queued again.
                IEvent ev = run;
                timer = new Timer(_ => { if (!ev.IsSet()) ev.Set(); }, null, Config.Frequency, Config.Frequency);
            }
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
            triggerTag?.Subscribe(run, false);
            triggerTag = null;
            run?.Dispose();
            run = null;
            Config.Subscribe(engine, this, RbsEngine.EnableEvent, false);
        }

        public void EnableChanged()
        {
            Config.EnableChanged();
        }

        /// <summary>The rule set's rules, over the facts read now, on the engine's thread.</summary>
        public void Run()
        {
            if (assembly == null || !Config.IsEnable)
                return;

            Dictionary<Type, List<object>> objects = ReadFacts();
            EngineRuntimeHelper.Running = this;
            try
            {
                foreach (RBSDocument rule in rules)
                {
                    if (rule.RulesConfig != null && rule.RulesConfig.IsEnabled)
                        RunRule(rule, objects);
                }
            }
            finally
            {
                EngineRuntimeHelper.Running = null;
            }
        }

        /// <summary>The objects of each enabled fact's class, one a row of its values.</summary>
        private Dictionary<Type, List<object>> ReadFacts()
        {
            Dictionary<Type, List<object>> objects = new Dictionary<Type, List<object>>();
            foreach (Fact fact in facts.Where(f => f.Enabled))
            {
                Type type = ReflectionHelper.CreateType(assembly, "Quamelin." + fact.Name);
                if (type == null || objects.ContainsKey(type))
                    continue;
                objects[type] = fact.GetValues()
                    .Select(row => ReflectionHelper.CreateObject(type, row, fact.ColumnInfos, fact.Type == "Tag", true, docName))
                    .ToList();
            }
            return objects;
        }

        private void RunRule(RBSDocument rule, Dictionary<Type, List<object>> objects)
        {
            List<RuleExpression> expressions = rule.RulesConfig.Rules.SelectMany(r => r.Expressions).ToList();
            if (expressions.Count == 0)
                return;

            Type actionType = ReflectionHelper.GetActionType(assembly, rule.Name);
            if (actionType == null)
                return;

            Dictionary<string, ParameterExpression> parameters = objects.Keys.ToDictionary(t => t.Name, t => Expression.Parameter(t, t.Name));
            List<Type> typesUsed = new List<Type>();
            List<SvConnectorsTo> connectors = rule.GetBlockConnectors();
            Expression condition = connectors != null
                ? LambaExpressionHelper.CreateExpressionBlock(parameters, facts, expressions, typesUsed, connectors, Config.AggregateFunctions, true, null)
                : LambaExpressionHelper.CreateExpression(parameters, facts, expressions, typesUsed, Config.AggregateFunctions, true, null);

            if (condition == null || condition.Type != typeof(bool))
            {
                EditorRuntimeHelper.Log(LogName, true, LogLevel.MessageSeverity.Error, string.Format(StringTable.Rbs_Engine_Rule_InvalidCondition, rule.Name));
                return;
            }

            object action = ReflectionHelper.CreateObject(actionType);
            try
            {
                if (typesUsed.Count == 0)
                {
                    // A condition on tags and values alone: the rule fires once, with no fact.
                    if (Expression.Lambda<Func<bool>>(condition).Compile()())
                        Fire(actionType, action, new object[] { null });
                    return;
                }

                Delegate test = LambaExpressionHelper.CreateLambaExpression(parameters, condition, objects.Keys.ToList(), typesUsed).Compile();
                foreach (object[] combination in Combinations(typesUsed.Select(t => objects[t]).ToList()))
                {
                    if ((bool)test.DynamicInvoke(combination))
                        Fire(actionType, action, combination);
                }
            }
            catch (Exception ex)
            {
                Exception error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                EditorRuntimeHelper.Log(LogName, true, LogLevel.MessageSeverity.Error, string.Format(StringTable.Rbs_Engine_Rule_Error, rule.Name, error.Message));
            }
        }

        /// <summary>The generated SvAction's ExecuteActionN of the facts' count (the eight-fact one is named ExecuteAction7).</summary>
        private static void Fire(Type actionType, object action, object[] factsOfRule)
        {
            string name = "ExecuteAction" + Math.Min(factsOfRule.Length, 7);
            MethodInfo method = actionType.GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == factsOfRule.Length);
            method?.Invoke(action, factsOfRule);
        }

        /// <summary>Every combination of one object of each list, in the lists' order.</summary>
        private static IEnumerable<object[]> Combinations(List<List<object>> lists)
        {
            IEnumerable<object[]> combinations = new[] { new object[0] };
            foreach (List<object> list in lists)
            {
                List<object> current = list;
                combinations = combinations.SelectMany(c => current.Select(o => c.Concat(new[] { o }).ToArray())).ToList();
            }
            return combinations;
        }

        /// <summary>
        /// RuntimeHelper.ExecuteAction: the actions of the rule of that name run with the facts, in
        /// their order; an Async action runs apart. In the blocks view only the actions an element
        /// links to are the rule's conclusions.
        /// </summary>
        public void ExecuteActions(string ruleName, object factsOfRule)
        {
            RBSDocument rule = rules.FirstOrDefault(r => r.Name == ruleName);
            if (rule?.RulesConfig == null)
                return;

            List<Action> actions = rule.RulesConfig.Actions.ToList();
            if (rule.GetBlockConnectors() != null)
            {
                HashSet<Guid> linked = new HashSet<Guid>(rule.RulesConfig.Rules.SelectMany(r => r.Expressions).SelectMany(e => e.ConnectorsTo)
                    .Concat(rule.RulesConfig.LogicalOperators.SelectMany(o => o.ConnectorsTo))
                    .Concat(rule.RulesConfig.Actions.SelectMany(a => a.ConnectorsTo))
                    .Select(c => c.Id));
                actions = actions.Where(a => linked.Contains(a.Id)).ToList();
            }

            string assertionFile = Path.Combine(RuleSet.Folder, "Assertions.ast");
            foreach (Action action in actions)
            {
                try
                {
                    if (action.Async)
                        _ = action.ExecuteAsync(factsOfRule, assertionFile);
                    else
                        action.Execute(factsOfRule, assertionFile);
                }
                catch (Exception ex)
                {
                    EditorRuntimeHelper.Log(LogName, true, LogLevel.MessageSeverity.Error, string.Format(StringTable.Rbs_Engine_Action_Error, action.Name, rule.Name, ex.Message));
                }
            }
        }
    }
}
