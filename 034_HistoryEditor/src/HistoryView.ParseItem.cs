/*
 * Turns one parsed line of a history file into a HistoryItem, reading each field by its position
 * in one of two layouts chosen by the line's element count. In the older layout a single save-mode
 * name is expanded into the three save flags, and the trigger flag comes from the document. After
 * parsing, a numeric time frequency of zero or less is replaced by on-change saving. Any exception
 * during parsing yields either a clone of the document's default item carrying the line's tag
 * name, or null.
 */
using Editors;
using Kernel;
using Kernel.Helpers;
using System;
namespace HistoryEditor
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView
    {
        private static HistoryItem ParseHistoryItem(StringLine line, HistoryDocument document, bool useDefaultOnError = true)
        {
            try
            {
                var litem = line.GetElement(0);
                // Lines with 14 or more elements use the extended layout, which holds three save
                // flags at positions 4 to 6 and so shifts every later field by two; for example,
                // the deadband moves from 5 to 7.
                var fIsEx2File = line.Count >= 14;

                var item = new HistoryItem()
                {
                    TagName = litem,
                    NeverDeleteHistory = bool.Parse(line.GetElement(1)),
                    SaveToDisk = bool.Parse(line.GetElement(2)),
                    DaysToKeep = int.Parse(line.GetElement(3)),
                    IsOnTagChanged = fIsEx2File ? bool.Parse(line.GetElement(4)) : true,
                    IsTimeFrequency = fIsEx2File ? bool.Parse(line.GetElement(5)) : false,
                    IsTrigger = fIsEx2File ? bool.Parse(line.GetElement(6)) : false,
                    TagChangeDeadBand = double.Parse(fIsEx2File ? line.GetElement(7) : line.GetElement(5)),
                    SaveTrigger = (fIsEx2File ? line.GetElement(8) : line.GetElement(6)) == "" ? null : (fIsEx2File ? line.GetElement(8) : line.GetElement(6)),
                    TimeFrequency =(fIsEx2File ?  line.GetElement(9) : line.GetElement(7)) == "" ? "10" : (fIsEx2File ? line.GetElement(9) : line.GetElement(7)),
                    HistoryType = int.Parse(fIsEx2File ? line.GetElement(11) : line.GetElement(9)),
                    DatabaseConnection = fIsEx2File ? line.GetElement(12) : line.GetElement(10),
                    TsFormatIndex = line.GetElementInt(fIsEx2File ? 14 : 12),
                    TsFormatTypeIndex = line.GetElementInt(fIsEx2File ? 13 : 11),
                };
                if (fIsEx2File == false)
                {
                    var mode = (HistorySaveMode)Enum.Parse(typeof(HistorySaveMode), line.GetElement(4));
                    item.IsOnTagChanged = mode == HistorySaveMode.OnTagChange;
                    item.IsTimeFrequency = mode == HistorySaveMode.TimeFrequency;
                    // The older layout has no trigger flag of its own, so any non-empty document
                    // trigger turns it on.
                    item.IsTrigger = !string.IsNullOrEmpty(document.Trigger);
                }
                // Frequencies starting with "@" are skipped here, and the others are checked as
                // numbers.
                if (item.IsTimeFrequency == true && !item.TimeFrequency.StartsWith("@"))
                {
                    // A frequency that is not a number is kept as it stands.
                    if (!Double.TryParse(item.TimeFrequency, out double dispose))
                    {
                        return item;
                    }

                    // A frequency such as "0" or "-5" switches the item to on-change saving with
                    // frequency "10".
                    if (dispose <= 0)
                    {
                        item.IsOnTagChanged = true;
                        item.IsTimeFrequency = false;
                        item.TimeFrequency = "10";
                    }
                }
                return item;
            }
            catch
            {
                // With defaults disabled the error falls through to return null.
                if (useDefaultOnError == true)
                {
                    var item = (HistoryItem)document.DefaultItem.Clone();
                    item.TagName = line.GetElement(0);
                    // A deadband field that is not a number keeps the default's deadband.
                    if (double.TryParse(line.Count >= 14 ? line.GetElement(7) : line.GetElement(5), out double deadBand))
                        item.TagChangeDeadBand = deadBand;
                    return item;
                }
            }
            return null;
        }
    }
}
