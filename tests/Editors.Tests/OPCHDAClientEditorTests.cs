using System;
using System.IO;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using OPCHDAClientEditor;
using OPCHDAClientEditor.OPCHDAKernel;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 039 OPCHDAClientEditor. OPCHDADocument overrides members whose signatures name WPF types, so
    /// it does not load here and the document's save and open are not run; the item's address and the
    /// helper that reaches the HDA library (SvOpcHDA.dll, 084) are.
    /// </summary>
    public class OPCHDAClientEditorTests
    {
        [Fact]
        public void ItemIsReadBackFromTheAddressTheViewGivesItsTag()
        {
            // The tag's address as OPCHDAView.CreateCommUri packs an item into it: fields split by '-'.
            string item = StringLine.SetElement("", 0, "Tank1.Level", '-');
            item = StringLine.SetElementInt(item, 1, 1, '-');
            item = StringLine.SetElement(item, 12, "StartTag", '-');
            item = StringLine.SetElementInt(item, 3, 2, '-');
            item = StringLine.SetElementInt(item, 5, 5, '-');
            item = StringLine.SetElement(item, 6, "True", '-');
            item = StringLine.SetElement(item, 7, "Synchronous", '-');
            item = StringLine.SetElement(item, 8, "Average", '-');
            item = StringLine.SetElement(item, 9, "Level", '-');
            HdaURI address = new HdaURI("");
            address.Server = ServerType.OPC_HDA.ToString();
            address.Group = "Plant";
            address.Item = item;

            // OPCHDAView.ReloadTagsAndSerialization rebuilds the document's items so from its tags.
            OPCHDAItemProperties read = new OPCHDAItemProperties(address.Uri, "Level");

            Assert.Equal("Tank1.Level", StringLine.GetElement(read.Item, 0, '-'));
            Assert.Equal("Average", read.ItemType);
            Assert.Equal(5, read.NumValues);
            Assert.Equal(1, read.StartTimeIndex);
            Assert.Equal("StartTag", read.StartTime);
            Assert.Equal(2, read.EndTimeIndex);
            Assert.Equal("True", read.Bounds);
            Assert.Equal("Synchronous", read.Sync);
            Assert.Equal("Level", read.Tag);
        }

        [Fact]
        public void HelperReachesTheHdaLibraryNextToTheProgramOrFallsBack()
        {
            string installPath = Paths.InstallPath;
            string folder = Path.Combine(Path.GetTempPath(), "hda-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Paths.InstallPath = folder;
                using (OpcHdaDllHelper missing = new OpcHdaDllHelper())
                {
                    Assert.Equal(StringTable.OpcDa_Browser_Status_UnspecifiedError, missing.Connect("localhost", "Vendor.HDA.1"));
                    Assert.Null(missing.GetServers("localhost"));
                    Assert.Equal(-1, missing.GetItemHandles(new[] { "Tank1.Level" }, new[] { 0 }, out int[] none, out _));
                    Assert.Null(none);
                }

                // The library's Runtime (SvOpcHDA.Runtime in SvOpcHDA.dll): this assembly carries one.
                File.Copy(typeof(SvOpcHDA.Runtime).Assembly.Location, Path.Combine(folder, "SvOpcHDA.dll"));
                using (OpcHdaDllHelper helper = new OpcHdaDllHelper())
                {
                    Assert.Equal(new[] { "plant-pc/Vendor.HDA.1" }, helper.GetServers("plant-pc"));
                    Assert.Equal("", helper.Connect("plant-pc", "Vendor.HDA.1"));
                    Assert.True(helper.IsConnected());
                    Assert.Equal(0, helper.GetItemHandles(new[] { "Tank1.Level", "Tank2.Level" }, new[] { 7, 8 }, out int[] server, out int[] errors));
                    Assert.Equal(new[] { 107, 108 }, server);
                    Assert.Equal(new[] { 0, 0 }, errors);
                    Assert.Equal(3, helper.GetAggregatesIndex("average"));
                }
            }
            finally
            {
                Paths.InstallPath = installPath;
            }
        }

        [Fact]
        public void ACopyOfAnItemKeepsItsResampleInterval()
        {
            // OPCHDAItemWrapper edits a clone of the item, and the clone is what the document saves.
            OPCHDAItemProperties item = new OPCHDAItemProperties();
            item.Item = "Tank1.Level";
            item.ItemType = "Average";
            item.ResampleInterval = 15;

            OPCHDAItemProperties copy = (OPCHDAItemProperties)item.Clone();

            Assert.Equal(15, copy.ResampleInterval);
        }

        [Fact]
        public void HelperStaysConnectedWhenTheLibraryLacksAMethodItIsAskedFor()
        {
            string installPath = Paths.InstallPath;
            string folder = Path.Combine(Path.GetTempPath(), "hda-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Paths.InstallPath = folder;
                // The test's Runtime has no CheckItemTypeImplemented.
                File.Copy(typeof(SvOpcHDA.Runtime).Assembly.Location, Path.Combine(folder, "SvOpcHDA.dll"));
                using (OpcHdaDllHelper helper = new OpcHdaDllHelper())
                {
                    Assert.Equal("", helper.Connect("plant-pc", "Vendor.HDA.1"));

                    Assert.False(helper.CheckItemTypeImplemented(1.5));

                    Assert.True(helper.IsConnected());
                }
            }
            finally
            {
                Paths.InstallPath = installPath;
            }
        }

        [Fact]
        public void ANewItemShowsEmptyStartAndEndTimesBeforeTheyAreSet()
        {
            // OPCHDAView.Insert adds a new row to the list before it gives the row its dates; the list's
            // StartTimeValue and EndTimeValue columns read the row then.
            OPCHDAClientEditor.Controls.OPCHDAItemWrapper item = new OPCHDAClientEditor.Controls.OPCHDAItemWrapper();

            Assert.Equal("", item.StartTimeValue);
            Assert.Equal("", item.EndTimeValue);
        }
    }
}

namespace SvOpcHDA
{
    /// <summary>
    /// The test's HDA library: the Runtime members OpcHdaDllHelper invokes, returning what SvOpcHDA's
    /// Runtime (084) returns: a status text, and { status, array, array } from GetItemHandles.
    /// </summary>
    public class Runtime
    {
        private string connected;

        public string[] GetServers(string hostName)
        {
            return new[] { hostName + "/Vendor.HDA.1" };
        }

        public string Connect(string remotePC, string serverName)
        {
            connected = serverName;
            return "";
        }

        public bool IsConnected()
        {
            return connected != null;
        }

        public object[] GetItemHandles(string[] itemID, int[] client)
        {
            return new object[] { 0, Array.ConvertAll(client, c => c + 100), new int[itemID.Length] };
        }

        public int GetAggregatesIndex(string name)
        {
            return name == "average" ? 3 : -1;
        }
    }
}
