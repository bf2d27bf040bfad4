using System.Collections.Generic;
using System.Linq;
using DatabaseEditor;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace DatabaseEngine.SyncProcess
{
    /// <summary>
    /// One database document at run time: its enable expressions compiled and subscribed to the engine, its
    /// tags bound to the queries their item names, and on each pass the document's own processing (the
    /// enabled queries read into the tags) followed by the write of the tags changed since (DBQuery.Update,
    /// the query's update statement).
    /// </summary>
    public class DocumentSync
    {
        private readonly AbstractEngine engine;
        private readonly DBDocument document;
        private readonly List<KeyValuePair<ITag, IEvent>> subscriptions = new List<KeyValuePair<ITag, IEvent>>();

        public DocumentSync(AbstractEngine engine, DBDocument document, IList<ITypeString> engineTags)
        {
            this.engine = engine;
            this.document = document;

            document.LoadSaveExpression(engine, true);
            // A constant enable builds nothing, yet the queries read only through their enable
            // expressions, which the document's library holds.
            if (document.EnableLogic == null)
                document.BuildDll(true);
            document.Subscribe(engine, true);
            foreach (DBQuery query in document.Queries.Values)
                query.SetEngineInfo(engine, engine.EngineName);

            // The document's tags are those its grid shows (Editors' TagsGrid.InitializeTagsGrid): on its
            // editor's server, in the group of the document's name past its first folder, '\' separated.
            string fullName = document.FullName;
            int first = fullName.IndexOf('/');
            string group = (first > 0 ? fullName.Substring(first + 1) : fullName).Replace('/', '\\');
            foreach (ITag tag in engineTags.OfType<ITag>())
            {
                if (tag.CommUri.Server == document.Editor.Server && tag.CommUri.Group.Replace('/', '\\') == group)
                    Bind(tag);
            }
        }

        /// <summary>
        /// A tag's item is "query/key" (DBItemBrowser.Item). Tags of a document that only reads are not
        /// listened to, so nothing of theirs is written back.
        /// </summary>
        private void Bind(ITag tag)
        {
            string item = tag.CommUri.Item;
            if (!document.Queries.TryGetValue(StringLine.GetElement(item, 0, '/'), out DBQuery query))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Database, string.Format(StringTable.KeyNotFound_Error, tag.AtomicName, item));
                return;
            }

            DBItem dbItem = new DBItem(StringLine.GetElement(item, 1, '/'), tag, query);
            query.Items.Add(dbItem);
            if (document.Action == Actions.Read)
                return;

            IEvent ev = engine.CreateEvent(EngEventType.Simple);
            ev.Info = dbItem;
            tag.Value.Subscribe(ev, true);
            subscriptions.Add(new KeyValuePair<ITag, IEvent>(tag, ev));
        }

        public void Process()
        {
            if (!document.EvaluateEnable())
                return;

            document.Process();

            foreach (DBQuery query in document.Queries.Values)
            {
                foreach (DBItem item in query.Items)
                {
                    if (!item.HasChanged)
                        continue;
                    item.HasChanged = false;
                    query.Update(item);
                }
            }
        }

        public void Stop()
        {
            foreach (KeyValuePair<ITag, IEvent> subscription in subscriptions)
                subscription.Key.Value.Subscribe(subscription.Value, false);
            subscriptions.Clear();
            foreach (DBQuery query in document.Queries.Values)
                query.Items.Clear();

            document.Subscribe(engine, false);
            document.ClearExpression();
            document.CloseConnection(true);
        }
    }
}
