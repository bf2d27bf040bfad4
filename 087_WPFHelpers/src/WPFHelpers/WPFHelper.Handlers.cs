namespace WPFHelpers
{
    /// <summary>
    /// Handler of WPFHelper.FocusTagPickerEvent: moves the focus to the tag picker.
    /// </summary>
    public delegate void FocusTagPicker();

    /// <summary>
    /// Handler of WPFHelper.OpenNewView: opens the view of the given path.
    /// </summary>
    public delegate void OpenNewViewHandler(string path);
}
