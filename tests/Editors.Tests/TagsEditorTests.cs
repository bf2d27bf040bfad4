/*
 * These tests cover the tags editor's CSV import and some of its property sheets. The constructor
 * gives each test its own temporary folder and resets the static TagManager. It also opens fresh
 * project settings with a ";" separator and the WARNING log level, and registers OnOutput to
 * collect every message. Dispose undoes these steps in reverse. WriteCsv puts a version line at
 * the top of each file, and Import asserts that the import succeeds before returning the imported
 * list. The other tests check the watchdog and deviation alarm editors, a float tag's initial
 * value and the sheets chosen for a folder of bool tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using Kernel.Tag;
using TagsEditor;
using Xunit;
using Editors.PropertyObjects;
using TagsEditor.PropertyObjects;

namespace Editors.Tests
{
    /// <summary>
    /// The tags editor's CSV import (ImportExport's import runs TagImporter: CheckVersion, CanImport,
    /// Import) over a file the test writes: the tags it lists, and a bad line reported as the
    /// importer reports it (a warning carrying the line number, the row skipped). Its documents and
    /// views reach WPF types (AbstractDocument's serializer), so a tags document's save is not run here.
    /// </summary>
    [Collection("TagManager")]
    public class TagsEditorTests : IDisposable
    {
        /// <summary>
        /// The folder name includes a new Guid for each instance, and xUnit creates an instance per
        /// test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "TagsEditorTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This collects every message output during the test, and the bad-line test then filters
        /// it down to warnings.
        /// </summary>
        private readonly List<MessageData> messages = new List<MessageData>();

        public TagsEditorTests()
        {
            Directory.CreateDirectory(dir);
            TagManager.Reset();
            ProjectSettingsHandler.newProjectSettings(Path.Combine(dir, "project.xml"));
            // The separator must match the ";" that every line written by WriteCsv uses.
            ProjectSettingsHandler.ExportSeparator = ";";
            // The bad-line test expects the importer's warnings to reach OnOutput when this level
            // is set.
            ProjectSettingsHandler.LogLevel = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING;
            MessageData.RegisterOnOutputMessage(OnOutput);
        }

        public void Dispose()
        {
            // Unregistering the handler before the settings are closed stops messages from
            // reaching a list whose test has finished.
            MessageData.UnregisterOnOutputMessage(OnOutput);
            ProjectSettingsHandler.CloseProjectSettings(false);
            TagManager.Reset();
            Directory.Delete(dir, true);
        }

        private void OnOutput(MessageData msg)
        {
            messages.Add(msg);
        }

        private string WriteCsv(params string[] rows)
        {
            string file = Path.Combine(dir, "tags.csv");
            File.WriteAllLines(file, new[] { "Version;4.1.5.0" }.Concat(rows));
            return file;
        }

        private static IList<string> Import(TagImporter importer)
        {
            IList<string> imported = new List<string>();
            // Import returns success and fills the list through ref. It returns true even when bad
            // rows are skipped.
            Assert.True(importer.Import(ref imported));
            return imported;
        }

        [Fact]
        public void ImportCreatesTheTagsTheFileLists()
        {
            TagManager manager = new TagManager("Plant");
            // A "%" header row names the columns. Speeds has dimension 1 and Size1 4, so it must
            // become a Vector1Dim with 4 elements. The file ends with the "%End" row.
            string file = WriteCsv(
                "%Name;Type;Dynamic;Reserved;Dimension;Size1;Size2;Size3",
                "Pump;Integer;FALSE;;0;0;0;0",
                "Level;Float;FALSE;;0;0;0;0",
                "Run;Boolean;FALSE;;0;0;0;0",
                "Label;String;FALSE;;0;0;0;0",
                "Speeds;Integer;FALSE;;1;4;0;0",
                "%End");
            TagImporter importer = new TagImporter(file, manager);

            Assert.True(importer.CheckVersion());
            Assert.True(importer.CanImport());
            Import(importer);

            // The tags are expected in the manager in the same order as the file's rows.
            Assert.Equal(new[] { "Pump", "Level", "Run", "Label", "Speeds" }, manager.Tags.Cast<ITypeString>().Select(t => t.AtomicName));
            Assert.Equal(EnumTagType.Integer, manager.GetTag("Pump").Type);
            Assert.Equal(EnumTagType.Float, manager.GetTag("Level").Type);
            Assert.Equal(EnumTagType.Boolean, manager.GetTag("Run").Type);
            Assert.Equal(EnumTagType.String, manager.GetTag("Label").Type);
            // With false, IsType does not require an exact type match, so a type derived from
            // Vector1Dim would also pass.
            Vector1Dim speeds = Assert.IsType<Vector1Dim>(manager.Get("Speeds"), false);
            Assert.Equal(4, speeds.Count);
        }

        [Fact]
        public void ABadLineIsReportedWithItsLineNumberAndSkipped()
        {
            TagManager manager = new TagManager("Plant");
            // File lines: 1 is the version, 2 is Pump, 3 is Valve with the unknown type Widget, 4
            // is Flow with the invalid dimension 5, 5 is Level and 6 is End. That is why the
            // warnings carry line numbers 3 and 4.
            string file = WriteCsv(
                "Pump;Integer;FALSE;;0;0;0;0",
                "Valve;Widget;FALSE;;0;0;0;0",
                "Flow;Float;FALSE;;5;0;0;0",
                "Level;Float;FALSE;;0;0;0;0",
                "%End");
            TagImporter check = new TagImporter(file, manager);
            // CanImport reports the unknown type before any import. A fresh importer is then used
            // to import the same file.
            Assert.False(check.CanImport());
            Assert.Equal("Widget", check.getInvalidTypesNames());

            Import(new TagImporter(file, manager));

            // Only the valid rows become tags: Valve and Flow are skipped while Pump and Level
            // keep their order.
            Assert.Equal(new[] { "Pump", "Level" }, manager.Tags.Cast<ITypeString>().Select(t => t.AtomicName));
            string[] warnings = messages.Where(m => m.m_Severity == ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING).Select(m => m.m_sMessage).ToArray();
            Assert.Equal(new[]
            {
                string.Format(StringTable.LogError_Message, 3, StringTable.InvalidType_Message + " - Valve - Widget"),
                string.Format(StringTable.LogError_Message, 4, StringTable.InvalidDimension_Message + " - Flow - 5"),
            }, warnings);
        }

        [Fact]
        public void ReRegisteringASecondHandlerOnTheWatchDogEditorReturns()
        {
            var editor = new TagsEditor.PropertyObjects.TPropertyWatchDogAlarm();
            System.ComponentModel.PropertyChangedEventHandler first = (s, e) => { };
            System.ComponentModel.PropertyChangedEventHandler second = (s, e) => { };
            editor.RegisterOnPropertyChanged(first);
            // Two handlers are registered so that second is not the first subscriber when it is
            // registered again.
            editor.RegisterOnPropertyChanged(second);

            // The handler is not the first subscriber, so it is matched past index 0.
            Assert.True(System.Threading.Tasks.Task.Run(() => editor.RegisterOnPropertyChanged(second)).Wait(5000));
        }

        [Fact]
        public void AMultiSelectionEditOfTheDeviationTimeToLevelUpReachesTheAlarm()
        {
            // Both tags have the deviation alarm enabled, so each editor has an alarm to read from
            // and write to.
            TagFloat source = new TagFloat(true) { IsDeviationAlarmEnabled = true };
            TagFloat target = new TagFloat(true) { IsDeviationAlarmEnabled = true };
            var edited = new TagsEditor.PropertyObjects.TPropertyDeviationAlarm(source);
            var other = new TagsEditor.PropertyObjects.TPropertyDeviationAlarm(target);
            // Only the edited editor gets the new time, and the other tag's editor must copy it
            // over through SetValue.
            edited.DeviationTimeToLevelUp.Value = 7;

            // The sample tag passes on the name its editor reported as changed.
            other.SetValue(edited, "DeviationTimeToLevelUp");

            Assert.Equal(7, target.DeviationAlarm.TimeToLevelUp.ValueInt);
        }

        [Fact]
        public void AnExistingArrayFirstMetAsAnElementLineIsResizedInPlace()
        {
            TagManager manager = new TagManager("Plant");
            // The first import creates Speeds with 4 elements.
            Import(new TagImporter(WriteCsv("Speeds;Integer;FALSE;;1;4;0;0", "%End"), manager));

            // The second file names the element Speeds[0] with Size1 8. The test expects no new
            // tag named Speeds[0]; instead the existing Speeds grows to 8 elements.
            Import(new TagImporter(WriteCsv("Speeds[0];Integer;FALSE;;1;8;0;0", "%End"), manager));

            Assert.Equal(new[] { "Speeds" }, manager.Tags.Cast<ITypeString>().Select(t => t.AtomicName));
            Vector1Dim speeds = Assert.IsType<Vector1Dim>(manager.Get("Speeds"), false);
            Assert.Equal(8, speeds.Count);
        }

        [Fact]
        public void ClearingAFloatTagsInitialValueKeepsTheTagsValue()
        {
            TagManager manager = new TagManager("Plant");
            // The initial value is set after the tag is added to the manager, and then the
            // property sheet is built over the tag.
            ITag level = new TagFactory().Create(EnumTagType.Float);
            manager.Add("Level", level);
            level.InitialValue.ValueReal = 2.5;
            TPropertyTag property = new TPropertyTag("Level", level, false);

            ((ValidatedPropEditDouble)property.InitialValue).Value = null;

            Assert.Equal(2.5, level.InitialValue.ValueReal);
        }

        [Fact]
        public void SelectingAFolderOfBoolTagsGivesEachTagItsOwnBoolSheet()
        {
            // The Motor manager acts as a folder that holds two bool tags.
            TagManager motor = new TagManager("Motor");
            motor.Add("Run", new TagFactory().Create(EnumTagType.Boolean));
            motor.Add("Fault", new TagFactory().Create(EnumTagType.Boolean));

            // The selection holds only the manager, and the sample sheet is expected to expand it
            // into one TPropertyBool for each tag, in the order Run then Fault.
            TPropertySampleTag sample = new TPropertySampleTag(new List<object> { motor });

            Assert.All(sample.SelectedItems, p => Assert.IsType<TPropertyBool>(p));
            Assert.Equal(new[] { "Run", "Fault" }, sample.SelectedItems.Select(p => ((TPropertyTag)p).TagName.Text));
        }
    }
}
