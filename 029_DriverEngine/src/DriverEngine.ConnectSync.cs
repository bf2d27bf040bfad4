/*
 * Connects an external driver assembly synchronously through reflection, then prepares it for
 * runtime use. ConnectDriverSync uses the shared blockedKeys list to keep one connection attempt
 * per driver key at a time. It caches the IsConnected, Connect and ReadWrite MethodInfo objects on
 * the driver's DriverExternDll entry after the first lookup. A successful connect sets status 0
 * and may start subscription reads, auto-read setup and value binding, depending on flags in the
 * driver's JSON document. A failed connect sets status -1 and logs a warning.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        #region Connessione Driver in Sync
        /// <summary>
        /// Passing true for isAutoReadEnabledChanged skips the auto-read initializer after a
        /// successful connect.
        /// </summary>
        public void ConnectDriverSync(DriverDocument doc, bool tryReconnect, bool isAutoReadEnabledChanged)
        {
            //se doc e' null, non vi sono driver caricati... esco
            if (doc == null)
                return;

            string driver = doc.GetDriverKey();

            // The lock is taken on the list instance itself; when blockedKeys is null, no per-key
            // guard is applied.
            List<string> lstConnecting_Lock = blockedKeys;

            if (lstConnecting_Lock != null)
            {
                lock (lstConnecting_Lock)
                {
                    // A key already in the list means another call is connecting this driver. This
                    // return happens before the try block, so the other caller's key is not
                    // removed here.
                    if (blockedKeys.Contains(driver))
                        return;
                    else
                        blockedKeys.Add(driver);
                }
            }

            // Clear empties the whole collection, dropping recorded times for every driver, not
            // only this one.
            lock (lastReadTimes)
                lastReadTimes.Clear();

            lock (lastWriteTimes)
                lastWriteTimes.Clear();

            try
            {
                if (externDlls != null)
                {
                    if (externDlls.ContainsKey(driver))
                    {
                        // Returns inside the try block still run the finally block, which releases
                        // the driver key.
                        if (!doc.IsEnable)
                            return;

                        DriverExternDll driver_emb = externDlls[driver];

                        if (driver_emb.RuntimeInstance == null)
                            return;

                        //recupero il metodo che indica se il driver è connesso e lo salvo
                        MethodInfo is_connected_method = driver_emb.IsConnected;
                        if (is_connected_method == null)
                        {
                            // The lookup is by method name. A found method is cached on the entry;
                            // a missing one stays null, so the lookup repeats on every call.
                            is_connected_method = driver_emb.RuntimeInstance.GetType().GetMethod("IsConnected");
                            driver_emb.IsConnected = is_connected_method;
                        }

                        if (is_connected_method != null)
                        {
                            // The result is compared as text in upper case, so a boolean true or
                            // the string "true" both count as already connected.
                            object is_connected = is_connected_method.Invoke(driver_emb.RuntimeInstance, null);

                            //se il driver è già connesso setto la connessione di tutti gli item del driver (valore 0) ed esco
                            if (is_connected != null && is_connected.ToString().ToUpper() == "TRUE")
                            {
                                this.SetDriverStatus(doc.GetDriverKey(), 0, 0, null);
                                return;
                            }
                        }

                        //recupero il connect_method e lo salvo
                        MethodInfo connect_method = driver_emb.ConnectMethod;
                        if (connect_method == null)
                        {
                            connect_method = driver_emb.RuntimeInstance.GetType().GetMethod("Connect");
                            driver_emb.ConnectMethod = connect_method;
                        }

                        if (connect_method == null)
                            return;

                        object result = null;

                        // A timer is added only once per key: its first UpdateConnectionState
                        // callback comes after 10 seconds, then every 5 seconds, with doc as
                        // state.
                        if (!driverTimers.ContainsKey(doc.GetDriverKey()))
                            driverTimers.Add(doc.GetDriverKey(), new System.Threading.Timer(new System.Threading.TimerCallback(UpdateConnectionState), doc, 10000, 5000));

                        object connect_lock = string.Concat(driver, "connect");
                        // TryEnter does not wait; if the lock is held, this call returns without
                        // connecting.
                        if (!System.Threading.Monitor.TryEnter(connect_lock))
                            return;

                        try
                        {
                            try
                            {
                                // Connect receives the configuration object stored under the
                                // document's Name. Any exception from that lookup or the
                                // invocation is swallowed, leaving result null, which counts as
                                // failure below.
                                object[] parameters = new object[] { driver_emb.ConfigurationInstance[doc.Name] };
                                result = connect_method.Invoke(driver_emb.RuntimeInstance, parameters);
                            }
                            catch { }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(connect_lock);
                        }

                        string driver_name = Path.GetFileNameWithoutExtension(doc.GetDriverKey());

                        // Only the exact text "0" is success: an int 0 gives "0" and passes, while
                        // 1 or null sets status -1.
                        if (result == null || result.ToString() != "0")
                        {
                            this.SetDriverStatus(doc.GetDriverKey(), -1, 0, null);
                            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Engine, string.Format(StringTable.DriverExternDll_Connect_Error, driver_name, GetDriverErrorInfo(driver_emb, result)));
                            return;
                        }

                        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Engine, string.Format(StringTable.DriverExternDll_Connected, driver_name));
                        this.SetDriverStatus(doc.GetDriverKey(), 0, 0, null);

                        JObject jsonDoc = JsonHelper.GetJsonDoc(doc.FullName);
                        // The ReadWrite method is resolved and cached only when the JSON document
                        // has the isReadWriteGrouped property.
                        if (JsonHelper.CheckProperty(jsonDoc, "isReadWriteGrouped"))
                        {
                            MethodInfo read_write_method = driver_emb.ReadWriteMethod;
                            if (read_write_method == null)
                            {
                                read_write_method = driver_emb.RuntimeInstance.GetType().GetMethod("ReadWrite");
                                driver_emb.ReadWriteMethod = read_write_method;
                            }
                        }

                        if (JsonHelper.NeedSubscribeItems(jsonDoc))
                        {
                            // The comparison is exact and case-sensitive, so only the uppercase
                            // text "TRUE" enables the subscription read.
                            if ((doc.SubscribeItems == "TRUE"))
                            {
                                this.Read(doc, false, true);
                            }
                        }

                        if (!isAutoReadEnabledChanged)
                        {
                            if (IsAutoReadEnabled(doc))
                                RunAutoReadInitializer(doc, driver_emb);
                        }

                        if (UpdateDriverItemsWhenConnect(doc))
                            BindDriverValues(doc);
                    }
                }
            }
            catch { }
            finally
            {
                // This runs after every path inside the try block, including early returns and
                // swallowed exceptions, so the key never stays blocked.
                if (blockedKeys != null)
                {
                    lock (blockedKeys)
                        blockedKeys.Remove(driver);
                }
            }
        }

        /// <summary>
        /// Returns true only when CheckProperty reports updateDriverItemsValuesWhenConnect in the
        /// document's JSON file; a null document gives false.
        /// </summary>
        private bool UpdateDriverItemsWhenConnect(DriverDocument d)
        {
            bool update_driver_items = false;

            if (d != null)
            {
                JObject jsonDoc = JsonHelper.GetJsonDoc(d.FullName);
                update_driver_items = JsonHelper.CheckProperty(jsonDoc, "updateDriverItemsValuesWhenConnect");
            }

            return update_driver_items;
        }
        #endregion
    }
}
