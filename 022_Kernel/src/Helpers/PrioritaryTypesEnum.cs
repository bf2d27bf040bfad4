namespace Kernel.Helpers
{
    /// <summary>
    /// Written from its callers (033 MasterListenerService.4 and .5): the kinds of the files a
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
