/*
 * Runs an MQTT client that feeds driver items from subscribed topics and publishes their values.
 * Connect builds the client, plain or TLS with a client certificate, attaches three event handlers
 * and connects with optional credentials and last-will settings; Read and Write need that client
 * and otherwise report status 14 on every item. Read subscribes items by exact topic, and each
 * incoming publish stores the topic's last value and raises ReadFinishEvent for every item on that
 * topic. Write publishes only values that differ from the last received one and tracks QoS above
 * zero until acknowledged or timed out after five seconds. Disconnect tears down subscriptions,
 * caches and the client; cacheLock guards the subscription caches while the published map is
 * locked on itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Security;

using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using uPLibrary.Networking.M2Mqtt.Exceptions;

namespace DorvaRex
{
    /// <summary>   
    /// This class implements a SV MQTT Driver
    /// </summary>   
    public partial class Runtime
    {
        /// <summary>
        /// MQTT client
        /// </summary>
        private MqttClient driver = null;

        /// <summary>
        /// Subscribed driver items by topic
        /// </summary>
        private Dictionary<string, List<DriverItem>> driversSubscribed;

        /// <summary>
        /// Last value received by topic
        /// </summary>
        private Dictionary<string, string> topicValues;

        /// <summary>
        /// Published driver items waiting for acknowledgement by message id
        /// </summary>
        private Dictionary<ushort, DriverItem> driversPublished;

        /// <summary>
        /// Guards driversSubscribed, their item lists and topicValues
        /// </summary>
        private readonly object cacheLock = new object();

        /// <summary> 
        /// Event ReadFinishEvent
        /// </summary>
        public event ReadFinishHandler ReadFinishEvent;
        /// <summary> 
        /// Event WriteFinishEvent
        /// </summary>
        public event WriteFinishHandler WriteFinishEvent;
        /// <summary> 
        /// Event SendLogEvent
        /// </summary>
        public event SendLogHandler SendLogEvent;
        /// <summary>
        /// This function tries to connect to a server.
        /// </summary>
        public int Connect(Configuration config)
        {
            // Each failure inside the try is logged and answered with code 1 after a full
            // teardown; argument checks return their own codes 11 to 13 before anything is built.
            try
            {
                if (config == null)
                    return 11;
                // The port must lie in 1..65535, the range of a TCP port; 0 or 70000 both return
                // 13.
                if (string.IsNullOrEmpty(config.Ip))
                    return 12;
                else if (config.Port < 1)
                    return 13;
                else if (config.Port > 65535)
                    return 13;

                string id;

                // Fresh caches per call drop anything kept from an earlier session, so items must
                // be read again after reconnecting.
                driversSubscribed = new Dictionary<string, List<DriverItem>>();
                topicValues = new Dictionary<string, string>();
                driversPublished = new Dictionary<ushort, DriverItem>();

                // With no client certificate path the connection is plain TCP; otherwise TLS 1.2
                // is used with the loaded certificate and no CA certificate passed.
                if (string.IsNullOrEmpty(config.ClientCert))
                    driver = new MqttClient(config.Ip, config.Port);
                else
                {
                    X509Certificate2 c = null;
                    // The certificate is opened without a password only when none is configured,
                    // as for an unprotected file.
                    if (string.IsNullOrEmpty(config.ClientCertPassword))
                        c = new X509Certificate2(config.ClientCert);
                    else
                        c = new X509Certificate2(config.ClientCert, config.ClientCertPassword);
                    driver = new MqttClient(config.Ip, config.Port, true, null, c, MqttSslProtocols.TLSv1_2, true);
                }
                // Handlers are attached before connecting so retained messages or errors raised
                // during the connect are not missed.
                driver.MqttMsgPublished += Driver_MqttMsgPublishedEvent;
                driver.MqttMsgPublishReceived += Driver_MqttMsgPublishedReceived;
                driver.MqttError += Driver_MqttError;

                // A generated GUID keeps the client id unique, because an MQTT broker drops an
                // existing session that uses the same id.
                if (string.IsNullOrEmpty(config.ClientId))
                    id = "QUAMELIN_Smart_View_" + Guid.NewGuid().ToString();
                else
                    id = config.ClientId;

                // In the long Connect overloads the trailing true and 60 request a clean session
                // and a 60-second keep-alive; the short overloads use the library defaults.
                if (string.IsNullOrEmpty(config.User))
                {
                    if (config.WillEnabled)
                        driver.Connect(id, null, null, config.WillRetain, config.WillQosLevel, config.WillEnabled, config.WillTopic, config.WillMessage, true, 60);
                    else
                        driver.Connect(id);
                }
                else
                {
                    if (config.WillEnabled)
                        driver.Connect(id, config.User, config.Password, config.WillRetain, config.WillQosLevel, config.WillEnabled, config.WillTopic, config.WillMessage, true, 60);
                    else
                        driver.Connect(id, config.User, config.Password);
                }

                // A refused connection tears everything down, yet the method still returns 0, so
                // IsConnected is what tells the caller whether it worked.
                if (!driver.IsConnected)
                    Disconnect();
                return 0;
            }
            catch (Exception ex)
            {
                SendLogEvent?.Invoke(1, "Mqtt - Unexpected exception on connect: " + ex.Message + ", InnerException: "+ ex.InnerException);
                // Teardown here detaches handlers and drops a partly built client, leaving the
                // same state as before Connect.
                ClearAllCache();
                return 1;
            }
        }
        /// <summary>
        /// Error handler
        /// </summary>
        /// <param name="message">Message that failed</param>
        /// <param name="e">Exception</param>
        private void Driver_MqttError(MqttMsgBase message, Exception e)
        {
            // Errors without a message carry no topic or packet type to report, so they are
            // ignored.
            if (message == null)
            {
                return;
            }
            try
            {
                string action = null;
                string msg = null;

                // Publish messages contribute one topic, subscribe and unsubscribe messages all of
                // theirs, so one log line and status update can be made per topic.
                List<string> topicsChecked = new List<string>();
                MqttMsgPublish msgPublish = message as MqttMsgPublish;
                if (msgPublish != null)
                {
                    topicsChecked.Add(msgPublish.Topic);
                }
                MqttMsgSubscribe msgSubscribe = message as MqttMsgSubscribe;
                if (msgSubscribe != null)
                {
                    if (msgSubscribe.Topics != null)
                    {
                        string[] topics = msgSubscribe.Topics;
                        for (int i = 0; i < topics.Length; i++)
                        {
                            string topic = topics[i];
                            topicsChecked.Add(topic);
                        }
                    }
                }
                MqttMsgUnsubscribe msgUnsubscribe = message as MqttMsgUnsubscribe;
                if (msgUnsubscribe != null)
                {
                    if (msgUnsubscribe.Topics != null)
                    {
                        string[] topics = msgUnsubscribe.Topics;
                        for (int i = 0; i < topics.Length; i++)
                        {
                            string topic = topics[i];
                            topicsChecked.Add(topic);
                        }
                    }
                }

                action = GetMessageType(message.Type);

                // Client exceptions are described by their error code, others by their message
                // text.
                MqttClientException mqttException = e as MqttClientException;
                if (mqttException != null)
                {
                    msg = mqttException.ErrorCode.ToString();                    
                }
                else
                {
                    msg = e.Message;                    
                }

                // When no topic could be taken from the message, a single log line names only the
                // packet type.
                if (topicsChecked.Count > 0)
                {
                    foreach (string topic in topicsChecked)
                    {
                        string topicMsg = string.Format("Mqtt - Unexpected exception on {0} topic '{1}': {2}", action, topic, msg);
                        if (SendLogEvent != null)
                            SendLogEvent(1, topicMsg);

                        // An empty topic is still logged, but it cannot key the subscription map,
                        // so the lookup is skipped.
                        if (string.IsNullOrEmpty(topic))
                            continue;

                        List<DriverItem> drivers = null;
                        // Every item subscribed to the failing topic gets status 4 through
                        // WriteFinishEvent, since isRead is false.
                        if (driversSubscribed.TryGetValue(topic, out drivers))
                        {
                            foreach (DriverItem item in drivers)
                                SendStatus(item, 4, false);
                        }
                    }
                }
                else
                {
                    msg = string.Format("Mqtt - Unexpected exception on {0}: {1}", action, msg);                
                    if (SendLogEvent != null)
                        SendLogEvent(1, msg);
                }
            }
            catch { }
        }

        /// <summary>
        /// Get supported protocol operation
        /// </summary>
        /// <param name="o">Operation</param>
        /// <returns>Operation name</returns>
        private string GetMessageType(byte o)
        {
            string ret;
            // The numbers are MQTT control packet types from the protocol standard, for example 3
            // gives "publish" and 8 gives "subscribe"; anything else yields the generic "mqtt".
            switch (o)
            {
                case 2:
                    ret = "connack";
                    break;
                case 1:
                    ret = "connect";
                    break;
                case 14:
                    ret = "disconnect";
                    break;
                case 12:
                    ret = "pingreq";
                    break;
                case 13:
                    ret = "pingresp";
                    break;
                case 4:
                    ret = "puback";
                    break;
                case 7:
                    ret = "pubcomp";
                    break;
                case 3:
                    ret = "publish";
                    break;
                case 5:
                    ret = "pubrec";
                    break;
                case 6:
                    ret = "pubrel";
                    break;
                case 9:
                    ret = "suback";
                    break;
                case 8:
                    ret = "subscribe";
                    break;
                case 11:
                    ret = "unsuback";
                    break;
                case 10:
                    ret = "unsubscribe";
                    break;
                default:
                    ret = "mqtt";
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Message publisher event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event content</param>
        void Driver_MqttMsgPublishedEvent(object sender, MqttMsgPublishedEventArgs e)
        {
            // Removing the id on acknowledgement is what stops WaitForResponse from later
            // reporting status 31 for that publish; Write holds the same lock while adding the id,
            // so a fast acknowledgement waits until the entry exists.
            lock (driversPublished)
            {
                if ((driversPublished != null) && driversPublished.ContainsKey(e.MessageId))
                    driversPublished.Remove(e.MessageId);
            }            
        }
        /// <summary>
        /// Returns whether the client is connected to the server.
        /// </summary>
        /// <returns>True if connected</returns>
        public bool IsConnected()
        {
            // Before Connect or after teardown there is no client, which counts as disconnected.
            if (driver == null)
                return false;
            return driver.IsConnected;
        }
        /// <summary>
        /// Message subscription event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event content</param>
        void Driver_MqttMsgPublishedReceived(object sender, MqttMsgPublishEventArgs e)
        {
            string value;
            List<DriverItem> matches;
            // The lookup uses the exact incoming topic as key, which is why Read and Write reject
            // wildcard topics.
            lock (cacheLock)
            {
                // Messages for topics never read, or arriving after teardown nulled the map, are
                // dropped.
                if ((driversSubscribed == null) || !driversSubscribed.ContainsKey(e.Topic))
                    return;

                // The payload is kept as UTF-8 text; bytes of "42" become the string "42", and
                // Write compares against it to skip unchanged values.
                value = Encoding.UTF8.GetString(e.Message);
                if (!topicValues.ContainsKey(e.Topic))
                    topicValues.Add(e.Topic, value);
                else
                    topicValues[e.Topic] = value;

                // A copy of the list lets handlers add items to the same topic through Read while
                // the loop runs, and keeps the lock short.
                matches = driversSubscribed[e.Topic].ToList();
            }

            foreach (DriverItem driverMatch in matches)
            {
                try
                {
                    // Each item gets a new single-value list with status 0 before ReadFinishEvent
                    // fires.
                    driverMatch.Values = new List<object>();
                    driverMatch.Values.Add(value);
                    driverMatch.Status = 0;
                    ReadFinishEvent?.Invoke(driverMatch);
                }
                catch (Exception ex)
                {
                    // A failing handler affects only its own item, which is reported again with
                    // status 5 and no values while the other items still get theirs.
                    SendLogEvent?.Invoke(1, "Mqtt - Unexpected exception on message publish received: " + ex.Message);
                    SendStatus(driverMatch, 5);
                }
            }
        }
        /// <summary>
        /// This function tries to close the current connection.
        /// </summary>
        public int Disconnect()
        {
            // Returns 0, or 2 when teardown throws; either way the failure is only logged.
            int ret = 0;
            try
            {
                ClearAllCache();
            }
            catch (Exception ex)
            {
                ret = 2;
                if (SendLogEvent != null)
                    SendLogEvent(1, "Mqtt - Unexpected exception on disconnect: " + ex.Message);
            }
            return ret;
        }
        /// <summary>
        /// This function clear all the cache and close the driver
        /// </summary>
        void ClearAllCache()
        {
            // Without a client there is nothing to tear down, so repeated calls are harmless.
            if (driver != null)
            {
                // Handlers go first so no message, acknowledgement or error arrives while the
                // caches are being emptied.
                driver.MqttError -= Driver_MqttError;
                driver.MqttMsgPublishReceived -= Driver_MqttMsgPublishedReceived;
                driver.MqttMsgPublished -= Driver_MqttMsgPublishedEvent;

                //Clear
                lock (cacheLock)
                {
                    if (driversSubscribed != null)
                    {
                        // All subscribed topics are unsubscribed in one request before the map is
                        // dropped.
                        if (driversSubscribed.Count > 0)
                            driver.Unsubscribe(driversSubscribed.Keys.ToArray());
                        driversSubscribed.Clear();
                        driversSubscribed = null;
                    }

                    if (topicValues != null)
                    {
                        topicValues.Clear();
                        topicValues = null;
                    }
                }

                // Pending acknowledgements are forgotten, so timeouts still waiting find a null
                // map and report nothing.
                lock (driversPublished)
                {
                    driversPublished.Clear();
                }
                // A connected client is disconnected politely; one that never connected is just
                // closed.
                driversPublished = null;

                //Close
                if (driver.IsConnected)
                    driver.Disconnect();
                else
                    driver.Close();
                // A null client is the state Read, Write and Subscribe check, which makes them
                // return or report 14.
                driver = null;
            }
        }
        /// <summary>
        /// This function returns extended error information from the last operation.
        /// </summary>
        /// <param name="error">Error number</param>
        /// <returns>Error message</returns>
        public string GetErrorInfo(int error)
        {
            // Codes missing from the table return null instead of throwing.
            if (Errors.TableOfErrors.ContainsKey(error))
                return Errors.TableOfErrors[error];
            else
                return null;
        }
        /// <summary>
        /// This function reads the variables list for a specific driver.
        /// </summary>
        /// <param name="config">Driver configuration</param>        
        /// <param name="items">Driver items to read</param>
        public int Read(Configuration config, List<DriverItem> items)
        {
            try
            {
                // With no client, every item gets status 14 through ReadFinishEvent and the whole
                // call returns 14.
                if (driver == null)
                {
                    foreach (DriverItem item in items)
                    {
                        SendStatus(item, 14);
                    }
                    return 14;
                }

                if (items != null)
                {
                    foreach (DriverItem item in items)
                    {
                        // Checks go in order: empty topic 21, a '#' or '+' wildcard 22, length
                        // outside 1..65535 characters 23, which matches the MQTT topic length
                        // limit.
                        if (string.IsNullOrEmpty(item.Topic))
                            SendStatus(item, 21);
                        else if ((item.Topic.IndexOf('#') != -1) || (item.Topic.IndexOf('+') != -1))
                            SendStatus(item, 22);
                        else if ((item.Topic.Length < 1) || (item.Topic.Length > 65535))
                            SendStatus(item, 23);
                        else
                            Subscribe(item);
                    }
                }
                // A return of 0 only means the subscriptions were requested; values arrive later
                // through ReadFinishEvent.
                return 0;
            }
            catch (Exception ex)
            {
                if (SendLogEvent != null)
                    SendLogEvent(1, "Mqtt - Unexpected exception on read: " + ex.Message);
                return 3;
            }
        }
        /// <summary>
        /// This function writes the variables list for a specific driver.
        /// </summary>
        /// <param name="config">Driver configuration</param>           
        /// <param name="items">Driver items to write</param>
        public int Write(Configuration config, List<DriverItem> items)
        {
            try
            {
                // Same early exit as Read, but statuses go through WriteFinishEvent.
                if (driver == null)
                {
                    foreach (DriverItem item in items)
                    {
                        SendStatus(item, 14, false);
                    }
                    return 14;
                }

                if (items != null)
                {
                    foreach (DriverItem item in items)
                    {
                        // The same topic checks as Read, with codes 21, 22 and 23 reported as
                        // write results.
                        if (string.IsNullOrEmpty(item.Topic))
                            SendStatus(item, 21, false);
                        else if ((item.Topic.IndexOf('#') != -1) || (item.Topic.IndexOf('+') != -1))
                            SendStatus(item, 22, false);
                        else if ((item.Topic.Length < 1) || (item.Topic.Length > 65535))
                            SendStatus(item, 23, false);
                        else
                        {
                            // Status is set to 0 before publishing, and a later timeout may still
                            // override it.
                            item.Status = 0;
                            // Each non-null value is published as a separate message in list
                            // order; null values are skipped.
                            foreach (object o in item.Values)
                            {
                                // The comparison is with the last value received on a subscribed
                                // topic: if it is "5", writing 5 sends nothing, writing 6
                                // publishes; topics never subscribed have no stored value, so
                                // every write is sent.
                                if (o != null)
                                {
                                    //Just send message if value changed
                                    if (!topicValues.ContainsKey(item.Topic) || !topicValues[item.Topic].Equals(o.ToString()))
                                    { 
                                        lock (driversPublished)
                                        {
                                            // The returned message id keys the pending map, and
                                            // the lock keeps the acknowledgement handler from
                                            // running between publish and Add.
                                            ushort msgId = driver.Publish(item.Topic, Encoding.UTF8.GetBytes(o.ToString()), item.QoS, item.Retain);
                                            // QoS 0 gets no acknowledgement in MQTT, so only QoS 1
                                            // and 2 publishes are tracked.
                                            if (item.QoS > 0)
                                            {
                                                driversPublished.Add(msgId, item);
                                                // The timeout is started without awaiting, so Write
                                                // does not block for five seconds.
                                                WaitForResponse(msgId);
                                            }
                                        }
                                    }
                                }
                            }
                            // The item is reported written right after publishing, not after the
                            // broker acknowledges it.
                            WriteFinishEvent?.Invoke(item);
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                if (SendLogEvent != null)
                    SendLogEvent(1, "Mqtt - Unexpected exception on write: " + ex.Message);
                // Any exception stops the remaining items and returns 4 after logging.
                return 4;
            }
        }
        /// <summary>
        /// This function waits for a specific object to be timeout.
        /// </summary>
        /// <param name="msgId">Message id</param>
        /// <returns>Task</returns>
        async Task WaitForResponse(ushort msgId)
        {
            // Five seconds is the time an acknowledgement has before the item is reported again.
            await Task.Delay(5000);
            try
            {
                if (driversPublished != null)
                {
                    DriverItem driver = null;
                    lock (driversPublished)
                    {
                        // The id is still present only when no acknowledgement removed it, or when
                        // message events were switched off with Subscribe(false).
                        if (driversPublished.ContainsKey(msgId))
                        {
                            driver = driversPublished[msgId];
                            // Status 31 is reported through WriteFinishEvent, a second event for
                            // an item already reported after publishing.
                            SendStatus(driver, 31, false);
                        }
                    }
                }                                
            }
            catch { }
        }
        /// <summary>
        /// This function subscribes to a channel for a specific driver.
        /// </summary>
        /// <param name="item">Driver item</param>
        void Subscribe(DriverItem item)
        {
            // Without a client the item is neither cached nor subscribed.
            if (driver != null)
            {
                // The item is cached before the broker request so a retained message delivered
                // right after subscribing already finds its topic.
                InsertDriverSubscriber(item);
                driver.Subscribe(item.Topic, item.QoS);
            }
        }
        /// <summary>
        /// This function inserts a subscriber into dictionary
        /// </summary>
        /// <param name="item">Driver subscriber</param>
        void InsertDriverSubscriber(DriverItem item)
        {
            lock (cacheLock)
            {
                // The caches are recreated if teardown left them null.
                if (driversSubscribed == null)
                    driversSubscribed = new Dictionary<string, List<DriverItem>>();

                if (topicValues == null)
                    topicValues = new Dictionary<string, string>();

                List<DriverItem> drivers = null;
                if (driversSubscribed.TryGetValue(item.Topic, out drivers))
                {
                    // An item already in the topic's list, as judged by Contains, is not added
                    // twice, so reading the same items again raises one event per item and
                    // message.
                    if (!drivers.Contains(item))
                        drivers.Add(item);
                }
                else
                {
                    drivers = new List<DriverItem>();
                    drivers.Add(item);
                }
                // Assigning back covers the new-list case; for an existing list it just stores the
                // same reference.
                driversSubscribed[item.Topic] = drivers;
            }
        }
        /// <summary>
        /// Send status to write read functions
        /// </summary>
        /// <param name="item">Driver item</param>
        /// <param name="status">Status code</param>
        /// <param name="isRead">Read or write</param>
        void SendStatus(DriverItem item, int status, bool isRead = true)
        {
            // Null items are skipped so callers can pass lists with gaps.
            if (item == null)
                return;
            // Clearing Values ensures handlers never see stale data with an error status.
            item.Values = null;
            item.Status = status;
            // isRead chooses which event carries the status, so read failures go to
            // ReadFinishEvent and write failures to WriteFinishEvent.
            if (isRead)
                ReadFinishEvent?.Invoke(item);
            else
                WriteFinishEvent?.Invoke(item);
        }
        /// <summary>
        /// This function activates or deactivates the message events of the client.
        /// </summary>
        /// <param name="activate">True to receive messages</param>
        public void Subscribe(bool activate)
        {
            if (driver == null)
                return;

            // Detaching first means repeated activation never attaches a handler twice; removing
            // one that is not attached does nothing.
            driver.MqttMsgPublishReceived -= Driver_MqttMsgPublishedReceived;
            driver.MqttMsgPublished -= Driver_MqttMsgPublishedEvent;
            // When deactivated, incoming values and acknowledgements are ignored, so QoS 1 and 2
            // writes end in status 31; the error handler stays attached either way.
            if (activate)
            {
                driver.MqttMsgPublishReceived += Driver_MqttMsgPublishedReceived;
                driver.MqttMsgPublished += Driver_MqttMsgPublishedEvent;
            }
        }
    }
}
