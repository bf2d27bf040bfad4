using Kernel.Messages;

namespace OutputTabs
{
    // The delegates of the panes' events, as their raisers call them and the studio's handlers take them.

    /// <summary>A message of the Output pane chosen to be shown in its editor (OutputWindow.HighLightErrorEvent).</summary>
    public delegate void MsgHandler(MessageData msgData);

    /// <summary>The output or the runtime log was paused or resumed (OutputWindow/LogWindow.PauseChangedEvent).</summary>
    public delegate void PauseChanged();

    /// <summary>The runtime logger's settings changed in the Log pane (LogWindow.UpdateRuntimeLoggerEvent).</summary>
    public delegate void UpdateRuntimeLoggerDelegate();
}
