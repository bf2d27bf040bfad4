namespace ConfigSuite.StartupScreen
{
    public partial class StartupScreen
    {
        /// <summary>
        /// Called when the list of screens the project can start with has changed.
        /// </summary>
        public delegate void Refresh();
    }
}
