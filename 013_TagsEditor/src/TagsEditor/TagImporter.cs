/*
 * Reads a separator-delimited tag export file and rebuilds its tags inside a TagManager. It has
 * separate passes to check the file version, to list unknown types and to import. Every public
 * entry point opens the input file and stores the reader in the shared _stream field, and ReadLine
 * and the private parsers then read from that reader. A file starts with a version line; after it,
 * each row's first column holds a tag name, rows starting with %Name are skipped, and %End stops
 * reading. ImportTags creates or reshapes each tag from its type and dimension, then
 * Import(string…) fills alarms, limits, communication and data exchange settings from fixed column
 * positions. Invalid rows or values are logged with the running line count and skipped or replaced
 * by a default instead of aborting the pass.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using TagsEditor.Controls.TagsList;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    /// <summary>
    /// An instance is bound to one input file and one target TagManager. The parameterless
    /// constructor leaves both unset, so the file-reading methods need the two-argument
    /// constructor.
    /// </summary>
    public class TagImporter
    {
        #region Atributos
        /// <summary>
        /// Path of the export file. Each public method reopens it from the start, so the version
        /// check, the type checks and the import each read the whole file independently.
        /// </summary>
        private string _inputFile;
        /// <summary>
        /// Incremented by every ReadLine call on this instance and reported by LogWarning, so a
        /// warning carries the count of lines read so far.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Reader used by ReadLine and the private parsers. It is only usable inside the using
        /// block of the public method that assigned it.
        /// </summary>
        private StreamReader _stream;
        /// <summary>
        /// Unknown type names collected by CheckTypes, in file order and with one entry per
        /// offending row.
        /// </summary>
        private List<string> invalidTypesNames;
        /// <summary>
        /// Receives newly allocated tags and is searched for tags that already exist.
        /// </summary>
        private TagManager _tagManager;
        /// <summary>
        /// Only this first character of the separator string is passed to StringLine for splitting
        /// rows.
        /// </summary>
        private char separatorChar;
        private string separator;

        /// <summary>
        /// Column index of the third array size, the same position the allocation code reads with
        /// GetElementInt(7).
        /// </summary>
        public const int COL_SIZE3 = 7;
        /// <summary>
        /// Column index of the communication server. The group and item follow at columns 57 and
        /// 58.
        /// </summary>
        public const int COL_SERVER = 56;

        /// <summary>
        /// When true, ImportTags counts the file's lines first and drives a progress popup during
        /// the import.
        /// </summary>
        private bool _updateProgress;

        public bool UpdateProgress
        {
            get => _updateProgress;
            set => _updateProgress = value;
        }
        /// <summary>
        /// Static, so every importer instance makes its alloc and realloc calls through this same
        /// allocator.
        /// </summary>
        private static TagItemAllocator tagItemAllocator = new TagItemAllocator();
        #endregion

        #region Constructores
        /// <summary>
        /// separator is still null at this point, so the value always comes from the project's
        /// ExportSeparator setting. That setting must be non-empty, because its first character is
        /// taken unconditionally.
        /// </summary>
        public TagImporter()
        {
            invalidTypesNames = new List<string>();

            if (separator == null || separator.Length <= 0)
            {
                separator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator;
            }

            separatorChar = separator[0];
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the separator is set before the file
        /// and manager are stored.
        /// </summary>
        public TagImporter(string file, TagManager tm)
            : this()
        {
            _tagManager = tm;
            _inputFile = file;
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Joins the collected names with ", ". For example, the list [X, X, Y] becomes "X, X, Y".
        /// The comma is only inserted once result is non-empty, so an empty name adds neither text
        /// nor a separator.
        /// </summary>
        public string getInvalidTypesNames()
        {
            string result = string.Empty;
            foreach (var item in invalidTypesNames)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ", ";
                }
                result += item;
            }
            return result;
        }

        /// <summary>
        /// Opens the file, reads only its first line and returns true when the version found there
        /// can be imported.
        /// </summary>
        public bool CheckVersion()
        {
            bool result;
            ConfigSuite.Configuration.Version version;
            string fileVersion;

            using (FileStream instream = new FileStream(_inputFile, FileMode.Open, FileAccess.Read))
            {
                using (_stream = new StreamReader(instream, Encoding.UTF8))
                {
                    string line = ReadLine();
                    result = true;
                    Kernel.Helpers.StringLine values = new Kernel.Helpers.StringLine(line, separatorChar);
                    version = new ConfigSuite.Configuration.Version();

                    // Element 1 of the first line holds the file version. An empty value counts as
                    // incompatible, as does any value Version.CanImportFile rejects.
                    fileVersion = values.GetElement(1);
                    if (string.IsNullOrEmpty(fileVersion) || !version.CanImportFile(fileVersion))
                    {
                        result = false;
                    }
                    _stream.Close();
                }
            }

            if (result)
            {
                return result;
            }

            // Only the failing case logs a warning, so a compatible file produces no message.
            Logger.Log(LogLevel.MessageSeverity.WARNING, StringTable.ImportTag_WrongVerion);
            return false;
        }

        /// <summary>
        /// Opens the file and returns the type names that TagFactory does not recognise. Each name
        /// appears once, in the order it is first seen.
        /// </summary>
        public List<string> CheckTypesNeeded()
        {
            List<string> udttypes = new List<string>();

            using (FileStream instream = new FileStream(_inputFile, FileMode.Open, FileAccess.Read))
            {
                using (_stream = new StreamReader(instream, Encoding.UTF8))
                {
                    _stream = new StreamReader(instream, Encoding.UTF8);
                    udttypes = GetUdtTypesNeeded();
                }
            }

            return udttypes;

        }

        /// <summary>
        /// Returns true only when every data row's type is known to TagFactory. The unknown names
        /// are also added to invalidTypesNames for getInvalidTypesNames.
        /// </summary>
        public bool CanImport()
        {
            bool result = false;

            using (FileStream instream = new FileStream(_inputFile, FileMode.Open, FileAccess.Read))
            {
                using (_stream = new StreamReader(instream, Encoding.UTF8))
                {
                    using (_stream = new StreamReader(instream))
                    {
                        result = CheckTypes();
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Needs _stream already open at the start of the file. The first ReadLine discards the
        /// version line, and the loop begins at the second line, which passes through the same
        /// %Name and %End checks as data rows. Scanning continues after a failure so that every
        /// unknown type is recorded. The method returns at %End or at the end of the file.
        /// </summary>
        public bool CheckTypes()
        {
            bool result;
            string line = ReadLine();
            Kernel.Helpers.StringLine values;

            line = ReadLine();
            result = true;

            while (line != null)
            {
                values = new Kernel.Helpers.StringLine(line, separatorChar);

                // %End and %Name are compared case-insensitively, so %end also stops the scan.
                if (string.Compare(values.GetElement(0), "%End", true) == 0)
                {
                    return result;
                }
                else if (string.Compare(values.GetElement(0), "%Name", true) == 0)
                {
                    line = ReadLine();
                    continue;
                }

                string type;

                // Column 1 holds the type name that TagFactory validates.
                type = values.GetElement(1);

                if (!TagFactory.IsValidType(type))
                {
                    result = false;
                    invalidTypesNames.Add(type);
                }

                line = ReadLine();
            }

            return result;
        }

        /// <summary>
        /// Same scan as CheckTypes, but it collects each unrecognised type only once instead of
        /// producing a pass or fail result. For example, rows of unknown types X, X and Y give [X,
        /// Y]. Needs _stream already open at the start of the file.
        /// </summary>
        public List<string> GetUdtTypesNeeded()
        {
            List<string> udttypes = new List<string>();
            string line = ReadLine();
            line = ReadLine();

            while (line != null)
            {
                Kernel.Helpers.StringLine values = new Kernel.Helpers.StringLine(line, separatorChar);

                if (string.Compare(values.GetElement(0), "%End", true) == 0)
                {
                    break;
                }
                else if (string.Compare(values.GetElement(0), "%Name", true) == 0)
                {
                    line = ReadLine();
                    continue;
                }

                string type = values.GetElement(1);
                if (!Kernel.Tag.TagFactory.IsValidType(type))
                {
                    if (!(udttypes.Contains(type)))
                    {
                        udttypes.Add(type);
                    }
                }

                line = ReadLine();
            }

            return udttypes;
        }

        /// <summary>
        /// Any exception raised while parsing or creating tags is caught here. Its message is
        /// appended to Import_ErrorMessage, shown in a message box over the main window, and the
        /// method returns false. This method does not undo tags that were already added before the
        /// failure.
        /// </summary>
        public bool Import(ref IList<string> tagsImported)
        {
            bool result;
            try
            {
                using (FileStream instream = new FileStream(_inputFile, FileMode.Open, FileAccess.Read))
                {
                    using (_stream = new StreamReader(instream, Encoding.UTF8))
                    {
                        ImportTags(ref tagsImported);
                    }
                }
                result = true;
            }
            catch (Exception exc)
            {
                CustomMessageBox.Show(Application.Current.MainWindow, StringTable.Import_ErrorMessage + exc.Message);
                result = false;
            }
            return result;
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Each pass reads every line through here, so _counter grows once per line returned.
        /// Returns null at the end of the file, which ends each parsing loop.
        /// </summary>
        private string ReadLine()
        {
            _counter++;

            return _stream.ReadLine();
        }

        /// <summary>
        /// Formats the message with _counter through the localized LogError_Message string, so each
        /// warning also shows how many lines had been read.
        /// </summary>
        private void LogWarning(string message)
        {
            Logger.Log(LogLevel.MessageSeverity.WARNING, string.Format(StringTable.LogError_Message, _counter, message));
        }

        /// <summary>
        /// Processes the file row by row. Each row's name, type and dimension are validated, the
        /// tag is created or reshaped in _tagManager, and the row is then handed to Import(string…)
        /// for its properties. Invalid rows are logged and skipped. The loop ends at %End or at the
        /// end of the file.
        /// </summary>
        private void ImportTags(ref IList<string> allreadyTags)
        {
            string line;
            Kernel.Helpers.StringLine values;
            string newTagName;
            string baseName;
            bool isDuplicated;
            bool fileHasDataExchangeColumns;
            List<string> importedBaseNames;
            TagImporter.DataExchangeSettings existingDataExchange;

            // Counting uses a separate reader on the same path, so _stream and _counter are left
            // untouched before parsing begins.
            if (UpdateProgress)
            {
                int lineCount = 0;
                using (StreamReader counterStream = File.OpenText(_inputFile))
                {
                    while (counterStream.ReadLine() != null)
                    {
                        lineCount++;
                    }
                }

                // The progress maximum is the total line count, including the version line.
                ProgressBarPopup.Start(StringTable.ImportExport_ImportingMessage, 0d, lineCount, false);
            }

            // The first line is the version line and is dropped. The second line decides for the
            // whole file whether data exchange columns are present, and it then becomes the first
            // row of the loop.
            line = ReadLine();
            line = ReadLine();
            fileHasDataExchangeColumns = HasDataExchangeColumns(new Kernel.Helpers.StringLine(line, separatorChar));
            importedBaseNames = new List<string>();

            while (line != null)
            {
                // The progress bar advances once per loop iteration, including %Name rows and rows
                // that are later skipped.
                if (UpdateProgress)
                    WPFHelpers.Dialogs.ProgressBarPopup.SimpleIteration();
                values = new Kernel.Helpers.StringLine(line, separatorChar);

                if (string.Compare(values.GetElement(0), "%End", true) == 0)
                {
                    break;
                }
                else if (string.Compare(values.GetElement(0), "%Name", true) == 0)
                {
                    line = ReadLine();
                    continue;
                }

                // Pipes in the name column are replaced with commas before any lookup.
                newTagName = values.GetElement(0).Replace("|", ",");

                // Reset for each row. Only when neither the second line nor this row has data
                // exchange columns is the current tag's data exchange state captured. The capture
                // happens before any reallocation below can replace the tag, so that Import can
                // write the state back afterwards.
                existingDataExchange = null;
                if (!fileHasDataExchangeColumns && !HasDataExchangeColumns(values))
                {
                    existingDataExchange = TagImporter.DataExchangeSettings.FromTag(_tagManager.GetTag(newTagName, false));
                }

                // Reduces the name to its base. For example, "pump.speed" is cut at "." to give
                // "pump", and "arr[3].x" is cut at "." to give "arr[3]" and then at "[" to give
                // "arr".
                baseName = newTagName;
                isDuplicated = false;

                if (baseName.Contains("[") || baseName.Contains("."))
                {
                    if (baseName.Contains("."))
                    {
                        baseName = baseName.Substring(0, baseName.IndexOf("."));
                    }
                    if (baseName.Contains("["))
                    {
                        baseName = baseName.Substring(0, baseName.IndexOf("["));
                    }

                    // Only names with an index or member part are tracked. The first row for a
                    // base allocates the whole tag. Later rows with the same base skip allocation
                    // and go straight to the property import for their full name.
                    if (importedBaseNames.Contains(baseName))
                    {
                        isDuplicated = true;
                    }
                    else
                    {
                        importedBaseNames.Add(baseName);
                    }
                }

                // Validation uses the base name, so index and member parts are not checked against
                // ValidSintax.
                if (!TagManager.ValidSintax.IsMatch(baseName))
                {
                    LogWarning(StringTable.InvalidTagName_Message + " - " + baseName);
                    line = ReadLine();
                    continue;
                }

                if (!TagFactory.IsValidType(values.GetElement(1)))
                {
                    LogWarning(StringTable.InvalidType_Message + " - " + baseName + " - " + values.GetElement(1));
                    line = ReadLine();
                    continue;
                }

                // Dimension comes from column 4. A value of 0 passes no sizes to the allocator,
                // and values 1 to 3 pass that many of the size columns 5 to 7.
                int dimension = values.GetElementInt(4);
                if (dimension < 0 || dimension > 3)
                {
                    LogWarning(StringTable.InvalidDimension_Message + " - " + baseName + " - " + dimension.ToString());
                    line = ReadLine();
                    continue;
                }

                object tag = null;

                // Duplicated rows skip this block, so tag stays null for them.
                if (!isDuplicated)
                {
                    string type = values.GetElement(1);
                    int size1 = values.GetElementInt(5);
                    int size2 = values.GetElementInt(6);
                    int size3 = values.GetElementInt(7);

                    // A base name not yet in the manager is allocated fresh. Otherwise the
                    // existing object is reshaped in the else branch.
                    if (!_tagManager.CheckExists(baseName))
                    {
                        switch (dimension)
                        {
                            case 0:
                                tag = tagItemAllocator.alloc(type);
                                break;
                            case 1:
                                // Column 2 is compared case-insensitively. Any value other than
                                // TRUE or FALSE leaves tag null, so nothing is added and the row
                                // still reaches Import below.
                                string dynamicFlag = values.GetElement(2);
                                if (dynamicFlag.ToUpper() == "FALSE")
                                {
                                    tag = tagItemAllocator.alloc(type, size1);
                                }
                                else if (dynamicFlag.ToUpper() == "TRUE")
                                {
                                    // A dynamic vector is first allocated with at least one
                                    // element, because a size of 0 becomes 1. It is then named
                                    // within the manager, reallocated as dynamic, and grown by one
                                    // Add per declared size. A size1 of 3 means three Add calls,
                                    // and 0 means none.
                                    tag = tagItemAllocator.alloc(type, size1 == 0 ? 1 : size1);
                                    ((Kernel.Tag.AbstractVector)tag).SetName(_tagManager, ((Kernel.Tag.AbstractVector)tag).AtomicName);
                                    tag = tagItemAllocator.realloc(tag, type, true);
                                    for (int index = 0; index < size1; index++)
                                    {
                                        ((Kernel.Tag.DynamicVector)tag).Add(true, true);
                                    }
                                }
                                break;
                            case 2:
                                tag = tagItemAllocator.alloc(type, size1, size2);
                                break;
                            case 3:
                                tag = tagItemAllocator.alloc(type, size1, size2, size3);
                                break;
                        }

                        // A result that is not a TagManager is added under the base name. A
                        // TagManager result is added only when it has child tags and its
                        // AtomicName differs from the importing manager's Name.
                        if (tag != null)
                        {
                            TagManager manager = tag as TagManager;
                            if (manager == null || (manager.Tags.Count > 0 && _tagManager.Name != manager.AtomicName))
                            {
                                _tagManager.Add(baseName, tag);
                            }
                        }
                    }
                    else
                    {
                        // The base name already exists, so the existing object is reshaped with
                        // realloc to the type and sizes in this row instead of being created.
                        object existingTag = _tagManager.Get(baseName);

                        switch (dimension)
                        {
                            case 0:
                                tag = tagItemAllocator.realloc(existingTag, type);
                                break;
                            case 1:
                                string dynamicFlag = values.GetElement(2);
                                if (dynamicFlag.ToUpper() == "FALSE")
                                {
                                    tag = tagItemAllocator.realloc(existingTag, type, size1);
                                }
                                else if (dynamicFlag.ToUpper() == "TRUE")
                                {
                                    // An existing one-dimensional vector is converted with
                                    // realloc. Anything else is replaced by a newly built dynamic
                                    // vector, which is added under the base name and grown as in
                                    // the new-tag branch.
                                    if (existingTag is Kernel.Tag.Vector1Dim)
                                    {
                                        tag = tagItemAllocator.realloc(existingTag, type, true);
                                    }
                                    else
                                    {
                                        tag = tagItemAllocator.alloc(type, size1 == 0 ? 1 : size1);
                                        ((Kernel.Tag.AbstractVector)tag).SetName(_tagManager, ((Kernel.Tag.AbstractVector)tag).AtomicName);
                                        tag = tagItemAllocator.realloc(tag, type, true);
                                        _tagManager.Add(baseName, tag);
                                        for (int index = 0; index < size1; index++)
                                        {
                                            ((Kernel.Tag.DynamicVector)tag).Add(true, true);
                                        }
                                    }
                                }
                                break;
                            case 2:
                                tag = tagItemAllocator.realloc(existingTag, type, size1, size2);
                                break;
                            case 3:
                                tag = tagItemAllocator.realloc(existingTag, type, size1, size2, size3);
                                break;
                        }

                        // The same add rule as the new-tag branch applies to the reshaped result.
                        if (tag != null)
                        {
                            TagManager manager = tag as TagManager;
                            if (manager == null || (manager.Tags.Count > 0 && _tagManager.Name != manager.AtomicName))
                            {
                                _tagManager.Add(baseName, tag);
                            }
                        }
                    }
                }

                // A row whose result is a TagManager only gets its communication address from
                // columns 56 to 58. All other rows go through Import for their properties,
                // including duplicated rows and rows where allocation produced nothing.
                TagManager structTag = tag as TagManager;
                if (structTag != null)
                {
                    // Each part goes through FormatImportTrigger before it is set, and Comm
                    // receives the composed Uri.
                    Kernel.Helpers.ICommURI commUri = new Kernel.Helpers.CommURI("");
                    commUri.Server = Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(COL_SERVER));
                    commUri.Group = Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(57));
                    commUri.Item = Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(58));
                    structTag.Comm.Value = commUri.Uri;
                }
                else
                {
                    Import(line, existingDataExchange, fileHasDataExchangeColumns);
                }

                line = ReadLine();
            }
        }

        /// <summary>
        /// Re-splits the row and looks the tag up by its full name, so a row such as arr[2] reaches
        /// that element. Missing or dummy tags are ignored without a warning. Type-specific alarms
        /// are filled first, then the fields common to every tag, then the data exchange settings.
        /// </summary>
        private void Import(string csvLine, TagImporter.DataExchangeSettings existingDataExchange = null, bool fileHasDataExchangeColumns = false)
        {
            var values = new Kernel.Helpers.StringLine(csvLine, separatorChar);

            var name = values.GetElement(0).Replace("|", ",");
            var tag = _tagManager.GetTag(name, false);

            if (tag == null || TagManager.IsDummyTag(tag))
            {
                return;
            }

            // Each alarm group is applied only when its enable column reads TRUE in any letter
            // case. A disabled group leaves the tag's current alarm settings untouched instead of
            // clearing them.
            if (tag is ITagNumeric)
            {
                ITagNumeric numericTag = tag as ITagNumeric;

                if (values.GetElement(8).ToUpper() == "TRUE")
                {
                    numericTag.IsLimitAlarmHiEnabled = true;
                    // The message text has every "@." replaced by "#". The limit is read as an
                    // integer, while the hysteresis is passed as raw text. The later limit groups
                    // follow the same pattern.
                    numericTag.LimitAlarmHi.MessageString = values.GetElement(9).Replace("@.", "#");
                    numericTag.LimitAlarmHi.PriorityInt = values.GetElementInt(10);
                    numericTag.LimitAlarmHi.Limit.Value = values.GetElementInt(11);
                    numericTag.LimitAlarmHi.Hysteresis.Value = values.GetElement(12);
                }

                if (values.GetElement(13).ToUpper() == "TRUE")
                {
                    numericTag.IsLimitAlarmHiHiEnabled = true;
                    numericTag.LimitAlarmHiHi.MessageString = values.GetElement(14).Replace("@.", "#");
                    numericTag.LimitAlarmHiHi.PriorityInt = values.GetElementInt(15);
                    numericTag.LimitAlarmHiHi.Limit.Value = values.GetElementInt(16);
                    numericTag.LimitAlarmHiHi.Hysteresis.Value = values.GetElement(17);
                }

                if (values.GetElement(18).ToUpper() == "TRUE")
                {
                    numericTag.IsLimitAlarmLoEnabled = true;
                    numericTag.LimitAlarmLo.MessageString = values.GetElement(19).Replace("@.", "#");
                    numericTag.LimitAlarmLo.PriorityInt = values.GetElementInt(20);
                    numericTag.LimitAlarmLo.Limit.Value = values.GetElementInt(21);
                    numericTag.LimitAlarmLo.Hysteresis.Value = values.GetElement(22);
                }

                if (values.GetElement(23).ToUpper() == "TRUE")
                {
                    numericTag.IsLimitAlarmLoLoEnabled = true;
                    numericTag.LimitAlarmLoLo.MessageString = values.GetElement(24).Replace("@.", "#");
                    numericTag.LimitAlarmLoLo.PriorityInt = values.GetElementInt(25);
                    numericTag.LimitAlarmLoLo.Limit.Value = values.GetElementInt(26);
                    numericTag.LimitAlarmLoLo.Hysteresis.Value = values.GetElement(27);
                }

                // The deviation group in columns 28 to 32 sets a time-to-level-up and a variance
                // instead of a limit and hysteresis.
                if (values.GetElement(28).ToUpper() == "TRUE")
                {
                    numericTag.IsDeviationAlarmEnabled = true;
                    numericTag.DeviationAlarm.MessageString = values.GetElement(29).Replace("@.", "#");
                    numericTag.DeviationAlarm.PriorityInt = values.GetElementInt(30);
                    numericTag.DeviationAlarm.TimeToLevelUp.Value = values.GetElementInt(31);
                    numericTag.DeviationAlarm.Variance.Value = values.GetElementInt(32);
                }

                // The freeze group occupies columns 33 to 37, and the watchdog group that follows
                // it occupies columns 38 to 41.
                if (values.GetElement(33).ToUpper() == "TRUE")
                {
                    numericTag.IsFreezeAlarmEnabled = true;
                    numericTag.FreezeAlarm.MessageString = values.GetElement(34).Replace("@.", "#");
                    numericTag.FreezeAlarm.PriorityInt = values.GetElementInt(35);
                    numericTag.FreezeAlarm.DeadBand.Value = values.GetElementInt(36);
                    numericTag.FreezeAlarm.Time.Value = values.GetElementInt(37);
                }

                if (values.GetElement(38).ToUpper() == "TRUE")
                {
                    numericTag.IsWatchDogAlarmEnabled = true;
                    numericTag.WatchDogAlarm.MessageString = values.GetElement(39).Replace("@.", "#");
                    numericTag.WatchDogAlarm.PriorityInt = values.GetElementInt(40);
                    numericTag.WatchDogAlarm.Time.Value = values.GetElementInt(41);
                }

                // Columns 42 to 47 belong to boolean tags, so numeric tags jump from the watchdog
                // group to the enumeration alarm at column 48.
                if (values.GetElement(48).ToUpper() == "TRUE")
                {
                    numericTag.IsEnumerationAlarmEnabled = true;
                    numericTag.EnumerationAlarm.NameString = values.GetElement(49);
                }

                // Range, units and set point are always written, even when their columns are
                // empty.
                numericTag.MinValue.Value = values.GetElementDouble(50);
                numericTag.MaxValue.Value = values.GetElementDouble(51);
                numericTag.EngUnits.Value = values.GetElement(52);
                numericTag.SetPoint.Value = values.GetElement(53);
            }
            else if (tag is ITagBool)
            {
                // Boolean tags use only columns 42 to 47. Each of the true and false alarms is
                // enabled by its own TRUE flag.
                ITagBool boolTag = tag as ITagBool;

                if (values.GetElement(42).ToUpper() == "TRUE")
                {
                    boolTag.IsBooleanAlarmTrueEnabled = true;
                    boolTag.BooleanAlarm.MessageString = values.GetElement(43).Replace("@.", "#");
                    boolTag.BooleanAlarm.PriorityInt = values.GetElementInt(44);
                }

                if (values.GetElement(45).ToUpper() == "TRUE")
                {
                    boolTag.IsBooleanAlarmFalseEnabled = true;
                    boolTag.BooleanAlarmFalse.MessageString = values.GetElement(46).Replace("@.", "#");
                    boolTag.BooleanAlarmFalse.PriorityInt = values.GetElementInt(47);
                }
            }

            // Every tag type reaches this point. Any double quotes in the description are removed.
            string description = values.GetElement(54);
            tag.Description.Value = description.Replace("\"", "");

            string retentiveValueString = values.GetElement(55);
            bool retentiveValue;
            // Empty or unparseable retentive text becomes false. Upper-casing has no effect on the
            // result, because Boolean.TryParse ignores case.
            tag.RetentiveValue.Value = Boolean.TryParse(retentiveValueString.ToUpper(), out retentiveValue) ? retentiveValue : false;

            // Server, group and item from columns 56 to 58 are composed into one URI. That URI is
            // stored in both Comm and CommUri, and the helper is then disposed.
            Kernel.Helpers.ICommURI commUri = new Kernel.Helpers.CommURI("");
            commUri.Server = Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(COL_SERVER));
            commUri.Group = Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(57));
            commUri.Item = Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(58));
            tag.Comm.Value = commUri.Uri;
            tag.CommUri.Uri = commUri.Uri;
            commUri.Dispose();

            // How column 59 is stored depends on the tag type. For a string tag, the text "abc" in
            // quotes becomes abc. For a boolean tag, the text is parsed and defaults to false. Any
            // other tag keeps the raw text.
            string initialValueString = values.GetElement(59);
            if (tag is Kernel.Tag.ITagString)
            {
                tag.InitialValue.Value = initialValueString.Replace("\"", "");
            }
            else if (tag is ITagBool)
            {
                bool initialValueBool;
                tag.InitialValue.Value = Boolean.TryParse(initialValueString.ToUpper(), out initialValueBool) ? initialValueBool : false;
            }
            else
            {
                tag.InitialValue.Value = initialValueString;
            }

            // Columns 60 to 62 hold the OPC access level, the value-on-bad-quality flag and the
            // viewer flag.
            tag.OPCAccess.Value = values.GetElementInt(60);
            tag.ValueOnBadQuality.Value = values.GetElementBool(61);
            tag.IsViewerTag = values.GetElementBool(62);

            // The flag in column 63 and the save-history number in column 64 are passed, with the
            // tag's partial path, to AlarmsUtil.SetSaveHist.
            bool isTagAnRetentiveTag = values.GetElementBool(63);
            int saveHistory = values.GetElementInt(64);

            AlarmsEditor.Util.AlarmsUtil.SetSaveHist(Kernel.Helpers.Paths.GetParcialPath(tag.Name.ValueString), isTagAnRetentiveTag, saveHistory, tag);

            // Explicit columns take precedence. If the file's second line or this row has data
            // exchange columns, the mode and its settings are parsed from them. Otherwise, any
            // state captured before reallocation is written back, and without a capture the tag
            // keeps its current settings.
            if (fileHasDataExchangeColumns || HasDataExchangeColumns(values))
            {
                ApplyDataExchangeMode(tag, values);
            }
            else if (existingDataExchange != null)
            {
                existingDataExchange.ApplyTo(tag);
            }
        }

        /// <summary>
        /// More than 65 elements means column 65, the data exchange mode, exists. A row of exactly
        /// 65 columns counts as having none.
        /// </summary>
        private bool HasDataExchangeColumns(Kernel.Helpers.StringLine values)
        {
            if (values == null)
            {
                return false;
            }

            return values.Count > 65;
        }

        /// <summary>
        /// Column 65 selects the mode. Publish and Consume each write their own fields and reset
        /// the other side. A blank or None value clears every data exchange field, and an
        /// unrecognised value is logged and also clears them. Every path therefore writes every
        /// data exchange field.
        /// </summary>
        private void ApplyDataExchangeMode(Kernel.Tag.ITag tag, Kernel.Helpers.StringLine values)
        {
            if (tag == null)
            {
                return;
            }

            if (values == null)
            {
                return;
            }

            TagImporter.DataExchangeMode mode;
            if (TryParseDataExchangeMode(values.GetElement(65), out mode))
            {
                if (mode == TagImporter.DataExchangeMode.Publish)
                {
                    ApplyPublish(tag, values);
                    return;
                }

                if (mode == TagImporter.DataExchangeMode.Consume)
                {
                    ApplyRemote(tag, values);
                    return;
                }

                ClearDataExchange(tag);
                return;
            }

            LogWarning("Invalid DataExchangeMode '" + values.GetElement(65) + "'. Using None.");
            ClearDataExchange(tag);
        }

        /// <summary>
        /// Defaults for a tag that neither publishes nor consumes. Publishing uses a 1000 ms
        /// interval and is change-driven, with quality and timestamps on. The remote side is
        /// read-only, marks values bad on bad quality and uses the project's default remote
        /// timeout.
        /// </summary>
        private void ClearDataExchange(Kernel.Tag.ITag tag)
        {
            tag.PublishEnabled = false;
            tag.NamespacePath = "";
            tag.PublishAccess = default(ServiceCommonTypes.DataExchange.PublishAccess);
            tag.PublishIntervalMs = 1000;
            tag.PublishOnChange = true;
            tag.PublishDeadband = default(double?);
            tag.PublishQuality = true;
            tag.PublishTimestamp = true;
            tag.IsRemoteTag = false;
            tag.RemoteNamespacePath = "";
            tag.RemoteSourceApplicationName = "";
            tag.RemoteSourceAddress = "";
            tag.RemoteConnectionName = "";
            tag.RemoteWriteEnabled = false;
            tag.RemoteReadOnly = true;
            tag.RemoteFallbackValue = "";
            tag.RemoteTimeoutMs = GetDefaultRemoteTimeoutMs();
            tag.RemoteQualityBehavior = ServiceCommonTypes.DataExchange.RemoteQualityBehavior.MarkBad;
        }

        /// <summary>
        /// Publish settings come from columns 66 to 72. The remote fields are reset to the same
        /// defaults that ClearDataExchange uses.
        /// </summary>
        private void ApplyPublish(Kernel.Tag.ITag tag, Kernel.Helpers.StringLine values)
        {
            tag.PublishEnabled = true;
            tag.NamespacePath = ReadNamespacePath(values, 66, "DataExchangeNamespacePath");
            tag.PublishAccess = this.ReadEnum<ServiceCommonTypes.DataExchange.PublishAccess>(values, 67, default(ServiceCommonTypes.DataExchange.PublishAccess), "DataExchangePublishAccess");
            tag.PublishIntervalMs = ReadPositiveInt(values, 68, 1000, "DataExchangePublishIntervalMs");
            tag.PublishOnChange = ReadBool(values, 69, true, "DataExchangePublishOnChange");
            // A blank deadband cell yields null rather than zero.
            tag.PublishDeadband = ReadNullableDouble(values, 70, "DataExchangePublishDeadband");
            tag.PublishQuality = ReadBool(values, 71, true, "DataExchangePublishQuality");
            tag.PublishTimestamp = ReadBool(values, 72, true, "DataExchangePublishTimestamp");
            tag.IsRemoteTag = false;
            tag.RemoteNamespacePath = "";
            tag.RemoteSourceApplicationName = "";
            tag.RemoteSourceAddress = "";
            tag.RemoteConnectionName = "";
            tag.RemoteWriteEnabled = false;
            tag.RemoteReadOnly = true;
            tag.RemoteFallbackValue = "";
            tag.RemoteTimeoutMs = GetDefaultRemoteTimeoutMs();
            tag.RemoteQualityBehavior = ServiceCommonTypes.DataExchange.RemoteQualityBehavior.MarkBad;
        }

        /// <summary>
        /// Remote settings come from columns 73 to 80. The publish fields are reset to the
        /// ClearDataExchange defaults.
        /// </summary>
        private void ApplyRemote(Kernel.Tag.ITag tag, Kernel.Helpers.StringLine values)
        {
            tag.PublishEnabled = false;
            tag.NamespacePath = "";
            tag.PublishAccess = default(ServiceCommonTypes.DataExchange.PublishAccess);
            tag.PublishIntervalMs = 1000;
            tag.PublishOnChange = true;
            tag.PublishDeadband = default(double?);
            tag.PublishQuality = true;
            tag.PublishTimestamp = true;
            tag.IsRemoteTag = true;
            tag.RemoteNamespacePath = ReadNamespacePath(values, 73, "DataExchangeRemoteNamespacePath");
            tag.RemoteSourceApplicationName = ReadElement(values, 74);
            tag.RemoteSourceAddress = ReadElement(values, 75);
            tag.RemoteConnectionName = ReadRemoteConnectionName(values);
            tag.RemoteWriteEnabled = ReadBool(values, 77, false, "DataExchangeRemoteWriteEnabled");
            // Read-only is always the inverse of the write flag, so the two never disagree after
            // an import.
            tag.RemoteReadOnly = !tag.RemoteWriteEnabled;
            tag.RemoteFallbackValue = ReadElement(values, 78);
            // A missing, zero or negative timeout falls back to the project default from
            // GetDefaultRemoteTimeoutMs.
            tag.RemoteTimeoutMs = ReadPositiveInt(values, 79, GetDefaultRemoteTimeoutMs(), "DataExchangeRemoteTimeoutMs");
            tag.RemoteQualityBehavior = this.ReadEnum<ServiceCommonTypes.DataExchange.RemoteQualityBehavior>(
                values,
                80,
                ServiceCommonTypes.DataExchange.RemoteQualityBehavior.MarkBad,
                "DataExchangeRemoteQualityBehavior");
        }

        /// <summary>
        /// Trims the text first, and a blank value counts as a successful None. The aliases
        /// PublishLocal and RemoteProxy map to Publish and Consume, and all comparisons ignore
        /// case. Any other text returns false with mode left at None.
        /// </summary>
        private bool TryParseDataExchangeMode(string text, out TagImporter.DataExchangeMode mode)
        {
            string trimmed = ((text == null) ? "" : text).Trim();
            mode = TagImporter.DataExchangeMode.None;
            if (trimmed.Length == 0)
            {
                return true;
            }

            if (string.Equals(trimmed, "None", System.StringComparison.OrdinalIgnoreCase))
            {
                mode = TagImporter.DataExchangeMode.None;
                return true;
            }

            if (string.Equals(trimmed, "Publish", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, "PublishLocal", System.StringComparison.OrdinalIgnoreCase))
            {
                mode = TagImporter.DataExchangeMode.Publish;
                return true;
            }

            if (string.Equals(trimmed, "Consume", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, "RemoteProxy", System.StringComparison.OrdinalIgnoreCase))
            {
                mode = TagImporter.DataExchangeMode.Consume;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The raw cell is normalized first. A blank result yields an empty path without a warning.
        /// A path that fails validation is logged under columnName and also becomes empty.
        /// Otherwise the validator's normalized form is returned.
        /// </summary>
        private string ReadNamespacePath(Kernel.Helpers.StringLine values, int index, string columnName)
        {
            string text = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(ReadElement(values, index));

            if (string.IsNullOrWhiteSpace(text))
            {
                return "";
            }

            ServiceCommonTypes.DataExchange.NamespacePathValidationResult namespacePathValidationResult = ServiceCommonTypes.DataExchange.NamespacePathValidator.Validate(text, false);
            if (!namespacePathValidationResult.IsValid)
            {
                LogWarning(columnName + " is invalid: " + namespacePathValidationResult.ErrorMessage);
                return "";
            }

            return namespacePathValidationResult.NormalizedPath;
        }

        /// <summary>
        /// Column 76 must name a configured Data Exchange connection. Matching trims both sides and
        /// ignores case, and the configured spelling is returned. For example, " plant1 " matches a
        /// connection named Plant1 and returns "Plant1". An unmatched name is logged and becomes
        /// empty.
        /// </summary>
        private string ReadRemoteConnectionName(Kernel.Helpers.StringLine values)
        {
            string rawName = ReadElement(values, 76);
            string configuredName = rawName.Trim();

            if (string.IsNullOrWhiteSpace(configuredName))
            {
                return "";
            }

            var connections = ProjectSettingsHandler.DataExchangeConnections;
            ConfigSuite.ProjectSettings.Classes.DataExchangeConnection con = connections?.FirstOrDefault(item => item != null && string.Equals(
                (item.Name ?? "").Trim(),
                configuredName,
                StringComparison.OrdinalIgnoreCase));

            if (con != null)
            {
                return (con.Name ?? "").Trim();
            }

            LogWarning("DataExchangeRemoteConnectionName '" + configuredName + "' does not match a configured Data Exchange connection. Leaving connection empty.");
            return "";
        }

        /// <summary>
        /// A missing element is replaced by "" first, so FormatImportTrigger never receives null
        /// from this helper.
        /// </summary>
        private string ReadElement(Kernel.Helpers.StringLine values, int index)
        {
            return Kernel.Helpers.StringLine.FormatImportTrigger(values.GetElement(index) ?? "");
        }

        /// <summary>
        /// An empty cell gives defaultValue. true and false are accepted in any case, as are 1, yes
        /// and on for true and 0, no and off for false. Anything else is logged and gives
        /// defaultValue. For example, "Yes" gives true and "maybe" gives defaultValue.
        /// </summary>
        private bool ReadBool(Kernel.Helpers.StringLine values, int index, bool defaultValue, string columnName)
        {
            string text = ReadElement(values, index).Trim();
            if (text.Length == 0)
            {
                return defaultValue;
            }

            if (bool.TryParse(text, out bool parsed))
            {
                return parsed;
            }

            if (string.Equals(text, "1", System.StringComparison.OrdinalIgnoreCase) || string.Equals(text, "yes", System.StringComparison.OrdinalIgnoreCase) || string.Equals(text, "on", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.Equals(text, "0", System.StringComparison.OrdinalIgnoreCase) || string.Equals(text, "no", System.StringComparison.OrdinalIgnoreCase) || string.Equals(text, "off", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            LogWarning(columnName + " has invalid boolean value '" + text + "'. Using " + defaultValue.ToString() + ".");
            return defaultValue;
        }

        /// <summary>
        /// Parses with the invariant culture and accepts only values above zero. For example, "250"
        /// gives 250, while "0", "-5" or "1,000" are logged and give defaultValue. An empty cell
        /// gives defaultValue without a warning.
        /// </summary>
        private int ReadPositiveInt(Kernel.Helpers.StringLine values, int index, int defaultValue, string columnName)
        {
            string s = ReadElement(values, index).Trim();
            if (s.Length == 0)
            {
                return defaultValue;
            }

            int parsed;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) && parsed > 0)
            {
                return parsed;
            }

            LogWarning(columnName + " has invalid integer value '" + s + "'. Using " + defaultValue.ToString(CultureInfo.InvariantCulture) + ".");
            return defaultValue;
        }

        /// <summary>
        /// Parses with the invariant culture. For example, "0.5" gives 0.5, while "0,5" is logged
        /// and gives null. An empty cell gives null without a warning.
        /// </summary>
        private System.Nullable<double> ReadNullableDouble(Kernel.Helpers.StringLine values, int index, string columnName)
        {
            string text = ReadElement(values, index).Trim();
            if (text.Length == 0)
            {
                return default(double?);
            }

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
            {
                return parsed;
            }

            LogWarning(columnName + " has invalid numeric value '" + text + "'. Leaving it empty.");
            return default(double?);
        }

        /// <summary>
        /// Names are matched ignoring case. IsDefined also rejects numeric text that parses but
        /// matches no member, such as "99", which falls back to defaultValue with a warning.
        /// </summary>
        private TEnum ReadEnum<TEnum>(Kernel.Helpers.StringLine values, int index, TEnum defaultValue, string columnName) where TEnum : struct
        {
            string text = ReadElement(values, index).Trim();
            if (text.Length == 0)
            {
                return defaultValue;
            }

            if (Enum.TryParse(text, true, out TEnum parsed) && Enum.IsDefined(typeof(TEnum), parsed))
            {
                return parsed;
            }
            LogWarning(columnName + " has invalid value '" + text + "'. Using " + defaultValue.ToString() + ".");
            return defaultValue;
        }

        /// <summary>
        /// Uses the project-wide default when it is positive, and otherwise 5000 ms.
        /// </summary>
        private int GetDefaultRemoteTimeoutMs()
        {
            if (ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs > 0)
            {
                return ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs;
            }

            return 5000;
        }

        /// <summary>
        /// Holds a copy of a tag's data exchange properties taken before the import can replace
        /// that tag. Import writes it back when the file carries no data exchange columns.
        /// </summary>
        private sealed class DataExchangeSettings
        {
            public bool PublishEnabled { get; set; }
            public string NamespacePath { get; set; }
            public ServiceCommonTypes.DataExchange.PublishAccess PublishAccess { get; set; }
            public int PublishIntervalMs { get; set; }
            public bool PublishOnChange { get; set; }
            public System.Nullable<double> PublishDeadband { get; set; }
            public bool PublishQuality { get; set; }
            public bool PublishTimestamp { get; set; }
            public bool IsRemoteTag { get; set; }
            public string RemoteNamespacePath { get; set; }
            public string RemoteSourceApplicationName { get; set; }
            public string RemoteSourceAddress { get; set; }
            public string RemoteConnectionName { get; set; }
            public bool RemoteReadOnly { get; set; }
            public bool RemoteWriteEnabled { get; set; }
            public string RemoteFallbackValue { get; set; }
            public int RemoteTimeoutMs { get; set; }
            public ServiceCommonTypes.DataExchange.RemoteQualityBehavior RemoteQualityBehavior { get; set; }

            /// <summary>
            /// Returns null when the tag did not exist yet, so the restore step is skipped for
            /// newly created tags.
            /// </summary>
            public static TagImporter.DataExchangeSettings FromTag(Kernel.Tag.ITag tag)
            {
                if (tag == null)
                {
                    return null;
                }

                return new TagImporter.DataExchangeSettings
                {
                    PublishEnabled = tag.PublishEnabled,
                    NamespacePath = tag.NamespacePath,
                    PublishAccess = tag.PublishAccess,
                    PublishIntervalMs = tag.PublishIntervalMs,
                    PublishOnChange = tag.PublishOnChange,
                    PublishDeadband = tag.PublishDeadband,
                    PublishQuality = tag.PublishQuality,
                    PublishTimestamp = tag.PublishTimestamp,
                    IsRemoteTag = tag.IsRemoteTag,
                    RemoteNamespacePath = tag.RemoteNamespacePath,
                    RemoteSourceApplicationName = tag.RemoteSourceApplicationName,
                    RemoteSourceAddress = tag.RemoteSourceAddress,
                    RemoteConnectionName = tag.RemoteConnectionName,
                    RemoteReadOnly = tag.RemoteReadOnly,
                    RemoteWriteEnabled = tag.RemoteWriteEnabled,
                    RemoteFallbackValue = tag.RemoteFallbackValue,
                    RemoteTimeoutMs = tag.RemoteTimeoutMs,
                    RemoteQualityBehavior = tag.RemoteQualityBehavior
                };
            }

            /// <summary>
            /// Writes every captured field back onto the tag, overwriting whatever reallocation
            /// left there. A null tag is ignored.
            /// </summary>
            public void ApplyTo(Kernel.Tag.ITag tag)
            {
                if (tag == null)
                {
                    return;
                }

                tag.PublishEnabled = PublishEnabled;
                tag.NamespacePath = NamespacePath;
                tag.PublishAccess = PublishAccess;
                tag.PublishIntervalMs = PublishIntervalMs;
                tag.PublishOnChange = PublishOnChange;
                tag.PublishDeadband = PublishDeadband;
                tag.PublishQuality = PublishQuality;
                tag.PublishTimestamp = PublishTimestamp;
                tag.IsRemoteTag = IsRemoteTag;
                tag.RemoteNamespacePath = RemoteNamespacePath;
                tag.RemoteSourceApplicationName = RemoteSourceApplicationName;
                tag.RemoteSourceAddress = RemoteSourceAddress;
                tag.RemoteConnectionName = RemoteConnectionName;
                tag.RemoteReadOnly = RemoteReadOnly;
                tag.RemoteWriteEnabled = RemoteWriteEnabled;
                tag.RemoteFallbackValue = RemoteFallbackValue;
                tag.RemoteTimeoutMs = RemoteTimeoutMs;
                tag.RemoteQualityBehavior = RemoteQualityBehavior;
            }
        }

        /// <summary>
        /// Mode parsed from column 65. None is also the result for a blank cell.
        /// </summary>
        private enum DataExchangeMode
        {
            None = 0,
            Publish = 1,
            Consume = 2
        }
        #endregion
    }
}
