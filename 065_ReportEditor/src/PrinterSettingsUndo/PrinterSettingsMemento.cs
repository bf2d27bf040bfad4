/*
 * Provides undo and redo for a report's printer setup. The constructor snapshots the two raw
 * printer buffers of a ReportPrinterSettings, along with the document and the view. Restore first
 * snapshots the current buffers into a new memento, then writes the stored buffers into the
 * document's RPrinterSettings. It then reloads them into a PrinterSettings object and resets the
 * view's page width from the restored paper size and orientation.
 */
using System.Collections;
using System.Drawing.Printing;
using Commands;
using Memento;
using ReportEditor;

namespace PrinterSettingsUndo
{
    class PrinterSettingsMemento : MementoBase
    {
        object _oldData;
        object _reportPrinterSettings;
        object _reportView;
        object _printerSettings;
        object _oldTable;
        object _interopReport;

        // store the ReportPrinterSettings for an undo/redo if the printer settings are changed
        public PrinterSettingsMemento(ReportDocument oldData, ReportPrinterSettings reportPrinterSettings, ReportView reportView)
        {
            _oldData = oldData;
            PrinterSettings printerSettings = new PrinterSettings();
            reportPrinterSettings.GetPrinterSettings(ref printerSettings);

            _printerSettings = printerSettings;
            // _oldTable holds buffer_devNames and _interopReport holds buffer_devMode, and Restore
            // writes them back in that pairing.
            _oldTable = reportPrinterSettings.buffer_devNames;
            _interopReport = reportPrinterSettings.buffer_devMode;
            _reportView = reportView;
            _reportPrinterSettings = reportPrinterSettings;
        }

        public override IMemento<ArrayList> Restore(ArrayList restoreArray)
        {
            // This memento is built before the buffers are overwritten, so it holds the setup in
            // force now and can reverse this restore.
            PrinterSettingsMemento newUndoRedo = new PrinterSettingsMemento((ReportDocument)_oldData, ((ReportDocument)_oldData).RPrinterSettings, (ReportView)_reportView);

            ((ReportDocument)_oldData).RPrinterSettings.buffer_devNames = (byte[])_oldTable;
            ((ReportDocument)_oldData).RPrinterSettings.buffer_devMode = (byte[])_interopReport;
            // devMode is read back from the restored buffers, so the page width below follows the
            // restored setup.
            PrinterSettings restoredSettings = new PrinterSettings();
            ((ReportPrinterSettings)_reportPrinterSettings).GetPrinterSettings(ref restoredSettings);

            // A paper size of 1 selects Letter and any other value keeps A4.
            eReportPageSize pageSize = eReportPageSize.A4;
            if (((ReportPrinterSettings)_reportPrinterSettings).devMode.dmPaperSize == 1)
            {
                pageSize = eReportPageSize.Letter;
            }

            // An orientation of 2 selects Landscape and any other value keeps Portrait, e.g. paper
            // size 1 with orientation 2 gives a Letter Landscape page width.
            var orientation = eReportOrientation.Portrait;
            if (((ReportPrinterSettings)_reportPrinterSettings).devMode.dmOrientation == 2)
            {
                orientation = eReportOrientation.Landscape;
            }

            ((ReportView)_reportView).SetPageWidth(orientation, pageSize);

            return newUndoRedo;
        }
    }
}
