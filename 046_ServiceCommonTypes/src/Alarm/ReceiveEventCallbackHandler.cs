namespace ServiceCommonTypes.Alarm
{
    /// <summary>
    /// Handler that receives each event item sent to the callback.
    /// </summary>
    /// <param name="eventItem">The event item.</param>
    public delegate void ReceiveEventCallbackHandler(object eventItem);
}
