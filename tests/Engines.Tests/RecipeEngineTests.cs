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
using RecipeEditor;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// RecipeEngine: the runtime creates the engine and runs it; it loads the project's recipe
    /// documents and saves or applies a recipe when the document's trigger tags change. The documents'
    /// XML can't be read here (DataContractSerializer over a document needs WPF), so the editor the
    /// engine loads them through hands it documents made as the editor makes them.
    /// </summary>
    [Collection("TagManager")]
    public class RecipeEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "recipe-engine-" + Guid.NewGuid().ToString("N"));

        private readonly ProjectEditor editor = new ProjectEditor();

        private RecipeEngine.RecipeEngine engine;

        /// <summary>The project's documents, as LoadAllDocuments reads them from the Recipe folder.</summary>
        private class ProjectEditor : RecipeEditor.RecipeEditor
        {
            public readonly List<IDocument> Documents = new List<IDocument>();

            public override IList<IDocument> LoadAllDocuments()
            {
                return Documents;
            }
        }

        public RecipeEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            foreach (string tag in new[] { "Speed", "Load", "Save" })
                TagManager.CreateTag("Plant", tag, "Integer");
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

        private static ITagProperty Value(string tag) => TagManager.GetITag(tag).Value;

        /// <summary>Waits for the engine's cycles (100 ms) to take the tag's change.</summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void TheSaveTriggerSavesTheRecipeAndTheLoadTriggerAppliesItUntilTheEngineStops()
        {
            RecipeDocument document = (RecipeDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(Paths.RecipePath, "Bench." + editor.Extention);
            document.RecipePath = "Bench";
            document.RecipeItems.Add(new RcpItem("Speed"));
            document.TriggerSave = "@Save";
            document.TriggerLoad = "Load";
            editor.Documents.Add(document);
            engine = new RecipeEngine.RecipeEngine(editor);
            engine.Run(EngType.Threaded);

            Value("Speed").Value = 42;
            Value("Save").Value = 1;
            string file = Path.Combine(Paths.RecipePath, "Bench.rpf");
            WaitFor(() => File.Exists(file));
            Assert.True(File.Exists(file));

            Value("Speed").Value = 0;
            Value("Load").Value = 1;
            WaitFor(() => Value("Speed").ValueInt == 42);
            Assert.Equal(42, Value("Speed").ValueInt);

            // A threaded engine stops on its own thread: its trigger stays subscribed until it logs that it stopped.
            bool stopped = false;
            MessageData.RuntimeMessage logged = message => stopped |= message.m_sMessage == string.Format(StringTable.StoppedEngine, engine.EngineName);
            MessageData.RegisterOnRuntimeMessage(logged);
            engine.Stop();
            WaitFor(() => stopped);
            MessageData.UnregisterOnRuntimeMessage(logged);
            Value("Speed").Value = 0;
            Value("Load").Value = 2;
            Thread.Sleep(500);
            Assert.Equal(0, Value("Speed").ValueInt);
        }
    }
}
