/*
 * Raises property change notifications, reports undo and redo counts from the undo manager, and
 * manages charts placed in the report's rich text flow. InsertChart takes a report snapshot,
 * registers a new RChart and places a fixed pie chart image at the text box selection end, wrapped
 * as an RImage with events subscribed. The chart name is shared by the RChart, the image and the
 * RImage, and later lookups go by that name. RemoveImage takes a chart container out of its
 * paragraph and resets the selection to the document properties. EnsureChart either builds a fresh
 * MyChart or finds an existing one through FindChartByName.
 */
namespace ReportEditor
{
    public partial class ReportView : global::System.Windows.Controls.ScrollViewer, global::System.ComponentModel.INotifyPropertyChanged, global::Editors.IView, global::Editors.ISelectable, global::System.IDisposable, global::System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Occurs when a property changes
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: read the current delegate, combine, and store it only if the
            // field still holds what was read; otherwise retry with the newer value so concurrent
            // subscriptions are not lost.
            add
            {
                global::System.ComponentModel.PropertyChangedEventHandler current, previous, combined;
                current = propertyChanged;
                do
                {
                    previous = current;
                    combined = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(previous, value);
                    // CompareExchange returns the value the field held before the call; if that
                    // equals previous, the swap took effect and the loop ends.
                    current = global::System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, previous);
                } while (current != (object)previous);
            }

            // Uses the same retry loop with Delegate.Remove; removing the last handler leaves the
            // field null, and removing a handler that is not subscribed leaves the list unchanged.
            remove
            {
                global::System.ComponentModel.PropertyChangedEventHandler current, previous, reduced;
                current = propertyChanged;
                do
                {
                    previous = current;
                    reduced = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(previous, value);
                    current = global::System.Threading.Interlocked.CompareExchange(ref propertyChanged, reduced, previous);
                } while (current != (object)previous);
            }
        }

        /// <summary>
        /// Called when a property changes
        /// </summary>
        public void SetChanged(string prop)
        {
            // With no subscribers the delegate field is null, so the invocation is skipped.
            if (propertyChanged != null)
            {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }

        #region Methods

        /// <summary>
        /// Gets the undo count.
        /// </summary>
        /// <value>
        /// The undo count.
        /// </value>
        public int UndoCount { get { return undoManager.UndoCount; } }

        /// <summary>
        /// Gets the redo count.
        /// </summary>
        /// <value>
        /// The redo count.
        /// </value>
        public int RedoCount { get { return undoManager.RedoCount; } }

        /// <summary>
        /// Gets the property for document.
        /// </summary>
        /// <returns></returns>
        public global::Editors.IPropertyContainer getPropertyForDoc()
        {
            // Built on first call and reused afterwards; the cast throws if Document is not a
            // ReportDocument.
            if (docProperty == null)
            {
                docProperty = new ReportEditor.Objects.Properties.ReportDocProperty((ReportDocument)Document);
            }
            return docProperty;
        }

        /// <summary>
        /// Creates the chart of the given report chart, or looks it up in the report and updates it.
        /// </summary>
        /// <param name="rChart">The report chart.</param>
        /// <param name="fromScene">Whether the chart is looked up in the report instead of being created.</param>
        private MyChart EnsureChart(ReportEditor.Objects.RChart rChart, bool fromScene = false)
        {
            // The active series are computed before the branch because both creating and updating
            // a chart need them.
            var listOfActiveSeries = ReportEditor.Utils.ReportUtil.GetRChartSeries(rChart);
            // Without fromScene, any chart already on rChart is replaced by a new one.
            if (!fromScene)
            {
                rChart.Chart = new MyChart(rChart, listOfActiveSeries);
                return rChart.Chart;
            }
            // If no chart of that name is found, rChart.Chart becomes null, Update is skipped and
            // null is returned.
            rChart.Chart = FindChartByName(rChart.Name);
            if (rChart.Chart != null)
            {
                rChart.Chart.Update(rChart, listOfActiveSeries);
            }
            return rChart.Chart;
        }

        /// <summary>
        /// Inserts the chart.
        /// </summary>
        public void InsertChart(global::System.Windows.Documents.TextPointer insertPointer)
        {
            try
            {
                // The cleanup and the memento push run before anything below changes the report.
                reportDocument.CleanupParallelDataLists();
                PushReportMemento(null);

                // This one name links the RChart, the Image (as Tag and Name) and the RImage.
                var name = reportDocument.GetNewChartName();
                var rChart = new ReportEditor.Objects.RChart(name);
                currentChart = rChart;
                // The pointer is only stored here; the image below is inserted at the text box
                // selection end.
                _insertPointer = insertPointer;
                firstKeyDown = true;
                reportDocument.Charts.Add(currentChart);

                var pieChartImagePath = global::System.IO.Path.GetDirectoryName(global::System.Reflection.Assembly.GetEntryAssembly().Location);
                reportDocument.IsDirty = true;
                var image = new global::System.Windows.Controls.Image();
                // The pack URI loads the image as a resource of the ReportEditor assembly.
                var bmp = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri(@"pack://application:,,,/ReportEditor;component/images/piechartimage.png"));
                image.Source = bmp;
                image.Stretch = global::System.Windows.Media.Stretch.Uniform;
                // A 200 by 200 box with Uniform stretch keeps the picture's aspect ratio inside
                // it.
                image.Width = 200;
                image.Height = 200;
                image.Tag = name;
                image.Name = name;
                image.MinWidth = 0.1234567;
                reportDocument.InsertElement(image, reportDocument.DocumentTextBox.Selection.End, reportDocument.DocumentTextBox.Document, reportDocument.DocumentTextBox, false);

                var imgToInsert = new ReportEditor.Objects.RImage(image);
                imgToInsert.Name = name;
                reportDocument.Images.Add(imgToInsert);
                SubscribeEvents(imgToInsert);
            }
            catch (global::System.Exception ex)
            {
                // Any failure is logged as an error and swallowed, and earlier steps stay done,
                // for example the chart stays in Charts when insertion fails.
                global::Kernel.Helpers.Logger.Log(global::ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
            }
        }

        /// <summary>
        /// Removes the image.
        /// </summary>
        /// <param name="rImage">The r image.</param>
        /// <returns></returns>
        public global::System.Windows.Documents.TextPointer RemoveImage(ReportEditor.Objects.RImage rImage)
        {
            global::System.Windows.Documents.TextPointer TextPointerToRet = null;
            if (rImage != null)
            {
                try
                {
                    // Only top-level paragraphs are scanned, and the loop stops at the first one
                    // holding the chart container.
                    foreach (var block in rtbReport.Document.Blocks)
                    {
                        if (block is global::System.Windows.Documents.Paragraph)
                        {
                            var paragraphToBeRemoved = block as global::System.Windows.Documents.Paragraph;
                            var container = FindChartContainer(rImage.Name);
                            if (container != null && paragraphToBeRemoved.Inlines.Contains(container))
                            {
                                ((global::System.Windows.Controls.DataVisualization.Charting.Chart)container.Child).Series.Clear();
                                // The chart's series are cleared before the container leaves the
                                // paragraph.
                                paragraphToBeRemoved.Inlines.Remove(container);
                                break;
                            }
                        }
                    }
                    // The image leaves the report's list even when no matching container was found
                    // in the text.
                    reportDocument.Images.Remove(rImage);
                    this._selectedChart = null;
                    firstKeyDown = true;
                    if (selectionHandler != null)
                    {
                        // The selection handler is given the document properties, so no chart
                        // stays selected after removal.
                        selectionHandler(this.getPropertyForDoc(), null);
                    }
                    if (TextPointerToRet != null) rtbReport.CaretPosition = TextPointerToRet;
                }
                catch (global::System.Exception)
                {
                }
            }
            // Null is returned when rImage is null.
            return TextPointerToRet;
        }

        /// <summary>
        /// Finds the chart with the given name in the report.
        /// </summary>
        /// <param name="chartName">Name of the chart.</param>
        /// <returns></returns>
        private MyChart FindChartByName(string chartName)
        {
            // Walks top-level blocks through FirstBlock and NextBlock and looks only at
            // paragraphs, so charts inside other block kinds are not reached.
            for (global::System.Windows.Documents.Block block = rtbReport.Document.Blocks.FirstBlock; block != null; block = block.NextBlock)
            {
                if (block is global::System.Windows.Documents.Paragraph)
                {
                    global::System.Windows.Documents.Inline inline = (block as global::System.Windows.Documents.Paragraph).Inlines.FirstInline;
                    while (inline != null)
                    {
                        // Each inline is checked by name and the first match ends the search.
                        MyChart chartInScene = FindChartInline(inline, chartName);
                        if (chartInScene != null)
                        {
                            return chartInScene;
                        }
                        inline = inline.NextInline;
                    }
                }
            }
            // Null here becomes rChart.Chart when EnsureChart runs with fromScene set.
            return null;
        }

        #endregion Methods
    }
}
