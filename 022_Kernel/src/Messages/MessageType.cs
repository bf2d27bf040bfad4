namespace Kernel.Messages
{
    /// <summary>
    /// Pane a <see cref="MessageData"/> goes to (Kernel.Helpers.Logger hands it on by this type).
    /// </summary>
    public enum MessageType
    {
        OutputMessage,
        Build,
        BuildOutput,
        FindTag,
        FindAllRef,
        RunTime,
        RuntimeLog,
        Error,
        Command
    }
}
