/*
 * Exercises the runtime's OPC UA server end to end through a LibUA client, and directly through
 * SVServerUa's request handlers. Each test gets a fresh TagManager with the manager Plant and a
 * temporary settings file; tags are served in namespace 2 under their path, such as Plant/Level.
 * The direct tests show three things: the address space is built from the tags when SVServerUa is
 * constructed and is refreshed by PlayRow; each tag's OPCAccess decides whether it is readable,
 * writable or served at all; and anonymous sessions follow OpcUaAnonymous.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using _Kernel.Misc;
using ConfigSuite.ProjectSettings;
using Kernel.Tag;
using LibUA;
using LibUA.Core;
using QuaveTo;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// The runtime's OPC UA server (062 QuaveTo): started as the runtime starts it, read by the LibUA client, and
    /// the rules of its address space (the tags' OPC access, the anonymous setting, PlayRow's refresh).
    /// </summary>
    [Collection("TagManager")]
    public class QuaveToTests : IDisposable
    {
        /// <summary>
        /// A unique temporary settings file, deleted in Dispose.
        /// </summary>
        private readonly string settingsFile = Path.Combine(Path.GetTempPath(), "quaveto-" + Guid.NewGuid().ToString("N") + ".xml");

        public QuaveToTests()
        {
            TagManager.Reset();
            ProjectSettingsHandler.newProjectSettings(settingsFile);
            TagManager.CreateManager("Plant", false);
        }

        public void Dispose()
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            File.Delete(settingsFile);
            TagManager.Reset();
        }

        /// <summary>
        /// OPCAccess is set before the value. The tests use 0 for read only, 1 for write only, 2
        /// for read and write, and 3 for a tag that is not served at all.
        /// </summary>
        private static ITag NewTag(string name, string type, object value, int opcAccess = 0)
        {
            TagManager.CreateTag("Plant", name, type);
            ITag tag = TagManager.GetITag("Plant/" + name);
            tag.OPCAccess.ValueInt = opcAccess;
            tag.Value.Value = value;
            return tag;
        }

        /// <summary>
        /// Calls the handler with no session. NodeIds are in namespace 2 with the tag's path as
        /// their string id, and the single result is returned.
        /// </summary>
        private static DataValue Read(SVServerUa server, string path)
        {
            return server.HandleReadRequest(null, new[] { new ReadValueId(new NodeId(2, path), NodeAttribute.Value) })[0];
        }

        /// <summary>
        /// Returns the status code of the single write as the raw uint the handler answers.
        /// </summary>
        private static uint Write(SVServerUa server, string path, object value)
        {
            return server.HandleWriteRequest(null, new[] { new WriteValue(new NodeId(2, path), NodeAttribute.Value, null, new DataValue(value)) })[0];
        }

        [Fact]
        public void ServerStartedByTheRuntimeAnswersAReadOfATagValue()
        {
            NewTag("Level", "Float", 12.5);
            int port;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // SVOpcUAServer.Init takes its port from the project settings.
            ProjectSettingsHandler.OpcUaServerPort = port;

            SVOpcUAServer.Init();

            using Client client = new Client("localhost", port, 5);
            StatusCode status = StatusCode.BadNotConnected;
            // The connection is retried up to 50 times, 100 ms apart, because the server may not
            // be listening yet when Init returns.
            for (int i = 0; i < 50 && status != StatusCode.Good; i++)
            {
                status = client.Connect();
                if (status != StatusCode.Good)
                    Thread.Sleep(100);
            }
            Assert.Equal(StatusCode.Good, status);
            // The session follows the OPC UA order: a channel without security, then a session,
            // then anonymous activation.
            Assert.Equal(StatusCode.Good, client.OpenSecureChannel(MessageSecurityMode.None, Types.SLSecurityPolicyUriNone, null));
            Assert.Equal(StatusCode.Good, client.CreateSession(new ApplicationDescription("urn:test", "urn:test", new LocalizedText("test"), 1, null, null, null), "test", 5000));
            Assert.Equal(StatusCode.Good, client.ActivateSession(new AnonymousIdentityToken("0"), new[] { "en" }));

            Assert.Equal(StatusCode.Good, client.Read(new[] { new ReadValueId(new NodeId(2, "Plant/Level"), NodeAttribute.Value) }, out DataValue[] results));
            Assert.Equal(StatusCode.Good, results[0].StatusCode);
            Assert.Equal(12.5, results[0].Value);
        }

        [Fact]
        public void TagsAreServedAsTheirOpcAccessAllows()
        {
            ITag readOnly = NewTag("Speed", "Integer", 7);
            ITag readWrite = NewTag("Setpoint", "Integer", 1, 2);
            ITag writeOnly = NewTag("Command", "Integer", 0, 1);
            NewTag("Secret", "String", "x", 3);
            SVServerUa server = new SVServerUa();

            // Access 3 leaves Secret out of the address space; the write-only Command exists but
            // can't be read.
            Assert.Equal(StatusCode.BadNodeIdUnknown, Read(server, "Plant/Secret").StatusCode);
            Assert.Equal(StatusCode.BadNotReadable, Read(server, "Plant/Command").StatusCode);

            // A rejected write leaves the tag's value unchanged, while accepted writes reach the
            // tag.
            Assert.Equal((uint)StatusCode.BadNotWritable, Write(server, "Plant/Speed", 9));
            Assert.Equal(7, readOnly.Value.ValueInt);
            Assert.Equal((uint)StatusCode.Good, Write(server, "Plant/Setpoint", 40));
            Assert.Equal(40, readWrite.Value.ValueInt);
            Assert.Equal((uint)StatusCode.Good, Write(server, "Plant/Command", 3));
            Assert.Equal(3, writeOnly.Value.ValueInt);
        }

        [Fact]
        public void PlayRowServesNewTagsAndChangedValues()
        {
            ITag level = NewTag("Level", "Float", 1.5);
            SVServerUa server = new SVServerUa();
            // Changed after the server was built, so reads still answer 1.5 and Running stays
            // unknown until PlayRow refreshes the address space.
            level.Value.Value = 2.5;
            NewTag("Running", "Boolean", true);

            Assert.Equal(1.5, Read(server, "Plant/Level").Value);
            Assert.Equal(StatusCode.BadNodeIdUnknown, Read(server, "Plant/Running").StatusCode);

            server.PlayRow();

            Assert.Equal(2.5, Read(server, "Plant/Level").Value);
            Assert.Equal(true, Read(server, "Plant/Running").Value);
        }

        [Fact]
        public void AnonymousSessionsFollowTheProjectSetting()
        {
            SVServerUa server = new SVServerUa();
            // Anonymous sessions are accepted under the default setting. Once the setting is
            // turned off, neither an anonymous token nor this user token with an empty password is
            // accepted.
            Assert.True(server.SessionValidateClientUser(null, new AnonymousIdentityToken("0")));
            ProjectSettingsHandler.OpcUaAnonymous = false;
            Assert.False(server.SessionValidateClientUser(null, new AnonymousIdentityToken("0")));
            Assert.False(server.SessionValidateClientUser(null, new UserIdentityToken("1", "bob", new byte[0], null)));
        }

        [Fact]
        public void ValidateItemsAnswersAnHresultAndNotTheItemCount()
        {
            NewTag("Level", "Float", 12.5);
            AppPlugin plugin = new AppPlugin();

            // With two items the answer is still S_OK, not 2.
            Assert.Equal(HRESULTS.S_OK, plugin.ValidateItems(0, new[] { "Srv.Plant/Level" }, 0, out int[] err));
            Assert.Equal(HRESULTS.S_OK, plugin.ValidateItems(0, new[] { "Srv.Plant/Level", "Srv.Plant/Level" }, 0, out err));
        }
    }
}
