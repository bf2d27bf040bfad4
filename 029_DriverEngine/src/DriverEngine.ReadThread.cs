/*
 * Runs driver reads on background threads and calls methods on each loaded driver DLL by
 * reflection. Read checks the engine's running state, the blocked-key list and the loaded-key set,
 * then starts a background thread that calls ReadThread. ReadThread takes a lock for the document
 * without waiting, so an overlapping read of the same document is dropped with a warning. It then
 * blocks on the DLL entry, so reads that share one DLL run one at a time. UpdateConnectionState
 * and FinalizeAutoRead look up driver methods by name and store what they find on the DLL entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System.Threading;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Reflection;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Builds the item list for the driver's FinalizeAutoRead method and calls it with the
        /// document's configuration. Returns null when there is no DLL, no such method, or no items
        /// recorded for the document, and otherwise whatever the method returns.
        /// </summary>
        private object FinalizeAutoRead(DriverDocument doc, DriverExternDll dll)
        {
            object result = null;
            if (dll == null)
                return result;

            MethodInfo methodInfo = dll.FinalizeAutoRead;

            // The lookup result is stored even when it is null, so a DLL without the method is
            // searched again on every call.
            if (methodInfo == null)
            {
                methodInfo = dll.RuntimeInstance.GetType().GetMethod("FinalizeAutoRead");
                dll.FinalizeAutoRead = methodInfo;
            }
            if (methodInfo == null)
            {
                return result;
            }

            if (!dll.DriverItemsDic.TryGetValue(doc, out List<object> values))
            {
                return result;
            }

            // The method's second parameter decides the list type; for example, a parameter of
            // type List<int> yields a List<int> instance to fill.
            Type paramType = methodInfo.GetParameters()[1].ParameterType;

            object items = System.Activator.CreateInstance(paramType);

            // When the parameter type is not a list, a List<> of that type is built instead.
            if (!(items is IList))
            {
                items = (IList)System.Activator.CreateInstance((typeof(List<>).MakeGenericType(paramType)));
            }

            foreach (object value in values)
                ((IList)items).Add(value);

            // Arguments go in parameter order: this document's configuration entry, then the
            // filled list.
            object[] invokeParam = new object[] { dll.ConfigurationInstance[doc.Name], items };

            result = methodInfo.Invoke(dll.RuntimeInstance, invokeParam);
            return result;
        }



        /// <summary>
        /// Does nothing unless the argument is a DriverDocument whose DLL is loaded and has a
        /// runtime instance and an item dictionary. Otherwise it asks the driver whether it is
        /// connected and reconnects when the answer reads as false.
        /// </summary>
        private void UpdateConnectionState(object state)
        {
            DriverDocument doc = state as DriverDocument;
            if ((doc) == null)
                return;
            if (externDlls == null)
                return;
            string key = doc.GetDriverKey();
            if (!externDlls.ContainsKey(key))
                return;
            DriverExternDll dll = externDlls[key];
            if (dll.RuntimeInstance == null)
                return;
            if (dll.DriverItemsDic == null)
                return;

            MethodInfo methodInfo = dll.IsConnected;
            object result = null;

            // Unlike in FinalizeAutoRead, the method is stored only when it is found.
            if (methodInfo == null)
            {
                methodInfo = dll.RuntimeInstance.GetType().GetMethod("IsConnected");
                if (methodInfo != null)
                {
                    dll.IsConnected = methodInfo;
                }
            }
            if (methodInfo != null)
            {
                result = methodInfo.Invoke(dll.RuntimeInstance, null);
            }
            if (result == null)
            {
                return;
            }

            // Comparing the upper-cased text accepts a bool false ("False") as well as the string
            // "false". Any other value, or a missing IsConnected method, leaves the connection
            // alone.
            if (result.ToString().ToUpper() == "FALSE")
            {
                ConnectDriver(doc, false, false);
            }
        }

        /// <summary>
        /// Returns true when a read may go ahead. Returns false to skip it while the filter is
        /// active, for a null document, or when the document's driver key is in the blocked list.
        /// With no blocked list, the read proceeds.
        /// </summary>
        private bool VerifyAbort(DriverDocument doc)
        {
            if (isFilterActive)
            {
                return false;
            }

            if (doc == null)
            {
                return false;
            }

            if (blockedKeys == null)
            {
                return true;
            }

            string key = doc.GetDriverKey();
            // The list reference is copied so that Exit releases the same object that Enter
            // locked.
            List<string> keys = blockedKeys;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(keys, ref lockTaken);
                if (blockedKeys.Contains(key))
                {
                    return false;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(keys);
                }
            }
            return true;
        }

        /// <summary>
        /// Subscription reads skip the abort and loaded-key checks. A refresh-time read is also
        /// skipped when its driver key is already among the loaded keys.
        /// </summary>
        private void Read(DriverDocument doc, bool isRefreshTime, bool isSubscribe)
        {
            Thread thread = null;
            DriverEngine engine = this;

            if (!IsRunning)
                return;

            if (!isSubscribe)
            {
                if (!VerifyAbort(doc))
                    return;
                if (isRefreshTime)
                {
                    if (LoadedDriverKeys != null && LoadedDriverKeys.Contains(doc.GetDriverKey()))
                        return;
                }
            }

            thread = new Thread(() =>
            {
                engine.ReadThread(doc);
            });
            thread.Name = EngineName;
            // The apartment state is set only on Windows, because setting STA is not supported on
            // other platforms.
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                thread.SetApartmentState(ApartmentState.STA);
            // As a background thread, it does not keep the process alive at shutdown.
            thread.IsBackground = true;

            thread.Start();
        }

        /// <summary>
        /// Runs one read of the document under two locks taken in a fixed order: the document's
        /// lock first, then the DLL entry's lock.
        /// </summary>
        public void ReadThread(DriverDocument doc)
        {
            ITypeString source = null;
            try
            {
                if (doc == null)
                {
                    return;
                }

                object driverLock = AsObject(doc);

                if (driverLock == null)
                {
                    return;
                }

                // TryEnter does not wait, so a second read of a document that is still being read
                // is logged and dropped instead of queued.
                if (!Monitor.TryEnter(driverLock))
                {
                    RuntimeLogger.Log(MessageSeverity.WARNING, RuntimeSource.ENGINE, string.Format("{0} - Doc reading aborted. Last read attempt try is still running.", doc.Name));
                    return;
                }
                try
                {
                    string key = doc.GetDriverKey();
                    if (!externDlls.ContainsKey(key))
                    {
                        return;
                    }
                    DriverExternDll dll = externDlls[key];

                    bool lockTaken = false;
                    try
                    {
                        // This lock blocks, so documents that share one DLL entry are read one
                        // after another.
                        Monitor.Enter(dll, ref lockTaken);
                        ReadDriver(doc);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(dll);
                        }
                    }
                }
                finally
                {
                    // Released in finally, so an exception inside ReadDriver does not leave the
                    // document locked.
                    Monitor.Exit(driverLock);
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown. The log uses the document's partial path,
                // with tabs turned into slashes.
                string exMessage = Paths.GetParcialPath(doc.FullName);

                if (!string.IsNullOrEmpty(exMessage))
                {
                    exMessage = exMessage.Replace("\t", "/");
                }

                // The folder is added to the logged error only when a source is known.
                if (source != null)
                {
                    string folder;
                    ITag t = source as ITag;
                    if (t != null && t.Name.ValueString.Contains("/"))
                    {
                        folder = t.Name.ValueString.Split('/')[1];
                    }
                    else
                    {
                        folder = source.AtomicName;
                    }

                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.ENGINE, doc.Type.ToString() + " - " + exMessage + " - " + folder + " - " + e.Message, e);
                }
                else
                {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.ENGINE, doc.Type.ToString() + " - " + exMessage + " - " + e.Message, e);
                }
            }
        }
    }
}
