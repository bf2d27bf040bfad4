/*
 * Connects a data grid object to the engine and keeps it in step with its data source. Subscribe
 * branches on the configured grid type. Alarm, tag-value and CSV grids register tags found in
 * their filter, order or query text. History grids subscribe their start and end date tags. CSV
 * grids also attach the edit handler and an optional poll timer. PollCsvFile checks the file's
 * modified time and runs Refresh on the UI thread, while OnCellEditEnding writes an edited cell
 * back to the file. SubscribeTag stores each event in tagEventMap so deactivation can remove that
 * same event.
 */
using Graphics.Objects.Properties;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;

namespace Graphics.Objects
{
	public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
	{
		public override void Subscribe(IEngine eng, bool activate)
		{
			Config.Subscribe(eng, activate);
			base.Subscribe(eng, activate);
			switch ((DataGridType)Config.Type)
			{
				case DataGridType.ALARMS:
					ParseTagBindings(Config.Filter, eng, activate);
					break;
				case DataGridType.TAG_VALUE:
					// The free query text is scanned for tags only when free query mode is on;
					// filter and order text are scanned either way.
					if (Config.IsFreeQuery)
					{
						ParseTagBindings(Config.Query, eng, activate);
					}
					ParseTagBindings(Config.Filter, eng, activate);
					ParseTagBindings(Config.OrderBy, eng, activate);
					break;
				case DataGridType.HISTORY:
					// Only selection index 1 takes the start date from a tag; any other selection
					// subscribes nothing here.
					if (Config.FilterDates.IndexCBStart == 1)
					{
						string startDateTag = Config.FilterDates.TagNameStartDate;
						// A name starting with '#' is resolved through the screen tags, and an
						// empty result skips the subscription.
						if (startDateTag.StartsWith('#'))
						{
							startDateTag = Config.GetScreenTag(startDateTag, false);
						}
						if (!string.IsNullOrEmpty(startDateTag))
						{
							// A leading '@' is dropped before subscribing, so "@Start" subscribes
							// "Start".
							if (startDateTag.StartsWith('@'))
							{
								startDateTag = startDateTag.Substring(1);
							}
							SubscribeTag(eng, activate, this, startDateTag);
						}
					}
					// Same steps as for the start date, using the end date selection and tag name.
					if (Config.FilterDates.IndexCBEnd == 1)
					{
						string endDateTag = Config.FilterDates.TagNameEndDate;
						if (endDateTag.StartsWith('#'))
						{
							endDateTag = Config.GetScreenTag(endDateTag, false);
						}
						if (!string.IsNullOrEmpty(endDateTag))
						{
							if (endDateTag.StartsWith('@'))
							{
								endDateTag = endDateTag.Substring(1);
							}
							SubscribeTag(eng, activate, this, endDateTag);
						}
					}
					break;
				case DataGridType.CSV:
					dataGrid.IsReadOnly = Config.CsvConfig.IsReadOnly;
					// The timer and handler are set up only on activation; deactivation disposes
					// the timer and closes the file client so polling stops.
					if (activate)
					{
						dataGrid.CellEditEnding += OnCellEditEnding;
						if (Config.CsvConfig.AutomaticReload)
						{
							// The first check runs after 1000 ms, then every 1000 ms on a
							// thread-pool thread.
							refreshTimer = new Timer(PollCsvFile, null, 1000, 1000);
						}
					}
					else
					{
						dataGrid.CellEditEnding -= OnCellEditEnding;
						if (refreshTimer != null)
						{
							refreshTimer.Dispose();
							refreshTimer = null;
						}
						if (fileClient != null)
						{
							fileClient.Close();
							fileClient = null;
						}
					}
					ParseTagBindings(Config.Filter, eng, activate);
					ParseTagBindings(Config.OrderBy, eng, activate);
					break;
			}
			// Fonts are subscribed for every grid type.
			if (headerFont != null)
				headerFont.Subscribe(eng, activate);
			if (cellFont != null)
				cellFont.Subscribe(eng, activate);
		}

		public System.Windows.FrameworkElement GetPreviewObject()
		{
			return dataGrid;
		}

		private void PollCsvFile(object o)
		{
			if (syncLock == null) syncLock = new object();

			if (fileClient == null)
				fileClient = new FileServiceClients();

			// TryEnter makes a tick return at once while an earlier check still holds the lock,
			// instead of queueing.
			if (Monitor.TryEnter(syncLock))
			{
				try
				{
					long serviceTime = fileClient.CheckCsvLastModified(dataGridConfig.CsvConfig.Path);
					if (serviceTime > 0 && dataGridConfig.CsvConfig.CsvLastTicks < serviceTime)
					{
						// Invoke waits for Refresh on the UI thread while the lock is held, so
						// ticks that fire meanwhile are skipped.
						DispatcherObject.Invoke(new Action(Refresh));
					}
				}
				catch { /*Nothing To do*/ }
				finally { Monitor.Exit(syncLock); }
			}
		}

		private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			if (dataGridConfig == null) return;
			if (dataGridConfig.Type != (int)DataGridType.CSV) return;
			if (dataGridConfig.CsvConfig == null)
				return;
			if (dataGridConfig.CsvConfig.IsReadOnly) return;
			if (e.Column == null) return;
			if (e.Row == null || e.Row.Item == null)
				return;
			// The column's place in the Columns collection and the item's place in the source list
			// are used, so reordering or sorting on screen does not change the written CSV cell.
			int columnIndex = dataGrid.Columns.IndexOf(e.Column);
			// The source list is preferred, and the grid's own Items are used when ItemsSource is
			// not an IList.
			System.Collections.IList source = dataGrid.ItemsSource as System.Collections.IList;
			int rowIndex = source != null ? source.IndexOf(e.Row.Item) : dataGrid.Items.IndexOf(e.Row.Item);

			if (columnIndex < 0) return;
			if (rowIndex < 0) return;
			// Only TextBox editors are written back; a cell with any other editor is left unsaved.
			TextBox target = e.EditingElement as TextBox;
			if (target == null) return;
			string value = target.Text;

			string res = "";
			// WriteCsv puts error text into res, which is then passed to the config's tag error.
			FileHelper.WriteCsv(dataGridConfig.CsvConfig.Path, dataGridConfig.CsvConfig.Separator, value, columnIndex, rowIndex, ref res);
			dataGridConfig.UpdateTagError(res);
		}

