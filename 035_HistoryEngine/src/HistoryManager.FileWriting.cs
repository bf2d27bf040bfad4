/*
 * Serves per-tag, per-day history lists from a two-level cache (tag, then day key "yyyyMMdd"),
 * loaded from a file when HistoryType is 0 and from the database otherwise. It also queues new
 * samples into one of two swap buffers, keyed by configuration item and then by full history file
 * path. A one-minute timer calls WriteFiles, which flips the active buffer so that new writes go
 * to the other one. It then hands the filled buffer to background workers, each running
 * SortWorkspace. StopWriteFilesTimer flushes pending samples before disposing the timer.
 */
using HistoryEditor;
using HistoryItem = HistoryEditor.HistoryItem;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using WPFHelpers;
using ConfigSuite.ProjectSettings.LogLevel;
using Timer = System.Threading.Timer;

namespace HistoryEngine
{
	public partial class HistoryManager
	{
		public IList<HistoryEngItem> GetHistoryDataFromFile(string tagName, DateTime day)
		{
			if (dailyCache == null)
			{
				dailyCache = new Dictionary<string, Dictionary<string, List<HistoryEngItem>>>();
			}
			ITag tag = TagManager.GetSystemTag("RuntimeActivatedTime");
			string text = day.ToString("yyyyMMdd");
			// A tag's whole cached entry is dropped when the requested day's last tick falls after
			// the RuntimeActivatedTime tag value, so that day is reloaded instead of served stale.
			if (dailyCache.ContainsKey(tagName) && tag != null && day.AddDays(1.0).AddTicks(-1L) > tag.Value.ValueDateTime)
			{
				dailyCache.Remove(tagName);
			}
			if (dailyCache.ContainsKey(tagName))
			{
				Dictionary<string, List<HistoryEngItem>> dictionary = dailyCache[tagName];
				if (dictionary.ContainsKey(text))
				{
					return dictionary[text];
				}
				HistoryItem historyItem = GetHistoryItem(tagName);
				List<HistoryEngItem> list = new List<HistoryEngItem>();
				if (historyItem != null)
				{
					if (historyItem.HistoryType == 0)
					{
						list = ReadHistoryFromFile(tagName, day);
					}
					else
					{
						// The database query covers the whole calendar day, from midnight to one
						// tick before the next midnight.
						list = GetHistoryEngItemFromDatabase(historyItem, day.Date, day.Date.AddDays(1.0).AddTicks(-1L));
					}
				}
				// A day still ahead of now that returned nothing is not cached, so a later call
				// queries it again.
				if (day <= DateTime.Now || list.Count > 0)
				{
					dictionary.Add(text, list);
				}
				return list;
			}
			Dictionary<string, List<HistoryEngItem>> dictionary2 = new Dictionary<string, List<HistoryEngItem>>();
			HistoryItem historyItem2 = GetHistoryItem(tagName);
			List<HistoryEngItem> list2 = new List<HistoryEngItem>();
			if (historyItem2 != null)
			{
				if (historyItem2.HistoryType == 0)
				{
					list2 = ReadHistoryFromFile(tagName, day);
				}
				else
				{
					list2 = GetHistoryEngItemFromDatabase(historyItem2, day.Date, day.Date.AddDays(1.0).AddTicks(-1L));
				}
			}
			dictionary2.Add(text, list2);
			dailyCache.Add(tagName, dictionary2);
			return list2;
		}

