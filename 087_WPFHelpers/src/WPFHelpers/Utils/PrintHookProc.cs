namespace WPFHelpers.Utils
{
    /// <summary>
    /// The PRINTHOOKPROC of the Windows print dialog (PrintDlg's lpfnPrintHook).
    /// </summary>
    public delegate nint PrintHookProc(nint hdlg, uint uiMsg, nint wParam, nint lParam);
}
