namespace ReportEditor
{
    // The report's settings, written from their callers (ReportDocument, ReportView, ReportUtil; 066
    // RepEngine, 033 ReportsService). The view's combos show them by index (OutputToIndexConverter and its
    // twins give the number), so the values a user picks come first.

    /// <summary>
    /// Where a report goes: on screen, to a printer or to a file (its extension gives the format); the
    /// others are set by the program while it builds or saves a report.
    /// </summary>
    public enum eReportOutput
    {
        Screen,
        Printer,
        File,
        Preview_Html,
        PDF,
        SAVE_PDF,
        DOCUMENT,
        OUTPUT_VOID
    }

    public enum eReportOrientation
    {
        Portrait,
        Landscape
    }

    public enum eReportPageSize
    {
        A4,
        Letter,
        /// <summary>The Letter size under its Spanish name (066 RepEngine reads it).</summary>
        Carta = Letter
    }

    /// <summary>
    /// The view's check that the document changed (ReportView.ScheduleDirtyCheck).
    /// </summary>
    public delegate void DirtyCallback();
}
