/*
 * Records each tag that the feeder event reports, as name|type|document. It checks that only a tag
 * that was really created is reported, and only once, even though the same handler is registered
 * twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Kernel.Tag;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The tag pickers' feeder (003 TagPickerFeeder) hears of each tag a document gains through
    /// TagManager.RegisterOnUpdateTagPickerFeeder.
    /// </summary>
    [Collection("TagManager")]
    public class TagPickerFeederTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tags-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> heard = new List<string>();

        public TagPickerFeederTests()
        {
            TagManager.Reset();
            // Registered before the test body runs; Dispose removes it so the static event holds
            // no handler from this instance.
            TagManager.RegisterOnUpdateTagPickerFeeder(Heard);
        }

        public void Dispose()
        {
            TagManager.UnregisterOnUpdateTagPickerFeeder(Heard);
            TagManager.Reset();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private void Heard(string name, string type, string document)
        {
            heard.Add(name + "|" + type + "|" + document);
        }

        [Fact]
        public void ASavedNewTagReachesTheFeederOnceAndARefusedOneDoesNot()
        {
            TagManager doc = TagManager.CreateManager("Plant", false);
            doc.FilePath = Path.Combine(folder, "Plant.tg");
            string error = "";

            // A second registration of the same handler; the single entry heard shows it does not
            // cause a second call.
            TagManager.RegisterOnUpdateTagPickerFeeder(Heard);
            Assert.True(TagManager.SaveNewTag("@Level", "Float", "Plant", 0, 0, 0, 0, false, ref error));
            // A repeated name and an unknown document are refused, and neither reaches the feeder.
            Assert.False(TagManager.SaveNewTag("Level", "Float", "Plant", 0, 0, 0, 0, false, ref error));
            Assert.False(TagManager.CreateTag("NoSuchDocument", "Other", "Integer"));

            Assert.Equal(new[] { "Level|Float|" + doc.Name }, heard);
        }
    }
}
