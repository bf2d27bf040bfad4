namespace AlarmsEditor.DockableWindows
{
    public partial class AlarmsDock
    {
        /// <summary>
        /// Handler of GotFocusEvent; the sender is the AlarmView of the dock that got the focus.
        /// </summary>
        public delegate void GotFocusHandler(object sender);
    }
}
