// Stand-in for uPLibrary.Networking.M2Mqtt.MqttClient of the M2Mqtt client library (not served by
// NuGet): the constructors, Connect, Publish, Subscribe, Unsubscribe, Disconnect, Close and the
// events the MQTT driver uses, handed on to an MQTTnet client. Connect blocks until the broker
// answers; Publish returns a message id at once and raises MqttMsgPublished when the broker has
// taken the message; failures of publish, subscribe and unsubscribe come through MqttError.
using System;
using System.Buffers;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Exceptions;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Exceptions;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public enum MqttSslProtocols
    {
        TLSv1_2
    }

    public delegate void MqttErrorEventHandler(MqttMsgBase message, Exception e);

    public class MqttClient
    {
        public const byte CONN_ACCEPTED = 0x00;

        private readonly string brokerHostName;
        private readonly int brokerPort;
        private readonly bool secure;
        private readonly X509Certificate caCert;
        private readonly X509Certificate clientCert;
        private readonly MqttSslProtocols sslProtocol;
        private readonly bool validateBrokerCertificate;
        private readonly IMqttClient client;
        private int lastMessageId;

        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;

        public event EventHandler<MqttMsgPublishedEventArgs> MqttMsgPublished;

        public event MqttErrorEventHandler MqttError;

        public MqttClient(string brokerHostName, int brokerPort)
            : this(brokerHostName, brokerPort, false, null, null, MqttSslProtocols.TLSv1_2, true)
        {
        }

        /// <summary>
        /// A secure client talks TLS; caCert, when given, is the authority the broker's certificate
        /// must chain to, clientCert is presented to the broker. With validateBrokerCertificate
        /// false the broker's certificate is taken as it is.
        /// </summary>
        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert, X509Certificate clientCert, MqttSslProtocols sslProtocol, bool validateBrokerCertificate)
        {
            this.brokerHostName = brokerHostName;
            this.brokerPort = brokerPort;
            this.secure = secure;
            this.caCert = caCert;
            this.clientCert = clientCert;
            this.sslProtocol = sslProtocol;
            this.validateBrokerCertificate = validateBrokerCertificate;

            client = new MqttClientFactory().CreateMqttClient();
            client.ApplicationMessageReceivedAsync += OnApplicationMessageReceived;
        }

        public bool IsConnected
        {
            get { return client.IsConnected; }
        }

        public string ClientId { get; private set; }

        public byte Connect(string clientId)
        {
            return Connect(clientId, null, null, false, 0, false, null, null, true, 60);
        }

        public byte Connect(string clientId, string username, string password)
        {
            return Connect(clientId, username, password, false, 0, false, null, null, true, 60);
        }

        /// <summary>
        /// Connects and returns the broker's CONNACK code, 0 when accepted. A refused connection
        /// leaves IsConnected false; a broker that cannot be reached throws.
        /// </summary>
        public byte Connect(string clientId, string username, string password, bool willRetain, byte willQosLevel, bool willFlag, string willTopic, string willMessage, bool cleanSession, ushort keepAlivePeriod)
        {
            ClientId = clientId;

            var builder = new MqttClientOptionsBuilder()
                .WithTcpServer(brokerHostName, brokerPort)
                .WithClientId(clientId)
                .WithCleanSession(cleanSession)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(keepAlivePeriod))
                .WithProtocolVersion(MQTTnet.Formatter.MqttProtocolVersion.V311);

            if (username != null)
                builder = builder.WithCredentials(username, password);

            if (willFlag)
            {
                builder = builder
                    .WithWillTopic(willTopic)
                    .WithWillPayload(willMessage ?? string.Empty)
                    .WithWillQualityOfServiceLevel((MqttQualityOfServiceLevel)willQosLevel)
                    .WithWillRetain(willRetain);
            }

            if (secure)
                builder = builder.WithTlsOptions(ConfigureTls);

            // A broker that refuses the connection answers with its code and the client stays
            // disconnected.
            var result = client.ConnectAsync(builder.Build(), CancellationToken.None).GetAwaiter().GetResult();
            return (byte)result.ResultCode;
        }

        private void ConfigureTls(MqttClientTlsOptionsBuilder tls)
        {
            tls.UseTls(true).WithSslProtocols(SslProtocols.Tls12);

            if (clientCert != null)
                tls.WithClientCertificates(new[] { new X509Certificate2(clientCert) });

            if (!validateBrokerCertificate)
            {
                tls.WithCertificateValidationHandler(_ => true);
            }
            else if (caCert != null)
            {
                tls.WithTrustChain(new X509Certificate2Collection(new X509Certificate2(caCert)));
            }
        }

        /// <summary>
        /// Sends the message and returns its id at once. MqttMsgPublished follows when the broker
        /// has taken it (for QoS 0, once it is sent); a failure is reported through MqttError.
        /// </summary>
        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            ushort messageId = NextMessageId();
            var msgPublish = new MqttMsgPublish(topic, message, qosLevel, retain) { MessageId = messageId };

            var appMessage = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(message)
                .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qosLevel)
                .WithRetainFlag(retain)
                .Build();

            Task.Run(async () =>
            {
                try
                {
                    var result = await client.PublishAsync(appMessage, CancellationToken.None).ConfigureAwait(false);
                    MqttMsgPublished?.Invoke(this, new MqttMsgPublishedEventArgs(messageId, result.IsSuccess));
                }
                catch (Exception ex)
                {
                    MqttError?.Invoke(msgPublish, Translate(ex));
                }
            });

            return messageId;
        }

        /// <summary>
        /// Subscribes one topic at the given QoS and waits for the broker's answer; a failure is
        /// reported through MqttError.
        /// </summary>
        public ushort Subscribe(string topic, byte qosLevel)
        {
            ushort messageId = NextMessageId();
            var msgSubscribe = new MqttMsgSubscribe(new[] { topic }, new[] { qosLevel }) { MessageId = messageId };
            try
            {
                var options = new MqttClientSubscribeOptionsBuilder()
                    .WithTopicFilter(topic, (MqttQualityOfServiceLevel)qosLevel)
                    .Build();
                client.SubscribeAsync(options, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                MqttError?.Invoke(msgSubscribe, Translate(ex));
            }
            return messageId;
        }

        public ushort Unsubscribe(string[] topics)
        {
            ushort messageId = NextMessageId();
            var msgUnsubscribe = new MqttMsgUnsubscribe(topics) { MessageId = messageId };
            try
            {
                var builder = new MqttClientUnsubscribeOptionsBuilder();
                foreach (string topic in topics)
                    builder = builder.WithTopicFilter(topic);
                client.UnsubscribeAsync(builder.Build(), CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                MqttError?.Invoke(msgUnsubscribe, Translate(ex));
            }
            return messageId;
        }

        /// <summary>
        /// Sends DISCONNECT to the broker and closes the connection.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                client.DisconnectAsync(new MqttClientDisconnectOptions(), CancellationToken.None).GetAwaiter().GetResult();
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Closes the connection without a DISCONNECT packet.
        /// </summary>
        public void Close()
        {
            client.Dispose();
        }

        private ushort NextMessageId()
        {
            // Ids run from 1 to 65535; 0 is not a valid packet id.
            int id = Interlocked.Increment(ref lastMessageId);
            return (ushort)(((id - 1) % ushort.MaxValue) + 1);
        }

        private static Exception Translate(Exception ex)
        {
            if (ex is MqttClientNotConnectedException)
                return new MqttClientException(MqttClientErrorCode.NotConnected, ex);
            if (ex is MqttCommunicationTimedOutException)
                return new MqttClientException(MqttClientErrorCode.Timeout, ex);
            return ex;
        }

        private Task OnApplicationMessageReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            var message = e.ApplicationMessage;
            MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(
                message.Topic, message.Payload.ToArray(), message.Dup, (byte)message.QualityOfServiceLevel, message.Retain));
            return Task.CompletedTask;
        }
    }
}
