using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEngine.Runtime;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace RuleBasedSystemEngine
{
    /// <summary>
    /// The runtime's rule-based system engine ("Rule Based System"), written from its callers (no
    /// part holds it): it loads the project's rule-based system documents (045 RBSEditor), and runs
    /// each basic rule set of them (a rule set document that is not advanced, the rule documents of
    /// its folder and the facts of the project's and its own facts document) as RuleSetRuntime
    /// describes. Advanced rule sets (flowcharts, assertions) are another engine's. Its events (a
    /// rule set's Enable changed, a rule set to run) are handled on its own thread: run it Threaded.
    /// While it runs, the assertions its rule sets' actions write (Assertions.ast in a rule set's
    /// folder) are read and changed through the hooks it registers on RuleBasedSystemHelper, which
    /// the scripts' SVRuleBasedSystem calls (a viewer's through the runtime's gRPC service).
    /// </summary>
    public class RbsEngine : AbstractEngine
    {
        /// <summary>The Id of a rule set's events: its Enable changed, or it is to run.</summary>
        internal const int EnableEvent = 1;
        internal const int RunEvent = 2;

        private readonly RBSEditor editor;
        private readonly List<RuleSetRuntime> ruleSets = new List<RuleSetRuntime>();
        // The assertions document of a rule set's folder: the assertions it starts with.
        private readonly Dictionary<RuleSetRuntime, RBSDocument> initialAssertions = new Dictionary<RuleSetRuntime, RBSDocument>();

        public RbsEngine() : this(new RBSEditor())
        {
        }

        /// <summary>The engine of the documents the editor loads from the project.</summary>
        public RbsEngine(RBSEditor editor)
        {
            this.editor = editor;
            // The libraries are built in the documents' folders: only the documents are watched.
            m_sWatchedExtension = "*." + editor.Extention;
        }

        public override string EngineName
        {
            get { return "Rule Based System"; }
        }

        protected override string WatchedDirectory
        {
            get { return editor.DocDirectory; }
        }

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.RuleBasedSystem, string.Format(StringTable.StartingEngine, EngineName));

            List<RBSDocument> documents = editor.LoadAllDocuments().OfType<RBSDocument>().ToList();
            string root = FolderOf(Paths.RuleBasedSystemPath);
            foreach (RBSDocument ruleSet in documents.Where(d => d.Type == 0 && !d.IsAdvancedRuleSet))
            {
                string folder = FolderOf(ruleSet.Folder);
                IEnumerable<RBSDocument> rules = documents.Where(d => d.Type == 1 && !d.IsAdvancedRuleSet && FolderOf(d.Folder) == folder);

                // The project's facts first, then the rule set's; a name is the first fact's that has it.
                List<Fact> facts = new List<Fact>();
                foreach (RBSDocument factsDocument in documents.Where(d => d.Type == 2 && d.FactsConfig != null && (FolderOf(d.Folder) == root || FolderOf(d.Folder) == folder))
                                                               .OrderBy(d => FolderOf(d.Folder) == root ? 0 : 1))
                {
                    facts.AddRange(factsDocument.FactsConfig.Facts.Where(f => facts.All(known => known.Name != f.Name)));
                }

                RuleSetRuntime runtime = new RuleSetRuntime(this, ruleSet, rules, facts);
                if (!runtime.Load())
                    continue;
                runtime.Start();
                lock (ruleSets)
                {
                    ruleSets.Add(runtime);
                    initialAssertions[runtime] = documents.FirstOrDefault(d => d.AssertionsConfig != null && FolderOf(d.Folder) == folder);
                }
            }

            RuleBasedSystemHelper.RegisterResetAssertionsEvent(ResetAssertions);
            RuleBasedSystemHelper.RegisterInsertAssertionsEvent(InsertAssertions);
            RuleBasedSystemHelper.RegisterDeleteAssertionsEvent(DeleteAssertions);
            RuleBasedSystemHelper.RegisterGetAssertionsEvent(GetAssertions);

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.RuleBasedSystem, string.Format(StringTable.StartedEngine, EngineName));
        }

        private static string FolderOf(string path)
        {
            return string.IsNullOrEmpty(path) ? "" : Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        protected override void Stopping()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.RuleBasedSystem, string.Format(StringTable.StoppingEngine, EngineName));

            RuleBasedSystemHelper.UnregisterResetAssertionsEvent(ResetAssertions);
            RuleBasedSystemHelper.UnregisterInsertAssertionsEvent(InsertAssertions);
            RuleBasedSystemHelper.UnregisterDeleteAssertionsEvent(DeleteAssertions);
            RuleBasedSystemHelper.UnregisterGetAssertionEvent(GetAssertions);
            lock (ruleSets)
            {
                foreach (RuleSetRuntime ruleSet in ruleSets)
                    ruleSet.Stop();
                ruleSets.Clear();
                initialAssertions.Clear();
            }

            base.Stopping();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.RuleBasedSystem, string.Format(StringTable.StoppedEngine, EngineName));
        }

        /// <summary>
        /// The assertions file of the rule set of that name (its document's name or full name); no
        /// name is the first rule set, as in single rule set mode. Null for an unknown rule set.
        /// </summary>
        private string AssertionFile(string ruleSetName)
        {
            return AssertionFile(ruleSetName, out _);
        }

        private string AssertionFile(string ruleSetName, out RBSDocument assertionsDocument)
        {
            assertionsDocument = null;
            lock (ruleSets)
            {
                RuleSetRuntime ruleSet = string.IsNullOrEmpty(ruleSetName)
                    ? ruleSets.FirstOrDefault()
                    : ruleSets.FirstOrDefault(r => r.RuleSet.Name == ruleSetName || r.RuleSet.FullNameDocument == ruleSetName);
                if (ruleSet == null)
                    return null;
                initialAssertions.TryGetValue(ruleSet, out assertionsDocument);
                return Path.Combine(ruleSet.RuleSet.Folder, "Assertions.ast");
            }
        }

        /// <summary>
        /// The file back to the assertions the rule set's folder configures (none without an
        /// assertions document): 0, or -1 for an unknown rule set.
        /// </summary>
        private int ResetAssertions(string ruleSetName)
        {
            string file = AssertionFile(ruleSetName, out RBSDocument assertionsDocument);
            if (file == null)
                return -1;
            if (assertionsDocument != null)
                assertionsDocument.ResetAssertions(file);
            else
                File.WriteAllText(file, "");
            return 0;
        }

        private int InsertAssertions(string ruleSetName, List<string> assertions)
        {
            string file = AssertionFile(ruleSetName);
            if (file == null)
                return -1;
            if (!File.Exists(file))
                File.WriteAllText(file, "");
            RbsHelper.InsertInAssertionFile(file, assertions);
            return 0;
        }

        /// <summary>The listed assertions deleted, or with no list those that contain the filter.</summary>
        private int DeleteAssertions(string ruleSetName, List<string> assertions, string filter)
        {
            string file = AssertionFile(ruleSetName);
            if (file == null)
                return -1;
            if (!File.Exists(file))
                return 0;
            if (assertions == null)
                RbsHelper.DeleteAssertionWithFilter(file, filter);
            else
                RbsHelper.DeleteAssertionInFile(file, assertions);
            return 0;
        }

        private List<string> GetAssertions(string ruleSetName)
        {
            string file = AssertionFile(ruleSetName);
            if (file == null)
                return null;
            return File.Exists(file) ? RbsHelper.GetAssertions(file) : new List<string>();
        }

        public override void OnEvent(IEvent ev)
        {
            if (!(ev.Info is RuleSetRuntime ruleSet))
                return;

            if (ev.Id == EnableEvent)
                ruleSet.EnableChanged();
            else
                ruleSet.Run();
        }
    }
}
