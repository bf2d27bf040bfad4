namespace Suite
{
    /// <summary>
    /// The delegates Main's fields and the resources monitor name and no file declared (Main.xaml.cs, Main.Ribbon.cs,
    /// Dialogs/resourcesmonitor.2.xaml.cs), with the signatures of the methods handed to them.
    /// </summary>
    public partial class Main
    {
        /// <summary>A watched document changed on disk (its full path).</summary>
        protected delegate void ViewDocChangedDelegate(string fullPath);

        /// <summary>A watched document was deleted on disk (its full path).</summary>
        protected delegate void ViewDocDeletedDelegate(string fullPath);

        /// <summary>The CPU use and the memory and disk occupation the resources monitor shows.</summary>
        public delegate void SystemResourcesChangedDelegate(float cpuUsage, decimal memoryOccupied, decimal memoryProject, decimal memoryInstall);
    }
}
