/*
 * Purges expired data on a timer. Every 20 minutes it deletes database rows older than each
 * registered table's retention window. At most once per calendar day it also deletes dated sibling
 * files of registered paths. Callers register and unregister tables and files in concurrent
 * dictionaries, which each timer pass enumerates. Nothing runs until Start creates the timer, and
 * Stop and Restart do nothing before that.
 */
using Kernel.DataBaseHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;

namespace Kernel.Engine
{
    public class TimedTagRemover
    {
        /// <summary>
        /// Static, so it is shared by all instances: while any pass is in progress, a tick from any
        /// instance returns early.
        /// </summary>
        private static bool _isWorkerRunning = false;

        /// <summary>
        /// Keyed by table name; the value holds the retention in days, the manager that deletes
        /// rows, and an optional tag passed through to it.
        /// </summary>
        private readonly ConcurrentDictionary<string, (int daysToKeep, DatabaseManager databaseManager, string tag)> _databaseHandlers;
        /// <summary>
        /// Keyed by a full file path used as a name template; the value is the retention in days
        /// for dated files derived from it.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _proprietatyFilesHandles;

        private DateTime _lastCheck;

        private System.Timers.Timer _topTimer;

        public TimedTagRemover()
        {
            _databaseHandlers = new();
            _proprietatyFilesHandles = new();
            // Starting at today's date means the first file sweep happens only after the calendar
            // date changes.
            _lastCheck = DateTime.Now.Date;
        }

        public void Start()
        {
            if (_topTimer == null)
            {
                // 20 * 60 * 1000 = 1,200,000 ms, a 20-minute interval repeated indefinitely.
                _topTimer = new System.Timers.Timer(20 * 60 * 1000) { Enabled = true, AutoReset = true };
                _topTimer.Elapsed += TopTimerElapsed;
                _topTimer.Start();
            }
        }

        // Funzione chiamata ad ogni tick del Timer
        private void TopTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Esci se il worker è già in esecuzione
            if (_isWorkerRunning)
            {
                return;
            }

            _isWorkerRunning = true; // Setto il Worker come attivo 

            foreach (var (tableName, (daysToKeep, databaseManager, tag)) in _databaseHandlers)
            {
                if (databaseManager == null)
                {
                    continue;
                }

                var date = DateTime.Now;
                // The cutoff keeps the current time of day, so with daysToKeep 30 rows stamped
                // before this moment thirty days ago are removed.
                date = date.AddDays(-daysToKeep);       // Calcolo data di cancellazione

                var timestamp = date.Ticks;

                try
                {
                    databaseManager.RemoveItemByTimestamp(tableName, timestamp, tag);
                }
                catch
                {
                    // ignore di ogni errore qui
                }
            }

            // I file vengono controllati una sola volta al giorno
            if (DateTime.Now.Date <= _lastCheck)
            {
                _isWorkerRunning = false;
                return;
            }

            // The day is marked as checked before the sweep, so files that fail to delete are not
            // retried until the next day.
            _lastCheck = DateTime.Now.Date;

            // Caches directory listings, so several registered files in one folder list it only
            // once per sweep.
            Dictionary<string, string[]> sortedFiles = new();

            foreach (var (file, daysToKeep) in _proprietatyFilesHandles)
            {
                bool createdNew = false;

                try
                {
                    var directory = Path.GetDirectoryName(file);

                    if (!sortedFiles.TryGetValue(directory, out var files))
                    {
                        try
                        {
                            files = Directory.GetFiles(directory);
                            sortedFiles[directory] = files;
                        }
                        catch
                        {
                            // in caso di errore ignoriamo questa cartella
                        }
                    }

                    // A failed listing is not cached, so the same folder is listed again for the
                    // next file registered in it.
                    if (files == null)
                    {
                        continue;
                    }

                    var baseName = Path.GetFileNameWithoutExtension(file);

                    // For a path like logs/app.log, the prefix is logs/app_ and candidates look
                    // like app_yyyyMMdd with any extension.
                    var prefix = Path.Combine(directory, baseName) + "_";

                    // A file matches when its name is the base name followed by the underscore
                    // that precedes the date, with no further underscore after it.
                    var toRemove = files.Where(x => x.StartsWith(prefix)
                        && Path.GetFileNameWithoutExtension(x).LastIndexOf('_') == baseName.Length).ToArray();

                    for (int i = 0; i < toRemove.Length; i++)
                    {
                        string? item = toRemove[i];

                        Mutex mutex = null;

                        try
                        {
                            var name = Path.GetFileNameWithoutExtension(item);
                            var idx = name.LastIndexOf('_');
                            if (idx < 0)
                            {
                                continue;
                            }
                            // The eight characters after the last underscore must be a yyyyMMdd
                            // date; a shorter or malformed suffix throws, and the outer catch
                            // skips that file.
                            DateTime date = DateTime
                                .ParseExact(name.Substring(idx + 1, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
                            // A file is kept only while its date plus daysToKeep is after today,
                            // so with daysToKeep 7 a file dated exactly seven days ago is deleted.
                            if (date.AddDays(daysToKeep) > _lastCheck)
                            {
                                continue;
                            }

                            // Creazione della stringa nome-mutex unica cross-process
                            mutex = new Mutex(true, item.Replace(Path.DirectorySeparatorChar.ToString(), "_"),
                                out createdNew);
                            if (!createdNew)
                            {
                                mutex.WaitOne();
                                // After the wait, this thread owns the mutex, so the flag is set
                                // to make the release below happen.
                                createdNew = true;
                            }

                            if (File.Exists(item))
                            {
                                File.Delete(item);
                            }
                        }
                        catch
                        {
                            // ignore di ogni errore qui
                        }

                        // Release only when ownership was taken, since releasing an unowned mutex
                        // throws.
                        if (mutex != null && createdNew)
                        {
                            mutex.ReleaseMutex();
                        }
                    }
                }
                catch
                {
                    // ignore di ogni errore qui
                }
            }

            _isWorkerRunning = false;
        }

        public void Stop()
        {
            if (_topTimer != null)
            {
                _topTimer.Stop();
            }
        }

        public void Restart()
        {
            if (_topTimer != null)
            {
                _topTimer.Stop();
                // Stopping and starting again restarts the 20-minute countdown from now.
                _topTimer.Start();
            }
        }

        public void AddDatabaseItem(string tableName, int daysToKeep, DatabaseManager databaseManager, string tag = null)
        {
            // TryAdd keeps an existing registration, so registering the same table again does not
            // change its retention, manager or tag.
            _databaseHandlers.TryAdd(tableName, (daysToKeep, databaseManager, tag));
        }

        public void AddProprietaryFile(string path, int daysToKeep)
        {
            _proprietatyFilesHandles.TryAdd(path, daysToKeep);
        }

        public void RemoveDatabaseItem(string name)
        {
            _databaseHandlers.TryRemove(name, out var _);
        }

        public void RemoveProprietaryFile(string filename)
        {
            _proprietatyFilesHandles.TryRemove(filename, out var _);
        }

    }
}
