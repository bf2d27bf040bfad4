/*
 * Writes a project's tags to a delimited text file whose separator comes from the project
 * settings. Export opens the file and writes a version line, then ExportTags walks the
 * TagManager's top-level entries. ExportTags builds each output row in one shared StringBuilder
 * through ExportTagRows, ExportTagManagerRows and ExportDynamicVectorRows, then writes it. Each
 * row method clears that builder and fills columns in the order of the header, padding unused
 * columns with AppendSeparators so later fields stay aligned. While rows are built, the UDT
 * definition file paths of exported managers are collected in udtsToExport, which the caller can
 * read after Export returns.
 */
using AlarmsEditor.Util;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WPFHelpers.Dialogs;
using Application = System.Windows.Application;

namespace TagsEditor {

    /// <summary>
    /// Holds the target file, the source TagManager and the separator for one export. Use the
    /// two-argument constructor before calling Export, because the parameterless one leaves
    /// _filename and _tagManager null.
    /// </summary>
    public class TagExporter {
        #region Private Fields

        /// <summary>
        /// Path of the output file; FileMode.Create in Export overwrites an existing file at this
        /// path.
        /// </summary>
        private string _filename;

        /// <summary>
        /// Source of the top-level tags, vectors and managers that ExportTags walks.
        /// </summary>
        private TagManager _tagManager;

        /// <summary>
        /// Text placed between every two fields. It is read once in the constructor, so a later
        /// change to the project setting does not affect an existing exporter.
        /// </summary>
        private string _separatorString;

        /// <summary>
        /// First character of _separatorString; it stays at the char default when the setting is
        /// null or empty.
        /// </summary>
        private char _separatorChar;

