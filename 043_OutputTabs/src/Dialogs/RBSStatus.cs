namespace OutputTabs.Dialogs
{
    /// <summary>
    /// The statuses of the rule-based-system documents that the Log pane's rule filter (RbsLoggerFilterDlg) tells
    /// apart, with the numbers RBSDocument.Status holds as the studio creates the documents
    /// (StudioTreeView.10.xaml.cs): a rule set stores 0, its facts 1, its assertions 7, its rules 2 (8 as flowcharts).
    /// A rule set is the group the runtime's rule log is filtered by (RuntimeHelper: the first folder of a document's
    /// name); facts and assertions are not listed.
    /// </summary>
    public static class RBSStatus
    {
        public const int DRIVER_SYSTEM = 0;
        public const int BASIC = 1;
        public const int THRJ = 7;
    }
}
