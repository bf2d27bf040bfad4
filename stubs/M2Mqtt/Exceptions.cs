// Stand-in for uPLibrary.Networking.M2Mqtt.Exceptions of the M2Mqtt client library: the client
// error that MqttClient reports through its MqttError event, with the reason as a code.
using System;

namespace uPLibrary.Networking.M2Mqtt.Exceptions
{
    public enum MqttClientErrorCode
    {
        /// <summary>The operation was asked while the client had no connection to the broker.</summary>
        NotConnected,

        /// <summary>The broker did not answer within the time allowed.</summary>
        Timeout
    }

    public class MqttClientException : Exception
    {
        public MqttClientException(MqttClientErrorCode errorCode, Exception inner = null)
            : base(errorCode.ToString(), inner)
        {
            ErrorCode = errorCode;
        }

        public MqttClientErrorCode ErrorCode { get; }
    }
}
