using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DatabaseEditor;
using DatabaseEngine.SyncProcess;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace DatabaseEngine
{
    /// <summary>
    /// The runtime's database engine ("Database", one of the communication engines): it loads the project's
    /// database documents (001's DBDocument) and runs each through a <see cref="DocumentSync"/>, which fills the
    /// document's tags from its queries and writes the tags changed elsewhere back through the query's update
    /// statement. Its passes run on the engine's timer, so it is run Threaded (every 100 ms) or Timed (every
    /// second); each query reads at its own pooling rate.
    /// </summary>
    public class DBEngine : AbstractEngine
    {
        private readonly List<DocumentSync> documents = new List<DocumentSync>();

        // One pass at a time: the timer may fire again while a slow database is still answering.
        private readonly object passLock = new object();

        public override string EngineName
        {
            get { return "Database"; }
        }

        // The editor's folder is written with '\' (Driver\Database); the watcher takes it under the project folder.
        protected override string WatchedDirectory
        {
            get { return new DBEditor().DocDirectory.Replace('\\', Path.DirectorySeparatorChar); }
        }

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Database, string.Format(StringTable.StartingEngine, EngineName));

            IList<ITypeString> tags = TagManager.RetrieveEngineTags(EngineName);
            lock (passLock)
            {
                foreach (DBDocument document in new DBEditor().LoadAllDocuments().OfType<DBDocument>())
                    documents.Add(new DocumentSync(this, document, tags));
            }

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Database, string.Format(StringTable.StartedEngine, EngineName));
        }

        protected override void Stopping()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Database, string.Format(StringTable.StoppingEngine, EngineName));

            lock (passLock)
            {
                foreach (DocumentSync sync in documents)
                    sync.Stop();
                documents.Clear();
            }

            base.Stopping();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Database, string.Format(StringTable.StoppedEngine, EngineName));
        }

        public override void ProcessTasks()
        {
            base.ProcessTasks();

            // Paused by another engine (AbstractEngine.Pause): the SQL work waits with the events.
            if (EnginePauseState == EnginePauseState.Paused && s_pausedEngines.Contains(EngineName))
                return;

            if (!Monitor.TryEnter(passLock))
                return;
            try
            {
                foreach (DocumentSync sync in documents)
                    sync.Process();
            }
            finally
            {
                Monitor.Exit(passLock);
            }
        }

        /// <summary>
        /// A bound tag changed by anyone but this engine waits to be written; a change of the tags a
        /// document's enable expression names re-evaluates it.
        /// </summary>
        public override void OnEvent(IEvent ev)
        {
            switch (ev.Info)
            {
                case DBItem item:
                    if (ev.From == null || ev.From.Engine != this)
                        item.HasChanged = true;
                    break;
                case DBDocument document:
                    document.EnableChanged();
                    break;
                default:
                    base.OnEvent(ev);
                    break;
            }
        }
    }
}
