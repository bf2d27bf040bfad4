using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using TunnelingEditor;
using Xunit;

// The generated source of the links' library imports the function library (SVFunctionLibrary.dll) and the
// language editor's library, installed beside the program; on Linux the compiler references the test host's
// assemblies, so these namespaces stand in for them.
namespace ZentaDex.Libs
{
    internal static class TunnelingEngineTestsImport
    {
    }
}

namespace LanguageEditor
{
    internal static class TunnelingEngineTestsImport
    {
    }
}

namespace Engines.Tests
{
    /// <summary>
    /// TunnelingEngine: the runtime creates the engine and runs it; it loads the project's tunneling
    /// documents, loads their links' library and copies the linked tags' values. The documents' XML can't
    /// be read here (DataContractSerializer over a document needs WPF), so the editor the engine loads
    /// them through hands it documents made as the editor makes them.
    /// </summary>
    [Collection("TagManager")]
    public class TunnelingEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tunneling-engine-" + Guid.NewGuid().ToString("N"));

        private readonly ProjectEditor editor = new ProjectEditor();

        private TunnelingEngine.TunnelingEngine engine;

        /// <summary>The project's documents, as LoadAllDocuments reads them from the Tunneling folder.</summary>
        private class ProjectEditor : TunEditor
        {
            public readonly List<IDocument> Documents = new List<IDocument>();

            public override IList<IDocument> LoadAllDocuments()
            {
                return Documents;
            }
        }

        public TunnelingEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            foreach (string tag in new[] { "Source", "Target", "Pump", "Valve", "Run" })
                TagManager.CreateTag("Tags", tag, "Integer");
        }

        public void Dispose()
        {
            engine?.Stop();
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log (RuntimeLogger, in the project's Logs folder) is written in the background.
            }
        }

        private TunDocument Document(string name, string enable, params TunItem[] items)
        {
            TunDocument document = (TunDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(Paths.TunnelingPath, name + "." + editor.Extention);
            document.Enable = enable;
            foreach (TunItem item in items)
                document.AddItem(item);
            editor.Documents.Add(document);
            return document;
        }

        private static TunItem Link(string left, TunDirection direction, string right)
        {
            return new TunItem { TagLeft = left, Direction = direction, TagRight = right };
        }

        private static ITagProperty Value(string tag) => TagManager.GetITag(tag).Value;

        private void Start()
        {
            engine = new TunnelingEngine.TunnelingEngine(editor);
            engine.Run(EngType.Threaded);
        }

        /// <summary>Waits for the engine's cycles (100 ms) to take the tag's change.</summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void ALinkCopiesItsTagToItsTargetUntilTheEngineStops()
        {
            Document("Link", "TRUE", Link("@Source", TunDirection.FromTo, "@Target"));
            Start();

            Value("Source").Value = 42;
            WaitFor(() => Value("Target").ValueInt == 42);
            Assert.Equal(42, Value("Target").ValueInt);

            // A threaded engine stops on its own thread: its link stays subscribed until it logs that it stopped.
            bool stopped = false;
            MessageData.RuntimeMessage logged = message => stopped |= message.m_sMessage == string.Format(StringTable.StoppedEngine, engine.EngineName);
            MessageData.RegisterOnRuntimeMessage(logged);
            engine.Stop();
            WaitFor(() => stopped);
            MessageData.UnregisterOnRuntimeMessage(logged);
            Value("Source").Value = 7;
            Thread.Sleep(500);
            Assert.Equal(42, Value("Target").ValueInt);
        }

        [Fact]
        public void BothDirectionsCopyEachWayAnExpressionIsCopiedAsItsValueAndADisabledDocumentCopiesNothing()
        {
            Document("Plant", "@Run == 1",
                Link("@Source * 2", TunDirection.FromTo, "@Target"),
                Link("@Pump", TunDirection.Both, "@Valve"));
            Value("Run").Value = 1;
            Start();

            Value("Source").Value = 5;
            Value("Pump").Value = 3;
            WaitFor(() => Value("Target").ValueInt == 10 && Value("Valve").ValueInt == 3);
            Assert.Equal(10, Value("Target").ValueInt);
            Assert.Equal(3, Value("Valve").ValueInt);

            Value("Valve").Value = 8;
            WaitFor(() => Value("Pump").ValueInt == 8);
            Assert.Equal(8, Value("Pump").ValueInt);

            // The document's Enable expression is read at each copy.
            Value("Run").Value = 0;
            Value("Source").Value = 6;
            Thread.Sleep(500);
            Assert.Equal(10, Value("Target").ValueInt);
        }
    }
}
