/*
 * Reacts to changes on report objects and runs undo and redo for the report view.
 * ProcessPropertyChanged reapplies page setup for layout properties, swaps a chart's preview
 * bitmap and marks the document dirty. OnPropertyChanging pushes a report memento before a change
 * goes through. Undo and Redo raise inUndoRedo around the manager call so that restoring state
 * pushes no new mementos. They then re-insert the Runs kept in the document's Tag dictionary at
 * their stored character offsets and refresh the charts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using WPFHelpers.Controls;

using WPFHelpers;
using Editors;
using System.Windows.Documents.Serialization;
using System.Windows.Threading;
using ReportEditor.Objects;
using Microsoft.Win32;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged
    {
        /// <summary>
        /// Output, Orientation and PageSize reapply page setup. Any RChart sender with an image of
        /// the same name gets its preview updated, whatever property changed. All remaining names
        /// except the listed ones then mark the document dirty.
        /// </summary>
        public void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Output") { ApplyPageSetup(); }
            if (e.PropertyName == "Orientation") { ApplyPageSetup(); }
            if (e.PropertyName == "PageSize") { ApplyPageSetup(); }

            RChart oRChart = sender as RChart;
            if (oRChart != null)
            {
                Image oImage = reportDocument.GetImageByName(oRChart.Name);
                if (oImage != null && oRChart.Config.ChartType != null)
                {
                    // Indexes 0 to 5 each pick a bundled preview image. Any other index leaves the
                    // current Source in place, though the size is still synced.
                    switch (oRChart.Config.ChartType.SelectedIndex)
                    {
                        case 0:
                            oImage.Source = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/columnchartimage.png"));
                            break;
                        case 1:
                            oImage.Source = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/piechartimage.png"));
                            break;
                        case 2:
                            oImage.Source = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/areachartimage.png"));
                            break;
                        case 3:
                            oImage.Source = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/barchartimage.png"));
                            break;
                        case 4:
                            oImage.Source = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/scatterchartimage.png"));
                            break;
                        case 5:
                            oImage.Source = new BitmapImage(new Uri("pack://application:,,,/ReportEditor;component/images/linechartimage.png"));
                            break;
                    }
                    // Fill makes the bitmap take the chart's width and height exactly, even if
                    // that distorts its aspect ratio.
                    oImage.Stretch = Stretch.Fill;

                    if (oImage.Width != oRChart.Size._Width) { oImage.Width = oRChart.Size._Width; }
                    if (oImage.Height != oRChart.Size._Height) { oImage.Height = oRChart.Size._Height; }
                }
            }

            // These names cover selection, visibility, dirty state and file identity. Returning
            // here keeps them from flagging the document as changed.
            if (e.PropertyName == "SelectedSerie") return;
            if (e.PropertyName == "SerieVisibility") return;
            if (e.PropertyName == "PieVisibility") return;
            if (e.PropertyName == "ColorVisibility") return;
            if (e.PropertyName == "IsDirty") return;
            if (e.PropertyName == "Name") return;
            if (e.PropertyName == "Path") return;
            if (e.PropertyName == "FullName") return;
            if (e.PropertyName == "RelativeFolder") return;
            if (e.PropertyName == "Folder") return;

            reportDocument.IsDirty = true;
        }

        /// <summary>
        /// Passes straight through to the undo manager's compound begin call.
        /// ReportView_EndCompoundDo is its counterpart.
        /// </summary>
        public void ReportView_BeginCompoundDo()
        {
            this.undoManager.BeginCompoundDo();
        }

        public void ReportView_EndCompoundDo()
        {
            this.undoManager.EndCompoundDo();
        }

        #region Undo / Redo

        /// <summary>
        /// Runs before a change, so the memento holds the state as it was before the edit.
        /// </summary>
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (inUndoRedo) return;

            //Don't push to the UndoRedo Manager while doing a Memento collection cleanup
            if (reportDocument.isCleaningParallelLists) return;

            // A chart or image that is replaying its own undo state is skipped, just as this view
            // skips itself during Undo and Redo.
            if (sender is RChart)
            {
                if ((sender as RChart).InUndoRedo) return;
            }
            if (sender is RImage)
            {
                if ((sender as RImage).InUndoRedo) return;
            }

            PushReportMemento(null);
        }

        public void Undo()
        {
            // The parallel data lists are cleaned both before and after the operation. Mementos
            // are not pushed while cleanup runs.
            reportDocument.CleanupParallelDataLists();
            this.inUndoRedo = true;

            if (this.undoManager.CanUndo)
            {
                this.undoManager.Undo();
                this.undoManager.ClearIsDirty(reportDocument);

                // Once nothing is left to undo, firstKeyDown goes back to true.
                if (!this.undoManager.CanUndo)
                {
                    firstKeyDown = true;
                }

                //hashtable to store positions of the Runs
                Dictionary<Run, int> ColLocal;

                //rebuild Safe Contexts
                if (reportDocument.DocumentTextBox.Document.Tag is Dictionary<Run, int>)
                {
                    ColLocal = reportDocument.DocumentTextBox.Document.Tag as Dictionary<Run, int>;
                    // Each stored int is a symbol offset from ContentStart. For a value of 12, the
                    // symbol between offsets 12 and 13 is cleared, and the Run is inserted at
                    // offset 12.
                    foreach (KeyValuePair<Run, int> oPair in ColLocal)
                    {
                        TextPointer oPosition = new TextRange(
                           reportDocument.DocumentTextBox.Document.ContentStart,
                           reportDocument.DocumentTextBox.Document.ContentEnd).Start.GetPositionAtOffset(oPair.Value, LogicalDirection.Forward);

                        // clear up leftover marker
                        new TextRange(oPosition, new TextRange(
                           reportDocument.DocumentTextBox.Document.ContentStart,
                           reportDocument.DocumentTextBox.Document.ContentEnd).Start.GetPositionAtOffset(oPair.Value + 1, LogicalDirection.Forward)).Text = "";

                        reportDocument.InsertElement(oPair.Key, oPosition, reportDocument.DocumentTextBox.Document, null, false);
                    }
                }

                //refresh Safe Contexts
                reportDocument.DocumentTextBox.UpdateLayout();
            }
            else
            {
                // With nothing to undo, the document goes back to clean.
                reportDocument.IsDirty = false;
            }

            RefreshCharts();
            // The flag is cleared before the final cleanup. From then on, OnPropertyChanging is
            // held back only by isCleaningParallelLists.
            this.inUndoRedo = false;
            reportDocument.CleanupParallelDataLists();
        }

        public void Redo()
        {
            reportDocument.CleanupParallelDataLists();
            this.inUndoRedo = true;

            if (this.undoManager.CanRedo)
            {
                this.undoManager.Redo();
                // Any redo leaves the document dirty, unlike Undo, which asks the manager to clear
                // the dirty state.
                reportDocument.IsDirty = true;

                //hashtable to store positions of the Runs
                Dictionary<Run, int> ColLocal;

                //rebuild Safe Contexts
                if (reportDocument.DocumentTextBox.Document.Tag is Dictionary<Run, int>)
                {
                    ColLocal = reportDocument.DocumentTextBox.Document.Tag as Dictionary<Run, int>;
                    foreach (KeyValuePair<Run, int> oPair in ColLocal)
                    {
                        // Unlike Undo, no marker symbol is removed before the Run is re-inserted.
                        TextPointer oPosition = new TextRange(
                           reportDocument.DocumentTextBox.Document.ContentStart,
                           reportDocument.DocumentTextBox.Document.ContentEnd).Start.GetPositionAtOffset(oPair.Value, LogicalDirection.Forward);
                        reportDocument.InsertElement(oPair.Key, oPosition, reportDocument.DocumentTextBox.Document, null, false);
                    }

                    //refresh Safe Contexts
                    reportDocument.DocumentTextBox.UpdateLayout();
                }
            }

            RefreshCharts();
            this.inUndoRedo = false;
            reportDocument.CleanupParallelDataLists();
        }

        #endregion
        private void RecordFilePathChange()
        {
            // Records the path text box's position in controlList and the current file name.
            // IndexOf gives -1 if the box is not in the list.
            FilePathChange oMemento = new FilePathChange(controlList.IndexOf(m_oPhiTextBoxFilePath), reportDocument.FileName.ToString());
            SaveMemento(oMemento);
        }

        private void RecordControlState()
        {
            // Stores BControl's index in controlList together with the document's current Enable
            // value.
            ControlStateChange oMemento = new ControlStateChange(controlList.IndexOf(BControl), reportDocument.Enable);
            SaveMemento(oMemento);
        }
    }
}
