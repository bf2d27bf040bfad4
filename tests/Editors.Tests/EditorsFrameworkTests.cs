/*
 * Tests for the tag pickers' feeder, a screen script's call rewriting and a Siemens driver row's
 * change notices, run without WPF. TagPickerFeeder is one shared instance for the whole process,
 * and TagManager keeps static state. So every test starts from a reset TagManager, and Dispose
 * clears the feeder entries of each document name the tests use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Editors.Controls;
using Kernel.Tag;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// The editors' framework (003) where it needs no WPF: the tag pickers' feeder kept in step with
    /// the tag documents, and the rewriting of a screen script's calls for the web runtime.
    /// </summary>
    [Collection("TagManager")]
    public class EditorsFrameworkTests : IDisposable
    {
        public EditorsFrameworkTests()
        {
            // TagManager's static state is reset before each test. The [Collection] attribute
            // makes xUnit run this class one test at a time with the other classes that share that
            // state.
            TagManager.Reset();
        }

        public void Dispose()
        {
            foreach (string document in new[] { "Old", "New", "Other", "A", "B" })
                TagPickerFeeder.Instance.UpdateTagsPickerFeederOnDeleteDocument(document);
            TagManager.Reset();
        }

        [Fact]
        public void ARenamedDocumentTakesAllItsFeederEntries()
        {
            TagPickerFeeder feeder = TagPickerFeeder.Instance;
            feeder.UpdateTagsPickerAddTag("Pump", "Integer", "Old");
            feeder.UpdateTagsPickerAddTag("Valve", "Integer", "Other");
            feeder.UpdateTagsPickerAddTag("Level", "Float", "Old");

            feeder.UpdateTagsPickerFeederOnRenameDocument(new TagManager("New"), "Old");

            Assert.DoesNotContain(feeder.Feeder, item => item.Document == "Old");
            Assert.Equal(new[] { "Pump", "Level" }, feeder.Feeder.Where(item => item.Document == "New").Select(item => item.Name));
        }

        [Fact]
        public void ADocumentsUpdateLeavesTheTypeOfAnotherDocumentsTagOfTheSameName()
        {
            TagPickerFeeder feeder = TagPickerFeeder.Instance;
            feeder.UpdateTagsPickerAddTag("Pump", "Integer", "A");
            TagManager b = TagManager.CreateManager("B", false);
            Assert.True(TagManager.CreateTag("B", "Pump", "Float"));

            // B holds its own "Pump" typed Float. Updating from B must not retype A's "Pump",
            // which stays Integer, so entries are told apart by document as well as by name.
            feeder.UpdateTagsPickerFeeder(b);

            Assert.Equal("Integer", feeder.Feeder.Single(item => item.Document == "A" && item.Name == "Pump").Type);
        }

        [Fact]
        public void EachOpenGraphicCallOfAScreenScriptIsRewrittenInPlace()
        {
            string code = "var d = new JSDictionary(); Window.OpenGraphic(\"A\", d); Window.OpenGraphic(\"B\", d);";

            string fixedCode = new AbstractPropertyContainer().FixObjectCalls(code, new Dictionary<string, string>());

            // Each OpenGraphic call's dictionary argument d becomes two arguments, d.dicKeys and
            // d.dicValues. The doubled spaces are part of the rewrite's output, so the match is
            // exact.
            Assert.Equal("var d = new JSDictionary(); Window.OpenGraphic(\"A\",  d.dicKeys,  d.dicValues);"
                + " Window.OpenGraphic(\"B\",  d.dicKeys,  d.dicValues);", fixedCode);
        }

        [Fact]
        public void ADriverRowsAddressChangeIsNoticedUnderAddress()
        {
            var row = new Editors.Controls.Driver.TagsGridSiemensItem();
            var names = new List<string>();
            row.PropertyChanging += (s, e) => names.Add(e.PropertyName);
            row.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            // One assignment raises PropertyChanging and then PropertyChanged, both under
            // "Address", so two entries are expected.
            row.Address = "A1";

            Assert.Equal(new[] { "Address", "Address" }, names);
        }
    }
}
