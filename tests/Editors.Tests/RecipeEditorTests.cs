/*
 * These tests save a recipe's tag values to its own file through RecipeDocument.SaveRecipe, then
 * read them back with LoadRecipe and check the tags. The constructor gives each test a fresh
 * temporary project folder, resets the static TagManager and creates the "Plant" manager with five
 * tags. Dispose resets the TagManager again and removes the folder. The TagManager collection runs
 * these tests one at a time with other tests that use the same static manager. One test checks the
 * recipe undo history alone and touches no files.
 */
using System;
using System.Collections;
using System.IO;
using Kernel.Helpers;
using Kernel.Tag;
using RecipeEditor;
using RecipeEditor.Mementos;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// RecipeEditor: a recipe's values written to its own file (the text .rpf or the XML file) and
    /// read back into its tags, through RecipeDocument.SaveRecipe and LoadRecipe, the calls
    /// RecipeUtil.Save and Load make at run time. The recipe document's own file (.rcp) and its
    /// view can't run here: DataContractSerializer over an AbstractDocument, as the view, needs
    /// PresentationFramework.
    /// </summary>
    [Collection("TagManager")]
    public class RecipeEditorTests : IDisposable
    {
        /// <summary>
        /// The folder name is built per instance, and xUnit creates a new instance for each test,
        /// so no two tests share a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "recipe-" + Guid.NewGuid().ToString("N"));

        public RecipeEditorTests()
        {
            Directory.CreateDirectory(folder);
            // The path is given a trailing separator, and the tests expect recipe files under its
            // Recipe subfolder.
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            // Reset comes first so that tags left by another class in the collection cannot clash
            // with the ones created here.
            TagManager.Reset();
            // FilePath is set so that the dynamic-vector test can reload Plant.tg from disk after
            // a reset.
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Speed", "Integer");
            TagManager.CreateTag("Plant", "Level", "Float");
            TagManager.CreateTag("Plant", "Batch", "String");
            TagManager.CreateTag("Plant", "Started", "DateTime");
            // File holds a recipe file name for the test whose recipe path is "@File".
            TagManager.CreateTag("Plant", "File", "String");
        }

        public void Dispose()
        {
            TagManager.Reset();
            try
            {
                // The delete is recursive because the Recipe and Area subfolders hold files
                // written by the tests.
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // A background compile of an earlier test may log into the project folder set here.
            }
        }

        /// <summary>
        /// Every recipe document sits at Recipe/Bench.rcp. recipePath is either a plain name, as
        /// "Bench" gives Bench.rpf or Bench.xml, or "@" followed by the name of a tag that holds
        /// the file name.
        /// </summary>
        private RecipeDocument NewRecipe(string recipePath, params string[] tags)
        {
            RecipeDocument doc = new RecipeDocument();
            doc.Path = Path.Combine(folder, "Recipe", "Bench.rcp");
            doc.RecipePath = recipePath;
            foreach (string tag in tags)
                doc.RecipeItems.Add(new RcpItem(tag));
            return doc;
        }

        /// <summary>
        /// The lookup takes only the tag name, so Pressure from the Area/Pump manager is found the
        /// same way as Plant's tags.
        /// </summary>
        private static ITag Tag(string name) => TagManager.GetITag(name);

        [Theory]
        [InlineData(RecipeSaveMode.File, "Bench.rpf")]
        [InlineData(RecipeSaveMode.XML, "Bench.xml")]
        public void SavedRecipeGivesItsValuesBack(RecipeSaveMode mode, string file)
        {
            // The "@Level" item is written with an "@", yet the test expects the Level tag to get
            // its value back like the plain names.
            RecipeDocument doc = NewRecipe("Bench", "Speed", "@Level", "Batch", "Started");
            doc.SaveMode = mode;
            // A fixed time with whole seconds lets the loaded value be compared for exact
            // equality.
            DateTime started = new DateTime(2026, 3, 1, 6, 30, 0);
            Tag("Speed").Value.Value = 42;
            Tag("Level").Value.Value = 12.5;
            Tag("Batch").Value.Value = "B-7";
            Tag("Started").Value.Value = started;

            doc.SaveRecipe();
            Assert.True(doc.SaveResult);
            Assert.True(File.Exists(Path.Combine(folder, "Recipe", file)));

            // Every tag is set to a value that differs from the saved one, so the assertions can
            // only pass if the load writes the tags.
            Tag("Speed").Value.Value = 0;
            Tag("Level").Value.Value = 0.0;
            Tag("Batch").Value.Value = "";
            Tag("Started").Value.Value = DateTime.MinValue;
            doc.LoadRecipe();

            Assert.True(doc.LoadResult);
            Assert.Equal(42, Tag("Speed").Value.ValueInt);
            Assert.Equal(12.5, Tag("Level").Value.ValueReal);
            Assert.Equal("B-7", Tag("Batch").Value.ValueString);
            Assert.Equal(started, Convert.ToDateTime(Tag("Started").Value.Value));
        }

        [Fact]
        public void RecipeFileNamedByATagIsTheOneWrittenAndReadAndAMissingOneLoadsNothing()
        {
            // With "@File" the file name comes from the File tag, so this save writes Night.rpf.
            RecipeDocument doc = NewRecipe("@File", "Speed");
            Tag("File").Value.Value = "Night.rpf";
            Tag("Speed").Value.Value = 42;

            doc.SaveRecipe();
            Assert.True(File.Exists(Path.Combine(folder, "Recipe", "Night.rpf")));

            Tag("Speed").Value.Value = 5;
            Tag("File").Value.Value = "Day.rpf";
            // Day.rpf was never written, so the load fails, LoadResult is false and Speed keeps 5.
            doc.LoadRecipe();
            Assert.False(doc.LoadResult);
            Assert.Equal(5, Tag("Speed").Value.ValueInt);

            Tag("File").Value.Value = "Night.rpf";
            doc.LoadRecipe();
            Assert.True(doc.LoadResult);
            Assert.Equal(42, Tag("Speed").Value.ValueInt);
        }

        [Fact]
        public void LoadGivesTheDynamicVectorsTheRecipesMembersAndSavesTheirDocument()
        {
            // Queue is a dynamic vector that is given three elements holding 10, 11 and 12 before
            // the save.
            TagManager.CreateDynamicTag("Plant", "Queue", "Integer");
            DynamicVector queue = TagManager.GetDynamicVector("Queue");
            for (int i = 0; i < 3; i++)
                ((ITag)queue.Add()).Value.Value = 10 + i;
            RecipeDocument doc = NewRecipe("Queue", "Queue");
            doc.SaveRecipe();

            // After Clear the vector holds one element with 99, so the load must change its length
            // back to 3 and overwrite its values.
            queue.Clear();
            ((ITag)queue.Add()).Value.Value = 99;
            doc.LoadRecipe();

            Assert.True(doc.LoadResult);
            Assert.Equal(3, TagManager.DynamicLength("Queue"));
            Assert.Equal(new[] { 10, 11, 12 }, TagManager.GetAllITags("Queue", null).ConvertAll(t => t.Value.ValueInt));

            // After a reset, reloading Plant.tg from disk still gives a length of 3, which shows
            // the load also saved the tag document.
            TagManager.Reset();
            TagManager.ReloadPersistent(Path.Combine(folder, "Plant.tg"), false);
            Assert.Equal(3, TagManager.DynamicLength("Queue"));
        }

        [Fact]
        public void NestedUndoGroupsAreOneStepClosedByTheOuterEnd()
        {
            // The history holds ArrayList states.
            RecipeUndoRedoHistory<ArrayList> history = new RecipeUndoRedoHistory<ArrayList>(new ArrayList(), -1);

            history.BeginCompoundDo();
            history.Do(new RecipePathMemento(0, "A.rpf", 1, RecipeSaveMode.File));
            // The inner group's End only closes the inner group. The outer End closes everything,
            // so A, B and C become one compound step of three mementos.
            history.BeginCompoundDo();
            history.Do(new RecipePathMemento(0, "B.rpf", 1, RecipeSaveMode.File));
            history.EndCompoundDo();
            history.Do(new RecipePathMemento(0, "C.rpf", 1, RecipeSaveMode.File));
            history.EndCompoundDo();

            Assert.Equal(1, history.UndoCount);
            Assert.Equal(3, ((RecipeCompoundMemento<ArrayList>)history.PeekUndo()).Size);
        }

        [Theory]
        [InlineData(RecipeSaveMode.File)]
        [InlineData(RecipeSaveMode.XML)]
        public void ATagOfADocumentInASubfolderGetsItsValueBack(RecipeSaveMode mode)
        {
            // This second manager lives in the Area subfolder. The recipe mixes its Pressure tag
            // with Plant's Speed, and both must load back in either save mode.
            TagManager.CreateManager("Area/Pump", false).FilePath = Path.Combine(folder, "Area", "Pump.tg");
            TagManager.CreateTag("Area/Pump", "Pressure", "Integer");
            RecipeDocument doc = NewRecipe("Pump", "Pressure", "Speed");
            doc.SaveMode = mode;
            Tag("Pressure").Value.Value = 7;
            Tag("Speed").Value.Value = 42;

            doc.SaveRecipe();
            Tag("Pressure").Value.Value = 0;
            Tag("Speed").Value.Value = 0;
            doc.LoadRecipe();

            Assert.True(doc.LoadResult);
            Assert.Equal(7, Tag("Pressure").Value.ValueInt);
            Assert.Equal(42, Tag("Speed").Value.ValueInt);
        }
    }
}
