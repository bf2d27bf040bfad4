using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using TunnelingEditor;
using Xunit;

// The compiler's generated source imports the function library (SVFunctionLibrary.dll, installed beside the
// program); on Linux it references the test host's assemblies, so this one stands in for it.
namespace ZentaDex.Libs
{
    internal static class InstalledLibrary
    {
    }
}

namespace Editors.Tests
{
    /// <summary>
    /// 059 TunnelingEditor: the tunneling document builds the library of its links (the expressions the
    /// tunneling engine runs to copy values between the linked tags) and keeps its full list in step with
    /// the view's. Its XML save and reload need WPF here (DataContractSerializer over the document), and
    /// the view is WPF.
    /// </summary>
    [Collection("TagManager")]
    public class TunnelingEditorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tunneling-" + Guid.NewGuid().ToString("N"));

        private readonly string projectPath = Paths.ProjectPath;

        public TunnelingEditorTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            foreach (string tag in new[] { "Source", "Target", "Pump", "Valve" })
                TagManager.CreateTag("Tags", tag, "Integer");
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

        private class TunnelingEngine : AbstractEngine
        {
            public override string EngineName => "Tunneling";
        }

        /// <summary>A new document of the editor, as AbstractEditor.CreateDocument makes it.</summary>
        private static TunDocument NewDocument(string name)
        {
            TunEditor editor = new TunEditor();
            IDocument document = editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(Paths.TunnelingPath, name + "." + editor.Extention);
            return (TunDocument)document;
        }

        private static TunItem Link(string left, TunDirection direction, string right)
        {
            return new TunItem { TagLeft = left, Direction = direction, TagRight = right };
        }

