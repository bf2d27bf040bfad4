namespace FunctionLibrary
{
    /// <summary>
    /// Handler of the validation progress events of FunctionLibraryManager and FunctionLibraryView (the
    /// studio's progress bar): the document being validated, its number of functions, and true when the
    /// validation of the user functions has ended.
    /// </summary>
    public delegate void UpdateValidatingProgressBarHandler(string documentName, int count, bool ended);
}

namespace FunctionLibrary.DockableWindows
{
    public partial class FunctionLibraryDock
    {
        /// <summary>
        /// Handler of GotFocusEvent; the sender is the FunctionLibraryView of the dock that got the focus.
        /// </summary>
        public delegate void GotFocusHandler(FunctionLibraryView view);
    }
}
