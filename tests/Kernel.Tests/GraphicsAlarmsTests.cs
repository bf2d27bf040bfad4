/*
 * Checks two Kernel services used by screens: TagManager.GetAlarmFields, which returns the alarm
 * kinds a tag has enabled as an AlarmFields bit mask, and FileHelper.WriteCsv, which replaces one
 * cell of a CSV file. The static TagManager is reset before and after each test so that no tag
 * survives into another test in the TagManager collection.
 */
using System;
using System.IO;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// What an alarm viewer and a data grid on a screen ask of the Kernel: the kinds of alarm a tag has
    /// switched on, and a cell of the grid's CSV file written back.
    /// </summary>
    [Collection("TagManager")]
    public class GraphicsAlarmsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "galarms-" + Guid.NewGuid().ToString("N"));

        public GraphicsAlarmsTests()
        {
            TagManager.Reset();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            TagManager.Reset();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AlarmFieldsAreTheKindsTheTagHasSwitchedOn()
        {
            TagManager.CreateManager("Plant", false);
            TagManager.CreateTag("Plant", "Level", "Float");
            TagManager.CreateTag("Plant", "Pump", "Boolean");
            TagManager.CreateTag("Plant", "Label", "String");
            var level = (ITagNumeric)TagManager.GetITag("Level");
            var pump = (ITagBool)TagManager.GetITag("Pump");

            // A new numeric tag has no alarm enabled, so the mask is 0.
            Assert.Equal(0, TagManager.GetAlarmFields("@Level"));

            level.IsLimitAlarmHiEnabled = true;
            level.IsLimitAlarmLoLoEnabled = true;
            pump.IsBooleanAlarmFalseEnabled = true;

            // Hi and LoLo combine into one mask; the "@" form and the "Plant/" path form resolve
            // to the same tag.
            Assert.Equal((int)(AlarmFields.Hi | AlarmFields.LoLo), TagManager.GetAlarmFields("@Level"));
            Assert.Equal((int)(AlarmFields.Hi | AlarmFields.LoLo), TagManager.GetAlarmFields("Plant/Level"));
            Assert.Equal((int)AlarmFields.False, TagManager.GetAlarmFields("Pump"));
            // A string tag has no alarm kinds, and an unknown name also gives 0 rather than
            // throwing.
            Assert.Equal(0, TagManager.GetAlarmFields("Label"));
            Assert.Equal(0, TagManager.GetAlarmFields("@Missing"));
        }

        [Fact]
        public void CsvCellIsWrittenBackAndTheOtherCellsKeepTheirText()
        {
            string path = Path.Combine(folder, "grid.csv");
            File.WriteAllText(path, "Name;Level\r\nTank1;10\r\nTank2;20\r\n");
            string error = null;

            // Column 1 of data row 1 (counting from 0, with the header line not counted) is
            // Tank2's Level; the value contains the separator, so it is written in quotes.
            FileHelper.WriteCsv(path, ";", "12;5", 1, 1, ref error);

            Assert.Null(error);
            Assert.Equal("Name;Level\r\nTank1;10\r\nTank2;\"12;5\"\r\n", File.ReadAllText(path));

            FileHelper.WriteCsv(path, ";", "x", 0, 5, ref error);
            // An out-of-range row reports its number through the ref error and leaves the file
            // unchanged.
            Assert.StartsWith("Row 5 not found", error);
            FileHelper.WriteCsv(path, ";", "x", 4, 0, ref error);
            // The column check also reports through the same error string, overwriting the earlier
            // message.
            Assert.StartsWith("Column 4 not found", error);
            Assert.Equal("Name;Level\r\nTank1;10\r\nTank2;\"12;5\"\r\n", File.ReadAllText(path));
        }
    }
}
