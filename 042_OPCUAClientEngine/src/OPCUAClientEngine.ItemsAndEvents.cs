/*
 * Subscribes tags for array-valued OPC UA nodes and handles engine events. When a trigger is set,
 * an item is written. When a document is activated, its enable state is refreshed. When the engine
 * starts, a method is called. SubscribeItems reads each item of a document through a client
 * wrapper and subscribes the vector element tags tied to that item. OnEvent dispatches on the
 * event id. Both the write path and the method-call path find their client wrapper by endpoint
 * name in clientWrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LibUA;
using LibUA.Core;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Helpers;
using OPCUAClientEditor;
using Editors;


namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine :
        AbstractEngine
    {
        /// <summary>
        /// Returns without work when there is no session, no item map, or no items stored under the
        /// document's full name.
        /// </summary>
        private void SubscribeItems(SVClientUaWrapper sesOpc, OPCUADocument doc)
        {
            if (sesOpc == null)
                return;

            if (this.itemsByDocName == null)
                return;

            if (!this.itemsByDocName.TryGetValue(doc.FullNameDocument, out var value))
                return;

            foreach (var item in value)
            {
                // The item name is parsed as a node id and read once, so that the value's current
                // shape can be checked.
                var nodeWrite = LibUA.Core.NodeId.TryParse(item.ItemName);
                var nodesToRead = sesOpc.Read(nodeWrite);
                if (nodesToRead == null || nodesToRead.Length == 0)
                    continue;

                var firstNodeToRead = nodesToRead[0];
                if (firstNodeToRead == null)
                    continue;

                // Only array values go on; scalar or unreadable values skip the item, and the
                // array length sets how many element tags are requested.
                var res = firstNodeToRead.Value as Array;
                if (res == null)
                    continue;

                var null_tag = Kernel.Tag.TagManager.GetVectorTags(item.Tag, res.Length);
                if (null_tag == null)
                    continue;

                for (int i_tag = 0; i_tag < null_tag.Count; i_tag++)
                {
                    var tag = null_tag[i_tag];
                    // The entry that is the item's own tag is skipped, and every other entry is
                    // subscribed with its list position as the index. For example, a 3-element
                    // array gives a list in which each element tag other than item.Tag is
                    // subscribed with its index.
                    if (ReferenceEquals(item.Tag, tag))
                        continue;
                    item.Subscribe(this, tag, doc, i_tag, true);
                }
            }
        }

        public override void OnEvent(IEvent ev)
        {
            switch ((Kernel.Helpers.EngineEventTypes)ev.Id)
            {
                case Kernel.Helpers.EngineEventTypes.engine_trigger_set:
                    {
                        // Events raised by this engine itself are ignored, so its own changes do
                        // not come back as new writes.
                        if (ev.From != null && ev.From.Engine == this)
                        {
                            return;
                        }

                        // Info is expected as an array holding the item, its document and a bool
                        // flag, in that order.
                        var aux1 = ev.Info as object[];
                        if (aux1 == null)
                        {
                            return;
                        }

                        var item_opc = aux1[0] as OPCUAItem;
                        var doc_opc = aux1[1] as OPCUADocument;

                        if (item_opc == null)
                        {
                            RuntimeLogger.LogInvalidEvent(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Engine, ev);
                            return;
                        }

                        if (!doc_opc.EvaluateEnable())
                        {
                            return;
                        }

                        // Aux carries the element index, and an empty or non-numeric Aux resets it
                        // to 0. For example, Aux "4" sets CurrentIndex to 4.
                        if (!string.IsNullOrEmpty(ev.Aux) && int.TryParse(ev.Aux, out int index))
                        {
                            item_opc.CurrentIndex = index;
                        }
                        else
                        {
                            item_opc.CurrentIndex = 0;
                        }

                        // The index is stored before this check, so a true flag still records the
                        // index but skips the write.
                        if ((bool)aux1[2])
                        {
                            return;
                        }

                        if (item_opc == null)
                        {
                            RuntimeLogger.LogInvalidEvent(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Engine, ev);
                            return;
                        }

                        // The wrapper is looked up by the document's channel name, and without a
                        // matching wrapper nothing is written.
                        string endpoint = doc_opc.GetChannelName(false);
                        if (this.clientWrappers == null || !this.clientWrappers.ContainsKey(endpoint))
                        {
                            return;
                        }

                        string docName = doc_opc.FullNameDocument;
                        var ses_loc = this.clientWrappers[endpoint];
                        // Only the exact string "TRUE" writes inline. Any other value, including
                        // "true", queues the write on the thread pool with the captured wrapper,
                        // item and document name.
                        if (doc_opc.SyncWrite == "TRUE")
                        {
                            WriteItem(ses_loc, item_opc, docName);
                        }
                        else
                        {
                            Task.Run(() => WriteItem(ses_loc, item_opc, docName));
                        }
                        break;
                    }
                case Kernel.Helpers.EngineEventTypes.doc_activated:
                    // The cast with "as" passes null when Info is not an OPCUADocument.
                    this.EnableChangedAsync(ev.Info as OPCUADocument);
                    break;

                case Kernel.Helpers.EngineEventTypes.engine_start:
                    {
                        // Info must be exactly two strings: the endpoint name and a '#'-separated
                        // call string.
                        var aux = ev.Info as string[];

                        if (aux == null || aux.Length != 2)
                        {
                            return;
                        }

                        string endpoint = aux[0];
                        var item_str = aux[1];

                        if (!this.clientWrappers.TryGetValue(endpoint, out var ses_loc))
                        {
                            return;
                        }

                        // The call string holds the method address, then the input values, then
                        // the output tag names. For example, "M#5#\"abc\"#Out" against a method
                        // with two inputs passes 5 and "abc" and binds Out.
                        var addresses = item_str.Split('#');
                        var dec = (item_str.Length > 0)
                                ? addresses[0]
                                : item_str;

                        // The count of method entries with non-null Outputs sets the number of
                        // input parameters.
                        var inputs = ses_loc.GetMethodInfo(dec).Where(x => (x.Outputs != null)).ToList();
                        object[] parameters = new object[inputs.Count];
                        for (int i = 0; i < inputs.Count; i++)
                        {
                            // When the string has fewer fields than inputs, the remaining
                            // parameters stay null.
                            if (addresses.Length <= i + 1)
                            {
                                continue;
                            }

                            var type = inputs[i].Type;
                            var itemStr = addresses[i + 1];
                            if (itemStr == null)
                            {
                                continue;
                            }

                            // A quoted field is taken literally without its quotes, so "\"12\""
                            // becomes "12". An unquoted field is treated as a tag name and
                            // replaced by that tag's current value when a non-dummy tag exists;
                            // otherwise it is used as written.
                            if (itemStr.StartsWith("\"") && itemStr.EndsWith("\""))
                            {
                                itemStr = itemStr.Substring(1, itemStr.Length - 1 - 1);
                            }
                            else
                            {
                                var tag = TagManager.GetRuntimeTagFromTagName(itemStr) as ITag;
                                if (tag != null && !TagManager.IsDummyTag(tag))
                                {
                                    itemStr = tag.Value.ValueString;
                                }
                            }

                            // If any input fails to convert to its declared type, the whole call
                            // is abandoned.
                            var value = ses_loc.ParseValue(type, itemStr);
                            if (value == null)
                            {
                                return;
                            }
                            parameters[i] = value;
                        }

                        List<ITag> args = null;
                        // Fields after the inputs name the output tags. Unresolved names add null,
                        // so each output keeps its position. For example, 5 fields with 2 inputs
                        // give two output entries.
                        if (addresses.Length > inputs.Count + 1)
                        {
                            args = new List<ITag>();
                            for (int j = inputs.Count + 1; j < addresses.Length; j++)
                            {
                                ITag outputTag = null;
                                var name_opc = addresses[j];
                                if (name_opc != null)
                                {
                                    var tag = TagManager.GetRuntimeTagFromTagName(name_opc) as ITag;
                                    if (tag != null && !TagManager.IsDummyTag(tag))
                                    {
                                        outputTag = tag;
                                    }
                                }
                                args.Add(outputTag);
                            }
                        }

                        // args stays null when the string has no output names.
                        ses_loc.Call(dec, parameters, args);
                        break;
                    }
            }

        }

    }
}
