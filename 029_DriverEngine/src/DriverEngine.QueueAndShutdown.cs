/*
 * Keeps per-key update queues and shuts down external drivers. HasQueuedItem and IsQueueEmpty read
 * the same key-to-Queue dictionary while holding a lock on it, and HasQueuedItem also creates an
 * empty queue for a key it has not seen. ShutdownDrivers passes each loaded external driver to
 * DisconnectDriver, which finds a Disconnect method by reflection and caches it, then clears the
 * engine's collections and timers.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using DriverEditor.Objects;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Returns false when the oldest queued update of the object carries the given id, otherwise true.
        /// </summary>
        private bool HasQueuedItem(int updateId, object key)
        {
            bool result;
            Queue queue;
            lock (F33NHVYERES)
            {
                // A missing queue is created and registered here, even when the lastWriteTimes
                // check below returns before the queue is used.
                if (!F33NHVYERES.TryGetValue(key, out queue))
                {
                    queue = new Queue();
                    F33NHVYERES.Add(key, queue);
                }
            }
            // A key present in lastWriteTimes makes the result true whatever the queue holds.
            result = lastWriteTimes.ContainsKey(key);
            if (result)
            {
                return result;
            }
            if (queue.Count > 0)
            {
                object head = queue.Peek();
                // Only an int head equal to updateId counts: with queue [5, 7], updateId 5 gives
                // false and updateId 7 gives true, because 7 is not at the head.
                if (head is int headId && headId == updateId)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsQueueEmpty(object key)
        {
            // Starts true, so a key with no queue or an empty queue reports empty; only a queue
            // with items makes it false.
            bool isEmpty = true;
            lock (F33NHVYERES)
            {
                if (F33NHVYERES == null)
                {
                    isEmpty = false;
                }
                else if (F33NHVYERES.TryGetValue(key, out Queue queue) && queue.Count > 0)
                {
                    isEmpty = false;
                }
            }
            return isEmpty;
        }

        private void ShutdownDrivers()
        {
            // Any exception here skips the remaining cleanup steps and is not logged.
            try
            {
                if (externDlls != null)
                {
                    // DisconnectDriver catches its own exceptions, so one failing driver does not
                    // stop the loop over the rest.
                    foreach (KeyValuePair<string, DriverExternDll> driver in externDlls)
                    {
                        DisconnectDriver(driver.Key, driver.Value);
                    }
                    externDlls?.Clear();
                    externDlls = null;
                }
                if (previousTagValues != null)
                {
                    previousTagValues.Clear();
                    previousTagValues = null;
                }
                if (tagOffsets != null)
                {
                    tagOffsets.Clear();
                    tagOffsets = null;
                }
                if (blockedKeys != null)
                {
                    blockedKeys.Clear();
                    blockedKeys = null;
                }
                if (AutoReadItemsByDocument != null)
                {
                    AutoReadItemsByDocument.Clear();
                    AutoReadItemsByDocument = null;
                }
                if (driverTimers != null)
                {
                    foreach (KeyValuePair<string, Timer> timer in driverTimers)
                    {
                        timer.Value.Dispose();
                    }
                    // The timers are disposed and the dictionary emptied, but unlike the
                    // collections above, driverTimers is not set to null.
                    driverTimers.Clear();
                }
            }
            catch
            {
            }
        }

        private void DisconnectDriver(string driverName, DriverExternDll driver)
        {
            MethodInfo disconnectMethod;
            object result;
            try
            {
                // Status 2 is set before the attempt and changes to -1 only on success, so a
                // missing method, an exception or a non-"0" result leaves it at 2.
                SetDriverStatus(driverName, 2, 0, null);
                disconnectMethod = driver.DisconnectMethod;
                // The method found by reflection is cached on the driver so later calls skip the
                // lookup; GetMethod returns null when there is no public Disconnect.
                if (disconnectMethod == null)
                {
                    disconnectMethod = driver.RuntimeInstance.GetType().GetMethod("Disconnect");
                    driver.DisconnectMethod = disconnectMethod;
                }
                if (disconnectMethod != null)
                {
                    result = disconnectMethod.Invoke(driver.RuntimeInstance, null);
                    // Success is judged by the string form of the result, so an int 0 or the
                    // string "0" both pass; null or any other value logs a warning instead.
                    if (result != null && result.ToString() == "0")
                    {
                        SetDriverStatus(driverName, -1, 0, null);
                        RuntimeLogger.Log(MessageSeverity.info, RuntimeSource.transaction, String.Format(StringTable.DriverExternDll_Disconnected, driverName));
                    }
                    else
                    {
                        RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.transaction, String.Format(StringTable.DriverExternDll_Disconnect_Error, driverName, GetDriverErrorInfo(driver, result)));
                    }
                }
            }
            catch
            {
            }
        }
    }
}
