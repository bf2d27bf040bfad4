using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            // Subscribe parses Filter and OrderBy, so it picks up the tags of these initial
            // values.
            Config.Filter = Config.InitialFilter;          
            Config.OrderBy = Config.InitialOrderBy;
        }

        void SubscribeFilterTags(string text, IEngine engine, bool activate)
        {
            if (string.IsNullOrEmpty(text))
                return;
            int start = text.IndexOf('@');
            char[] separators = { ' ', '\n', '\r', '`', '~', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '+', '=', '{', '}', ';', '\'', '"', ',', '/', '\\', '|' };
            while (start != -1)
            {
                int end = text.IndexOfAny(separators, start + 1);
                if (end == -1)
                {
                    end = text.Length;
                }
                // The tag name runs from after the marker to the next separator or the end of the
                // text, so "(@Pump1+@Pump2)" yields "Pump1" and then "Pump2".
                string tag = text.Substring(start + 1, end - start - 1);
                SubscribeTag(engine, activate, this, tag);
                
                // The search resumes at the separator itself, which may be another '@', so "@A@B"
                // subscribes both A and B.
                start = text.IndexOf('@', end);
            }
            start = text.IndexOf('#');
            while (start != -1)
            {
                int end = text.IndexOfAny(separators, start + 1);
                if (end == -1)
                {
                    end = text.Length;
                }
                string tag = text.Substring(start + 1, end - start - 1);
                // Names after '#' are screen tags and are resolved through GetScreenTag before
                // subscribing. Names after '@' are subscribed as written.
                string item = Config.GetScreenTag(tag, false);

                SubscribeTag(engine, activate, this, item);
                start = text.IndexOf('#', end);
            }
        }

#if false // repeat of GDataGrid.4.2.cs
        public override void Subscribe(IEngine e, bool activate)
        {
            ((Editors.AbstractPropertyContainer)Config).Subscribe(e, activate);
            base.Subscribe(e, activate);

            DataGridType type = (DataGridType)Config.Type;
            switch (type)
            {
                case DataGridType.RealTime:
                    {
                        SubscribeFilterTags(Config.Filter, e, activate);
                        break;
                    }
                case DataGridType.Table:
                    {
                        // Query tags matter only when a free query is used.
                        if (Config.IsFreeQuery)
                            SubscribeFilterTags(Config.Query, e, activate);
                        SubscribeFilterTags(Config.Filter, e, activate);
                        SubscribeFilterTags(Config.OrderBy, e, activate);
                        break;
                    }
                case DataGridType.Custom:
                    {
                        if (Config.FilterDates.IndexCBStart == 1)
                        {
                            string start = Config.FilterDates.TagNameStartDate;
                            // The '#' name is resolved first, and the result may still carry an
                            // '@' prefix, which is then stripped.
                            if (start.StartsWith('#'))
                                start = Config.GetScreenTag(start, false);

                            if (!string.IsNullOrEmpty(start))
                            {
                                if (start.StartsWith('@'))
                                    start = start.Substring(1);

                                SubscribeTag(e, activate, this, start);
                            }
                        }

                        if (Config.FilterDates.IndexCBEnd == 1)
                        {
                            string end = Config.FilterDates.TagNameEndDate;
                            if (end.StartsWith('#'))
                                end = Config.GetScreenTag(end, false);

                            if (!string.IsNullOrEmpty(end))
                            {
                                if (end.StartsWith('@'))
                                    end = end.Substring(1);

                                SubscribeTag(e, activate, this, end);
                            }
                        }
                        break;
                    }
                case DataGridType.Csv:
                    {
                        dataGrid.IsReadOnly = Config.CsvConfig.IsReadOnly;

                        if (activate)
                        {
                            dataGrid.CellEditEnding += OnCellEditEnding;

                            if (gridConfig.CsvConfig.AutomaticReload)
                                refreshTimer = new Timer(CheckCsvModified, null, 1000, 1000);
                        }
                        else
                        {
                            // This removes the handler added on activation.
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

                        SubscribeFilterTags(Config.Filter, e, activate);
                        SubscribeFilterTags(Config.OrderBy, e, activate);
                        break;
                    }
            }

            // Font tags are subscribed for every grid type.
            if (headerFont != null)
                headerFont.Subscribe(e, activate);

            if (cellFont != null)
                cellFont.Subscribe(e, activate);
        }
#endif

#if false // repeat of GDataGrid.4.2.cs (PollCsvFile)
        private void CheckCsvModified(object state)
        {
            if (syncLock == null)
                syncLock = new object();

            if (fileClient == null)
                fileClient = new FileServiceClients();
            // If the previous check still holds the lock, this tick is skipped rather than queued
            // behind it.
            if (Monitor.TryEnter(syncLock))
            {
                try
                {
                    long ticks = fileClient.CheckCsvLastModified(gridConfig.CsvConfig.Path);
                    
                    // A non-positive result is ignored, and data reloads only when the file is
                    // newer than CsvLastTicks.
                    if (ticks > 0)
                    {                        
                        if (gridConfig.CsvConfig.CsvLastTicks < ticks)
                        {
                            // Invoke runs RefreshData on the UI thread and blocks this timer
                            // thread, with the lock held, until it returns.
                            DispatcherObject.Invoke(new Action(RefreshData));
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    Monitor.Exit(syncLock);
                }
            }
        }
#endif

#if false // repeat of GDataGrid.4.2.cs
        private void OnCellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            if (e.Column == null)
                return;
            if (e.Row == null)
                return;
            if (e.Row.Item == null)
                return;

            // This is the position of the column in the grid's column collection, which does not
            // change when columns are reordered, and WriteCsv receives it as the column index.
            int columnIndex = dataGrid.Columns.IndexOf(e.Column);
            // This is the position of the row in the grid's source list, which does not change when
            // the grid is sorted, and WriteCsv receives it as the row index.
            System.Collections.IList source = dataGrid.ItemsSource as System.Collections.IList;
            int rowIndex = source != null ? source.IndexOf(e.Row.Item) : dataGrid.Items.IndexOf(e.Row.Item);

            if (columnIndex < 0)
                return;
            if (rowIndex < 0)
                return;

            // Only text-box editors are written back, and any other editing element leaves the
            // file untouched.
            TextBox editedTextBox = e.EditingElement as TextBox;

            if (editedTextBox == null)
                return;
            if (gridConfig == null)
                return;

            if (gridConfig.Type != (int)DataGridType.Csv)
                return;

            if (gridConfig.CsvConfig == null)
                return;

            if (gridConfig.CsvConfig.IsReadOnly)
                return;

            string result = editedTextBox.Text;
            string message = "";
            FileHelper.WriteCsv(gridConfig.CsvConfig.Path, gridConfig.CsvConfig.Separator, result, columnIndex, rowIndex, ref message);

            // The message filled by WriteCsv is reported after every write attempt.
            gridConfig.UpdateTagError(message);
        }
#endif
    }
}