        /// <summary>
        /// Paths of UDT definition files, one entry per distinct manager type, added by
        /// ExportTagManagerRows in the order the types are first met.
        /// </summary>
        private List<string> _udtsToExport;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Reads the export separator from the project settings. A null or empty setting returns
        /// early and leaves _separatorChar at its default, while _separatorString keeps that null
        /// or empty value.
        /// </summary>
        public TagExporter() {
            _udtsToExport = new List<string>();
            _separatorString = ProjectSettingsHandler.ExportSeparator;

            if (_separatorString == null)
                return;

            if (_separatorString.Length <= 0)
                return;
            _separatorChar = _separatorString[0];
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the separator and the empty UDT list
        /// are set before the file and manager are stored.
        /// </summary>
        public TagExporter(string file, TagManager tm) : this() {
            _tagManager = tm;
            _filename = file;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Returns the field itself, not a copy. It therefore shows every UDT path added by Export
        /// calls on this instance, and any change the caller makes lands in the exporter's own
        /// list.
        /// </summary>
        public List<string> udtsToExport {
            get { return _udtsToExport; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Creates or overwrites _filename and returns true when all rows were written. On any
        /// exception it shows a message box with the exception text and returns false. The file
        /// name is added to filesCreated as soon as the stream opens, so it stays in that list even
        /// if writing later fails. filesCreated must be non-null; otherwise the Add throws, and
        /// that error is reported the same way.
        /// </summary>
        public bool Export(ref List<string> filesCreated) {
            bool success;

            try {
                using (FileStream fr = new FileStream(_filename, FileMode.Create, FileAccess.Write)) {
                    filesCreated.Add(_filename);

                    // Disposing the writer before the outer stream flushes the buffered rows.
                    // Encoding.UTF8 also makes the writer emit a byte order mark at the start of
                    // the file.
                    using (StreamWriter sw = new StreamWriter(fr, Encoding.UTF8)) {
                        // First line of the file: a fixed product label and the configuration
                        // version, joined by the separator. ExportTags then writes the column
                        // header as the second line.
                        sw.WriteLine("Quamelin Smartview version" + _separatorString + ConfigSuite.Configuration.Version.JalleTixVersion);
                        ExportTags(sw);
                    }
                }

                success = true;
            }
            catch (Exception ex) {
                success = false;
                // Errors from opening the file, writing it or building any row all end up here,
                // with the main window as the dialog's owner.
                CustomMessageBox.Show(Application.Current.MainWindow, StringTable.Export_Message + ex.Message);
            }

            return success;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Writes the column header, then one or more rows for each top-level entry of
        /// _tagManager.Tags. A plain tag gives one row. A vector gives a header row plus one row
        /// per element. A manager gives a row carrying its comm address, followed by one row per
        /// flattened tag. The header lists 61 columns; manager and dynamic-vector rows use the same
        /// positions but stop before the last ones.
        /// </summary>
        private void ExportTags(StreamWriter sw) {
            var tagList = _tagManager.Tags;

            StringBuilder line = new StringBuilder();

            string datatype;
            string isDynamic;
            string commType;
            string sizeOne;
            string sizeTwo;
            string sizeThree;

            // Dynamic vectors of size "0" found in the current entry. Their extra rows are written
            // after that entry's element rows, and the list is cleared at the end of each
            // iteration.
            List<DynamicVector> listaDVs = new List<DynamicVector>();

            //write the first line
            sw.WriteLine(
                "%Name" + _separatorString +
                "Type" + _separatorString +
                "IsDynamic" + _separatorString +
                "Dynamic Comm" + _separatorString +
                "Dimension" + _separatorString +
                "Size1" + _separatorString +
                "Size2" + _separatorString +
                "Size3" + _separatorString +
                "IsLimitAlarmHiEnabled" + _separatorString +
                "MessageAlarmHi" + _separatorString +
                "PriorityAlarmHi" + _separatorString +
                "LimitAlarmHi" + _separatorString +
                "IsLimitAlarmHiHiEnabled" + _separatorString +
                "MessageAlarmHiHi" + _separatorString +
                "PriorityAlarmHiHi" + _separatorString +
                "LimitAlarmHiHi" + _separatorString +
                "IsLimitAlarmLoEnabled" + _separatorString +
                "MessageAlarmLo" + _separatorString +
                "PriorityAlarmLo" + _separatorString +
                "LimitAlarmLo" + _separatorString +
                "IsLimitAlarmLoLoEnabled" + _separatorString +
                "MessageAlarmLoLo" + _separatorString +
                "PriorityAlarmLoLo" + _separatorString +
                "LimitAlarmLoLo" + _separatorString +
                "IsDeviationAlarmEnabled" + _separatorString +
                "MessageAlarmDeviation" + _separatorString +
                "PriorityAlarmDeviation" + _separatorString +
                "TimeToLevelUpAlarmDeviation" + _separatorString +
                "VarianceAlarmDeviation" + _separatorString +
                "IsFreezeAlarmEnabled" + _separatorString +
                "MessageAlarmFreeze" + _separatorString +
                "PriorityAlarmFreeze" + _separatorString +
                "DeadBandAlarmFreeze" + _separatorString +
                "TimeAlarmFreeze" + _separatorString +
                "IsWatchDogAlarmEnabled" + _separatorString +
                "MessageAlarmsWatchDog" + _separatorString +
                "PriorityAlarmsWatchDog" + _separatorString +
                "TimeAlarmsWatchDog" + _separatorString +
                "IsBooleanAlarmTrueEnabled" + _separatorString +
                "MessageBooleanAlarmTrue" + _separatorString +
                "PriorityBooleanAlarmTrue" + _separatorString +
                "IsBooleanAlarmFalseEnabled" + _separatorString +
                "MessageBooleanAlarmFalse" + _separatorString +
                "PriorityBooleanAlarmFalse" + _separatorString +
                "IsEnumerationEnabled" + _separatorString +
                "EnumerationName" + _separatorString +
                "MinValue" + _separatorString +
                "MaxValue" + _separatorString +
                "EngUnits" + _separatorString +
                "SetPoint" + _separatorString +
                "Description" + _separatorString +
                "RetentiveValue" + _separatorString +
                "Server" + _separatorString +
                "Group" + _separatorString +
                "Item" + _separatorString +
                "InitialValue" + _separatorString +
                "OPCAccess" + _separatorString +
                "ValueOnBadQuality" + _separatorString +
                "IsViewerTag" + _separatorString +
                "SaveHistory" + _separatorString +
                "DaysToKeep");

            foreach (var item in tagList) {
                // Defaults for the leading columns: Dimension "0", IsDynamic "False", and empty
                // comm and sizes. Only the vector branch overrides them, so tag and manager rows
                // always carry these defaults.
                datatype = "0";
                isDynamic = "False";
                commType = string.Empty;
                sizeOne = "";
                sizeTwo = "";
                sizeThree = "";

                // An entry that is a single tag gets exactly one row.
                ITag titem2 = item as ITag;

                if (titem2 != null) {
                    ExportTagRows(titem2, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                    sw.WriteLine(line.ToString());
                }
                else if (item is AbstractVector) {
                    AbstractVector v = (AbstractVector)item;

                    // This test must come before the Vector1Dim test. The code casts a
                    // DynamicVector to Vector1Dim below, so the later branch would otherwise match
                    // it and lose IsDynamic and the comm value.
                    if (item is DynamicVector) {
                        isDynamic = "True";
                        commType = ((DynamicVector)item).Comm;
                        datatype = "1";
                        sizeOne = ((Vector1Dim)item).Size1.ValueString;

                        // A declared size of "0" queues the vector for an extra short row. For
                        // example, a dynamic vector with Size1 "0" yields its header row, then its
                        // element rows, then the eight-column row from ExportDynamicVectorRows.
                        if (sizeOne == "0")
                            listaDVs.Add((DynamicVector)item);
                    }
                    else if (item is Vector1Dim) {
                        // The Dimension column holds the number of sizes filled, "1", "2" or "3";
                        // the unused size columns stay empty.
                        datatype = "1";
                        sizeOne = ((Vector1Dim)item).Size1.ValueString;
                    }
                    else if (item is Vector2Dim) {
                        datatype = "2";
                        sizeOne = ((Vector2Dim)item).Size1.ValueString;
                        sizeTwo = ((Vector2Dim)item).Size2.ValueString;
                    }
                    else if (item is Vector3Dim) {
                        datatype = "3";
                        sizeOne = ((Vector3Dim)item).Size1.ValueString;
                        sizeTwo = ((Vector3Dim)item).Size2.ValueString;
                        sizeThree = ((Vector3Dim)item).Size3.ValueString;
                    }

                    // The vector's header row comes from its Current element when that is a
                    // manager, otherwise from getSample. If neither is a TagManager, no header row
                    // is written.
                    if (v.Current is TagManager) {
                        ExportTagManagerRows(v.Current as TagManager, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                        sw.WriteLine(line.ToString());
                    }
                    else {
                        var sample = v.getSample() as TagManager;

                        if (sample != null) {
                            ExportTagManagerRows(sample, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                            sw.WriteLine(line.ToString());
                        }
                    }

                    // Element rows prefer the tags found by the vector's atomic name; only when
                    // none are found are the vector's own children walked. Every element row
                    // repeats the vector's IsDynamic, comm, Dimension and size values.
                    IList<ITag> tags = TagManager.GetAllITags(((AbstractTypeString)v).AtomicName, null);
                    if (tags.Count == 0) {
                        // Children that are managers get a manager row, which also records their
                        // UDT; every other child gets a tag row.
                        foreach (AbstractTypeString titem in v.GetTags()) {
                            if (titem is TagManager) {
                                ExportTagManagerRows(titem as TagManager, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                            }
                            else {
                                ExportTagRows(titem as ITag, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                            }
                            sw.WriteLine(line.ToString());
                        }
                    }
                    else {
                        foreach (ITag titem in tags) {
                            ExportTagRows(titem, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                            sw.WriteLine(line.ToString());
                        }
                    }

                    //write the DynamicVectors lines
                    foreach (var dv in listaDVs) {
                        // Written after all element rows of the same vector.
                        ExportDynamicVectorRows(dv, ref line);
                        sw.WriteLine(line.ToString());
                    }
                }
                else {
                    // Entries that are neither tags nor vectors are written only when they are
                    // managers; anything else produces no row.
                    TagManager tagmng2 = item as TagManager;

                    if (tagmng2 != null) {
                        ExportTagManagerRows(tagmng2, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);

                        ICommURI commUri = tagmng2.CommUri;
                        // The 44 empty fields push the comm address into the Server, Group and
                        // Item columns. The 8 leading fields plus 44 skipped columns (9 to 52,
                        // alarms through RetentiveValue) put Server at column 53, and the row ends
                        // after Item.
                        AppendSeparators(ref line, 44);
                        line.Append(_separatorString + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Server));
                        line.Append(_separatorString + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Group));
                        line.Append(_separatorString + Kernel.Helpers.StringLine.FormatExportTrigger(commUri.Item));
                        sw.WriteLine(line.ToString());

                        // Rows from FlatTags use the default leading values, not the manager's
                        // type or sizes.
                        foreach (ITag tag in tagmng2.FlatTags) {
                            ExportTagRows(tag, isDynamic, commType, datatype, sizeOne, sizeTwo, sizeThree, ref line);
                            sw.WriteLine(line.ToString());
                        }
                    }
                }

                listaDVs.Clear();
            }
        }

        /// <summary>
        /// Builds the short row for a zero-sized dynamic vector. It holds the name, the type,
        /// IsDynamic "True", the comm value, Dimension "1" and all three sizes "0", and nothing is
        /// written past Size3. Commas in the name become '|'.
        /// </summary>
        private void ExportDynamicVectorRows(DynamicVector dv, ref StringBuilder line) {
            if (dv == null)
                return;

            line.Remove(0, line.Length);
            line.Append(((AbstractTypeString)dv).AtomicName.Replace(",", "|"));
            line.Append(_separatorString + ((AbstractTypeString)dv).StringType);
            line.Append(_separatorString + "True");
            line.Append(_separatorString + dv.Comm);
            line.Append(_separatorString + "1");
            line.Append(_separatorString + "0");
            line.Append(_separatorString + "0");
            line.Append(_separatorString + "0");
        }

        /// <summary>
        /// Fills only the eight leading columns of a manager row and records the manager's UDT
        /// definition path; the caller appends any further fields. The name is the partial path
        /// with commas turned into '|' and cut at the first '['. For example, "Pump[2]" becomes
        /// "Pump".
        /// </summary>
        private void ExportTagManagerRows(TagManager manager, string isDynamic, string commType, string datatype, string sizeOne, string sizeTwo, string sizeThree, ref StringBuilder line) {
            string expUDT;
            string managerName;

            if (manager == null)
                return;

            // The path is the UDT folder plus the manager's type string plus ".dt". The Contains
            // check keeps one entry per type however many managers share it.
            expUDT = Paths.UDTPath + ((AbstractTypeString)manager).StringType + ".dt";
            if (!_udtsToExport.Contains(expUDT)) {
                _udtsToExport.Add(expUDT);
            }

            managerName = Paths.GetParcialPath(manager.Name).Replace(",", "|");
            if (managerName.Contains("[")) {
                managerName = managerName.Substring(0, managerName.IndexOf("["));
            }

            // The builder is cleared only after the null check and the UDT bookkeeping.
            line.Remove(0, line.Length);

            line.Append(managerName);
            line.Append(_separatorString + ((AbstractTypeString)manager).StringType);
            line.Append(_separatorString + isDynamic);
            line.Append(_separatorString + commType);
            line.Append(_separatorString + datatype);
            line.Append(_separatorString + sizeOne);
            line.Append(_separatorString + sizeTwo);
            line.Append(_separatorString + sizeThree);
        }

        /// <summary>
        /// Builds a full 61-column row for one tag: the eight leading columns from the arguments,
        /// then 42 type-specific columns, then 11 common columns from Description to DaysToKeep.
        /// Numeric, boolean and other tags fill the 42-column middle block differently, but always
        /// with the same width, so the later columns stay aligned.
        /// </summary>
        private void ExportTagRows(ITag t, string isDynamic, string commType, string datatype, string sizeOne, string sizeTwo, string sizeThree, ref StringBuilder line) {
            ITagNumeric tagNumeric;
            ICommURI splitedCommItem;
            string isViewerTag;
            string extendedInfo;
            ITagBool tagBool;

            line.Remove(0, line.Length);

            line.Append(Paths.GetParcialPath(t.Name.ValueString).Replace(",", "|"));
            line.Append(_separatorString + ((ITypeString)t).StringType);
            line.Append(_separatorString + isDynamic);
            line.Append(_separatorString + commType);
            line.Append(_separatorString + datatype);
            line.Append(_separatorString + sizeOne);
            line.Append(_separatorString + sizeTwo);
            line.Append(_separatorString + sizeThree);

            tagNumeric = t as ITagNumeric;

            // For numeric tags, each alarm writes its enabled flag as "True" or "False". An
            // enabled alarm then writes its values; a disabled one writes the same number of empty
            // fields. For example, a disabled Hi alarm gives "False" followed by three empty
            // fields.
            if (tagNumeric != null) {
                line.Append(_separatorString + tagNumeric.IsLimitAlarmHiEnabled);

                if (tagNumeric.IsLimitAlarmHiEnabled) {
                    line.Append(_separatorString + tagNumeric.LimitAlarmHi.MessageString);
                    line.Append(_separatorString + tagNumeric.LimitAlarmHi.PriorityInt);
                    line.Append(_separatorString + tagNumeric.LimitAlarmHi.Limit.Value);
                }
                else {
                    AppendSeparators(ref line, 3);
                }

                line.Append(_separatorString + tagNumeric.IsLimitAlarmHiHiEnabled);

                if (tagNumeric.IsLimitAlarmHiHiEnabled) {
                    line.Append(_separatorString + tagNumeric.LimitAlarmHiHi.MessageString);
                    line.Append(_separatorString + tagNumeric.LimitAlarmHiHi.PriorityInt);
                    line.Append(_separatorString + tagNumeric.LimitAlarmHiHi.Limit.Value);
                }
                else {
                    AppendSeparators(ref line, 3);
                }

                line.Append(_separatorString + tagNumeric.IsLimitAlarmLoEnabled);

                if (tagNumeric.IsLimitAlarmLoEnabled) {
                    line.Append(_separatorString + tagNumeric.LimitAlarmLo.MessageString);
                    line.Append(_separatorString + tagNumeric.LimitAlarmLo.PriorityInt);
                    line.Append(_separatorString + tagNumeric.LimitAlarmLo.Limit.Value);
                }
                else {
                    AppendSeparators(ref line, 3);
                }

                line.Append(_separatorString + tagNumeric.IsLimitAlarmLoLoEnabled);

                if (tagNumeric.IsLimitAlarmLoLoEnabled) {
                    line.Append(_separatorString + tagNumeric.LimitAlarmLoLo.MessageString);
                    line.Append(_separatorString + tagNumeric.LimitAlarmLoLo.PriorityInt);
                    line.Append(_separatorString + tagNumeric.LimitAlarmLoLo.Limit.Value);
                }
                else {
                    AppendSeparators(ref line, 3);
                }

                line.Append(_separatorString + tagNumeric.IsDeviationAlarmEnabled);

                if (tagNumeric.IsDeviationAlarmEnabled) {
                    line.Append(_separatorString + tagNumeric.DeviationAlarm.MessageString);
                    line.Append(_separatorString + tagNumeric.DeviationAlarm.PriorityInt);
                    line.Append(_separatorString + tagNumeric.DeviationAlarm.TimeToLevelUp.Value);
                    line.Append(_separatorString + tagNumeric.DeviationAlarm.Variance.Value);
                }
                else {
                    AppendSeparators(ref line, 4);
                }

                line.Append(_separatorString + tagNumeric.IsFreezeAlarmEnabled);

                if (tagNumeric.IsFreezeAlarmEnabled) {
                    line.Append(_separatorString + tagNumeric.FreezeAlarm.MessageString);
                    line.Append(_separatorString + tagNumeric.FreezeAlarm.PriorityInt);
                    line.Append(_separatorString + tagNumeric.FreezeAlarm.DeadBand.Value);
                    // The freeze alarm's time is read through the IWatchDogAlarm interface.
                    line.Append(_separatorString + ((IWatchDogAlarm)tagNumeric.FreezeAlarm).Time.Value);
                }
                else {
                    AppendSeparators(ref line, 4);
                }

                line.Append(_separatorString + tagNumeric.IsWatchDogAlarmEnabled);

                if (tagNumeric.IsWatchDogAlarmEnabled) {
                    line.Append(_separatorString + tagNumeric.WatchDogAlarm.MessageString);
                    line.Append(_separatorString + tagNumeric.WatchDogAlarm.PriorityInt);
                    line.Append(_separatorString + tagNumeric.WatchDogAlarm.Time.Value);
                }
                else {
                    AppendSeparators(ref line, 3);
                }

                // Skips the six boolean-alarm columns (39 to 44), which numeric tags leave empty.
                AppendSeparators(ref line, 6);

                line.Append(_separatorString + tagNumeric.IsEnumerationAlarmEnabled);

                if (tagNumeric.IsEnumerationAlarmEnabled) {
                    line.Append(_separatorString + tagNumeric.EnumerationAlarm.Name);
                }
                else {
                    AppendSeparators(ref line, 1);
                }

                // Columns 47 to 50 are written whether or not any alarm is enabled.
                line.Append(_separatorString + tagNumeric.MinValue.Value);
                line.Append(_separatorString + tagNumeric.MaxValue.Value);
                line.Append(_separatorString + tagNumeric.EngUnits.Value);
                line.Append(_separatorString + tagNumeric.SetPoint.Value);
            }
            else {
                tagBool = t as ITagBool;

                if (tagBool != null) {
                    // Boolean tags leave the 30 numeric-alarm columns (9 to 38) empty.
                    AppendSeparators(ref line, 30);

                    line.Append(_separatorString + tagBool.IsBooleanAlarmTrueEnabled);

                    if (tagBool.IsBooleanAlarmTrueEnabled) {
                        line.Append(_separatorString + tagBool.BooleanAlarm.MessageString);
                        line.Append(_separatorString + tagBool.BooleanAlarm.PriorityInt);
                    }
                    else {
                        AppendSeparators(ref line, 2);
                    }

                    line.Append(_separatorString + tagBool.IsBooleanAlarmFalseEnabled);

                    if (tagBool.IsBooleanAlarmFalseEnabled) {
                        line.Append(_separatorString + tagBool.BooleanAlarmFalse.MessageString);
                        line.Append(_separatorString + tagBool.BooleanAlarmFalse.PriorityInt);
                    }
                    else {
                        AppendSeparators(ref line, 2);
                    }

                    // The enumeration and value-range columns (45 to 50) are then left empty.
                    AppendSeparators(ref line, 6);
                }
                else {
                    // Any other tag type leaves the whole 42-column block (9 to 50) empty.
                    AppendSeparators(ref line, 42);
                }
            }

            // The common tail starts at column 51. The description goes through ExportWithQuotes,
            // while the three comm address parts go through FormatExportTrigger.
            line.Append(_separatorString + Kernel.Helpers.StringLine.ExportWithQuotes(t.Description.ValueString));

            line.Append(_separatorString + t.RetentiveValue.Value);

            splitedCommItem = t.CommUri;
            line.Append(_separatorString + Kernel.Helpers.StringLine.FormatExportTrigger(splitedCommItem.Server));
            line.Append(_separatorString + Kernel.Helpers.StringLine.FormatExportTrigger(splitedCommItem.Group));
            line.Append(_separatorString + Kernel.Helpers.StringLine.FormatExportTrigger(splitedCommItem.Item));

            // Only string tags have their initial value passed through ExportWithQuotes; all other
            // tags write the raw value.
            if (t is ITagString) {
                line.Append(_separatorString + Kernel.Helpers.StringLine.ExportWithQuotes(t.InitialValue.ValueString));
            }
            else {
                line.Append(_separatorString + t.InitialValue.Value);
            }

            line.Append(_separatorString + t.OPCAccess.Value);
            line.Append(_separatorString + t.ValueOnBadQuality.Value);

            isViewerTag = t.IsViewerTag.ToString();

            line.Append(_separatorString + isViewerTag);

            // The save-history lookup supplies the last two columns: element 0 is SaveHistory and
            // element 1 is DaysToKeep. For example, ["true", "30"] writes true and 30, and
            // ["true"] writes true and 0. A null or empty list writes false and 0.
            List<string> saveHist = AlarmsUtil.GetSaveHist(Paths.GetParcialPath(t.Name.ValueString), false);

            if (saveHist == null) {
                extendedInfo = "false";
            }
            else if (saveHist.Count > 0) {
                extendedInfo = saveHist[0];
            }
            else {
                extendedInfo = "false";
            }

            line.Append(_separatorString + extendedInfo);

            if (saveHist != null && saveHist.Count > 1) {
                extendedInfo = saveHist[1];
            }
            else {
                extendedInfo = "0";
            }

            line.Append(_separatorString + extendedInfo);
        }

        /// <summary>
        /// Appends count separators, giving count empty fields after the last written one. For
        /// example, count 3 with separator ";" adds ";;;".
        /// </summary>
        private void AppendSeparators(ref StringBuilder line, int count) {
            for (int i = 0; i < count; i++) {
                line.Append(_separatorString);
            }
        }

        #endregion Private Methods
    }
}
