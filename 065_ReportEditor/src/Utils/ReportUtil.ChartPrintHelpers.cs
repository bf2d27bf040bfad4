/*
 * Builds a report's charts into a hidden WPF window, then sends the finished report to a file or a
 * printer when a dispatcher timer ticks. BuildCharts collects the charts under numeric ids and
 * hosts all of them in one transparent grid. The timer handler reads its ReportInfo from the
 * timer's Tag and closes that report's window, if it has one, before the output step. Small helper
 * classes hold a table for name matching against data grids, and an RTF writer saves a flow
 * document into a stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using ReportEditor.Objects;


namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        #region Charts

        private sealed partial class ReportInfoHolder
        {
            internal void BuildCharts()
            {
                // The lock is taken on the document's name string, so builds of reports sharing
                // that name are serialized.
                lock (Details.doc.Name) {
                    ReportDocument doc = GetReportDocument(Details.doc.Name);
                    doc.Output = Details.doc.Output;

                    // Clearing first means the id map holds only charts from this run.
                    Details.chartIDToMyChart.Clear();

                    Details.window = new Window();
                    Details.visualTreeContainer = new Grid() {
                        Width = 0.0,
                        Height = 0.0,
                        Opacity = 0.0
                    };
                    Details.window.Content = Details.visualTreeContainer;

                    Chart c = null;

                    foreach (RChart config in doc.Charts) {
                        List<DataPointSeries> series = config.Config.GetSeries((config.Config.ShowLine.Value ? eChartType.LINE : eChartType.BAR), ProjectSettingsHandler.Decimals);
                        MyChart chart = new MyChart(config, series);

                        int id;
                        // The id is the text after the first five characters of the name. If it
                        // does not parse, id becomes 0. A name shorter than five characters makes
                        // Substring throw.
                        int.TryParse(config.Name.ToString().Substring(5), out id);

                        // With duplicate ids, the first chart keeps the map entry, but every chart
                        // is still added to the grid.
                        if (!Details.chartIDToMyChart.ContainsKey(id))
                            Details.chartIDToMyChart.Add(id, chart);

                        c = chart;

                        // The grid grows to the largest chart width and height, e.g. charts of
                        // 300x200 and 250x400 give 300x400.
                        Details.visualTreeContainer.Width = System.Math.Max(Details.visualTreeContainer.Width, c.Width);
                        Details.visualTreeContainer.Height = System.Math.Max(Details.visualTreeContainer.Height, c.Height);

                        c.HorizontalAlignment = HorizontalAlignment.Left;
                        c.VerticalAlignment = VerticalAlignment.Top;

                        Details.visualTreeContainer.Children.Add(c);
                    }

                    Details.window.Width = 0;
                    Details.window.Height = 0;
                    Details.window.Top = -100;

                    // Showing and then hiding the window places the charts in a live visual tree
                    // once, without leaving a visible window.
                    Details.window.Show();
                    Details.window.Hide();
                }
            }
        }

        #endregion

        #region Printing

        private sealed class PrintTimerHandler
        {
            public DispatcherTimer PrintTimer;

            internal void OnTimerTick()
            {
                // Stopping first keeps a later tick from printing the report again.
                PrintTimer.Stop();

                ReportInfo info = (ReportInfo)PrintTimer.Tag;

                if (info.window != null)
                    info.window.Close();

                // Output values other than File and Printer produce no output.
                if (info.doc.Output == eReportOutput.File)
                    ProcessFileOutput(info, false);
                else if (info.doc.Output == eReportOutput.Printer)
                    PrintReport(info);
            }
        }

        #endregion

        #region Tables

        private sealed class DataGridTableMatcher
        {
            public Table GridTable;

            internal bool MatchesName(RDataGrid dg)
            {
                return dg.Name == GridTable.Name;
            }
        }

        private sealed class DataGridTableFilter
        {
            public Table GridTable;

            internal bool MatchesName(RDataGrid dg)
            {
                return dg.Name == GridTable.Name;
            }
        }

        #endregion

        #region Exporting

        private sealed class RtfExporter
        {
            public ReportInfo Report;
            public MemoryStream Stream;

            internal void WriteRtf()
            {
                // The whole flow document, from start to end, is written as RTF into Stream, which
                // must be set and writable.
                new TextRange(Report.fd.ContentStart, Report.fd.ContentEnd).Save(Stream, DataFormats.Rtf);
            }
        }

        #endregion

        #region Utils

        private sealed partial class InstanceCache
        {
            public bool IsEnabled;
            public ReportInfo Info;
            public bool IsActive;
            public List<Table> Tables;
        }

        #endregion
    }
}
