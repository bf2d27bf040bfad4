/*
 * Imports tag definitions from a delimited text file into a TagManager. Every public entry point
 * opens the file and stores the reader in the shared _stream field. It then calls a routine that
 * pulls lines through ReadNextLine, which also counts them for error messages. CheckVersion checks
 * the version in the first line. CanImport and CheckTypesNeeded scan the type column for types
 * that TagFactory rejects; CanImport stores them in the list read by getInvalidTypesNames. Import
 * creates or reshapes each tag with a static allocator, then fills its alarms, limits,
 * communication address and other settings from fixed column positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using TagsEditor.Controls.TagsList;
using WPFHelpers.Dialogs;
using AlarmKernel = AlarmsEditor.Util.AlarmsUtil;
using Message = WPFHelpers.Dialogs.CustomMessageBox;

namespace TagsEditor
{
    /// <summary>
    /// Summary description for TagImporter.
    /// </summary>
    public class TagImporter
    {
        #region Fields

        /// <summary>
        /// Static, so one allocator is shared by every importer instance; ImportTags uses it both
        /// to build new tag objects (alloc) and to reshape existing ones (realloc).
        /// </summary>
        private static readonly TagItemAllocator _propertyAllocator = new TagItemAllocator();
        private string _fileName;
        /// <summary>
        /// Incremented by ReadNextLine on every read and never reset on this instance, so it counts
        /// all lines read by every method that used ReadNextLine.
        /// </summary>
        private int _lineCounter;
        /// <summary>
        /// Shared reader that the public methods open and that CheckTypes, GetUdtTypesNeeded and
        /// ImportTags read through ReadNextLine; those routines need it opened at the start of the
        /// file before they run.
        /// </summary>
        private StreamReader _stream;
        private bool _updateProgress;
        private TagManager _tagManager;

        // Separator used in the file
        private char _csvSeparator;
        /// <summary>
        /// Filled only by CheckTypes, one entry per rejected line, so a type used on several lines
        /// appears several times; it is never cleared, so repeated CanImport calls keep adding to
        /// it.
        /// </summary>
        private List<string> _invalidTypesList;
        /// <summary>
        /// Holds the export separator setting read in the constructor; only its first character is
        /// used.
        /// </summary>
        private string _buffer;

        /// <summary>
        /// Column index of the third array size; ImportTags reads the same position with the
        /// literal 7.
        /// </summary>
        public const int COL_SIZE3 = 7;
        /// <summary>
        /// Column index of the communication server; the group and item follow at 53 and 54.
        /// </summary>
        public const int COL_SERVER = 52;

        #endregion

        #region Properties

        /// <summary>
        /// When true, ImportTags counts the file's lines first and advances a progress popup once
        /// per data line.
        /// </summary>
        public bool UpdateProgress
        {
            get
            {
                return _updateProgress;
            }
            set
            {
                _updateProgress = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the separator from the project settings at construction, so a later settings
        /// change does not affect an existing importer.
        /// </summary>
        public TagImporter()
        {
            _invalidTypesList = new List<string>();

            _buffer = ProjectSettingsHandler.ExportSeparator;
            // With a null or empty setting the separator keeps the default char value '\0'.
            if (_buffer != null && _buffer.Length > 0)
            {
                _csvSeparator = _buffer[0];
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor so the separator and invalid type list are set
        /// up before the file name and target manager are stored.
        /// </summary>
        public TagImporter(string file, TagManager tm)
            : this()
        {
            _fileName = file;
            _tagManager = tm;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Joins the collected invalid types with ", "; for example ["Motor", "Valve"] gives
        /// "Motor, Valve", and an empty list gives an empty string.
        /// </summary>
        public string getInvalidTypesNames()
        {
            string names = string.Empty;
            foreach (string t in _invalidTypesList)
            {
                if (!string.IsNullOrEmpty(names))
                {
                    names += ", ";
                }
                names += (t);
            }
            return names;
        }

        /// <summary>
        /// Reads the first line from the file and checks the version of the import/export tool
        /// </summary>
        /// <returns></returns>
        public bool CheckVersion()
        {
            // Opens its own stream rather than using a using block, and closes it explicitly once
            // the first line has been checked.
            var fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
            _stream = new StreamReader(fileStream, System.Text.Encoding.UTF8);

            string line = ReadNextLine();
            bool res = true;
            var exportVersion = new ConfigSuite.Configuration.Version();
            // The version is the second field of the first line; the first field is not checked.
            string version = new StringLine(line, _csvSeparator).GetElement(1);

            // A missing version field and a version that Version.CanImportFile rejects both make
            // the check fail, and both cases log the same wrong-version error.
            if (string.IsNullOrEmpty(version))
            {
                res = false;
            }
            else if (!exportVersion.CanImportFile(version))
            {
                res = false;
            }
            _stream.Close();

            if (!res)
            {
                Logger.Log(LogLevel.MessageSeverity.ERROR, StringTable.ImportTag_WrongVerion);
            }

            return res;
        }

        /// <summary>
        /// Checks which UDTs are needed for this import.
        /// </summary>
        /// <returns>A list with all the UDTs needed.</returns>
        public List<string> CheckTypesNeeded()
        {
            // Scans the file through GetUdtTypesNeeded and returns the distinct rejected type
            // names; it does not touch _invalidTypesList.
            var invalidTypes = new List<string>();
            using (var fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read))
            using (_stream = new StreamReader(fileStream, System.Text.Encoding.UTF8))
            {
                // GetUdtTypesNeeded reads from _stream, which the using statement above has just
                // assigned, so it must run inside this block.
                invalidTypes = GetUdtTypesNeeded();
            }
            return invalidTypes;
        }

        /// <summary>
        /// Returns false as soon as the file uses any type TagFactory rejects; those types are then
        /// available through getInvalidTypesNames.
        /// </summary>
        public bool CanImport()
        {
            bool result = false;

            using (var fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read))
            using (_stream = new StreamReader(fileStream, System.Text.Encoding.UTF8))
            {
                result = CheckTypes();
            }

            return result;
        }

        /// <summary>
        /// Reads the file and adds the tags.
        /// </summary>
        public bool Import(ref IList<string> tagsImported)
        {
            // Returns true only when ImportTags finishes without throwing. Tags added before an
            // exception stay in the manager, because nothing is rolled back.
            bool res = false;
            try
            {
                using (FileStream fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read))
                using (_stream = new StreamReader(fileStream, System.Text.Encoding.UTF8))
                {
                    // Any exception from opening the file or from the line processing is caught
                    // below. Per-line validation problems are logged and skipped instead of
                    // thrown.
                    ImportTags(ref tagsImported);
                }
                res = true;
            }
            catch (Exception ex)
            {
                // The exception message is appended to the localized import error text and shown
                // in a dialog over the main window.
                res = false;
                Message.Show(Application.Current.MainWindow, StringTable.Import_ErrorMessage + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// The counter is incremented before the read, so during processing it holds the number of
        /// the line just returned. It is still incremented when ReadLine returns null at the end of
        /// the file.
        /// </summary>
        private string ReadNextLine()
        {
            _lineCounter++;
            return _stream.ReadLine();
        }

        /// <summary>
        /// Formats the localized line error with the current line count and the given detail, so it
        /// must be called before the next ReadNextLine to point at the right line.
        /// </summary>
        private void LogLineError(string error)
        {
            Logger.Log(LogLevel.MessageSeverity.ERROR,
                string.Format(StringTable.LogError_Message, _lineCounter, error));
        }

        /// <summary>
        /// Processes each data line after the version line in two stages. First it creates or
        /// reallocates the tag object for the line's base name. Then it applies the remaining
        /// columns, either as a communication address for a TagManager tag or through
        /// Import(string) for other tags. Invalid names, types or dimensions are logged and the
        /// line is skipped.
        /// </summary>
        private void ImportTags(ref IList<string> tagsImported)
        {
            string line = null;
            List<string> importedTags = new List<string>();

            if (_updateProgress)
            {
                // The progress maximum comes from a separate reader that counts every line of the
                // file, including the version, header and end lines, while the popup is advanced
                // only for lines read after the version line.
                int num_lines = 0;
                using (StreamReader counter = File.OpenText(_fileName))
                {
                    while (counter.ReadLine() != null)
                    {
                        num_lines++;
                    }
                }
                ProgressBarPopup.Start(StringTable.ImportExport_ImportingMessage, 0.0, num_lines, false);
            }

            // skip the version line
            ReadNextLine();
            // The version line was consumed just above, so the first line seen here is the first
            // header or data line.
            while ((line = ReadNextLine()) != null)
            {
                if (_updateProgress)
                {
                    ProgressBarPopup.SimpleIteration();
                }

                var sl = new StringLine(line, _csvSeparator);

                // A first field of "%End", in any case, ends the import, and lines after it are
                // ignored.
                if (string.Compare(sl.GetElement(0), "%End", true) == 0)
                {
                    break;
                }
                // Header lines that start with "%Name" carry no tag and are skipped.
                if (string.Compare(sl.GetElement(0), "%Name", true) == 0) continue;

                // tag name
                string tagName = sl.GetElement(0).Replace("|", ",");
                // Set when this line belongs to a base name already seen in this import, so the
                // tag object is not created or reallocated again.
                bool isArrayItem = false;

                // array items and members belong to the tag with the base name
                if (tagName.Contains("[") || tagName.Contains("."))
                {
                    // The name is cut at the first "." and then at the first "["; for example
                    // "Motor[2].Speed" becomes "Motor[2]" and then "Motor".
                    if (tagName.Contains(".")) tagName = tagName.Substring(0, tagName.IndexOf("."));
                    if (tagName.Contains("[")) tagName = tagName.Substring(0, tagName.IndexOf("["));

                    // Only names with "[" or "." are recorded here. A plain name such as "Motor"
                    // is not recorded, so a later "Motor[0]" line still counts as the first line
                    // for Motor.
                    if (!importedTags.Contains(tagName))
                    {
                        importedTags.Add(tagName);
                    }
                    else
                    {
                        isArrayItem = true;
                    }
                }

                // Validation uses the reduced base name, so for an array element line the base
                // name is checked.
                if (!Kernel.Tag.TagManager.IsValidTagName(tagName, true))
                {
                    LogLineError($"{StringTable.InvalidTagName_Message} - {tagName}");
                    continue;
                }

                // tag type
                if (!Kernel.Tag.TagFactory.IsValidType(sl.GetElement(1)))
                {
                    LogLineError($"{StringTable.InvalidType_Message} - {tagName} - {sl.GetElement(1)}");
                    continue;
                }

                // The dimension in column 4 selects how many size columns (5, 6 and 7) the
                // allocator uses; values outside 0 to 3 are rejected.
                int dimension = sl.GetElementInt(4);
                if (dimension < 0 || dimension > 3)
                {
                    LogLineError($"{StringTable.InvalidDimension_Message} - {tagName} - {dimension}");
                    continue;
                }

                //create the tag
                object tag = null;
                // Array item lines leave tag null, so they skip creation and go straight to
                // Import(string). There the full element name, such as "Motor[2]", is looked up.
                if (!isArrayItem)
                {
                    // For an existing tag the allocator's realloc reshapes the old object to the
                    // new type and sizes, and the result replaces it through Set instead of Add.
                    if (_tagManager.CheckExists(tagName))
                    {
                        // The lookup uses the reduced tagName, so an array line such as A[0]
                        // finds the tag A.
                        object oldTag = _tagManager.Get(tagName);
                        string tagType = sl.GetElement(1);
                        int size1 = sl.GetElementInt(5);
                        int size2 = sl.GetElementInt(6);
                        int size3 = sl.GetElementInt(7);

                        // Dimensions 2 and 3 pass all their sizes as read from the file. Dimension
                        // 0 passes only the type.
                        switch (dimension)
                        {
                            case 0:
                                tag = _propertyAllocator.realloc(oldTag, tagType);
                                break;
                            case 1:
                                string dynamicFlag = sl.GetElement(2);
                                // Column 2 chooses a fixed or dynamic one-dimensional vector; any
                                // value other than TRUE or FALSE, in any case, leaves tag null, so
                                // nothing is stored and the line only reaches Import(string).
                                if (dynamicFlag.ToUpper() == "FALSE")
                                {
                                    tag = _propertyAllocator.realloc(oldTag, tagType, size1);
                                }
                                else if (dynamicFlag.ToUpper() == "TRUE")
                                {
                                    // An existing one-dimensional vector is turned dynamic in
                                    // place. Any other old tag is replaced by a newly allocated
                                    // vector.
                                    if (oldTag is Vector1Dim)
                                    {
                                        tag = _propertyAllocator.realloc(oldTag, tagType, true);
                                    }
                                    else
                                    {
                                        // A size of 0 is raised to 1 for the allocation; the Add
                                        // loop below still uses the raw column value, so with size
                                        // 0 no Add calls are made, and with size 3 three are made.
                                        tag = _propertyAllocator.alloc(tagType, (size1 == 0) ? 1 : size1);
                                        AbstractTypeString vector = (AbstractVector)tag;
                                        vector.SetName(_tagManager, vector.AtomicName);
                                        tag = _propertyAllocator.realloc(tag, tagType, true);
                                        _tagManager.Set(tagName, tag);
                                        // The new dynamic vector is stored with Set before items
                                        // are added, and the Set after the switch stores it again.
                                        for (int i = 0; i < sl.GetElementInt(5); i++)
                                        {
                                            ((DynamicVector)tag).Add(true, true);
                                        }
                                    }
                                }
                                break;
                            case 2:
                                tag = _propertyAllocator.realloc(oldTag, tagType, size1, size2);
                                break;
                            case 3:
                                tag = _propertyAllocator.realloc(oldTag, tagType, size1, size2, size3);
                                break;
                        }

                        // A TagManager result is stored only if it has at least one child tag and
                        // its AtomicName differs from the target manager's Name; otherwise the
                        // manager keeps its existing entry.
                        if (tag is TagManager)
                        {
                            AbstractTypeString udt = (TagManager)tag;
                            if (((TagManager)tag).Tags.Count > 0 && _tagManager.Name != udt.AtomicName)
                            {
                                _tagManager.Set(tagName, tag);
                            }
                        }
                        else if (tag != null)
                        {
                            _tagManager.Set(tagName, tag);
                        }
                    }
                    else
                    {
                        // Same column layout as the reallocation branch above, but objects come
                        // from alloc and are stored with Add.
                        string tagType = sl.GetElement(1);
                        int size1 = sl.GetElementInt(5);
                        int size2 = sl.GetElementInt(6);
                        int size3 = sl.GetElementInt(7);

                        switch (dimension)
                        {
                            case 0:
                                tag = _propertyAllocator.alloc(tagType);
                                break;
                            case 1:
                                string dynamicFlag = sl.GetElement(2);
                                if (dynamicFlag.ToUpper() == "FALSE")
                                {
                                    tag = _propertyAllocator.alloc(tagType, size1);
                                }
                                else if (dynamicFlag.ToUpper() == "TRUE")
                                {
                                    // Same dynamic vector setup as in the existing-tag branch,
                                    // except that the vector is not stored until the Add after the
                                    // switch.
                                    tag = _propertyAllocator.alloc(tagType, (size1 == 0) ? 1 : size1);
                                    AbstractTypeString vector = (AbstractVector)tag;
                                    vector.SetName(_tagManager, vector.AtomicName);
                                    tag = _propertyAllocator.realloc(tag, tagType, true);
                                    for (int i = 0; i < sl.GetElementInt(5); i++)
                                    {
                                        ((DynamicVector)tag).Add(true, true);
                                    }
                                }
                                break;
                            case 2:
                                tag = _propertyAllocator.alloc(tagType, size1, size2);
                                break;
                            case 3:
                                tag = _propertyAllocator.alloc(tagType, size1, size2, size3);
                                break;
                        }

                        // The same child-count and name condition applies before a new TagManager
                        // tag is added.
                        if (tag is TagManager)
                        {
                            AbstractTypeString udt = (TagManager)tag;
                            if (((TagManager)tag).Tags.Count > 0 && _tagManager.Name != udt.AtomicName)
                            {
                                _tagManager.Add(tagName, tag);
                            }
                        }
                        else if (tag != null)
                        {
                            _tagManager.Add(tagName, tag);
                        }
                    }
                }

                // continue with the rest of the properties of the tag
                TagManager udtTag = tag as TagManager;
                // TagManager tags take only the communication address from columns 52 to 54; all
                // other property columns are applied only to other tags.
                if (udtTag != null)
                {
                    ICommURI commURI = new CommURI("");
                    // Each address part goes through StringLine.FormatImportTrigger before it is
                    // assigned to the CommURI; the built Uri then becomes the tag's Comm value.
                    string host = StringLine.FormatImportTrigger(sl.GetElement(COL_SERVER));
                    commURI.Server = host;
                    string group = StringLine.FormatImportTrigger(sl.GetElement(53));
                    commURI.Group = group;
                    string item = StringLine.FormatImportTrigger(sl.GetElement(54));
                    commURI.Item = item;
                    udtTag.Comm.Value = commURI.Uri;
                }
                else
                {
                    // Runs for new and reallocated plain tags, for array item lines, and for lines
                    // whose tag came back null. Import(string) looks the name up again and ignores
                    // it if none is found.
                    Import(line);
                }
            }
        }

        /// <summary>
        /// Import tag
        /// </summary>
        private void Import(string csvLine)
        {
            // Applies every property column of one line to the tag already registered under its
            // name. The name gets the same "|" to "," replacement as in ImportTags, so the lookup
            // matches the stored name.
            StringLine sl = new StringLine(csvLine, _csvSeparator);

            string name = sl.GetElement(0).Replace("|", ",");
            Kernel.Tag.ITag t = null;
            t = _tagManager.GetTag(name, false);
            // Lines whose tag cannot be found, or that resolve to a dummy tag, are ignored without
            // logging.
            if (t == null || Kernel.Tag.TagManager.IsDummyTag(t))
            {
                return;
            }

            // Numeric tags read the limit, deviation, freeze, watchdog and enumeration alarm
            // columns 8 to 37 and 44 to 49; boolean tags read columns 38 to 43 instead.
            if (t is ITagNumeric)
            {
                ITagNumeric num = t as ITagNumeric;
                string trigger;
                int priority;

                // Each alarm is applied only when its flag column is TRUE in any case; FALSE or
                // any other value leaves the tag's current alarm settings unchanged.
                if (sl.GetElement(8).ToUpper() == "TRUE")
                {
                    num.IsLimitAlarmHiEnabled = true;
                    trigger = sl.GetElement(9);
                    // Every alarm message has "@." replaced by "#", for example "@.Level high"
                    // becomes "#Level high".
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.LimitAlarmHi).MessageString = trigger;
                    priority = sl.GetElementInt(10);
                    ((IAlarm)num.LimitAlarmHi).PriorityInt = priority;
                    // Limits are read with GetElementInt, while the min and max values below use
                    // GetElementDouble.
                    num.LimitAlarmHi.Limit.Value = sl.GetElementInt(11);
                }
                if (sl.GetElement(12).ToUpper() == "TRUE")
                {
                    num.IsLimitAlarmHiHiEnabled = true;
                    trigger = sl.GetElement(13);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.LimitAlarmHiHi).MessageString = trigger;
                    priority = sl.GetElementInt(14);
                    ((IAlarm)num.LimitAlarmHiHi).PriorityInt = priority;
                    num.LimitAlarmHiHi.Limit.Value = sl.GetElementInt(15);
                }
                if (sl.GetElement(16).ToUpper() == "TRUE")
                {
                    num.IsLimitAlarmLoEnabled = true;
                    trigger = sl.GetElement(17);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.LimitAlarmLo).MessageString = trigger;
                    priority = sl.GetElementInt(18);
                    ((IAlarm)num.LimitAlarmLo).PriorityInt = priority;
                    num.LimitAlarmLo.Limit.Value = sl.GetElementInt(19);
                }
                if (sl.GetElement(20).ToUpper() == "TRUE")
                {
                    num.IsLimitAlarmLoLoEnabled = true;
                    trigger = sl.GetElement(21);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.LimitAlarmLoLo).MessageString = trigger;
                    priority = sl.GetElementInt(22);
                    ((IAlarm)num.LimitAlarmLoLo).PriorityInt = priority;
                    num.LimitAlarmLoLo.Limit.Value = sl.GetElementInt(23);
                }
                // The deviation alarm uses five columns, 24 to 28: flag, message, priority, time
                // to level up and variance.
                if (sl.GetElement(24).ToUpper() == "TRUE")
                {
                    num.IsDeviationAlarmEnabled = true;
                    trigger = sl.GetElement(25);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.DeviationAlarm).MessageString = trigger;
                    priority = sl.GetElementInt(26);
                    ((IAlarm)num.DeviationAlarm).PriorityInt = priority;
                    num.DeviationAlarm.TimeToLevelUp.Value = sl.GetElementInt(27);
                    num.DeviationAlarm.Variance.Value = sl.GetElementInt(28);
                }
                // The freeze alarm's time is set through its IWatchDogAlarm interface, after the
                // deadband from column 32.
                if (sl.GetElement(29).ToUpper() == "TRUE")
                {
                    num.IsFreezeAlarmEnabled = true;
                    trigger = sl.GetElement(30);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.FreezeAlarm).MessageString = trigger;
                    priority = sl.GetElementInt(31);
                    ((IAlarm)num.FreezeAlarm).PriorityInt = priority;
                    num.FreezeAlarm.DeadBand.Value = sl.GetElementInt(32);
                    ((IWatchDogAlarm)num.FreezeAlarm).Time.Value = sl.GetElementInt(33);
                }
                if (sl.GetElement(34).ToUpper() == "TRUE")
                {
                    num.IsWatchDogAlarmEnabled = true;
                    trigger = sl.GetElement(35);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)num.WatchDogAlarm).MessageString = trigger;
                    priority = sl.GetElementInt(36);
                    ((IAlarm)num.WatchDogAlarm).PriorityInt = priority;
                    num.WatchDogAlarm.Time.Value = sl.GetElementInt(37);
                }

                // Columns 38 to 43 belong to boolean tags, so the numeric branch continues at the
                // enumeration alarm in columns 44 and 45.
                if (sl.GetElement(44).ToUpper() == "TRUE")
                {
                    num.IsEnumerationAlarmEnabled = true;
                    string e = sl.GetElement(45);
                    num.EnumerationAlarm.NameString = e;
                }

                // Minimum, maximum, engineering units and set point are assigned for every numeric
                // tag, whatever the alarm flags say.
                num.MinValue.Value = sl.GetElementDouble(46);
                num.MaxValue.Value = sl.GetElementDouble(47);
                num.EngUnits.Value = sl.GetElement(48);
                num.SetPoint.Value = sl.GetElement(49);
            }
            else if (t is ITagBool)
            {
                ITagBool bool1 = t as ITagBool;
                string trigger;
                int priority;

                if (sl.GetElement(38).ToUpper() == "TRUE")
                {
                    bool1.IsBooleanAlarmTrueEnabled = true;
                    trigger = sl.GetElement(39);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)bool1.BooleanAlarm).MessageString = trigger;
                    priority = sl.GetElementInt(40);
                    ((IAlarm)bool1.BooleanAlarm).PriorityInt = priority;
                }
                if (sl.GetElement(41).ToUpper() == "TRUE")
                {
                    bool1.IsBooleanAlarmFalseEnabled = true;
                    trigger = sl.GetElement(42);
                    trigger = trigger.Replace("@.", "#");
                    ((IAlarm)bool1.BooleanAlarmFalse).MessageString = trigger;
                    priority = sl.GetElementInt(43);
                    ((IAlarm)bool1.BooleanAlarmFalse).PriorityInt = priority;
                }
            }

            string description = sl.GetElement(50);
            // Double quotes are removed from the description, so a quoted field such as "Main
            // pump" is stored as Main pump.
            t.Description.Value = description.Replace("\"", "");

            bool retentive;
            // bool.TryParse accepts TRUE in any case, so the ToUpper call does not affect the
            // result; an unparsable value sets the tag to non-retentive.
            t.RetentiveValue.Value = bool.TryParse(sl.GetElement(51).ToUpper(), out retentive) ? retentive : false;

            //Generate the trigger string
            ICommURI commURI = new CommURI("");
            // Same address construction as for TagManager tags, but here the Uri is written to
            // both Comm and CommUri and the CommURI object is then disposed.
            string host = StringLine.FormatImportTrigger(sl.GetElement(COL_SERVER));
            commURI.Server = host;
            string trigger2 = StringLine.FormatImportTrigger(sl.GetElement(53));
            commURI.Group = trigger2;
            string trigger1 = StringLine.FormatImportTrigger(sl.GetElement(54));
            commURI.Item = trigger1;
            t.Comm.Value = commURI.Uri;
            t.CommUri.Uri = commURI.Uri;
            ((IDisposable)commURI).Dispose();

            // Column 55 is handled by tag kind: string tags lose their double quotes, boolean tags
            // are parsed with false as fallback, and other tags receive the raw text.
            string initial = sl.GetElement(55);
            if (t is ITagString)
            {
                t.InitialValue.Value = initial.Replace("\"", "");
            }
            else if (t is ITagBool)
            {
                Kernel.Tag.ITagProperty initialValue = t.InitialValue;
                bool result;
                initialValue.Value = Boolean.TryParse(initial.ToUpper(), out result) ? result : false;
            }
            else
            {
                t.InitialValue.Value = initial;
            }

            // Columns 56 to 60 hold OPC access, value on bad quality, viewer flag, event flag and
            // save-history mode.
            int opcAccess = sl.GetElementInt(56);
            t.OPCAccess.Value = opcAccess;

            bool valueOnBadQuality = sl.GetElementBool(57);
            t.ValueOnBadQuality.Value = valueOnBadQuality;

            t.IsViewerTag = sl.GetElementBool(58);

            bool isEvent = sl.GetElementBool(59);
            int saveHist = sl.GetElementInt(60);
            // The save-history setting goes through the alarms utility, using a partial path built
            // from the tag's name.
            AlarmKernel.SetSaveHist(Paths.GetParcialPath(t.Name.ValueString), isEvent, saveHist, t);
        }

        /// <summary>
        /// Checks if the type are valid.
        /// </summary>
        /// <returns>true if the validation passes and false if any of the types is invalid.</returns>
        public bool CheckTypes()
        {
            //Read all types needed
            string line = ReadNextLine();

            //jump the first header line
            line = ReadNextLine();

            // The first read discards the version line. The second loads the first line to
            // examine, and a "%Name" header there is skipped by the loop.
            bool validTypes = true;
            string tagType;

            // Every branch reads the next line, so the loop stops at end of file or at an "%End"
            // line, in any case.
            while (line != null)
            {
                var sl = new StringLine(line, _csvSeparator);

                if (string.Compare(sl.GetElement(0), "%End", true) == 0)
                {
                    break;
                }
                // Header lines have no type column and are not checked.
                if (string.Compare(sl.GetElement(0), "%Name", true) == 0)
                {
                    line = ReadNextLine();
                }
                else
                {
                    tagType = sl.GetElement(1);
                    if (!Kernel.Tag.TagFactory.IsValidType(tagType))
                    {
                        // Every rejected type is recorded, and the scan continues to the end so
                        // that all of them are collected.
                        _invalidTypesList.Add(tagType);
                        validTypes = false;
                    }
                    line = ReadNextLine();
                }
            }
            return validTypes;
        }

        /// <summary>
        /// Scans the shared _stream the same way as CheckTypes, but returns each type rejected by
        /// TagFactory only once; for example types Pump, Pump, Int with Pump rejected give
        /// ["Pump"]. The caller must have opened _stream at the start of the file.
        /// </summary>
        public List<string> GetUdtTypesNeeded()
        {
            string line = ReadNextLine();

            //jump the first header line
            line = ReadNextLine();

            List<string> invalidTypes = new List<string>();

            while (line != null)
            {
                var sl = new StringLine(line, _csvSeparator);

                if (string.Compare(sl.GetElement(0), "%End", true) == 0)
                {
                    break;
                }
                if (string.Compare(sl.GetElement(0), "%Name", true) == 0)
                {
                    line = ReadNextLine();
                }
                else
                {
                    var tagType = sl.GetElement(1);
                    // The Contains check keeps the result distinct, at the cost of a linear search
                    // per rejected line.
                    if (!Kernel.Tag.TagFactory.IsValidType(tagType) && !invalidTypes.Contains(tagType))
                    {
                        invalidTypes.Add(tagType);
                    }
                    line = ReadNextLine();
                }
            }
            return invalidTypes;
        }

        #endregion
    }
}
