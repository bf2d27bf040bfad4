/*
 * Writes the project's tags to a separator-delimited text file and records which user-defined type
 * files those tags rely on. Export opens the file, writes a version line and a header of 81 column
 * names, then hands one reused StringBuilder to ExportTags. ExportTags picks a row builder for
 * each object kind: ExportTag fills a full row for a single tag, while ExportTagManager and
 * ExportDynamicVector fill only the first eight columns. Each builder clears the StringBuilder,
 * then appends cells in header order, padding skipped groups with AppendEmptyColumns so later
 * cells stay under their headers. ExportTagManager adds each distinct type file path to udts,
 * which callers read through udtsToExport once Export returns.
 */
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Kernel.Helpers;
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;

namespace TagsEditor
{
    /// <summary>
    /// Esta classe faz a exportação dos tags do projeto
    /// (csv).
    /// </summary>
    public class TagExporter
    {
        /// <summary>
        /// Opened with FileMode.Create, so an existing file at this path is replaced rather than
        /// appended to.
        /// </summary>
        private string fileName;        // Caminho e nome do arquivo a ser exportado
        /// <summary>
        /// Source of the rows; only the two-argument constructor sets it, so Export needs that
        /// constructor.
        /// </summary>
        private TagManager tagManager;
        /// <summary>
        /// Read once in the constructor and placed before every cell after the first in each row.
        /// </summary>
        private string separator;  // Separador dos tags
        /// <summary>
        /// Holds the first character of separator; stays '\0' when the setting is null or empty.
        /// </summary>
        private char separatorChar;
        /// <summary>
        /// Filled during Export with one path per distinct type, so it is only complete after
        /// Export has run.
        /// </summary>
        private List<string> udts; // Lista de udts que serão criados

        /// <summary>
        /// Reads the separator from the project settings at construction, so a later change to that
        /// setting does not affect this instance.
        /// </summary>
        public TagExporter()
        {
            udts = new List<string>();
            separator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator;
            if (separator != null && separator.Length > 0)
            {
                separatorChar = separator[0];
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the separator and the udts list are
        /// ready before the file and source are stored.
        /// </summary>
        public TagExporter(string file, TagManager tm) : this()
        {
            fileName = file; 
            tagManager = tm;
        }

        /// <summary>
        /// Returns the live list itself rather than a copy, so callers see every path added by
        /// later exports.
        /// </summary>
        public List<string> udtsToExport
        {
            get { return udts; }
        }

        /// <summary>
        /// Returns true only when the whole file was written; any exception is caught, shown to the
        /// user in a message box and turned into false. The file path is added to filesCreated as
        /// soon as the file opens, so it stays listed even if writing fails later.
        /// </summary>
        public bool Export(ref List<string> filesCreated)
        {
            bool ok = false;
            try
            {
                // A null or invalid fileName throws here and ends up in the catch block below.
                FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                using (stream)
                {
                    // Recorded before any content is written, so a partly written file is still
                    // reported.
                    filesCreated.Add(fileName);

                    // The writer is disposed first, which flushes its buffer into the stream
                    // before the outer using closes it.
                    StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.UTF8);
                    using (writer)
                    {
                        // The version line comes before the header, so the header is the second
                        // line of the file.
                        writer.WriteLine("Quamelin Smartview version" + separator + ConfigSuite.Configuration.Version.JalleTixVersion);
                        ExportTags(writer);
                    }
                }
                ok = true;
            }
            catch (Exception ex)
            {
                ok = false;
                // The localized prefix is joined directly to the exception text.
                WPFHelpers.Dialogs.CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, StringTable.Export_Message + ex.Message);
            }
            return ok;
        }

