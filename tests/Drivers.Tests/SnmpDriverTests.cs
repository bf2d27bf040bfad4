/*
 * Runs the Snmp driver against a real snmpd started as a child process. Through xUnit's class
 * fixture, one agent is shared by all tests in SnmpDriverTests. SnmpAgent writes a config into a
 * temporary folder, starts the agent on a free UDP port and waits until that port is open; Dispose
 * kills the agent and removes the folder. The tests read and write standard system OIDs over v1,
 * v2 and v3, check the status code when no agent answers, and loop a trap from the driver back to
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Drivers.Tests
{
    /// <summary>
    /// An SNMP agent (Debian's snmpd) on a free loopback port, with communities "public" (read)
    /// and "private" (write) and the SNMPv3 user the driver asks as, without authentication.
    /// </summary>
    public sealed class SnmpAgent : IDisposable
    {
        private readonly Process process;
        private readonly string folder;

        public int Port { get; }

        public SnmpAgent()
        {
            Port = SnmpDriverTests.FreeUdpPort();
            // Each instance gets its own folder for the config and the agent's persistent files,
            // so runs share no state and Dispose can delete everything.
            folder = Path.Combine(Path.GetTempPath(), "snmpd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string conf = Path.Combine(folder, "snmpd.conf");
            File.WriteAllText(conf, string.Join("\n",
                "agentaddress udp:127.0.0.1:" + Port,
                "rocommunity public 127.0.0.1",
                "rwcommunity private 127.0.0.1",
                "sysName DriverTestAgent",
                "createUser QuamelinSmartView",
                "rouser QuamelinSmartView noauth",
                ""));
            // -C together with -c makes the agent read only this config file, -f keeps it in the
            // foreground as the child process, and -Lo sends its log to standard output.
            var start = new ProcessStartInfo("/usr/sbin/snmpd", "-f -Lo -C -c " + conf)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["SNMP_PERSISTENT_DIR"] = Path.Combine(folder, "persist");
            process = Process.Start(start);
            // Redirected output is drained and dropped, since an unread pipe can fill up and stall
            // the agent.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitUntilBound();
        }

        private void WaitUntilBound()
        {
            if (!WaitForUdpListener(Port, () => process.HasExited))
                throw new InvalidOperationException("snmpd did not open its port");
        }

        /// <summary>
        /// Polls the active UDP listeners for the port every 50 ms, up to 100 times (about five
        /// seconds). giveUp is checked each round and ends the wait early with false.
        /// </summary>
        internal static bool WaitForUdpListener(int port, Func<bool> giveUp = null)
        {
            for (int i = 0; i < 100; i++)
            {
                if (IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == port))
                    return true;
                if (giveUp != null && giveUp())
                    return false;
                Thread.Sleep(50);
            }
            return false;
        }

        public void Dispose()
        {
            // Kills the agent only if it is still running, then waits up to five seconds before
            // deleting the folder and its contents.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
            Directory.Delete(folder, true);
        }
    }

    public class SnmpDriverTests : IClassFixture<SnmpAgent>
    {
        private readonly SnmpAgent agent;

        public SnmpDriverTests(SnmpAgent agent)
        {
            this.agent = agent;
        }

        /// <summary>
        /// Binds UDP port 0 and closes the socket again, returning a port that was free at that
        /// moment. A read sent there finds no agent.
        /// </summary>
        internal static int FreeUdpPort()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }

        private (LoadedDriver driver, object config) Connect(int port)
        {
            var driver = LoadedDriver.Load("TordaLinSnmp", "Snmp");
            // Each driver gets its own free trap receiver port so its trap listener does not clash
            // with another driver's. The write community matches the agent's read-write one.
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", port.ToString()),
                ("PortTrapReceiver", FreeUdpPort().ToString()), ("PortTrapSender", "162"),
                ("ReadCommunity", "public"), ("WriteCommunity", "private"));
            Assert.Equal(0, driver.Call("Connect", config));
            return (driver, config);
        }

        /// <summary>
        /// Reads one OID with the given version, waits up to ten seconds for an item to finish, and
        /// requires that item to be the same one.
        /// </summary>
        private static object ReadOne(LoadedDriver driver, object config, string oid, string version)
        {
            var item = driver.Create("DorvaRex.DriverItem", ("Oid", oid), ("Version", version));
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", item)));
            Assert.True(driver.ReadFinished.TryTake(out var read, 10000));
            Assert.Same(item, read);
            return read;
        }

        [Fact]
        public void ReadsAndWritesAgentValues()
        {
            var (driver, config) = Connect(agent.Port);

            // 1.3.6.1.2.1.1.5.0 is sysName, which the agent config sets to DriverTestAgent.
            var read = ReadOne(driver, config, "1.3.6.1.2.1.1.5.0", "v2");
            Assert.Equal(0, LoadedDriver.Get(read, "Status"));
            Assert.Equal(new List<object> { "DriverTestAgent" }, LoadedDriver.Get(read, "Values"));

            // sysContact is written through the write community and then read back with v1, so a
            // value set over v2 is seen through the other version.
            var contact = driver.Create("DorvaRex.DriverItem", ("Oid", "1.3.6.1.2.1.1.4.0"), ("Version", "v2"), ("Type", "String"));
            LoadedDriver.Set(contact, "Values", new List<object> { "operator@plant" });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", contact)));
            Assert.True(driver.WriteFinished.TryTake(out var written, 10000));
            Assert.Equal(0, LoadedDriver.Get(written, "Status"));

            read = ReadOne(driver, config, "1.3.6.1.2.1.1.4.0", "v1");
            Assert.Equal(new List<object> { "operator@plant" }, LoadedDriver.Get(read, "Values"));
            driver.Call("Disconnect");
        }

        [Fact]
        public void ReadsAsSnmpV3User()
        {
            var (driver, config) = Connect(agent.Port);

            var read = ReadOne(driver, config, "1.3.6.1.2.1.1.5.0", "v3");

            Assert.Equal(0, LoadedDriver.Get(read, "Status"));
            Assert.Equal(new List<object> { "DriverTestAgent" }, LoadedDriver.Get(read, "Values"));
            driver.Call("Disconnect");
        }

        [Fact]
        public void ReadFromClosedPortReportsOperationFailed()
        {
            var (driver, config) = Connect(FreeUdpPort());

            var read = ReadOne(driver, config, "1.3.6.1.2.1.1.5.0", "v2");

            // With no agent on the port, the read ends with status 9, no values and a logged
            // exception.
            Assert.Equal(9, LoadedDriver.Get(read, "Status"));
            Assert.Null(LoadedDriver.Get(read, "Values"));
            Assert.Contains(driver.Logs, l => l.message.StartsWith("Snmp - Unexpected exception on read"));
            driver.Call("Disconnect");
        }

        [Fact]
        public void TrapSentIsReceivedByTrapItem()
        {
            // The driver sends its traps to PortTrapSender and listens on PortTrapReceiver: with
            // both on one port it receives the trap it sends.
            int trapPort = FreeUdpPort();
            var driver = LoadedDriver.Load("TordaLinSnmp", "Snmp");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", agent.Port.ToString()),
                ("PortTrapReceiver", trapPort.ToString()), ("PortTrapSender", trapPort.ToString()), ("ReadCommunity", "public"));
            Assert.Equal(0, driver.Call("Connect", config));
            // A trap sent before the driver's receiver is bound would be lost, so the test waits
            // for that port first.
            Assert.True(SnmpAgent.WaitForUdpListener(trapPort));

            var listener = driver.Create("DorvaRex.DriverItem", ("Oid", "1.3.6.1.2.1.2.2.1.1.1"), ("Version", "v2"), ("Trap", "true"), ("TrapType", "LinkUp"));
            var sender = driver.Create("DorvaRex.DriverItem", ("Oid", "1.3.6.1.2.1.2.2.1.1.1"), ("Version", "v2"), ("Trap", "true"), ("TrapType", "LinkUp"), ("Type", "Int"));
            LoadedDriver.Set(sender, "Values", new List<object> { 7 });
            var unknown = driver.Create("DorvaRex.DriverItem", ("Oid", "1.3.6.1.2.1.2.2.1.1.1"), ("Version", "v2"), ("Trap", "true"), ("TrapType", "Reboot"));

            // The unknown trap type Reboot is refused at once with status 7, while the LinkUp
            // listener stays open until a trap arrives.
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", listener, unknown)));
            Assert.True(driver.ReadFinished.TryTake(out var refused, 1000));
            Assert.Same(unknown, refused);
            Assert.Equal(7, LoadedDriver.Get(refused, "Status"));

            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", sender)));
            Assert.True(driver.WriteFinished.TryTake(out var sent, 5000));
            Assert.Equal(0, LoadedDriver.Get(sent, "Status"));

            Assert.True(driver.ReadFinished.TryTake(out var received, 5000));
            Assert.Same(listener, received);
            // The Int value 7 carried in the trap arrives on the listener as the string "7".
            Assert.Equal(new List<object> { "7" }, LoadedDriver.Get(received, "Values"));
            driver.Call("Disconnect");
        }
    }
}
