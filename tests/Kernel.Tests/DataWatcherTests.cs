using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.AspNetCore.Builder;
using ServiceCommonTypes.Tags;
using Xunit;

namespace Kernel.Tests
{
    // The DataWatcher's rows are built by TagTreeModel (PopulateRowStructRead) and its DataWatcher
    // control, which name WPF types (WPFHelpers' ExponentialToDoubleConverter is a WPF value
    // converter), so they cannot run here. The tests make the calls they make, with the arguments
    // they pass, through ViewerTagManager as the program starts it (ViewerTagManager.Init), against a
    // runtime's gRPC server on 127.0.0.1 started as ClientsTests starts one.
    [Collection("gRPC server")]
    public class DataWatcherTests
    {
        // The runtime of the tests: a float tag TANK1 (value 42.5, quality 192, limits 0 and 100) and
        // a structure PUMP.
        private class TagsServer : Tags.TagsBase
        {
            public static readonly ConcurrentQueue<string> Subscribed = new ConcurrentQueue<string>();
            public static readonly ConcurrentQueue<ChangedItemProto> Written = new ConcurrentQueue<ChangedItemProto>();
            public static readonly System.Threading.Channels.Channel<ChangedItemWithTypeServerProto> Changes = System.Threading.Channels.Channel.CreateUnbounded<ChangedItemWithTypeServerProto>();

            // Type as the service sends it: the property's EnumTagType.
            private static ChangedItemWithTypeServerProto Item(string tag, int index)
            {
                string value = index == 0 ? "42.5" : index == 3 ? "2024-05-03 14:07:09" : index == 4 ? "192" : index == 10 ? "100" : "0";
                EnumTagType type = index == 3 ? EnumTagType.DateTime : index == 4 ? EnumTagType.Integer : EnumTagType.Float;
                return new ChangedItemWithTypeServerProto { Key = tag, PropertyIndex = index, Type = (int)type, Value = value };
            }

            public override Task<LoadAllTagsDataWatcherReply> LoadAllTagsDataWatcher(LoadAllTagsDataWatcherRequest request, ServerCallContext context)
            {
                var reply = new LoadAllTagsDataWatcherReply();
                reply.Items.Add(new DataWatcherItemProto { TagName = "TANK1", RowType = 0, Type = "Float" });
                reply.Items.Add(new DataWatcherItemProto { TagName = "PUMP", RowType = 5, Type = "PumpType" });
                return Task.FromResult(reply);
            }

            // As 033's TagsService: 0 a tag, 5 a structure.
            public override Task<GetRowStructTypeFromTagNameReply> GetRowStructTypeFromTagName(GetRowStructTypeFromTagNameRequest request, ServerCallContext context)
            {
                return Task.FromResult(new GetRowStructTypeFromTagNameReply { RowStructType = request.TagName.ToUpper() == "PUMP" ? 5 : 0 });
            }

            public override Task<GetPropertiesFromTagReply> GetPropertiesFromTag(GetPropertiesFromTagRequest request, ServerCallContext context)
            {
                var reply = new GetPropertiesFromTagReply();
                foreach (byte index in request.Properties)
                    reply.Items.Add(Item(request.TagName, index));
                return Task.FromResult(reply);
            }

            public override Task<GetPropertiesFromTagsReply> GetPropertiesFromTags(GetPropertiesFromTagsRequest request, ServerCallContext context)
            {
                var reply = new GetPropertiesFromTagsReply();
                foreach (string name in request.TagNames)
                {
                    var key = new TagKey(name);
                    reply.Items.Add(Item(key.Name, key.PropertyIndex));
                }
                return Task.FromResult(reply);
            }

            public override Task<GetPropertyFromTagReply> GetPropertyFromTag(GetPropertyFromTagRequest request, ServerCallContext context)
            {
                return Task.FromResult(new GetPropertyFromTagReply { Item = Item(request.TagName, request.Property) });
            }

            public override Task<SubscribeReply> Subscribe(SubscribeRequest request, ServerCallContext context)
            {
                var reply = new SubscribeReply();
                foreach (string tag in request.Tags)
                    foreach (byte index in request.Properties)
                    {
                        Subscribed.Enqueue(tag + ";" + index);
                        ChangedItemWithTypeServerProto item = Item(tag, index);
                        reply.Items.Add(new ChangedItemProto { Key = tag, PropertyIndex = index, Value = item.Value, ViewerId = request.ViewerId });
                    }
                return Task.FromResult(reply);
            }

