namespace Kernel.Tag
{
    /// <summary>
    /// The names of the system tags the runtime (004) reads by name (TagManager.GetSystemTag(x.ToString())).
    /// </summary>
    public enum eSystemTag
    {
        ActiveMachine,
        MachineName,
        MachineIP,
        ActivatedTime,
        RedundancyActivated,
        RedundancyActivatedTime
    }
}
