namespace Bootstrap2
{
    /// <summary>
    /// The module start that StaticInitTrigger calls; it is the bootstrap helper's start under
    /// the name the trigger uses.
    /// </summary>
    internal static class ModuleInitializer
    {
        internal static void Initialize()
        {
            Bootstrap.BootstrapHelper.Initialize();
        }
    }
}
