using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Kernel.Engine;
using Kernel.Helpers.Drivers;
using LibUA.Core;

namespace LibUA
{
    /// <summary>
    /// The program's connection to one OPC UA server over LibUA's Client: it connects, opens the
    /// channel and an anonymous or user session in its constructor, and gives the browsers (003
    /// OPCUABrowser, 041 OpcUaTagIntegrationDlg) and the OPC UA client engine (042) browsing, reading
    /// and the arguments of methods. Only the members these callers use are written.
    /// </summary>
    public partial class SVClientUaWrapper
    {
        private const uint HierarchicalReferences = 33;
        private const uint HasProperty = 46;
        private const uint ServerStatusState = 2259;

        private readonly string host;
        private readonly int port;
        private readonly string path;
        private readonly int timeoutSeconds;
        private readonly bool isAnonymous;
        private readonly string username;
        private readonly string password;
        private readonly string securityMode;
        private readonly string securityPolicy;
        private readonly bool tryReconnect;
        private readonly string docName;
        private AbstractEngine engine;
        private readonly DriverStatus driverStatus;
        private readonly int arrayBrowseMode;

        private readonly object sync = new object();
        private Client client;
        private bool sessionActive;
        private StatusCode statusCode = StatusCode.BadNotConnected;
        private Timer keepAliveTimer;

        /// <param name="path">The endpoint path after host:port (the transport profile part of the address).</param>
        /// <param name="timeoutSeconds">The time the connection and each request may take.</param>
        /// <param name="securityMode">A MessageSecurityMode name ("None", "Sign", ...); empty is None.</param>
        /// <param name="securityPolicy">The policy name after "SecurityPolicy#" ("None", ...); empty is None.</param>
        /// <param name="tryReconnect">The engine's connections reconnect; the browsers' do not.</param>
        /// <param name="docName">The OPC UA document of the connection (the engine's), empty for a browser.</param>
        public SVClientUaWrapper(string host, int port, string path, int timeoutSeconds, bool isAnonymous, string username,
            string password, string securityMode, string securityPolicy, bool tryReconnect, string docName,
            AbstractEngine engine, DriverStatus driverStatus, int arrayBrowseMode)
        {
            this.host = host;
            this.port = port;
            this.path = path;
            this.timeoutSeconds = timeoutSeconds;
            this.isAnonymous = isAnonymous;
            this.username = username;
            this.password = password;
            this.securityMode = securityMode;
            this.securityPolicy = securityPolicy;
            this.tryReconnect = tryReconnect;
            this.docName = docName;
            this.engine = engine;
            this.driverStatus = driverStatus;
            this.arrayBrowseMode = arrayBrowseMode;

            Connect();
        }

        /// <summary>The server answered and the session is active.</summary>
        public bool IsConnected()
        {
            lock (sync)
            {
                return client != null && client.IsConnected && sessionActive;
            }
        }

        /// <summary>The result of the last connection step or request.</summary>
        public StatusCode GetStatusCode()
        {
            return statusCode;
        }

        /// <summary>
        /// Whether the connection can be used; a lost one is opened again first.
        /// </summary>
        public bool CheckClient()
        {
            if (IsConnected())
                return true;
            Connect();
            return IsConnected();
        }

        /// <summary>
        /// Keeps the session alive: the server state is read at half the session's timeout until
        /// Disconnect.
        /// </summary>
        public void KeepAlive()
        {
            lock (sync)
            {
                if (keepAliveTimer != null)
                    return;
                int period = Math.Max(1, timeoutSeconds) * 500;
                keepAliveTimer = new Timer(state => Read(new NodeId(ServerStatusState)), null, period, period);
            }
        }

        /// <summary>
        /// The references of a node in one direction, along the hierarchical references (and their
        /// subtypes when includeSubtypes is set); an empty list when the request fails.
        /// </summary>
        public BrowseResult[] Browse(NodeId nodeId, bool includeSubtypes, BrowseDirection direction)
        {
            return Browse(nodeId, new NodeId(HierarchicalReferences), includeSubtypes, direction);
        }

        /// <summary>The rest of the references of browse results that had a continuation point.</summary>
        public BrowseResult[] BrowseNext(List<byte[]> continuationPoints, bool releaseContinuationPoints)
        {
            BrowseResult[] results;
            lock (sync)
            {
                if (client == null)
                    return new BrowseResult[0];
                statusCode = client.BrowseNext(continuationPoints, releaseContinuationPoints, out results);
            }
            return results ?? new BrowseResult[0];
        }

        /// <summary>The value of a node; null when the request fails.</summary>
        public DataValue[] Read(NodeId nodeId)
        {
            DataValue[] results;
            lock (sync)
            {
                if (client == null)
                    return null;
                statusCode = client.Read(new[] { new ReadValueId(nodeId, NodeAttribute.Value) }, out results);
            }
            return results;
        }

