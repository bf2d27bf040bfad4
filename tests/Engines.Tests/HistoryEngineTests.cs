using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using ConfigSuite.Internationalization;
using HistoryEngine;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// HistoryEngine (035): the HistoryManager the engine samples through. A tag configured for on-change history
    /// (the project's default: HistoryType 0, the protobuf-net files of the project's History folder) is sampled as
    /// the engine's OnEvent hands its changes on, the samples are written by the manager's queue and read back from
    /// the day's file. The engine class itself waits for 086 (see build/HistoryEngine/parts).
    /// </summary>
    [Collection("TagManager")]
    public class HistoryEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "history-" + Guid.NewGuid().ToString("N"));

        private readonly string projectPath = Paths.ProjectPath;

        private readonly HistoryManager manager;

        public HistoryEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Level", "Integer");
            manager = new HistoryManager();

            // The item as a history document holds it; the engine (SubscribeItemStatus) hands it its document's
            // save trigger, here an enabled one.
            HistoryEditor.HistoryItem item = new HistoryEditor.HistoryItem { TagName = "Level", IsOnTagChanged = true, IsTimeFrequency = false };
            item.RegisterOnCheckDocumentStatus(() => true);
            manager.AddHistoryItem("Level", item);
        }

        public void Dispose()
        {
            TagManager.Reset();
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log (RuntimeLogger, in the project's Logs folder) is written in the background.
            }
        }

        /// <summary>The tag changes, and the engine hands the change on as its OnEvent does.</summary>
        private void Change(int value)
        {
            ITag tag = TagManager.GetITag("Level");
            tag.Value.Value = value;
            manager.OnTagEvent("Level", new HistoryEngItem(tag), true);
        }

        /// <summary>Waits for the manager's writer task to put the day's file's records there.</summary>
        private int WaitForRecords(int count)
        {
            string file = Path.Combine(Paths.HistoryPath, string.Format("LEVEL_{0:yyyyMMdd}.HF", DateTime.Now));
            Stopwatch watch = Stopwatch.StartNew();
            int records = 0;
            while (watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                if (File.Exists(file))
                {
                    using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        records = ProtoBuf.Serializer.DeserializeItems<HistoryEngItem>(stream, ProtoBuf.PrefixStyle.Base128, 0).Count();
                    if (records >= count)
                        break;
                }
                Thread.Sleep(50);
            }
            return records;
        }

        [Fact]
        public void SamplesWrittenOnChangeAreReadBackForTheirDay()
        {
            DateTime before = DateTime.Now;
            Change(10);
            Assert.Equal(1, WaitForRecords(1));
            Change(20);
            // The same value again: the dead band drops it, so the file keeps two records.
            Change(20);
            Thread.Sleep(500);
            Assert.Equal(2, WaitForRecords(2));

            IList<HistoryEngItem> read = manager.GetHistoryDataFromFile("Level", DateTime.Today);
            Assert.Equal(new[] { "10", "20" }, read.Select(i => i.Value));
            Assert.All(read, i => Assert.InRange(i.TimeFormatted, before.AddSeconds(-1), DateTime.Now));

            // The items a history read returns (HistoryService, the web's history), in time order.
            List<Kernel.History.HistoryItem> items = manager.ConvertItems("Level", read.ToList(), 0);
            Assert.Equal(new[] { "10", "20" }, items.Select(i => i.Value));
            Assert.All(items, i => Assert.Equal("Level", i.TagName));
        }

        [Fact]
        public void ADayOrATagWithoutSamplesReadsEmpty()
        {
            Change(10);
            Assert.Equal(1, WaitForRecords(1));

            Assert.Empty(manager.GetHistoryDataFromFile("Level", DateTime.Today.AddDays(-1)));
            Assert.Empty(manager.GetHistoryDataFromFile("Other", DateTime.Today));
        }

        /// <summary>
        /// A history read (the engine's getHistoryData, IGetHistoryData) over a range that crosses midnight
        /// but is shorter than a day: both days' files are read.
        /// </summary>
        [Fact]
        public void ARangeAcrossMidnightReadsBothDaysFiles()
        {
            DateTime evening = new DateTime(2024, 3, 1, 23, 30, 0);
            DateTime morning = new DateTime(2024, 3, 2, 0, 30, 0);
            Directory.CreateDirectory(Paths.HistoryPath);
            // Each sample in its day's file, as the manager's writer puts it (UTC ticks, length-prefixed).
            foreach (var sample in new[] { (evening, "10"), (morning, "20") })
            {
                string file = Path.Combine(Paths.HistoryPath, string.Format("LEVEL_{0:yyyyMMdd}.HF", sample.Item1));
                using (FileStream stream = new FileStream(file, FileMode.Append, FileAccess.Write))
                {
                    HistoryEngItem record = new HistoryEngItem { Value = sample.Item2, Quality = 192, Timestamp = sample.Item1.ToUniversalTime().Ticks };
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(stream, record, ProtoBuf.PrefixStyle.Base128);
                }
            }

            HistoryEngine.HistoryEngine engine = new HistoryEngine.HistoryEngine();
            // The tag's item, as the engine's manager holds it once the document is loaded.
            engine.Manager.AddHistoryItem("Level", new HistoryEditor.HistoryItem { TagName = "Level", IsOnTagChanged = true, IsTimeFrequency = false });
            Dictionary<string, IEnumerable<HistoryEngItem>> read = engine.getHistoryData(new List<string> { "Level" }, evening.AddMinutes(-30), morning.AddMinutes(30));

            Assert.Equal(new[] { "10", "20" }, read["Level"].Select(i => i.Value));
        }

        /// <summary>
        /// A document saved with a save trigger and a sampling period taken from a tag, run as the runtime runs
        /// the engine: its load subscribes both tags and registers every item of the document.
        /// </summary>
        [Fact]
        public void EveryItemOfADocumentWithATriggerAndAFrequencyTagIsLoaded()
        {
            TagManager.CreateTag("Plant", "Flow", "Integer");
            TagManager.CreateTag("Plant", "Save", "Integer");
            TagManager.CreateTag("Plant", "Period", "Integer");
            TagManager.GetITag("Period").Value.Value = 1000;
            HistoryEditor.HistEditor editor = new HistoryEditor.HistEditor();
            HistoryEditor.HistoryDocument document = (HistoryEditor.HistoryDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(editor.Path, "Plant." + editor.Extention);
            document.Trigger = "@Save";
            document.DefaultItem = new HistoryEditor.HistoryItem { IsTimeFrequency = true, TimeFrequency = "@Period", IsTrigger = true, SaveTrigger = "@Save" };
            foreach (string tagName in new[] { "Level", "Flow" })
                document.Items.Add(new HistoryEditor.HistoryItem { TagName = tagName, IsTimeFrequency = true, TimeFrequency = "@Period", IsTrigger = true, SaveTrigger = "@Save" });
            Directory.CreateDirectory(Path.GetDirectoryName(document.Path));
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(HistoryEditor.HistoryDocument)).WriteObject(writer, document);

            HistoryEngine.HistoryEngine engine = new HistoryEngine.HistoryEngine();
            bool stopped = false;
            MessageData.RuntimeMessage logged = message => stopped |= message.m_sMessage == string.Format(StringTable.StoppedEngine, "History");
            MessageData.RegisterOnRuntimeMessage(logged);
            try
            {
                // Run returns once the engine's Starting, which loads the project's documents, has finished.
                engine.Run(EngType.Threaded);

                Assert.True(engine.Manager.IsTagMonitored("Level"));
                Assert.True(engine.Manager.IsTagMonitored("Flow"));
            }
            finally
            {
                // The engine stops on its own thread: the project's files stay until it logs that it stopped.
                engine.Stop();
                for (int i = 0; i < 100 && !stopped; i++)
                    Thread.Sleep(50);
                MessageData.UnregisterOnRuntimeMessage(logged);
            }
        }
    }
}