            public override Task<SetTagsReply> SetTags(SetTagsRequest request, ServerCallContext context)
            {
                foreach (ChangedItemProto item in request.Items)
                    Written.Enqueue(item);
                return Task.FromResult(new SetTagsReply());
            }

            public override async Task CheckTagsChangedStream(CheckTagsChangedStreamRequest request, IServerStreamWriter<CheckTagsChangedStreamReply> responseStream, ServerCallContext context)
            {
                try
                {
                    await foreach (ChangedItemWithTypeServerProto change in Changes.Reader.ReadAllAsync(context.CancellationToken))
                    {
                        var state = new StateInfoWithTypeServerProto { Action = 0, ViewerId = Guid.Empty.ToString() };
                        state.TagsData.Add(change);
                        var reply = new CheckTagsChangedStreamReply();
                        reply.Info.Add(state);
                        await responseStream.WriteAsync(reply);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        // Starts the runtime's gRPC server as ClientsTests does, which points the client settings at
        // it as the DataWatcher's two arguments do (App.xaml.cs), and starts the viewer tag manager as
        // the DataWatcher does on connecting (DataWatcher.UpdateConnection).
        private static async Task<WebApplication> Connect(string installPath)
        {
            TagsServer.Subscribed.Clear();
            TagsServer.Written.Clear();
            WebApplication server = await ClientsTests.StartServer<TagsServer>(installPath);
            Assert.True(ViewerTagManager.Init(default(TagEventType)));
            return server;
        }

        private static async Task Disconnect(WebApplication server, string installPath)
        {
            // As the DataWatcher closes (CloseDataWatcher, CloseServiceConnections).
            ViewerTagManager.StopRemote(true);
            HelpersServiceClients.Close();
            await server.StopAsync();
            Directory.Delete(installPath, true);
        }

        [Fact]
        public async Task TheRuntimesTagsFillTheWatchersRows()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "DataWatcherTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await Connect(installPath);
            try
            {
                // Load all tags (DataWatcher.OnFilterChanged, BuildTagTree): the listed rows and the
                // value, timestamp and quality each tag row subscribes to.
                List<DataWatcherItem> items = ViewerTagManager.LoadAllTagsDataWatcher(false, true, null);
                Assert.Equal(new[] { "TANK1", "PUMP" }, items.Select(i => i.TagName));
                Assert.Equal(RowStructType.tagDefault, items[0].RowType);
                Assert.Equal(RowStructType.Struct, items[1].RowType);

                string tag = items[0].TagName;
                Dictionary<TagKey, ITagProperty> row = ViewerTagManager.GetTagsProperties(new List<string>
                {
                    tag + ";" + (int)PropArrayNames.Quality,
                    tag + ";" + (int)PropArrayNames.TimeStamp,
                    tag + ";" + (int)PropArrayNames.Value
                });
                Dictionary<PropArrayNames, ITagProperty> byIndex = row.Values.ToDictionary(p => (PropArrayNames)p.Index);
                Assert.Equal(EnumTagType.Float, byIndex[PropArrayNames.Value].Type);
                Assert.Equal(42.5, byIndex[PropArrayNames.Value].ValueReal);
                Assert.Equal("192", byIndex[PropArrayNames.Quality].ValueString);
                Assert.Equal(EnumTagType.DateTime, byIndex[PropArrayNames.TimeStamp].Type);

                // A typed name (TagTreeModel.GetNode, PopulateRowStructRead): the kind of row the
                // service gives, read under the names the model and the value edit compare, and the
                // value, timestamp and quality of a tag row.
                Assert.Equal(RowStructType.Scalar, (RowStructType)ViewerTagManager.GetRowStructTypeFromTagName("Tank1"));
                Assert.Equal(RowStructType.Tag, (RowStructType)ViewerTagManager.GetRowStructTypeFromTagName("Tank1"));
                Assert.Equal(RowStructType.Struct, (RowStructType)ViewerTagManager.GetRowStructTypeFromTagName("Pump"));
                Dictionary<int, ITagProperty> columns = ViewerTagManager.GetTagProperties(TagKey.FormatTagName("Tank1"), new List<byte> { 0, 3, 4 });
                Assert.Equal(new[] { 0, 3, 4 }, columns.Keys.OrderBy(k => k));
                Assert.Equal("42.5", (string)columns[0].ValueScript);
            }
            finally
            {
                await Disconnect(server, installPath);
            }
        }

        // The DataWatcher's event engine (Engines/EventFactory) and the control, its events' handler.
        private class WatcherEvents : Kernel.Engine.AbstractEngine
        {
            public override string EngineName => "DataWatcher";
        }

        private class WatcherRows : IEventHandler
        {
            public readonly ConcurrentQueue<object> Changed = new ConcurrentQueue<object>();

            public void ProcessEvent(IEvent ev)
            {
                Changed.Enqueue(ev.Info);
            }
        }

        [Fact]
        public async Task AChangeOfTheRuntimeReachesTheWatchersRow()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "DataWatcherTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await Connect(installPath);
            var engine = new WatcherEvents();
            try
            {
                engine.Run(default(Kernel.Engine.EngType));
                var rows = new WatcherRows();
                ITagProperty value = ViewerTagManager.GetTagProperties("TANK1", new List<byte> { 0, 3, 4 })[0];

                // DataWatcher.SubscribeRowTags: an event of the watcher's engine, its row as Info.
                var ev = (ITagEvent)engine.CreateEvent(Kernel.Engine.EngEventType.Simple, TagEventType.DataWatcher);
                ev.Info = "TANK1 row";
                ev.Handler = rows;
                ev.Tag = value.Tag;
                value.Subscribe(ev, true, false);
                for (int i = 0; i < 100 && !TagsServer.Subscribed.Contains("TANK1;0"); i++)
                    await Task.Delay(100);

                await TagsServer.Changes.Writer.WriteAsync(new ChangedItemWithTypeServerProto { Key = "TANK1", PropertyIndex = 0, Type = (int)EnumTagType.Float, Value = "50" });
                for (int i = 0; i < 100 && rows.Changed.IsEmpty; i++)
                    await Task.Delay(100);
                Assert.Equal(new object[] { "TANK1 row" }, rows.Changed);
                Assert.Equal(50.0, value.ValueReal);
            }
            finally
            {
                engine.Stop();
                await Disconnect(server, installPath);
            }
        }

        [Fact]
        public async Task AValueWrittenInTheWatcherReachesTheRuntime()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "DataWatcherTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await Connect(installPath);
            try
            {
                // The row of TANK1 is built and subscribed before the user edits its value. The
                // runtime has the Subscribe before the client has applied its reply (the engine's
                // event on the property, the reply's value: ProcessChangedItems), and an edit in
                // between is lost, so the value is subscribed at once (syncSubscription) first.
                ViewerTagManager.GetTagProperty("TANK1", 0, true);
                ITagProperty value = ViewerTagManager.GetTagProperties("TANK1", new List<byte> { 0, 3, 4 })[0];
                for (int i = 0; i < 100 && !TagsServer.Subscribed.Contains("TANK1;0"); i++)
                    await Task.Delay(100);
                Assert.Contains("TANK1;0", TagsServer.Subscribed);

                // DataWatcher.UpdateTagValue: the row's tag key gives the property, a float text is
                // written through ValueScript.
                ITagProperty property = ViewerTagManager.GetTagProperty(value.Tag.ToString(), false);
                property.ValueScript = (ScriptVar)"12.5";

                ChangedItemProto written = null;
                for (int i = 0; i < 100 && written == null; i++)
                {
                    await Task.Delay(100);
                    written = TagsServer.Written.FirstOrDefault(w => w.Value == "12.5");
                }
                Assert.NotNull(written);
                // The key as 033's SetTags builds it from the written item.
                Assert.Equal(new TagKey("TANK1", (byte)0), new TagKey(ProtobufConverter.CovertToChangedItem(written)));
                Assert.Equal(0, written.PropertyIndex);
            }
            finally
            {
                await Disconnect(server, installPath);
            }
        }

        [Fact]
        public async Task AVectorsMembersAreOnlyItsOwn()
        {
            string installPath = Path.Combine(Path.GetTempPath(), "DataWatcherTests-" + Guid.NewGuid().ToString("N"));
            WebApplication server = await Connect(installPath);
            try
            {
                // Members of two vectors, one named inside the other's name, are subscribed.
                ViewerTagManager.GetTagsProperties(new List<string> { "VEC.LEVEL;0", "MYVEC.LEVEL;0" });

                List<ITagProperty> members = ViewerTagManager.GetSubscribedDynamicVectorMembers("VEC");
                Assert.Equal(new[] { "VEC.LEVEL;0" }, members.Select(p => p.Tag.ToString()));
            }
            finally
            {
                await Disconnect(server, installPath);
            }
        }
    }
}
