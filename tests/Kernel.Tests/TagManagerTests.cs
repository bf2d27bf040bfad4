/*
 * Tests the static TagManager: creating, looking up, writing, converting, saving and reloading
 * tags, vectors and dynamic vectors, along with its static events and text substitution. Each test
 * resets the manager at its start and end, because tags and documents from one test would
 * otherwise remain for the next. NewDocument creates a named tag document whose FilePath points
 * into a per-instance temporary folder. A tag is created in a document and can then be found by
 * its bare name, as "@Name" or as "Document/Name". Handlers added to the static events are removed
 * in finally blocks, so later tests do not call them.
 */
using System;
using System.IO;
using Kernel.Tag;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// Tags created, written, read, saved and loaded through TagManager.
    /// </summary>
    [Collection("TagManager")]
    public class TagManagerTests : IDisposable
    {
        /// <summary>
        /// The folder is not created here; a save writes into it, and Dispose deletes it only if it
        /// exists.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tags-" + Guid.NewGuid().ToString("N"));

        public TagManagerTests()
        {
            TagManager.Reset();
        }

        public void Dispose()
        {
            TagManager.Reset();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private TagManager NewDocument(string name)
        {
            TagManager doc = TagManager.CreateManager(name, false);
            doc.FilePath = Path.Combine(folder, name + ".tg");
            return doc;
        }

        [Fact]
        public void CreatedTagIsWrittenAndReadBackWithItsChangeEvent()
        {
            NewDocument("Plant");
            Assert.True(TagManager.CreateTag("Plant", "Level", "Float"));

            // The "@" form and the "Plant/Level" form at 534 both reach the same tag.
            ITag tag = TagManager.GetITag("@Level");
            object seen = null;
            // The handler returns true and records the new value, so the test can confirm 12.5
            // passed through the change event.
            tag.Value.RegisterOnChanging((sender, index, newValue) => { seen = newValue; return true; });

            tag.Value.Value = 12.5;

            Assert.Equal(12.5, TagManager.GetITag("Plant/Level").Value.ValueReal);
            Assert.Equal(12.5, seen);
            Assert.Equal(EnumTagType.Float, tag.Type);
        }

        [Fact]
        public void SavedTagFileLoadsAgain()
        {
            TagManager doc = NewDocument("Line1");
            TagManager.CreateTag("Line1", "Speed", "Integer");
            TagManager.CreateTag("Line1", "Running", "Boolean");
            ITag speed = TagManager.GetITag("Speed");
            speed.Description.ValueString = "Belt speed";
            speed.InitialValue.ValueInt = 7;
            doc.Save();

            // After Reset the lookup gives null, which shows the reload below really reads the
            // saved file.
            TagManager.Reset();
            Assert.Null(TagManager.GetITag("Speed"));

            TagManager.ReloadPersistent(Path.Combine(folder, "Line1.tg"), false);

            ITag loaded = TagManager.GetITag("Speed");
            Assert.Equal("Belt speed", loaded.Description.ValueString);
            // The reloaded Value is 7, the InitialValue saved at 547, and the tag belongs to the
            // reloaded Line1 manager.
            Assert.Equal(7, loaded.Value.ValueInt);
            Assert.Same(TagManager.GetManager("Line1"), loaded.GetParent());
            Assert.IsAssignableFrom<ITagBool>(TagManager.GetITag("Running"));
        }

        [Fact]
        public void UnknownNamesAndRepeatedNamesAreRefused()
        {
            NewDocument("Plant");
            TagManager.CreateTag("Plant", "Level", "Float");

            Assert.Null(TagManager.GetITag("@Missing"));
            Assert.False(TagManager.IsValidTagName("@Missing", true));
            // The refusals tested: a name already used in the document, a document that does not
            // exist, and a type name that is not known.
            Assert.False(TagManager.CreateTag("Plant", "Level", "Integer"));
            Assert.False(TagManager.CreateTag("NoSuchDocument", "Other", "Integer"));
            Assert.False(TagManager.CreateTag("Plant", "Other", "NoSuchType"));
        }

        /// <summary>
        /// The rule a script's tag reference passes (TagsValidationRules.ValidateScript asks it with the name without its
        /// '@'), and the screens' form with the '@': an existing tag is accepted, a new valid name goes on to be offered
        /// as a new tag (it is no tag yet), a name of bad syntax or a reserved word is refused.
        /// </summary>
        [Fact]
        public void ReferenceRuleAcceptsExistingTagsAndValidNewNamesAndRefusesBadOnes()
        {
            NewDocument("Plant");
            TagManager.CreateTag("Plant", "Level", "Float");

            // TagsMap keys are upper case: "Level" is found as "LEVEL".
            Assert.True(TagManager.IsValidTagName("Level", true));
            Assert.True(TagManager.TagsMap.ContainsKey("LEVEL"));
            Assert.True(TagManager.IsValidTagName("@Level", true));
            // "Pump2" passes without being a tag, as a valid new name; "2Pump" starts with a
            // digit, "class" is a reserved word, and "@Pump2" is refused because with the '@' the
            // tag must exist.
            Assert.True(TagManager.IsValidTagName("Pump2", true));
            Assert.False(TagManager.TagsMap.ContainsKey("PUMP2"));
            Assert.False(TagManager.IsValidTagName("2Pump", true));
            Assert.False(TagManager.IsValidTagName("class", true));
            Assert.False(TagManager.IsValidTagName("@Pump2", true));
        }

        /// <summary>The alarms configuration's rename (old name, new name; "" when removed) reaches the alarms grids' handler.</summary>
        [Fact]
        public void AlarmEnumerationRenameReachesItsSubscribers()
        {
            var seen = new System.Collections.Generic.List<string>();
            // Each call is recorded as "old>new", so the empty new name of a removal shows up as
            // "Pumps>".
            TagManager.UpdateAlarmEnumerationHandler handler = (oldName, newName) => seen.Add(oldName + ">" + newName);
            TagManager.RegisterUpdateAlarmEnumerationEvent(handler);
            try
            {
                TagManager.UpdateAlarmEnumeration("Levels", "TankLevels");
                TagManager.UpdateAlarmEnumeration("Pumps", "");
            }
            finally
            {
                // Removed in finally so the static event does not keep this handler for later
                // tests.
                TagManager.UnregisterUpdateAlarmEnumerationEvent(handler);
            }
            Assert.Equal(new[] { "Levels>TankLevels", "Pumps>" }, seen);
        }

        [Fact]
        public void NewTagDialogSaveMakesATagOrAVectorAndExplainsARefusal()
        {
            NewDocument("Plant");
            string error = "";

            // Both SaveNewTag calls pass the document and type. With 0, 0 Level is a single tag;
            // with 1, 3 Levels becomes a vector whose GetAllITags lists 3 tags. The leading '@' is
            // accepted, because Level is found by its bare name afterwards.
            Assert.True(TagManager.SaveNewTag("@Level", "Float", "Plant", 0, 0, 0, 0, false, ref error));
            Assert.True(TagManager.SaveNewTag("Levels", "Integer", "Plant", 1, 3, 0, 0, false, ref error));
            Assert.NotNull(TagManager.GetITag("Level"));
            Assert.Equal(3, TagManager.GetAllITags(TagManager.GetTypeString("Levels"), null).Count);

            // A second "Level" is refused and the error names it; error is emptied before the next
            // call so the check sees only the new message.
            Assert.False(TagManager.SaveNewTag("Level", "Float", "Plant", 0, 0, 0, 0, false, ref error));
            Assert.Contains("Level", error);
            error = "";
            Assert.False(TagManager.SaveNewTag("1Level", "Float", "Plant", 0, 0, 0, 0, false, ref error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void ValueOfTheWrongTypeIsConvertedOrGivesTheTypesDefault()
        {
            NewDocument("Plant");
            TagManager.CreateTag("Plant", "Count", "Integer");
            ITag count = TagManager.GetITag("Count");

            // The string "42" is converted to the integer 42; "not a number" cannot be converted
            // and leaves 0.
            count.Value.Value = "42";
            Assert.Equal(42, count.Value.Value);

            count.Value.Value = "not a number";
            Assert.Equal(0, count.Value.Value);
        }

        [Fact]
        public void TheTagsOfAVectorAreListed()
        {
            // Builds a vector of 3 integers straight from the factory, without any document.
            AbstractVector vector = (AbstractVector)TagFactory.CreateTag("Integer", 3);

            Assert.Equal(3, TagManager.GetAllITags(vector, null).Count);
        }

        [Fact]
        public void DynamicVectorGrowsAndShrinksAndTellsTheRedundancyLink()
        {
            NewDocument("Plant");
            Assert.True(TagManager.CreateDynamicTag("Plant", "Queue", "Integer"));
            DynamicVector queue = TagManager.GetDynamicVector("Queue");
            string removed = null;
            TagManager.RemoveDynamicTagToRedundant handler = (name, index) => removed = name + "[" + index + "]";
            TagManager.RegisterRemoveDynamicTagToRedundantEvent(handler);
            try
            {
                // Two Adds give length 2; removing element 0 gives 1 and raises the event with the
                // tag's full name "Plant/Queue" and index 0.
                queue.Add();
                queue.Add();
                Assert.Equal(2, TagManager.DynamicLength("Queue"));

                queue.Remove(queue[0], false);
                Assert.Equal(1, TagManager.DynamicLength("Queue"));
                Assert.Equal("Plant/Queue[0]", removed);
            }
            finally
            {
                TagManager.UnregisterRemoveDynamicTagToRedundantEvent(handler);
            }
        }

        [Fact]
        public void TagReferencesInATextAreReplacedByTheirValues()
        {
            NewDocument("Plant");
            TagManager.CreateTag("Plant", "Level", "Integer");
            TagManager.GetITag("Level").Value.ValueInt = 3;

            // Known references are replaced by their values (3); an unknown "@Missing" is left as
            // written, whether it comes before or after a known one.
            Assert.Equal("level 3 m, @Missing", TagManager.ChangeTagsNameToValue("level @Level m, @Missing"));
            Assert.Equal("@Missing: 3 m", TagManager.ChangeTagsNameToValue("@Missing: @Level m"));
        }

        [Fact]
        public void TheDayOfWeekSystemTagReadsTheDayTheRuntimeWrites()
        {
            // The system tags must exist before GetSystemTag can find "DayOfWeek"; the written
            // DayOfWeek reads back with the same ToString text.
            TagManager.CreateSystemTags();
            DayOfWeek today = DateTime.Now.DayOfWeek;
            TagManager.GetSystemTag("DayOfWeek").Value.Value = today;

            Assert.Equal(today.ToString(), TagManager.GetSystemTag("DayOfWeek").Value.Value.ToString());
        }

        [Fact]
        public void ACsvRowOfATagSetsTheAddressAndInitialValueOfAnother()
        {
            ITag source = (ITag)TagFactory.CreateTag(EnumTagType.Integer);
            source.Description.ValueString = "Belt speed";
            // The communication string holds tabs, and the test expects it to survive the CSV copy
            // unchanged.
            source.Comm.ValueString = "Driver\tPLC1\tDB1.W4";
            source.InitialValue.ValueInt = 7;

            ITag target = (ITag)TagFactory.CreateTag(EnumTagType.Integer);
            // Assigning one tag's CSVParams to another copies its description, communication
            // string and initial value.
            target.CSVParams = source.CSVParams;

            Assert.Equal("Belt speed", target.Description.ValueString);
            Assert.Equal("Driver\tPLC1\tDB1.W4", target.Comm.ValueString);
            Assert.Equal(7, target.InitialValue.ValueInt);
        }

        /// <summary>
        /// A vector element whose index is another tag's value ("@Idx.Value") is followed by the property the reference
        /// names after the brackets.
        /// </summary>
        [Fact]
        public void PropertyAfterAnIndexNamingATagsValueIsTheOneResolved()
        {
            NewDocument("Plant");
            TagManager.CreateTag("Plant", "Idx", "Integer");
            string error = "";
            Assert.True(TagManager.SaveNewTag("Levels", "Integer", "Plant", 1, 3, 0, 0, false, ref error));
            // Idx is never written, and the test expects both index forms to pick element 0, so
            // "@Idx" and "@Idx.Value" resolve to the same index and ".Description" is then taken
            // from that element.
            ITag element = (ITag)((Vector1Dim)TagManager.GetTypeString("Levels"))[0];

            Assert.Same(element.Description, TagManager.GetPropertyFromName("@Levels[@Idx].Description"));
            Assert.Same(element.Description, TagManager.GetPropertyFromName("@Levels[@Idx.Value].Description"));
        }
    }
}
