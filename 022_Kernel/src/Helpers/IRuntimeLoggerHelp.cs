namespace Kernel.Helpers
{
    /// <summary>
    /// An object whose logic can fail at run time and that tells the runtime log where it is: the
    /// element it belongs to and its own name.
    /// </summary>
    public interface IRuntimeLoggerHelp
    {
        string ParentName { get; }

        string ItemName { get; }
    }
}