		#region Other Methods

		private Dictionary<string, string> GetScreenTags()
		{
			// Returns the document's own dictionary, or a new empty one, so callers never get
			// null.
			if (ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null)
				return ParentDocument.ScreenTags.Dic;
			return new Dictionary<string, string>();
		}

		public void SubscribeTag(IEngine eng, bool activate, IEventHandler evHandler, string tagName)
		{
			if (tagEventMap == null)
			{
				tagEventMap = new Dictionary<ITagProperty, IEvent>();
			}
			string name = TagKey.FormatTagName(tagName);
			ITagProperty tagprop;
			try
			{
				// A missing tag, whether thrown or returned as null, makes the call return without
				// subscribing.
				tagprop = ViewerTagManager.GetTagProperty(name, false);
			}
			catch (TagPropertyNotFoundException)
			{
				tagprop = null;
			}
			if (tagprop == null)
			{
				return;
			}
			if (activate)
			{
				IEvent ev = eng.CreateEvent(EngEventType.VALUE, TagEventType.Asynchronous);
				ev.Handler = evHandler;
				ev.Id = 1;
				tagprop.Subscribe(ev, activate, false);
				// The map keeps the first event per tag property; that event is the one
				// unsubscribed later.
				if (!tagEventMap.ContainsKey(tagprop))
				{
					tagEventMap.Add(tagprop, ev);
				}
			}
			else
			{
				IEvent ev;
				// Deactivating a tag that was never mapped does nothing.
				if (!tagEventMap.TryGetValue(tagprop, out ev))
					return;
				tagprop.Subscribe(ev, activate, false);
				tagEventMap.Remove(tagprop);
			}
		}

		#endregion

		public override string getIndex()
		{
			return "DataGrid.html";
		}

		public override object Clone()
		{
			// Each property is replaced by its own Clone() result; an as-cast yields null if Clone
			// returns another type.
			GDataGrid clone = (GDataGrid)base.Clone();
			clone.Config = Config.Clone() as GPropDataGridConfig;
			clone.HeaderFormat = HeaderFormat.Clone() as GFont;
			clone.CellFormat = CellFormat.Clone() as GFont;
			clone.HeaderTextAlignment = HeaderTextAlignment.Clone() as GPropCombo;
			clone.CellTextAlignment = CellTextAlignment.Clone() as GPropCombo;
			clone.HeaderHeight = HeaderHeight.Clone() as GPropEditDoubleMinMax;
			clone.CellHeight = CellHeight.Clone() as GPropEditDoubleMinMax;
			clone.LoadDataInBackground = LoadDataInBackground.Clone() as GPropBool;
			clone.HeaderWrapping = HeaderWrapping.Clone() as GPropCombo;
			clone.TextWrapping = TextWrapping.Clone() as GPropCombo;
			return clone;
		}
	}
}