        /// <summary>The expressions of the links in the document's library, by name.</summary>
        private static string[] CompiledLinks(TunDocument document)
        {
            Assembly library = Assembly.Load(File.ReadAllBytes(Path.Combine(document.Folder, "SmartView.CustomLogic." + document.Name + ".dll")));
            return library.GetType("SmartView.CustomLogic." + document.Name).GetMethods()
                .Select(m => m.Name).Where(n => n.StartsWith(document.Name + "_Item")).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ADocumentLinkingTwoTagsBuildsTheExpressionTheEngineRuns()
        {
            TunDocument document = NewDocument("Link");
            TunItem link = Link("@Source", TunDirection.FromTo, "@Target");
            document.AddItem(link);

            Assert.True(document.BuildDll(false));
            Assert.False(link.HasError);

            // The engine loads the document's library for the link's expression and runs it on the tags.
            ILogicalCompiler library = new LogicalFactory().CreateCompiler(true);
            library.Name = "Link";
            library.Path = document.Folder;
            library.Units.Add(link.TagExpressionLeft);
            Assert.True(library.Load());
            link.TagExpressionLeft.Subscribe(new TunnelingEngine(), null, 1, true);
            TagManager.GetITag("Source").Value.Value = 42;
            Assert.Equal(42, link.TagExpressionLeft.Execute<int>(null));
        }

        [Fact]
        public void EachDirectionBuildsTheSideItCopiesFromAndLinksThatCannotRunAreLeftOut()
        {
            TunDocument document = NewDocument("Links");
            TunItem scaled = Link("@Source * 2", TunDirection.FromTo, "@Target");
            TunItem bothWithExpression = Link("@Source * 2", TunDirection.Both, "@Target");
            TunItem back = Link("@Pump", TunDirection.ToFrom, "@Valve + 1");
            TunItem blank = new TunItem();
            TunItem off = Link("@Pump", TunDirection.None, "@Valve");
            TunItem both = Link("@Pump", TunDirection.Both, "@Valve");
            TunItem intoExpression = Link("@Source", TunDirection.FromTo, "@Target * 2");
            foreach (TunItem item in new[] { scaled, bothWithExpression, back, blank, off, both, intoExpression })
                document.AddItem(item);

            Assert.True(document.BuildDll(false));

            // Rows are numbered over the links built only: "->" builds its left side, "<-" its right
            // side, "<->" both; a side written to must be a tag.
            Assert.Equal(new[] { "Links_ItemLeft0", "Links_ItemLeft2", "Links_ItemRight1", "Links_ItemRight2" }, CompiledLinks(document));
            Assert.True(bothWithExpression.HasError);
            Assert.True(intoExpression.HasError);
            Assert.False(scaled.HasError || back.HasError || off.HasError || both.HasError);
            Assert.Null(off.TagExpressionLeft);
        }

        [Fact]
        public void ARepeatedLinkIsFoundAndItsDirectionRefused()
        {
            TunItem first = Link("@Pump", TunDirection.FromTo, "@Valve");
            first.ItemRow = 0;
            TunItem second = Link("@Pump", TunDirection.ToFrom, "@Valve");
            second.ItemRow = 1;
            List<TunItem> rows = new List<TunItem> { first, second };
            // The view's check (TunView.CanConfigureDirection): the item with the new direction must repeat no row.
            second.RegisterOnCanConfigureDirection((item, direction) =>
                !rows.Exists(row => new TunItem { TagLeft = item.TagLeft, Direction = direction, TagRight = item.TagRight, ItemRow = item.ItemRow }.Compare(row)));

            Assert.False(first.Compare(first));
            Assert.False(second.Compare(first));

            second.Direction = TunDirection.FromTo;
            Assert.Equal(TunDirection.ToFrom, second.Direction);
            Assert.Contains("@Pump -> @Valve", second.Warning);

            // Once the other row no longer repeats it, setting the direction again clears the warning.
            first.Direction = TunDirection.Both;
            second.Direction = TunDirection.ToFrom;
            Assert.Equal("", second.Warning);
            second.Direction = TunDirection.FromTo;
            Assert.Equal(TunDirection.FromTo, second.Direction);
        }

        [Fact]
        public void TheFullListFollowsTheViewsRowsAndLoadsInBatches()
        {
            TunDocument document = new TunDocument();
            TunItem first = Link("@Pump", TunDirection.FromTo, "@Valve");
            TunItem inserted = Link("@Source", TunDirection.FromTo, "@Target");
            TunItem last = Link("@Valve", TunDirection.FromTo, "@Pump");
            document.AddItem(first);
            document.AddItem(last);

            // A row the view inserts (a paste, an import before the blank row) takes the same place in the list saved.
            document.Items.Insert(1, inserted);
            Assert.Equal(new[] { first, inserted, last }, document.InternalItems);
            document.Items.Remove(inserted);
            Assert.Equal(new[] { first, last }, document.InternalItems);
            // Rows the view drops while the document opens stay in it.
            document.IsOpening = true;
            document.Items.Remove(last);
            Assert.Equal(new[] { first, last }, document.InternalItems);

            // A document read back queues its items and the view takes them 200 at a time.
            TunDocument read = new TunDocument();
            for (int i = 0; i < 450; i++)
            {
                TunItem item = Link("@Pump", TunDirection.FromTo, "@Valve");
                read.InternalItems.Add(item);
                read.ItemsToAdd.Add(item);
            }
            Assert.False(read.InsertNonAddedItems());
            Assert.False(read.InsertNonAddedItems());
            Assert.Equal(400, read.Items.Count);
            Assert.True(read.InsertNonAddedItems());
            Assert.Equal(450, read.Items.Count);
            Assert.Equal(450, read.InternalItems.Count);
        }

        [Fact]
        public void EditingALinkAddedToTheDocumentMarksTheDocumentChanged()
        {
            TunDocument document = NewDocument("Edited");
            TunItem link = Link("@Source", TunDirection.FromTo, "@Target");
            document.AddItem(link);
            document.IsDirty = false;
            List<string> changed = new List<string>();
            document.RegisterOnPropertyChanged((sender, e) => changed.Add(e.PropertyName));

            link.TagLeft = "@Pump";

            Assert.Contains("TagLeft", changed);
            Assert.True(document.IsDirty);
        }
    }
}
