using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.RuleBasedSystem;
using Kernel.Tag;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Helper;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEngine;
using Xunit;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace Engines.Tests
{
    /// <summary>
    /// RuleBasedSystemEngine: the runtime creates the engine and runs it Threaded; it loads the
    /// project's basic rule sets (045), compiles each one's code against RuleBasedSystemEngine.dll
    /// and, when the rule set's trigger tag changes, runs its rules over its facts. The documents'
    /// XML can't be read here (DataContractSerializer over a document needs WPF), so the editor the
    /// engine loads them through hands it documents made as the studio makes them: a rule set, its
    /// facts document (a tag fact, its class code from RbsHelper as the fact dialog writes it) and a
    /// rule document with its conditions and actions.
    /// </summary>
    [Collection("TagManager")]
    public class RuleBasedSystemEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rbs-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;
        private readonly string installPath = Paths.InstallPath;
        private readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();
        private readonly MessageData.RuntimeMessage logged;
        private readonly ProjectEditor editor = new ProjectEditor();
        private RbsEngine engine;

        /// <summary>The project's documents, as LoadAllDocuments reads them from the rule-based system folder.</summary>
        private class ProjectEditor : RBSEditor
        {
            public readonly List<IDocument> Documents = new List<IDocument>();

            public override IList<IDocument> LoadAllDocuments()
            {
                return Documents;
            }
        }

        public RuleBasedSystemEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            // The rule set's code references RuleBasedSystemEngine.dll and Newtonsoft.Json.dll in the install folder.
            Paths.InstallPath = AppContext.BaseDirectory;
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
            ProjectSettingsHandler.LogLevel = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info;
            ProjectSettingsHandler.RuntimeLoggerSourceAll = true;
            // The log pane's filter: the rule set Plant of the folder Plant.
            ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured = new Dictionary<string, List<string>> { ["Plant"] = new List<string> { "Plant" } };
            logged = message => log.Enqueue(message.m_sMessage);
            MessageData.RegisterOnRuntimeMessage(logged);
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            foreach (string tag in new[] { "Level", "Alarm", "Run" })
                TagManager.CreateTag("Plant", tag, "Integer");
        }

        public void Dispose()
        {
            engine?.Stop();
            MessageData.UnregisterOnRuntimeMessage(logged);
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
            ProjectSettingsHandler.CloseProjectSettings(false);
            Paths.ProjectPath = projectPath;
            Paths.InstallPath = installPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log is written in the background.
            }
        }

        private RBSDocument Document(string ruleSet, string name, int type)
        {
            RBSDocument document = (RBSDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Type = type;
            document.Path = Path.Combine(Paths.RuleBasedSystemPath, ruleSet, name + "." + editor.Extention);
            editor.Documents.Add(document);
            return document;
        }

        /// <summary>A rule set "Plant" run by the Run tag, its fact Tank (the Level tag) and its rule.</summary>
        private RBSDocument RuleSet(string tankCode = null)
        {
            Document("Plant", "Plant", 0).RuleSetsConfig.Trigger = "Run";

            List<ColumnInfo> columns = new List<ColumnInfo>();
            string code = RbsHelper.CreateClassTag("Tank", "Level", columns);
            Fact tank = new Fact { Name = "Tank", Type = "Tag", Tag = "Level", Enabled = true, ColumnInfos = columns, ClassCode = tankCode ?? code };
            Document("Plant", "Fact", 2).FactsConfig.Facts.Add(tank);

            return Document("Plant", "HighLevel", 1);
        }

        /// <summary>A rule of one row: the fact's member compared with a value, and the action that sets Alarm to 1.</summary>
        private static void Rule(RBSDocument rule, string property, string op, string value)
        {
            Rule conditions = new Rule();
            conditions.Expressions.Add(new RuleExpression { Property = property, Operator = op, Value = value });
            rule.RulesConfig.Rules.Add(conditions);

            Action raise = new Action { Name = "Raise", Type = "Tag" };
            raise.TagsToSet = new Kernel.Collections.PHIObservableCollection<TagToSet> { new TagToSet { Tag = "Alarm", Value = "1" } };
            rule.RulesConfig.Actions.Add(raise);
        }

        private static ITagProperty Value(string tag) => TagManager.GetITag(tag).Value;

        private void Start()
        {
            engine = new RbsEngine(editor);
            engine.Run(EngType.Threaded);
        }

        /// <summary>The trigger changes, and the engine's cycles (100 ms) take its event.</summary>
        private static void Trigger()
        {
            Value("Run").Value = Value("Run").ValueInt + 1;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void TheRuleSetsCodeCompilesAgainstTheEngineAndCallsItsActions()
        {
            RBSDocument rule = RuleSet();
            List<Fact> facts = editor.Documents.OfType<RBSDocument>().Single(d => d.Type == 2).FactsConfig.Facts.ToList();

            var assembly = ReflectionHelper.CreateRuleSetAssembly("Plant_Plant", facts, new List<string> { rule.Name }, true);

            Assert.NotNull(assembly);
            Type tank = Assert.Single(ReflectionHelper.GetTypes(assembly, facts));
            Assert.Equal("TagInteger", tank.BaseType.Name);
            Assert.Contains(assembly.GetReferencedAssemblies(), a => a.Name == "RuleBasedSystemEngine");
            Type action = ReflectionHelper.GetActionType(assembly, rule.Name);
            Assert.Equal(rule.Name, action.GetProperty("Name").GetValue(ReflectionHelper.CreateObject(action)));
        }

        [Fact]
        public void TheRuleFiresOnTheTriggerWhenItsConditionHoldsAndItsActionSetsTheTag()
        {
            Rule(RuleSet(), "#Tank.Value", ">", "50");
            Start();

            Value("Level").Value = 20;
            Trigger();
            Assert.False(WaitFor(() => Value("Alarm").ValueInt == 1), "the condition does not hold");

            Value("Level").Value = 70;
            Trigger();
            Assert.True(WaitFor(() => Value("Alarm").ValueInt == 1));
        }

        [Fact]
        public void AConditionWhoseValueDoesNotFitItsFactIsReportedAndTheRuleIsNotRun()
        {
            Rule(RuleSet(), "#Tank.Value", ">", "high");
            Start();

            Value("Level").Value = 70;
            Trigger();

            Assert.True(WaitFor(() => log.Any(m => m.Contains("HighLevel") && m.Contains("not valid"))), string.Join(Environment.NewLine, log));
            Assert.Contains(log, m => m.Contains("high"));
            Assert.Equal(0, Value("Alarm").ValueInt);
        }

        [Fact]
        public void AFactWhoseCodeDoesNotCompileIsReportedAndItsRuleSetIsNotRun()
        {
            Rule(RuleSet("public class Tank : TagNumber { }"), "#Tank.Value", ">", "50");
            Start();

            Value("Level").Value = 70;
            Trigger();

            Assert.True(WaitFor(() => log.Any(m => m.Contains("TagNumber"))), string.Join(Environment.NewLine, log));
            Assert.Equal(0, Value("Alarm").ValueInt);
        }

        [Fact]
        public void AScriptChangesAndReadsTheAssertionsOfARunningRuleSet()
        {
            Rule(RuleSet(), "#Tank.Value", ">", "50");
            // The rule set's folder, where its documents are saved.
            Directory.CreateDirectory(Path.Combine(Paths.RuleBasedSystemPath, "Plant"));
            Start();
            Assert.True(WaitFor(() => RuleBasedSystemHelper.GetAssertionsEvent != null));

            Assert.Equal(0, ZentaDex.Libs.SVRuleBasedSystem.InsertNewAssertions("Plant", new List<string> { "pump running", "valve open" }));
            Assert.Equal(new[] { "pump running", "valve open" }, ZentaDex.Libs.SVRuleBasedSystem.GetAssertions("Plant"));
            Assert.Equal(0, ZentaDex.Libs.SVRuleBasedSystem.DeleteAssertionsContaining("Plant", "pump"));
            Assert.Equal(new[] { "valve open" }, ZentaDex.Libs.SVRuleBasedSystem.GetAssertions("Plant"));
            Assert.Equal(0, ZentaDex.Libs.SVRuleBasedSystem.ResetAssertionList(""));
            Assert.Empty(ZentaDex.Libs.SVRuleBasedSystem.GetAssertions("Plant"));
            Assert.Equal(-1, ZentaDex.Libs.SVRuleBasedSystem.InsertNewAssertion("Missing", "pump running"));
        }
    }
}