        /// <summary>
        /// The input arguments of a method node (its InputArguments property): one item a
        /// argument, with its name, its data type's node id as Type, no value yet, and the method's
        /// output arguments (its OutputArguments property) as Outputs.
        /// </summary>
        public List<MethodItem> GetMethodInfo(string methodNodeId)
        {
            var items = new List<MethodItem>();
            var outputs = new List<MethodItem>();
            NodeId method = NodeId.TryParse(methodNodeId);
            if (method == null)
                return items;

            foreach (BrowseResult result in Browse(method, new NodeId(HasProperty), false, BrowseDirection.Forward))
                foreach (ReferenceDescription reference in result.Refs)
                {
                    string name = reference?.BrowseName?.Name;
                    if (name != "InputArguments" && name != "OutputArguments")
                        continue;
                    DataValue[] values = Read(reference.TargetId);
                    if (values == null || values.Length == 0 || !(values[0]?.Value is Array arguments))
                        continue;
                    foreach (object argument in arguments)
                        if (argument is byte[] body)
                            (name == "InputArguments" ? items : outputs).Add(DecodeArgument(body));
                }
            items.ForEach(item => item.Outputs = outputs);
            return items;
        }

        public void Disconnect()
        {
            StopEngineWork();
            lock (sync)
            {
                keepAliveTimer?.Dispose();
                keepAliveTimer = null;
                if (client == null)
                    return;
                if (sessionActive)
                    client.CloseSession();
                client.Disconnect();
                client = null;
                sessionActive = false;
                statusCode = StatusCode.BadNotConnected;
            }
        }

        private BrowseResult[] Browse(NodeId nodeId, NodeId referenceType, bool includeSubtypes, BrowseDirection direction)
        {
            BrowseResult[] results;
            lock (sync)
            {
                if (client == null || nodeId == null)
                    return new BrowseResult[0];
                var request = new BrowseDescription(nodeId, direction, referenceType, includeSubtypes, 0, 0x3F);
                statusCode = client.Browse(new[] { request }, 0, out results);
            }
            return results ?? new BrowseResult[0];
        }

        /// <summary>An Argument structure: Name, DataType, ValueRank, ArrayDimensions, Description.</summary>
        private static MethodItem DecodeArgument(byte[] body)
        {
            var decoder = new Core.Decoder(body);
            string name = decoder.String();
            NodeId dataType = decoder.NodeId();
            return new MethodItem { Name = name, Type = dataType?.ToString() };
        }

        /// <summary>
        /// Connects, opens the channel (security mode and policy as configured) and activates a
        /// session with the anonymous or the user token the server offers.
        /// </summary>
        private void Connect()
        {
            lock (sync)
            {
                client?.Disconnect();
                sessionActive = false;
                client = new EngineClient(this, host, port, timeoutSeconds);

                statusCode = client.Connect();
                if (statusCode != StatusCode.Good)
                    return;

                statusCode = client.OpenSecureChannel(SecurityMode(), SecurityPolicyUri(), null);
                if (statusCode != StatusCode.Good)
                {
                    client.Disconnect();
                    return;
                }

                var description = new ApplicationDescription("urn:" + Environment.MachineName + ":SVClientUa", "urn:SVClientUa",
                    new LocalizedText("SVClientUa"), 1, null, null, null);
                statusCode = client.CreateSession(description, string.IsNullOrEmpty(docName) ? "SVClientUa" : docName, timeoutSeconds * 1000);
                if (statusCode != StatusCode.Good)
                {
                    client.Disconnect();
                    return;
                }

                statusCode = client.ActivateSession(IdentityToken(), new[] { "en" });
                if (statusCode != StatusCode.Good)
                {
                    client.Disconnect();
                    return;
                }
                sessionActive = true;
            }
        }

        private MessageSecurityMode SecurityMode()
        {
            if (string.IsNullOrEmpty(securityMode))
                return MessageSecurityMode.None;
            MessageSecurityMode mode;
            return Enum.TryParse(securityMode, true, out mode) ? mode : MessageSecurityMode.Invalid;
        }

        private string SecurityPolicyUri()
        {
            if (string.IsNullOrEmpty(securityPolicy))
                return Types.SLSecurityPolicyUriNone;
            return securityPolicy.Contains("#") ? securityPolicy : "http://opcfoundation.org/UA/SecurityPolicy#" + securityPolicy;
        }

        /// <summary>The token of the configured identity, under the policy id the server gave for its type.</summary>
        private object IdentityToken()
        {
            UserTokenType type = isAnonymous ? UserTokenType.Anonymous : UserTokenType.UserName;
            string policyId = (client.ServerEndpoints ?? new EndpointDescription[0])
                .SelectMany(endpoint => endpoint.UserIdentityTokens)
                .Where(token => token.TokenType == type)
                .Select(token => token.PolicyId)
                .FirstOrDefault();
            if (isAnonymous)
                return new AnonymousIdentityToken(policyId);
            return new UserIdentityToken(policyId, username, Encoding.UTF8.GetBytes(password ?? ""), null);
        }
    }
}
