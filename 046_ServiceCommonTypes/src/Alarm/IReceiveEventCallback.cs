using System.ServiceModel;

namespace ServiceCommonTypes.Alarm
{
    /// <summary>
    /// Callback contract for alarm events. Every operation is one-way, so the sender gets no reply
    /// and no fault back, and a failing client cannot block the caller. SendResult takes object, so
    /// EventItemSCT is declared as a known type for serialization.
    /// </summary>
    public interface IReceiveEventCallback
    {
        /// <summary>
        /// Metoda koja gadja klienta i salje mu rezultat.
        /// </summary>
        /// <param name="eventItem">The result.</param>
        [OperationContract(Name = "SendResult", IsOneWay = true)]
        [ServiceKnownType(typeof(EventItemSCT))]
        void SendResult(object eventItem);

        /// <summary>
        /// Metoda koja registruje klienta
        /// </summary>
        /// <param name="handler">Callback handler</param>
        [OperationContract(Name = "RegisterOnReceiveEventCallback", IsOneWay = true)]
        void RegisterOnReceiveEventCallback(ReceiveEventCallbackHandler handler);

        /// <summary>
        /// Metoda koja vrsi deregistraciju klienta.
        /// </summary>
        /// <param name="handler">Callback handler</param>
        [OperationContract(Name = "UnregisterOnReceiveEventCallback", IsOneWay = true)]
        void UnregisterOnReceiveEventCallback(ReceiveEventCallbackHandler handler);
    }
}
