using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Kernel.Helpers;
using OPCDAClientEngine.Tag;

namespace OPCDAClientEngine
{
    /// <summary>
    /// One connection of the engine to an OPC DA server, through 083's wrapper WelriTo.Runtime. The
    /// wrapper is loaded by file from the install folder and called by name, as the studio's OPC DA
    /// browsers (003 OPC_DA_Browser, 038 OPCDAView) do; its DataChangedEvent and FinishWriteEvent are
    /// bound to the methods of the same names here. The items it reads and writes are found by the
    /// client handle the wrapper gave them.
    /// </summary>
    public class OPCDAServer
    {
        private readonly object runtime;
        private readonly Dictionary<int, OPCDAItem> items = new Dictionary<int, OPCDAItem>();
        private readonly OPCDAEngine engine;

        public OPCDAServer(OPCDAEngine engine, string serverUri)
        {
            this.engine = engine;
            ServerUri = serverUri;
            Assembly assembly = Assembly.LoadFile(Path.Combine(Paths.InstallPath, "WelriTo.dll"));
            runtime = assembly.CreateInstance("WelriTo.Runtime");
            Bind("DataChangedEvent", nameof(DataChangedHandler));
            Bind("FinishWriteEvent", nameof(FinishWriteHandler));
        }

        /// <summary>
        /// The server as the document names it ("Server:host").
        /// </summary>
        public string ServerUri { get; }

        public bool IsConnected => (bool)Call("IsConnected");

        /// <summary>
        /// Connects; the wrapper's error text, empty when connected.
        /// </summary>
        public string Connect(bool forceV2)
        {
            return (string)Call("Connect", ServerUri, forceV2);
        }

        public void Disconnect()
        {
            Call("Disconnect");
            lock (items)
                items.Clear();
        }

        public bool AddGroup(string groupName, int updateRate, int clientHandle)
        {
            return (bool)Call("AddGroup", groupName, true, updateRate, clientHandle);
        }

        public void RemoveGroup(string groupName)
        {
            Call("RemoveGroup", groupName);
        }

        /// <summary>
        /// Adds the item's OPC item to its group: false when the server refused it.
        /// </summary>
        public bool AddItem(OPCDAItem item)
        {
            // The wrapper gives the server handle, the client handle and the item's error.
            int[] handles = (int[])Call("AddItems", item.Group, item.ItemName, true);
            if (handles == null || OPCDAEngine.Failed(handles[2]))
                return false;
            item.HandleServer = handles[0];
            item.HandleClient = handles[1];
            lock (items)
                items[item.HandleClient] = item;
            return true;
        }

        /// <summary>
        /// Turns the group's reading on or off.
        /// </summary>
        public void Subscribe(string groupName, bool activate)
        {
            Call("Subscribe", activate, groupName);
        }

        public void Write(OPCDAItem item, object value, bool sync)
        {
            Call("Write", item.Group, item.HandleServer, value, item.HandleClient, sync);
        }

        /// <summary>
        /// The wrapper's DataChangedEvent: a new value of one item.
        /// </summary>
        public void DataChangedHandler(int handleClient, object value, short quality, long timeStamp, int error)
        {
            OPCDAItem item;
            lock (items)
                items.TryGetValue(handleClient, out item);
            if (item != null)
                engine.ItemRead(item, value, quality, error);
        }

        /// <summary>
        /// The wrapper's FinishWriteEvent: a write of one item ended.
        /// </summary>
        public void FinishWriteHandler(int handleClient, int error, string message)
        {
            OPCDAItem item;
            lock (items)
                items.TryGetValue(handleClient, out item);
            if (item != null)
                engine.ItemWritten(item, error, message);
        }

        private void Bind(string eventName, string handlerName)
        {
            EventInfo info = runtime.GetType().GetEvent(eventName);
            info.AddEventHandler(runtime, Delegate.CreateDelegate(info.EventHandlerType, this, GetType().GetMethod(handlerName)));
        }

        private object Call(string method, params object[] args)
        {
            try
            {
                return runtime.GetType().GetMethod(method).Invoke(runtime, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
