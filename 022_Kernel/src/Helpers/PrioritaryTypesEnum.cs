namespace Kernel.Helpers
{
    /// <summary>
    /// Written from its callers (033 MasterListenerService.SyncAndHistory.cs and .FilesAndProject.cs): the kinds of the files a
    /// redundancy partner synchronises. The callers name the first two in both forms.
    /// </summary>
    public enum PrioritaryTypesEnum
    {
        Alarm,
        Event,
        History,
        Alarms = Alarm,
        Events = Event
    }
}
