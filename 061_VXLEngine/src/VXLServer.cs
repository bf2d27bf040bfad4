using System;
using System.Collections.Generic;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tools;
using VXLEditor;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace VXLEngine
{
    /// <summary>
    /// One VXL server of the engine (a document's ServerIP:ServerPort) and the groups of the documents
    /// linked with it, one a document, numbered in the order they are added. Each cycle of the engine
    /// (Process) writes the items whose tag changed, where the document writes, and reads the others'
    /// values into their tags, where it reads, while the document's Enable holds.
    /// </summary>
    public class VXLServer
    {
        private readonly Dictionary<string, VXLGroup> groups = new Dictionary<string, VXLGroup>();
        private readonly PhiTCPIPClientHandler client;

        public VXLServer(VXLDocument doc)
        {
            client = new PhiTCPIPClientHandler(doc.ServerIP, doc.ServerPort);
        }

        public bool Connect()
        {
            return client.Connect();
        }

        public void Disconnect()
        {
            client.Disconnect();
        }

        /// <summary>Adds the document's group (its Enable compiled); false, logged, when that fails.</summary>
        public bool AddGroup(VXLDocument doc)
        {
            try
            {
                VXLGroup group = new VXLGroup(doc);
                if (groups.ContainsKey(group.Name))
                    return true;
                group.Id = groups.Count;
                groups.Add(group.Name, group);
                return true;
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.VXLEngine, doc.FullName, e);
                return false;
            }
        }

        public VXLGroup GetGroup(string name)
        {
            return name != null && groups.TryGetValue(name, out VXLGroup group) ? group : null;
        }

        public void AddItemGroup(VXLGroup group, VXLItem item)
        {
            group.Add(item);
        }

        public void RemoveItemGroup(VXLGroup group, VXLItem item)
        {
            group.Remove(item);
        }

        public void Subscribe(IEngine eng, bool activate)
        {
            foreach (VXLGroup group in groups.Values)
                group.Subscribe(eng, activate);
            if (!activate)
                Disconnect();
        }

        /// <summary>
        /// One cycle of the document's group: a lost connection is opened again, then each item is
        /// written (a changed tag, unless the document only reads) and read (unless it only writes).
        /// </summary>
        public void Process(VXLDocument doc)
        {
            VXLGroup group = GetGroup(Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory));
            if (group == null || !group.Enabled)
                return;
            if (!client.Connected && !client.Connect())
                return;

            VXLItem item;
            for (int i = 0; (item = group.getItem(i)) != null; i++)
            {
                CBodyTCPIP body = item.Item;
                if (item.Modified && item.Action != Actions.Read)
                {
                    if (client.Write(ref body, item.ValueToWriteString) == PhiTCPIPClientHandler.Ok)
                        item.logWrittenValue();
                    item.resetModified();
                }
                if (item.Action != Actions.Write && client.Read(ref body, out string value) == PhiTCPIPClientHandler.Ok)
                {
                    item.setValueRead(value);
                    item.setTimestamp(DateTime.Now);
                }
            }
        }
    }
}