		public void WriteHistoryItemOnDisk(HistoryItem confItem, HistoryEngItem item, string TagName)
		{
			if (!confItem.EvaluateSaveTrigger())
			{
				return;
			}
			WPFHelper.DoEvents();
			bool flag = false;
			// This is a named system-wide mutex; when an existing one is opened rather than
			// created with ownership, the call blocks until it can be acquired.
			fileLock = new Mutex(true, "MUTEX_KEYFILE", out flag);
			if (!flag)
			{
				fileLock.WaitOne();
			}
			string text = GetHistoryFileName(TagName, new DateTime(item.Timestamp));
			string text2 = Paths.AppendProjectPath(HistoryFilesFolder) + Path.DirectorySeparatorChar + text;
			try
			{
				// The buffer chosen by isBackBufferActive is the one currently accepting writes,
				// and it is locked because WriteFiles may be draining or swapping buffers at the
				// same time.
				Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> obj = (isBackBufferActive ? backBuffer : frontBuffer);
				bool flag2 = false;
				try
				{
					Monitor.Enter(obj, ref flag2);
					if (!obj.ContainsKey(confItem))
					{
						obj.Add(confItem, new Dictionary<string, List<HistoryEngItem>>());
					}
					if (!obj[confItem].ContainsKey(text2))
					{
						obj[confItem].Add(text2, new List<HistoryEngItem>());
					}
					obj[confItem][text2].Add(item);
				}
				finally
				{
					if (flag2)
					{
						Monitor.Exit(obj);
					}
				}
				item.TimeFormatted = DateTime.Now;
			}
			catch (Exception ex)
			{
				RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.RuntimeServer, ex);
			}
			finally
			{
				fileLock.ReleaseMutex();
			}
		}

		public void StartWriteFilesTimer()
		{
			if (saveTimer != null)
			{
				StopWriteFilesTimer();
			}
			// The first run and every later run come 60000 ms (one minute) apart.
			saveTimer = new Timer(WriteFiles, null, 60000, 60000);
		}

		public void StopWriteFilesTimer()
		{
			if (saveTimer != null)
			{
				Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> buffer = (isBackBufferActive ? backBuffer : frontBuffer);
				if (buffer.Count > 0)
				{
					// Samples still queued in the active buffer are written out before the timer
					// goes away.
					WriteFiles(null);
				}
				saveTimer.Dispose();
				saveTimer = null;
			}
			// Runs SortWorkspace synchronously on frontBuffer.
			SortWorkspace(this, new DoWorkEventArgs(frontBuffer));
		}

		public void WriteFiles(object sender)
		{
			// The whole round is skipped while earlier workers are still counted as pending.
			if (pendingWorkers > 0)
			{
				return;
			}
			try
			{
				// After the flip, new writes land in the other buffer, and val is the buffer that
				// was receiving writes until now.
				isBackBufferActive = !isBackBufferActive;
				Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> val = (isBackBufferActive ? frontBuffer : backBuffer);
				if (val.Count <= 0)
				{
					return;
				}
				bool flag = false;
				try
				{
					Monitor.Enter(val, ref flag);
					Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> dictionary = new Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>();
					foreach (KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> item in val)
					{
						dictionary.Add(item.Key, item.Value);
						// A batch is dispatched once it exceeds 1000 configuration items, so each
						// worker receives at most 1001.
						if (dictionary.Count > 1000)
						{
							historyWorker = new BackgroundWorker();
							historyWorker.DoWork += SortWorkspace;
							historyWorker.RunWorkerCompleted += OnWriteWorkerCompleted;
							// A copy is passed because the batch dictionary is cleared and reused
							// right after.
							historyWorker.RunWorkerAsync(new Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>(dictionary));
							dictionary.Clear();
						}
					}
					if (dictionary.Count > 0)
					{
						historyWorker = new BackgroundWorker();
						historyWorker.DoWork += SortWorkspace;
						historyWorker.RunWorkerCompleted += OnWriteWorkerCompleted;
						historyWorker.RunWorkerAsync(new Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>>(dictionary));
						dictionary.Clear();
					}
					// The drained buffer is emptied under its lock so it starts empty when it
					// becomes active again.
					val.Clear();
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(val);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void OnWriteWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Each finished worker lowers the pending count that gates WriteFiles.
			pendingWorkers--;
		}
	}
}
