/*
 * Binds one engine tag to an OPC UA item path and manages the engine tag events through which
 * changes to that tag, or to child tags, reach the channel as command events. Each Subscribe
 * overload gets an event from the engine if it has none yet. It picks synchronous or asynchronous
 * commands from the document's SyncWrite text. When activating, it fills the event's Id, Info and
 * Tag, then subscribes or unsubscribes that event on the tag's value. The item's own event is
 * reused across calls, while child events are cached per child tag until UnsubscribeChild releases
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Kernel.Engine;
using Kernel.Tag;
using OPCUAClientEditor;

namespace OPCUAClientEngine
{
    /// <summary>
    /// Class that groups all the OPCUA channel related items.
    /// </summary>
    public class OPCUAItem : IDisposable
    {
        /// <summary>
        /// Current tag to which this OPCUA Item is associated
        /// </summary>
        private ITag _tag;

        /// <summary>
        /// Item name
        /// </summary>
        public string _itemName;

        /// <summary>
        /// NOTE: this field must be a ITagEvent to what the underlying
        /// Engine and underlying channels understand
        /// </summary>
        private ITagEvent _opcuaEvent;

        /// <summary>
        /// Boolean value indicating if the value change was fromn a write
        /// done by the item read and write threads.
        /// By default sets to False.
        /// </summary>
        private bool _fromItemChanged = false;

        /// <summary>
        /// Index of the item on the group items table..
        /// </summary>
        private int _currentIndex = -1;


        /// <summary>
        /// Dictionary containing the child event.
        /// </summary>
        private Dictionary<ITag, ITagEvent> _childCommandEvent;


        /// <summary>
        /// Contructor that initializes the object.
        /// </summary>
        /// <param name="tag"></param>
        public OPCUAItem(ITag tag, string itemPath)
        {
            this._tag = tag;
            _itemName = itemPath;
        }


        /// <summary>
        /// Property that gets the tag to which the item is associated
        /// </summary>
        [Browsable(false)]
        public ITag Tag
        {
            get { return _tag; }
        }


        /// <summary>
        /// Property that return the current item name.
        /// Read only.
        /// </summary>
        [ReadOnly(true)]
        public string ItemName
        {
            get { return _itemName; }
        }

        /// <summary>
        /// Boolean value indicating if the value change was fromn a write
        /// done by the item read and write threads.
        /// </summary>
        [Browsable(false)]
        public bool FromItemChanged
        {
            get { return _fromItemChanged; }
            set { _fromItemChanged = value; }
        }


        /// <summary>
        /// Starts at -1 until a caller assigns it; none of this class's own methods read or write
        /// it.
        /// </summary>
        [Browsable(false)]
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; }
        }


        /// <summary>
        /// Subscribe tag with engine.
        /// </summary>
        /// <param name="eng">refrerence to engine.</param>
        public void Subscribe(IEngine eng, OPCUAGroup group, bool activate)
        {
            object[] info;

            // Created once and reused, so later calls only refresh its contents and subscription
            // state. ToUpper makes the match case-insensitive, so "true" or "True" give
            // SYNC_COMMAND and any other text gives ASYNC_COMMAND.
            if (_opcuaEvent == null)
                _opcuaEvent = (ITagEvent)eng.CreateEvent(
                    EngEventType.TAG_EVENT, 
                    group.Doc.SyncWrite.ToUpper() == "TRUE" ?
                        TagEventType.SYNC_COMMAND : TagEventType.ASYNC_COMMAND);

            if (activate)
            {
                // The group, the index and FromItemChanged are captured now, so later reordering
                // of group.Items or a flag change is seen only after another Subscribe with
                // activate true. IndexOf gives -1 if this item is not in group.Items.
                _opcuaEvent.Id = 1;
                info = new object[] {
                    group, group.Items.IndexOf(this), FromItemChanged
                };
                _opcuaEvent.Info = info;
                _opcuaEvent.Tag = Tag;
            }
            // When deactivating, the same event object is passed with its last Info left in place,
            // so it matches the earlier subscription.
            Tag.Value.Subscribe(_opcuaEvent, activate);
        }


        /// <summary>
        /// Subscribe tag with engine.
        /// </summary>
        /// <param name="eng">refrerence to engine.</param>
        public void Subscribe(IEngine eng, ITag tag,
            OPCUADocument doc, int index, bool activate)
        {
            object[] info;
            ITagEvent ev;

            if (_childCommandEvent == null)
                _childCommandEvent = new Dictionary<ITag, ITagEvent>();

            if (tag != null)
            {
                // Keying by tag makes repeated calls for one child tag reuse a single event, so
                // activate and deactivate act on the same subscription.
                if (!_childCommandEvent.TryGetValue(tag, out ev))
                {
                    // Without an engine nothing is cached and ev stays null, so a later call that
                    // has an engine can still create and store the event.
                    if (eng != null)
                    {
                        TagEventType tet =
                            doc.SyncWrite.ToUpper() == "TRUE" ?
                            TagEventType.SYNC_COMMAND :
                            TagEventType.ASYNC_COMMAND;

                        ev = eng.CreateEvent(EngEventType.TAG_EVENT, tet)
                            as ITagEvent;

                        _childCommandEvent.Add(tag, ev);
                    }
                    else
                        ev = null;
                }

                // Info holds this item and the document, not the group. ev.Tag is this item's tag
                // rather than the child tag, and Aux carries the index as text, for example 3
                // becomes "3".
                if (activate && ev != null)
                {
                    ev.Id = 1;
                    info = new object[] {this, doc, this.FromItemChanged};
                    ev.Info = info;
                    ev.Tag = Tag;
                    ev.Aux = index.ToString();
                }

                tag.Value.Subscribe(ev, activate);
            }
        }


        /// <summary>
        /// Subscribe tag with engine.
        /// </summary>
        /// <param name="eng">refrerence to engine.</param>
        public void Subscribe(IEngine eng, OPCUADocument doc, bool activate)
        {
            object[] info;

            if (_opcuaEvent == null)
                _opcuaEvent = eng.CreateEvent(
                    EngEventType.TAG_EVENT,
                    doc.SyncWrite.ToUpper() == "TRUE" ?
                        TagEventType.SYNC_COMMAND :
                        TagEventType.ASYNC_COMMAND) as ITagEvent;

            // Uses the same Info layout as child events but sets no Aux value.
            if (activate)
            {
                _opcuaEvent.Id = 1;
                info = new object[] { this, doc, this.FromItemChanged };
                _opcuaEvent.Info = info;
                _opcuaEvent.Tag = Tag;
            }
            Tag.Value.Subscribe(_opcuaEvent, activate);
        }


        /// <summary>
        /// Unsubscribe all child tag events and release them.
        /// </summary>
        public void UnsubscribeChild()
        {
            if (_childCommandEvent != null)
            {
                foreach (
                    KeyValuePair<ITag,ITagEvent> pair
                    in _childCommandEvent
                   )
                {
                    ITag tag = pair.Key;
                    ITagEvent ev = pair.Value;

                    // Each cached event is unsubscribed from the child tag it was created for. The
                    // dictionary is then dropped, so the next child Subscribe builds fresh events.
                    tag.Value.Subscribe(ev, false);
                }

                _childCommandEvent.Clear();
                _childCommandEvent = null;
            }
        }


        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose()
        {
            // Only references are cleared; no event is unsubscribed here. Afterwards Tag and
            // ItemName return null, so any Subscribe overload that reads Tag.Value must not run
            // after Dispose.
            _opcuaEvent = null;
            _tag = null;
            _itemName = null;
        }
    }
}
