/*
 * Dispatches menu command strings to editing actions on the report's rich text box: text
 * formatting, font colour, lists, alignment, inserting and removing images, data grids, tables and
 * charts, undo/redo, and save handling. CheckDropContainer runs before every command, and an
 * unrecognised string passes through the switch without further effect. Formatting, colour, list
 * and alignment branches call PushReportMemento before changing the selection, and most changing
 * branches then set reportDocument.IsDirty. The remove branches for data grids and tables return
 * early, leaving the dirty flag alone, when nothing is selected.
 */
using System;
using System.ComponentModel;
using System.Linq;
using WPFHelpers.Controls.ColorPicker;
using WPFHelpers.MockHelper;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel;
using Kernel.Helpers;
using ReportEditor.Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Media;

namespace ReportEditor
{
    /// <summary>
    /// Interaktionslogik für ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        #region Interfaceimpl. - void MenuCommand(string cmd)

        public void MenuCommand(string cmd)
        {
            CheckDropContainer();

            switch (cmd)
            {
                case "SetBold":
                    // The memento and dirty flag are recorded only when the selection has text, so
                    // toggling with just a caret adds no undo step and does not mark the document
                    // changed.
                    if (!string.IsNullOrEmpty(rtbReport.Selection.Text))
                    {
                        PushReportMemento();
                        reportDocument.IsDirty = true;
                    }
                    // Focus is put on the rich text box before the command so the toggle acts on
                    // its selection, and again afterwards so editing continues there after the
                    // menu click.
                    rtbReport.Focus();
                    EditingCommands.ToggleBold.Execute(null, rtbReport);
                    rtbReport.Focus();
                    break;
                case "SetUnderline":
                    if (!string.IsNullOrEmpty(rtbReport.Selection.Text))
                    {
                        PushReportMemento();
                        reportDocument.IsDirty = true;
                    }
                    rtbReport.Focus();
                    EditingCommands.ToggleUnderline.Execute(null, rtbReport);
                    rtbReport.Focus();
                    break;
                case "SetItalic":
                    if (!string.IsNullOrEmpty(rtbReport.Selection.Text))
                    {
                        PushReportMemento();
                        reportDocument.IsDirty = true;
                    }
                    rtbReport.Focus();
                    EditingCommands.ToggleItalic.Execute(null, rtbReport);
                    rtbReport.Focus();
                    break;
                case "SetColor":
                    {
                        // The memento here and the dirty flag set below are applied whether or not
                        // the dialog is cancelled.
                        PushReportMemento();
                        var dlg = new CustomColorDialog();
                        // Custom colours are loaded from project settings and, on confirmation,
                        // written back, so colours defined in one dialog appear in the next.
                        dlg.CustomColors = ProjectSettingsHandler.IntRGBList.ToArray();
                        // The UI culture is set to the application's culture before the dialog is
                        // shown.
                        Thread.CurrentThread.CurrentUICulture = InternationalizationHelper.GetCulture();
                        Mock.notification.colorDlgWF = dlg;
                        // Any dialog result other than Cancel applies the chosen colour.
                        if (Mock.notification.ColorWFShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                        {
                            ProjectSettingsHandler.IntRGBList = dlg.CustomColors.ToList();
                            rtbReport.Focus();

                            var doc = (ReportDocument) Document;
                            var col = dlg.Color;
                            // The dialog's ARGB colour is copied channel by channel into a WPF
                            // brush, kept as the document's FontColor and then applied as the
                            // selection's foreground.
                            doc.FontColor = new SolidColorBrush(Color.FromArgb(col.A, col.R, col.G, col.B));
                            rtbReport.Selection.ApplyPropertyValue(TextElement.ForegroundProperty,
                                ((ReportDocument) Document).FontColor);
                        }

                        reportDocument.IsDirty = true;
                        rtbReport.Focus();
                        break;
                    }
                case "InsertReportImage":
                    InsertImage();
                    break;
                case "SetBullets":
                    PushReportMemento();
                    reportDocument.IsDirty = true;
                    // isFiltering is cleared while the list style is applied and set to true
                    // afterwards, whatever its value was before.
                    isFiltering = false;
                    ApplyListStyle(TextMarkerStyle.Disc);
                    isFiltering = true;
                    break;
                case "SetNumbering":
                    PushReportMemento();
                    reportDocument.IsDirty = true;
                    isFiltering = false;
                    ApplyListStyle(TextMarkerStyle.Decimal);
                    isFiltering = true;
                    break;
                case "ContinueRestartNumbering":
                    // This command only records a memento; no change to the document is made here.
                    PushReportMemento();
                    break;
                case "InsertDataGrid":
                    InsertDataGrid(rtbReport.Selection.Start, null, true);
                    reportDocument.IsDirty = true;
                    break;
                case "InsertTable":
                    // ScheduleDirtyCheck is registered through HandleDocPropertyAdded before the
                    // table is inserted at the selection start.
                    HandleDocPropertyAdded(new DirtyCallback(ScheduleDirtyCheck));
                    InsertTable(rtbReport.Selection.Start, null);
                    reportDocument.IsDirty = true;
                    break;
                case "InsertChart":
                    InsertChart(rtbReport.Selection.Start);
                    reportDocument.IsDirty = true;
                    break;
                case "RemoveReportImage":
                    RemoveImage();
                    break;
                case "RemoveDataGrid":
                    // Returns without marking the document dirty when no data grid is selected;
                    // RemoveTable below does the same for tables.
                    if (_selectedDataGrid == null)
                        return;
                    RemoveDataGrid();
                    reportDocument.IsDirty = true;
                    break;
                case "RemoveTable":
                    if (_selectedTable == null)
                        return;
                    RemoveTableEx();
                    reportDocument.IsDirty = true;
                    break;
                case "RemoveChart":
                    RemoveChart();
                    // When the charts list is empty after RemoveChart(), it is refilled with the
                    // charts found in the current selection; if that is empty too, nothing more
                    // happens.
                    if (charts.Count == 0)
                        charts = reportDocument.GetChart(rtbReport.Selection).Keys.ToList();
                    if (charts.Count == 0)
                        return;

                    // The removals are wrapped in one compound undo step, so a single Undo
                    // restores all charts removed here.
                    undoManager.BeginCompoundDo();
                    foreach (var chart in charts)
                    {
                        var entry = new ChartEntry();
                        entry.Chart = chart;
                        // Each chart is looked up by name in the document's chart list, and the
                        // match becomes the selected chart passed to RemoveChart.
                        _selectedChart = reportDocument.Charts.FirstOrDefault(entry.MatchesChartName);
                        RemoveChart(_selectedChart);
                    }
                    undoManager.EndCompoundDo();

                    // The selection is cleared so no removed chart stays referenced as selected.
                    _selectedChart = null;
                    reportDocument.IsDirty = true;
                    break;
                case "Undo":
                    // Handlers are released before undoing only when an autoCompleteBox exists;
                    // Redo does not do this.
                    if (autoCompleteBox != null)
                        ReleaseHandlers();
                    Undo();
                    ReSelectAfterMementoAction();
                    break;
                case "Redo":
                    Redo();
                    ReSelectAfterMementoAction();
                    break;
                case "AlignLeft":
                    PushReportMemento();
                    EditingCommands.AlignLeft.Execute(null, rtbReport);
                    reportDocument.IsDirty = true;
                    rtbReport.Focus();
                    break;
                case "AlignRight":
                    PushReportMemento();
                    EditingCommands.AlignRight.Execute(null, rtbReport);
                    reportDocument.IsDirty = true;
                    rtbReport.Focus();
                    break;
                case "AlignCenter":
                    PushReportMemento();
                    EditingCommands.AlignCenter.Execute(null, rtbReport);
                    reportDocument.IsDirty = true;
                    rtbReport.Focus();
                    break;
                case "Save":
                case "SaveAll":
                    {
                        // result is the user's decision on 'Save file ?'
                        var result = ((ReportDocument)Document).SaveCancel;
                        // Undo history is dropped when SaveCancel is false; the isDirty field is
                        // set to true in either case.
                        if (!result)
                            undoManager.Clear();
                        isDirty = true;
                        break;
                    }
            }
        }
        #endregion
    }
}
