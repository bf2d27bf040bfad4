/*
 * Gives the rest of the program typed, static access to the ribbon commands that are declared as
 * resources of the running WPF application. Each property reads Application.Current.Resources on
 * every access, looks up one fixed string key and casts the result to RibbonCommand, so the class
 * stores nothing and caches nothing. The resources must be loaded before any property is read.
 * Until then, or whenever a key is absent, the property yields null, and an entry of another type
 * makes the cast throw. Nothing ties a property to its resource at compile time, so renaming a key
 * in the resources means editing the matching string here as well.
 */
namespace Suite
{
    /// <summary>
    /// Static, so every caller shares one access point without creating an instance. The values are
    /// looked up rather than stored, so replacing an entry in the application resources at run time
    /// changes what later reads of the matching property return. The ResourceDictionary indexer
    /// also searches merged dictionaries, so a command may come from a merged dictionary rather
    /// than the top-level one.
    /// </summary>
    public static class AppCommands
    {
        /// <summary>
        /// Each getter dereferences Application.Current, which is null when no WPF Application
        /// object exists, for example in a test host. Reading Undo there throws
        /// NullReferenceException before any key lookup happens. Undo and Redo look up separate
        /// keys, so either can be present or missing without the other.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Undo => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["UndoCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Redo => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RedoCommand"];
        /// <summary>
        /// A missing key does not throw. The ResourceDictionary indexer returns null for an absent
        /// key, and casting null to RibbonCommand succeeds. So Help simply yields null if its
        /// resource has not been declared or loaded yet, and callers that attach handlers must
        /// allow for that.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Help => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["HelpCommand"];
        /// <summary>
        /// Run and RunSmall map to two distinct keys, RunCommand and RunSmallCommand, so two
        /// separate resources are read. Handling or changing the state of one does not affect the
        /// other unless the resources map both keys to the same object.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Run => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RunCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RunSmall => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RunSmallCommand"];
        /// <summary>
        /// Stop and Restart, like every property here, do a fresh dictionary lookup on every read.
        /// Code that reads them many times in a loop repeats the lookup each time, so keeping the
        /// returned reference in a local avoids the repeated work.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Stop => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["StopCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Restart => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RestartCommand"];
        /// <summary>
        /// In most cases the key is the property name with Command appended; for example,
        /// DataWatcher reads DataWatcherCommand. The exceptions are noted where they occur. When
        /// adding a property, copy the exact key string from the resource declaration rather than
        /// deriving it from the name.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand DataWatcher => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["DataWatcherCommand"];
        /// <summary>
        /// This is a direct cast, not an as-cast. If the entry stored under ValidateAppCommand is
        /// some other type, reading the property throws InvalidCastException at that moment, which
        /// points straight at the mismatched resource instead of showing up later as a null.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ValidateApp => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ValidateAppCommand"];
        /// <summary>
        /// Save and SaveAs resolve on each read, so a handler attached to them goes onto whichever
        /// RibbonCommand instance is in the resources at that time. If the entry is replaced
        /// afterwards, that handler stays on the old instance and the new one has none.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Save => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SaveCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SaveAs => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SaveAsCommand"];
        /// <summary>
        /// SaveAll resolves only SaveAllCommand. It does not call Save or loop over other commands,
        /// so whatever multi-item work the command implies happens wherever it is handled, not in
        /// this class.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SaveAll => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SaveAllCommand"];
        /// <summary>
        /// SaveAllWeb and SaveAllForWeb read keys that differ only by the word For. A typo when
        /// editing either string could make one property read the other's resource, or nothing at
        /// all.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SaveAllWeb => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SaveAllWebCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SaveAllForWeb => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SaveAllForWebCommand"];
        /// <summary>
        /// The key here is OpenProjectCommand, not OpenCommand, because the property name and
        /// resource key differ. A resource declared as OpenCommand would leave this property
        /// returning null, and renaming the property needs no change to the resources.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Open => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["OpenProjectCommand"];
        /// <summary>
        /// PropertyWindow reads PropertyWindowCommand, while PropertyW further down reads
        /// PropertyWCommand. These are separate keys, so the two properties return different
        /// objects unless the resources map both keys to one instance.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand PropertyWindow => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["PropertyWindowCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ResetLayout => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ResetLayoutCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Del => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["DelCommand"];
        /// <summary>
        /// Like Open, New breaks the name-plus-Command pattern and reads NewProjectCommand. A
        /// resource declared as NewCommand would leave this property returning null.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand New => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["NewProjectCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand CreateShortcut => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["CreateShortcutCommand"];
        /// <summary>
        /// The Graphics_ properties keep the underscore in both the property name and the key, so
        /// Graphics_InsertBarGraph reads Graphics_InsertBarGraphCommand. The key is the full
        /// property name with Command appended, and no prefix is stripped.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertBarGraph => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertBarGraphCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertScatterGraph => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertScatterGraphCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertPieGraph => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertPieGraphCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertButton => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertButtonCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertSlider => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertSliderCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertBrowser => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertBrowserCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertDateTimePicker => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertDateTimePickerCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertVideoPlayer => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertVideoPlayerCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertCheckBox => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertCheckBoxCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertEditBox => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertEditBoxCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertComboBox => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertComboBoxCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertListBox => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertListBoxCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertSmartMessage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertSmartMessageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertBitmap => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertBitmapCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertMultiTagViewer => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertMultiTagViewerCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertLine => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertLineCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertRectangle => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertRectangleCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertEllipse => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertEllipseCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertMatrixGrid => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertMatrixGridCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertUserObject => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertUserObjectCommand"];
        /// <summary>
        /// Graphics_InsertDataGrid and the later InsertDataGrid read different keys,
        /// Graphics_InsertDataGridCommand and InsertDataGridCommand. They are independent resources
        /// even though their names overlap.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertDataGrid => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertDataGridCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertDashboard => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertDashboardCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertPolyLine => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertPolyLineCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertPolygon => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertPolygonCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertMenu => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertMenuCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertTab => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertTabCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertGroupScreen => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertGroupScreenCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertSymbol => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertSymbolCommand"];
        /// <summary>
        /// The three resize properties differ only in the suffix after Graphics_Resize_.
        /// Graphics_Resize_Width_Height has its own key, so it is a third resource and not a
        /// combination of the Width and Height lookups.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_Resize_Width => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_Resize_WidthCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_Resize_Height => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_Resize_HeightCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_Resize_Width_Height => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_Resize_Width_HeightCommand"];
        /// <summary>
        /// MoveToFront, MoveToBack, MoveTopmost and MoveBackmost are four separate keys. The code
        /// treats them as unrelated lookups and imposes no pairing between them.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_MoveToFront => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_MoveToFrontCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_MoveToBack => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_MoveToBackCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_MoveTopmost => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_MoveTopmostCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_MoveBackmost => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_MoveBackmostCommand"];
        /// <summary>
        /// The alignment properties keep the word Insert in both their names and their keys; for
        /// example, Graphics_InsertAlignLefts reads Graphics_InsertAlignLeftsCommand. Dropping
        /// Insert from only one side would break the match.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlignLefts => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlignLeftsCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlignCenters => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlignCentersCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlignRights => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlignRightsCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlignTops => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlignTopsCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlignMiddles => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlignMiddlesCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlignBottoms => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlignBottomsCommand"];
        /// <summary>
        /// The eight spacing properties form two mirrored sets of four, horizontal here and
        /// vertical below. Each is a separate lookup, so a missing key in one set does not affect
        /// its counterpart in the other.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertMakeHorizontalSpacingEqual => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertMakeHorizontalSpacingEqualCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertIncreaseHorizontalSpacing => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertIncreaseHorizontalSpacingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertDecreaseHorizontalSpacing => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertDecreaseHorizontalSpacingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertRemoveHorizontalSpacing => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertRemoveHorizontalSpacingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertMakeVerticalSpacingEqual => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertMakeVerticalSpacingEqualCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertIncreaseVerticalSpacing => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertIncreaseVerticalSpacingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertDecreaseVerticalSpacing => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertDecreaseVerticalSpacingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertRemoveVerticalSpacing => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertRemoveVerticalSpacingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertLabel => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertLabelCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertGroupbox => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertGroupboxCommand"];
        /// <summary>
        /// Grouping and ungrouping are two independent lookups. Nothing here makes one available
        /// only when the other is.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertObjGrouping => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertObjGroupingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertObjUngrouping => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertObjUngroupingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertNetControl => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertNetControlCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertAlarm => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertAlarmCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertRadioButton => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertRadioButtonCommand"];
        /// <summary>
        /// Graphics_InsertTrend and Graphics_InsertTrendScottPlot read different keys. The second
        /// does not fall back to the first when its key is missing; it just yields null.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertTrend => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertTrendCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Graphics_InsertTrendScottPlot => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["Graphics_InsertTrendScottPlotCommand"];
        /// <summary>
        /// Find, SearchWindow and SearchTags are three distinct keys. Each returns its own
        /// resource, and none is derived from another.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Find => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["FindCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand PropertyW => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["PropertyWCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SearchWindow => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SearchWindowCommand"];
        /// <summary>
        /// InsertTag and RemoveTag, like the later insert/remove pairs, read their keys
        /// independently. If only one of the two resources is declared, one half of the pair
        /// resolves and the other returns null.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertTag => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertTagCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveTag => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveTagCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SearchTags => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SearchTagsCommand"];
        /// <summary>
        /// Export and Import carry no subject in their names, unlike ExportTagsGroup, ExportAlarm
        /// and the rest. They read the plain ExportCommand and ImportCommand keys, which are
        /// distinct from every subject-specific key below.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Export => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Import => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportTagsGroup => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportTagsGroupCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportTagsGroup => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportTagsGroupCommand"];
        /// <summary>
        /// The underscore is part of both the property name and the key
        /// RemoveTags_TagsGroupCommand, so it must be kept when the key string is edited.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveTags_TagsGroup => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveTags_TagsGroupCommand"];
        /// <summary>
        /// Verify reads VerifyCommand, a key unrelated to ValidateAppCommand near the top, so the
        /// two properties return different resources.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Verify => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["VerifyCommand"];
        /// <summary>
        /// InsertAlarm reads InsertAlarmCommand, while Graphics_InsertAlarm reads
        /// Graphics_InsertAlarmCommand. The shared word does not link them, and either can be null
        /// on its own.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertAlarm => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertAlarmCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveAlarm => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveAlarmCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportAlarm => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportAlarmCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportAlarm => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportAlarmCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertHistory => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertHistoryCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveHistory => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveHistoryCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportHistory => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportHistoryCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportHistory => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportHistoryCommand"];
        /// <summary>
        /// Tunneling has only an export and an import lookup here, with no insert or remove entry.
        /// Code that expects a full set of four for every subject finds none for it.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportTunneling => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportTunnelingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportTunneling => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportTunnelingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertImage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertImageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveImage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveImageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertEvent => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertEventCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveEvent => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveEventCommand"];
        /// <summary>
        /// The trigger pair is named ExportTrigger and ImportTrigger, while InsertEvent and
        /// RemoveEvent above use Event. Each key follows its own property's name, so no shared
        /// string ties the two pairs together.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportTrigger => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportTriggerCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportTrigger => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportTriggerCommand"];
        /// <summary>
        /// The OPC and PI item commands come in insert/remove pairs keyed on the names exactly as
        /// written, uppercase included. String keys in a ResourceDictionary compare
        /// case-sensitively, so InsertOpcItemCommand would not match.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertOPCItem => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertOPCItemCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveOPCItem => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveOPCItemCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertPIItem => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertPIItemCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemovePIItem => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemovePIItemCommand"];
        /// <summary>
        /// Recipes, like tunneling, have only export and import lookups here.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportRecipe => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportRecipeCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportRecipe => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportRecipeCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportLanguage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportLanguageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportLanguage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportLanguageCommand"];
        /// <summary>
        /// The property name is plural but the key is singular, InsertLanguageCommand, matching
        /// RemoveLanguage's RemoveLanguageCommand. A resource declared as InsertLanguagesCommand
        /// would leave this property returning null.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertLanguages => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertLanguageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveLanguage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveLanguageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertDriverItem => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertDriverItemCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveDriverItem => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveDriverItemCommand"];
        /// <summary>
        /// DriverTagIntegration and OpcUaTagIntegration are separate keys. Each returns its own
        /// resource, and neither is consulted when the other is absent.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand DriverTagIntegration => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["DriverTagIntegrationCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand OpcUaTagIntegration => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["OpcUaTagIntegrationCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertChart => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertChartCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveChart => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveChartCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertTable => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertTableCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveTable => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveTableCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertDataGrid => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertDataGridCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveDataGrid => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveDataGridCommand"];
        /// <summary>
        /// InsertReportImage and RemoveReportImage read keys distinct from InsertImageCommand and
        /// RemoveImageCommand above, so the report image commands and the image commands are
        /// separate resources.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InsertReportImage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InsertReportImageCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoveReportImage => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoveReportImageCommand"];
        /// <summary>
        /// SetBold through SetColor read one key each. No toggle state, such as whether bold is on,
        /// is kept here, because the class stores nothing and only returns the command object.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SetBold => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SetBoldCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SetItalic => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SetItalicCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SetUnderline => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SetUnderlineCommand"];
        /// <summary>
        /// AlignLeft, AlignCenter and AlignRight read AlignLeftCommand and its siblings. These keys
        /// differ from the Graphics_InsertAlignLefts family by both prefix and plural form, so
        /// neither family can resolve to the other's resources.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand AlignLeft => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["AlignLeftCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand AlignCenter => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["AlignCenterCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand AlignRight => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["AlignRightCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SetBullets => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SetBulletsCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SetNumbering => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SetNumberingCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SetColor => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SetColorCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportUserFunction => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportUserFunctionCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportUserFunction => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportUserFunctionCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand NavigationTree => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["NavigationTreeCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand LogicalTree => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["LogicalTreeCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand OutputWindow => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["OutputWindowCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand LogWindow => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["LogWindowCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand BuildWindow => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["BuildWindowCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Users => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["UsersCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand TemplateSecurity => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["TemplateSecurityCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand SecuritySettings => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["SecuritySettingsCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Profiles => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ProfilesCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand AccessEngineering => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["AccessEngineeringCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand Register => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RegisterCommand"];
        /// <summary>
        /// OpcServer reads OpcServerCommand, separate from OpcUaTagIntegrationCommand and the OPC
        /// item keys. The casing differs across these names, Opc in some and OPC in others, and
        /// each key reproduces its own casing exactly.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand OpcServer => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["OpcServerCommand"];
        /// <summary>
        /// The key is DateTimeCommand, not DateTimeSettingsCommand; the Settings suffix exists only
        /// in the property name.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand DateTimeSettings => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["DateTimeCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand AddScriptReference => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["AddScriptReferenceCommand"];
        /// <summary>
        /// ManageDBConn keeps the uppercase DB in its key, ManageDBConnCommand. A resource declared
        /// as ManageDbConnCommand would not be found, and this property would return null.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ManageDBConn => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ManageDBConnCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ManageEmails => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ManageEmailsCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ManageWhatsapp => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ManageWhatsappCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand BackupProject => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["BackupProjectCommand"];
        /// <summary>
        /// AlarmsConfig uses the plural Alarms, while InsertAlarm, ExportAlarm and the rest use
        /// Alarm. The key copies the property name exactly, AlarmsConfigCommand, so that spelling
        /// must be kept.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand AlarmsConfig => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["AlarmsConfigCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand InitialUser => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["InitialUserCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand StartupGraphic => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["StartupGraphicCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand LogLevel => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["LogLevelCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RemoteTools => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RemoteToolsCommand"];
        /// <summary>
        /// These keys begin with the same text as ExportAlarmCommand and ImportAlarmCommand but are
        /// whole, separate strings. A dictionary lookup matches only the full key, so ExportAlarm
        /// never returns this resource.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ExportAlarmNotification => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ExportAlarmNotificationCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand ImportAlarmNotification => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["ImportAlarmNotificationCommand"];
        /// <summary>
        /// The Rbs properties keep the Rbs prefix in their keys; for example, RbsNewFact reads
        /// RbsNewFactCommand. RbsImport and RbsExport are separate from the plain ImportCommand and
        /// ExportCommand keys.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RbsNewFact => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RbsNewFactCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RbsNewAssertion => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RbsNewAssertionCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RbsNewAction => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RbsNewActionCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RbsImport => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RbsImportCommand"];
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand RbsExport => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["RbsExportCommand"];
        /// <summary>
        /// A command added after DriverStructure needs its own getter with the exact resource key
        /// string. Nothing here maps names to keys by reflection or convention; each key is written
        /// out by hand.
        /// </summary>
        public static Microsoft.Windows.Controls.Ribbon.RibbonCommand DriverStructure => 
            (Microsoft.Windows.Controls.Ribbon.RibbonCommand)System.Windows.Application.Current.Resources["DriverStructureCommand"];
    }
}