        /// <summary>
        /// Método que faz a exportação dos tags
        /// </summary>
        /// <param name="writer"></param>
        private void ExportTags(StreamWriter writer)
        {
            // One StringBuilder is shared by all row builders; each builder clears it first, so a
            // row must be written out before the next builder runs.
            StringBuilder line;
            List<DynamicVector> dynamicVectors;

            line = new StringBuilder();
            // Each entry is a single tag, a vector or a TagManager, and each kind gets its own
            // branch below.
            IList<object> tags = tagManager.Tags;

            // The header starts with '%', which data rows do not. Columns: 8 identity and size
            // cells, 46 alarm and range cells, 11 general and communication cells, and 16
            // data-exchange cells, 81 in total.
            writer.WriteLine("%Name"
                + separator + "Type"
                + separator + "IsDynamic"
                + separator + "Dynamic Comm"
                + separator + "Dimension"
                + separator + "Size1"
                + separator + "Size2"
                + separator + "Size3"

                + separator + "IsLimitAlarmHiEnabled"
                + separator + "MessageAlarmHi"
                + separator + "PriorityAlarmHi"
                + separator + "LimitAlarmHi"
                + separator + "HysteresisAlarmHi"
                + separator + "IsLimitAlarmHiHiEnabled"
                + separator + "MessageAlarmHiHi"
                + separator + "PriorityAlarmHiHi"
                + separator + "LimitAlarmHiHi"
                + separator + "HysteresisAlarmHiHi"
                + separator + "IsLimitAlarmLoEnabled"
                + separator + "MessageAlarmLo"
                + separator + "PriorityAlarmLo"
                + separator + "LimitAlarmLo"
                + separator + "HysteresisAlarmLo"
                + separator + "IsLimitAlarmLoLoEnabled"
                + separator + "MessageAlarmLoLo"
                + separator + "PriorityAlarmLoLo"
                + separator + "LimitAlarmLoLo"
                + separator + "HysteresisAlarmLoLo"
                + separator + "IsDeviationAlarmEnabled"
                + separator + "MessageAlarmDeviation"
                + separator + "PriorityAlarmDeviation"
                + separator + "TimeToLevelUpAlarmDeviation"
                + separator + "VarianceAlarmDeviation"
                + separator + "IsFreezeAlarmEnabled"
                + separator + "MessageAlarmFreeze"
                + separator + "PriorityAlarmFreeze"
                + separator + "DeadBandAlarmFreeze"
                + separator + "TimeAlarmFreeze"
                + separator + "IsWatchDogAlarmEnabled"
                + separator + "MessageAlarmsWatchDog"
                + separator + "PriorityAlarmsWatchDog"
                + separator + "TimeAlarmsWatchDog"
                + separator + "IsBooleanAlarmTrueEnabled"
                + separator + "MessageBooleanAlarmTrue"
                + separator + "PriorityBooleanAlarmTrue"
                + separator + "IsBooleanAlarmFalseEnabled"
                + separator + "MessageBooleanAlarmFalse"
                + separator + "PriorityBooleanAlarmFalse"
                + separator + "IsEnumerationEnabled"
                + separator + "EnumerationName"
                + separator + "MinValue"
                + separator + "MaxValue"
                + separator + "EngUnits"
                + separator + "SetPoint"
                + separator + "Description"
                + separator + "RetentiveValue"
                + separator + "Server"
                + separator + "Group"
                + separator + "Item"
                + separator + "InitialValue"
                + separator + "OPCAccess"
                + separator + "ValueOnBadQuality"
                + separator + "IsViewerTag"
                + separator + "SaveHistory"
                + separator + "DaysToKeep"
                + separator + "DataExchangeMode"
                + separator + "DataExchangeNamespacePath"
                + separator + "DataExchangePublishAccess"
                + separator + "DataExchangePublishIntervalMs"
                + separator + "DataExchangePublishOnChange"
                + separator + "DataExchangePublishDeadband"
                + separator + "DataExchangePublishQuality"
                + separator + "DataExchangePublishTimestamp"
                + separator + "DataExchangeRemoteNamespacePath"
                + separator + "DataExchangeRemoteSourceApplicationName"
                + separator + "DataExchangeRemoteSourceAddress"
                + separator + "DataExchangeRemoteConnectionName"
                + separator + "DataExchangeRemoteWriteEnabled"
                + separator + "DataExchangeRemoteFallbackValue"
                + separator + "DataExchangeRemoteTimeoutMs"
                + separator + "DataExchangeRemoteQualityBehavior");

            // Collects dynamic vectors whose first size is "0"; it is emptied at the end of each
            // pass, so it holds at most the current vector.
            dynamicVectors = new List<DynamicVector>();

            foreach (object tag in tags)
            {
                // Defaults for a plain tag: not dynamic, no dynamic communication, dimension "0"
                // and empty sizes.
                string dimension = "0"
                    , isDynamic = "False"
                    , dynamicComm = string.Empty
                    , size1 = ""
                    , size2 = ""
                    , size3 = "";

                // The ITag test comes first, so an object that is both a tag and a vector is
                // exported as a single tag row.
                if (tag is ITag)
                {
                    // A single tag yields exactly one full row.
                    ExportTag(tag as ITag, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                    writer.WriteLine(line.ToString());
                }
                else if (tag is AbstractVector)
                {
                    // Vectors write an optional eight-cell summary row, then one row for each
                    // element, and all of these rows carry the same dimension and size values.
                    AbstractVector vector = (AbstractVector)tag;

                    // The dynamic case is tested before the fixed-dimension cases, so a dynamic
                    // vector always gets IsDynamic "True" and dimension "1".
                    if (tag is DynamicVector)
                    {
                        isDynamic = "True";
                        dynamicComm = ((DynamicVector)tag).Comm;
                        dimension = "1";
                        size1 = ((DynamicVector)tag).Size1.ValueString;
                        // A dynamic vector of size "0" also gets its own row after its elements,
                        // written by ExportDynamicVector.
                        if (size1 == "0")
                        {
                            dynamicVectors.Add((DynamicVector)tag);
                        }
                    }
                    else if (tag is Vector1Dim)
                    {
                        // Example: a one-dimensional vector whose Size1 is "10" gives dimension
                        // "1", size1 "10", and empty size2 and size3.
                        dimension = "1";
                        size1 = ((Vector1Dim)tag).Size1.ValueString;
                    }
                    else if (tag is Vector2Dim)
                    {
                        // Example: Size1 "4" and Size2 "3" give dimension "2", size1 "4", size2
                        // "3" and an empty size3.
                        dimension = "2";
                        size1 = ((Vector2Dim)tag).Size1.ValueString;
                        size2 = ((Vector2Dim)tag).Size2.ValueString;
                    }
                    else if (tag is Vector3Dim)
                    {
                        dimension = "3";
                        size1 = ((Vector3Dim)tag).Size1.ValueString;
                        size2 = ((Vector3Dim)tag).Size2.ValueString;
                        size3 = ((Vector3Dim)tag).Size3.ValueString;
                    }

                    // The summary row uses the vector's current element when it is a TagManager,
                    // otherwise its sample; when neither is a TagManager, no summary row is
                    // written.
                    if (vector.Current is TagManager)
                    {
                        ExportTagManager(vector.Current as TagManager, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                        writer.WriteLine(line.ToString());
                    }
                    else
                    {
                        TagManager sample = vector.getSample() as TagManager;
                        if (sample != null)
                        {
                            ExportTagManager(sample, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                            writer.WriteLine(line.ToString());
                        }
                    }

                    // The tags of the vector found by its name. When this lookup finds
                    // no tags, the elements are taken from the vector itself.
                    IList<ITag> vectorTags = TagManager.GetAllITags(vector.AtomicName, null);
                    // Tags found by the vector's name take precedence, and each is written as a
                    // full tag row.
                    if (vectorTags.Count == 0)
                    {
                        // Elements that are TagManagers get an eight-cell row, and all others get
                        // a full tag row.
                        foreach (AbstractTypeString item in vector.GetTags())
                        {
                            if (item is TagManager)
                            {
                                ExportTagManager(item as TagManager, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                            }
                            else
                            {
                                ExportTag(item as ITag, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                            }
                            writer.WriteLine(line.ToString());
                        }
                    }
                    else
                    {
                        foreach (ITag vectorTag in vectorTags)
                        {
                            ExportTag(vectorTag, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                            writer.WriteLine(line.ToString());
                        }
                    }

                    // Written after the element rows, so the dynamic vector's own row follows its
                    // contents.
                    foreach (DynamicVector dynamicVector in dynamicVectors)
                    {
                        ExportDynamicVector(dynamicVector, ref line);
                        writer.WriteLine(line.ToString());
                    }
                }
                else
                {
                    // Anything that is neither a tag nor a vector is exported only when it is a
                    // TagManager; other objects produce no row.
                    TagManager manager = tag as TagManager;
                    if (manager != null)
                    {
                        ExportTagManager(manager, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                        ICommURI commUri = manager.CommUri;
                        // 48 empty cells skip the 46 alarm and range columns plus Description and
                        // RetentiveValue, so the communication parts land under Server, Group and
                        // Item; the row ends at Item.
                        AppendEmptyColumns(ref line, 48);
                        line.Append(separator + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Server));
                        line.Append(separator + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Group));
                        line.Append(separator + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Item));
                        writer.WriteLine(line.ToString());

                        // Each flattened member tag follows the TagManager's row as its own full
                        // row, with the default non-vector size values.
                        foreach (ITag flatTag in manager.FlatTags)
                        {
                            ExportTag(flatTag, isDynamic, dynamicComm, dimension, size1, size2, size3, ref line);
                            writer.WriteLine(line.ToString());
                        }
                    }
                }

                // Emptied on every pass, so a dynamic vector's row is written only during its own
                // pass.
                dynamicVectors.Clear();
            }
        }

        /// <summary>
        /// Writes only the eight identity and size cells, and does nothing when manager is null. It
        /// also records the manager's type file in udts.
        /// </summary>
        private void ExportTagManager(TagManager manager, string isDynamic, string dynamicComm, string dimension, string size1, string size2, string size3, ref StringBuilder line)
        {
            string udtFile;
            string name;
            if (manager != null)
            {
                // The path is the UDT folder, the type name and ".dt"; Contains keeps the list
                // free of duplicates when many managers share a type.
                udtFile = Kernel.Helpers.Paths.UDTPath + manager.StringType + ".dt";
                if (!udts.Contains(udtFile))
                {
                    udts.Add(udtFile);
                }

                // Commas in the name become '|', so a name never adds a cell when the separator is
                // a comma.
                name = Kernel.Helpers.Paths.GetParcialPath(manager.Name).Replace(",", "|");
                // Cuts the name at its first '[', which drops any index; for example
                // "Pump[2].Motor" becomes "Pump". After one pass no '[' is left, so the loop runs
                // at most once.
                while (name.Contains("["))
                {
                    name = name.Substring(0, name.IndexOf("["));
                }
                line.Remove(0, line.Length);
                line.Append(name);
                line.Append(separator + manager.StringType);
                line.Append(separator + isDynamic);
                line.Append(separator + dynamicComm);
                line.Append(separator + dimension);
                line.Append(separator + size1);
                line.Append(separator + size2);
                line.Append(separator + size3);
            }
        }

        /// <summary>
        /// Builds a full 81-cell row: identity and sizes, the 46 type-specific alarm and range
        /// cells, general and communication cells, history cells, and then the data-exchange cells.
        /// </summary>
        private void ExportTag(ITag tag, string isDynamic, string dynamicComm, string dimension, string size1, string size2, string size3, ref StringBuilder line)
        {
            // Clears the shared builder so the previous row's text is not carried over.
            line.Remove(0, line.Length);
            line.Append(Kernel.Helpers.Paths.GetParcialPath(tag.Name.ValueString).Replace(",", "|"));
            line.Append(separator + tag.StringType);
            line.Append(separator + isDynamic);
            line.Append(separator + dynamicComm);
            line.Append(separator + dimension);
            line.Append(separator + size1);
            line.Append(separator + size2);
            line.Append(separator + size3);

            // Numeric tags fill all 46 alarm and range cells: six groups of five limit, deviation
            // and freeze cells, four watchdog cells, six empty boolean cells, two enumeration
            // cells and four range cells.
            ITagNumeric numeric = tag as ITagNumeric;
            if (numeric != null)
            {
                // Each alarm group writes its enabled flag, then either its settings or the same
                // number of empty cells, so the column count does not depend on which alarms are
                // on.
                line.Append(separator + numeric.IsLimitAlarmHiEnabled.ToString());
                if (numeric.IsLimitAlarmHiEnabled)
                {
                    line.Append(separator + numeric.LimitAlarmHi.MessageString);
                    line.Append(separator + numeric.LimitAlarmHi.PriorityInt.ToString());
                    // A null limit or hysteresis appends only the separator, which leaves an empty
                    // cell.
                    line.Append(separator + (numeric.LimitAlarmHi.Limit.Value != null ? numeric.LimitAlarmHi.Limit.Value.ToString() : null));
                    line.Append(separator + ((numeric.LimitAlarmHi.Hysteresis.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 4);
                }

                line.Append(separator + numeric.IsLimitAlarmHiHiEnabled.ToString());
                if (numeric.IsLimitAlarmHiHiEnabled)
                {
                    line.Append(separator + numeric.LimitAlarmHiHi.MessageString);
                    line.Append(separator + numeric.LimitAlarmHiHi.PriorityInt.ToString());
                    line.Append(separator + (numeric.LimitAlarmHiHi.Limit.Value != null ? numeric.LimitAlarmHiHi.Limit.Value.ToString() : null));
                    line.Append(separator + ((numeric.LimitAlarmHiHi.Hysteresis.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 4);
                }

                line.Append(separator + numeric.IsLimitAlarmLoEnabled.ToString());
                if (numeric.IsLimitAlarmLoEnabled)
                {
                    line.Append(separator + numeric.LimitAlarmLo.MessageString);
                    line.Append(separator + numeric.LimitAlarmLo.PriorityInt.ToString());
                    line.Append(separator + (numeric.LimitAlarmLo.Limit.Value != null ? numeric.LimitAlarmLo.Limit.Value.ToString() : null));
                    line.Append(separator + ((numeric.LimitAlarmLo.Hysteresis.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 4);
                }

                line.Append(separator + numeric.IsLimitAlarmLoLoEnabled.ToString());
                if (numeric.IsLimitAlarmLoLoEnabled)
                {
                    line.Append(separator + numeric.LimitAlarmLoLo.MessageString);
                    line.Append(separator + numeric.LimitAlarmLoLo.PriorityInt.ToString());
                    line.Append(separator + (numeric.LimitAlarmLoLo.Limit.Value != null ? numeric.LimitAlarmLoLo.Limit.Value.ToString() : null));
                    line.Append(separator + ((numeric.LimitAlarmLoLo.Hysteresis.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 4);
                }

                // The deviation group writes its time-to-level-up and variance values in the
                // positions that the limit groups use for limit and hysteresis.
                line.Append(separator + numeric.IsDeviationAlarmEnabled.ToString());
                if (numeric.IsDeviationAlarmEnabled)
                {
                    line.Append(separator + numeric.DeviationAlarm.MessageString);
                    line.Append(separator + numeric.DeviationAlarm.PriorityInt.ToString());
                    line.Append(separator + ((numeric.DeviationAlarm.TimeToLevelUp.Value)?.ToString()));
                    line.Append(separator + ((numeric.DeviationAlarm.Variance.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 4);
                }

                line.Append(separator + numeric.IsFreezeAlarmEnabled.ToString());
                if (numeric.IsFreezeAlarmEnabled)
                {
                    line.Append(separator + numeric.FreezeAlarm.MessageString);
                    line.Append(separator + numeric.FreezeAlarm.PriorityInt.ToString());
                    line.Append(separator + ((numeric.FreezeAlarm.DeadBand.Value)?.ToString()));
                    line.Append(separator + ((numeric.FreezeAlarm.Time.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 4);
                }

                // The watchdog group has only a time value, so it uses three cells after its flag
                // where the other groups use four.
                line.Append(separator + numeric.IsWatchDogAlarmEnabled.ToString());
                if (numeric.IsWatchDogAlarmEnabled)
                {
                    line.Append(separator + numeric.WatchDogAlarm.MessageString);
                    line.Append(separator + numeric.WatchDogAlarm.PriorityInt.ToString());
                    line.Append(separator + ((numeric.WatchDogAlarm.Time.Value)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 3);
                }

                // Skips the six boolean-alarm columns, which do not apply to numeric tags.
                AppendEmptyColumns(ref line, 6);

                // The enumeration group writes its flag and then the enumeration name, or one
                // empty cell when it is disabled.
                line.Append(separator + numeric.IsEnumerationAlarmEnabled.ToString());
                if (numeric.IsEnumerationAlarmEnabled)
                {
                    line.Append(separator + ((numeric.EnumerationAlarm.Name)?.ToString()));
                }
                else
                {
                    AppendEmptyColumns(ref line, 1);
                }

                // Null range values become empty cells, the same way as the alarm values above.
                line.Append(separator + ((numeric.MinValue.Value)?.ToString()));
                line.Append(separator + ((numeric.MaxValue.Value)?.ToString()));
                line.Append(separator + ((numeric.EngUnits.Value)?.ToString()));
                line.Append(separator + ((numeric.SetPoint.Value)?.ToString()));
            }
            else
            {
                // Boolean tags leave the first 34 alarm cells empty (the numeric groups through
                // the watchdog), fill the 6 boolean cells, then leave 6 empty for enumeration and
                // range, 46 cells in all.
                ITagBool booleanTag = tag as ITagBool;
                if (booleanTag != null)
                {
                    AppendEmptyColumns(ref line, 34);

                    line.Append(separator + booleanTag.IsBooleanAlarmTrueEnabled.ToString());
                    if (booleanTag.IsBooleanAlarmTrueEnabled)
                    {
                        line.Append(separator + booleanTag.BooleanAlarm.MessageString);
                        line.Append(separator + booleanTag.BooleanAlarm.PriorityInt.ToString());
                    }
                    else
                    {
                        AppendEmptyColumns(ref line, 2);
                    }

                    line.Append(separator + booleanTag.IsBooleanAlarmFalseEnabled.ToString());
                    if (booleanTag.IsBooleanAlarmFalseEnabled)
                    {
                        line.Append(separator + booleanTag.BooleanAlarmFalse.MessageString);
                        line.Append(separator + booleanTag.BooleanAlarmFalse.PriorityInt.ToString());
                    }
                    else
                    {
                        AppendEmptyColumns(ref line, 2);
                    }

                    AppendEmptyColumns(ref line, 6);
                }
                else
                {
                    // Tags that are neither numeric nor boolean leave all 46 alarm and range cells
                    // empty.
                    AppendEmptyColumns(ref line, 46);
                }
            }

            // Description and string initial values go through ExportWithQuotes, while the
            // communication parts go through FormatExportTrigger.
            line.Append(separator + Kernel.Helpers.StringLine.ExportWithQuotes(tag.Description.ValueString));
            line.Append(separator + ((tag.RetentiveValue.Value)?.ToString()));

            ICommURI commUri = tag.CommUri;
            line.Append(separator + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Server));
            line.Append(separator + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Group));
            line.Append(separator + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Item));

            // Only string tags quote their initial value; for other types the value's ToString is
            // used, and null becomes an empty cell.
            if (tag is ITagString)
            {
                line.Append(separator + Kernel.Helpers.StringLine.ExportWithQuotes(tag.InitialValue.ValueString));
            }
            else
            {
                line.Append(separator + ((tag.InitialValue.Value)?.ToString()));
            }
            line.Append(separator + ((tag.OPCAccess.Value)?.ToString()));
            line.Append(separator + ((tag.ValueOnBadQuality.Value)?.ToString()));
            line.Append(separator + tag.IsViewerTag.ToString());

            // The save-history settings are looked up by the same partial path used for the row
            // name.
            List<string> saveHistory = AlarmsEditor.Util.AlarmsUtil.GetSaveHist(Kernel.Helpers.Paths.GetParcialPath(tag.Name.ValueString), false);
            // The first list entry is SaveHistory (default "false") and the second is DaysToKeep
            // (default "0"); a one-entry list gives its value and then "0".
            line.Append(separator + (saveHistory != null && saveHistory.Count > 0 ? saveHistory[0] : "false"));
            line.Append(separator + (saveHistory != null && saveHistory.Count > 1 ? saveHistory[1] : "0"));

            // The 16 data-exchange cells always close a tag row.
            ExportDataExchange(tag, ref line);
        }

        /// <summary>
        /// Writes the eight identity cells for a dynamic vector: IsDynamic "True", dimension 1, and
        /// 0 for all three sizes instead of empty cells. It does nothing when vector is null.
        /// </summary>
        private void ExportDynamicVector(DynamicVector vector, ref StringBuilder line)
        {
            if (vector != null)
            {
                line.Remove(0, line.Length);
                // The vector's atomic name is used directly, with commas turned into '|'.
                line.Append(vector.AtomicName.Replace(",", "|"));
                line.Append(separator + vector.StringType);
                line.Append(separator + "True");
                line.Append(separator + vector.Comm);
                line.Append(separator + 1);
                line.Append(separator + 0);
                line.Append(separator + 0);
                line.Append(separator + 0);
            }
        }

        /// <summary>
        /// Método que exporta o comportamento de qualidade e publicação do tag
        /// </summary>
        private void ExportDataExchange(ITag tag, ref StringBuilder line)
        {
            // Appends exactly 16 cells in header order, from DataExchangeMode through
            // DataExchangeRemoteQualityBehavior.
            line.Append(separator + GetDataExchangeMode(tag));
            line.Append(separator + FormatExportValue(tag.NamespacePath));
            line.Append(separator + tag.PublishAccess.ToString());
            // Numbers are written with the invariant culture, so the decimal mark does not follow
            // the user's locale; for example a deadband of 0.5 is written as "0.5", never "0,5".
            line.Append(separator + tag.PublishIntervalMs.ToString(System.Globalization.CultureInfo.InvariantCulture));
            line.Append(separator + tag.PublishOnChange.ToString());
            // A deadband with no value gives an empty cell.
            line.Append(separator + (tag.PublishDeadband.HasValue ? tag.PublishDeadband.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : ""));
            line.Append(separator + tag.PublishQuality.ToString());
            line.Append(separator + tag.PublishTimestamp.ToString());
            line.Append(separator + FormatExportValue(tag.RemoteNamespacePath));
            line.Append(separator + FormatExportValue(tag.RemoteSourceApplicationName));
            line.Append(separator + FormatExportValue(tag.RemoteSourceAddress));
            line.Append(separator + FormatExportValue(tag.RemoteConnectionName));
            line.Append(separator + tag.RemoteWriteEnabled.ToString());
            line.Append(separator + FormatExportValue(tag.RemoteFallbackValue));
            line.Append(separator + tag.RemoteTimeoutMs.ToString(System.Globalization.CultureInfo.InvariantCulture));
            line.Append(separator + tag.RemoteQualityBehavior.ToString());
        }

        /// <summary>
        /// Publishing takes precedence: a tag that publishes and is also remote is written as
        /// "Publish"; a tag that does neither is written as "None".
        /// </summary>
        private static string GetDataExchangeMode(ITag tag)
        {
            if (tag.PublishEnabled)
            {
                return "Publish";
            }

            if (tag.IsRemoteTag)
            {
                return "Consume";
            }

            return "None";
        }

        /// <summary>
        /// Maps null to an empty string before formatting, so an unset text setting becomes an
        /// empty cell.
        /// </summary>
        private static string FormatExportValue(string value)
        {
            return Kernel.Helpers.StringLine.FormatExportTrigger(value ?? string.Empty);
        }

        /// <summary>
        /// Appends count separators, each of which opens one empty cell; for example, with ";" and
        /// count 3 it appends ";;;", and a count of 0 appends nothing.
        /// </summary>
        private void AppendEmptyColumns(ref StringBuilder line, int count)
        {
            for (int index = 0; index < count; index++)
            {
                line.Append(separator);
            }
        }
    }
}
