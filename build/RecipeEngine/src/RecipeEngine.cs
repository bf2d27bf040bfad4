using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using RecipeEditor;
using RecipeEditor.Utils;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace RecipeEngine
{
    /// <summary>
    /// The runtime's recipe engine, written from its callers (no part holds it): it loads the
    /// project's recipe documents and, when a document's TriggerLoad tag changes, applies its recipe
    /// to its tags, and when its TriggerSave tag changes, saves their values, through the document's
    /// own LoadRecipe and SaveRecipe (a smart recipe through RecipeUtil.LoadSaveSmart on an STA
    /// thread), as RecipeUtil.Load and Save do. It is RecipeUtil.RecipeEngine, the engine the values
    /// it writes carry. Its events are handled on its cycle, so it runs Threaded (or Timed).
    /// </summary>
    public class RecipeEngine : AbstractEngine
    {
        private const int LoadId = 0;
        private const int SaveId = 1;

        private readonly RecipeEditor.RecipeEditor editor;

        // The trigger tags' values and the events subscribed to them, unsubscribed on Stopping.
        private readonly List<KeyValuePair<ITagProperty, IEvent>> triggers = new List<KeyValuePair<ITagProperty, IEvent>>();

        public RecipeEngine() : this(new RecipeEditor.RecipeEditor())
        {
        }

        /// <summary>The engine of the documents the editor loads from the project.</summary>
        public RecipeEngine(RecipeEditor.RecipeEditor editor)
        {
            this.editor = editor;
            // The recipes' own files are written in the documents' folder: only the documents are watched.
            m_sWatchedExtension = "*." + editor.Extention;
        }

        public override string EngineName
        {
            get { return "Recipe"; }
        }

        protected override string WatchedDirectory
        {
            get { return editor.DocDirectory; }
        }

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Recipe, string.Format(StringTable.StartingEngine, EngineName));

            RecipeUtil.RecipeEngine = this;
            foreach (RecipeDocument doc in editor.LoadAllDocuments().OfType<RecipeDocument>())
            {
                SubscribeTrigger(doc.TriggerLoad, doc, LoadId);
                SubscribeTrigger(doc.TriggerSave, doc, SaveId);
            }

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Recipe, string.Format(StringTable.StartedEngine, EngineName));
        }

        /// <summary>
        /// The trigger is read as the document validates it (every '@' dropped); a trigger that names
        /// no tag is left out.
        /// </summary>
        private void SubscribeTrigger(string trigger, RecipeDocument doc, int id)
        {
            if (string.IsNullOrEmpty(trigger))
                return;

            ITag tag = TagManager.GetITag(trigger.Replace("@", ""));
            if (tag == null)
                return;

            IEvent ev = CreateEvent(EngEventType.Simple);
            ev.Info = doc;
            ev.Id = id;
            tag.Value.Subscribe(ev, true);
            triggers.Add(new KeyValuePair<ITagProperty, IEvent>(tag.Value, ev));
        }

        protected override void Stopping()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Recipe, string.Format(StringTable.StoppingEngine, EngineName));

            foreach (KeyValuePair<ITagProperty, IEvent> trigger in triggers)
                trigger.Key.Subscribe(trigger.Value, false);
            triggers.Clear();

            base.Stopping();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Recipe, string.Format(StringTable.StoppedEngine, EngineName));
        }

        public override void OnEvent(IEvent ev)
        {
            RecipeDocument doc = ev.Info as RecipeDocument;
            if (doc == null)
                return;

            bool save = ev.Id == SaveId;
            if (doc.TypeIndex == 0)
            {
                if (save)
                    doc.SaveRecipe();
                else
                    doc.LoadRecipe();
                return;
            }

            Thread thread = new Thread(RecipeUtil.LoadSaveSmart);
            thread.SetApartmentState(ApartmentState.STA);
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start(new object[] { doc, save });
        }
    }
}
