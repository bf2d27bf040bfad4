/// <summary>
/// The start that StartupTrigger calls; it is the flag holder's start under the name the trigger
/// uses.
/// </summary>
internal static class Startup
{
    internal static void Initialize()
    {
        NoOpHelpers.FlagHolder.DoNothing();
    }
}
