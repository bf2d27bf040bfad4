using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using TunnelingEditor;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace TunnelingEngine
{
    /// <summary>
    /// The runtime's tunneling engine ("Tunneling", the name the runtime pauses), written from its
    /// callers (no part holds it): it loads the project's tunneling documents, has each build its
    /// links' library (TunDocument.BuildDll) and loads it, and, while the document's Enable
    /// expression is true, copies a side's value to the other side's tag whenever a tag of the side
    /// copied from changes: the left to the right for "->", the right to the left for "<-", both for
    /// "<->". Its events are handled on its cycle, so it runs Threaded (or Timed).
    /// </summary>
    public class TunnelingEngine : AbstractEngine
    {
        /// <summary>One way of an item: the expression copied from, the tag written and its document.</summary>
        private sealed class Link
        {
            public TunDocument Document;
            public ILogicalExpr Source;
            public string Target;
            public EngineInfo Writer;
        }

        private readonly TunEditor editor;

        private readonly List<TunDocument> documents = new List<TunDocument>();

        private readonly List<Link> links = new List<Link>();

        public TunnelingEngine() : this(new TunEditor())
        {
        }

        /// <summary>The engine of the documents the editor loads from the project.</summary>
        public TunnelingEngine(TunEditor editor)
        {
            this.editor = editor;
            // The libraries are built in the documents' folder: only the documents are watched.
            m_sWatchedExtension = "*." + editor.Extention;
        }

        public override string EngineName
        {
            get { return "Tunneling"; }
        }

        protected override string WatchedDirectory
        {
            get { return editor.DocDirectory; }
        }

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Tunneling, string.Format(StringTable.StartingEngine, EngineName));

            foreach (TunDocument doc in editor.LoadAllDocuments().OfType<TunDocument>())
                LoadDocument(doc);

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Tunneling, string.Format(StringTable.StartedEngine, EngineName));
        }

        /// <summary>
        /// The links are the items BuildDll compiled (no blank row, a direction, no error); the library
        /// is loaded under the name and folder BuildDll wrote it to, with the Enable expression.
        /// </summary>
        private void LoadDocument(TunDocument doc)
        {
            // The compiler logs the errors of a library that doesn't build.
            if (!doc.BuildDll(true))
                return;

            List<Link> docLinks = new List<Link>();
            foreach (TunItem item in doc.InternalItems)
            {
                if (item.IsBlankItem || item.HasError || item.Direction == TunDirection.None)
                    continue;

                if (item.Direction != TunDirection.ToFrom)
                    docLinks.Add(new Link { Document = doc, Source = item.TagExpressionLeft, Target = item.TagRight });
                if (item.Direction != TunDirection.FromTo)
                    docLinks.Add(new Link { Document = doc, Source = item.TagExpressionRight, Target = item.TagLeft });
            }

            ILogicalCompiler library = new LogicalFactory().CreateCompiler(true);
            library.Name = Paths.ReturnCompiledGroupName(doc.Name, editor.DocDirectory);
            library.Path = doc.Folder;
            library.Units.Add(doc.EnableLogic);
            foreach (Link link in docLinks)
                library.Units.Add(link.Source);

            // BuildDll has just written the library again: the copy loaded before is dropped.
            LogicalCompiler.RemoveAssemblyFromCache(library.CompilerFile);
            if (!library.Load())
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Tunneling, string.Format(StringTable.AssemblyLoadError, library.CompilerFile, doc.FullNameDocument));
                return;
            }

            // An expression reads its tags once subscribed: the Enable expression's events carry no link.
            doc.EnableLogic.Subscribe(this, doc, 0, true);
            documents.Add(doc);
            foreach (Link link in docLinks)
            {
                link.Writer = new EngineInfo(this) { Info = doc.Name };
                link.Source.Subscribe(this, link, 0, true);
                links.Add(link);
            }
        }

        protected override void Stopping()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Tunneling, string.Format(StringTable.StoppingEngine, EngineName));

            foreach (Link link in links)
                link.Source.Subscribe(this, link, 0, false);
            links.Clear();
            foreach (TunDocument doc in documents)
                doc.EnableLogic.Subscribe(this, doc, 0, false);
            documents.Clear();

            base.Stopping();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Tunneling, string.Format(StringTable.StoppedEngine, EngineName));
        }

        /// <summary>A tag of a link's source changed: its value is written to the target tag.</summary>
        public override void OnEvent(IEvent ev)
        {
            Link link = ev.Info as Link;
            if (link == null || !link.Document.EnableLogic.Execute<bool>(null))
                return;

            ITag target = TagManager.GetITag(link.Target);
            if (target != null)
                target.SetValueWithEngineInfo(link.Source.Execute(null), link.Writer);
        }
    }
}
