/*
 * Runs the MQTT driver against a real MQTTnet broker started in-process on a loopback port, and
 * also with no broker at all, to check publishing, subscription delivery and error codes. Read
 * subscribes an item to its topic and Write publishes an item's values. Both calls return right
 * away and the items arrive later in ReadFinished and WriteFinished, so the tests wait on TryTake
 * with a timeout. Broker tests pick a port with FreePort, start the broker before Connect and
 * disconnect before stopping it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MQTTnet.Server;
using Xunit;

namespace Drivers.Tests
{
    public class MqttDriverTests
    {
        /// <summary>
        /// Port 0 makes the system pick a free port; the listener is stopped at once so the number
        /// can go to a broker or serve as a closed port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task PublishesAndReceivesThroughBroker()
        {
            int port = FreePort();
            var options = new MqttServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointPort(port)
                .Build();
            // using disposes the broker even when an assertion fails before StopAsync.
            using var broker = new MqttServerFactory().CreateMqttServer(options);
            await broker.StartAsync();

            var driver = LoadedDriver.Load("TordaLinMqtt", "Mqtt");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", port.ToString()));
            Assert.Equal(0, driver.Call("Connect", config));
            Assert.Equal(true, driver.Call("IsConnected"));

            // The reader subscribes before anything is published, so the later publish on the same
            // topic reaches it.
            var reader = driver.Create("DorvaRex.DriverItem", ("Topic", "plant/line1/speed"), ("QoS", "1"));
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", reader)));

            var writer = driver.Create("DorvaRex.DriverItem", ("Topic", "plant/line1/speed"), ("QoS", "1"));
            // The value written is the int 42; the subscriber gets the payload back as the string
            // "42".
            LoadedDriver.Set(writer, "Values", new List<object> { 42 });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", writer)));
            // Waits up to 5000 ms for the publish to be reported finished.
            Assert.True(driver.WriteFinished.TryTake(out var written, 5000));
            Assert.Same(writer, written);

            // The message arrives on its own schedule, so this waits as well rather than checking
            // right away.
            Assert.True(driver.ReadFinished.TryTake(out var read, 5000));
            Assert.Same(reader, read);
            Assert.Equal(0, LoadedDriver.Get(read, "Status"));
            Assert.Equal(new List<object> { "42" }, LoadedDriver.Get(read, "Values"));

            Assert.Equal(0, driver.Call("Disconnect"));
            Assert.Equal(false, driver.Call("IsConnected"));
            await broker.StopAsync();
        }

        [Fact]
        public void ConnectToClosedPortReportsDriverError()
        {
            var driver = LoadedDriver.Load("TordaLinMqtt", "Mqtt");
            // A port from FreePort has no listener, so the connection attempt fails.
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", FreePort().ToString()));

            object result = driver.Call("Connect", config);

            Assert.Equal(1, result);
            Assert.Equal("Unexpected exception on connect", driver.Call("GetErrorInfo", result));
            Assert.Equal(false, driver.Call("IsConnected"));
        }

        [Fact]
        public void TopicRulesAndMissingClientAreReportedPerItem()
        {
            var driver = LoadedDriver.Load("TordaLinMqtt", "Mqtt");
            // Port 1883 is never reached here, because no Connect in this test gets as far as
            // making a client.
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", "1883"));

            // Before any connect there is no client: each item is told so.
            var early = driver.Create("DorvaRex.DriverItem", ("Topic", "plant/line1/speed"));
            // The Read call returns 14, and the item is still passed to ReadFinished carrying the
            // same code.
            Assert.Equal(14, driver.Call("Read", config, driver.Items("Read", early)));
            Assert.True(driver.ReadFinished.TryTake(out var item, 1000));
            Assert.Equal(14, LoadedDriver.Get(item, "Status"));
            Assert.Equal("The driver is not connected", driver.Call("GetErrorInfo", 14));

            // Configuration errors are refused before any client is made.
            Assert.Equal(12, driver.Call("Connect", driver.Create("DorvaRex.Configuration", ("Port", "1883"))));
            // A missing Ip gives 12, and 70000, above the TCP limit of 65535, gives 13.
            Assert.Equal(13, driver.Call("Connect", driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", "70000"))));
        }

        [Fact]
        public async Task WildcardAndEmptyTopicsAreRefused()
        {
            int port = FreePort();
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build();
            using var broker = new MqttServerFactory().CreateMqttServer(options);
            await broker.StartAsync();

            var driver = LoadedDriver.Load("TordaLinMqtt", "Mqtt");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", port.ToString()));
            Assert.Equal(0, driver.Call("Connect", config));

            var wildcard = driver.Create("DorvaRex.DriverItem", ("Topic", "plant/+/speed"));
            // An item made with no Topic carries the empty topic.
            var empty = driver.Create("DorvaRex.DriverItem");
            LoadedDriver.Set(empty, "Values", new List<object> { 1 });
            // Both calls return 0; the refusal shows only in each item's status.
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", wildcard)));
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", empty)));

            Assert.True(driver.ReadFinished.TryTake(out var read, 1000));
            // A wildcard topic on read gets 22, and the empty topic on write gets 21.
            Assert.Equal(22, LoadedDriver.Get(read, "Status"));
            Assert.True(driver.WriteFinished.TryTake(out var written, 1000));
            Assert.Equal(21, LoadedDriver.Get(written, "Status"));
            // The refused write also leaves the item's Values null.
            Assert.Null(LoadedDriver.Get(written, "Values"));

            driver.Call("Disconnect");
            await broker.StopAsync();
        }

        [Fact]
        public async Task SuccessfulWriteClearsAnEarlierErrorStatus()
        {
            int port = FreePort();
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build();
            using var broker = new MqttServerFactory().CreateMqttServer(options);
            await broker.StartAsync();

            var driver = LoadedDriver.Load("TordaLinMqtt", "Mqtt");
            var config = driver.Create("DorvaRex.Configuration", ("Ip", "127.0.0.1"), ("Port", port.ToString()));
            Assert.Equal(0, driver.Call("Connect", config));
            // A subscriber on the same topic is set up first, as in the first test.
            Assert.Equal(0, driver.Call("Read", config, driver.Items("Read", driver.Create("DorvaRex.DriverItem", ("Topic", "plant/line1/level")))));

            // The item's last write timed out (status 31); this write goes through.
            var writer = driver.Create("DorvaRex.DriverItem", ("Topic", "plant/line1/level"), ("QoS", "1"));
            // Status 31 is put on the item before Write, so a finished status of 0 shows the write
            // replaced it.
            LoadedDriver.Set(writer, "Status", 31);
            LoadedDriver.Set(writer, "Values", new List<object> { 7 });
            Assert.Equal(0, driver.Call("Write", config, driver.Items("Write", writer)));
            Assert.True(driver.WriteFinished.TryTake(out var written, 5000));
            Assert.Equal(0, LoadedDriver.Get(written, "Status"));

            driver.Call("Disconnect");
            await broker.StopAsync();
        }
    }
}
