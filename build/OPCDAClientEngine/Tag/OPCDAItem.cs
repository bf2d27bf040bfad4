using Kernel.Engine;
using Kernel.Tag;
using OPCDAClientEditor;

namespace OPCDAClientEngine.Tag
{
    /// <summary>
    /// A tag of an OPC DA client document bound to its OPC item (the item of the tag's address), in
    /// the document's group on the server: the handles the server gave it, and the event by which
    /// the tag's changes come to the engine to be written.
    /// </summary>
    public class OPCDAItem
    {
        public const int WriteEventId = 1;

        private ITagEvent writeEvent;

        public OPCDAItem(ITag tag, OPCDADocument document, string group)
        {
            Tag = tag;
            Document = document;
            Group = group;
            ItemName = tag.CommUri.Item;
        }

        public ITag Tag { get; }

        public OPCDADocument Document { get; }

        public string Group { get; }

        public string ItemName { get; }

        public int HandleServer { get; set; }

        public int HandleClient { get; set; }

        /// <summary>
        /// True while the engine puts a value read from the server into the tag, so that the change
        /// is not written back.
        /// </summary>
        public bool FromItemChanged { get; set; }

        /// <summary>
        /// Sends the tag's changes to the engine (or stops sending them).
        /// </summary>
        public void Subscribe(IEngine engine, bool activate)
        {
            if (writeEvent == null)
            {
                if (!activate)
                    return;
                writeEvent = (ITagEvent)engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                writeEvent.Id = WriteEventId;
                writeEvent.Info = this;
                writeEvent.Tag = Tag;
            }
            Tag.Value.Subscribe(writeEvent, activate);
        }
    }
}
