namespace Kernel.Helpers
{
    public static partial class Constants
    {
        /// <summary>
        /// Whether the script and query editors offer their completion lists as the user types
        /// (DataGridQueryDlg, ScriptRuleEditor, ReportView, ...); they return at once when it is off.
        /// </summary>
        public static bool CanUseAutocomplete = true;
    }
}
