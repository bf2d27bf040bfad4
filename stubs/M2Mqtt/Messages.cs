// Stand-in for the message classes of the M2Mqtt client library (uPLibrary.Networking.M2Mqtt.Messages):
// the messages and event arguments that MqttClient hands to its events. Type is the MQTT control
// packet type of the message (3 publish, 8 subscribe, 10 unsubscribe).
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public abstract class MqttMsgBase
    {
        internal const byte MQTT_MSG_PUBLISH_TYPE = 0x03;
        internal const byte MQTT_MSG_SUBSCRIBE_TYPE = 0x08;
        internal const byte MQTT_MSG_UNSUBSCRIBE_TYPE = 0x0A;

        public byte Type { get; protected set; }

        public ushort MessageId { get; set; }
    }

    public class MqttMsgPublish : MqttMsgBase
    {
        public MqttMsgPublish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            Type = MQTT_MSG_PUBLISH_TYPE;
            Topic = topic;
            Message = message;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; }

        public byte[] Message { get; }

        public byte QosLevel { get; }

        public bool Retain { get; }
    }

    public class MqttMsgSubscribe : MqttMsgBase
    {
        public MqttMsgSubscribe(string[] topics, byte[] qosLevels)
        {
            Type = MQTT_MSG_SUBSCRIBE_TYPE;
            Topics = topics;
            QoSLevels = qosLevels;
        }

        public string[] Topics { get; }

        public byte[] QoSLevels { get; }
    }

    public class MqttMsgUnsubscribe : MqttMsgBase
    {
        public MqttMsgUnsubscribe(string[] topics)
        {
            Type = MQTT_MSG_UNSUBSCRIBE_TYPE;
            Topics = topics;
        }

        public string[] Topics { get; }
    }

    /// <summary>
    /// Raised when a message arrives on a subscribed topic.
    /// </summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message, bool dupFlag, byte qosLevel, bool retain)
        {
            Topic = topic;
            Message = message;
            DupFlag = dupFlag;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; }

        public byte[] Message { get; }

        public bool DupFlag { get; }

        public byte QosLevel { get; }

        public bool Retain { get; }
    }

    /// <summary>
    /// Raised when a published message has been handed over: for QoS 1 and 2 once the broker has
    /// acknowledged it.
    /// </summary>
    public class MqttMsgPublishedEventArgs : EventArgs
    {
        public MqttMsgPublishedEventArgs(ushort messageId, bool isPublished)
        {
            MessageId = messageId;
            IsPublished = isPublished;
        }

        public ushort MessageId { get; }

        public bool IsPublished { get; }
    }
}
