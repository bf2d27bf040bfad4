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
    /// </summary>
    public class RbsEngine : AbstractEngine
    {
        /// <summary>The Id of a rule set's events: its Enable changed, or it is to run.</summary>
        internal const int EnableEvent = 1;
        internal const int RunEvent = 2;

        private readonly RBSEditor editor;
        private readonly List<RuleSetRuntime> ruleSets = new List<RuleSetRuntime>();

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
                ruleSets.Add(runtime);
            }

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

            foreach (RuleSetRuntime ruleSet in ruleSets)
                ruleSet.Stop();
            ruleSets.Clear();

            base.Stopping();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.RuleBasedSystem, string.Format(StringTable.StoppedEngine, EngineName));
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
