namespace ConfigSuite.Internationalization {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class StringTable {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("ConfigSuite.Internationalization.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abstract alarm header message.
        /// </summary>
        public static string AbstractAlarm_Header_Message {
            get {
                return ResourceManager.GetString("AbstractAlarm_Header_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abstract alarm header priority.
        /// </summary>
        public static string AbstractAlarm_Header_Priority {
            get {
                return ResourceManager.GetString("AbstractAlarm_Header_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abstract document save exception alert: {0}.
        /// </summary>
        public static string AbstractDocument_Save_Exception_Alert {
            get {
                return ResourceManager.GetString("AbstractDocument_Save_Exception_Alert", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abstract g object concurrency fields.
        /// </summary>
        public static string AbstractGObject_ConcurrencyFields {
            get {
                return ResourceManager.GetString("AbstractGObject_ConcurrencyFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Activate.
        /// </summary>
        public static string Activate {
            get {
                return ResourceManager.GetString("Activate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add tab item error: {0}.
        /// </summary>
        public static string AddTabItemError {
            get {
                return ResourceManager.GetString("AddTabItemError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add tag invalid query error: {0}, {1}.
        /// </summary>
        public static string AddTag_InvalidQuery_Error {
            get {
                return ResourceManager.GetString("AddTag_InvalidQuery_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add tags to group invalid tag: {0}, {1}.
        /// </summary>
        public static string AddTagsToGroup_InvalidTag {
            get {
                return ResourceManager.GetString("AddTagsToGroup_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add user error strong password.
        /// </summary>
        public static string AddUser_Error_StrongPassword {
            get {
                return ResourceManager.GetString("AddUser_Error_StrongPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advanced.
        /// </summary>
        public static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A editor name.
        /// </summary>
        public static string AEditor_Name {
            get {
                return ResourceManager.GetString("AEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alam dates now.
        /// </summary>
        public static string AlamDatesNow {
            get {
                return ResourceManager.GetString("AlamDatesNow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm edit same name: {0}.
        /// </summary>
        public static string Alarm_Edit_SameName {
            get {
                return ResourceManager.GetString("Alarm_Edit_SameName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm error tag: {0}, {1}.
        /// </summary>
        public static string Alarm_ErrorTag {
            get {
                return ResourceManager.GetString("Alarm_ErrorTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm export to csv file error: {0}, {1}.
        /// </summary>
        public static string Alarm_ExportToCsvFile_Error {
            get {
                return ResourceManager.GetString("Alarm_ExportToCsvFile_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm import fail: {0}.
        /// </summary>
        public static string Alarm_ImportFail {
            get {
                return ResourceManager.GetString("Alarm_ImportFail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm is forward disabled: {0}.
        /// </summary>
        public static string Alarm_IsForwardDisabled {
            get {
                return ResourceManager.GetString("Alarm_IsForwardDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm no database item: {0}.
        /// </summary>
        public static string Alarm_NoDatabaseItem {
            get {
                return ResourceManager.GetString("Alarm_NoDatabaseItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm propertie not found: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string Alarm_PropertieNotFound {
            get {
                return ResourceManager.GetString("Alarm_PropertieNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm save history.
        /// </summary>
        public static string Alarm_SaveHistory {
            get {
                return ResourceManager.GetString("Alarm_SaveHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm select one.
        /// </summary>
        public static string Alarm_SelectOne {
            get {
                return ResourceManager.GetString("Alarm_SelectOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm config dlg error name.
        /// </summary>
        public static string AlarmConfigDlg_Error_Name {
            get {
                return ResourceManager.GetString("AlarmConfigDlg_Error_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm config dlg invalid value description.
        /// </summary>
        public static string AlarmConfigDlg_InvalidValue_Description {
            get {
                return ResourceManager.GetString("AlarmConfigDlg_InvalidValue_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm config dlg invalid value title.
        /// </summary>
        public static string AlarmConfigDlg_InvalidValue_Title {
            get {
                return ResourceManager.GetString("AlarmConfigDlg_InvalidValue_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm config dlg value.
        /// </summary>
        public static string AlarmConfigDlg_Value {
            get {
                return ResourceManager.GetString("AlarmConfigDlg_Value", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm date error.
        /// </summary>
        public static string AlarmDateError {
            get {
                return ResourceManager.GetString("AlarmDateError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm date rt now.
        /// </summary>
        public static string AlarmDateRTNow {
            get {
                return ResourceManager.GetString("AlarmDateRTNow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid copy selected cells caption.
        /// </summary>
        public static string AlarmGrid_CopySelectedCells_Caption {
            get {
                return ResourceManager.GetString("AlarmGrid_CopySelectedCells_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid copy selected cells exception: {0}.
        /// </summary>
        public static string AlarmGrid_CopySelectedCells_Exception {
            get {
                return ResourceManager.GetString("AlarmGrid_CopySelectedCells_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid copy selected cells invalid multiple selection.
        /// </summary>
        public static string AlarmGrid_CopySelectedCells_InvalidMultipleSelection {
            get {
                return ResourceManager.GetString("AlarmGrid_CopySelectedCells_InvalidMultipleSelection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid paste clipboard content caption.
        /// </summary>
        public static string AlarmGrid_PasteClipboardContent_Caption {
            get {
                return ResourceManager.GetString("AlarmGrid_PasteClipboardContent_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid paste clipboard content exception: {0}.
        /// </summary>
        public static string AlarmGrid_PasteClipboardContent_Exception {
            get {
                return ResourceManager.GetString("AlarmGrid_PasteClipboardContent_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid paste clipboard content invalid multiple selection.
        /// </summary>
        public static string AlarmGrid_PasteClipboardContent_InvalidMultipleSelection {
            get {
                return ResourceManager.GetString("AlarmGrid_PasteClipboardContent_InvalidMultipleSelection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid paste clipboard content progress bar caption.
        /// </summary>
        public static string AlarmGrid_PasteClipboardContent_ProgressBar_Caption {
            get {
                return ResourceManager.GetString("AlarmGrid_PasteClipboardContent_ProgressBar_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid paste clipboard content progress bar increment progress: {0}, {1}.
        /// </summary>
        public static string AlarmGrid_PasteClipboardContent_ProgressBar_IncrementProgress {
            get {
                return ResourceManager.GetString("AlarmGrid_PasteClipboardContent_ProgressBar_IncrementProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm grid set cell value exception: {0}, {1}, {2}.
        /// </summary>
        public static string AlarmGrid_SetCellValue_Exception {
            get {
                return ResourceManager.GetString("AlarmGrid_SetCellValue_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm manager debug log database: {0}, {1}.
        /// </summary>
        public static string AlarmManager_DebugLog_Database {
            get {
                return ResourceManager.GetString("AlarmManager_DebugLog_Database", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm manager debug log database error: {0}, {1}, {2}.
        /// </summary>
        public static string AlarmManager_DebugLog_Database_Error {
            get {
                return ResourceManager.GetString("AlarmManager_DebugLog_Database_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm manager debug log disk: {0}, {1}.
        /// </summary>
        public static string AlarmManager_DebugLog_Disk {
            get {
                return ResourceManager.GetString("AlarmManager_DebugLog_Disk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm notification email sender.
        /// </summary>
        public static string AlarmNotification_EmailSender {
            get {
                return ResourceManager.GetString("AlarmNotification_EmailSender", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm notification whatsapp sender.
        /// </summary>
        public static string AlarmNotification_WhatsappSender {
            get {
                return ResourceManager.GetString("AlarmNotification_WhatsappSender", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 1.
        /// </summary>
        public static string AlarmsMigration_Log1 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 2.
        /// </summary>
        public static string AlarmsMigration_Log2 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 3.
        /// </summary>
        public static string AlarmsMigration_Log3 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 4.
        /// </summary>
        public static string AlarmsMigration_Log4 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 5.
        /// </summary>
        public static string AlarmsMigration_Log5 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 6.
        /// </summary>
        public static string AlarmsMigration_Log6 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms migration log 7.
        /// </summary>
        public static string AlarmsMigration_Log7 {
            get {
                return ResourceManager.GetString("AlarmsMigration_Log7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms notification invalid alias.
        /// </summary>
        public static string AlarmsNotification_InvalidAlias {
            get {
                return ResourceManager.GetString("AlarmsNotification_InvalidAlias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms notification remove question.
        /// </summary>
        public static string AlarmsNotification_RemoveQuestion {
            get {
                return ResourceManager.GetString("AlarmsNotification_RemoveQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm view import export ok import message.
        /// </summary>
        public static string AlarmView_ImportExport_OkImportMessage {
            get {
                return ResourceManager.GetString("AlarmView_ImportExport_OkImportMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Align center.
        /// </summary>
        public static string AlignCenter {
            get {
                return ResourceManager.GetString("AlignCenter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Align left.
        /// </summary>
        public static string AlignLeft {
            get {
                return ResourceManager.GetString("AlignLeft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Align right.
        /// </summary>
        public static string AlignRight {
            get {
                return ResourceManager.GetString("AlignRight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All editor name.
        /// </summary>
        public static string AllEditor_Name {
            get {
                return ResourceManager.GetString("AllEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands build window title.
        /// </summary>
        public static string AppCommands_BuildWindow_Title {
            get {
                return ResourceManager.GetString("AppCommands_BuildWindow_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands logical tree title.
        /// </summary>
        public static string AppCommands_LogicalTree_Title {
            get {
                return ResourceManager.GetString("AppCommands_LogicalTree_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands log window title.
        /// </summary>
        public static string AppCommands_LogWindow_Title {
            get {
                return ResourceManager.GetString("AppCommands_LogWindow_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands manage emails title.
        /// </summary>
        public static string AppCommands_ManageEmails_Title {
            get {
                return ResourceManager.GetString("AppCommands_ManageEmails_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands manage whatsapp title.
        /// </summary>
        public static string AppCommands_ManageWhatsapp_Title {
            get {
                return ResourceManager.GetString("AppCommands_ManageWhatsapp_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands navigation tree title.
        /// </summary>
        public static string AppCommands_NavigationTree_Title {
            get {
                return ResourceManager.GetString("AppCommands_NavigationTree_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands number of decimals tooltip description: {0}.
        /// </summary>
        public static string AppCommands_NumberOfDecimals_TooltipDescription {
            get {
                return ResourceManager.GetString("AppCommands_NumberOfDecimals_TooltipDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands output window title.
        /// </summary>
        public static string AppCommands_OutputWindow_Title {
            get {
                return ResourceManager.GetString("AppCommands_OutputWindow_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App commands search window title.
        /// </summary>
        public static string AppCommands_SearchWindow_Title {
            get {
                return ResourceManager.GetString("AppCommands_SearchWindow_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Append tags from recipe add already included tag: {0}, {1}.
        /// </summary>
        public static string AppendTagsFromRecipe_AddAlreadyIncludedTag {
            get {
                return ResourceManager.GetString("AppendTagsFromRecipe_AddAlreadyIncludedTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Append tags from recipe debug log: {0}, {1}.
        /// </summary>
        public static string AppendTagsFromRecipe_DebugLog {
            get {
                return ResourceManager.GetString("AppendTagsFromRecipe_DebugLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Assembly load error: {0}, {1}.
        /// </summary>
        public static string AssemblyLoadError {
            get {
                return ResourceManager.GetString("AssemblyLoadError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Audit logout e sign tries.
        /// </summary>
        public static string Audit_Logout_ESignTries {
            get {
                return ResourceManager.GetString("Audit_Logout_ESignTries", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Audit logout inative time.
        /// </summary>
        public static string Audit_Logout_InativeTime {
            get {
                return ResourceManager.GetString("Audit_Logout_InativeTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Audit new entry: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string Audit_NewEntry {
            get {
                return ResourceManager.GetString("Audit_NewEntry", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Backup error: {0}.
        /// </summary>
        public static string Backup_Error {
            get {
                return ResourceManager.GetString("Backup_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bad format.
        /// </summary>
        public static string BadFormat {
            get {
                return ResourceManager.GetString("BadFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitmap stretch type fill.
        /// </summary>
        public static string Bitmap_StretchType_Fill {
            get {
                return ResourceManager.GetString("Bitmap_StretchType_Fill", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitmap stretch type none.
        /// </summary>
        public static string Bitmap_StretchType_None {
            get {
                return ResourceManager.GetString("Bitmap_StretchType_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitmap stretch type uniform.
        /// </summary>
        public static string Bitmap_StretchType_Uniform {
            get {
                return ResourceManager.GetString("Bitmap_StretchType_Uniform", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitmap stretch type uniform to fill.
        /// </summary>
        public static string Bitmap_StretchType_UniformToFill {
            get {
                return ResourceManager.GetString("Bitmap_StretchType_UniformToFill", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitmap property header.
        /// </summary>
        public static string BitmapProperty_Header {
            get {
                return ResourceManager.GetString("BitmapProperty_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Boolean alarm header enable.
        /// </summary>
        public static string BooleanAlarm_Header_Enable {
            get {
                return ResourceManager.GetString("BooleanAlarm_Header_Enable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Broker section license generate hardware file.
        /// </summary>
        public static string BrokerSection_License_GenerateHardwareFile {
            get {
                return ResourceManager.GetString("BrokerSection_License_GenerateHardwareFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Browser non edge installed.
        /// </summary>
        public static string Browser_NonEdgeInstalled {
            get {
                return ResourceManager.GetString("Browser_NonEdgeInstalled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn ok.
        /// </summary>
        public static string btnOK {
            get {
                return ResourceManager.GetString("btnOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Build code exception.
        /// </summary>
        public static string BuildCode_Exception {
            get {
                return ResourceManager.GetString("BuildCode_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Button action screen tags picker screen tag already used: {0}.
        /// </summary>
        public static string Button_Action_ScreenTagsPicker_ScreenTagAlreadyUsed {
            get {
                return ResourceManager.GetString("Button_Action_ScreenTagsPicker_ScreenTagAlreadyUsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Button toogle.
        /// </summary>
        public static string ButtonToogle {
            get {
                return ResourceManager.GetString("ButtonToogle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Button type action.
        /// </summary>
        public static string ButtonTypeAction {
            get {
                return ResourceManager.GetString("ButtonTypeAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Button type open.
        /// </summary>
        public static string ButtonTypeOpen {
            get {
                return ResourceManager.GetString("ButtonTypeOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Button type script.
        /// </summary>
        public static string ButtonTypeScript {
            get {
                return ResourceManager.GetString("ButtonTypeScript", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cache windows on demand.
        /// </summary>
        public static string CacheWindows_OnDemand {
            get {
                return ResourceManager.GetString("CacheWindows_OnDemand", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cache windows pre cached.
        /// </summary>
        public static string CacheWindows_PreCached {
            get {
                return ResourceManager.GetString("CacheWindows_PreCached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel html process.
        /// </summary>
        public static string CancelHTMLProcess {
            get {
                return ResourceManager.GetString("CancelHTMLProcess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cant move.
        /// </summary>
        public static string CantMove {
            get {
                return ResourceManager.GetString("CantMove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category alarm.
        /// </summary>
        public static string Category_Alarm {
            get {
                return ResourceManager.GetString("Category_Alarm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category brushes.
        /// </summary>
        public static string Category_Brushes {
            get {
                return ResourceManager.GetString("Category_Brushes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category configuration.
        /// </summary>
        public static string Category_Configuration {
            get {
                return ResourceManager.GetString("Category_Configuration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category converter.
        /// </summary>
        public static string Category_Converter {
            get {
                return ResourceManager.GetString("Category_Converter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category doc.
        /// </summary>
        public static string Category_Doc {
            get {
                return ResourceManager.GetString("Category_Doc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category info.
        /// </summary>
        public static string Category_Info {
            get {
                return ResourceManager.GetString("Category_Info", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category script.
        /// </summary>
        public static string Category_Script {
            get {
                return ResourceManager.GetString("Category_Script", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category security.
        /// </summary>
        public static string Category_Security {
            get {
                return ResourceManager.GetString("Category_Security", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category tag.
        /// </summary>
        public static string Category_Tag {
            get {
                return ResourceManager.GetString("Category_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change dynamic tag title.
        /// </summary>
        public static string ChangeDynamicTag_Title {
            get {
                return ResourceManager.GetString("ChangeDynamicTag_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change dynamic tag to dynamic confirm text.
        /// </summary>
        public static string ChangeDynamicTag_toDynamic_ConfirmText {
            get {
                return ResourceManager.GetString("ChangeDynamicTag_toDynamic_ConfirmText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change dynamic tag to fixed confirm text.
        /// </summary>
        public static string ChangeDynamicTag_toFixed_ConfirmText {
            get {
                return ResourceManager.GetString("ChangeDynamicTag_toFixed_ConfirmText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change folder.
        /// </summary>
        public static string ChangeFolder {
            get {
                return ResourceManager.GetString("ChangeFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change initial user profile user: {0}.
        /// </summary>
        public static string ChangeInitialUserProfile_User {
            get {
                return ResourceManager.GetString("ChangeInitialUserProfile_User", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change language.
        /// </summary>
        public static string ChangeLanguage {
            get {
                return ResourceManager.GetString("ChangeLanguage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change language language not found 1: {0}.
        /// </summary>
        public static string ChangeLanguage_LanguageNotFound1 {
            get {
                return ResourceManager.GetString("ChangeLanguage_LanguageNotFound1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change language language not found 2: {0}.
        /// </summary>
        public static string ChangeLanguage_LanguageNotFound2 {
            get {
                return ResourceManager.GetString("ChangeLanguage_LanguageNotFound2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change language need to restart application 1.
        /// </summary>
        public static string ChangeLanguage_NeedToRestartApplication1 {
            get {
                return ResourceManager.GetString("ChangeLanguage_NeedToRestartApplication1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change language need to restart application 2.
        /// </summary>
        public static string ChangeLanguage_NeedToRestartApplication2 {
            get {
                return ResourceManager.GetString("ChangeLanguage_NeedToRestartApplication2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password new password.
        /// </summary>
        public static string ChangePassword_NewPassword {
            get {
                return ResourceManager.GetString("ChangePassword_NewPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password new password error.
        /// </summary>
        public static string ChangePassword_NewPasswordError {
            get {
                return ResourceManager.GetString("ChangePassword_NewPasswordError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password old password error.
        /// </summary>
        public static string ChangePassword_OldPasswordError {
            get {
                return ResourceManager.GetString("ChangePassword_OldPasswordError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password repeat password error.
        /// </summary>
        public static string ChangePassword_RepeatPasswordError {
            get {
                return ResourceManager.GetString("ChangePassword_RepeatPasswordError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password strong password error.
        /// </summary>
        public static string ChangePassword_StrongPasswordError {
            get {
                return ResourceManager.GetString("ChangePassword_StrongPasswordError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change table type proprietary error: {0}.
        /// </summary>
        public static string ChangeTableType_Proprietary_Error {
            get {
                return ResourceManager.GetString("ChangeTableType_Proprietary_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user password empty param.
        /// </summary>
        public static string ChangeUserPassword_EmptyParam {
            get {
                return ResourceManager.GetString("ChangeUserPassword_EmptyParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user password error old password.
        /// </summary>
        public static string ChangeUserPassword_Error_OldPassword {
            get {
                return ResourceManager.GetString("ChangeUserPassword_Error_OldPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user password successfully: {0}.
        /// </summary>
        public static string ChangeUserPassword_Successfully {
            get {
                return ResourceManager.GetString("ChangeUserPassword_Successfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user password user not found: {0}.
        /// </summary>
        public static string ChangeUserPassword_User_NotFound {
            get {
                return ResourceManager.GetString("ChangeUserPassword_User_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user profile empty param.
        /// </summary>
        public static string ChangeUserProfile_EmptyParam {
            get {
                return ResourceManager.GetString("ChangeUserProfile_EmptyParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user profile profile not found: {0}.
        /// </summary>
        public static string ChangeUserProfile_Profile_NotFound {
            get {
                return ResourceManager.GetString("ChangeUserProfile_Profile_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user profile successfully: {0}, {1}.
        /// </summary>
        public static string ChangeUserProfile_Successfully {
            get {
                return ResourceManager.GetString("ChangeUserProfile_Successfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change user profile user not found: {0}.
        /// </summary>
        public static string ChangeUserProfile_User_NotFound {
            get {
                return ResourceManager.GetString("ChangeUserProfile_User_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel cannot save more than one: {0}.
        /// </summary>
        public static string Channel_CannotSave_MoreThanOne {
            get {
                return ResourceManager.GetString("Channel_CannotSave_MoreThanOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart dynamic vector.
        /// </summary>
        public static string Chart_DynamicVector {
            get {
                return ResourceManager.GetString("Chart_DynamicVector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart float to int: {0}, {1}.
        /// </summary>
        public static string Chart_FloatToInt {
            get {
                return ResourceManager.GetString("Chart_FloatToInt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart plot area image web: {0}.
        /// </summary>
        public static string Chart_PlotArea_Image_web {
            get {
                return ResourceManager.GetString("Chart_PlotArea_Image_web", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart config axis x.
        /// </summary>
        public static string ChartConfig_AxisX {
            get {
                return ResourceManager.GetString("ChartConfig_AxisX", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart config axis y.
        /// </summary>
        public static string ChartConfig_AxisY {
            get {
                return ResourceManager.GetString("ChartConfig_AxisY", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check clients connected debug 0.
        /// </summary>
        public static string CheckClientsConnected_Debug0 {
            get {
                return ResourceManager.GetString("CheckClientsConnected_Debug0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check clients connected debug 2: {0}.
        /// </summary>
        public static string CheckClientsConnected_Debug2 {
            get {
                return ResourceManager.GetString("CheckClientsConnected_Debug2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear events type error.
        /// </summary>
        public static string ClearEvents_TypeError {
            get {
                return ResourceManager.GetString("ClearEvents_TypeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clipboard error.
        /// </summary>
        public static string Clipboard_Error {
            get {
                return ResourceManager.GetString("Clipboard_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color mode original.
        /// </summary>
        public static string ColorMode_Original {
            get {
                return ResourceManager.GetString("ColorMode_Original", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color mode shaded.
        /// </summary>
        public static string ColorMode_Shaded {
            get {
                return ResourceManager.GetString("ColorMode_Shaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color mode solid.
        /// </summary>
        public static string ColorMode_Solid {
            get {
                return ResourceManager.GetString("ColorMode_Solid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication none.
        /// </summary>
        public static string Communication_None {
            get {
                return ResourceManager.GetString("Communication_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication number of values error.
        /// </summary>
        public static string Communication_NumberOfValuesError {
            get {
                return ResourceManager.GetString("Communication_NumberOfValuesError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication random frequency error: {0}.
        /// </summary>
        public static string Communication_RandomFrequency_Error {
            get {
                return ResourceManager.GetString("Communication_RandomFrequency_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication ratio invalid max value.
        /// </summary>
        public static string Communication_Ratio_InvalidMaxValue {
            get {
                return ResourceManager.GetString("Communication_Ratio_InvalidMaxValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication ratio invalid syntax.
        /// </summary>
        public static string Communication_Ratio_InvalidSyntax {
            get {
                return ResourceManager.GetString("Communication_Ratio_InvalidSyntax", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication ratio invalid value.
        /// </summary>
        public static string Communication_Ratio_InvalidValue {
            get {
                return ResourceManager.GetString("Communication_Ratio_InvalidValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication ratio period samples error: {0}.
        /// </summary>
        public static string Communication_Ratio_PeriodSamples_Error {
            get {
                return ResourceManager.GetString("Communication_Ratio_PeriodSamples_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication ratio undefined value.
        /// </summary>
        public static string Communication_Ratio_UndefinedValue {
            get {
                return ResourceManager.GetString("Communication_Ratio_UndefinedValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication sine samples error: {0}.
        /// </summary>
        public static string Communication_SineSamples_Error {
            get {
                return ResourceManager.GetString("Communication_SineSamples_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compile template error: {0}.
        /// </summary>
        public static string Compile_Template_Error {
            get {
                return ResourceManager.GetString("Compile_Template_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compiler e.
        /// </summary>
        public static string CompilerE_ {
            get {
                return ResourceManager.GetString("CompilerE_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compile validate app finishing.
        /// </summary>
        public static string CompileValidateApp_Finishing {
            get {
                return ResourceManager.GetString("CompileValidateApp_Finishing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Config can be lost.
        /// </summary>
        public static string Config_Can_Be_Lost {
            get {
                return ResourceManager.GetString("Config_Can_Be_Lost", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Config editor need restart alert caption.
        /// </summary>
        public static string ConfigEditor_NeedRestart_Alert_Caption {
            get {
                return ResourceManager.GetString("ConfigEditor_NeedRestart_Alert_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm reset layout.
        /// </summary>
        public static string Confirm_ResetLayout {
            get {
                return ResourceManager.GetString("Confirm_ResetLayout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm reset layout title.
        /// </summary>
        public static string Confirm_ResetLayout_Title {
            get {
                return ResourceManager.GetString("Confirm_ResetLayout_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm password label.
        /// </summary>
        public static string ConfirmPasswordLabel {
            get {
                return ResourceManager.GetString("ConfirmPasswordLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect.
        /// </summary>
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connected viewers.
        /// </summary>
        public static string ConnectedViewers {
            get {
                return ResourceManager.GetString("ConnectedViewers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection test.
        /// </summary>
        public static string Connection_test {
            get {
                return ResourceManager.GetString("Connection_test", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contact main email.
        /// </summary>
        public static string Contact_MainEmail {
            get {
                return ResourceManager.GetString("Contact_MainEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contact tooltip click to copy.
        /// </summary>
        public static string Contact_Tooltip_ClickToCopy {
            get {
                return ResourceManager.GetString("Contact_Tooltip_ClickToCopy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contact tooltip copied.
        /// </summary>
        public static string Contact_Tooltip_Copied {
            get {
                return ResourceManager.GetString("Contact_Tooltip_Copied", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content style image and text horiziontal.
        /// </summary>
        public static string ContentStyleImageAndTextHoriziontal {
            get {
                return ResourceManager.GetString("ContentStyleImageAndTextHoriziontal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content style image and text vertical.
        /// </summary>
        public static string ContentStyleImageAndTextVertical {
            get {
                return ResourceManager.GetString("ContentStyleImageAndTextVertical", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content style only image.
        /// </summary>
        public static string ContentStyleOnlyImage {
            get {
                return ResourceManager.GetString("ContentStyleOnlyImage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content style only text.
        /// </summary>
        public static string ContentStyleOnlyText {
            get {
                return ResourceManager.GetString("ContentStyleOnlyText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content style text and image horizontal.
        /// </summary>
        public static string ContentStyleTextAndImageHorizontal {
            get {
                return ResourceManager.GetString("ContentStyleTextAndImageHorizontal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content style text and image vertical.
        /// </summary>
        public static string ContentStyleTextAndImageVertical {
            get {
                return ResourceManager.GetString("ContentStyleTextAndImageVertical", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create recipe error empty doc name.
        /// </summary>
        public static string CreateRecipe_Error_EmptyDocName {
            get {
                return ResourceManager.GetString("CreateRecipe_Error_EmptyDocName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create recipe error invalid doc name: {0}.
        /// </summary>
        public static string CreateRecipe_Error_InvalidDocName {
            get {
                return ResourceManager.GetString("CreateRecipe_Error_InvalidDocName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create recipe warning overwriting file.
        /// </summary>
        public static string CreateRecipe_Warning_OverwritingFile {
            get {
                return ResourceManager.GetString("CreateRecipe_Warning_OverwritingFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create tags group debug: {0}.
        /// </summary>
        public static string CreateTagsGroup_Debug {
            get {
                return ResourceManager.GetString("CreateTagsGroup_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database connection error.
        /// </summary>
        public static string Database_Connection_Error {
            get {
                return ResourceManager.GetString("Database_Connection_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database connection error timeout.
        /// </summary>
        public static string Database_Connection_Error_Timeout {
            get {
                return ResourceManager.GetString("Database_Connection_Error_Timeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database error open: {0}, {1}.
        /// </summary>
        public static string DatabaseError_Open {
            get {
                return ResourceManager.GetString("DatabaseError_Open", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker config acl header format: {0}, {1}.
        /// </summary>
        public static string DataExchangeBroker_ConfigAclHeaderFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_ConfigAclHeaderFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker config connections header format: {0}, {1}, {2}.
        /// </summary>
        public static string DataExchangeBroker_ConfigConnectionsHeaderFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_ConfigConnectionsHeaderFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace browse header format.
        /// </summary>
        public static string DataExchangeBroker_NamespaceBrowseHeaderFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespaceBrowseHeaderFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace browse summary format: {0}, {1}, {2}, {3}, {4}, {5}, {6}.
        /// </summary>
        public static string DataExchangeBroker_NamespaceBrowseSummaryFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespaceBrowseSummaryFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace bulk summary format: {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}.
        /// </summary>
        public static string DataExchangeBroker_NamespaceBulkSummaryFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespaceBulkSummaryFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace no connection.
        /// </summary>
        public static string DataExchangeBroker_NamespaceNoConnection {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespaceNoConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace publish summary format: {0}, {1}, {2}, {3}, {4}, {5}, {6}.
        /// </summary>
        public static string DataExchangeBroker_NamespacePublishSummaryFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespacePublishSummaryFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace review header format: {0}, {1}, {2}.
        /// </summary>
        public static string DataExchangeBroker_NamespaceReviewHeaderFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespaceReviewHeaderFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker namespace selection summary format: {0}, {1}.
        /// </summary>
        public static string DataExchangeBroker_NamespaceSelectionSummaryFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_NamespaceSelectionSummaryFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker state off.
        /// </summary>
        public static string DataExchangeBroker_StateOff {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StateOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker state on.
        /// </summary>
        public static string DataExchangeBroker_StateOn {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StateOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status connection header format: {0}, {1}, {2}.
        /// </summary>
        public static string DataExchangeBroker_StatusConnectionHeaderFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusConnectionHeaderFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status disconnected default error.
        /// </summary>
        public static string DataExchangeBroker_StatusDisconnectedDefaultError {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusDisconnectedDefaultError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint connected.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintConnected {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintConnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint connection unavailable.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintConnectionUnavailable {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintConnectionUnavailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint degraded.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintDegraded {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintDegraded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint generic failure.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintGenericFailure {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintGenericFailure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint idle.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintIdle {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintIdle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint local grpc unavailable.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintLocalGrpcUnavailable {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintLocalGrpcUnavailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint timeout.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintTimeout {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintTimeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status friendly hint tls.
        /// </summary>
        public static string DataExchangeBroker_StatusFriendlyHintTls {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusFriendlyHintTls", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status no data format.
        /// </summary>
        public static string DataExchangeBroker_StatusNoDataFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusNoDataFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status no selected error.
        /// </summary>
        public static string DataExchangeBroker_StatusNoSelectedError {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusNoSelectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status no targets.
        /// </summary>
        public static string DataExchangeBroker_StatusNoTargets {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusNoTargets", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status refresh hint.
        /// </summary>
        public static string DataExchangeBroker_StatusRefreshHint {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusRefreshHint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data exchange broker status summary format.
        /// </summary>
        public static string DataExchangeBroker_StatusSummaryFormat {
            get {
                return ResourceManager.GetString("DataExchangeBroker_StatusSummaryFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Datagrid filter title.
        /// </summary>
        public static string Datagrid_Filter_Title {
            get {
                return ResourceManager.GetString("Datagrid_Filter_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data grid order by title.
        /// </summary>
        public static string DataGrid_OrderBy_Title {
            get {
                return ResourceManager.GetString("DataGrid_OrderBy_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Datagrid query title.
        /// </summary>
        public static string Datagrid_Query_Title {
            get {
                return ResourceManager.GetString("Datagrid_Query_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data type non declared.
        /// </summary>
        public static string DataTypeNonDeclared {
            get {
                return ResourceManager.GetString("DataTypeNonDeclared", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data types name.
        /// </summary>
        public static string DataTypes_Name {
            get {
                return ResourceManager.GetString("DataTypes_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher connect.
        /// </summary>
        public static string DataWatcher_Connect {
            get {
                return ResourceManager.GetString("DataWatcher_Connect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher disconnect.
        /// </summary>
        public static string DataWatcher_Disconnect {
            get {
                return ResourceManager.GetString("DataWatcher_Disconnect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher hint tag not moved.
        /// </summary>
        public static string DataWatcher_HintTagNotMoved {
            get {
                return ResourceManager.GetString("DataWatcher_HintTagNotMoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher invalid index.
        /// </summary>
        public static string DataWatcher_InvalidIndex {
            get {
                return ResourceManager.GetString("DataWatcher_InvalidIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher load file filter.
        /// </summary>
        public static string DataWatcher_LoadFileFilter {
            get {
                return ResourceManager.GetString("DataWatcher_LoadFileFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher quality.
        /// </summary>
        public static string DataWatcher_Quality {
            get {
                return ResourceManager.GetString("DataWatcher_Quality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher save file filter.
        /// </summary>
        public static string DataWatcher_SaveFileFilter {
            get {
                return ResourceManager.GetString("DataWatcher_SaveFileFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher status connected.
        /// </summary>
        public static string DataWatcher_Status_Connected {
            get {
                return ResourceManager.GetString("DataWatcher_Status_Connected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher status disconnected.
        /// </summary>
        public static string DataWatcher_Status_Disconnected {
            get {
                return ResourceManager.GetString("DataWatcher_Status_Disconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher status try connect tool tip.
        /// </summary>
        public static string DataWatcher_Status_TryConnectToolTip {
            get {
                return ResourceManager.GetString("DataWatcher_Status_TryConnectToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher tag.
        /// </summary>
        public static string DataWatcher_Tag {
            get {
                return ResourceManager.GetString("DataWatcher_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher tag non declared.
        /// </summary>
        public static string DataWatcher_TagNonDeclared {
            get {
                return ResourceManager.GetString("DataWatcher_TagNonDeclared", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher time stamp.
        /// </summary>
        public static string DataWatcher_TimeStamp {
            get {
                return ResourceManager.GetString("DataWatcher_TimeStamp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data watcher value.
        /// </summary>
        public static string DataWatcher_Value {
            get {
                return ResourceManager.GetString("DataWatcher_Value", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db query read exception.
        /// </summary>
        public static string DBQuery_Read_Exception {
            get {
                return ResourceManager.GetString("DBQuery_Read_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db query read quality: {0}.
        /// </summary>
        public static string DBQuery_Read_Quality {
            get {
                return ResourceManager.GetString("DBQuery_Read_Quality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db query read timestamp: {0}.
        /// </summary>
        public static string DBQuery_Read_Timestamp {
            get {
                return ResourceManager.GetString("DBQuery_Read_Timestamp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db query read value: {0}, {1}.
        /// </summary>
        public static string DBQuery_Read_Value {
            get {
                return ResourceManager.GetString("DBQuery_Read_Value", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db query update item: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string DBQuery_UpdateItem {
            get {
                return ResourceManager.GetString("DBQuery_UpdateItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db select query.
        /// </summary>
        public static string DBSelectQuery {
            get {
                return ResourceManager.GetString("DBSelectQuery", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db view db file path dlg browse title.
        /// </summary>
        public static string DBView_DBFilePathDlgBrowseTitle {
            get {
                return ResourceManager.GetString("DBView_DBFilePathDlgBrowseTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Db view delete query confirm text.
        /// </summary>
        public static string DBView_DeleteQuery_Confirm_Text {
            get {
                return ResourceManager.GetString("DBView_DeleteQuery_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Decimal validation error.
        /// </summary>
        public static string DecimalValidation_Error {
            get {
                return ResourceManager.GetString("DecimalValidation_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Decimal validation error string.
        /// </summary>
        public static string DecimalValidation_ErrorString {
            get {
                return ResourceManager.GetString("DecimalValidation_ErrorString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete dll.
        /// </summary>
        public static string Delete_DLL {
            get {
                return ResourceManager.GetString("Delete_DLL", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete dll warning.
        /// </summary>
        public static string Delete_DLLWarning {
            get {
                return ResourceManager.GetString("Delete_DLLWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete error.
        /// </summary>
        public static string Delete_error {
            get {
                return ResourceManager.GetString("Delete_error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete dt warning.
        /// </summary>
        public static string DeleteDTWarning {
            get {
                return ResourceManager.GetString("DeleteDTWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete tags group debug: {0}.
        /// </summary>
        public static string DeleteTagsGroup_Debug {
            get {
                return ResourceManager.GetString("DeleteTagsGroup_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Demo downloading.
        /// </summary>
        public static string DemoDownloading {
            get {
                return ResourceManager.GetString("DemoDownloading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description action target.
        /// </summary>
        public static string Description_ActionTarget {
            get {
                return ResourceManager.GetString("Description_ActionTarget", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description active ack brush.
        /// </summary>
        public static string Description_ActiveAckBrush {
            get {
                return ResourceManager.GetString("Description_ActiveAckBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description active unack brush.
        /// </summary>
        public static string Description_ActiveUnackBrush {
            get {
                return ResourceManager.GetString("Description_ActiveUnackBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm configuration.
        /// </summary>
        public static string Description_AlarmConfiguration {
            get {
                return ResourceManager.GetString("Description_AlarmConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm false.
        /// </summary>
        public static string Description_AlarmFalse {
            get {
                return ResourceManager.GetString("Description_AlarmFalse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm message.
        /// </summary>
        public static string Description_AlarmMessage {
            get {
                return ResourceManager.GetString("Description_AlarmMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm notification.
        /// </summary>
        public static string Description_AlarmNotification {
            get {
                return ResourceManager.GetString("Description_AlarmNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm priority.
        /// </summary>
        public static string Description_AlarmPriority {
            get {
                return ResourceManager.GetString("Description_AlarmPriority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm true.
        /// </summary>
        public static string Description_AlarmTrue {
            get {
                return ResourceManager.GetString("Description_AlarmTrue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alarm type.
        /// </summary>
        public static string Description_AlarmType {
            get {
                return ResourceManager.GetString("Description_AlarmType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alternated line color.
        /// </summary>
        public static string Description_AlternatedLineColor {
            get {
                return ResourceManager.GetString("Description_AlternatedLineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description alternatedrow color.
        /// </summary>
        public static string Description_AlternatedrowColor {
            get {
                return ResourceManager.GetString("Description_AlternatedrowColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description auto scroll.
        /// </summary>
        public static string Description_AutoScroll {
            get {
                return ResourceManager.GetString("Description_AutoScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description background.
        /// </summary>
        public static string Description_Background {
            get {
                return ResourceManager.GetString("Description_Background", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description background color.
        /// </summary>
        public static string Description_BackgroundColor {
            get {
                return ResourceManager.GetString("Description_BackgroundColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description block in dashboards.
        /// </summary>
        public static string Description_BlockInDashboards {
            get {
                return ResourceManager.GetString("Description_BlockInDashboards", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description border color.
        /// </summary>
        public static string Description_BorderColor {
            get {
                return ResourceManager.GetString("Description_BorderColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description border thickness.
        /// </summary>
        public static string Description_BorderThickness {
            get {
                return ResourceManager.GetString("Description_BorderThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description bottom thickness.
        /// </summary>
        public static string Description_BottomThickness {
            get {
                return ResourceManager.GetString("Description_BottomThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description browser url.
        /// </summary>
        public static string Description_Browser_url {
            get {
                return ResourceManager.GetString("Description_Browser_url", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description btn src file.
        /// </summary>
        public static string Description_BtnSrcFile {
            get {
                return ResourceManager.GetString("Description_BtnSrcFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button action.
        /// </summary>
        public static string Description_ButtonAction {
            get {
                return ResourceManager.GetString("Description_ButtonAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button content style.
        /// </summary>
        public static string Description_ButtonContentStyle {
            get {
                return ResourceManager.GetString("Description_ButtonContentStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button corner radius.
        /// </summary>
        public static string Description_ButtonCornerRadius {
            get {
                return ResourceManager.GetString("Description_ButtonCornerRadius", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button momentary button.
        /// </summary>
        public static string Description_ButtonMomentaryButton {
            get {
                return ResourceManager.GetString("Description_ButtonMomentaryButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button toggle button.
        /// </summary>
        public static string Description_ButtonToggleButton {
            get {
                return ResourceManager.GetString("Description_ButtonToggleButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button type.
        /// </summary>
        public static string Description_ButtonType {
            get {
                return ResourceManager.GetString("Description_ButtonType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description button type 1.
        /// </summary>
        public static string Description_ButtonType1 {
            get {
                return ResourceManager.GetString("Description_ButtonType1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cache.
        /// </summary>
        public static string Description_Cache {
            get {
                return ResourceManager.GetString("Description_Cache", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cache instances.
        /// </summary>
        public static string Description_Cache_Instances {
            get {
                return ResourceManager.GetString("Description_Cache_Instances", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cache is enabled.
        /// </summary>
        public static string Description_Cache_IsEnabled {
            get {
                return ResourceManager.GetString("Description_Cache_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cache options.
        /// </summary>
        public static string Description_Cache_Options {
            get {
                return ResourceManager.GetString("Description_Cache_Options", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cache pre cached list.
        /// </summary>
        public static string Description_Cache_PreCachedList {
            get {
                return ResourceManager.GetString("Description_Cache_PreCachedList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description can close this graphic.
        /// </summary>
        public static string Description_CanCloseThisGraphic {
            get {
                return ResourceManager.GetString("Description_CanCloseThisGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description can do action.
        /// </summary>
        public static string Description_CanDoAction {
            get {
                return ResourceManager.GetString("Description_CanDoAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description can do move.
        /// </summary>
        public static string Description_CanDoMove {
            get {
                return ResourceManager.GetString("Description_CanDoMove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description can open this graphic.
        /// </summary>
        public static string Description_CanOpenThisGraphic {
            get {
                return ResourceManager.GetString("Description_CanOpenThisGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description can resize.
        /// </summary>
        public static string Description_CanResize {
            get {
                return ResourceManager.GetString("Description_CanResize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cell auto size.
        /// </summary>
        public static string Description_CellAutoSize {
            get {
                return ResourceManager.GetString("Description_CellAutoSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cell font.
        /// </summary>
        public static string Description_CellFont {
            get {
                return ResourceManager.GetString("Description_CellFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description cell height.
        /// </summary>
        public static string Description_CellHeight {
            get {
                return ResourceManager.GetString("Description_CellHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description column header bgd.
        /// </summary>
        public static string Description_ColumnHeaderBgd {
            get {
                return ResourceManager.GetString("Description_ColumnHeaderBgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description column header fgd.
        /// </summary>
        public static string Description_ColumnHeaderFgd {
            get {
                return ResourceManager.GetString("Description_ColumnHeaderFgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description column index.
        /// </summary>
        public static string Description_ColumnIndex {
            get {
                return ResourceManager.GetString("Description_ColumnIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description column name.
        /// </summary>
        public static string Description_ColumnName {
            get {
                return ResourceManager.GetString("Description_ColumnName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description column width.
        /// </summary>
        public static string Description_ColumnWidth {
            get {
                return ResourceManager.GetString("Description_ColumnWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description communication.
        /// </summary>
        public static string Description_Communication {
            get {
                return ResourceManager.GetString("Description_Communication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description complete path.
        /// </summary>
        public static string Description_CompletePath {
            get {
                return ResourceManager.GetString("Description_CompletePath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description connection item.
        /// </summary>
        public static string Description_ConnectionItem {
            get {
                return ResourceManager.GetString("Description_ConnectionItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description content style.
        /// </summary>
        public static string Description_ContentStyle {
            get {
                return ResourceManager.GetString("Description_ContentStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description data grid config.
        /// </summary>
        public static string Description_DataGridConfig {
            get {
                return ResourceManager.GetString("Description_DataGridConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description data source.
        /// </summary>
        public static string Description_DataSource {
            get {
                return ResourceManager.GetString("Description_DataSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description dead band.
        /// </summary>
        public static string Description_DeadBand {
            get {
                return ResourceManager.GetString("Description_DeadBand", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description depth index.
        /// </summary>
        public static string Description_DepthIndex {
            get {
                return ResourceManager.GetString("Description_DepthIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description description.
        /// </summary>
        public static string Description_Description {
            get {
                return ResourceManager.GetString("Description_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description deviation.
        /// </summary>
        public static string Description_Deviation {
            get {
                return ResourceManager.GetString("Description_Deviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description d horizontal scroll.
        /// </summary>
        public static string Description_DHorizontalScroll {
            get {
                return ResourceManager.GetString("Description_DHorizontalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description dialog.
        /// </summary>
        public static string Description_Dialog {
            get {
                return ResourceManager.GetString("Description_Dialog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description display angle.
        /// </summary>
        public static string Description_DisplayAngle {
            get {
                return ResourceManager.GetString("Description_DisplayAngle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description doc g brushes.
        /// </summary>
        public static string Description_DocGBrushes {
            get {
                return ResourceManager.GetString("Description_DocGBrushes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description doc name.
        /// </summary>
        public static string Description_DocName {
            get {
                return ResourceManager.GetString("Description_DocName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description d vertical scroll.
        /// </summary>
        public static string Description_DVerticalScroll {
            get {
                return ResourceManager.GetString("Description_DVerticalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description enable commentary.
        /// </summary>
        public static string Description_EnableCommentary {
            get {
                return ResourceManager.GetString("Description_EnableCommentary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description esign.
        /// </summary>
        public static string Description_Esign {
            get {
                return ResourceManager.GetString("Description_Esign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description event brush.
        /// </summary>
        public static string Description_EventBrush {
            get {
                return ResourceManager.GetString("Description_EventBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description events filter.
        /// </summary>
        public static string Description_EventsFilter {
            get {
                return ResourceManager.GetString("Description_EventsFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description expression.
        /// </summary>
        public static string Description_Expression {
            get {
                return ResourceManager.GetString("Description_Expression", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description fill color.
        /// </summary>
        public static string Description_FillColor {
            get {
                return ResourceManager.GetString("Description_FillColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description font.
        /// </summary>
        public static string Description_Font {
            get {
                return ResourceManager.GetString("Description_Font", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description font color.
        /// </summary>
        public static string Description_FontColor {
            get {
                return ResourceManager.GetString("Description_FontColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description foreground.
        /// </summary>
        public static string Description_Foreground {
            get {
                return ResourceManager.GetString("Description_Foreground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description foreground color.
        /// </summary>
        public static string Description_ForegroundColor {
            get {
                return ResourceManager.GetString("Description_ForegroundColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description formatted ts.
        /// </summary>
        public static string Description_FormattedTs {
            get {
                return ResourceManager.GetString("Description_FormattedTs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description freeze.
        /// </summary>
        public static string Description_Freeze {
            get {
                return ResourceManager.GetString("Description_Freeze", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description full screen.
        /// </summary>
        public static string Description_FullScreen {
            get {
                return ResourceManager.GetString("Description_FullScreen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description g alarm grid config.
        /// </summary>
        public static string Description_GAlarmGridConfig {
            get {
                return ResourceManager.GetString("Description_GAlarmGridConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description g brushes.
        /// </summary>
        public static string Description_GBrushes {
            get {
                return ResourceManager.GetString("Description_GBrushes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description g chart config.
        /// </summary>
        public static string Description_GChartConfig {
            get {
                return ResourceManager.GetString("Description_GChartConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description gif auto play.
        /// </summary>
        public static string Description_GifAutoPlay {
            get {
                return ResourceManager.GetString("Description_GifAutoPlay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description gif repeat behavior.
        /// </summary>
        public static string Description_GifRepeatBehavior {
            get {
                return ResourceManager.GetString("Description_GifRepeatBehavior", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description g menu orientation.
        /// </summary>
        public static string Description_GMenuOrientation {
            get {
                return ResourceManager.GetString("Description_GMenuOrientation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description gmtv config.
        /// </summary>
        public static string Description_GMTVConfig {
            get {
                return ResourceManager.GetString("Description_GMTVConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description g net config.
        /// </summary>
        public static string Description_GNetConfig {
            get {
                return ResourceManager.GetString("Description_GNetConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description grid color.
        /// </summary>
        public static string Description_GridColor {
            get {
                return ResourceManager.GetString("Description_GridColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description group hist alarms.
        /// </summary>
        public static string Description_GroupHistAlarms {
            get {
                return ResourceManager.GetString("Description_GroupHistAlarms", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description g trend converter.
        /// </summary>
        public static string Description_GTrend_Converter {
            get {
                return ResourceManager.GetString("Description_GTrend_Converter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description header background.
        /// </summary>
        public static string Description_HeaderBackground {
            get {
                return ResourceManager.GetString("Description_HeaderBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description header font.
        /// </summary>
        public static string Description_HeaderFont {
            get {
                return ResourceManager.GetString("Description_HeaderFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description header foreground.
        /// </summary>
        public static string Description_HeaderForeground {
            get {
                return ResourceManager.GetString("Description_HeaderForeground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description header height.
        /// </summary>
        public static string Description_HeaderHeight {
            get {
                return ResourceManager.GetString("Description_HeaderHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description height.
        /// </summary>
        public static string Description_Height {
            get {
                return ResourceManager.GetString("Description_Height", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description hi.
        /// </summary>
        public static string Description_Hi {
            get {
                return ResourceManager.GetString("Description_Hi", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description highlight combo box item.
        /// </summary>
        public static string Description_HighlightComboBoxItem {
            get {
                return ResourceManager.GetString("Description_HighlightComboBoxItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description highlight list box item.
        /// </summary>
        public static string Description_HighlightListBoxItem {
            get {
                return ResourceManager.GetString("Description_HighlightListBoxItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description hi hi.
        /// </summary>
        public static string Description_HiHi {
            get {
                return ResourceManager.GetString("Description_HiHi", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description horizontall alignment.
        /// </summary>
        public static string Description_HorizontallAlignment {
            get {
                return ResourceManager.GetString("Description_HorizontallAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm ack time.
        /// </summary>
        public static string Description_IAlarm_AckTime {
            get {
                return ResourceManager.GetString("Description_IAlarm_AckTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm group.
        /// </summary>
        public static string Description_IAlarm_Group {
            get {
                return ResourceManager.GetString("Description_IAlarm_Group", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm return time.
        /// </summary>
        public static string Description_IAlarm_ReturnTime {
            get {
                return ResourceManager.GetString("Description_IAlarm_ReturnTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm start time.
        /// </summary>
        public static string Description_IAlarm_StartTime {
            get {
                return ResourceManager.GetString("Description_IAlarm_StartTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm tag description.
        /// </summary>
        public static string Description_IAlarm_TagDescription {
            get {
                return ResourceManager.GetString("Description_IAlarm_TagDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm tag name.
        /// </summary>
        public static string Description_IAlarm_TagName {
            get {
                return ResourceManager.GetString("Description_IAlarm_TagName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm tag value.
        /// </summary>
        public static string Description_IAlarm_TagValue {
            get {
                return ResourceManager.GetString("Description_IAlarm_TagValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i alarm type.
        /// </summary>
        public static string Description_IAlarm_Type {
            get {
                return ResourceManager.GetString("Description_IAlarm_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description include background.
        /// </summary>
        public static string Description_IncludeBackground {
            get {
                return ResourceManager.GetString("Description_IncludeBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description initial value.
        /// </summary>
        public static string Description_InitialValue {
            get {
                return ResourceManager.GetString("Description_InitialValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description input enabled.
        /// </summary>
        public static string Description_InputEnabled {
            get {
                return ResourceManager.GetString("Description_InputEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description is enabled.
        /// </summary>
        public static string Description_IsEnabled {
            get {
                return ResourceManager.GetString("Description_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description is three state.
        /// </summary>
        public static string Description_IsThreeState {
            get {
                return ResourceManager.GetString("Description_IsThreeState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description is viewer tag.
        /// </summary>
        public static string Description_IsViewerTag {
            get {
                return ResourceManager.GetString("Description_IsViewerTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description item list.
        /// </summary>
        public static string Description_ItemList {
            get {
                return ResourceManager.GetString("Description_ItemList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description i user event event time.
        /// </summary>
        public static string Description_IUserEvent_EventTime {
            get {
                return ResourceManager.GetString("Description_IUserEvent_EventTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description left thickness.
        /// </summary>
        public static string Description_LeftThickness {
            get {
                return ResourceManager.GetString("Description_LeftThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description legend background.
        /// </summary>
        public static string Description_LegendBackground {
            get {
                return ResourceManager.GetString("Description_LegendBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description legend border color.
        /// </summary>
        public static string Description_LegendBorderColor {
            get {
                return ResourceManager.GetString("Description_LegendBorderColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description legend format.
        /// </summary>
        public static string Description_LegendFormat {
            get {
                return ResourceManager.GetString("Description_LegendFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description legend size.
        /// </summary>
        public static string Description_LegendSize {
            get {
                return ResourceManager.GetString("Description_LegendSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description limit.
        /// </summary>
        public static string Description_Limit {
            get {
                return ResourceManager.GetString("Description_Limit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description line color.
        /// </summary>
        public static string Description_LineColor {
            get {
                return ResourceManager.GetString("Description_LineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description line style.
        /// </summary>
        public static string Description_LineStyle {
            get {
                return ResourceManager.GetString("Description_LineStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description lo.
        /// </summary>
        public static string Description_Lo {
            get {
                return ResourceManager.GetString("Description_Lo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description lo lo.
        /// </summary>
        public static string Description_LoLo {
            get {
                return ResourceManager.GetString("Description_LoLo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description max value.
        /// </summary>
        public static string Description_MaxValue {
            get {
                return ResourceManager.GetString("Description_MaxValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description menu config.
        /// </summary>
        public static string Description_MenuConfig {
            get {
                return ResourceManager.GetString("Description_MenuConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description message.
        /// </summary>
        public static string Description_Message {
            get {
                return ResourceManager.GetString("Description_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg alternated line color.
        /// </summary>
        public static string Description_MG_AlternatedLineColor {
            get {
                return ResourceManager.GetString("Description_MG_AlternatedLineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg background.
        /// </summary>
        public static string Description_MG_Background {
            get {
                return ResourceManager.GetString("Description_MG_Background", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg column width.
        /// </summary>
        public static string Description_MG_ColumnWidth {
            get {
                return ResourceManager.GetString("Description_MG_ColumnWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg g font.
        /// </summary>
        public static string Description_MG_GFont {
            get {
                return ResourceManager.GetString("Description_MG_GFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg input enable.
        /// </summary>
        public static string Description_MG_InputEnable {
            get {
                return ResourceManager.GetString("Description_MG_InputEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg line color.
        /// </summary>
        public static string Description_MG_LineColor {
            get {
                return ResourceManager.GetString("Description_MG_LineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg row height.
        /// </summary>
        public static string Description_MG_RowHeight {
            get {
                return ResourceManager.GetString("Description_MG_RowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mg show grid lines.
        /// </summary>
        public static string Description_MG_ShowGridLines {
            get {
                return ResourceManager.GetString("Description_MG_ShowGridLines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description min value.
        /// </summary>
        public static string Description_MinValue {
            get {
                return ResourceManager.GetString("Description_MinValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description momentary button.
        /// </summary>
        public static string Description_MomentaryButton {
            get {
                return ResourceManager.GetString("Description_MomentaryButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mouse down.
        /// </summary>
        public static string Description_MouseDown {
            get {
                return ResourceManager.GetString("Description_MouseDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description mouse over brush.
        /// </summary>
        public static string Description_MouseOverBrush {
            get {
                return ResourceManager.GetString("Description_MouseOverBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description not pressed.
        /// </summary>
        public static string Description_NotPressed {
            get {
                return ResourceManager.GetString("Description_NotPressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description number of columns.
        /// </summary>
        public static string Description_NumberOfColumns {
            get {
                return ResourceManager.GetString("Description_NumberOfColumns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description number of decimals.
        /// </summary>
        public static string Description_NumberOfDecimals {
            get {
                return ResourceManager.GetString("Description_NumberOfDecimals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description number of rows.
        /// </summary>
        public static string Description_NumberOfRows {
            get {
                return ResourceManager.GetString("Description_NumberOfRows", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description object tags.
        /// </summary>
        public static string Description_ObjectTags {
            get {
                return ResourceManager.GetString("Description_ObjectTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description on close.
        /// </summary>
        public static string Description_OnClose {
            get {
                return ResourceManager.GetString("Description_OnClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description on open.
        /// </summary>
        public static string Description_OnOpen {
            get {
                return ResourceManager.GetString("Description_OnOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description on while.
        /// </summary>
        public static string Description_OnWhile {
            get {
                return ResourceManager.GetString("Description_OnWhile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description opc access.
        /// </summary>
        public static string Description_OpcAccess {
            get {
                return ResourceManager.GetString("Description_OpcAccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description order.
        /// </summary>
        public static string Description_Order {
            get {
                return ResourceManager.GetString("Description_Order", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description parent template.
        /// </summary>
        public static string Description_ParentTemplate {
            get {
                return ResourceManager.GetString("Description_ParentTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description pena.
        /// </summary>
        public static string Description_Pena {
            get {
                return ResourceManager.GetString("Description_Pena", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description pena line style.
        /// </summary>
        public static string Description_PenaLineStyle {
            get {
                return ResourceManager.GetString("Description_PenaLineStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description plot area brush.
        /// </summary>
        public static string Description_PlotAreaBrush {
            get {
                return ResourceManager.GetString("Description_PlotAreaBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description port.
        /// </summary>
        public static string Description_Port {
            get {
                return ResourceManager.GetString("Description_Port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description pressed.
        /// </summary>
        public static string Description_Pressed {
            get {
                return ResourceManager.GetString("Description_Pressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description pressed border thickness.
        /// </summary>
        public static string Description_PressedBorderThickness {
            get {
                return ResourceManager.GetString("Description_PressedBorderThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description pressed brush.
        /// </summary>
        public static string Description_PressedBrush {
            get {
                return ResourceManager.GetString("Description_PressedBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description priority.
        /// </summary>
        public static string Description_Priority {
            get {
                return ResourceManager.GetString("Description_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description rbs database prefix.
        /// </summary>
        public static string Description_Rbs_DatabasePrefix {
            get {
                return ResourceManager.GetString("Description_Rbs_DatabasePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description rbs description.
        /// </summary>
        public static string Description_Rbs_Description {
            get {
                return ResourceManager.GetString("Description_Rbs_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description rbs frequency.
        /// </summary>
        public static string Description_Rbs_Frequency {
            get {
                return ResourceManager.GetString("Description_Rbs_Frequency", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description rbs is enabled.
        /// </summary>
        public static string Description_Rbs_IsEnabled {
            get {
                return ResourceManager.GetString("Description_Rbs_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description rbs priority.
        /// </summary>
        public static string Description_Rbs_Priority {
            get {
                return ResourceManager.GetString("Description_Rbs_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description rbs trigger.
        /// </summary>
        public static string Description_Rbs_Trigger {
            get {
                return ResourceManager.GetString("Description_Rbs_Trigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description refresh time.
        /// </summary>
        public static string Description_RefreshTime {
            get {
                return ResourceManager.GetString("Description_RefreshTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description relative angle.
        /// </summary>
        public static string Description_RelativeAngle {
            get {
                return ResourceManager.GetString("Description_RelativeAngle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description relative to.
        /// </summary>
        public static string Description_RelativeTo {
            get {
                return ResourceManager.GetString("Description_RelativeTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description resize mode.
        /// </summary>
        public static string Description_ResizeMode {
            get {
                return ResourceManager.GetString("Description_ResizeMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description retentive value.
        /// </summary>
        public static string Description_RetentiveValue {
            get {
                return ResourceManager.GetString("Description_RetentiveValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description returned unack brush.
        /// </summary>
        public static string Description_ReturnedUnackBrush {
            get {
                return ResourceManager.GetString("Description_ReturnedUnackBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description right thickness.
        /// </summary>
        public static string Description_RightThickness {
            get {
                return ResourceManager.GetString("Description_RightThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description row color.
        /// </summary>
        public static string Description_rowColor {
            get {
                return ResourceManager.GetString("Description_rowColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description row header bgd.
        /// </summary>
        public static string Description_RowHeaderBgd {
            get {
                return ResourceManager.GetString("Description_RowHeaderBgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description row header fgd.
        /// </summary>
        public static string Description_RowHeaderFgd {
            get {
                return ResourceManager.GetString("Description_RowHeaderFgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description row height.
        /// </summary>
        public static string Description_RowHeight {
            get {
                return ResourceManager.GetString("Description_RowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description row index.
        /// </summary>
        public static string Description_RowIndex {
            get {
                return ResourceManager.GetString("Description_RowIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description run on tag changed script on beggining.
        /// </summary>
        public static string Description_RunOnTagChangedScriptOnBeggining {
            get {
                return ResourceManager.GetString("Description_RunOnTagChangedScriptOnBeggining", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description save type.
        /// </summary>
        public static string Description_SaveType {
            get {
                return ResourceManager.GetString("Description_SaveType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description screen tags.
        /// </summary>
        public static string Description_ScreenTags {
            get {
                return ResourceManager.GetString("Description_ScreenTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected array index.
        /// </summary>
        public static string Description_SelectedArrayIndex {
            get {
                return ResourceManager.GetString("Description_SelectedArrayIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected brush.
        /// </summary>
        public static string Description_SelectedBrush {
            get {
                return ResourceManager.GetString("Description_SelectedBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected grid index.
        /// </summary>
        public static string Description_SelectedGridIndex {
            get {
                return ResourceManager.GetString("Description_SelectedGridIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected index.
        /// </summary>
        public static string Description_SelectedIndex {
            get {
                return ResourceManager.GetString("Description_SelectedIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected line color.
        /// </summary>
        public static string Description_SelectedLineColor {
            get {
                return ResourceManager.GetString("Description_SelectedLineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected member.
        /// </summary>
        public static string Description_SelectedMember {
            get {
                return ResourceManager.GetString("Description_SelectedMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selectedrow color.
        /// </summary>
        public static string Description_SelectedrowColor {
            get {
                return ResourceManager.GetString("Description_SelectedrowColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected text.
        /// </summary>
        public static string Description_SelectedText {
            get {
                return ResourceManager.GetString("Description_SelectedText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selected value.
        /// </summary>
        public static string Description_SelectedValue {
            get {
                return ResourceManager.GetString("Description_SelectedValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description selection changed.
        /// </summary>
        public static string Description_SelectionChanged {
            get {
                return ResourceManager.GetString("Description_SelectionChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description self close.
        /// </summary>
        public static string Description_SelfClose {
            get {
                return ResourceManager.GetString("Description_SelfClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description set grouping.
        /// </summary>
        public static string Description_Set_Grouping {
            get {
                return ResourceManager.GetString("Description_Set_Grouping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description set point.
        /// </summary>
        public static string Description_SetPoint {
            get {
                return ResourceManager.GetString("Description_SetPoint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description set tags.
        /// </summary>
        public static string Description_SetTags {
            get {
                return ResourceManager.GetString("Description_SetTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description show grid lines.
        /// </summary>
        public static string Description_ShowGridLines {
            get {
                return ResourceManager.GetString("Description_ShowGridLines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description show header.
        /// </summary>
        public static string Description_ShowHeader {
            get {
                return ResourceManager.GetString("Description_ShowHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description show header buttons.
        /// </summary>
        public static string Description_ShowHeaderButtons {
            get {
                return ResourceManager.GetString("Description_ShowHeaderButtons", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description show in task bar.
        /// </summary>
        public static string Description_ShowInTaskBar {
            get {
                return ResourceManager.GetString("Description_ShowInTaskBar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description single window.
        /// </summary>
        public static string Description_SingleWindow {
            get {
                return ResourceManager.GetString("Description_SingleWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description size.
        /// </summary>
        public static string Description_Size {
            get {
                return ResourceManager.GetString("Description_Size", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description size value.
        /// </summary>
        public static string Description_SizeValue {
            get {
                return ResourceManager.GetString("Description_SizeValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description smart config.
        /// </summary>
        public static string Description_SmartConfig {
            get {
                return ResourceManager.GetString("Description_SmartConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description space between cells.
        /// </summary>
        public static string Description_SpaceBetweenCells {
            get {
                return ResourceManager.GetString("Description_SpaceBetweenCells", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description spacing.
        /// </summary>
        public static string Description_Spacing {
            get {
                return ResourceManager.GetString("Description_Spacing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description src file.
        /// </summary>
        public static string Description_SrcFile {
            get {
                return ResourceManager.GetString("Description_SrcFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description start date.
        /// </summary>
        public static string Description_StartDate {
            get {
                return ResourceManager.GetString("Description_StartDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description start maximized.
        /// </summary>
        public static string Description_StartMaximized {
            get {
                return ResourceManager.GetString("Description_StartMaximized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description stretch.
        /// </summary>
        public static string Description_Stretch {
            get {
                return ResourceManager.GetString("Description_Stretch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description tab config.
        /// </summary>
        public static string Description_TabConfig {
            get {
                return ResourceManager.GetString("Description_TabConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description table alignment.
        /// </summary>
        public static string Description_TableAlignment {
            get {
                return ResourceManager.GetString("Description_TableAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description tab orientation.
        /// </summary>
        public static string Description_TabOrientation {
            get {
                return ResourceManager.GetString("Description_TabOrientation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description tag.
        /// </summary>
        public static string Description_Tag {
            get {
                return ResourceManager.GetString("Description_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description tag config.
        /// </summary>
        public static string Description_TagConfig {
            get {
                return ResourceManager.GetString("Description_TagConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description tag name.
        /// </summary>
        public static string Description_TagName {
            get {
                return ResourceManager.GetString("Description_TagName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description text.
        /// </summary>
        public static string Description_Text {
            get {
                return ResourceManager.GetString("Description_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description text wrapping.
        /// </summary>
        public static string Description_TextWrapping {
            get {
                return ResourceManager.GetString("Description_TextWrapping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description thickness border.
        /// </summary>
        public static string Description_ThicknessBorder {
            get {
                return ResourceManager.GetString("Description_ThicknessBorder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description t horizontal scroll.
        /// </summary>
        public static string Description_THorizontalScroll {
            get {
                return ResourceManager.GetString("Description_THorizontalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description time.
        /// </summary>
        public static string Description_Time {
            get {
                return ResourceManager.GetString("Description_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description time to level up.
        /// </summary>
        public static string Description_TimeToLevelUp {
            get {
                return ResourceManager.GetString("Description_TimeToLevelUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description title.
        /// </summary>
        public static string Description_Title {
            get {
                return ResourceManager.GetString("Description_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description title format.
        /// </summary>
        public static string Description_TitleFormat {
            get {
                return ResourceManager.GetString("Description_TitleFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description title horizontal alignment.
        /// </summary>
        public static string Description_TitleHorizontalAlignment {
            get {
                return ResourceManager.GetString("Description_TitleHorizontalAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description toggle button.
        /// </summary>
        public static string Description_ToggleButton {
            get {
                return ResourceManager.GetString("Description_ToggleButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description toogle tag.
        /// </summary>
        public static string Description_ToogleTag {
            get {
                return ResourceManager.GetString("Description_ToogleTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description top thickness.
        /// </summary>
        public static string Description_TopThickness {
            get {
                return ResourceManager.GetString("Description_TopThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description trend definitions.
        /// </summary>
        public static string Description_TrendDefinitions {
            get {
                return ResourceManager.GetString("Description_TrendDefinitions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description trend shown settings.
        /// </summary>
        public static string Description_TrendShownSettings {
            get {
                return ResourceManager.GetString("Description_TrendShownSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description t vertical scroll.
        /// </summary>
        public static string Description_TVerticalScroll {
            get {
                return ResourceManager.GetString("Description_TVerticalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description type.
        /// </summary>
        public static string Description_Type {
            get {
                return ResourceManager.GetString("Description_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description type filter.
        /// </summary>
        public static string Description_TypeFilter {
            get {
                return ResourceManager.GetString("Description_TypeFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description value on bad quality.
        /// </summary>
        public static string Description_ValueOnBadQuality {
            get {
                return ResourceManager.GetString("Description_ValueOnBadQuality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description variance.
        /// </summary>
        public static string Description_Variance {
            get {
                return ResourceManager.GetString("Description_Variance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description vertical alignment.
        /// </summary>
        public static string Description_VerticalAlignment {
            get {
                return ResourceManager.GetString("Description_VerticalAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description watch dog.
        /// </summary>
        public static string Description_WatchDog {
            get {
                return ResourceManager.GetString("Description_WatchDog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description width.
        /// </summary>
        public static string Description_Width {
            get {
                return ResourceManager.GetString("Description_Width", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description window location.
        /// </summary>
        public static string Description_WindowLocation {
            get {
                return ResourceManager.GetString("Description_WindowLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description window location setting.
        /// </summary>
        public static string Description_WindowLocationSetting {
            get {
                return ResourceManager.GetString("Description_WindowLocationSetting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description window size.
        /// </summary>
        public static string Description_WindowSize {
            get {
                return ResourceManager.GetString("Description_WindowSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description window style.
        /// </summary>
        public static string Description_WindowStyle {
            get {
                return ResourceManager.GetString("Description_WindowStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description x 1.
        /// </summary>
        public static string Description_X1 {
            get {
                return ResourceManager.GetString("Description_X1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description x 2.
        /// </summary>
        public static string Description_X2 {
            get {
                return ResourceManager.GetString("Description_X2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description y 1.
        /// </summary>
        public static string Description_Y1 {
            get {
                return ResourceManager.GetString("Description_Y1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description y 2.
        /// </summary>
        public static string Description_Y2 {
            get {
                return ResourceManager.GetString("Description_Y2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deviation is enabled.
        /// </summary>
        public static string Deviation_IsEnabled {
            get {
                return ResourceManager.GetString("Deviation_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deviation alarm header enable.
        /// </summary>
        public static string DeviationAlarm_Header_Enable {
            get {
                return ResourceManager.GetString("DeviationAlarm_Header_Enable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deviation alarm header time.
        /// </summary>
        public static string DeviationAlarm_Header_Time {
            get {
                return ResourceManager.GetString("DeviationAlarm_Header_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deviation alarm header variance.
        /// </summary>
        public static string DeviationAlarm_Header_Variance {
            get {
                return ResourceManager.GetString("DeviationAlarm_Header_Variance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Device protocol messages template.
        /// </summary>
        public static string DeviceProtocol_MessagesTemplate {
            get {
                return ResourceManager.GetString("DeviceProtocol_MessagesTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to D grid tag.
        /// </summary>
        public static string DGrid_Tag {
            get {
                return ResourceManager.GetString("DGrid_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dialog msg resize window.
        /// </summary>
        public static string DialogMsg_ResizeWindow {
            get {
                return ResourceManager.GetString("DialogMsg_ResizeWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dimension confirm caption.
        /// </summary>
        public static string Dimension_Confirm_Caption {
            get {
                return ResourceManager.GetString("Dimension_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Directory error.
        /// </summary>
        public static string Directory_Error {
            get {
                return ResourceManager.GetString("Directory_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect.
        /// </summary>
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect viewer by id debug: {0}.
        /// </summary>
        public static string DisconnectViewerById_Debug {
            get {
                return ResourceManager.GetString("DisconnectViewerById_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect viewer by ip debug: {0}.
        /// </summary>
        public static string DisconnectViewerByIp_Debug {
            get {
                return ResourceManager.GetString("DisconnectViewerByIp_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect viewer by ip no client: {0}.
        /// </summary>
        public static string DisconnectViewerByIp_NoClient {
            get {
                return ResourceManager.GetString("DisconnectViewerByIp_NoClient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display cross reference g group screen: {0}.
        /// </summary>
        public static string DisplayCrossReference_GGroupScreen {
            get {
                return ResourceManager.GetString("DisplayCrossReference_GGroupScreen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name action target.
        /// </summary>
        public static string DisplayName_ActionTarget {
            get {
                return ResourceManager.GetString("DisplayName_ActionTarget", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name active ack brush.
        /// </summary>
        public static string DisplayName_ActiveAckBrush {
            get {
                return ResourceManager.GetString("DisplayName_ActiveAckBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name active unack brush.
        /// </summary>
        public static string DisplayName_ActiveUnackBrush {
            get {
                return ResourceManager.GetString("DisplayName_ActiveUnackBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm.
        /// </summary>
        public static string DisplayName_Alarm {
            get {
                return ResourceManager.GetString("DisplayName_Alarm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm configuration.
        /// </summary>
        public static string DisplayName_AlarmConfiguration {
            get {
                return ResourceManager.GetString("DisplayName_AlarmConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm date range.
        /// </summary>
        public static string DisplayName_AlarmDateRange {
            get {
                return ResourceManager.GetString("DisplayName_AlarmDateRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm false.
        /// </summary>
        public static string DisplayName_AlarmFalse {
            get {
                return ResourceManager.GetString("DisplayName_AlarmFalse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm message.
        /// </summary>
        public static string DisplayName_AlarmMessage {
            get {
                return ResourceManager.GetString("DisplayName_AlarmMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm notification.
        /// </summary>
        public static string DisplayName_AlarmNotification {
            get {
                return ResourceManager.GetString("DisplayName_AlarmNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm priority.
        /// </summary>
        public static string DisplayName_AlarmPriority {
            get {
                return ResourceManager.GetString("DisplayName_AlarmPriority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm true.
        /// </summary>
        public static string DisplayName_AlarmTrue {
            get {
                return ResourceManager.GetString("DisplayName_AlarmTrue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alarm type.
        /// </summary>
        public static string DisplayName_AlarmType {
            get {
                return ResourceManager.GetString("DisplayName_AlarmType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alternated line color.
        /// </summary>
        public static string DisplayName_AlternatedLineColor {
            get {
                return ResourceManager.GetString("DisplayName_AlternatedLineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name alternatedrow color.
        /// </summary>
        public static string DisplayName_AlternatedrowColor {
            get {
                return ResourceManager.GetString("DisplayName_AlternatedrowColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name auto scroll.
        /// </summary>
        public static string DisplayName_AutoScroll {
            get {
                return ResourceManager.GetString("DisplayName_AutoScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name background.
        /// </summary>
        public static string DisplayName_Background {
            get {
                return ResourceManager.GetString("DisplayName_Background", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name background color.
        /// </summary>
        public static string DisplayName_BackgroundColor {
            get {
                return ResourceManager.GetString("DisplayName_BackgroundColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name block in dashboards.
        /// </summary>
        public static string DisplayName_BlockInDashboards {
            get {
                return ResourceManager.GetString("DisplayName_BlockInDashboards", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name border color.
        /// </summary>
        public static string DisplayName_BorderColor {
            get {
                return ResourceManager.GetString("DisplayName_BorderColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name border thickness.
        /// </summary>
        public static string DisplayName_BorderThickness {
            get {
                return ResourceManager.GetString("DisplayName_BorderThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name bottom.
        /// </summary>
        public static string DisplayName_Bottom {
            get {
                return ResourceManager.GetString("DisplayName_Bottom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name browser url.
        /// </summary>
        public static string DisplayName_Browser_url {
            get {
                return ResourceManager.GetString("DisplayName_Browser_url", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name btn src file.
        /// </summary>
        public static string DisplayName_BtnSrcFile {
            get {
                return ResourceManager.GetString("DisplayName_BtnSrcFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button action.
        /// </summary>
        public static string DisplayName_ButtonAction {
            get {
                return ResourceManager.GetString("DisplayName_ButtonAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button content style.
        /// </summary>
        public static string DisplayName_ButtonContentStyle {
            get {
                return ResourceManager.GetString("DisplayName_ButtonContentStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button corner radius.
        /// </summary>
        public static string DisplayName_ButtonCornerRadius {
            get {
                return ResourceManager.GetString("DisplayName_ButtonCornerRadius", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button momentary button.
        /// </summary>
        public static string DisplayName_ButtonMomentaryButton {
            get {
                return ResourceManager.GetString("DisplayName_ButtonMomentaryButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button toggle button.
        /// </summary>
        public static string DisplayName_ButtonToggleButton {
            get {
                return ResourceManager.GetString("DisplayName_ButtonToggleButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button type.
        /// </summary>
        public static string DisplayName_ButtonType {
            get {
                return ResourceManager.GetString("DisplayName_ButtonType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button type 1.
        /// </summary>
        public static string DisplayName_ButtonType1 {
            get {
                return ResourceManager.GetString("DisplayName_ButtonType1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name button view.
        /// </summary>
        public static string DisplayName_ButtonView {
            get {
                return ResourceManager.GetString("DisplayName_ButtonView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name cache.
        /// </summary>
        public static string DisplayName_Cache {
            get {
                return ResourceManager.GetString("DisplayName_Cache", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name can close this graphic.
        /// </summary>
        public static string DisplayName_CanCloseThisGraphic {
            get {
                return ResourceManager.GetString("DisplayName_CanCloseThisGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name can do action.
        /// </summary>
        public static string DisplayName_CanDoAction {
            get {
                return ResourceManager.GetString("DisplayName_CanDoAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name can do move.
        /// </summary>
        public static string DisplayName_CanDoMove {
            get {
                return ResourceManager.GetString("DisplayName_CanDoMove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name can open this graphic.
        /// </summary>
        public static string DisplayName_CanOpenThisGraphic {
            get {
                return ResourceManager.GetString("DisplayName_CanOpenThisGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name can resize.
        /// </summary>
        public static string DisplayName_CanResize {
            get {
                return ResourceManager.GetString("DisplayName_CanResize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name cell auto size.
        /// </summary>
        public static string DisplayName_CellAutoSize {
            get {
                return ResourceManager.GetString("DisplayName_CellAutoSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name cell font.
        /// </summary>
        public static string DisplayName_CellFont {
            get {
                return ResourceManager.GetString("DisplayName_CellFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name cell height.
        /// </summary>
        public static string DisplayName_CellHeight {
            get {
                return ResourceManager.GetString("DisplayName_CellHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name column header bgd.
        /// </summary>
        public static string DisplayName_ColumnHeaderBgd {
            get {
                return ResourceManager.GetString("DisplayName_ColumnHeaderBgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name column header fgd.
        /// </summary>
        public static string DisplayName_ColumnHeaderFgd {
            get {
                return ResourceManager.GetString("DisplayName_ColumnHeaderFgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name column index.
        /// </summary>
        public static string DisplayName_ColumnIndex {
            get {
                return ResourceManager.GetString("DisplayName_ColumnIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name column name.
        /// </summary>
        public static string DisplayName_ColumnName {
            get {
                return ResourceManager.GetString("DisplayName_ColumnName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name column width.
        /// </summary>
        public static string DisplayName_ColumnWidth {
            get {
                return ResourceManager.GetString("DisplayName_ColumnWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name communication.
        /// </summary>
        public static string DisplayName_Communication {
            get {
                return ResourceManager.GetString("DisplayName_Communication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name complete path.
        /// </summary>
        public static string DisplayName_CompletePath {
            get {
                return ResourceManager.GetString("DisplayName_CompletePath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name connection item.
        /// </summary>
        public static string DisplayName_ConnectionItem {
            get {
                return ResourceManager.GetString("DisplayName_ConnectionItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name content style.
        /// </summary>
        public static string DisplayName_ContentStyle {
            get {
                return ResourceManager.GetString("DisplayName_ContentStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name data grid config.
        /// </summary>
        public static string DisplayName_DataGridConfig {
            get {
                return ResourceManager.GetString("DisplayName_DataGridConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name data source.
        /// </summary>
        public static string DisplayName_DataSource {
            get {
                return ResourceManager.GetString("DisplayName_DataSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name dead band.
        /// </summary>
        public static string DisplayName_DeadBand {
            get {
                return ResourceManager.GetString("DisplayName_DeadBand", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name depth index.
        /// </summary>
        public static string DisplayName_DepthIndex {
            get {
                return ResourceManager.GetString("DisplayName_DepthIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name description.
        /// </summary>
        public static string DisplayName_Description {
            get {
                return ResourceManager.GetString("DisplayName_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name deviation.
        /// </summary>
        public static string DisplayName_Deviation {
            get {
                return ResourceManager.GetString("DisplayName_Deviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name d horizontal scroll.
        /// </summary>
        public static string DisplayName_DHorizontalScroll {
            get {
                return ResourceManager.GetString("DisplayName_DHorizontalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name dialog.
        /// </summary>
        public static string DisplayName_Dialog {
            get {
                return ResourceManager.GetString("DisplayName_Dialog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name display angle.
        /// </summary>
        public static string DisplayName_DisplayAngle {
            get {
                return ResourceManager.GetString("DisplayName_DisplayAngle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name driver document.
        /// </summary>
        public static string DisplayName_DriverDocument {
            get {
                return ResourceManager.GetString("DisplayName_DriverDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name dt document.
        /// </summary>
        public static string DisplayName_DTDocument {
            get {
                return ResourceManager.GetString("DisplayName_DTDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name d vertical scroll.
        /// </summary>
        public static string DisplayName_DVerticalScroll {
            get {
                return ResourceManager.GetString("DisplayName_DVerticalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name enable audio.
        /// </summary>
        public static string DisplayName_EnableAudio {
            get {
                return ResourceManager.GetString("DisplayName_EnableAudio", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name enable commentary.
        /// </summary>
        public static string DisplayName_EnableCommentary {
            get {
                return ResourceManager.GetString("DisplayName_EnableCommentary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name esign.
        /// </summary>
        public static string DisplayName_Esign {
            get {
                return ResourceManager.GetString("DisplayName_Esign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name event brush.
        /// </summary>
        public static string DisplayName_EventBrush {
            get {
                return ResourceManager.GetString("DisplayName_EventBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name events filter.
        /// </summary>
        public static string DisplayName_EventsFilter {
            get {
                return ResourceManager.GetString("DisplayName_EventsFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name expression.
        /// </summary>
        public static string DisplayName_Expression {
            get {
                return ResourceManager.GetString("DisplayName_Expression", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name fill color.
        /// </summary>
        public static string DisplayName_FillColor {
            get {
                return ResourceManager.GetString("DisplayName_FillColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name font.
        /// </summary>
        public static string DisplayName_Font {
            get {
                return ResourceManager.GetString("DisplayName_Font", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name font color.
        /// </summary>
        public static string DisplayName_FontColor {
            get {
                return ResourceManager.GetString("DisplayName_FontColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name foreground.
        /// </summary>
        public static string DisplayName_Foreground {
            get {
                return ResourceManager.GetString("DisplayName_Foreground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name formatted ts.
        /// </summary>
        public static string DisplayName_FormattedTs {
            get {
                return ResourceManager.GetString("DisplayName_FormattedTs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name freeze.
        /// </summary>
        public static string DisplayName_Freeze {
            get {
                return ResourceManager.GetString("DisplayName_Freeze", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name frequency.
        /// </summary>
        public static string DisplayName_Frequency {
            get {
                return ResourceManager.GetString("DisplayName_Frequency", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name full screen.
        /// </summary>
        public static string DisplayName_FullScreen {
            get {
                return ResourceManager.GetString("DisplayName_FullScreen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name function lib document.
        /// </summary>
        public static string DisplayName_FunctionLibDocument {
            get {
                return ResourceManager.GetString("DisplayName_FunctionLibDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g alarm.
        /// </summary>
        public static string DisplayName_GAlarm {
            get {
                return ResourceManager.GetString("DisplayName_GAlarm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g alarm grid config.
        /// </summary>
        public static string DisplayName_GAlarmGridConfig {
            get {
                return ResourceManager.GetString("DisplayName_GAlarmGridConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g bar graph.
        /// </summary>
        public static string DisplayName_GBarGraph {
            get {
                return ResourceManager.GetString("DisplayName_GBarGraph", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g bitmap.
        /// </summary>
        public static string DisplayName_GBitmap {
            get {
                return ResourceManager.GetString("DisplayName_GBitmap", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g browser.
        /// </summary>
        public static string DisplayName_GBrowser {
            get {
                return ResourceManager.GetString("DisplayName_GBrowser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g brushes.
        /// </summary>
        public static string DisplayName_GBrushes {
            get {
                return ResourceManager.GetString("DisplayName_GBrushes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g button.
        /// </summary>
        public static string DisplayName_GButton {
            get {
                return ResourceManager.GetString("DisplayName_GButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g chart config.
        /// </summary>
        public static string DisplayName_GChartConfig {
            get {
                return ResourceManager.GetString("DisplayName_GChartConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g combo box.
        /// </summary>
        public static string DisplayName_GComboBox {
            get {
                return ResourceManager.GetString("DisplayName_GComboBox", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g document.
        /// </summary>
        public static string DisplayName_GDocument {
            get {
                return ResourceManager.GetString("DisplayName_GDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name gif auto play.
        /// </summary>
        public static string DisplayName_GifAutoPlay {
            get {
                return ResourceManager.GetString("DisplayName_GifAutoPlay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name gif repeat behavior.
        /// </summary>
        public static string DisplayName_GifRepeatBehavior {
            get {
                return ResourceManager.GetString("DisplayName_GifRepeatBehavior", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g matrix grid.
        /// </summary>
        public static string DisplayName_GMatrixGrid {
            get {
                return ResourceManager.GetString("DisplayName_GMatrixGrid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g menu.
        /// </summary>
        public static string DisplayName_GMenu {
            get {
                return ResourceManager.GetString("DisplayName_GMenu", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g menu orientation.
        /// </summary>
        public static string DisplayName_GMenuOrientation {
            get {
                return ResourceManager.GetString("DisplayName_GMenuOrientation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name gmtv config.
        /// </summary>
        public static string DisplayName_GMTVConfig {
            get {
                return ResourceManager.GetString("DisplayName_GMTVConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g net config.
        /// </summary>
        public static string DisplayName_GNetConfig {
            get {
                return ResourceManager.GetString("DisplayName_GNetConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g net control.
        /// </summary>
        public static string DisplayName_GNetControl {
            get {
                return ResourceManager.GetString("DisplayName_GNetControl", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g pie graph.
        /// </summary>
        public static string DisplayName_GPieGraph {
            get {
                return ResourceManager.GetString("DisplayName_GPieGraph", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g polygon.
        /// </summary>
        public static string DisplayName_GPolygon {
            get {
                return ResourceManager.GetString("DisplayName_GPolygon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name grid color.
        /// </summary>
        public static string DisplayName_GridColor {
            get {
                return ResourceManager.GetString("DisplayName_GridColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name group hist alarms.
        /// </summary>
        public static string DisplayName_GroupHistAlarms {
            get {
                return ResourceManager.GetString("DisplayName_GroupHistAlarms", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g scatter graph.
        /// </summary>
        public static string DisplayName_GScatterGraph {
            get {
                return ResourceManager.GetString("DisplayName_GScatterGraph", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g symbol.
        /// </summary>
        public static string DisplayName_GSymbol {
            get {
                return ResourceManager.GetString("DisplayName_GSymbol", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g tab.
        /// </summary>
        public static string DisplayName_GTab {
            get {
                return ResourceManager.GetString("DisplayName_GTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g text box.
        /// </summary>
        public static string DisplayName_GTextBox {
            get {
                return ResourceManager.GetString("DisplayName_GTextBox", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g trend.
        /// </summary>
        public static string DisplayName_GTrend {
            get {
                return ResourceManager.GetString("DisplayName_GTrend", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g user object.
        /// </summary>
        public static string DisplayName_GUserObject {
            get {
                return ResourceManager.GetString("DisplayName_GUserObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name g view selected items.
        /// </summary>
        public static string DisplayName_GViewSelectedItems {
            get {
                return ResourceManager.GetString("DisplayName_GViewSelectedItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name header background.
        /// </summary>
        public static string DisplayName_HeaderBackground {
            get {
                return ResourceManager.GetString("DisplayName_HeaderBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name header font.
        /// </summary>
        public static string DisplayName_HeaderFont {
            get {
                return ResourceManager.GetString("DisplayName_HeaderFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name header foreground.
        /// </summary>
        public static string DisplayName_HeaderForeground {
            get {
                return ResourceManager.GetString("DisplayName_HeaderForeground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name header height.
        /// </summary>
        public static string DisplayName_HeaderHeight {
            get {
                return ResourceManager.GetString("DisplayName_HeaderHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name height.
        /// </summary>
        public static string DisplayName_Height {
            get {
                return ResourceManager.GetString("DisplayName_Height", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name hi.
        /// </summary>
        public static string DisplayName_Hi {
            get {
                return ResourceManager.GetString("DisplayName_Hi", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name highlight item.
        /// </summary>
        public static string DisplayName_HighlightItem {
            get {
                return ResourceManager.GetString("DisplayName_HighlightItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name hi hi.
        /// </summary>
        public static string DisplayName_HiHi {
            get {
                return ResourceManager.GetString("DisplayName_HiHi", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name history document.
        /// </summary>
        public static string DisplayName_HistoryDocument {
            get {
                return ResourceManager.GetString("DisplayName_HistoryDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name horizontal alignment.
        /// </summary>
        public static string DisplayName_HorizontalAlignment {
            get {
                return ResourceManager.GetString("DisplayName_HorizontalAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm ack time.
        /// </summary>
        public static string DisplayName_IAlarm_AckTime {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_AckTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm commentary.
        /// </summary>
        public static string DisplayName_IAlarm_Commentary {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_Commentary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm group.
        /// </summary>
        public static string DisplayName_IAlarm_Group {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_Group", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm return time.
        /// </summary>
        public static string DisplayName_IAlarm_ReturnTime {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_ReturnTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm start time.
        /// </summary>
        public static string DisplayName_IAlarm_StartTime {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_StartTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm tag description.
        /// </summary>
        public static string DisplayName_IAlarm_TagDescription {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_TagDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm tag name.
        /// </summary>
        public static string DisplayName_IAlarm_TagName {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_TagName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm tag value.
        /// </summary>
        public static string DisplayName_IAlarm_TagValue {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_TagValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i alarm type.
        /// </summary>
        public static string DisplayName_IAlarm_Type {
            get {
                return ResourceManager.GetString("DisplayName_IAlarm_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name include background.
        /// </summary>
        public static string DisplayName_IncludeBackground {
            get {
                return ResourceManager.GetString("DisplayName_IncludeBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name initial value.
        /// </summary>
        public static string DisplayName_InitialValue {
            get {
                return ResourceManager.GetString("DisplayName_InitialValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name input enabled.
        /// </summary>
        public static string DisplayName_InputEnabled {
            get {
                return ResourceManager.GetString("DisplayName_InputEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name instances.
        /// </summary>
        public static string DisplayName_Instances {
            get {
                return ResourceManager.GetString("DisplayName_Instances", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name is enabled.
        /// </summary>
        public static string DisplayName_IsEnabled {
            get {
                return ResourceManager.GetString("DisplayName_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name is three state.
        /// </summary>
        public static string DisplayName_IsThreeState {
            get {
                return ResourceManager.GetString("DisplayName_IsThreeState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name is viewer tag.
        /// </summary>
        public static string DisplayName_IsViewerTag {
            get {
                return ResourceManager.GetString("DisplayName_IsViewerTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name item list.
        /// </summary>
        public static string DisplayName_ItemList {
            get {
                return ResourceManager.GetString("DisplayName_ItemList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name i user event event time.
        /// </summary>
        public static string DisplayName_IUserEvent_EventTime {
            get {
                return ResourceManager.GetString("DisplayName_IUserEvent_EventTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name left.
        /// </summary>
        public static string DisplayName_Left {
            get {
                return ResourceManager.GetString("DisplayName_Left", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name legend background.
        /// </summary>
        public static string DisplayName_LegendBackground {
            get {
                return ResourceManager.GetString("DisplayName_LegendBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name legend border color.
        /// </summary>
        public static string DisplayName_LegendBorderColor {
            get {
                return ResourceManager.GetString("DisplayName_LegendBorderColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name legend format.
        /// </summary>
        public static string DisplayName_LegendFormat {
            get {
                return ResourceManager.GetString("DisplayName_LegendFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name legend size.
        /// </summary>
        public static string DisplayName_LegendSize {
            get {
                return ResourceManager.GetString("DisplayName_LegendSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name limit.
        /// </summary>
        public static string DisplayName_Limit {
            get {
                return ResourceManager.GetString("DisplayName_Limit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name line color.
        /// </summary>
        public static string DisplayName_LineColor {
            get {
                return ResourceManager.GetString("DisplayName_LineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name line style.
        /// </summary>
        public static string DisplayName_LineStyle {
            get {
                return ResourceManager.GetString("DisplayName_LineStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name lo.
        /// </summary>
        public static string DisplayName_Lo {
            get {
                return ResourceManager.GetString("DisplayName_Lo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name lo lo.
        /// </summary>
        public static string DisplayName_LoLo {
            get {
                return ResourceManager.GetString("DisplayName_LoLo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name machine learning document.
        /// </summary>
        public static string DisplayName_MachineLearningDocument {
            get {
                return ResourceManager.GetString("DisplayName_MachineLearningDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name max value.
        /// </summary>
        public static string DisplayName_MaxValue {
            get {
                return ResourceManager.GetString("DisplayName_MaxValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name menu config.
        /// </summary>
        public static string DisplayName_MenuConfig {
            get {
                return ResourceManager.GetString("DisplayName_MenuConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name message.
        /// </summary>
        public static string DisplayName_Message {
            get {
                return ResourceManager.GetString("DisplayName_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mg column width.
        /// </summary>
        public static string DisplayName_MG_ColumnWidth {
            get {
                return ResourceManager.GetString("DisplayName_MG_ColumnWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mg g font.
        /// </summary>
        public static string DisplayName_MG_GFont {
            get {
                return ResourceManager.GetString("DisplayName_MG_GFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mg input enable.
        /// </summary>
        public static string DisplayName_MG_InputEnable {
            get {
                return ResourceManager.GetString("DisplayName_MG_InputEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mg row height.
        /// </summary>
        public static string DisplayName_MG_RowHeight {
            get {
                return ResourceManager.GetString("DisplayName_MG_RowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mg show grid lines.
        /// </summary>
        public static string DisplayName_MG_ShowGridLines {
            get {
                return ResourceManager.GetString("DisplayName_MG_ShowGridLines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name min value.
        /// </summary>
        public static string DisplayName_MinValue {
            get {
                return ResourceManager.GetString("DisplayName_MinValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name momentary button.
        /// </summary>
        public static string DisplayName_MomentaryButton {
            get {
                return ResourceManager.GetString("DisplayName_MomentaryButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mouse down.
        /// </summary>
        public static string DisplayName_MouseDown {
            get {
                return ResourceManager.GetString("DisplayName_MouseDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name mouse over brush.
        /// </summary>
        public static string DisplayName_MouseOverBrush {
            get {
                return ResourceManager.GetString("DisplayName_MouseOverBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name multi tag viewer.
        /// </summary>
        public static string DisplayName_MultiTagViewer {
            get {
                return ResourceManager.GetString("DisplayName_MultiTagViewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name name.
        /// </summary>
        public static string DisplayName_Name {
            get {
                return ResourceManager.GetString("DisplayName_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name not pressed.
        /// </summary>
        public static string DisplayName_NotPressed {
            get {
                return ResourceManager.GetString("DisplayName_NotPressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name number of columns.
        /// </summary>
        public static string DisplayName_NumberOfColumns {
            get {
                return ResourceManager.GetString("DisplayName_NumberOfColumns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name number of decimals.
        /// </summary>
        public static string DisplayName_NumberOfDecimals {
            get {
                return ResourceManager.GetString("DisplayName_NumberOfDecimals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name number of rows.
        /// </summary>
        public static string DisplayName_NumberOfRows {
            get {
                return ResourceManager.GetString("DisplayName_NumberOfRows", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name object tags.
        /// </summary>
        public static string DisplayName_ObjectTags {
            get {
                return ResourceManager.GetString("DisplayName_ObjectTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name on close.
        /// </summary>
        public static string DisplayName_OnClose {
            get {
                return ResourceManager.GetString("DisplayName_OnClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name on open.
        /// </summary>
        public static string DisplayName_OnOpen {
            get {
                return ResourceManager.GetString("DisplayName_OnOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name on while.
        /// </summary>
        public static string DisplayName_OnWhile {
            get {
                return ResourceManager.GetString("DisplayName_OnWhile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name opc access.
        /// </summary>
        public static string DisplayName_OpcAccess {
            get {
                return ResourceManager.GetString("DisplayName_OpcAccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name opchda document.
        /// </summary>
        public static string DisplayName_OPCHDADocument {
            get {
                return ResourceManager.GetString("DisplayName_OPCHDADocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name options.
        /// </summary>
        public static string DisplayName_Options {
            get {
                return ResourceManager.GetString("DisplayName_Options", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name order.
        /// </summary>
        public static string DisplayName_Order {
            get {
                return ResourceManager.GetString("DisplayName_Order", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name orientation.
        /// </summary>
        public static string DisplayName_Orientation {
            get {
                return ResourceManager.GetString("DisplayName_Orientation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name parent template.
        /// </summary>
        public static string DisplayName_ParentTemplate {
            get {
                return ResourceManager.GetString("DisplayName_ParentTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name pena.
        /// </summary>
        public static string DisplayName_Pena {
            get {
                return ResourceManager.GetString("DisplayName_Pena", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name phi function lib document.
        /// </summary>
        public static string DisplayName_PHIFunctionLibDocument {
            get {
                return ResourceManager.GetString("DisplayName_PHIFunctionLibDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name plot area brush.
        /// </summary>
        public static string DisplayName_PlotAreaBrush {
            get {
                return ResourceManager.GetString("DisplayName_PlotAreaBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name port.
        /// </summary>
        public static string DisplayName_Port {
            get {
                return ResourceManager.GetString("DisplayName_Port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name pre cached list.
        /// </summary>
        public static string DisplayName_PreCachedList {
            get {
                return ResourceManager.GetString("DisplayName_PreCachedList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name pressed.
        /// </summary>
        public static string DisplayName_Pressed {
            get {
                return ResourceManager.GetString("DisplayName_Pressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name pressed border thickness.
        /// </summary>
        public static string DisplayName_PressedBorderThickness {
            get {
                return ResourceManager.GetString("DisplayName_PressedBorderThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name pressed brush.
        /// </summary>
        public static string DisplayName_PressedBrush {
            get {
                return ResourceManager.GetString("DisplayName_PressedBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name priority.
        /// </summary>
        public static string DisplayName_Priority {
            get {
                return ResourceManager.GetString("DisplayName_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name rbs database prefix.
        /// </summary>
        public static string DisplayName_Rbs_DatabasePrefix {
            get {
                return ResourceManager.GetString("DisplayName_Rbs_DatabasePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name rbs priority.
        /// </summary>
        public static string DisplayName_Rbs_Priority {
            get {
                return ResourceManager.GetString("DisplayName_Rbs_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name rbs trigger.
        /// </summary>
        public static string DisplayName_Rbs_Trigger {
            get {
                return ResourceManager.GetString("DisplayName_Rbs_Trigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name recipe document.
        /// </summary>
        public static string DisplayName_RecipeDocument {
            get {
                return ResourceManager.GetString("DisplayName_RecipeDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name refresh time.
        /// </summary>
        public static string DisplayName_RefreshTime {
            get {
                return ResourceManager.GetString("DisplayName_RefreshTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name relative to.
        /// </summary>
        public static string DisplayName_RelativeTo {
            get {
                return ResourceManager.GetString("DisplayName_RelativeTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name report document.
        /// </summary>
        public static string DisplayName_ReportDocument {
            get {
                return ResourceManager.GetString("DisplayName_ReportDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name resize mode.
        /// </summary>
        public static string DisplayName_ResizeMode {
            get {
                return ResourceManager.GetString("DisplayName_ResizeMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name retentive value.
        /// </summary>
        public static string DisplayName_RetentiveValue {
            get {
                return ResourceManager.GetString("DisplayName_RetentiveValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name returned unack brush.
        /// </summary>
        public static string DisplayName_ReturnedUnackBrush {
            get {
                return ResourceManager.GetString("DisplayName_ReturnedUnackBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name right.
        /// </summary>
        public static string DisplayName_Right {
            get {
                return ResourceManager.GetString("DisplayName_Right", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name row color.
        /// </summary>
        public static string DisplayName_rowColor {
            get {
                return ResourceManager.GetString("DisplayName_rowColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name row header bgd.
        /// </summary>
        public static string DisplayName_RowHeaderBgd {
            get {
                return ResourceManager.GetString("DisplayName_RowHeaderBgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name row header fgd.
        /// </summary>
        public static string DisplayName_RowHeaderFgd {
            get {
                return ResourceManager.GetString("DisplayName_RowHeaderFgd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name row height.
        /// </summary>
        public static string DisplayName_RowHeight {
            get {
                return ResourceManager.GetString("DisplayName_RowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name row index.
        /// </summary>
        public static string DisplayName_RowIndex {
            get {
                return ResourceManager.GetString("DisplayName_RowIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name rule based system.
        /// </summary>
        public static string DisplayName_RuleBasedSystem {
            get {
                return ResourceManager.GetString("DisplayName_RuleBasedSystem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name run on tag changed script on beggining.
        /// </summary>
        public static string DisplayName_RunOnTagChangedScriptOnBeggining {
            get {
                return ResourceManager.GetString("DisplayName_RunOnTagChangedScriptOnBeggining", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name save type.
        /// </summary>
        public static string DisplayName_SaveType {
            get {
                return ResourceManager.GetString("DisplayName_SaveType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name screen tags.
        /// </summary>
        public static string DisplayName_ScreenTags {
            get {
                return ResourceManager.GetString("DisplayName_ScreenTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected brush.
        /// </summary>
        public static string DisplayName_SelectedBrush {
            get {
                return ResourceManager.GetString("DisplayName_SelectedBrush", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected grid index.
        /// </summary>
        public static string DisplayName_SelectedGridIndex {
            get {
                return ResourceManager.GetString("DisplayName_SelectedGridIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected index.
        /// </summary>
        public static string DisplayName_SelectedIndex {
            get {
                return ResourceManager.GetString("DisplayName_SelectedIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected line color.
        /// </summary>
        public static string DisplayName_SelectedLineColor {
            get {
                return ResourceManager.GetString("DisplayName_SelectedLineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected member.
        /// </summary>
        public static string DisplayName_SelectedMember {
            get {
                return ResourceManager.GetString("DisplayName_SelectedMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selectedrow color.
        /// </summary>
        public static string DisplayName_SelectedrowColor {
            get {
                return ResourceManager.GetString("DisplayName_SelectedrowColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected tab header background.
        /// </summary>
        public static string DisplayName_SelectedTabHeaderBackground {
            get {
                return ResourceManager.GetString("DisplayName_SelectedTabHeaderBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected text.
        /// </summary>
        public static string DisplayName_SelectedText {
            get {
                return ResourceManager.GetString("DisplayName_SelectedText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selected value.
        /// </summary>
        public static string DisplayName_SelectedValue {
            get {
                return ResourceManager.GetString("DisplayName_SelectedValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name selection changed.
        /// </summary>
        public static string DisplayName_SelectionChanged {
            get {
                return ResourceManager.GetString("DisplayName_SelectionChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name self close.
        /// </summary>
        public static string DisplayName_SelfClose {
            get {
                return ResourceManager.GetString("DisplayName_SelfClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name service.
        /// </summary>
        public static string DisplayName_Service {
            get {
                return ResourceManager.GetString("DisplayName_Service", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name set point.
        /// </summary>
        public static string DisplayName_SetPoint {
            get {
                return ResourceManager.GetString("DisplayName_SetPoint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name set tags.
        /// </summary>
        public static string DisplayName_SetTags {
            get {
                return ResourceManager.GetString("DisplayName_SetTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name show grid lines.
        /// </summary>
        public static string DisplayName_ShowGridLines {
            get {
                return ResourceManager.GetString("DisplayName_ShowGridLines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name show header.
        /// </summary>
        public static string DisplayName_ShowHeader {
            get {
                return ResourceManager.GetString("DisplayName_ShowHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name show header buttons.
        /// </summary>
        public static string DisplayName_ShowHeaderButtons {
            get {
                return ResourceManager.GetString("DisplayName_ShowHeaderButtons", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name show in task bar.
        /// </summary>
        public static string DisplayName_ShowInTaskBar {
            get {
                return ResourceManager.GetString("DisplayName_ShowInTaskBar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name simulation.
        /// </summary>
        public static string DisplayName_Simulation {
            get {
                return ResourceManager.GetString("DisplayName_Simulation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name single window.
        /// </summary>
        public static string DisplayName_SingleWindow {
            get {
                return ResourceManager.GetString("DisplayName_SingleWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name size.
        /// </summary>
        public static string DisplayName_Size {
            get {
                return ResourceManager.GetString("DisplayName_Size", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name smart config.
        /// </summary>
        public static string DisplayName_SmartConfig {
            get {
                return ResourceManager.GetString("DisplayName_SmartConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name space between cells.
        /// </summary>
        public static string DisplayName_SpaceBetweenCells {
            get {
                return ResourceManager.GetString("DisplayName_SpaceBetweenCells", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name spacing.
        /// </summary>
        public static string DisplayName_Spacing {
            get {
                return ResourceManager.GetString("DisplayName_Spacing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name src file.
        /// </summary>
        public static string DisplayName_SrcFile {
            get {
                return ResourceManager.GetString("DisplayName_SrcFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name sreen tags picker.
        /// </summary>
        public static string DisplayName_SreenTagsPicker {
            get {
                return ResourceManager.GetString("DisplayName_SreenTagsPicker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name start maximized.
        /// </summary>
        public static string DisplayName_StartMaximized {
            get {
                return ResourceManager.GetString("DisplayName_StartMaximized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name stretch.
        /// </summary>
        public static string DisplayName_Stretch {
            get {
                return ResourceManager.GetString("DisplayName_Stretch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name tab config.
        /// </summary>
        public static string DisplayName_TabConfig {
            get {
                return ResourceManager.GetString("DisplayName_TabConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name table alignment.
        /// </summary>
        public static string DisplayName_TableAlignment {
            get {
                return ResourceManager.GetString("DisplayName_TableAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name tag.
        /// </summary>
        public static string DisplayName_Tag {
            get {
                return ResourceManager.GetString("DisplayName_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name tag config.
        /// </summary>
        public static string DisplayName_TagConfig {
            get {
                return ResourceManager.GetString("DisplayName_TagConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name tag name.
        /// </summary>
        public static string DisplayName_TagName {
            get {
                return ResourceManager.GetString("DisplayName_TagName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name tags group document.
        /// </summary>
        public static string DisplayName_TagsGroupDocument {
            get {
                return ResourceManager.GetString("DisplayName_TagsGroupDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name t document.
        /// </summary>
        public static string DisplayName_TDocument {
            get {
                return ResourceManager.GetString("DisplayName_TDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name text.
        /// </summary>
        public static string DisplayName_Text {
            get {
                return ResourceManager.GetString("DisplayName_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name text wrapping.
        /// </summary>
        public static string DisplayName_TextWrapping {
            get {
                return ResourceManager.GetString("DisplayName_TextWrapping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name thickness.
        /// </summary>
        public static string DisplayName_Thickness {
            get {
                return ResourceManager.GetString("DisplayName_Thickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name t horizontal scroll.
        /// </summary>
        public static string DisplayName_THorizontalScroll {
            get {
                return ResourceManager.GetString("DisplayName_THorizontalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name time.
        /// </summary>
        public static string DisplayName_Time {
            get {
                return ResourceManager.GetString("DisplayName_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name time to level up.
        /// </summary>
        public static string DisplayName_TimeToLevelUp {
            get {
                return ResourceManager.GetString("DisplayName_TimeToLevelUp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name title.
        /// </summary>
        public static string DisplayName_Title {
            get {
                return ResourceManager.GetString("DisplayName_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name title format.
        /// </summary>
        public static string DisplayName_TitleFormat {
            get {
                return ResourceManager.GetString("DisplayName_TitleFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name title horizontal alignment.
        /// </summary>
        public static string DisplayName_TitleHorizontalAlignment {
            get {
                return ResourceManager.GetString("DisplayName_TitleHorizontalAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name toggle button.
        /// </summary>
        public static string DisplayName_ToggleButton {
            get {
                return ResourceManager.GetString("DisplayName_ToggleButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name toogle tag.
        /// </summary>
        public static string DisplayName_ToogleTag {
            get {
                return ResourceManager.GetString("DisplayName_ToogleTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name top.
        /// </summary>
        public static string DisplayName_Top {
            get {
                return ResourceManager.GetString("DisplayName_Top", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name trend definitions.
        /// </summary>
        public static string DisplayName_TrendDefinitions {
            get {
                return ResourceManager.GetString("DisplayName_TrendDefinitions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name trend shown settings.
        /// </summary>
        public static string DisplayName_TrendShownSettings {
            get {
                return ResourceManager.GetString("DisplayName_TrendShownSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name tun document.
        /// </summary>
        public static string DisplayName_TunDocument {
            get {
                return ResourceManager.GetString("DisplayName_TunDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name t vertical scroll.
        /// </summary>
        public static string DisplayName_TVerticalScroll {
            get {
                return ResourceManager.GetString("DisplayName_TVerticalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name type.
        /// </summary>
        public static string DisplayName_Type {
            get {
                return ResourceManager.GetString("DisplayName_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name type filter.
        /// </summary>
        public static string DisplayName_TypeFilter {
            get {
                return ResourceManager.GetString("DisplayName_TypeFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name url.
        /// </summary>
        public static string DisplayName_Url {
            get {
                return ResourceManager.GetString("DisplayName_Url", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name user object.
        /// </summary>
        public static string DisplayName_UserObject {
            get {
                return ResourceManager.GetString("DisplayName_UserObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name value on bad quality.
        /// </summary>
        public static string DisplayName_ValueOnBadQuality {
            get {
                return ResourceManager.GetString("DisplayName_ValueOnBadQuality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name variance.
        /// </summary>
        public static string DisplayName_Variance {
            get {
                return ResourceManager.GetString("DisplayName_Variance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name vertical alignment.
        /// </summary>
        public static string DisplayName_VerticalAlignment {
            get {
                return ResourceManager.GetString("DisplayName_VerticalAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name vxl document.
        /// </summary>
        public static string DisplayName_VXLDocument {
            get {
                return ResourceManager.GetString("DisplayName_VXLDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name watch dog.
        /// </summary>
        public static string DisplayName_WatchDog {
            get {
                return ResourceManager.GetString("DisplayName_WatchDog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name width.
        /// </summary>
        public static string DisplayName_Width {
            get {
                return ResourceManager.GetString("DisplayName_Width", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name window location.
        /// </summary>
        public static string DisplayName_WindowLocation {
            get {
                return ResourceManager.GetString("DisplayName_WindowLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name window location setting.
        /// </summary>
        public static string DisplayName_WindowLocationSetting {
            get {
                return ResourceManager.GetString("DisplayName_WindowLocationSetting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name window size.
        /// </summary>
        public static string DisplayName_WindowSize {
            get {
                return ResourceManager.GetString("DisplayName_WindowSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name window style.
        /// </summary>
        public static string DisplayName_WindowStyle {
            get {
                return ResourceManager.GetString("DisplayName_WindowStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name x 1.
        /// </summary>
        public static string DisplayName_X1 {
            get {
                return ResourceManager.GetString("DisplayName_X1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name x 2.
        /// </summary>
        public static string DisplayName_X2 {
            get {
                return ResourceManager.GetString("DisplayName_X2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name y 1.
        /// </summary>
        public static string DisplayName_Y1 {
            get {
                return ResourceManager.GetString("DisplayName_Y1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name y 2.
        /// </summary>
        public static string DisplayName_Y2 {
            get {
                return ResourceManager.GetString("DisplayName_Y2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display tag angle.
        /// </summary>
        public static string DisplayTag_Angle {
            get {
                return ResourceManager.GetString("DisplayTag_Angle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Divide by zero.
        /// </summary>
        public static string DivideByZero {
            get {
                return ResourceManager.GetString("DivideByZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Div rem invalid values.
        /// </summary>
        public static string DivRem_InvalidValues {
            get {
                return ResourceManager.GetString("DivRem_InvalidValues", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dock clear description.
        /// </summary>
        public static string DockClearDescription {
            get {
                return ResourceManager.GetString("DockClearDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dock paused.
        /// </summary>
        public static string DockPaused {
            get {
                return ResourceManager.GetString("DockPaused", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document.
        /// </summary>
        public static string Document_ {
            get {
                return ResourceManager.GetString("Document_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document save same name.
        /// </summary>
        public static string Document_SaveSameName {
            get {
                return ResourceManager.GetString("Document_SaveSameName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dorva rex create error different channel: {0}, {1}.
        /// </summary>
        public static string DorvaRex_Create_Error_DifferentChannel {
            get {
                return ResourceManager.GetString("DorvaRex_Create_Error_DifferentChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dorva rex set driver headers error channel not found: {0}, {1}.
        /// </summary>
        public static string DorvaRex_SetDriverHeaders_Error_ChannelNotFound {
            get {
                return ResourceManager.GetString("DorvaRex_SetDriverHeaders_Error_ChannelNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dot numerics different sizes: {0}.
        /// </summary>
        public static string DotNumerics_DifferentSizes {
            get {
                return ResourceManager.GetString("DotNumerics_DifferentSizes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Double validation rules invalid double: {0}.
        /// </summary>
        public static string DoubleValidationRules_InvalidDouble {
            get {
                return ResourceManager.GetString("DoubleValidationRules_InvalidDouble", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver configuration.
        /// </summary>
        public static string Driver_Configuration {
            get {
                return ResourceManager.GetString("Driver_Configuration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver div invalid param: {0}, {1}.
        /// </summary>
        public static string Driver_Div_InvalidParam {
            get {
                return ResourceManager.GetString("Driver_Div_InvalidParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver div invalid param 0: {0}.
        /// </summary>
        public static string Driver_Div_InvalidParam_0 {
            get {
                return ResourceManager.GetString("Driver_Div_InvalidParam_0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver new worksheet default name.
        /// </summary>
        public static string Driver_NewWorksheet_DefaultName {
            get {
                return ResourceManager.GetString("Driver_NewWorksheet_DefaultName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver old version: {0}.
        /// </summary>
        public static string Driver_OldVersion {
            get {
                return ResourceManager.GetString("Driver_OldVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver read error writing: {0}.
        /// </summary>
        public static string Driver_Read_Error_Writing {
            get {
                return ResourceManager.GetString("Driver_Read_Error_Writing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver read subscription.
        /// </summary>
        public static string Driver_ReadSubscription {
            get {
                return ResourceManager.GetString("Driver_ReadSubscription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver as device migration error: {0}.
        /// </summary>
        public static string DriverAsDevice_Migration_Error {
            get {
                return ResourceManager.GetString("DriverAsDevice_Migration_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver editor name.
        /// </summary>
        public static string DriverEditor_Name {
            get {
                return ResourceManager.GetString("DriverEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver editor pasting items progress caption.
        /// </summary>
        public static string DriverEditor_PastingItems_Progress_Caption {
            get {
                return ResourceManager.GetString("DriverEditor_PastingItems_Progress_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver editor pasting items progress message: {0}, {1}.
        /// </summary>
        public static string DriverEditor_PastingItems_Progress_Message {
            get {
                return ResourceManager.GetString("DriverEditor_PastingItems_Progress_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll connect error: {0}, {1}.
        /// </summary>
        public static string DriverExternDll_Connect_Error {
            get {
                return ResourceManager.GetString("DriverExternDll_Connect_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll connected: {0}.
        /// </summary>
        public static string DriverExternDll_Connected {
            get {
                return ResourceManager.GetString("DriverExternDll_Connected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll disconnect error: {0}, {1}.
        /// </summary>
        public static string DriverExternDll_Disconnect_Error {
            get {
                return ResourceManager.GetString("DriverExternDll_Disconnect_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll disconnected: {0}.
        /// </summary>
        public static string DriverExternDll_Disconnected {
            get {
                return ResourceManager.GetString("DriverExternDll_Disconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll read finish error.
        /// </summary>
        public static string DriverExternDll_ReadFinish_Error {
            get {
                return ResourceManager.GetString("DriverExternDll_ReadFinish_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll read finished: {0}, {1}.
        /// </summary>
        public static string DriverExternDll_ReadFinished {
            get {
                return ResourceManager.GetString("DriverExternDll_ReadFinished", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll write: {0}, {1}, {2}.
        /// </summary>
        public static string DriverExternDll_Write {
            get {
                return ResourceManager.GetString("DriverExternDll_Write", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll write finish error.
        /// </summary>
        public static string DriverExternDll_WriteFinish_Error {
            get {
                return ResourceManager.GetString("DriverExternDll_WriteFinish_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver extern dll write finished: {0}, {1}.
        /// </summary>
        public static string DriverExternDll_WriteFinished {
            get {
                return ResourceManager.GetString("DriverExternDll_WriteFinished", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver modbus address validation rules cannot be empty.
        /// </summary>
        public static string DriverModbusAddressValidationRules_CannotBeEmpty {
            get {
                return ResourceManager.GetString("DriverModbusAddressValidationRules_CannotBeEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver modbus address validation rules u short.
        /// </summary>
        public static string DriverModbusAddressValidationRules_UShort {
            get {
                return ResourceManager.GetString("DriverModbusAddressValidationRules_UShort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver modbus address validation rules wrong.
        /// </summary>
        public static string DriverModbusAddressValidationRules_Wrong {
            get {
                return ResourceManager.GetString("DriverModbusAddressValidationRules_Wrong", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver modbus address validation rules zero.
        /// </summary>
        public static string DriverModbusAddressValidationRules_Zero {
            get {
                return ResourceManager.GetString("DriverModbusAddressValidationRules_Zero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver structure config add error.
        /// </summary>
        public static string DriverStructureConfig_Add_Error {
            get {
                return ResourceManager.GetString("DriverStructureConfig_Add_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver structure config change type question.
        /// </summary>
        public static string DriverStructureConfig_ChangeType_Question {
            get {
                return ResourceManager.GetString("DriverStructureConfig_ChangeType_Question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver tag config twice: {0}.
        /// </summary>
        public static string DriverTagConfigTwice {
            get {
                return ResourceManager.GetString("DriverTagConfigTwice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Driver view tag has been removed: {0}, {1}.
        /// </summary>
        public static string DriverView_TagHasBeenRemoved {
            get {
                return ResourceManager.GetString("DriverView_TagHasBeenRemoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drop node close documents.
        /// </summary>
        public static string DropNode_CloseDocuments {
            get {
                return ResourceManager.GetString("DropNode_CloseDocuments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drop node is dirty: {0}, {1}.
        /// </summary>
        public static string DropNode_IsDirty {
            get {
                return ResourceManager.GetString("DropNode_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drop node unable to save document.
        /// </summary>
        public static string DropNode_UnableToSaveDocument {
            get {
                return ResourceManager.GetString("DropNode_UnableToSaveDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Duplicate name: {0}.
        /// </summary>
        public static string Duplicate_Name {
            get {
                return ResourceManager.GetString("Duplicate_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dynamic col error.
        /// </summary>
        public static string DynamicColError {
            get {
                return ResourceManager.GetString("DynamicColError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dynamic vector remove error.
        /// </summary>
        public static string DynamicVectorRemoveError {
            get {
                return ResourceManager.GetString("DynamicVectorRemoveError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Editor data types.
        /// </summary>
        public static string Editor_DataTypes {
            get {
                return ResourceManager.GetString("Editor_DataTypes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Editor graphics.
        /// </summary>
        public static string Editor_Graphics {
            get {
                return ResourceManager.GetString("Editor_Graphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Editor relative path different driver.
        /// </summary>
        public static string Editor_RelativePathDifferentDriver {
            get {
                return ResourceManager.GetString("Editor_RelativePathDifferentDriver", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Educational license.
        /// </summary>
        public static string EducationalLicense {
            get {
                return ResourceManager.GetString("EducationalLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email confirm delete.
        /// </summary>
        public static string Email_ConfirmDelete {
            get {
                return ResourceManager.GetString("Email_ConfirmDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email email info.
        /// </summary>
        public static string Email_EmailInfo {
            get {
                return ResourceManager.GetString("Email_EmailInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email error alias.
        /// </summary>
        public static string Email_Error_Alias {
            get {
                return ResourceManager.GetString("Email_Error_Alias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email error email.
        /// </summary>
        public static string Email_Error_Email {
            get {
                return ResourceManager.GetString("Email_Error_Email", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email error smtp port.
        /// </summary>
        public static string Email_Error_SmtpPort {
            get {
                return ResourceManager.GetString("Email_Error_SmtpPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email whatsapp info.
        /// </summary>
        public static string Email_WhatsappInfo {
            get {
                return ResourceManager.GetString("Email_WhatsappInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End compound do exception.
        /// </summary>
        public static string EndCompoundDo_Exception {
            get {
                return ResourceManager.GetString("EndCompoundDo_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Engineering number of tags cant create more tags.
        /// </summary>
        public static string EngineeringNumberOfTags_CantCreateMoreTags {
            get {
                return ResourceManager.GetString("EngineeringNumberOfTags_CantCreateMoreTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enumeration is enabled.
        /// </summary>
        public static string Enumeration_IsEnabled {
            get {
                return ResourceManager.GetString("Enumeration_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error dw ip or port.
        /// </summary>
        public static string Error_DW_IpOrPort {
            get {
                return ResourceManager.GetString("Error_DW_IpOrPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error dw ip or port title.
        /// </summary>
        public static string Error_DW_IpOrPort_Title {
            get {
                return ResourceManager.GetString("Error_DW_IpOrPort_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error hash doesnt match dlg change eng pass msg.
        /// </summary>
        public static string Error_HashDoesntMatch_DlgChangeEngPassMsg {
            get {
                return ResourceManager.GetString("Error_HashDoesntMatch_DlgChangeEngPassMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error hash doesnt match dlg msg.
        /// </summary>
        public static string Error_HashDoesntMatch_DlgMsg {
            get {
                return ResourceManager.GetString("Error_HashDoesntMatch_DlgMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error hash doesnt match dlg title.
        /// </summary>
        public static string Error_HashDoesntMatch_DlgTitle {
            get {
                return ResourceManager.GetString("Error_HashDoesntMatch_DlgTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error initial value out of range: {0}, {1}.
        /// </summary>
        public static string Error_InitialValueOutOfRange {
            get {
                return ResourceManager.GetString("Error_InitialValueOutOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error max value less than initial value: {0}.
        /// </summary>
        public static string Error_MaxValueLessThanInitialValue {
            get {
                return ResourceManager.GetString("Error_MaxValueLessThanInitialValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error max value less than min value: {0}.
        /// </summary>
        public static string Error_MaxValueLessThanMinValue {
            get {
                return ResourceManager.GetString("Error_MaxValueLessThanMinValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error min value greater than initial value: {0}.
        /// </summary>
        public static string Error_MinValueGreaterThanInitialValue {
            get {
                return ResourceManager.GetString("Error_MinValueGreaterThanInitialValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error min value greater than max value: {0}.
        /// </summary>
        public static string Error_MinValueGreaterThanMaxValue {
            get {
                return ResourceManager.GetString("Error_MinValueGreaterThanMaxValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error not specified.
        /// </summary>
        public static string Error_NotSpecified {
            get {
                return ResourceManager.GetString("Error_NotSpecified", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error object not found: {0}.
        /// </summary>
        public static string Error_ObjectNotFound {
            get {
                return ResourceManager.GetString("Error_ObjectNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error open document.
        /// </summary>
        public static string Error_Open_Document {
            get {
                return ResourceManager.GetString("Error_Open_Document", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error open document restore backup: {0}.
        /// </summary>
        public static string Error_Open_Document_Restore_Backup {
            get {
                return ResourceManager.GetString("Error_Open_Document_Restore_Backup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error value less than min value: {0}.
        /// </summary>
        public static string Error_ValueLessThanMinValue {
            get {
                return ResourceManager.GetString("Error_ValueLessThanMinValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error empty name.
        /// </summary>
        public static string ErrorEmptyName {
            get {
                return ResourceManager.GetString("ErrorEmptyName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error html process: {0}.
        /// </summary>
        public static string ErrorHTMLProcess {
            get {
                return ResourceManager.GetString("ErrorHTMLProcess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error save list mtv.
        /// </summary>
        public static string ErrorSaveListMTV {
            get {
                return ResourceManager.GetString("ErrorSaveListMTV", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error tag.
        /// </summary>
        public static string ErrorTag {
            get {
                return ResourceManager.GetString("ErrorTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to E sign.
        /// </summary>
        public static string ESign {
            get {
                return ResourceManager.GetString("ESign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to E sign failed.
        /// </summary>
        public static string ESignFailed {
            get {
                return ResourceManager.GetString("ESignFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event daily.
        /// </summary>
        public static string Event_Daily {
            get {
                return ResourceManager.GetString("Event_Daily", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event days colon.
        /// </summary>
        public static string Event_DaysColon {
            get {
                return ResourceManager.GetString("Event_DaysColon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event monthly.
        /// </summary>
        public static string Event_Monthly {
            get {
                return ResourceManager.GetString("Event_Monthly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event no database item: {0}.
        /// </summary>
        public static string Event_NoDatabaseItem {
            get {
                return ResourceManager.GetString("Event_NoDatabaseItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event on.
        /// </summary>
        public static string Event_On {
            get {
                return ResourceManager.GetString("Event_On", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event weekly.
        /// </summary>
        public static string Event_Weekly {
            get {
                return ResourceManager.GetString("Event_Weekly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Events select one.
        /// </summary>
        public static string Events_SelectOne {
            get {
                return ResourceManager.GetString("Events_SelectOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Events editor name.
        /// </summary>
        public static string EventsEditor_Name {
            get {
                return ResourceManager.GetString("EventsEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Events manager debug log database: {0}, {1}, {2}.
        /// </summary>
        public static string EventsManager_DebugLog_Database {
            get {
                return ResourceManager.GetString("EventsManager_DebugLog_Database", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Events manager debug log database error: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string EventsManager_DebugLog_Database_Error {
            get {
                return ResourceManager.GetString("EventsManager_DebugLog_Database_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Events manager debug log disk: {0}, {1}, {2}.
        /// </summary>
        public static string EventsManager_DebugLog_Disk {
            get {
                return ResourceManager.GetString("EventsManager_DebugLog_Disk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Execution failed.
        /// </summary>
        public static string ExecutionFailed {
            get {
                return ResourceManager.GetString("ExecutionFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expired password.
        /// </summary>
        public static string Expired_Password {
            get {
                return ResourceManager.GetString("Expired_Password", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export message: {0}.
        /// </summary>
        public static string Export_Message {
            get {
                return ResourceManager.GetString("Export_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export function library replace message: {0}.
        /// </summary>
        public static string ExportFunctionLibrary_Replace_Message {
            get {
                return ResourceManager.GetString("ExportFunctionLibrary_Replace_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export function library replace title.
        /// </summary>
        public static string ExportFunctionLibrary_Replace_Title {
            get {
                return ResourceManager.GetString("ExportFunctionLibrary_Replace_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export function library success message.
        /// </summary>
        public static string ExportFunctionLibrary_Success_Message {
            get {
                return ResourceManager.GetString("ExportFunctionLibrary_Success_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export function library success title.
        /// </summary>
        public static string ExportFunctionLibrary_Success_Title {
            get {
                return ResourceManager.GetString("ExportFunctionLibrary_Success_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export tags by timestamp exception: {0}.
        /// </summary>
        public static string ExportTagsByTimestamp_Exception {
            get {
                return ResourceManager.GetString("ExportTagsByTimestamp_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export tags by timestamp wrong parameter: {0}.
        /// </summary>
        public static string ExportTagsByTimestamp_WrongParameter {
            get {
                return ResourceManager.GetString("ExportTagsByTimestamp_WrongParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export user objects document extension.
        /// </summary>
        public static string ExportUserObjects_DocumentExtension {
            get {
                return ResourceManager.GetString("ExportUserObjects_DocumentExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression.
        /// </summary>
        public static string Expression {
            get {
                return ResourceManager.GetString("Expression", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression or double error: {0}.
        /// </summary>
        public static string Expression_or_double_error {
            get {
                return ResourceManager.GetString("Expression_or_double_error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression array size invalid: {0}, {1}.
        /// </summary>
        public static string ExpressionArraySizeInvalid {
            get {
                return ResourceManager.GetString("ExpressionArraySizeInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression integer size invalid.
        /// </summary>
        public static string ExpressionIntegerSizeInvalid {
            get {
                return ResourceManager.GetString("ExpressionIntegerSizeInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression size invalid: {0}.
        /// </summary>
        public static string ExpressionSizeInvalid {
            get {
                return ResourceManager.GetString("ExpressionSizeInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression syntax error.
        /// </summary>
        public static string ExpressionSyntaxError {
            get {
                return ResourceManager.GetString("ExpressionSyntaxError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to False is enabled.
        /// </summary>
        public static string False_IsEnabled {
            get {
                return ResourceManager.GetString("False_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File not found: {0}.
        /// </summary>
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File save error.
        /// </summary>
        public static string FileSaveError {
            get {
                return ResourceManager.GetString("FileSaveError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File save successfully.
        /// </summary>
        public static string FileSaveSuccessfully {
            get {
                return ResourceManager.GetString("FileSaveSuccessfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File service error write: {0}, {1}.
        /// </summary>
        public static string FileService_ErrorWrite {
            get {
                return ResourceManager.GetString("FileService_ErrorWrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filewithoutextension.
        /// </summary>
        public static string Filewithoutextension {
            get {
                return ResourceManager.GetString("Filewithoutextension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter json.
        /// </summary>
        public static string Filter_Json {
            get {
                return ResourceManager.GetString("Filter_Json", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter text.
        /// </summary>
        public static string FilterText {
            get {
                return ResourceManager.GetString("FilterText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flip both.
        /// </summary>
        public static string Flip_Both {
            get {
                return ResourceManager.GetString("Flip_Both", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flip horizontal.
        /// </summary>
        public static string Flip_Horizontal {
            get {
                return ResourceManager.GetString("Flip_Horizontal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flip none.
        /// </summary>
        public static string Flip_None {
            get {
                return ResourceManager.GetString("Flip_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flip vertical.
        /// </summary>
        public static string Flip_Vertical {
            get {
                return ResourceManager.GetString("Flip_Vertical", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Freeze is enabled.
        /// </summary>
        public static string Freeze_IsEnabled {
            get {
                return ResourceManager.GetString("Freeze_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Freeze alarm header dead band.
        /// </summary>
        public static string FreezeAlarm_Header_DeadBand {
            get {
                return ResourceManager.GetString("FreezeAlarm_Header_DeadBand", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Freeze watch dog alarm header enable.
        /// </summary>
        public static string FreezeWatchDogAlarm_Header_Enable {
            get {
                return ResourceManager.GetString("FreezeWatchDogAlarm_Header_Enable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Freeze watch dog alarm header time.
        /// </summary>
        public static string FreezeWatchDogAlarm_Header_Time {
            get {
                return ResourceManager.GetString("FreezeWatchDogAlarm_Header_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Func library compiler error: {0}, {1}.
        /// </summary>
        public static string FuncLibrary_CompilerError {
            get {
                return ResourceManager.GetString("FuncLibrary_CompilerError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Functin library end region expected.
        /// </summary>
        public static string FunctinLibrary_EndRegionExpected {
            get {
                return ResourceManager.GetString("FunctinLibrary_EndRegionExpected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Functin library end region unexpected.
        /// </summary>
        public static string FunctinLibrary_EndRegionUnexpected {
            get {
                return ResourceManager.GetString("FunctinLibrary_EndRegionUnexpected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library error: {0}.
        /// </summary>
        public static string FunctionLibrary_Error {
            get {
                return ResourceManager.GetString("FunctionLibrary_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library error null document.
        /// </summary>
        public static string FunctionLibrary_Error_NullDocument {
            get {
                return ResourceManager.GetString("FunctionLibrary_Error_NullDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library import document already exist: {0}.
        /// </summary>
        public static string FunctionLibrary_Import_DocumentAlreadyExist {
            get {
                return ResourceManager.GetString("FunctionLibrary_Import_DocumentAlreadyExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library method error: {0}, {1}.
        /// </summary>
        public static string FunctionLibrary_MethodError {
            get {
                return ResourceManager.GetString("FunctionLibrary_MethodError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library parameters error: {0}, {1}.
        /// </summary>
        public static string FunctionLibrary_ParametersError {
            get {
                return ResourceManager.GetString("FunctionLibrary_ParametersError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library editor name.
        /// </summary>
        public static string FunctionLibraryEditor_Name {
            get {
                return ResourceManager.GetString("FunctionLibraryEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Function library exception: {0}, {1}, {2}.
        /// </summary>
        public static string FunctionLibraryException {
            get {
                return ResourceManager.GetString("FunctionLibraryException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G abstract graph negative interval axis.
        /// </summary>
        public static string GAbstractGraph_NegativeIntervalAxis {
            get {
                return ResourceManager.GetString("GAbstractGraph_NegativeIntervalAxis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G alarm name prefix.
        /// </summary>
        public static string GAlarm_NamePrefix {
            get {
                return ResourceManager.GetString("GAlarm_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G alarm type option event.
        /// </summary>
        public static string GAlarmType_OptionEvent {
            get {
                return ResourceManager.GetString("GAlarmType_OptionEvent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G alarm type option event and history.
        /// </summary>
        public static string GAlarmType_OptionEventAndHistory {
            get {
                return ResourceManager.GetString("GAlarmType_OptionEventAndHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G alarm type option history.
        /// </summary>
        public static string GAlarmType_OptionHistory {
            get {
                return ResourceManager.GetString("GAlarmType_OptionHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G alarm type option online.
        /// </summary>
        public static string GAlarmType_OptionOnline {
            get {
                return ResourceManager.GetString("GAlarmType_OptionOnline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bar graph name prefix.
        /// </summary>
        public static string GBarGraph_NamePrefix {
            get {
                return ResourceManager.GetString("GBarGraph_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap error exception in set accessor: {0}, {1}.
        /// </summary>
        public static string GBitmap_Error_ExceptionInSetAccessor {
            get {
                return ResourceManager.GetString("GBitmap_Error_ExceptionInSetAccessor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap error image already defined: {0}, {1}.
        /// </summary>
        public static string GBitmap_Error_ImageAlreadyDefined {
            get {
                return ResourceManager.GetString("GBitmap_Error_ImageAlreadyDefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap error image is dynamic: {0}, {1}.
        /// </summary>
        public static string GBitmap_Error_ImageIsDynamic {
            get {
                return ResourceManager.GetString("GBitmap_Error_ImageIsDynamic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap error image library not found: {0}.
        /// </summary>
        public static string GBitmap_Error_ImageLibraryNotFound {
            get {
                return ResourceManager.GetString("GBitmap_Error_ImageLibraryNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap error image not exist: {0}.
        /// </summary>
        public static string GBitmap_Error_ImageNotExist {
            get {
                return ResourceManager.GetString("GBitmap_Error_ImageNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap error invalid extension: {0}.
        /// </summary>
        public static string GBitmap_Error_InvalidExtension {
            get {
                return ResourceManager.GetString("GBitmap_Error_InvalidExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G bitmap name prefix.
        /// </summary>
        public static string GBitmap_NamePrefix {
            get {
                return ResourceManager.GetString("GBitmap_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G browser name prefix.
        /// </summary>
        public static string GBrowser_NamePrefix {
            get {
                return ResourceManager.GetString("GBrowser_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G browser ctrl not load: {0}.
        /// </summary>
        public static string GBrowserCtrl_NotLoad {
            get {
                return ResourceManager.GetString("GBrowserCtrl_NotLoad", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G button name prefix.
        /// </summary>
        public static string GButton_NamePrefix {
            get {
                return ResourceManager.GetString("GButton_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G button target not found: {0}, {1}.
        /// </summary>
        public static string GButton_TargetNotFound {
            get {
                return ResourceManager.GetString("GButton_TargetNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G combo box name prefix.
        /// </summary>
        public static string GComboBox_NamePrefix {
            get {
                return ResourceManager.GetString("GComboBox_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G data grid name prefix.
        /// </summary>
        public static string GDataGrid_NamePrefix {
            get {
                return ResourceManager.GetString("GDataGrid_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop resize mode can minimize.
        /// </summary>
        public static string GDocPropResizeMode_CanMinimize {
            get {
                return ResourceManager.GetString("GDocPropResizeMode_CanMinimize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop resize mode can resize.
        /// </summary>
        public static string GDocPropResizeMode_CanResize {
            get {
                return ResourceManager.GetString("GDocPropResizeMode_CanResize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop resize mode no resize.
        /// </summary>
        public static string GDocPropResizeMode_NoResize {
            get {
                return ResourceManager.GetString("GDocPropResizeMode_NoResize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows startup location center owner.
        /// </summary>
        public static string GDocPropWindowsStartupLocation_CenterOwner {
            get {
                return ResourceManager.GetString("GDocPropWindowsStartupLocation_CenterOwner", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows startup location center screen.
        /// </summary>
        public static string GDocPropWindowsStartupLocation_CenterScreen {
            get {
                return ResourceManager.GetString("GDocPropWindowsStartupLocation_CenterScreen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows startup location manual.
        /// </summary>
        public static string GDocPropWindowsStartupLocation_Manual {
            get {
                return ResourceManager.GetString("GDocPropWindowsStartupLocation_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows style 3 d border.
        /// </summary>
        public static string GDocPropWindowsStyle_3DBorder {
            get {
                return ResourceManager.GetString("GDocPropWindowsStyle_3DBorder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows style none.
        /// </summary>
        public static string GDocPropWindowsStyle_None {
            get {
                return ResourceManager.GetString("GDocPropWindowsStyle_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows style single border.
        /// </summary>
        public static string GDocPropWindowsStyle_SingleBorder {
            get {
                return ResourceManager.GetString("GDocPropWindowsStyle_SingleBorder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop windows style tool window.
        /// </summary>
        public static string GDocPropWindowsStyle_ToolWindow {
            get {
                return ResourceManager.GetString("GDocPropWindowsStyle_ToolWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop window type regular.
        /// </summary>
        public static string GDocPropWindowType_Regular {
            get {
                return ResourceManager.GetString("GDocPropWindowType_Regular", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G doc prop window type with tag.
        /// </summary>
        public static string GDocPropWindowType_WithTag {
            get {
                return ResourceManager.GetString("GDocPropWindowType_WithTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General validation error: {0}, {1}, {2}.
        /// </summary>
        public static string GeneralValidation_Error {
            get {
                return ResourceManager.GetString("GeneralValidation_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General validation finalize document validation: {0}, {1}.
        /// </summary>
        public static string GeneralValidation_FinalizeDocumentValidation {
            get {
                return ResourceManager.GetString("GeneralValidation_FinalizeDocumentValidation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General validation finalize validation.
        /// </summary>
        public static string GeneralValidation_FinalizeValidation {
            get {
                return ResourceManager.GetString("GeneralValidation_FinalizeValidation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General validation initialize document validation: {0}.
        /// </summary>
        public static string GeneralValidation_InitializeDocumentValidation {
            get {
                return ResourceManager.GetString("GeneralValidation_InitializeDocumentValidation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General validation initialize validation.
        /// </summary>
        public static string GeneralValidation_InitializeValidation {
            get {
                return ResourceManager.GetString("GeneralValidation_InitializeValidation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get directories error: {0}, {1}.
        /// </summary>
        public static string GetDirectoriesError {
            get {
                return ResourceManager.GetString("GetDirectoriesError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get keys exception.
        /// </summary>
        public static string GetKeys_Exception {
            get {
                return ResourceManager.GetString("GetKeys_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get tag property invalid tag: {0}.
        /// </summary>
        public static string GetTagProperty_InvalidTag {
            get {
                return ResourceManager.GetString("GetTagProperty_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G group screen initial screen cross reference: {0}.
        /// </summary>
        public static string GGroupScreen_InitialScreenCrossReference {
            get {
                return ResourceManager.GetString("GGroupScreen_InitialScreenCrossReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G list box name prefix.
        /// </summary>
        public static string GListBox_NamePrefix {
            get {
                return ResourceManager.GetString("GListBox_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G list box new item content.
        /// </summary>
        public static string GListBox_NewItemContent {
            get {
                return ResourceManager.GetString("GListBox_NewItemContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G media player error embedded player: {0}, {1}.
        /// </summary>
        public static string GMediaPlayer_Error_EmbeddedPlayer {
            get {
                return ResourceManager.GetString("GMediaPlayer_Error_EmbeddedPlayer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G menu name prefix.
        /// </summary>
        public static string GMenu_NamePrefix {
            get {
                return ResourceManager.GetString("GMenu_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G menu sample menu item tile.
        /// </summary>
        public static string GMenu_SampleMenuItemTile {
            get {
                return ResourceManager.GetString("GMenu_SampleMenuItemTile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G menu item new item.
        /// </summary>
        public static string GMenuItem_NewItem {
            get {
                return ResourceManager.GetString("GMenuItem_NewItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G menu orientation horizontal.
        /// </summary>
        public static string GMenuOrientation_Horizontal {
            get {
                return ResourceManager.GetString("GMenuOrientation_Horizontal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G menu orientation vertical.
        /// </summary>
        public static string GMenuOrientation_Vertical {
            get {
                return ResourceManager.GetString("GMenuOrientation_Vertical", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G net control name prefix.
        /// </summary>
        public static string GNetControl_NamePrefix {
            get {
                return ResourceManager.GetString("GNetControl_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G net control replace existing library: {0}.
        /// </summary>
        public static string GNetControl_ReplaceExistingLibrary {
            get {
                return ResourceManager.GetString("GNetControl_ReplaceExistingLibrary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G net control replace existing library caption.
        /// </summary>
        public static string GNetControl_ReplaceExistingLibrary_Caption {
            get {
                return ResourceManager.GetString("GNetControl_ReplaceExistingLibrary_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G net control web not supported.
        /// </summary>
        public static string GNetControl_WebNotSupported {
            get {
                return ResourceManager.GetString("GNetControl_WebNotSupported", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G pie graph name prefix.
        /// </summary>
        public static string GPieGraph_NamePrefix {
            get {
                return ResourceManager.GetString("GPieGraph_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G polygon name prefix.
        /// </summary>
        public static string GPolygon_NamePrefix {
            get {
                return ResourceManager.GetString("GPolygon_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphic does not have screen tag: {0}, {1}.
        /// </summary>
        public static string GraphicDoesNotHaveScreenTag {
            get {
                return ResourceManager.GetString("GraphicDoesNotHaveScreenTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics chart axis length doesnt match: {0}.
        /// </summary>
        public static string Graphics_Chart_AxisLengthDoesntMatch {
            get {
                return ResourceManager.GetString("Graphics_Chart_AxisLengthDoesntMatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics chart invalid tag in category: {0}.
        /// </summary>
        public static string Graphics_Chart_InvalidTagInCategory {
            get {
                return ResourceManager.GetString("Graphics_Chart_InvalidTagInCategory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics chart invalid tag in serie: {0}, {1}.
        /// </summary>
        public static string Graphics_Chart_InvalidTagInSerie {
            get {
                return ResourceManager.GetString("Graphics_Chart_InvalidTagInSerie", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics line cant remove point.
        /// </summary>
        public static string Graphics_Line_CantRemovePoint {
            get {
                return ResourceManager.GetString("Graphics_Line_CantRemovePoint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics save language is dirty.
        /// </summary>
        public static string Graphics_Save_Language_IsDirty {
            get {
                return ResourceManager.GetString("Graphics_Save_Language_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics startup screen not found: {0}.
        /// </summary>
        public static string Graphics_StartupScreenNotFound {
            get {
                return ResourceManager.GetString("Graphics_StartupScreenNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics manager screen closed: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string GraphicsManager_ScreenClosed {
            get {
                return ResourceManager.GetString("GraphicsManager_ScreenClosed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Graphics manager screen opened: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string GraphicsManager_ScreenOpened {
            get {
                return ResourceManager.GetString("GraphicsManager_ScreenOpened", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G scatter graph name prefix.
        /// </summary>
        public static string GScatterGraph_NamePrefix {
            get {
                return ResourceManager.GetString("GScatterGraph_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G symbol download log: {0}.
        /// </summary>
        public static string GSymbol_Download_Log {
            get {
                return ResourceManager.GetString("GSymbol_Download_Log", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G symbol override image.
        /// </summary>
        public static string GSymbol_OverrideImage {
            get {
                return ResourceManager.GetString("GSymbol_OverrideImage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G symbol override image title.
        /// </summary>
        public static string GSymbol_OverrideImage_Title {
            get {
                return ResourceManager.GetString("GSymbol_OverrideImage_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G tab child save html error: {0}.
        /// </summary>
        public static string GTab_ChildSaveHTMLError {
            get {
                return ResourceManager.GetString("GTab_ChildSaveHTMLError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G tab name prefix.
        /// </summary>
        public static string GTab_NamePrefix {
            get {
                return ResourceManager.GetString("GTab_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G tab not found tab: {0}.
        /// </summary>
        public static string GTab_NotFoundTab {
            get {
                return ResourceManager.GetString("GTab_NotFoundTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G tab sample tab title.
        /// </summary>
        public static string GTab_SampleTabTitle {
            get {
                return ResourceManager.GetString("GTab_SampleTabTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G text box out of limits.
        /// </summary>
        public static string GTextBox_OutOfLimits {
            get {
                return ResourceManager.GetString("GTextBox_OutOfLimits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G trend convert ask.
        /// </summary>
        public static string GTrend_Convert_Ask {
            get {
                return ResourceManager.GetString("GTrend_Convert_Ask", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G trend name prefix.
        /// </summary>
        public static string GTrend_NamePrefix {
            get {
                return ResourceManager.GetString("GTrend_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G user object name prefix.
        /// </summary>
        public static string GUserObject_NamePrefix {
            get {
                return ResourceManager.GetString("GUserObject_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G video player error copy video try catch: {0}, {1}.
        /// </summary>
        public static string GVideoPlayer_Error_CopyVideoTryCatch {
            get {
                return ResourceManager.GetString("GVideoPlayer_Error_CopyVideoTryCatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G video player name prefix.
        /// </summary>
        public static string GVideoPlayer_NamePrefix {
            get {
                return ResourceManager.GetString("GVideoPlayer_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item add point.
        /// </summary>
        public static string GView_ContextMenuItem_AddPoint {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_AddPoint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item bottom most.
        /// </summary>
        public static string GView_ContextMenuItem_BottomMost {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_BottomMost", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item copy.
        /// </summary>
        public static string GView_ContextMenuItem_Copy {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_Copy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item cut.
        /// </summary>
        public static string GView_ContextMenuItem_Cut {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_Cut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item delete.
        /// </summary>
        public static string GView_ContextMenuItem_Delete {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item hide center marker.
        /// </summary>
        public static string GView_ContextMenuItem_HideCenterMarker {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_HideCenterMarker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item move to back.
        /// </summary>
        public static string GView_ContextMenuItem_MoveToBack {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_MoveToBack", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item move to front.
        /// </summary>
        public static string GView_ContextMenuItem_MoveToFront {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_MoveToFront", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item no obj selected.
        /// </summary>
        public static string GView_ContextMenuItem_NoObjSelected {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_NoObjSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item paste.
        /// </summary>
        public static string GView_ContextMenuItem_Paste {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_Paste", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item remove point.
        /// </summary>
        public static string GView_ContextMenuItem_RemovePoint {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_RemovePoint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item reset center marker position.
        /// </summary>
        public static string GView_ContextMenuItem_ResetCenterMarkerPosition {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_ResetCenterMarkerPosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item show center marker.
        /// </summary>
        public static string GView_ContextMenuItem_ShowCenterMarker {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_ShowCenterMarker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view context menu item top most.
        /// </summary>
        public static string GView_ContextMenuItem_TopMost {
            get {
                return ResourceManager.GetString("GView_ContextMenuItem_TopMost", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gview dll error: {0}, {1}.
        /// </summary>
        public static string Gview_DLLError {
            get {
                return ResourceManager.GetString("Gview_DLLError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view insert object exception.
        /// </summary>
        public static string GView_InsertObject_Exception {
            get {
                return ResourceManager.GetString("GView_InsertObject_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view lock group children.
        /// </summary>
        public static string GView_LockGroupChildren {
            get {
                return ResourceManager.GetString("GView_LockGroupChildren", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view single point object error.
        /// </summary>
        public static string GView_SinglePointObjectError {
            get {
                return ResourceManager.GetString("GView_SinglePointObjectError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G view unlock group children.
        /// </summary>
        public static string GView_UnlockGroupChildren {
            get {
                return ResourceManager.GetString("GView_UnlockGroupChildren", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to G viewer open filter.
        /// </summary>
        public static string GViewer_Open_Filter {
            get {
                return ResourceManager.GetString("GViewer_Open_Filter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hda resample message: {0}.
        /// </summary>
        public static string HDA_ResampleMessage {
            get {
                return ResourceManager.GetString("HDA_ResampleMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hda competitions items opchda doc.
        /// </summary>
        public static string HdaCompetitionsItemsOPCHDADoc {
            get {
                return ResourceManager.GetString("HdaCompetitionsItemsOPCHDADoc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hda dimension error.
        /// </summary>
        public static string HDADimensionError {
            get {
                return ResourceManager.GetString("HDADimensionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hi is enabled.
        /// </summary>
        public static string Hi_IsEnabled {
            get {
                return ResourceManager.GetString("Hi_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hi hi is enabled.
        /// </summary>
        public static string HiHi_IsEnabled {
            get {
                return ResourceManager.GetString("HiHi_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hist error paste invalid tag name.
        /// </summary>
        public static string Hist_Error_PasteInvalidTagName {
            get {
                return ResourceManager.GetString("Hist_Error_PasteInvalidTagName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hist error same name.
        /// </summary>
        public static string Hist_Error_SameName {
            get {
                return ResourceManager.GetString("Hist_Error_SameName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History change type question.
        /// </summary>
        public static string History_ChangeType_Question {
            get {
                return ResourceManager.GetString("History_ChangeType_Question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History change type title.
        /// </summary>
        public static string History_ChangeType_Title {
            get {
                return ResourceManager.GetString("History_ChangeType_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History database.
        /// </summary>
        public static string History_Database {
            get {
                return ResourceManager.GetString("History_Database", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History debug query: {0}, {1}.
        /// </summary>
        public static string History_Debug_Query {
            get {
                return ResourceManager.GetString("History_Debug_Query", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History enable expr error.
        /// </summary>
        public static string History_EnableExpr_Error {
            get {
                return ResourceManager.GetString("History_EnableExpr_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History formatted ts disabled.
        /// </summary>
        public static string History_FormattedTsDisabled {
            get {
                return ResourceManager.GetString("History_FormattedTsDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History formatted ts gmt.
        /// </summary>
        public static string History_FormattedTsGMT {
            get {
                return ResourceManager.GetString("History_FormattedTsGMT", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History formatted ts local.
        /// </summary>
        public static string History_FormattedTsLocal {
            get {
                return ResourceManager.GetString("History_FormattedTsLocal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History import fail: {0}.
        /// </summary>
        public static string History_ImportFail {
            get {
                return ResourceManager.GetString("History_ImportFail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History migrate no connection.
        /// </summary>
        public static string History_Migrate_NoConnection {
            get {
                return ResourceManager.GetString("History_Migrate_NoConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History no database item: {0}.
        /// </summary>
        public static string History_NoDatabaseItem {
            get {
                return ResourceManager.GetString("History_NoDatabaseItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History owner.
        /// </summary>
        public static string History_Owner {
            get {
                return ResourceManager.GetString("History_Owner", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History single table create table: {0}, {1}.
        /// </summary>
        public static string History_SingleTable_CreateTable {
            get {
                return ResourceManager.GetString("History_SingleTable_CreateTable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History frequency invalid tag value: {0}, {1}.
        /// </summary>
        public static string HistoryFrequencyInvalidTagValue {
            get {
                return ResourceManager.GetString("HistoryFrequencyInvalidTagValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History item ts format index warning description.
        /// </summary>
        public static string HistoryItem_TsFormatIndex_WarningDescription {
            get {
                return ResourceManager.GetString("HistoryItem_TsFormatIndex_WarningDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History item ts format index warning title.
        /// </summary>
        public static string HistoryItem_TsFormatIndex_WarningTitle {
            get {
                return ResourceManager.GetString("HistoryItem_TsFormatIndex_WarningTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History item ts type none.
        /// </summary>
        public static string HistoryItem_TsType_None {
            get {
                return ResourceManager.GetString("HistoryItem_TsType_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History item ts type ts gmt 0.
        /// </summary>
        public static string HistoryItem_TsType_TsGmt0 {
            get {
                return ResourceManager.GetString("HistoryItem_TsType_TsGmt0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History item ts type ts local.
        /// </summary>
        public static string HistoryItem_TsType_TsLocal {
            get {
                return ResourceManager.GetString("HistoryItem_TsType_TsLocal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager data type not allowed.
        /// </summary>
        public static string HistoryManager_DataType_Not_Allowed {
            get {
                return ResourceManager.GetString("HistoryManager_DataType_Not_Allowed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager debug history save database: {0}.
        /// </summary>
        public static string HistoryManager_DebugHistorySave_Database {
            get {
                return ResourceManager.GetString("HistoryManager_DebugHistorySave_Database", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager debug history save database error: {0}, {1}.
        /// </summary>
        public static string HistoryManager_DebugHistorySave_Database_Error {
            get {
                return ResourceManager.GetString("HistoryManager_DebugHistorySave_Database_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager debug history save disk: {0}.
        /// </summary>
        public static string HistoryManager_DebugHistorySave_Disk {
            get {
                return ResourceManager.GetString("HistoryManager_DebugHistorySave_Disk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager debug log: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string HistoryManager_DebugLog {
            get {
                return ResourceManager.GetString("HistoryManager_DebugLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager invalid tag: {0}, {1}.
        /// </summary>
        public static string HistoryManager_InvalidTag {
            get {
                return ResourceManager.GetString("HistoryManager_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager overload skip: {0}.
        /// </summary>
        public static string HistoryManager_OverloadSkip {
            get {
                return ResourceManager.GetString("HistoryManager_OverloadSkip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History manager value skipped system overload: {0}.
        /// </summary>
        public static string HistoryManager_ValueSkipped_SystemOverload {
            get {
                return ResourceManager.GetString("HistoryManager_ValueSkipped_SystemOverload", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view changing history type new structure.
        /// </summary>
        public static string HistoryView_ChangingHistoryType_NewStructure {
            get {
                return ResourceManager.GetString("HistoryView_ChangingHistoryType_NewStructure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to H istory view data integrity.
        /// </summary>
        public static string HIstoryView_Data_Integrity {
            get {
                return ResourceManager.GetString("HIstoryView_Data_Integrity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to H istory view data integrity 1.
        /// </summary>
        public static string HIstoryView_Data_Integrity1 {
            get {
                return ResourceManager.GetString("HIstoryView_Data_Integrity1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view database limitation.
        /// </summary>
        public static string HistoryView_DatabaseLimitation {
            get {
                return ResourceManager.GetString("HistoryView_DatabaseLimitation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view database limitation 1.
        /// </summary>
        public static string HistoryView_DatabaseLimitation1 {
            get {
                return ResourceManager.GetString("HistoryView_DatabaseLimitation1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view database limitation 2: {0}.
        /// </summary>
        public static string HistoryView_DatabaseLimitation2 {
            get {
                return ResourceManager.GetString("HistoryView_DatabaseLimitation2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view duplicated table name.
        /// </summary>
        public static string HistoryView_DuplicatedTableName {
            get {
                return ResourceManager.GetString("HistoryView_DuplicatedTableName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view duplicated tags.
        /// </summary>
        public static string HistoryView_DuplicatedTags {
            get {
                return ResourceManager.GetString("HistoryView_DuplicatedTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view save as error.
        /// </summary>
        public static string HistoryView_SaveAs_Error {
            get {
                return ResourceManager.GetString("HistoryView_SaveAs_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view tag error.
        /// </summary>
        public static string HistoryView_TagError {
            get {
                return ResourceManager.GetString("HistoryView_TagError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view ts format combo box 12 hour format.
        /// </summary>
        public static string HistoryView_TsFormatComboBox_12HourFormat {
            get {
                return ResourceManager.GetString("HistoryView_TsFormatComboBox_12HourFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History view ts format combo box 24 hour format.
        /// </summary>
        public static string HistoryView_TsFormatComboBox_24HourFormat {
            get {
                return ResourceManager.GetString("HistoryView_TsFormatComboBox_24HourFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to History warning.
        /// </summary>
        public static string HistoryWarning {
            get {
                return ResourceManager.GetString("HistoryWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hist view import export ok import message.
        /// </summary>
        public static string HistView_ImportExport_OkImportMessage {
            get {
                return ResourceManager.GetString("HistView_ImportExport_OkImportMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot key invalid.
        /// </summary>
        public static string HotKey_Invalid {
            get {
                return ResourceManager.GetString("HotKey_Invalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot keys config false.
        /// </summary>
        public static string HotKeysConfig_False {
            get {
                return ResourceManager.GetString("HotKeysConfig_False", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot keys config true.
        /// </summary>
        public static string HotKeysConfig_True {
            get {
                return ResourceManager.GetString("HotKeysConfig_True", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Html file error: {0}, {1}.
        /// </summary>
        public static string HTMLFileError {
            get {
                return ResourceManager.GetString("HTMLFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Html file object error: {0}, {1}, {2}.
        /// </summary>
        public static string HTMLFileObjectError {
            get {
                return ResourceManager.GetString("HTMLFileObjectError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Html file save successfully: {0}.
        /// </summary>
        public static string HTMLFileSaveSuccessfully {
            get {
                return ResourceManager.GetString("HTMLFileSaveSuccessfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Html save expr exception: {0}, {1}, {2}.
        /// </summary>
        public static string HTMLSave_ExprException {
            get {
                return ResourceManager.GetString("HTMLSave_ExprException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Html save script syntax message.
        /// </summary>
        public static string HTMLSave_ScriptSyntaxMessage {
            get {
                return ResourceManager.GetString("HTMLSave_ScriptSyntaxMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Html script error.
        /// </summary>
        public static string HtmlScriptError {
            get {
                return ResourceManager.GetString("HtmlScriptError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image source not found: {0}, {1}.
        /// </summary>
        public static string Image_SourceNotFound {
            get {
                return ResourceManager.GetString("Image_SourceNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image error: {0}.
        /// </summary>
        public static string ImageError {
            get {
                return ResourceManager.GetString("ImageError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image filename choose another.
        /// </summary>
        public static string ImageFilenameChooseAnother {
            get {
                return ResourceManager.GetString("ImageFilenameChooseAnother", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image filename error.
        /// </summary>
        public static string ImageFilenameError {
            get {
                return ResourceManager.GetString("ImageFilenameError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image filename error title.
        /// </summary>
        public static string ImageFilenameErrorTitle {
            get {
                return ResourceManager.GetString("ImageFilenameErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image filter.
        /// </summary>
        public static string ImageFilter {
            get {
                return ResourceManager.GetString("ImageFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image picker default image.
        /// </summary>
        public static string ImagePicker_DefaultImage {
            get {
                return ResourceManager.GetString("ImagePicker_DefaultImage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Images delete confirm caption.
        /// </summary>
        public static string Images_Delete_Confirm_Caption {
            get {
                return ResourceManager.GetString("Images_Delete_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Images delete confirm text: {0}.
        /// </summary>
        public static string Images_Delete_Confirm_Text {
            get {
                return ResourceManager.GetString("Images_Delete_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Images no image.
        /// </summary>
        public static string Images_NoImage {
            get {
                return ResourceManager.GetString("Images_NoImage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Images editor name.
        /// </summary>
        public static string ImagesEditor_Name {
            get {
                return ResourceManager.GetString("ImagesEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Images view image in use.
        /// </summary>
        public static string ImagesView_ImageInUse {
            get {
                return ResourceManager.GetString("ImagesView_ImageInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import error invalid format.
        /// </summary>
        public static string Import_Error_InvalidFormat {
            get {
                return ResourceManager.GetString("Import_Error_InvalidFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import error invalid type: {0}.
        /// </summary>
        public static string Import_Error_InvalidType {
            get {
                return ResourceManager.GetString("Import_Error_InvalidType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import error caption.
        /// </summary>
        public static string Import_ErrorCaption {
            get {
                return ResourceManager.GetString("Import_ErrorCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import error message: {0}.
        /// </summary>
        public static string Import_ErrorMessage {
            get {
                return ResourceManager.GetString("Import_ErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import failed: {0}, {1}.
        /// </summary>
        public static string Import_Failed {
            get {
                return ResourceManager.GetString("Import_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import finish message.
        /// </summary>
        public static string Import_FinishMessage {
            get {
                return ResourceManager.GetString("Import_FinishMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import line error message: {0}, {1}.
        /// </summary>
        public static string Import_LineErrorMessage {
            get {
                return ResourceManager.GetString("Import_LineErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export browse filter.
        /// </summary>
        public static string ImportExport_BrowseFilter {
            get {
                return ResourceManager.GetString("ImportExport_BrowseFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export file alert caption.
        /// </summary>
        public static string ImportExport_FileAlertCaption {
            get {
                return ResourceManager.GetString("ImportExport_FileAlertCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export file alert text.
        /// </summary>
        public static string ImportExport_FileAlertText {
            get {
                return ResourceManager.GetString("ImportExport_FileAlertText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export generic error.
        /// </summary>
        public static string ImportExport_GenericError {
            get {
                return ResourceManager.GetString("ImportExport_GenericError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export importing message.
        /// </summary>
        public static string ImportExport_ImportingMessage {
            get {
                return ResourceManager.GetString("ImportExport_ImportingMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export import title.
        /// </summary>
        public static string ImportExport_ImportTitle {
            get {
                return ResourceManager.GetString("ImportExport_ImportTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export ok export message.
        /// </summary>
        public static string ImportExport_OkExportMessage {
            get {
                return ResourceManager.GetString("ImportExport_OkExportMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import export ok import message.
        /// </summary>
        public static string ImportExport_OkImportMessage {
            get {
                return ResourceManager.GetString("ImportExport_OkImportMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import failed version.
        /// </summary>
        public static string ImportFailed_Version {
            get {
                return ResourceManager.GetString("ImportFailed_Version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import function library conflict classes message ignore.
        /// </summary>
        public static string ImportFunctionLibrary_ConflictClasses_MessageIgnore {
            get {
                return ResourceManager.GetString("ImportFunctionLibrary_ConflictClasses_MessageIgnore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import function library conflict classes message replace.
        /// </summary>
        public static string ImportFunctionLibrary_ConflictClasses_MessageReplace {
            get {
                return ResourceManager.GetString("ImportFunctionLibrary_ConflictClasses_MessageReplace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import function library conflict classes title.
        /// </summary>
        public static string ImportFunctionLibrary_ConflictClasses_Title {
            get {
                return ResourceManager.GetString("ImportFunctionLibrary_ConflictClasses_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import function library success message.
        /// </summary>
        public static string ImportFunctionLibrary_Success_Message {
            get {
                return ResourceManager.GetString("ImportFunctionLibrary_Success_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import history confirm.
        /// </summary>
        public static string ImportHistory_Confirm {
            get {
                return ResourceManager.GetString("ImportHistory_Confirm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import history confirm caption.
        /// </summary>
        public static string ImportHistory_Confirm_Caption {
            get {
                return ResourceManager.GetString("ImportHistory_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import tag wrong verion.
        /// </summary>
        public static string ImportTag_WrongVerion {
            get {
                return ResourceManager.GetString("ImportTag_WrongVerion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import user objects replace image: {0}.
        /// </summary>
        public static string ImportUserObjects_ReplaceImage {
            get {
                return ResourceManager.GetString("ImportUserObjects_ReplaceImage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import user objects replace object: {0}.
        /// </summary>
        public static string ImportUserObjects_ReplaceObject {
            get {
                return ResourceManager.GetString("ImportUserObjects_ReplaceObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Info alarm: {0}, {1}.
        /// </summary>
        public static string InfoAlarm {
            get {
                return ResourceManager.GetString("InfoAlarm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insert image confirm replace: {0}.
        /// </summary>
        public static string InsertImage_ConfirmReplace {
            get {
                return ResourceManager.GetString("InsertImage_ConfirmReplace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insert tag new tag.
        /// </summary>
        public static string InsertTag_NewTag {
            get {
                return ResourceManager.GetString("InsertTag_NewTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Integer validation rules invalid integer: {0}.
        /// </summary>
        public static string IntegerValidationRules_InvalidInteger {
            get {
                return ResourceManager.GetString("IntegerValidationRules_InvalidInteger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid document name.
        /// </summary>
        public static string Invalid_DocumentName {
            get {
                return ResourceManager.GetString("Invalid_DocumentName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid document name text: {0}.
        /// </summary>
        public static string Invalid_DocumentName_Text {
            get {
                return ResourceManager.GetString("Invalid_DocumentName_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid dimension message.
        /// </summary>
        public static string InvalidDimension_Message {
            get {
                return ResourceManager.GetString("InvalidDimension_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid filter date time.
        /// </summary>
        public static string InvalidFilter_DateTime {
            get {
                return ResourceManager.GetString("InvalidFilter_DateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic object height exception number: {0}, {1}, {2}.
        /// </summary>
        public static string InvalidGraphicObjectHeightException_Number {
            get {
                return ResourceManager.GetString("InvalidGraphicObjectHeightException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic object min height exception number: {0}, {1}, {2}.
        /// </summary>
        public static string InvalidGraphicObjectMinHeightException_Number {
            get {
                return ResourceManager.GetString("InvalidGraphicObjectMinHeightException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic object min width exception number: {0}, {1}, {2}.
        /// </summary>
        public static string InvalidGraphicObjectMinWidthException_Number {
            get {
                return ResourceManager.GetString("InvalidGraphicObjectMinWidthException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic object name exception text.
        /// </summary>
        public static string InvalidGraphicObjectNameException_Text {
            get {
                return ResourceManager.GetString("InvalidGraphicObjectNameException_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic object width exception number: {0}, {1}, {2}.
        /// </summary>
        public static string InvalidGraphicObjectWidthException_Number {
            get {
                return ResourceManager.GetString("InvalidGraphicObjectWidthException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic window height exception number: {0}.
        /// </summary>
        public static string InvalidGraphicWindowHeightException_Number {
            get {
                return ResourceManager.GetString("InvalidGraphicWindowHeightException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid graphic window width exception number: {0}.
        /// </summary>
        public static string InvalidGraphicWindowWidthException_Number {
            get {
                return ResourceManager.GetString("InvalidGraphicWindowWidthException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid index.
        /// </summary>
        public static string InvalidIndex {
            get {
                return ResourceManager.GetString("InvalidIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid item.
        /// </summary>
        public static string InvalidItem {
            get {
                return ResourceManager.GetString("InvalidItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid operator: {0}, {1}, {2}.
        /// </summary>
        public static string InvalidOperator {
            get {
                return ResourceManager.GetString("InvalidOperator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid parameter object or property: {0}.
        /// </summary>
        public static string InvalidParameter_ObjectOrProperty {
            get {
                return ResourceManager.GetString("InvalidParameter_ObjectOrProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid screen tag.
        /// </summary>
        public static string InvalidScreenTag {
            get {
                return ResourceManager.GetString("InvalidScreenTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid suffix.
        /// </summary>
        public static string InvalidSuffix {
            get {
                return ResourceManager.GetString("InvalidSuffix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid suffix name.
        /// </summary>
        public static string InvalidSuffixName {
            get {
                return ResourceManager.GetString("InvalidSuffixName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid tag name: {0}.
        /// </summary>
        public static string InvalidTagName {
            get {
                return ResourceManager.GetString("InvalidTagName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid tag name message.
        /// </summary>
        public static string InvalidTagName_Message {
            get {
                return ResourceManager.GetString("InvalidTagName_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid tag rager exception number.
        /// </summary>
        public static string InvalidTagRagerException_Number {
            get {
                return ResourceManager.GetString("InvalidTagRagerException_Number", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid type message.
        /// </summary>
        public static string InvalidType_Message {
            get {
                return ResourceManager.GetString("InvalidType_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ip validation rules invalid ip.
        /// </summary>
        public static string IPValidationRules_InvalidIP {
            get {
                return ResourceManager.GetString("IPValidationRules_InvalidIP", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ip validation rules ip null or empty.
        /// </summary>
        public static string IPValidationRules_IPNullOrEmpty {
            get {
                return ResourceManager.GetString("IPValidationRules_IPNullOrEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Item object button.
        /// </summary>
        public static string ItemObject_Button {
            get {
                return ResourceManager.GetString("ItemObject_Button", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Item object check box.
        /// </summary>
        public static string ItemObject_CheckBox {
            get {
                return ResourceManager.GetString("ItemObject_CheckBox", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Item object combobox.
        /// </summary>
        public static string ItemObject_Combobox {
            get {
                return ResourceManager.GetString("ItemObject_Combobox", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Item object image.
        /// </summary>
        public static string ItemObject_Image {
            get {
                return ResourceManager.GetString("ItemObject_Image", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Item object text.
        /// </summary>
        public static string ItemObject_Text {
            get {
                return ResourceManager.GetString("ItemObject_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Key not found error: {0}, {1}.
        /// </summary>
        public static string KeyNotFound_Error {
            get {
                return ResourceManager.GetString("KeyNotFound_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language language changed: {0}.
        /// </summary>
        public static string Language_LanguageChanged {
            get {
                return ResourceManager.GetString("Language_LanguageChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language language disabled.
        /// </summary>
        public static string Language_LanguageDisabled {
            get {
                return ResourceManager.GetString("Language_LanguageDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language language not found: {0}.
        /// </summary>
        public static string Language_LanguageNotFound {
            get {
                return ResourceManager.GetString("Language_LanguageNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Launcher add on windows startup overwrite.
        /// </summary>
        public static string Launcher_AddOnWindowsStartup_Overwrite {
            get {
                return ResourceManager.GetString("Launcher_AddOnWindowsStartup_Overwrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Legend size error.
        /// </summary>
        public static string LegendSize_Error {
            get {
                return ResourceManager.GetString("LegendSize_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Licence.
        /// </summary>
        public static string Licence {
            get {
                return ResourceManager.GetString("Licence", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License already found.
        /// </summary>
        public static string License_AlreadyFound {
            get {
                return ResourceManager.GetString("License_AlreadyFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License deactivate.
        /// </summary>
        public static string License_Deactivate {
            get {
                return ResourceManager.GetString("License_Deactivate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License deactivate code: {0}.
        /// </summary>
        public static string License_Deactivate_Code {
            get {
                return ResourceManager.GetString("License_Deactivate_Code", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License deactivate confirm.
        /// </summary>
        public static string License_Deactivate_Confirm {
            get {
                return ResourceManager.GetString("License_Deactivate_Confirm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License educational license.
        /// </summary>
        public static string License_EducationalLicense {
            get {
                return ResourceManager.GetString("License_EducationalLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License error target smaller.
        /// </summary>
        public static string License_error_target_smaller {
            get {
                return ResourceManager.GetString("License_error_target_smaller", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License filter license.
        /// </summary>
        public static string License_FilterLicense {
            get {
                return ResourceManager.GetString("License_FilterLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License filter reactivation.
        /// </summary>
        public static string License_FilterReactivation {
            get {
                return ResourceManager.GetString("License_FilterReactivation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License hardware.
        /// </summary>
        public static string License_Hardware {
            get {
                return ResourceManager.GetString("License_Hardware", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License hardware label.
        /// </summary>
        public static string License_HardwareLabel {
            get {
                return ResourceManager.GetString("License_HardwareLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License hardware subtitle.
        /// </summary>
        public static string License_HardwareSubtitle {
            get {
                return ResourceManager.GetString("License_HardwareSubtitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License jalle tix code success.
        /// </summary>
        public static string License_JalleTixCode_Success {
            get {
                return ResourceManager.GetString("License_JalleTixCode_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License label blocked.
        /// </summary>
        public static string License_Label_Blocked {
            get {
                return ResourceManager.GetString("License_Label_Blocked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License label inactive.
        /// </summary>
        public static string License_Label_Inactive {
            get {
                return ResourceManager.GetString("License_Label_Inactive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License label trial: {0}.
        /// </summary>
        public static string License_Label_Trial {
            get {
                return ResourceManager.GetString("License_Label_Trial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License label trial expired.
        /// </summary>
        public static string License_Label_TrialExpired {
            get {
                return ResourceManager.GetString("License_Label_TrialExpired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License license clients.
        /// </summary>
        public static string License_LicenseClients {
            get {
                return ResourceManager.GetString("License_LicenseClients", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License license type.
        /// </summary>
        public static string License_LicenseType {
            get {
                return ResourceManager.GetString("License_LicenseType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License license version.
        /// </summary>
        public static string License_LicenseVersion {
            get {
                return ResourceManager.GetString("License_LicenseVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License loading.
        /// </summary>
        public static string License_Loading {
            get {
                return ResourceManager.GetString("License_Loading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License not valid anymore.
        /// </summary>
        public static string License_NotValid_Anymore {
            get {
                return ResourceManager.GetString("License_NotValid_Anymore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License product tags.
        /// </summary>
        public static string License_ProductTags {
            get {
                return ResourceManager.GetString("License_ProductTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License save to file.
        /// </summary>
        public static string License_SaveToFile {
            get {
                return ResourceManager.GetString("License_SaveToFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License section license serial number.
        /// </summary>
        public static string License_Section_LicenseSerialNumber {
            get {
                return ResourceManager.GetString("License_Section_LicenseSerialNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License section license status.
        /// </summary>
        public static string License_Section_LicenseStatus {
            get {
                return ResourceManager.GetString("License_Section_LicenseStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License section license type.
        /// </summary>
        public static string License_Section_LicenseType {
            get {
                return ResourceManager.GetString("License_Section_LicenseType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License software.
        /// </summary>
        public static string License_Software {
            get {
                return ResourceManager.GetString("License_Software", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License subtitle.
        /// </summary>
        public static string License_Subtitle {
            get {
                return ResourceManager.GetString("License_Subtitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License validate error dongle not found.
        /// </summary>
        public static string License_Validate_Error_DongleNotFound {
            get {
                return ResourceManager.GetString("License_Validate_Error_DongleNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License wrong license.
        /// </summary>
        public static string License_WrongLicense {
            get {
                return ResourceManager.GetString("License_WrongLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License code error no hardkey.
        /// </summary>
        public static string LicenseCode_Error_NoHardkey {
            get {
                return ResourceManager.GetString("LicenseCode_Error_NoHardkey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License engineering runtime one minute.
        /// </summary>
        public static string LicenseEngineering_Runtime_OneMinute {
            get {
                return ResourceManager.GetString("LicenseEngineering_Runtime_OneMinute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License engineering runtime shutdown: {0}.
        /// </summary>
        public static string LicenseEngineering_Runtime_Shutdown {
            get {
                return ResourceManager.GetString("LicenseEngineering_Runtime_Shutdown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License engineering runtime warning: {0}.
        /// </summary>
        public static string LicenseEngineering_Runtime_Warning {
            get {
                return ResourceManager.GetString("LicenseEngineering_Runtime_Warning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License engineering or first trial runtime one minute.
        /// </summary>
        public static string LicenseEngineeringOrFirstTrial_Runtime_OneMinute {
            get {
                return ResourceManager.GetString("LicenseEngineeringOrFirstTrial_Runtime_OneMinute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License engineering or first trial runtime shutdown: {0}.
        /// </summary>
        public static string LicenseEngineeringOrFirstTrial_Runtime_Shutdown {
            get {
                return ResourceManager.GetString("LicenseEngineeringOrFirstTrial_Runtime_Shutdown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License engineering or first trial runtime warning: {0}.
        /// </summary>
        public static string LicenseEngineeringOrFirstTrial_Runtime_Warning {
            get {
                return ResourceManager.GetString("LicenseEngineeringOrFirstTrial_Runtime_Warning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License register advanced regenerate file.
        /// </summary>
        public static string LicenseRegister_Advanced_Regenerate_File {
            get {
                return ResourceManager.GetString("LicenseRegister_Advanced_Regenerate_File", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License register expired.
        /// </summary>
        public static string LicenseRegister_Expired {
            get {
                return ResourceManager.GetString("LicenseRegister_Expired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License register expires.
        /// </summary>
        public static string LicenseRegister_Expires {
            get {
                return ResourceManager.GetString("LicenseRegister_Expires", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status activate.
        /// </summary>
        public static string LicenseStatus_Activate {
            get {
                return ResourceManager.GetString("LicenseStatus_Activate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status deactivated.
        /// </summary>
        public static string LicenseStatus_Deactivated {
            get {
                return ResourceManager.GetString("LicenseStatus_Deactivated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status dongle.
        /// </summary>
        public static string LicenseStatus_Dongle {
            get {
                return ResourceManager.GetString("LicenseStatus_Dongle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status hardkey no license.
        /// </summary>
        public static string LicenseStatus_Hardkey_NoLicense {
            get {
                return ResourceManager.GetString("LicenseStatus_Hardkey_NoLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status no hardkey.
        /// </summary>
        public static string LicenseStatus_NoHardkey {
            get {
                return ResourceManager.GetString("LicenseStatus_NoHardkey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status trial.
        /// </summary>
        public static string LicenseStatus_Trial {
            get {
                return ResourceManager.GetString("LicenseStatus_Trial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status trial expired.
        /// </summary>
        public static string LicenseStatus_TrialExpired {
            get {
                return ResourceManager.GetString("LicenseStatus_TrialExpired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License status unlicensed.
        /// </summary>
        public static string LicenseStatus_Unlicensed {
            get {
                return ResourceManager.GetString("LicenseStatus_Unlicensed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limit alarm header enable.
        /// </summary>
        public static string LimitAlarm_Header_Enable {
            get {
                return ResourceManager.GetString("LimitAlarm_Header_Enable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limit alarm header limit.
        /// </summary>
        public static string LimitAlarm_Header_Limit {
            get {
                return ResourceManager.GetString("LimitAlarm_Header_Limit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List event combo calendar.
        /// </summary>
        public static string ListEvent_ComboCalendar {
            get {
                return ResourceManager.GetString("ListEvent_ComboCalendar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List event combo condition.
        /// </summary>
        public static string ListEvent_ComboCondition {
            get {
                return ResourceManager.GetString("ListEvent_ComboCondition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List event combo expressions.
        /// </summary>
        public static string ListEvent_ComboExpressions {
            get {
                return ResourceManager.GetString("ListEvent_ComboExpressions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List event combo interval.
        /// </summary>
        public static string ListEvent_ComboInterval {
            get {
                return ResourceManager.GetString("ListEvent_ComboInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List event combo services.
        /// </summary>
        public static string ListEvent_ComboServices {
            get {
                return ResourceManager.GetString("ListEvent_ComboServices", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List event combo trigger.
        /// </summary>
        public static string ListEvent_ComboTrigger {
            get {
                return ResourceManager.GetString("ListEvent_ComboTrigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List tag item error.
        /// </summary>
        public static string ListTagItem_Error {
            get {
                return ResourceManager.GetString("ListTagItem_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lo is enabled.
        /// </summary>
        public static string Lo_IsEnabled {
            get {
                return ResourceManager.GetString("Lo_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log compilation error graphics: {0}, {1}.
        /// </summary>
        public static string Log_CompilationError_Graphics {
            get {
                return ResourceManager.GetString("Log_CompilationError_Graphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log compilation error service: {0}.
        /// </summary>
        public static string Log_CompilationError_Service {
            get {
                return ResourceManager.GetString("Log_CompilationError_Service", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log invalid token message: {0}.
        /// </summary>
        public static string Log_InvalidTokenMessage {
            get {
                return ResourceManager.GetString("Log_InvalidTokenMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log error message: {0}, {1}.
        /// </summary>
        public static string LogError_Message {
            get {
                return ResourceManager.GetString("LogError_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logger format 1: {0}, {1}, {2}.
        /// </summary>
        public static string Logger_Format1 {
            get {
                return ResourceManager.GetString("Logger_Format1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logger format 2: {0}, {1}, {2}.
        /// </summary>
        public static string Logger_Format2 {
            get {
                return ResourceManager.GetString("Logger_Format2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logical compiler unreachable code detected.
        /// </summary>
        public static string LogicalCompiler_UnreachableCodeDetected {
            get {
                return ResourceManager.GetString("LogicalCompiler_UnreachableCodeDetected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logical unit error: {0}, {1}.
        /// </summary>
        public static string LogicalUnit_Error {
            get {
                return ResourceManager.GetString("LogicalUnit_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logical unit error graphic element: {0}, {1}, {2}.
        /// </summary>
        public static string LogicalUnit_Error_GraphicElement {
            get {
                return ResourceManager.GetString("LogicalUnit_Error_GraphicElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logical unit error graphics: {0}, {1}, {2}.
        /// </summary>
        public static string LogicalUnit_Error_Graphics {
            get {
                return ResourceManager.GetString("LogicalUnit_Error_Graphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logical unit error screen tag scubscription.
        /// </summary>
        public static string LogicalUnit_ErrorScreenTagScubscription {
            get {
                return ResourceManager.GetString("LogicalUnit_ErrorScreenTagScubscription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logical unit error tag scubscription: {0}.
        /// </summary>
        public static string LogicalUnit_ErrorTagScubscription {
            get {
                return ResourceManager.GetString("LogicalUnit_ErrorTagScubscription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login expired password cancel: {0}.
        /// </summary>
        public static string Login_ExpiredPassword_Cancel {
            get {
                return ResourceManager.GetString("Login_ExpiredPassword_Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login failed.
        /// </summary>
        public static string Login_Failed {
            get {
                return ResourceManager.GetString("Login_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login dialog comment.
        /// </summary>
        public static string LoginDialog_Comment {
            get {
                return ResourceManager.GetString("LoginDialog_Comment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login dialog domain.
        /// </summary>
        public static string LoginDialog_Domain {
            get {
                return ResourceManager.GetString("LoginDialog_Domain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login dialog login.
        /// </summary>
        public static string LoginDialog_Login {
            get {
                return ResourceManager.GetString("LoginDialog_Login", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login dialog title.
        /// </summary>
        public static string LoginDialog_Title {
            get {
                return ResourceManager.GetString("LoginDialog_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log level critical error.
        /// </summary>
        public static string LogLevel_CriticalError {
            get {
                return ResourceManager.GetString("LogLevel_CriticalError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log level debug.
        /// </summary>
        public static string LogLevel_Debug {
            get {
                return ResourceManager.GetString("LogLevel_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log level error.
        /// </summary>
        public static string LogLevel_Error {
            get {
                return ResourceManager.GetString("LogLevel_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log level info.
        /// </summary>
        public static string LogLevel_Info {
            get {
                return ResourceManager.GetString("LogLevel_Info", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log level warning.
        /// </summary>
        public static string LogLevel_Warning {
            get {
                return ResourceManager.GetString("LogLevel_Warning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs.
        /// </summary>
        public static string Logs {
            get {
                return ResourceManager.GetString("Logs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log save: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string LogSave {
            get {
                return ResourceManager.GetString("LogSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lo lo is enabled.
        /// </summary>
        public static string LoLo_IsEnabled {
            get {
                return ResourceManager.GetString("LoLo_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lower dimension confirm text.
        /// </summary>
        public static string Lower_Dimension_Confirm_Text {
            get {
                return ResourceManager.GetString("Lower_Dimension_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lower size confirm text.
        /// </summary>
        public static string Lower_Size_Confirm_Text {
            get {
                return ResourceManager.GetString("Lower_Size_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main always run as admin cant load config: {0}.
        /// </summary>
        public static string Main_AlwaysRunAsAdmin_CantLoadConfig {
            get {
                return ResourceManager.GetString("Main_AlwaysRunAsAdmin_CantLoadConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main always run as admin invalid config title: {0}.
        /// </summary>
        public static string Main_AlwaysRunAsAdmin_InvalidConfigTitle {
            get {
                return ResourceManager.GetString("Main_AlwaysRunAsAdmin_InvalidConfigTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main always run as admin restart popup message.
        /// </summary>
        public static string Main_AlwaysRunAsAdmin_RestartPopupMessage {
            get {
                return ResourceManager.GetString("Main_AlwaysRunAsAdmin_RestartPopupMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main always run as admin restart popup title.
        /// </summary>
        public static string Main_AlwaysRunAsAdmin_RestartPopupTitle {
            get {
                return ResourceManager.GetString("Main_AlwaysRunAsAdmin_RestartPopupTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main always run as admin save error title.
        /// </summary>
        public static string Main_AlwaysRunAsAdmin_SaveErrorTitle {
            get {
                return ResourceManager.GetString("Main_AlwaysRunAsAdmin_SaveErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main auto screen scaling.
        /// </summary>
        public static string Main_AutoScreenScaling {
            get {
                return ResourceManager.GetString("Main_AutoScreenScaling", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main close confirm caption.
        /// </summary>
        public static string Main_Close_Confirm_Caption {
            get {
                return ResourceManager.GetString("Main_Close_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main close confirm text first: {0}.
        /// </summary>
        public static string Main_Close_Confirm_Text_First {
            get {
                return ResourceManager.GetString("Main_Close_Confirm_Text_First", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main db connections dlg check save msg.
        /// </summary>
        public static string Main_DBConnectionsDlgCheckSave_Msg {
            get {
                return ResourceManager.GetString("Main_DBConnectionsDlgCheckSave_Msg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main db connections dlg check save title.
        /// </summary>
        public static string Main_DBConnectionsDlgCheckSave_Title {
            get {
                return ResourceManager.GetString("Main_DBConnectionsDlgCheckSave_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main failed to find last project caption.
        /// </summary>
        public static string Main_FailedToFindLastProject_Caption {
            get {
                return ResourceManager.GetString("Main_FailedToFindLastProject_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main graphic documents check save msg.
        /// </summary>
        public static string Main_GraphicDocumentsCheckSave_Msg {
            get {
                return ResourceManager.GetString("Main_GraphicDocumentsCheckSave_Msg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main graphics label.
        /// </summary>
        public static string Main_Graphics_Label {
            get {
                return ResourceManager.GetString("Main_Graphics_Label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main menu project path not found: {0}.
        /// </summary>
        public static string Main_Menu_ProjectPathNotFound {
            get {
                return ResourceManager.GetString("Main_Menu_ProjectPathNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main object browser.
        /// </summary>
        public static string Main_ObjectBrowser {
            get {
                return ResourceManager.GetString("Main_ObjectBrowser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main open project confirm caption.
        /// </summary>
        public static string Main_OpenProject_Confirm_Caption {
            get {
                return ResourceManager.GetString("Main_OpenProject_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main open project confirm text.
        /// </summary>
        public static string Main_OpenProject_Confirm_Text {
            get {
                return ResourceManager.GetString("Main_OpenProject_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project backup message: {0}.
        /// </summary>
        public static string Main_ProjectBackup_Message {
            get {
                return ResourceManager.GetString("Main_ProjectBackup_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project backup message failed: {0}.
        /// </summary>
        public static string Main_ProjectBackup_MessageFailed {
            get {
                return ResourceManager.GetString("Main_ProjectBackup_MessageFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project backup message failed title.
        /// </summary>
        public static string Main_ProjectBackup_MessageFailedTitle {
            get {
                return ResourceManager.GetString("Main_ProjectBackup_MessageFailedTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project backup message title.
        /// </summary>
        public static string Main_ProjectBackup_MessageTitle {
            get {
                return ResourceManager.GetString("Main_ProjectBackup_MessageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project backup project backup found: {0}.
        /// </summary>
        public static string Main_ProjectBackup_ProjectBackupFound {
            get {
                return ResourceManager.GetString("Main_ProjectBackup_ProjectBackupFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project backup project backup found title.
        /// </summary>
        public static string Main_ProjectBackup_ProjectBackupFoundTitle {
            get {
                return ResourceManager.GetString("Main_ProjectBackup_ProjectBackupFoundTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main project settings redundancy title.
        /// </summary>
        public static string Main_ProjectSettings_Redundancy_Title {
            get {
                return ResourceManager.GetString("Main_ProjectSettings_Redundancy_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main redundancy server another project.
        /// </summary>
        public static string Main_RedundancyServerAnotherProject {
            get {
                return ResourceManager.GetString("Main_RedundancyServerAnotherProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main redundancy server another version.
        /// </summary>
        public static string Main_RedundancyServerAnotherVersion {
            get {
                return ResourceManager.GetString("Main_RedundancyServerAnotherVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main redundancy server empty project.
        /// </summary>
        public static string Main_RedundancyServerEmptyProject {
            get {
                return ResourceManager.GetString("Main_RedundancyServerEmptyProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main redundancy server offline.
        /// </summary>
        public static string Main_RedundancyServerOffline {
            get {
                return ResourceManager.GetString("Main_RedundancyServerOffline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main redundancy server same project.
        /// </summary>
        public static string Main_RedundancyServerSameProject {
            get {
                return ResourceManager.GetString("Main_RedundancyServerSameProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main redundancy server test.
        /// </summary>
        public static string Main_RedundancyServerTest {
            get {
                return ResourceManager.GetString("Main_RedundancyServerTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main reports continue numbering.
        /// </summary>
        public static string Main_Reports_ContinueNumbering {
            get {
                return ResourceManager.GetString("Main_Reports_ContinueNumbering", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main reports label.
        /// </summary>
        public static string Main_Reports_Label {
            get {
                return ResourceManager.GetString("Main_Reports_Label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main reports restart numbering.
        /// </summary>
        public static string Main_Reports_RestartNumbering {
            get {
                return ResourceManager.GetString("Main_Reports_RestartNumbering", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main tunneling label.
        /// </summary>
        public static string Main_Tunneling_Label {
            get {
                return ResourceManager.GetString("Main_Tunneling_Label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main window closing confirm caption.
        /// </summary>
        public static string Main_WindowClosing_Confirm_Caption {
            get {
                return ResourceManager.GetString("Main_WindowClosing_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main window closing confirm text.
        /// </summary>
        public static string Main_WindowClosing_Confirm_Text {
            get {
                return ResourceManager.GetString("Main_WindowClosing_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main window initialize.
        /// </summary>
        public static string MainWindow_Initialize {
            get {
                return ResourceManager.GetString("MainWindow_Initialize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Matrix grid depth error: {0}.
        /// </summary>
        public static string MatrixGrid_DepthError {
            get {
                return ResourceManager.GetString("MatrixGrid_DepthError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Matrix grid name prefix.
        /// </summary>
        public static string MatrixGrid_NamePrefix {
            get {
                return ResourceManager.GetString("MatrixGrid_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max changed value message.
        /// </summary>
        public static string MaxChangedValueMessage {
            get {
                return ResourceManager.GetString("MaxChangedValueMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max value message.
        /// </summary>
        public static string MaxValueMessage {
            get {
                return ResourceManager.GetString("MaxValueMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu config drag drop error: {0}, {1}.
        /// </summary>
        public static string MenuConfig_DragDropError {
            get {
                return ResourceManager.GetString("MenuConfig_DragDropError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu icon error: {0}.
        /// </summary>
        public static string MenuIcon_Error {
            get {
                return ResourceManager.GetString("MenuIcon_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mib browser load error: {0}.
        /// </summary>
        public static string MibBrowser_Load_Error {
            get {
                return ResourceManager.GetString("MibBrowser_Load_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Migrate web port: {0}.
        /// </summary>
        public static string Migrate_WebPort {
            get {
                return ResourceManager.GetString("Migrate_WebPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Migrate histories started.
        /// </summary>
        public static string MigrateHistories_Started {
            get {
                return ResourceManager.GetString("MigrateHistories_Started", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Migrate histories started tag.
        /// </summary>
        public static string MigrateHistories_Started_Tag {
            get {
                return ResourceManager.GetString("MigrateHistories_Started_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min changed value message.
        /// </summary>
        public static string MinChangedValueMessage {
            get {
                return ResourceManager.GetString("MinChangedValueMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min value message.
        /// </summary>
        public static string MinValueMessage {
            get {
                return ResourceManager.GetString("MinValueMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Misc.
        /// </summary>
        public static string Misc {
            get {
                return ResourceManager.GetString("Misc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modify.
        /// </summary>
        public static string Modify {
            get {
                return ResourceManager.GetString("Modify", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg version: {0}.
        /// </summary>
        public static string Msg_Version {
            get {
                return ResourceManager.GetString("Msg_Version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg error graphic dll doesnt exist: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string MsgError_GraphicDllDoesntExist {
            get {
                return ResourceManager.GetString("MsgError_GraphicDllDoesntExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg error graphic doesnt exist: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string MsgError_GraphicDoesntExist {
            get {
                return ResourceManager.GetString("MsgError_GraphicDoesntExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg qdd msg: {0}.
        /// </summary>
        public static string MsgQddMsg {
            get {
                return ResourceManager.GetString("MsgQddMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg qtd erro: {0}.
        /// </summary>
        public static string MsgQtdErro {
            get {
                return ResourceManager.GetString("MsgQtdErro", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg qtd erro single: {0}.
        /// </summary>
        public static string MsgQtdErroSingle {
            get {
                return ResourceManager.GetString("MsgQtdErroSingle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Msg zero erro.
        /// </summary>
        public static string MsgZeroErro {
            get {
                return ResourceManager.GetString("MsgZeroErro", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv add row error path.
        /// </summary>
        public static string MTV_AddRowErrorPath {
            get {
                return ResourceManager.GetString("MTV_AddRowErrorPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv add row error tag.
        /// </summary>
        public static string MTV_AddRowErrorTag {
            get {
                return ResourceManager.GetString("MTV_AddRowErrorTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv description column.
        /// </summary>
        public static string MTV_Description_Column {
            get {
                return ResourceManager.GetString("MTV_Description_Column", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv error diferrent dimension.
        /// </summary>
        public static string MTV_Error_DiferrentDimension {
            get {
                return ResourceManager.GetString("MTV_Error_DiferrentDimension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv fill error: {0}.
        /// </summary>
        public static string MTV_FillError {
            get {
                return ResourceManager.GetString("MTV_FillError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv info start index bigger than length: {0}, {1}.
        /// </summary>
        public static string MTV_Info_StartIndexBiggerThanLength {
            get {
                return ResourceManager.GetString("MTV_Info_StartIndexBiggerThanLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv info zero count: {0}.
        /// </summary>
        public static string MTV_Info_ZeroCount {
            get {
                return ResourceManager.GetString("MTV_Info_ZeroCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv script add deprecated.
        /// </summary>
        public static string MTV_Script_Add_Deprecated {
            get {
                return ResourceManager.GetString("MTV_Script_Add_Deprecated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv script remove deprecated.
        /// </summary>
        public static string MTV_Script_Remove_Deprecated {
            get {
                return ResourceManager.GetString("MTV_Script_Remove_Deprecated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv tag exception invalid member: {0}, {1}.
        /// </summary>
        public static string MTV_TagException_InvalidMember {
            get {
                return ResourceManager.GetString("MTV_TagException_InvalidMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mtv item invalid index.
        /// </summary>
        public static string MTVItemInvalidIndex {
            get {
                return ResourceManager.GetString("MTVItemInvalidIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Multi redundancy.
        /// </summary>
        public static string Multi_Redundancy {
            get {
                return ResourceManager.GetString("Multi_Redundancy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Multi tag viewer configured item not found.
        /// </summary>
        public static string MultiTagViewer_ConfiguredItemNotFound {
            get {
                return ResourceManager.GetString("MultiTagViewer_ConfiguredItemNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Multi tag viewer name prefix.
        /// </summary>
        public static string MultiTagViewer_NamePrefix {
            get {
                return ResourceManager.GetString("MultiTagViewer_NamePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Net control exception: {0}.
        /// </summary>
        public static string NetControl_Exception {
            get {
                return ResourceManager.GetString("NetControl_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Net control invalid dll.
        /// </summary>
        public static string NetControl_InvalidDll {
            get {
                return ResourceManager.GetString("NetControl_InvalidDll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Net control error.
        /// </summary>
        public static string NetControlError {
            get {
                return ResourceManager.GetString("NetControlError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New fact error reserved name: {0}.
        /// </summary>
        public static string NewFact_Error_ReservedName {
            get {
                return ResourceManager.GetString("NewFact_Error_ReservedName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New pen title.
        /// </summary>
        public static string NewPen_Title {
            get {
                return ResourceManager.GetString("NewPen_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New project create exception.
        /// </summary>
        public static string NewProject_Create_Exception {
            get {
                return ResourceManager.GetString("NewProject_Create_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New project create not empty.
        /// </summary>
        public static string NewProject_Create_NotEmpty {
            get {
                return ResourceManager.GetString("NewProject_Create_NotEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New project new project.
        /// </summary>
        public static string NewProject_NewProject {
            get {
                return ResourceManager.GetString("NewProject_NewProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New tag.
        /// </summary>
        public static string NewTag {
            get {
                return ResourceManager.GetString("NewTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New tag name already exist: {0}.
        /// </summary>
        public static string NewTag_NameAlreadyExist {
            get {
                return ResourceManager.GetString("NewTag_NameAlreadyExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New tag question: {0}.
        /// </summary>
        public static string NewTag_Question {
            get {
                return ResourceManager.GetString("NewTag_Question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New tag select document.
        /// </summary>
        public static string NewTag_SelectDocument {
            get {
                return ResourceManager.GetString("NewTag_SelectDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New tag select type.
        /// </summary>
        public static string NewTag_SelectType {
            get {
                return ResourceManager.GetString("NewTag_SelectType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No support for img and gif.
        /// </summary>
        public static string No_Support_For_Img_And_Gif {
            get {
                return ResourceManager.GetString("No_Support_For_Img_And_Gif", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None editor name.
        /// </summary>
        public static string NoneEditor_Name {
            get {
                return ResourceManager.GetString("NoneEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification.
        /// </summary>
        public static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification constrols.
        /// </summary>
        public static string Notification_Constrols {
            get {
                return ResourceManager.GetString("Notification_Constrols", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email duplicated alias.
        /// </summary>
        public static string Notification_Email_DuplicatedAlias {
            get {
                return ResourceManager.GetString("Notification_Email_DuplicatedAlias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email empty alias.
        /// </summary>
        public static string Notification_Email_EmptyAlias {
            get {
                return ResourceManager.GetString("Notification_Email_EmptyAlias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email empty email.
        /// </summary>
        public static string Notification_Email_EmptyEmail {
            get {
                return ResourceManager.GetString("Notification_Email_EmptyEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email invalid format.
        /// </summary>
        public static string Notification_Email_InvalidFormat {
            get {
                return ResourceManager.GetString("Notification_Email_InvalidFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email invalid property.
        /// </summary>
        public static string Notification_Email_InvalidProperty {
            get {
                return ResourceManager.GetString("Notification_Email_InvalidProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email invalid property value.
        /// </summary>
        public static string Notification_Email_InvalidPropertyValue {
            get {
                return ResourceManager.GetString("Notification_Email_InvalidPropertyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email max email length.
        /// </summary>
        public static string Notification_Email_MaxEmailLength {
            get {
                return ResourceManager.GetString("Notification_Email_MaxEmailLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email not found.
        /// </summary>
        public static string Notification_Email_NotFound {
            get {
                return ResourceManager.GetString("Notification_Email_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification email undefined email.
        /// </summary>
        public static string Notification_Email_UndefinedEmail {
            get {
                return ResourceManager.GetString("Notification_Email_UndefinedEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not implemented linux: {0}.
        /// </summary>
        public static string NotImplemented_Linux {
            get {
                return ResourceManager.GetString("NotImplemented_Linux", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number of tags.
        /// </summary>
        public static string Number_of_tags {
            get {
                return ResourceManager.GetString("Number_of_tags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object bigger than window unresizable object message.
        /// </summary>
        public static string ObjectBiggerThanWindow_UnresizableObjectMessage {
            get {
                return ResourceManager.GetString("ObjectBiggerThanWindow_UnresizableObjectMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object tags data grid copy error: {0}.
        /// </summary>
        public static string ObjectTagsDataGrid_CopyError {
            get {
                return ResourceManager.GetString("ObjectTagsDataGrid_CopyError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object tags data grid paste error: {0}.
        /// </summary>
        public static string ObjectTagsDataGrid_PasteError {
            get {
                return ResourceManager.GetString("ObjectTagsDataGrid_PasteError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc erro adicionar item: {0}, {1}.
        /// </summary>
        public static string OPC_Erro_AdicionarItem {
            get {
                return ResourceManager.GetString("OPC_Erro_AdicionarItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc ua browser wait.
        /// </summary>
        public static string OPC_UA_Browser_Wait {
            get {
                return ResourceManager.GetString("OPC_UA_Browser_Wait", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc access none.
        /// </summary>
        public static string OpcAccess_None {
            get {
                return ResourceManager.GetString("OpcAccess_None", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc access read.
        /// </summary>
        public static string OpcAccess_Read {
            get {
                return ResourceManager.GetString("OpcAccess_Read", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc access read write.
        /// </summary>
        public static string OpcAccess_ReadWrite {
            get {
                return ResourceManager.GetString("OpcAccess_ReadWrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc access write.
        /// </summary>
        public static string OpcAccess_Write {
            get {
                return ResourceManager.GetString("OpcAccess_Write", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc copied.
        /// </summary>
        public static string OpcCopied {
            get {
                return ResourceManager.GetString("OpcCopied", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc da browser error: {0}.
        /// </summary>
        public static string OpcDa_Browser_Error {
            get {
                return ResourceManager.GetString("OpcDa_Browser_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcda browser not implemented.
        /// </summary>
        public static string OPCDA_Browser_NotImplemented {
            get {
                return ResourceManager.GetString("OPCDA_Browser_NotImplemented", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc da browser status ok.
        /// </summary>
        public static string OpcDa_Browser_Status_OK {
            get {
                return ResourceManager.GetString("OpcDa_Browser_Status_OK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc da browser status unspecified error.
        /// </summary>
        public static string OpcDa_Browser_Status_UnspecifiedError {
            get {
                return ResourceManager.GetString("OpcDa_Browser_Status_UnspecifiedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcda server not register: {0}, {1}.
        /// </summary>
        public static string OPCDA_ServerNotRegister {
            get {
                return ResourceManager.GetString("OPCDA_ServerNotRegister", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcda write error server not available: {0}.
        /// </summary>
        public static string OPCDA_WriteError_ServerNotAvailable {
            get {
                return ResourceManager.GetString("OPCDA_WriteError_ServerNotAvailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcda group exception: {0}, {1}, {2}.
        /// </summary>
        public static string OPCDAGroup_Exception {
            get {
                return ResourceManager.GetString("OPCDAGroup_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc group initial write error: {0}, {1}.
        /// </summary>
        public static string OPCGroup_InitialWriteError {
            get {
                return ResourceManager.GetString("OPCGroup_InitialWriteError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc group item read: {0}, {1}, {2}, {3}, {4}.
        /// </summary>
        public static string OPCGroup_ItemRead {
            get {
                return ResourceManager.GetString("OPCGroup_ItemRead", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc group item read error: {0}, {1}.
        /// </summary>
        public static string OPCGroup_ItemReadError {
            get {
                return ResourceManager.GetString("OPCGroup_ItemReadError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc group item written: {0}, {1}, {2}, {3}, {4}.
        /// </summary>
        public static string OPCGroup_ItemWritten {
            get {
                return ResourceManager.GetString("OPCGroup_ItemWritten", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc group write error: {0}, {1}, {2}.
        /// </summary>
        public static string OPCGroup_WriteError {
            get {
                return ResourceManager.GetString("OPCGroup_WriteError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc hda error insert replace.
        /// </summary>
        public static string OpcHDA_Error_InsertReplace {
            get {
                return ResourceManager.GetString("OpcHDA_Error_InsertReplace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc hda error read.
        /// </summary>
        public static string OpcHDA_Error_Read {
            get {
                return ResourceManager.GetString("OpcHDA_Error_Read", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opchda editor browse item error: {0}.
        /// </summary>
        public static string OPCHDAEditor_BrowseItemError {
            get {
                return ResourceManager.GetString("OPCHDAEditor_BrowseItemError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opchda editor item type not implemented.
        /// </summary>
        public static string OPCHDAEditor_ItemTypeNotImplemented {
            get {
                return ResourceManager.GetString("OPCHDAEditor_ItemTypeNotImplemented", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opchda engine get item handles error.
        /// </summary>
        public static string OPCHDAEngine_GetItemHandles_Error {
            get {
                return ResourceManager.GetString("OPCHDAEngine_GetItemHandles_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opchda engine name.
        /// </summary>
        public static string OPCHDAEngine_Name {
            get {
                return ResourceManager.GetString("OPCHDAEngine_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opchda engine read error.
        /// </summary>
        public static string OPCHDAEngine_Read_Error {
            get {
                return ResourceManager.GetString("OPCHDAEngine_Read_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opchda engine read value null.
        /// </summary>
        public static string OPCHDAEngine_ReadValueNull {
            get {
                return ResourceManager.GetString("OPCHDAEngine_ReadValueNull", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc server processe event error: {0}.
        /// </summary>
        public static string OPCServer_ProcesseEventError {
            get {
                return ResourceManager.GetString("OPCServer_ProcesseEventError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc server ua configuration error.
        /// </summary>
        public static string OPCServer_UA_ConfigurationError {
            get {
                return ResourceManager.GetString("OPCServer_UA_ConfigurationError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcua async.
        /// </summary>
        public static string OPCUA_Async {
            get {
                return ResourceManager.GetString("OPCUA_Async", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcua editor.
        /// </summary>
        public static string OPCUA_Editor {
            get {
                return ResourceManager.GetString("OPCUA_Editor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcua sign encrypt.
        /// </summary>
        public static string OPCUA_Sign_Encrypt {
            get {
                return ResourceManager.GetString("OPCUA_Sign_Encrypt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcua sync.
        /// </summary>
        public static string OPCUA_Sync {
            get {
                return ResourceManager.GetString("OPCUA_Sync", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc ua client error browse: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string OpcUaClient_Error_Browse {
            get {
                return ResourceManager.GetString("OpcUaClient_Error_Browse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opc ua server failure stopped: {0}.
        /// </summary>
        public static string OpcUaServer_FailureStopped {
            get {
                return ResourceManager.GetString("OpcUaServer_FailureStopped", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opcua server started.
        /// </summary>
        public static string OPCUAServer_Started {
            get {
                return ResourceManager.GetString("OPCUAServer_Started", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open doc eng password dlg saving doc msg.
        /// </summary>
        public static string OpenDocEngPasswordDlg_SavingDocMsg {
            get {
                return ResourceManager.GetString("OpenDocEngPasswordDlg_SavingDocMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open document file doesnt exists: {0}.
        /// </summary>
        public static string OpenDocument_FileDoesntExists {
            get {
                return ResourceManager.GetString("OpenDocument_FileDoesntExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open project error: {0}.
        /// </summary>
        public static string OpenProjectError {
            get {
                return ResourceManager.GetString("OpenProjectError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open project error engineering access: {0}.
        /// </summary>
        public static string OpenProjectErrorEngineeringAccess {
            get {
                return ResourceManager.GetString("OpenProjectErrorEngineeringAccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open tag integration exception: {0}.
        /// </summary>
        public static string OpenTagIntegration_Exception {
            get {
                return ResourceManager.GetString("OpenTagIntegration_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open tag integration viewer only.
        /// </summary>
        public static string OpenTagIntegration_ViewerOnly {
            get {
                return ResourceManager.GetString("OpenTagIntegration_ViewerOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open viewer crash: {0}.
        /// </summary>
        public static string OpenViewer_Crash {
            get {
                return ResourceManager.GetString("OpenViewer_Crash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Output save: {0}, {1}, {2}, {3}, {4}.
        /// </summary>
        public static string OutputSave {
            get {
                return ResourceManager.GetString("OutputSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Output save with time: {0}, {1}, {2}, {3}, {4}.
        /// </summary>
        public static string OutputSaveWithTime {
            get {
                return ResourceManager.GetString("OutputSaveWithTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Over system tag error.
        /// </summary>
        public static string overSystemTagError {
            get {
                return ResourceManager.GetString("overSystemTagError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paste image exception: {0}.
        /// </summary>
        public static string PasteImage_Exception {
            get {
                return ResourceManager.GetString("PasteImage_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paste image extension invalid.
        /// </summary>
        public static string PasteImage_Extension_Invalid {
            get {
                return ResourceManager.GetString("PasteImage_Extension_Invalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pen spc not configured: {0}, {1}.
        /// </summary>
        public static string Pen_SPC_NotConfigured {
            get {
                return ResourceManager.GetString("Pen_SPC_NotConfigured", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pena invalid type: {0}.
        /// </summary>
        public static string Pena_InvalidType {
            get {
                return ResourceManager.GetString("Pena_InvalidType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library add tags to group.
        /// </summary>
        public static string PHIFunctionLibrary_AddTagsToGroup {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_AddTagsToGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library add tags to group 1.
        /// </summary>
        public static string PHIFunctionLibrary_AddTagsToGroup1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_AddTagsToGroup1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library create tags group.
        /// </summary>
        public static string PHIFunctionLibrary_CreateTagsGroup {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_CreateTagsGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library delete tags group.
        /// </summary>
        public static string PHIFunctionLibrary_DeleteTagsGroup {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_DeleteTagsGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library dorva rex open tag integration.
        /// </summary>
        public static string PHIFunctionLibrary_DorvaRex_OpenTagIntegration {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_DorvaRex_OpenTagIntegration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library get tags from group.
        /// </summary>
        public static string PHIFunctionLibrary_GetTagsFromGroup {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_GetTagsFromGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application app path.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_AppPath {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_AppPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application disconnect viewer.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_DisconnectViewer {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_DisconnectViewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application get language.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_GetLanguage {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_GetLanguage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application get translation.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_GetTranslation {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_GetTranslation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application open data watcher.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_OpenDataWatcher {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_OpenDataWatcher", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application open registe license.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_OpenRegisteLicense {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_OpenRegisteLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application output.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_Output {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_Output", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application pause engines.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_PauseEngines {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_PauseEngines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application project path.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_ProjectPath {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_ProjectPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application restart engine.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_RestartEngine {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_RestartEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application run 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_Run1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_Run1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application run 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_Run2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_Run2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application run and wait 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_RunAndWait1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_RunAndWait1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application run and wait 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_RunAndWait2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_RunAndWait2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application run and wait 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_RunAndWait3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_RunAndWait3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application run and wait 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_RunAndWait4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_RunAndWait4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmail1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmail1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmail2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmail2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmail3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmail3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email recipient error: {0}.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmail_RecipientError {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmail_RecipientError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email sender error: {0}.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmail_SenderError {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmail_SenderError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email async 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmailAsync1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmailAsync1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send email async 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendEmailAsync3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendEmailAsync3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application send whats app.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SendWhatsApp {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SendWhatsApp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application set decimal numbers.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SetDecimalNumbers {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SetDecimalNumbers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application set language.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_SetLanguage {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_SetLanguage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application start engine.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_StartEngine {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_StartEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application stop app.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_StopApp {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_StopApp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application stop engine.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_StopEngine {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_StopEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application stop viewer.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_StopViewer {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_StopViewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi application unpause engines.
        /// </summary>
        public static string PHIFunctionLibrary_PHIApplication_UnpauseEngines {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIApplication_UnpauseEngines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers append tags.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_AppendTags {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_AppendTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers append tags 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_AppendTags1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_AppendTags1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers browse item.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_BrowseItem {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_BrowseItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers create.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_Create {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_Create", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers delete.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_Delete {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers get driver header.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_GetDriverHeader {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_GetDriverHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers get driver tags list.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_GetDriverTagsList {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_GetDriverTagsList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers remove tags.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_RemoveTags {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_RemoveTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers remove tags 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_RemoveTags1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_RemoveTags1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers set driver headers.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_SetDriverHeaders {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_SetDriverHeaders", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers set refresh time on read.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_SetRefreshTimeOnRead {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_SetRefreshTimeOnRead", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers set tag changed on write.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_SetTagChangedOnWrite {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_SetTagChangedOnWrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers set trigger on read.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_SetTriggerOnRead {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_SetTriggerOnRead", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi drivers set trigger on write.
        /// </summary>
        public static string PHIFunctionLibrary_PHIDrivers_SetTriggerOnWrite {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIDrivers_SetTriggerOnWrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file copy 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Copy2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Copy2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file copy 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Copy3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Copy3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file create 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Create1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Create1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file create 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Create2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Create2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file create directory 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_CreateDirectory1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_CreateDirectory1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file create directory 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_CreateDirectory2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_CreateDirectory2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file delete 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Delete1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Delete1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file delete 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Delete2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Delete2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file delete directory 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_DeleteDirectory1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_DeleteDirectory1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file delete directory 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_DeleteDirectory2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_DeleteDirectory2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file delete directory 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_DeleteDirectory3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_DeleteDirectory3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file delete directory 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_DeleteDirectory4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_DeleteDirectory4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file directory exists.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_DirectoryExists {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_DirectoryExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file enumerate directories.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_EnumerateDirectories {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_EnumerateDirectories", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file enumerate files.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_EnumerateFiles {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_EnumerateFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file file exists 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_fileExists1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_fileExists1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file get directories.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_GetDirectories {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_GetDirectories", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file get directory root.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_GetDirectoryRoot {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_GetDirectoryRoot", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file get file name.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_GetFileName {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_GetFileName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file get file name without extension.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_GetFileNameWithoutExtension {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_GetFileNameWithoutExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file get files.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_GetFiles {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_GetFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file linecount 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_linecount1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_linecount1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file move 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Move2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Move2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file move 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_Move3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_Move3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file move directory.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_MoveDirectory {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_MoveDirectory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file readbuffer 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_readbuffer1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_readbuffer1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file readline 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_readline1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_readline1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file write 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_write1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_write1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi file write line 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFile_writeLine1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFile_writeLine1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi find file.
        /// </summary>
        public static string PHIFunctionLibrary_PHIFindFile {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIFindFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi graphics save all graphics as html.
        /// </summary>
        public static string PHIFunctionLibrary_PHIGraphics_SaveAllGraphicsAsHTML {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIGraphics_SaveAllGraphicsAsHTML", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi graphics save all templates as html.
        /// </summary>
        public static string PHIFunctionLibrary_PHIGraphics_SaveAllTemplatesAsHTML {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIGraphics_SaveAllTemplatesAsHTML", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi graphics save graphic as html.
        /// </summary>
        public static string PHIFunctionLibrary_PHIGraphics_SaveGraphicAsHTML {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIGraphics_SaveGraphicAsHTML", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi graphics save template as html.
        /// </summary>
        public static string PHIFunctionLibrary_PHIGraphics_SaveTemplateAsHTML {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIGraphics_SaveTemplateAsHTML", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs 5.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs5 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math abs 6.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Abs6 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Abs6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math acos.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Acos {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Acos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math asin.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Asin {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Asin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math atan.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Atan {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Atan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math atan 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Atan2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Atan2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math big mul.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_BigMul {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_BigMul", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math ceiling.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Ceiling {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Ceiling", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math ceiling 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Ceiling1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Ceiling1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math circle area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_CircleArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_CircleArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math circle sector area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_CircleSectorArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_CircleSectorArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert matrix to tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertMatrixToTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertMatrixToTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert tag to band matrix.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertTagToBandMatrix {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertTagToBandMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert tag to matrix.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertTagToMatrix {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertTagToMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert tag to symmetric band matrix.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertTagToSymmetricBandMatrix {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertTagToSymmetricBandMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert tag to symmetric matrix.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertTagToSymmetricMatrix {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertTagToSymmetricMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert tag to tridiagonal matrix.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertTagToTridiagonalMatrix {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertTagToTridiagonalMatrix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert tag to vector.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertTagToVector {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertTagToVector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math convert vector to tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_ConvertVectorToTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_ConvertVectorToTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math cos.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Cos {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Cos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math cosh.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Cosh {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Cosh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math cylinder volume.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_CylinderVolume {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_CylinderVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math div rem.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_DivRem {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_DivRem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math div rem 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_DivRem1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_DivRem1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math exp.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Exp {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Exp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math floor.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Floor {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Floor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math floor 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Floor1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Floor1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math get e.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_GetE {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_GetE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math get pi.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_GetPI {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_GetPI", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math ieee remainder.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_IEEERemainder {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_IEEERemainder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math log.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Log {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Log", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math log 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Log1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Log1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math log 10.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Log10 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Log10", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 10.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max10 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max10", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 5.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max5 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 6.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max6 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 7.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max7 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 8.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max8 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max8", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math max 9.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Max9 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Max9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 10.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min10 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min10", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 5.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min5 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 6.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min6 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 7.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min7 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 8.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min8 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min8", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math min 9.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Min9 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Min9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math pow.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Pow {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Pow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math pyramid volume.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_PyramidVolume {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_PyramidVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math rectangle area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_RectangleArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_RectangleArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 5.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round5 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 6.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round6 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math round 7.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Round7 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Round7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign 4.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign4 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign 5.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign5 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sign 6.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sign6 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sign6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sin.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sin {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sinh.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sinh {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sinh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sphere area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_SphereArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_SphereArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sphere volume.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_SphereVolume {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_SphereVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math sqrt.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Sqrt {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Sqrt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math square area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_SquareArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_SquareArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math square area diagonal.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_SquareAreaDiagonal {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_SquareAreaDiagonal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math tan.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Tan {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Tan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math tanh.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Tanh {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Tanh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math trapezoid area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_TrapezoidArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_TrapezoidArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math triangle area.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_TriangleArea {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_TriangleArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math truncate.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Truncate {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Truncate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math truncate 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_Truncate1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_Truncate1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi math tube cylinder volume.
        /// </summary>
        public static string PHIFunctionLibrary_PHIMath_TubeCylinderVolume {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIMath_TubeCylinderVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi screen close graphics.
        /// </summary>
        public static string PHIFunctionLibrary_PHIScreen_CloseGraphics {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIScreen_CloseGraphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi screen close graphics no parameters.
        /// </summary>
        public static string PHIFunctionLibrary_PHIScreen_CloseGraphics_NoParameters {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIScreen_CloseGraphics_NoParameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi screen get mouse position.
        /// </summary>
        public static string PHIFunctionLibrary_PHIScreen_GetMousePosition {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIScreen_GetMousePosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi screen open graphics.
        /// </summary>
        public static string PHIFunctionLibrary_PHIScreen_OpenGraphics {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIScreen_OpenGraphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi screen open graphics screen tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHIScreen_OpenGraphicsScreenTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIScreen_OpenGraphicsScreenTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi screen open graphics screen tag dic.
        /// </summary>
        public static string PHIFunctionLibrary_PHIScreen_OpenGraphicsScreenTagDic {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHIScreen_OpenGraphicsScreenTagDic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security add user.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AddUser {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AddUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security all profiles.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AllProfiles {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AllProfiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security all users.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AllUsers {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AllUsers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security all users names.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AllUsersNames {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AllUsersNames", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security audit log.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AuditLog {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AuditLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security audit log 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AuditLog1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AuditLog1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security audit log 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_AuditLog2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_AuditLog2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security change user password.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ChangeUserPassword {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ChangeUserPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security change user password 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ChangeUserPassword1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ChangeUserPassword1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security change user password 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ChangeUserPassword2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ChangeUserPassword2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security change user profile.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ChangeUserProfile {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ChangeUserProfile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security current user.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_CurrentUser {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_CurrentUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security current user name.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_CurrentUserName {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_CurrentUserName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get current profile.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetCurrentProfile {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetCurrentProfile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get initial user.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetInitialUser {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetInitialUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get object can do action 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetObjectCanDoAction1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetObjectCanDoAction1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get object can do action 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetObjectCanDoAction2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetObjectCanDoAction2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get object can e sign 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetObjectCanESign1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetObjectCanESign1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get object can e sign 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetObjectCanESign2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetObjectCanESign2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security get user profile.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_GetUserProfile {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_GetUserProfile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 5.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login5 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 6.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login6 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 7.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login7 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login7", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security login 8.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Login8 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Login8", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security logoff.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_Logoff {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_Logoff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security profile count.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ProfileCount {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ProfileCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security remove user.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_RemoveUser {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_RemoveUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security set initial user.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_SetInitialUser {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_SetInitialUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security set object can do action 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_SetObjectCanDoAction1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_SetObjectCanDoAction1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security set object can do action 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_SetObjectCanDoAction2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_SetObjectCanDoAction2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security set object can e sign 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_SetObjectCanESign1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_SetObjectCanESign1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security set object can e sign 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_SetObjectCanESign2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_SetObjectCanESign2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security show e sign window.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ShowESignWindow {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ShowESignWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security validate esign.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ValidateEsign {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ValidateEsign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi security validate esign 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHISecurity_ValidateEsign1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHISecurity_ValidateEsign1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag add dynamic tag 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_AddDynamicTag1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_AddDynamicTag1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag add dynamic tag 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_AddDynamicTag2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_AddDynamicTag2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag add dynamic tag 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_AddDynamicTag3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_AddDynamicTag3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag change tag property 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_ChangeTagProperty2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_ChangeTagProperty2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag change tag property user function 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_ChangeTagPropertyUserFunction2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_ChangeTagPropertyUserFunction2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag clear dynamic tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_ClearDynamicTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_ClearDynamicTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag copy.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Copy {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Copy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag copy 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Copy2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Copy2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag create.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Create {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Create", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag create array.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_CreateArray {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_CreateArray", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag create dynamic tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_CreateDynamicTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_CreateDynamicTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag create tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_CreateTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_CreateTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag delete tag.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_DeleteTag {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_DeleteTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag dynamic length.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_DynamicLength {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_DynamicLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag filter.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Filter {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Filter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag filter 1.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Filter1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Filter1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag filter 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Filter2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Filter2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag filter 3.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_Filter3 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_Filter3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get alarm history info.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetAlarmHistoryInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetAlarmHistoryInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get alarm info.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetAlarmInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetAlarmInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get communication info.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetCommunicationInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetCommunicationInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get history info.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetHistoryInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetHistoryInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get list of tags.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetListOfTags {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetListOfTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get simulation info.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetSimulationInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetSimulationInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get triggers info.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetTriggersInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetTriggersInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag get value.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_GetValue {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_GetValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag remove dynamic tag 2.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_RemoveDynamicTag2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_RemoveDynamicTag2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag remove tag communication.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_RemoveTagCommunication {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_RemoveTagCommunication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag start tag simulation.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_StartTagSimulation {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_StartTagSimulation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library phi tag stop tag simulation.
        /// </summary>
        public static string PHIFunctionLibrary_PHITag_StopTagSimulation {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_PHITag_StopTagSimulation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library remove tags from group.
        /// </summary>
        public static string PHIFunctionLibrary_RemoveTagsFromGroup {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_RemoveTagsFromGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library remove tags from group 1.
        /// </summary>
        public static string PHIFunctionLibrary_RemoveTagsFromGroup1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_RemoveTagsFromGroup1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library shutdown windows.
        /// </summary>
        public static string PHIFunctionLibrary_ShutdownWindows {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_ShutdownWindows", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sleep.
        /// </summary>
        public static string PHIFunctionLibrary_Sleep {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_Sleep", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag create notification.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_CreateNotification {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_CreateNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag delete notification.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_DeleteNotification {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_DeleteNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag get alarm config.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_GetAlarmConfig {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_GetAlarmConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag get notification info.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_GetNotificationInfo {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_GetNotificationInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag get notification info 1.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_GetNotificationInfo1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_GetNotificationInfo1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag get save hist.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_GetSaveHist {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_GetSaveHist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag set alarm config.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_SetAlarmConfig {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_SetAlarmConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tag set save hist.
        /// </summary>
        public static string PHIFunctionLibrary_SVTag_SetSaveHist {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTag_SetSaveHist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tags get bit 1.
        /// </summary>
        public static string PHIFunctionLibrary_SVTags_GetBit1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTags_GetBit1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tags get bit 2.
        /// </summary>
        public static string PHIFunctionLibrary_SVTags_GetBit2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTags_GetBit2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tags set bit 1.
        /// </summary>
        public static string PHIFunctionLibrary_SVTags_SetBit1 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTags_SetBit1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library sv tags set bit 2.
        /// </summary>
        public static string PHIFunctionLibrary_SVTags_SetBit2 {
            get {
                return ResourceManager.GetString("PHIFunctionLibrary_SVTags_SetBit2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi function library editor name.
        /// </summary>
        public static string PHIFunctionLibraryEditor_Name {
            get {
                return ResourceManager.GetString("PHIFunctionLibraryEditor_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi report error change format empty format.
        /// </summary>
        public static string PHIReport_Error_ChangeFormat_EmptyFormat {
            get {
                return ResourceManager.GetString("PHIReport_Error_ChangeFormat_EmptyFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi report error change format empty path.
        /// </summary>
        public static string PHIReport_Error_ChangeFormat_EmptyPath {
            get {
                return ResourceManager.GetString("PHIReport_Error_ChangeFormat_EmptyPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi report error change format exception: {0}.
        /// </summary>
        public static string PHIReport_Error_ChangeFormat_Exception {
            get {
                return ResourceManager.GetString("PHIReport_Error_ChangeFormat_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi report error change format not found: {0}.
        /// </summary>
        public static string PHIReport_Error_ChangeFormat_NotFound {
            get {
                return ResourceManager.GetString("PHIReport_Error_ChangeFormat_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi report error print exception: {0}.
        /// </summary>
        public static string PHIReport_Error_Print_Exception {
            get {
                return ResourceManager.GetString("PHIReport_Error_Print_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phi report error print not found: {0}.
        /// </summary>
        public static string PHIReport_Error_Print_NotFound {
            get {
                return ResourceManager.GetString("PHIReport_Error_Print_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pre caching ending: {0}.
        /// </summary>
        public static string PreCaching_Ending {
            get {
                return ResourceManager.GetString("PreCaching_Ending", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pre caching screen ending: {0}, {1}.
        /// </summary>
        public static string PreCaching_Screen_Ending {
            get {
                return ResourceManager.GetString("PreCaching_Screen_Ending", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pre caching screen starting: {0}, {1}.
        /// </summary>
        public static string PreCaching_Screen_Starting {
            get {
                return ResourceManager.GetString("PreCaching_Screen_Starting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pre caching starting: {0}.
        /// </summary>
        public static string PreCaching_Starting {
            get {
                return ResourceManager.GetString("PreCaching_Starting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pre caching tab ending: {0}, {1}.
        /// </summary>
        public static string PreCaching_Tab_Ending {
            get {
                return ResourceManager.GetString("PreCaching_Tab_Ending", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Progress bar adding tags.
        /// </summary>
        public static string ProgressBar_AddingTags {
            get {
                return ResourceManager.GetString("ProgressBar_AddingTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Progress bar pasting tags.
        /// </summary>
        public static string ProgressBar_PastingTags {
            get {
                return ResourceManager.GetString("ProgressBar_PastingTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Progress bar removing tags.
        /// </summary>
        public static string ProgressBar_RemovingTags {
            get {
                return ResourceManager.GetString("ProgressBar_RemovingTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Progress bar saving tags.
        /// </summary>
        public static string ProgressBar_SavingTags {
            get {
                return ResourceManager.GetString("ProgressBar_SavingTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project.
        /// </summary>
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project migration backup.
        /// </summary>
        public static string Project_Migration_Backup {
            get {
                return ResourceManager.GetString("Project_Migration_Backup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project migration backup title.
        /// </summary>
        public static string Project_Migration_Backup_Title {
            get {
                return ResourceManager.GetString("Project_Migration_Backup_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project driver error.
        /// </summary>
        public static string ProjectDriver_Error {
            get {
                return ResourceManager.GetString("ProjectDriver_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid angle fixed angle.
        /// </summary>
        public static string PropertyGrid_Angle_FixedAngle {
            get {
                return ResourceManager.GetString("PropertyGrid_Angle_FixedAngle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid angle relative to.
        /// </summary>
        public static string PropertyGrid_Angle_RelativeTo {
            get {
                return ResourceManager.GetString("PropertyGrid_Angle_RelativeTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid border thickness.
        /// </summary>
        public static string PropertyGrid_BorderThickness {
            get {
                return ResourceManager.GetString("PropertyGrid_BorderThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid border thickness bottom.
        /// </summary>
        public static string PropertyGrid_BorderThickness_Bottom {
            get {
                return ResourceManager.GetString("PropertyGrid_BorderThickness_Bottom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid border thickness left.
        /// </summary>
        public static string PropertyGrid_BorderThickness_Left {
            get {
                return ResourceManager.GetString("PropertyGrid_BorderThickness_Left", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid border thickness right.
        /// </summary>
        public static string PropertyGrid_BorderThickness_Right {
            get {
                return ResourceManager.GetString("PropertyGrid_BorderThickness_Right", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid border thickness top.
        /// </summary>
        public static string PropertyGrid_BorderThickness_Top {
            get {
                return ResourceManager.GetString("PropertyGrid_BorderThickness_Top", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes.
        /// </summary>
        public static string PropertyGrid_Brushes {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes alarm acked.
        /// </summary>
        public static string PropertyGrid_Brushes_AlarmAcked {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_AlarmAcked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes alarm activated.
        /// </summary>
        public static string PropertyGrid_Brushes_AlarmActivated {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_AlarmActivated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes alarm normalized.
        /// </summary>
        public static string PropertyGrid_Brushes_AlarmNormalized {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_AlarmNormalized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes alternated line.
        /// </summary>
        public static string PropertyGrid_Brushes_AlternatedLine {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_AlternatedLine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes background.
        /// </summary>
        public static string PropertyGrid_Brushes_Background {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_Background", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes background pressed.
        /// </summary>
        public static string PropertyGrid_Brushes_BackgroundPressed {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_BackgroundPressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes border.
        /// </summary>
        public static string PropertyGrid_Brushes_Border {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_Border", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes column header background.
        /// </summary>
        public static string PropertyGrid_Brushes_ColumnHeaderBackground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_ColumnHeaderBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes column header foreground.
        /// </summary>
        public static string PropertyGrid_Brushes_ColumnHeaderForeground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_ColumnHeaderForeground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes fill.
        /// </summary>
        public static string PropertyGrid_Brushes_Fill {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_Fill", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes font color.
        /// </summary>
        public static string PropertyGrid_Brushes_FontColor {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_FontColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes foreground.
        /// </summary>
        public static string PropertyGrid_Brushes_Foreground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_Foreground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes grid color.
        /// </summary>
        public static string PropertyGrid_Brushes_GridColor {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_GridColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes header background.
        /// </summary>
        public static string PropertyGrid_Brushes_HeaderBackground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_HeaderBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes header foreground.
        /// </summary>
        public static string PropertyGrid_Brushes_HeaderForeground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_HeaderForeground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes highlight.
        /// </summary>
        public static string PropertyGrid_Brushes_Highlight {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_Highlight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes legend background.
        /// </summary>
        public static string PropertyGrid_Brushes_LegendBackground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_LegendBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes legend border color.
        /// </summary>
        public static string PropertyGrid_Brushes_LegendBorderColor {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_LegendBorderColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes line color.
        /// </summary>
        public static string PropertyGrid_Brushes_LineColor {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_LineColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes mouse over.
        /// </summary>
        public static string PropertyGrid_Brushes_MouseOver {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_MouseOver", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes plot area.
        /// </summary>
        public static string PropertyGrid_Brushes_PlotArea {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_PlotArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes row header background.
        /// </summary>
        public static string PropertyGrid_Brushes_RowHeaderBackground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_RowHeaderBackground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes row header foreground.
        /// </summary>
        public static string PropertyGrid_Brushes_RowHeaderForeground {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_RowHeaderForeground", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes selected.
        /// </summary>
        public static string PropertyGrid_Brushes_Selected {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_Selected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes selected line.
        /// </summary>
        public static string PropertyGrid_Brushes_SelectedLine {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_SelectedLine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid brushes selected tab header.
        /// </summary>
        public static string PropertyGrid_Brushes_SelectedTabHeader {
            get {
                return ResourceManager.GetString("PropertyGrid_Brushes_SelectedTabHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config actions.
        /// </summary>
        public static string PropertyGrid_Config_Actions {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Actions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config actions actions target.
        /// </summary>
        public static string PropertyGrid_Config_Actions_ActionsTarget {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Actions_ActionsTarget", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config actions screen tags picker.
        /// </summary>
        public static string PropertyGrid_Config_Actions_ScreenTagsPicker {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Actions_ScreenTagsPicker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config actions self close.
        /// </summary>
        public static string PropertyGrid_Config_Actions_SelfClose {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Actions_SelfClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config actions toggle tag.
        /// </summary>
        public static string PropertyGrid_Config_Actions_ToggleTag {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Actions_ToggleTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config action type.
        /// </summary>
        public static string PropertyGrid_Config_ActionType {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ActionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarm config enable commentary.
        /// </summary>
        public static string PropertyGrid_Config_AlarmConfig_EnableCommentary {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmConfig_EnableCommentary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarm config filters.
        /// </summary>
        public static string PropertyGrid_Config_AlarmConfig_Filters {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmConfig_Filters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarm config tag config.
        /// </summary>
        public static string PropertyGrid_Config_AlarmConfig_TagConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmConfig_TagConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarm config type filter.
        /// </summary>
        public static string PropertyGrid_Config_AlarmConfig_TypeFilter {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmConfig_TypeFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarm configuration.
        /// </summary>
        public static string PropertyGrid_Config_AlarmConfiguration {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarm configuration type.
        /// </summary>
        public static string PropertyGrid_Config_AlarmConfiguration_Type {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmConfiguration_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config alarms notification.
        /// </summary>
        public static string PropertyGrid_Config_AlarmsNotification {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AlarmsNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config auto scroll.
        /// </summary>
        public static string PropertyGrid_Config_AutoScroll {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_AutoScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config block in dash boards.
        /// </summary>
        public static string PropertyGrid_Config_BlockInDashBoards {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_BlockInDashBoards", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config button momentary.
        /// </summary>
        public static string PropertyGrid_Config_ButtonMomentary {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ButtonMomentary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config button momentary not pressed.
        /// </summary>
        public static string PropertyGrid_Config_ButtonMomentary_NotPressed {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ButtonMomentary_NotPressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config button momentary pressed.
        /// </summary>
        public static string PropertyGrid_Config_ButtonMomentary_Pressed {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ButtonMomentary_Pressed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config button momentary tag.
        /// </summary>
        public static string PropertyGrid_Config_ButtonMomentary_Tag {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ButtonMomentary_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config button style.
        /// </summary>
        public static string PropertyGrid_Config_ButtonStyle {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ButtonStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config button type.
        /// </summary>
        public static string PropertyGrid_Config_ButtonType {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ButtonType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config can resize.
        /// </summary>
        public static string PropertyGrid_Config_CanResize {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_CanResize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config cell auto size.
        /// </summary>
        public static string PropertyGrid_Config_CellAutoSize {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_CellAutoSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config cells font.
        /// </summary>
        public static string PropertyGrid_Config_CellsFont {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_CellsFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config cells height.
        /// </summary>
        public static string PropertyGrid_Config_CellsHeight {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_CellsHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config cells spacing.
        /// </summary>
        public static string PropertyGrid_Config_CellsSpacing {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_CellsSpacing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config chart configuration.
        /// </summary>
        public static string PropertyGrid_Config_ChartConfiguration {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ChartConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config chart title.
        /// </summary>
        public static string PropertyGrid_Config_ChartTitle {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ChartTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config column index.
        /// </summary>
        public static string PropertyGrid_Config_ColumnIndex {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ColumnIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config column name.
        /// </summary>
        public static string PropertyGrid_Config_ColumnName {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ColumnName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config column width.
        /// </summary>
        public static string PropertyGrid_Config_ColumnWidth {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ColumnWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config corner radius.
        /// </summary>
        public static string PropertyGrid_Config_CornerRadius {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_CornerRadius", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config data grid config.
        /// </summary>
        public static string PropertyGrid_Config_DataGridConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_DataGridConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config data source.
        /// </summary>
        public static string PropertyGrid_Config_DataSource {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_DataSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config depth index.
        /// </summary>
        public static string PropertyGrid_Config_DepthIndex {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_DepthIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config dialog.
        /// </summary>
        public static string PropertyGrid_Config_Dialog {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Dialog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config enable movement.
        /// </summary>
        public static string PropertyGrid_Config_EnableMovement {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_EnableMovement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config esign.
        /// </summary>
        public static string PropertyGrid_Config_Esign {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Esign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config font.
        /// </summary>
        public static string PropertyGrid_Config_Font {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Font", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config full screen.
        /// </summary>
        public static string PropertyGrid_Config_FullScreen {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_FullScreen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config gif auto play.
        /// </summary>
        public static string PropertyGrid_Config_GIFAutoPlay {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_GIFAutoPlay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config grid config.
        /// </summary>
        public static string PropertyGrid_Config_GridConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_GridConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config header font.
        /// </summary>
        public static string PropertyGrid_Config_HeaderFont {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_HeaderFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config header height.
        /// </summary>
        public static string PropertyGrid_Config_HeaderHeight {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_HeaderHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config horizontal scroll.
        /// </summary>
        public static string PropertyGrid_Config_HorizontalScroll {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_HorizontalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config input enabled.
        /// </summary>
        public static string PropertyGrid_Config_InputEnabled {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_InputEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config items.
        /// </summary>
        public static string PropertyGrid_Config_Items {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Items", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config keep background size.
        /// </summary>
        public static string PropertyGrid_Config_KeepBackgroundSize {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_KeepBackgroundSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config legend format.
        /// </summary>
        public static string PropertyGrid_Config_LegendFormat {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_LegendFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config legend size.
        /// </summary>
        public static string PropertyGrid_Config_LegendSize {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_LegendSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config legend size height.
        /// </summary>
        public static string PropertyGrid_Config_LegendSize_Height {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_LegendSize_Height", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config legend size width.
        /// </summary>
        public static string PropertyGrid_Config_LegendSize_Width {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_LegendSize_Width", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config line style.
        /// </summary>
        public static string PropertyGrid_Config_LineStyle {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_LineStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config menu config.
        /// </summary>
        public static string PropertyGrid_Config_MenuConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_MenuConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config menu orientation.
        /// </summary>
        public static string PropertyGrid_Config_MenuOrientation {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_MenuOrientation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config mtv config.
        /// </summary>
        public static string PropertyGrid_Config_MTVConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_MTVConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config net browser.
        /// </summary>
        public static string PropertyGrid_Config_NETBrowser {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_NETBrowser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config number of columns.
        /// </summary>
        public static string PropertyGrid_Config_NumberOfColumns {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_NumberOfColumns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config number of decimals.
        /// </summary>
        public static string PropertyGrid_Config_NumberOfDecimals {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_NumberOfDecimals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config number of rows.
        /// </summary>
        public static string PropertyGrid_Config_NumberOfRows {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_NumberOfRows", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config object tags.
        /// </summary>
        public static string PropertyGrid_Config_ObjectTags {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ObjectTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config order.
        /// </summary>
        public static string PropertyGrid_Config_Order {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Order", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config orientation.
        /// </summary>
        public static string PropertyGrid_Config_Orientation {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Orientation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config port.
        /// </summary>
        public static string PropertyGrid_Config_Port {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config rbs database prefix.
        /// </summary>
        public static string PropertyGrid_Config_Rbs_DatabasePrefix {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Rbs_DatabasePrefix", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config rbs description.
        /// </summary>
        public static string PropertyGrid_Config_Rbs_Description {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Rbs_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config rbs frequency.
        /// </summary>
        public static string PropertyGrid_Config_Rbs_Frequency {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Rbs_Frequency", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config rbs is enabled.
        /// </summary>
        public static string PropertyGrid_Config_Rbs_IsEnabled {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Rbs_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config rbs priority.
        /// </summary>
        public static string PropertyGrid_Config_Rbs_Priority {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Rbs_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config rbs trigger.
        /// </summary>
        public static string PropertyGrid_Config_Rbs_Trigger {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Rbs_Trigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config refresh time.
        /// </summary>
        public static string PropertyGrid_Config_RefreshTime {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_RefreshTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config resize mode.
        /// </summary>
        public static string PropertyGrid_Config_ResizeMode {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ResizeMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config row height.
        /// </summary>
        public static string PropertyGrid_Config_RowHeight {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_RowHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config row index.
        /// </summary>
        public static string PropertyGrid_Config_RowIndex {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_RowIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config run scripts on open.
        /// </summary>
        public static string PropertyGrid_Config_RunScriptsOnOpen {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_RunScriptsOnOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config screen tags.
        /// </summary>
        public static string PropertyGrid_Config_ScreenTags {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ScreenTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config selected grid index.
        /// </summary>
        public static string PropertyGrid_Config_SelectedGridIndex {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SelectedGridIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config selected index.
        /// </summary>
        public static string PropertyGrid_Config_SelectedIndex {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SelectedIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config selected text.
        /// </summary>
        public static string PropertyGrid_Config_SelectedText {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SelectedText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config selected value.
        /// </summary>
        public static string PropertyGrid_Config_SelectedValue {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SelectedValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config show grid lines.
        /// </summary>
        public static string PropertyGrid_Config_ShowGridLines {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ShowGridLines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config show header.
        /// </summary>
        public static string PropertyGrid_Config_ShowHeader {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ShowHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config show header buttons.
        /// </summary>
        public static string PropertyGrid_Config_ShowHeaderButtons {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ShowHeaderButtons", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config show in task bar.
        /// </summary>
        public static string PropertyGrid_Config_ShowInTaskBar {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ShowInTaskBar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config single window.
        /// </summary>
        public static string PropertyGrid_Config_SingleWindow {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SingleWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config smart message config.
        /// </summary>
        public static string PropertyGrid_Config_SmartMessageConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SmartMessageConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config source file.
        /// </summary>
        public static string PropertyGrid_Config_SourceFile {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_SourceFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config spacing.
        /// </summary>
        public static string PropertyGrid_Config_Spacing {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Spacing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config start maximized.
        /// </summary>
        public static string PropertyGrid_Config_StartMaximized {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_StartMaximized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config stretch.
        /// </summary>
        public static string PropertyGrid_Config_Stretch {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Stretch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config tab config.
        /// </summary>
        public static string PropertyGrid_Config_TabConfig {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TabConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config table alignment.
        /// </summary>
        public static string PropertyGrid_Config_TableAlignment {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TableAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config text.
        /// </summary>
        public static string PropertyGrid_Config_Text {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config text wrapping.
        /// </summary>
        public static string PropertyGrid_Config_TextWrapping {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TextWrapping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config thickness.
        /// </summary>
        public static string PropertyGrid_Config_Thickness {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_Thickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config three states.
        /// </summary>
        public static string PropertyGrid_Config_ThreeStates {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ThreeStates", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config title format.
        /// </summary>
        public static string PropertyGrid_Config_TitleFormat {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TitleFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config title horizontal alignment.
        /// </summary>
        public static string PropertyGrid_Config_TitleHorizontalAlignment {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TitleHorizontalAlignment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config toggle button.
        /// </summary>
        public static string PropertyGrid_Config_ToggleButton {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ToggleButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config toggle button tag.
        /// </summary>
        public static string PropertyGrid_Config_ToggleButton_Tag {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_ToggleButton_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config trend configuration.
        /// </summary>
        public static string PropertyGrid_Config_TrendConfiguration {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TrendConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config trend customize area.
        /// </summary>
        public static string PropertyGrid_Config_TrendCustomizeArea {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_TrendCustomizeArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config url to open.
        /// </summary>
        public static string PropertyGrid_Config_UrlToOpen {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_UrlToOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config url video to open.
        /// </summary>
        public static string PropertyGrid_Config_URLVideoToOpen {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_URLVideoToOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config vertical scroll.
        /// </summary>
        public static string PropertyGrid_Config_VerticalScroll {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_VerticalScroll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config window location setting.
        /// </summary>
        public static string PropertyGrid_Config_WindowLocationSetting {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_WindowLocationSetting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid config window style.
        /// </summary>
        public static string PropertyGrid_Config_WindowStyle {
            get {
                return ResourceManager.GetString("PropertyGrid_Config_WindowStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid hot key.
        /// </summary>
        public static string PropertyGrid_HotKey {
            get {
                return ResourceManager.GetString("PropertyGrid_HotKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info cache.
        /// </summary>
        public static string PropertyGrid_Info_Cache {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Cache", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info cache instances.
        /// </summary>
        public static string PropertyGrid_Info_Cache_Instances {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Cache_Instances", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info cache is enabled.
        /// </summary>
        public static string PropertyGrid_Info_Cache_IsEnabled {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Cache_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info cache options.
        /// </summary>
        public static string PropertyGrid_Info_Cache_Options {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Cache_Options", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info cache pre cached graphics.
        /// </summary>
        public static string PropertyGrid_Info_Cache_PreCachedGraphics {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Cache_PreCachedGraphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info document template.
        /// </summary>
        public static string PropertyGrid_Info_DocumentTemplate {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_DocumentTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info line position x 1.
        /// </summary>
        public static string PropertyGrid_Info_LinePosition_X1 {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_LinePosition_X1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info line position x 2.
        /// </summary>
        public static string PropertyGrid_Info_LinePosition_X2 {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_LinePosition_X2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info line position y 1.
        /// </summary>
        public static string PropertyGrid_Info_LinePosition_Y1 {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_LinePosition_Y1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info line position y 2.
        /// </summary>
        public static string PropertyGrid_Info_LinePosition_Y2 {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_LinePosition_Y2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info name.
        /// </summary>
        public static string PropertyGrid_Info_Name {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info size.
        /// </summary>
        public static string PropertyGrid_Info_Size {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Size", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info size height.
        /// </summary>
        public static string PropertyGrid_Info_Size_Height {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Size_Height", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info size width.
        /// </summary>
        public static string PropertyGrid_Info_Size_Width {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Size_Width", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info title.
        /// </summary>
        public static string PropertyGrid_Info_Title {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info type.
        /// </summary>
        public static string PropertyGrid_Info_Type {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info window location.
        /// </summary>
        public static string PropertyGrid_Info_WindowLocation {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_WindowLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid info window size.
        /// </summary>
        public static string PropertyGrid_Info_WindowSize {
            get {
                return ResourceManager.GetString("PropertyGrid_Info_WindowSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid pressed border thickness.
        /// </summary>
        public static string PropertyGrid_PressedBorderThickness {
            get {
                return ResourceManager.GetString("PropertyGrid_PressedBorderThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid script mouse down.
        /// </summary>
        public static string PropertyGrid_Script_MouseDown {
            get {
                return ResourceManager.GetString("PropertyGrid_Script_MouseDown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid script on close.
        /// </summary>
        public static string PropertyGrid_Script_OnClose {
            get {
                return ResourceManager.GetString("PropertyGrid_Script_OnClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid script on open.
        /// </summary>
        public static string PropertyGrid_Script_OnOpen {
            get {
                return ResourceManager.GetString("PropertyGrid_Script_OnOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid script on while.
        /// </summary>
        public static string PropertyGrid_Script_OnWhile {
            get {
                return ResourceManager.GetString("PropertyGrid_Script_OnWhile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid script selection changed.
        /// </summary>
        public static string PropertyGrid_Script_SelectionChanged {
            get {
                return ResourceManager.GetString("PropertyGrid_Script_SelectionChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid security can close this graphic.
        /// </summary>
        public static string PropertyGrid_Security_CanCloseThisGraphic {
            get {
                return ResourceManager.GetString("PropertyGrid_Security_CanCloseThisGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid security can do action.
        /// </summary>
        public static string PropertyGrid_Security_CanDoAction {
            get {
                return ResourceManager.GetString("PropertyGrid_Security_CanDoAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid security can open this graphic.
        /// </summary>
        public static string PropertyGrid_Security_CanOpenThisGraphic {
            get {
                return ResourceManager.GetString("PropertyGrid_Security_CanOpenThisGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid set tags.
        /// </summary>
        public static string PropertyGrid_SetTags {
            get {
                return ResourceManager.GetString("PropertyGrid_SetTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag alarm config connection item.
        /// </summary>
        public static string PropertyGrid_Tag_AlarmConfig_ConnectionItem {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_AlarmConfig_ConnectionItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag alarm config formatted ts.
        /// </summary>
        public static string PropertyGrid_Tag_AlarmConfig_FormattedTs {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_AlarmConfig_FormattedTs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag alarm config save type.
        /// </summary>
        public static string PropertyGrid_Tag_AlarmConfig_SaveType {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_AlarmConfig_SaveType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag communication.
        /// </summary>
        public static string PropertyGrid_Tag_Communication {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_Communication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag description.
        /// </summary>
        public static string PropertyGrid_Tag_Description {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag eng units.
        /// </summary>
        public static string PropertyGrid_Tag_EngUnits {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_EngUnits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag initial value.
        /// </summary>
        public static string PropertyGrid_Tag_InitialValue {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_InitialValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag max value.
        /// </summary>
        public static string PropertyGrid_Tag_MaxValue {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_MaxValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag min value.
        /// </summary>
        public static string PropertyGrid_Tag_MinValue {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_MinValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag name.
        /// </summary>
        public static string PropertyGrid_Tag_Name {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag opc access.
        /// </summary>
        public static string PropertyGrid_Tag_OPCAccess {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_OPCAccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag retentive value.
        /// </summary>
        public static string PropertyGrid_Tag_RetentiveValue {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_RetentiveValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag selected member.
        /// </summary>
        public static string PropertyGrid_Tag_SelectedMember {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_SelectedMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag set point.
        /// </summary>
        public static string PropertyGrid_Tag_SetPoint {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_SetPoint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag value on bad quality.
        /// </summary>
        public static string PropertyGrid_Tag_ValueOnBadQuality {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_ValueOnBadQuality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property grid tag viewer tag scope.
        /// </summary>
        public static string PropertyGrid_Tag_ViewerTagScope {
            get {
                return ResourceManager.GetString("PropertyGrid_Tag_ViewerTagScope", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property wrapper others.
        /// </summary>
        public static string PropertyWrapper_Others {
            get {
                return ResourceManager.GetString("PropertyWrapper_Others", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Protect with password document dirty.
        /// </summary>
        public static string ProtectWithPassword_DocumentDirty {
            get {
                return ResourceManager.GetString("ProtectWithPassword_DocumentDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Protect with password success: {0}.
        /// </summary>
        public static string ProtectWithPassword_Success {
            get {
                return ResourceManager.GetString("ProtectWithPassword_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs action script error: {0}, {1}.
        /// </summary>
        public static string Rbs_Action_Script_Error {
            get {
                return ResourceManager.GetString("Rbs_Action_Script_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs action tooltip description.
        /// </summary>
        public static string RBS_Action_Tooltip_Description {
            get {
                return ResourceManager.GetString("RBS_Action_Tooltip_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs action tooltip name.
        /// </summary>
        public static string RBS_Action_Tooltip_Name {
            get {
                return ResourceManager.GetString("RBS_Action_Tooltip_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs action tooltip type.
        /// </summary>
        public static string RBS_Action_Tooltip_Type {
            get {
                return ResourceManager.GetString("RBS_Action_Tooltip_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs aggregate function lose changes.
        /// </summary>
        public static string Rbs_AggregateFunction_LoseChanges {
            get {
                return ResourceManager.GetString("Rbs_AggregateFunction_LoseChanges", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertion error two variables.
        /// </summary>
        public static string Rbs_Assertion_Error_TwoVariables {
            get {
                return ResourceManager.GetString("Rbs_Assertion_Error_TwoVariables", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions assertion.
        /// </summary>
        public static string RBS_Assertions_Assertion {
            get {
                return ResourceManager.GetString("RBS_Assertions_Assertion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions delete.
        /// </summary>
        public static string RBS_Assertions_Delete {
            get {
                return ResourceManager.GetString("RBS_Assertions_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions duplicate.
        /// </summary>
        public static string RBS_Assertions_Duplicate {
            get {
                return ResourceManager.GetString("RBS_Assertions_Duplicate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions edit.
        /// </summary>
        public static string RBS_Assertions_Edit {
            get {
                return ResourceManager.GetString("RBS_Assertions_Edit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions reset runtime file.
        /// </summary>
        public static string Rbs_Assertions_Reset_RuntimeFile {
            get {
                return ResourceManager.GetString("Rbs_Assertions_Reset_RuntimeFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions statement.
        /// </summary>
        public static string RBS_Assertions_Statement {
            get {
                return ResourceManager.GetString("RBS_Assertions_Statement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs assertions type.
        /// </summary>
        public static string RBS_Assertions_Type {
            get {
                return ResourceManager.GetString("RBS_Assertions_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs delete assertion debug: {0}, {1}.
        /// </summary>
        public static string Rbs_DeleteAssertion_Debug {
            get {
                return ResourceManager.GetString("Rbs_DeleteAssertion_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs export fact error: {0}.
        /// </summary>
        public static string Rbs_Export_Fact_Error {
            get {
                return ResourceManager.GetString("Rbs_Export_Fact_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs export fact success: {0}.
        /// </summary>
        public static string Rbs_Export_Fact_Success {
            get {
                return ResourceManager.GetString("Rbs_Export_Fact_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs fact error duplicate name: {0}.
        /// </summary>
        public static string Rbs_Fact_Error_DuplicateName {
            get {
                return ResourceManager.GetString("Rbs_Fact_Error_DuplicateName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs fact error invalid identifier.
        /// </summary>
        public static string Rbs_Fact_Error_InvalidIdentifier {
            get {
                return ResourceManager.GetString("Rbs_Fact_Error_InvalidIdentifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs fact invalid csv column: {0}.
        /// </summary>
        public static string Rbs_Fact_InvalidCsvColumn {
            get {
                return ResourceManager.GetString("Rbs_Fact_InvalidCsvColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs fact invalid name: {0}.
        /// </summary>
        public static string Rbs_Fact_InvalidName {
            get {
                return ResourceManager.GetString("Rbs_Fact_InvalidName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts delete.
        /// </summary>
        public static string RBS_Facts_Delete {
            get {
                return ResourceManager.GetString("RBS_Facts_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts description.
        /// </summary>
        public static string RBS_Facts_Description {
            get {
                return ResourceManager.GetString("RBS_Facts_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts duplicate.
        /// </summary>
        public static string RBS_Facts_Duplicate {
            get {
                return ResourceManager.GetString("RBS_Facts_Duplicate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts edit.
        /// </summary>
        public static string RBS_Facts_Edit {
            get {
                return ResourceManager.GetString("RBS_Facts_Edit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts enabled.
        /// </summary>
        public static string RBS_Facts_Enabled {
            get {
                return ResourceManager.GetString("RBS_Facts_Enabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts fact.
        /// </summary>
        public static string RBS_Facts_Fact {
            get {
                return ResourceManager.GetString("RBS_Facts_Fact", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts name.
        /// </summary>
        public static string RBS_Facts_Name {
            get {
                return ResourceManager.GetString("RBS_Facts_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts no code.
        /// </summary>
        public static string RBS_Facts_NoCode {
            get {
                return ResourceManager.GetString("RBS_Facts_NoCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts parse type despised: {0}.
        /// </summary>
        public static string Rbs_Facts_Parse_Type_Despised {
            get {
                return ResourceManager.GetString("Rbs_Facts_Parse_Type_Despised", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts sure delete.
        /// </summary>
        public static string RBS_Facts_SureDelete {
            get {
                return ResourceManager.GetString("RBS_Facts_SureDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs facts type.
        /// </summary>
        public static string RBS_Facts_Type {
            get {
                return ResourceManager.GetString("RBS_Facts_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs flowchart description.
        /// </summary>
        public static string Rbs_FlowchartDescription {
            get {
                return ResourceManager.GetString("Rbs_FlowchartDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs goal delete history question.
        /// </summary>
        public static string Rbs_Goal_DeleteHistory_Question {
            get {
                return ResourceManager.GetString("Rbs_Goal_DeleteHistory_Question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs import fact error: {0}.
        /// </summary>
        public static string Rbs_Import_Fact_Error {
            get {
                return ResourceManager.GetString("Rbs_Import_Fact_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs import is dirty.
        /// </summary>
        public static string Rbs_Import_IsDirty {
            get {
                return ResourceManager.GetString("Rbs_Import_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs insert assertion debug: {0}, {1}.
        /// </summary>
        public static string Rbs_InsertAssertion_Debug {
            get {
                return ResourceManager.GetString("Rbs_InsertAssertion_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs new file advanced rule set create.
        /// </summary>
        public static string Rbs_NewFile_AdvancedRuleSetCreate {
            get {
                return ResourceManager.GetString("Rbs_NewFile_AdvancedRuleSetCreate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs new file rule set create.
        /// </summary>
        public static string Rbs_NewFile_RuleSetCreate {
            get {
                return ResourceManager.GetString("Rbs_NewFile_RuleSetCreate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs new file rule set name.
        /// </summary>
        public static string Rbs_NewFile_RuleSetName {
            get {
                return ResourceManager.GetString("Rbs_NewFile_RuleSetName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs new file single rule create.
        /// </summary>
        public static string Rbs_NewFile_SingleRuleCreate {
            get {
                return ResourceManager.GetString("Rbs_NewFile_SingleRuleCreate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs new file single rule name.
        /// </summary>
        public static string Rbs_NewFile_SingleRuleName {
            get {
                return ResourceManager.GetString("Rbs_NewFile_SingleRuleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs node create flowchart.
        /// </summary>
        public static string Rbs_Node_CreateFlowchart {
            get {
                return ResourceManager.GetString("Rbs_Node_CreateFlowchart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs parse error: {0}, {1}, {2}.
        /// </summary>
        public static string Rbs_Parse_Error {
            get {
                return ResourceManager.GetString("Rbs_Parse_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs question delete.
        /// </summary>
        public static string RBS_Question_Delete {
            get {
                return ResourceManager.GetString("RBS_Question_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs reset assertions error: {0}.
        /// </summary>
        public static string Rbs_ResetAssertions_Error {
            get {
                return ResourceManager.GetString("Rbs_ResetAssertions_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips actions.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_Actions {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_Actions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips default condition.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_DefaultCondition {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_DefaultCondition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips drag and drop.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_DragAndDrop {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_DragAndDrop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips if then.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_IfThen {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_IfThen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips one conclusion.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_OneConclusion {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_OneConclusion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips runtime log.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_RuntimeLog {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_RuntimeLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule blocks tips scripts.
        /// </summary>
        public static string Rbs_Rule_Blocks_Tips_Scripts {
            get {
                return ResourceManager.GetString("Rbs_Rule_Blocks_Tips_Scripts", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule delete is dirty.
        /// </summary>
        public static string Rbs_Rule_Delete_IsDirty {
            get {
                return ResourceManager.GetString("Rbs_Rule_Delete_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error fact: {0}.
        /// </summary>
        public static string RBS_Rule_Error_Fact {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Fact", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error fact missing member: {0}.
        /// </summary>
        public static string RBS_Rule_Error_Fact_MissingMember {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Fact_MissingMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error fact not exist: {0}.
        /// </summary>
        public static string RBS_Rule_Error_Fact_NotExist {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Fact_NotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error fact wrong member: {0}, {1}.
        /// </summary>
        public static string RBS_Rule_Error_Fact_WrongMember {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Fact_WrongMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error only tags: {0}, {1}.
        /// </summary>
        public static string RBS_Rule_Error_OnlyTags {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_OnlyTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error parenthesis: {0}.
        /// </summary>
        public static string RBS_Rule_Error_Parenthesis {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Parenthesis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error tag: {0}, {1}, {2}.
        /// </summary>
        public static string RBS_Rule_Error_Tag {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule error tag syntax: {0}.
        /// </summary>
        public static string RBS_Rule_Error_Tag_Syntax {
            get {
                return ResourceManager.GetString("RBS_Rule_Error_Tag_Syntax", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips actions.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_Actions {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_Actions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips debug.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_Debug {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips goal.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_Goal {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_Goal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips logical operators.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_LogicalOperators {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_LogicalOperators", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips many golas.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_ManyGolas {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_ManyGolas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips modify fact.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_ModifyFact {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_ModifyFact", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips multiple rules.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_MultipleRules {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_MultipleRules", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips runtime log.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_RuntimeLog {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_RuntimeLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule flowchart tips scripts.
        /// </summary>
        public static string Rbs_Rule_Flowchart_Tips_Scripts {
            get {
                return ResourceManager.GetString("Rbs_Rule_Flowchart_Tips_Scripts", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule rename is dirty.
        /// </summary>
        public static string Rbs_Rule_Rename_IsDirty {
            get {
                return ResourceManager.GetString("Rbs_Rule_Rename_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule status label rule complete.
        /// </summary>
        public static string RBS_Rule_Status_Label_RuleComplete {
            get {
                return ResourceManager.GetString("RBS_Rule_Status_Label_RuleComplete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule status label rule disabled.
        /// </summary>
        public static string RBS_Rule_Status_Label_RuleDisabled {
            get {
                return ResourceManager.GetString("RBS_Rule_Status_Label_RuleDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule status label rule error.
        /// </summary>
        public static string RBS_Rule_Status_Label_RuleError {
            get {
                return ResourceManager.GetString("RBS_Rule_Status_Label_RuleError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule status label rule incomplete.
        /// </summary>
        public static string RBS_Rule_Status_Label_RuleIncomplete {
            get {
                return ResourceManager.GetString("RBS_Rule_Status_Label_RuleIncomplete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule status label rule not configured.
        /// </summary>
        public static string RBS_Rule_Status_Label_RuleNotConfigured {
            get {
                return ResourceManager.GetString("RBS_Rule_Status_Label_RuleNotConfigured", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule description.
        /// </summary>
        public static string Rbs_RuleDescription {
            get {
                return ResourceManager.GetString("Rbs_RuleDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules condition operator.
        /// </summary>
        public static string Rbs_Rules_Condition_Operator {
            get {
                return ResourceManager.GetString("Rbs_Rules_Condition_Operator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules condition type.
        /// </summary>
        public static string Rbs_Rules_Condition_Type {
            get {
                return ResourceManager.GetString("Rbs_Rules_Condition_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules condition value.
        /// </summary>
        public static string Rbs_Rules_Condition_Value {
            get {
                return ResourceManager.GetString("Rbs_Rules_Condition_Value", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules operator.
        /// </summary>
        public static string Rbs_Rules_Operator {
            get {
                return ResourceManager.GetString("Rbs_Rules_Operator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules plus add.
        /// </summary>
        public static string Rbs_Rules_PlusAdd {
            get {
                return ResourceManager.GetString("Rbs_Rules_PlusAdd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules property.
        /// </summary>
        public static string Rbs_Rules_Property {
            get {
                return ResourceManager.GetString("Rbs_Rules_Property", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rules value.
        /// </summary>
        public static string Rbs_Rules_Value {
            get {
                return ResourceManager.GetString("Rbs_Rules_Value", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule set dll error: {0}.
        /// </summary>
        public static string RBS_RuleSet_Dll_Error {
            get {
                return ResourceManager.GetString("RBS_RuleSet_Dll_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs rule set dll successful: {0}.
        /// </summary>
        public static string RBS_RuleSet_Dll_Successful {
            get {
                return ResourceManager.GetString("RBS_RuleSet_Dll_Successful", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbs set info value exception: {0}, {1}.
        /// </summary>
        public static string Rbs_SetInfoValue_Exception {
            get {
                return ResourceManager.GetString("Rbs_SetInfoValue_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe error same name.
        /// </summary>
        public static string Recipe_Error_SameName {
            get {
                return ResourceManager.GetString("Recipe_Error_SameName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe import fail: {0}.
        /// </summary>
        public static string Recipe_ImportFail {
            get {
                return ResourceManager.GetString("Recipe_ImportFail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe path wrong extension.
        /// </summary>
        public static string Recipe_Path_WrongExtension {
            get {
                return ResourceManager.GetString("Recipe_Path_WrongExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe path file.
        /// </summary>
        public static string Recipe_PathFile {
            get {
                return ResourceManager.GetString("Recipe_PathFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe save error directory: {0}, {1}.
        /// </summary>
        public static string Recipe_Save_Error_Directory {
            get {
                return ResourceManager.GetString("Recipe_Save_Error_Directory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe document error file not found.
        /// </summary>
        public static string RecipeDocument_ErrorFileNotFound {
            get {
                return ResourceManager.GetString("RecipeDocument_ErrorFileNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe document error processing document: {0}.
        /// </summary>
        public static string RecipeDocument_ErrorProcessingDocument {
            get {
                return ResourceManager.GetString("RecipeDocument_ErrorProcessingDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe util empty rpf path error.
        /// </summary>
        public static string RecipeUtil_EmptyRpfPathError {
            get {
                return ResourceManager.GetString("RecipeUtil_EmptyRpfPathError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe view confirm remove text.
        /// </summary>
        public static string RecipeView_ConfirmRemove_Text {
            get {
                return ResourceManager.GetString("RecipeView_ConfirmRemove_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe view confirm remove one text.
        /// </summary>
        public static string RecipeView_ConfirmRemoveOne_Text {
            get {
                return ResourceManager.GetString("RecipeView_ConfirmRemoveOne_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recipe view save doc exception: {0}.
        /// </summary>
        public static string RecipeView_SaveDocException {
            get {
                return ResourceManager.GetString("RecipeView_SaveDocException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redudancy server lost communication.
        /// </summary>
        public static string RedudancyServer_Lost_Communication {
            get {
                return ResourceManager.GetString("RedudancyServer_Lost_Communication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy alarm history synchro m r.
        /// </summary>
        public static string Redundancy_AlarmHistorySynchro_M_R {
            get {
                return ResourceManager.GetString("Redundancy_AlarmHistorySynchro_M_R", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy alarm history synchro r m.
        /// </summary>
        public static string Redundancy_AlarmHistorySynchro_R_M {
            get {
                return ResourceManager.GetString("Redundancy_AlarmHistorySynchro_R_M", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy alarm history synchronized.
        /// </summary>
        public static string Redundancy_AlarmHistorySynchronized {
            get {
                return ResourceManager.GetString("Redundancy_AlarmHistorySynchronized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy clear.
        /// </summary>
        public static string Redundancy_Clear {
            get {
                return ResourceManager.GetString("Redundancy_Clear", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy date time.
        /// </summary>
        public static string Redundancy_DateTime {
            get {
                return ResourceManager.GetString("Redundancy_DateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy error send project: {0}.
        /// </summary>
        public static string Redundancy_ErrorSendProject {
            get {
                return ResourceManager.GetString("Redundancy_ErrorSendProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy event history synchro m r.
        /// </summary>
        public static string Redundancy_EventHistorySynchro_M_R {
            get {
                return ResourceManager.GetString("Redundancy_EventHistorySynchro_M_R", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy event history synchro r m.
        /// </summary>
        public static string Redundancy_EventHistorySynchro_R_M {
            get {
                return ResourceManager.GetString("Redundancy_EventHistorySynchro_R_M", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy event history synchronized.
        /// </summary>
        public static string Redundancy_EventHistorySynchronized {
            get {
                return ResourceManager.GetString("Redundancy_EventHistorySynchronized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy finish send project.
        /// </summary>
        public static string Redundancy_FinishSendProject {
            get {
                return ResourceManager.GetString("Redundancy_FinishSendProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy history synchro m r.
        /// </summary>
        public static string Redundancy_HistorySynchro_M_R {
            get {
                return ResourceManager.GetString("Redundancy_HistorySynchro_M_R", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy history synchro r m.
        /// </summary>
        public static string Redundancy_HistorySynchro_R_M {
            get {
                return ResourceManager.GetString("Redundancy_HistorySynchro_R_M", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy history synchronized.
        /// </summary>
        public static string Redundancy_HistorySynchronized {
            get {
                return ResourceManager.GetString("Redundancy_HistorySynchronized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy logger folder.
        /// </summary>
        public static string Redundancy_LoggerFolder {
            get {
                return ResourceManager.GetString("Redundancy_LoggerFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy message.
        /// </summary>
        public static string Redundancy_Message {
            get {
                return ResourceManager.GetString("Redundancy_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy not configurated.
        /// </summary>
        public static string Redundancy_not_Configurated {
            get {
                return ResourceManager.GetString("Redundancy_not_Configurated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy port.
        /// </summary>
        public static string Redundancy_Port {
            get {
                return ResourceManager.GetString("Redundancy_Port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy project folder.
        /// </summary>
        public static string Redundancy_ProjectFolder {
            get {
                return ResourceManager.GetString("Redundancy_ProjectFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy recipe synchro m r.
        /// </summary>
        public static string Redundancy_RecipeSynchro_M_R {
            get {
                return ResourceManager.GetString("Redundancy_RecipeSynchro_M_R", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy recipe synchro r m.
        /// </summary>
        public static string Redundancy_RecipeSynchro_R_M {
            get {
                return ResourceManager.GetString("Redundancy_RecipeSynchro_R_M", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy recipe synchronized.
        /// </summary>
        public static string Redundancy_RecipeSynchronized {
            get {
                return ResourceManager.GetString("Redundancy_RecipeSynchronized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server offline.
        /// </summary>
        public static string Redundancy_ServerOffline {
            get {
                return ResourceManager.GetString("Redundancy_ServerOffline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy start send project.
        /// </summary>
        public static string Redundancy_StartSendProject {
            get {
                return ResourceManager.GetString("Redundancy_StartSendProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy switching over server 2.
        /// </summary>
        public static string Redundancy_SwitchingOverServer2 {
            get {
                return ResourceManager.GetString("Redundancy_SwitchingOverServer2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server active status.
        /// </summary>
        public static string RedundancyServer_ActiveStatus {
            get {
                return ResourceManager.GetString("RedundancyServer_ActiveStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server btn run.
        /// </summary>
        public static string RedundancyServer_btnRun {
            get {
                return ResourceManager.GetString("RedundancyServer_btnRun", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server btn stop.
        /// </summary>
        public static string RedundancyServer_btnStop {
            get {
                return ResourceManager.GetString("RedundancyServer_btnStop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server download app.
        /// </summary>
        public static string RedundancyServer_DownloadApp {
            get {
                return ResourceManager.GetString("RedundancyServer_DownloadApp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server error extract project: {0}, {1}.
        /// </summary>
        public static string RedundancyServer_ErrorExtractProject {
            get {
                return ResourceManager.GetString("RedundancyServer_ErrorExtractProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server error save project: {0}, {1}.
        /// </summary>
        public static string RedundancyServer_ErrorSaveProject {
            get {
                return ResourceManager.GetString("RedundancyServer_ErrorSaveProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server failed: {0}.
        /// </summary>
        public static string RedundancyServer_Failed {
            get {
                return ResourceManager.GetString("RedundancyServer_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server folder not created.
        /// </summary>
        public static string RedundancyServer_FolderNotCreated {
            get {
                return ResourceManager.GetString("RedundancyServer_FolderNotCreated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server logs path.
        /// </summary>
        public static string RedundancyServer_LogsPath {
            get {
                return ResourceManager.GetString("RedundancyServer_LogsPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server open.
        /// </summary>
        public static string RedundancyServer_Open {
            get {
                return ResourceManager.GetString("RedundancyServer_Open", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server port.
        /// </summary>
        public static string RedundancyServer_Port {
            get {
                return ResourceManager.GetString("RedundancyServer_Port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server project path.
        /// </summary>
        public static string RedundancyServer_ProjectPath {
            get {
                return ResourceManager.GetString("RedundancyServer_ProjectPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server server 1.
        /// </summary>
        public static string RedundancyServer_Server1 {
            get {
                return ResourceManager.GetString("RedundancyServer_Server1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server server 2.
        /// </summary>
        public static string RedundancyServer_Server2 {
            get {
                return ResourceManager.GetString("RedundancyServer_Server2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server stand by status.
        /// </summary>
        public static string RedundancyServer_StandByStatus {
            get {
                return ResourceManager.GetString("RedundancyServer_StandByStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server started.
        /// </summary>
        public static string RedundancyServer_Started {
            get {
                return ResourceManager.GetString("RedundancyServer_Started", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server start viewer.
        /// </summary>
        public static string RedundancyServer_StartViewer {
            get {
                return ResourceManager.GetString("RedundancyServer_StartViewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server status change: {0}, {1}.
        /// </summary>
        public static string RedundancyServer_StatusChange {
            get {
                return ResourceManager.GetString("RedundancyServer_StatusChange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server stopped.
        /// </summary>
        public static string RedundancyServer_Stopped {
            get {
                return ResourceManager.GetString("RedundancyServer_Stopped", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server stopped status.
        /// </summary>
        public static string RedundancyServer_StoppedStatus {
            get {
                return ResourceManager.GetString("RedundancyServer_StoppedStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server version conflit.
        /// </summary>
        public static string RedundancyServer_VersionConflit {
            get {
                return ResourceManager.GetString("RedundancyServer_VersionConflit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redundancy server waiting status.
        /// </summary>
        public static string RedundancyServer_WaitingStatus {
            get {
                return ResourceManager.GetString("RedundancyServer_WaitingStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative to object.
        /// </summary>
        public static string RelativeToObject {
            get {
                return ResourceManager.GetString("RelativeToObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relative to window.
        /// </summary>
        public static string RelativeToWindow {
            get {
                return ResourceManager.GetString("RelativeToWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reloaded engine: {0}.
        /// </summary>
        public static string ReloadedEngine {
            get {
                return ResourceManager.GetString("ReloadedEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reloading engine: {0}.
        /// </summary>
        public static string ReloadingEngine {
            get {
                return ResourceManager.GetString("ReloadingEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tool open the same project.
        /// </summary>
        public static string RemoteTool_OpenTheSameProject {
            get {
                return ResourceManager.GetString("RemoteTool_OpenTheSameProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tool preparing to save html.
        /// </summary>
        public static string RemoteTool_PreparingToSaveHtml {
            get {
                return ResourceManager.GetString("RemoteTool_PreparingToSaveHtml", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tool saving html: {0}.
        /// </summary>
        public static string RemoteTool_SavingHtml {
            get {
                return ResourceManager.GetString("RemoteTool_SavingHtml", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tool sending files remote.
        /// </summary>
        public static string RemoteTool_SendingFilesRemote {
            get {
                return ResourceManager.GetString("RemoteTool_SendingFilesRemote", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools active.
        /// </summary>
        public static string RemoteTools_Active {
            get {
                return ResourceManager.GetString("RemoteTools_Active", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version: {0}.
        /// </summary>
        public static string RemoteTools_CheckVersion {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version download.
        /// </summary>
        public static string RemoteTools_CheckVersion_Download {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_Download", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version generate hardware file.
        /// </summary>
        public static string RemoteTools_CheckVersion_GenerateHardwareFile {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_GenerateHardwareFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version get files.
        /// </summary>
        public static string RemoteTools_CheckVersion_GetFiles {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_GetFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version get logs.
        /// </summary>
        public static string RemoteTools_CheckVersion_GetLogs {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_GetLogs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version run.
        /// </summary>
        public static string RemoteTools_CheckVersion_Run {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_Run", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version send files.
        /// </summary>
        public static string RemoteTools_CheckVersion_SendFiles {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_SendFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools check version upload.
        /// </summary>
        public static string RemoteTools_CheckVersion_Upload {
            get {
                return ResourceManager.GetString("RemoteTools_CheckVersion_Upload", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools close saving html.
        /// </summary>
        public static string RemoteTools_CloseSavingHtml {
            get {
                return ResourceManager.GetString("RemoteTools_CloseSavingHtml", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools connect empty param.
        /// </summary>
        public static string RemoteTools_Connect_EmptyParam {
            get {
                return ResourceManager.GetString("RemoteTools_Connect_EmptyParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools connected.
        /// </summary>
        public static string RemoteTools_Connected {
            get {
                return ResourceManager.GetString("RemoteTools_Connected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools connecting.
        /// </summary>
        public static string RemoteTools_Connecting {
            get {
                return ResourceManager.GetString("RemoteTools_Connecting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools connection.
        /// </summary>
        public static string RemoteTools_Connection {
            get {
                return ResourceManager.GetString("RemoteTools_Connection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools create shortcut at desktop.
        /// </summary>
        public static string RemoteTools_CreateShortcutAtDesktop {
            get {
                return ResourceManager.GetString("RemoteTools_CreateShortcutAtDesktop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools data watcher.
        /// </summary>
        public static string RemoteTools_DataWatcher {
            get {
                return ResourceManager.GetString("RemoteTools_DataWatcher", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools disconnected.
        /// </summary>
        public static string RemoteTools_Disconnected {
            get {
                return ResourceManager.GetString("RemoteTools_Disconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools download.
        /// </summary>
        public static string RemoteTools_Download {
            get {
                return ResourceManager.GetString("RemoteTools_Download", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools download folder already exists.
        /// </summary>
        public static string RemoteTools_Download_FolderAlreadyExists {
            get {
                return ResourceManager.GetString("RemoteTools_Download_FolderAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools downloading logs.
        /// </summary>
        public static string RemoteTools_DownloadingLogs {
            get {
                return ResourceManager.GetString("RemoteTools_DownloadingLogs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools downloading project.
        /// </summary>
        public static string RemoteTools_DownloadingProject {
            get {
                return ResourceManager.GetString("RemoteTools_DownloadingProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools download log no log.
        /// </summary>
        public static string RemoteTools_DownloadLog_NoLog {
            get {
                return ResourceManager.GetString("RemoteTools_DownloadLog_NoLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools download log unexpected error.
        /// </summary>
        public static string RemoteTools_DownloadLog_UnexpectedError {
            get {
                return ResourceManager.GetString("RemoteTools_DownloadLog_UnexpectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools download logs.
        /// </summary>
        public static string RemoteTools_DownloadLogs {
            get {
                return ResourceManager.GetString("RemoteTools_DownloadLogs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools file not found error.
        /// </summary>
        public static string RemoteTools_FileNotFound_Error {
            get {
                return ResourceManager.GetString("RemoteTools_FileNotFound_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools get files.
        /// </summary>
        public static string RemoteTools_GetFiles {
            get {
                return ResourceManager.GetString("RemoteTools_GetFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools get project.
        /// </summary>
        public static string RemoteTools_GetProject {
            get {
                return ResourceManager.GetString("RemoteTools_GetProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools install.
        /// </summary>
        public static string RemoteTools_Install {
            get {
                return ResourceManager.GetString("RemoteTools_Install", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools installation.
        /// </summary>
        public static string RemoteTools_Installation {
            get {
                return ResourceManager.GetString("RemoteTools_Installation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools installation framework.
        /// </summary>
        public static string RemoteTools_Installation_Framework {
            get {
                return ResourceManager.GetString("RemoteTools_Installation_Framework", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools installation net framework installed.
        /// </summary>
        public static string RemoteTools_Installation_NetFrameworkInstalled {
            get {
                return ResourceManager.GetString("RemoteTools_Installation_NetFrameworkInstalled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools installing.
        /// </summary>
        public static string RemoteTools_Installing {
            get {
                return ResourceManager.GetString("RemoteTools_Installing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools local control.
        /// </summary>
        public static string RemoteTools_LocalControl {
            get {
                return ResourceManager.GetString("RemoteTools_LocalControl", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools lost.
        /// </summary>
        public static string RemoteTools_Lost {
            get {
                return ResourceManager.GetString("RemoteTools_Lost", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools not connected.
        /// </summary>
        public static string RemoteTools_NotConnected {
            get {
                return ResourceManager.GetString("RemoteTools_NotConnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools play.
        /// </summary>
        public static string RemoteTools_Play {
            get {
                return ResourceManager.GetString("RemoteTools_Play", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools project upload compressing progress: {0}, {1}, {2}.
        /// </summary>
        public static string RemoteTools_ProjectUpload_CompressingProgress {
            get {
                return ResourceManager.GetString("RemoteTools_ProjectUpload_CompressingProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools project upload sending progress: {0}, {1}.
        /// </summary>
        public static string RemoteTools_ProjectUpload_SendingProgress {
            get {
                return ResourceManager.GetString("RemoteTools_ProjectUpload_SendingProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools project upload success.
        /// </summary>
        public static string RemoteTools_ProjectUpload_Success {
            get {
                return ResourceManager.GetString("RemoteTools_ProjectUpload_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools quamelin smart view.
        /// </summary>
        public static string RemoteTools_QuamelinSmartView {
            get {
                return ResourceManager.GetString("RemoteTools_QuamelinSmartView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools quamelin smart view version.
        /// </summary>
        public static string RemoteTools_QuamelinSmartViewVersion {
            get {
                return ResourceManager.GetString("RemoteTools_QuamelinSmartViewVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools run another runtime running.
        /// </summary>
        public static string RemoteTools_Run_AnotherRuntimeRunning {
            get {
                return ResourceManager.GetString("RemoteTools_Run_AnotherRuntimeRunning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools run runtime not found.
        /// </summary>
        public static string RemoteTools_Run_RuntimeNotFound {
            get {
                return ResourceManager.GetString("RemoteTools_Run_RuntimeNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools run unexpected error.
        /// </summary>
        public static string RemoteTools_Run_UnexpectedError {
            get {
                return ResourceManager.GetString("RemoteTools_Run_UnexpectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools run wrong target path.
        /// </summary>
        public static string RemoteTools_Run_WrongTargetPath {
            get {
                return ResourceManager.GetString("RemoteTools_Run_WrongTargetPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools send files.
        /// </summary>
        public static string RemoteTools_SendFiles {
            get {
                return ResourceManager.GetString("RemoteTools_SendFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools send files error.
        /// </summary>
        public static string RemoteTools_SendFiles_Error {
            get {
                return ResourceManager.GetString("RemoteTools_SendFiles_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools send files progress message: {0}, {1}.
        /// </summary>
        public static string RemoteTools_SendFiles_ProgressMessage {
            get {
                return ResourceManager.GetString("RemoteTools_SendFiles_ProgressMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools send files success.
        /// </summary>
        public static string RemoteTools_SendFiles_Success {
            get {
                return ResourceManager.GetString("RemoteTools_SendFiles_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools shortcut.
        /// </summary>
        public static string RemoteTools_Shortcut {
            get {
                return ResourceManager.GetString("RemoteTools_Shortcut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools shortcut created.
        /// </summary>
        public static string RemoteTools_ShortcutCreated {
            get {
                return ResourceManager.GetString("RemoteTools_ShortcutCreated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools shortcut error no project.
        /// </summary>
        public static string RemoteTools_ShortcutError_NoProject {
            get {
                return ResourceManager.GetString("RemoteTools_ShortcutError_NoProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools shortcut error no support platform.
        /// </summary>
        public static string RemoteTools_ShortcutError_NoSupportPlatform {
            get {
                return ResourceManager.GetString("RemoteTools_ShortcutError_NoSupportPlatform", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools shortcut error unexpected.
        /// </summary>
        public static string RemoteTools_ShortcutError_Unexpected {
            get {
                return ResourceManager.GetString("RemoteTools_ShortcutError_Unexpected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools tool tip.
        /// </summary>
        public static string RemoteTools_ToolTip {
            get {
                return ResourceManager.GetString("RemoteTools_ToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools upload.
        /// </summary>
        public static string RemoteTools_Upload {
            get {
                return ResourceManager.GetString("RemoteTools_Upload", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools upload folder host.
        /// </summary>
        public static string RemoteTools_UploadFolderHost {
            get {
                return ResourceManager.GetString("RemoteTools_UploadFolderHost", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools upload folder target.
        /// </summary>
        public static string RemoteTools_UploadFolderTarget {
            get {
                return ResourceManager.GetString("RemoteTools_UploadFolderTarget", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools uploading project.
        /// </summary>
        public static string RemoteTools_UploadingProject {
            get {
                return ResourceManager.GetString("RemoteTools_UploadingProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools upload project folder already exists.
        /// </summary>
        public static string RemoteTools_UploadProject_FolderAlreadyExists {
            get {
                return ResourceManager.GetString("RemoteTools_UploadProject_FolderAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools upload project runtime running.
        /// </summary>
        public static string RemoteTools_UploadProject_RuntimeRunning {
            get {
                return ResourceManager.GetString("RemoteTools_UploadProject_RuntimeRunning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote tools upload project unexpected error.
        /// </summary>
        public static string RemoteTools_UploadProject_UnexpectedError {
            get {
                return ResourceManager.GetString("RemoteTools_UploadProject_UnexpectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote viewer connected: {0}, {1}, {2}.
        /// </summary>
        public static string RemoteViewer_Connected {
            get {
                return ResourceManager.GetString("RemoteViewer_Connected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote viewer disconnected: {0}, {1}, {2}.
        /// </summary>
        public static string RemoteViewer_Disconnected {
            get {
                return ResourceManager.GetString("RemoteViewer_Disconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove alarm confirm caption.
        /// </summary>
        public static string RemoveAlarm_Confirm_Caption {
            get {
                return ResourceManager.GetString("RemoveAlarm_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove alarm confirm text.
        /// </summary>
        public static string RemoveAlarm_Confirm_Text {
            get {
                return ResourceManager.GetString("RemoveAlarm_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove dynamic tag invalid index: {0}, {1}.
        /// </summary>
        public static string RemoveDynamicTagInvalidIndex {
            get {
                return ResourceManager.GetString("RemoveDynamicTagInvalidIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove dynamic tag without elements.
        /// </summary>
        public static string RemoveDynamicTagWithoutElements {
            get {
                return ResourceManager.GetString("RemoveDynamicTagWithoutElements", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove dynamic vector invalid index: {0}.
        /// </summary>
        public static string RemoveDynamicVector_InvalidIndex {
            get {
                return ResourceManager.GetString("RemoveDynamicVector_InvalidIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove opcha confirm text.
        /// </summary>
        public static string RemoveOPCHA_Confirm_Text {
            get {
                return ResourceManager.GetString("RemoveOPCHA_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove recipe error doc not found: {0}.
        /// </summary>
        public static string RemoveRecipe_Error_DocNotFound {
            get {
                return ResourceManager.GetString("RemoveRecipe_Error_DocNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove recipe error empty doc name.
        /// </summary>
        public static string RemoveRecipe_Error_EmptyDocName {
            get {
                return ResourceManager.GetString("RemoveRecipe_Error_EmptyDocName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove tag confirm caption.
        /// </summary>
        public static string RemoveTag_Confirm_Caption {
            get {
                return ResourceManager.GetString("RemoveTag_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove tag confirm text.
        /// </summary>
        public static string RemoveTag_Confirm_Text {
            get {
                return ResourceManager.GetString("RemoveTag_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove tags confirm text.
        /// </summary>
        public static string RemoveTags_Confirm_Text {
            get {
                return ResourceManager.GetString("RemoveTags_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove tags from recipe debug log: {0}, {1}.
        /// </summary>
        public static string RemoveTagsFromRecipe_DebugLog {
            get {
                return ResourceManager.GetString("RemoveTagsFromRecipe_DebugLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove tags from recipe error tag not found: {0}, {1}.
        /// </summary>
        public static string RemoveTagsFromRecipe_Error_TagNotFound {
            get {
                return ResourceManager.GetString("RemoveTagsFromRecipe_Error_TagNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove trigger confirm caption.
        /// </summary>
        public static string RemoveTrigger_Confirm_Caption {
            get {
                return ResourceManager.GetString("RemoveTrigger_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove trigger confirm text.
        /// </summary>
        public static string RemoveTrigger_Confirm_Text {
            get {
                return ResourceManager.GetString("RemoveTrigger_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove triggers confirm text.
        /// </summary>
        public static string RemoveTriggers_Confirm_Text {
            get {
                return ResourceManager.GetString("RemoveTriggers_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove unselected tag error: {0}.
        /// </summary>
        public static string RemoveUnselectedTagError {
            get {
                return ResourceManager.GetString("RemoveUnselectedTagError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename error rt running.
        /// </summary>
        public static string Rename_Error_RTRunning {
            get {
                return ResourceManager.GetString("Rename_Error_RTRunning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename project directory exists description: {0}.
        /// </summary>
        public static string Rename_Project_DirectoryExists_Description {
            get {
                return ResourceManager.GetString("Rename_Project_DirectoryExists_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename project directory exists caption.
        /// </summary>
        public static string Rename_Project_DirectoryExistsCaption {
            get {
                return ResourceManager.GetString("Rename_Project_DirectoryExistsCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename document.
        /// </summary>
        public static string RenameDocument {
            get {
                return ResourceManager.GetString("RenameDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename document close documents.
        /// </summary>
        public static string RenameDocument_CloseDocuments {
            get {
                return ResourceManager.GetString("RenameDocument_CloseDocuments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename document is dirty: {0}, {1}.
        /// </summary>
        public static string RenameDocument_IsDirty {
            get {
                return ResourceManager.GetString("RenameDocument_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename document unable to save document: {0}, {1}.
        /// </summary>
        public static string RenameDocument_UnableToSaveDocument {
            get {
                return ResourceManager.GetString("RenameDocument_UnableToSaveDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename node.
        /// </summary>
        public static string RenameNode {
            get {
                return ResourceManager.GetString("RenameNode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace tags member list 2.
        /// </summary>
        public static string ReplaceTags_MemberList2 {
            get {
                return ResourceManager.GetString("ReplaceTags_MemberList2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace tags member list 3.
        /// </summary>
        public static string ReplaceTags_MemberList3 {
            get {
                return ResourceManager.GetString("ReplaceTags_MemberList3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace tags tags list 2.
        /// </summary>
        public static string ReplaceTags_TagsList2 {
            get {
                return ResourceManager.GetString("ReplaceTags_TagsList2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace tags tags list 3.
        /// </summary>
        public static string ReplaceTags_TagsList3 {
            get {
                return ResourceManager.GetString("ReplaceTags_TagsList3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace tags from recipe debug log: {0}.
        /// </summary>
        public static string ReplaceTagsFromRecipe_DebugLog {
            get {
                return ResourceManager.GetString("ReplaceTagsFromRecipe_DebugLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace tags from recipe debug log 1: {0}, {1}.
        /// </summary>
        public static string ReplaceTagsFromRecipe_DebugLog1 {
            get {
                return ResourceManager.GetString("ReplaceTagsFromRecipe_DebugLog1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report error on generate: {0}, {1}.
        /// </summary>
        public static string Report_Error_OnGenerate {
            get {
                return ResourceManager.GetString("Report_Error_OnGenerate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report image error runtime: {0}.
        /// </summary>
        public static string Report_Image_Error_Runtime {
            get {
                return ResourceManager.GetString("Report_Image_Error_Runtime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report open file: {0}.
        /// </summary>
        public static string Report_OpenFile {
            get {
                return ResourceManager.GetString("Report_OpenFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report doc not found: {0}.
        /// </summary>
        public static string ReportDocNotFound {
            get {
                return ResourceManager.GetString("ReportDocNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report editor reference info: {0}.
        /// </summary>
        public static string ReportEditorReference_Info {
            get {
                return ResourceManager.GetString("ReportEditorReference_Info", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report invalid tag: {0}.
        /// </summary>
        public static string ReportInvalidTag {
            get {
                return ResourceManager.GetString("ReportInvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restarted engine: {0}.
        /// </summary>
        public static string RestartedEngine {
            get {
                return ResourceManager.GetString("RestartedEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restore layout error: {0}.
        /// </summary>
        public static string RestoreLayoutError {
            get {
                return ResourceManager.GetString("RestoreLayoutError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt add startup error project does not exist.
        /// </summary>
        public static string RMT_AddStartup_Error_ProjectDoesNotExist {
            get {
                return ResourceManager.GetString("RMT_AddStartup_Error_ProjectDoesNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt add startup error unexpected error.
        /// </summary>
        public static string RMT_AddStartup_Error_UnexpectedError {
            get {
                return ResourceManager.GetString("RMT_AddStartup_Error_UnexpectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt add startup successfully.
        /// </summary>
        public static string RMT_AddStartup_Successfully {
            get {
                return ResourceManager.GetString("RMT_AddStartup_Successfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt save html folder error: {0}, {1}.
        /// </summary>
        public static string RMT_SaveHtml_Folder_Error {
            get {
                return ResourceManager.GetString("RMT_SaveHtml_Folder_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt started failed.
        /// </summary>
        public static string RMT_Started_Failed {
            get {
                return ResourceManager.GetString("RMT_Started_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt started successfully.
        /// </summary>
        public static string RMT_Started_Successfully {
            get {
                return ResourceManager.GetString("RMT_Started_Successfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rmt web path changed: {0}.
        /// </summary>
        public static string RMT_WebPath_Changed {
            get {
                return ResourceManager.GetString("RMT_WebPath_Changed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rule mode view changing.
        /// </summary>
        public static string Rule_ModeView_Changing {
            get {
                return ResourceManager.GetString("Rule_ModeView_Changing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rules switch mode is dirty.
        /// </summary>
        public static string Rules_SwitchMode_IsDirty {
            get {
                return ResourceManager.GetString("Rules_SwitchMode_IsDirty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run.
        /// </summary>
        public static string Run {
            get {
                return ResourceManager.GetString("Run", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run and wait question.
        /// </summary>
        public static string RunAndWaitQuestion {
            get {
                return ResourceManager.GetString("RunAndWaitQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime close.
        /// </summary>
        public static string Runtime_Close {
            get {
                return ResourceManager.GetString("Runtime_Close", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime closed system tray.
        /// </summary>
        public static string Runtime_Closed_SystemTray {
            get {
                return ResourceManager.GetString("Runtime_Closed_SystemTray", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime compile errors: {0}, {1}.
        /// </summary>
        public static string Runtime_CompileErrors {
            get {
                return ResourceManager.GetString("Runtime_CompileErrors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime context menu open viewer.
        /// </summary>
        public static string Runtime_ContextMenu_OpenViewer {
            get {
                return ResourceManager.GetString("Runtime_ContextMenu_OpenViewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime context menu resolution modifier.
        /// </summary>
        public static string Runtime_ContextMenu_ResolutionModifier {
            get {
                return ResourceManager.GetString("Runtime_ContextMenu_ResolutionModifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime error insufficient privileges msg.
        /// </summary>
        public static string Runtime_Error_InsufficientPrivileges_Msg {
            get {
                return ResourceManager.GetString("Runtime_Error_InsufficientPrivileges_Msg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime error insufficient privileges title.
        /// </summary>
        public static string Runtime_Error_InsufficientPrivileges_Title {
            get {
                return ResourceManager.GetString("Runtime_Error_InsufficientPrivileges_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime exited.
        /// </summary>
        public static string Runtime_Exited {
            get {
                return ResourceManager.GetString("Runtime_Exited", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime exiting.
        /// </summary>
        public static string Runtime_Exiting {
            get {
                return ResourceManager.GetString("Runtime_Exiting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime license changed.
        /// </summary>
        public static string Runtime_License_Changed {
            get {
                return ResourceManager.GetString("Runtime_License_Changed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime license error.
        /// </summary>
        public static string Runtime_license_error {
            get {
                return ResourceManager.GetString("Runtime_license_error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime license error version.
        /// </summary>
        public static string Runtime_license_error_version {
            get {
                return ResourceManager.GetString("Runtime_license_error_version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime license error viewers.
        /// </summary>
        public static string Runtime_license_error_viewers {
            get {
                return ResourceManager.GetString("Runtime_license_error_viewers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime redundancy version conflit.
        /// </summary>
        public static string Runtime_RedundancyVersionConflit {
            get {
                return ResourceManager.GetString("Runtime_RedundancyVersionConflit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime started.
        /// </summary>
        public static string Runtime_Started {
            get {
                return ResourceManager.GetString("Runtime_Started", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime title.
        /// </summary>
        public static string Runtime_Title {
            get {
                return ResourceManager.GetString("Runtime_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime tray label.
        /// </summary>
        public static string Runtime_Tray_Label {
            get {
                return ResourceManager.GetString("Runtime_Tray_Label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime user without graphics permission.
        /// </summary>
        public static string Runtime_UserWithoutGraphicsPermission {
            get {
                return ResourceManager.GetString("Runtime_UserWithoutGraphicsPermission", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime user without graphics permission title.
        /// </summary>
        public static string Runtime_UserWithoutGraphicsPermission_Title {
            get {
                return ResourceManager.GetString("Runtime_UserWithoutGraphicsPermission_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime viewer connected: {0}, {1}.
        /// </summary>
        public static string Runtime_ViewerConnected {
            get {
                return ResourceManager.GetString("Runtime_ViewerConnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime viewer disconnected: {0}.
        /// </summary>
        public static string Runtime_ViewerDisconnected {
            get {
                return ResourceManager.GetString("Runtime_ViewerDisconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime app start unknown engine: {0}.
        /// </summary>
        public static string RuntimeApp_StartUnknownEngine {
            get {
                return ResourceManager.GetString("RuntimeApp_StartUnknownEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime app stop unknown engine: {0}.
        /// </summary>
        public static string RuntimeApp_StopUnknownEngine {
            get {
                return ResourceManager.GetString("RuntimeApp_StopUnknownEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime logger log threshold reached.
        /// </summary>
        public static string RuntimeLogger_LogThresholdReached {
            get {
                return ResourceManager.GetString("RuntimeLogger_LogThresholdReached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime logger tag changed: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string RuntimeLogger_TagChanged {
            get {
                return ResourceManager.GetString("RuntimeLogger_TagChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime log save with time: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string RuntimeLogSaveWithTime {
            get {
                return ResourceManager.GetString("RuntimeLogSaveWithTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime number of tags cant create more tags.
        /// </summary>
        public static string RuntimeNumberOfTags_CantCreateMoreTags {
            get {
                return ResourceManager.GetString("RuntimeNumberOfTags_CantCreateMoreTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Runtime splash finishing.
        /// </summary>
        public static string RuntimeSplash_Finishing {
            get {
                return ResourceManager.GetString("RuntimeSplash_Finishing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save before html question.
        /// </summary>
        public static string Save_before_HTML_question {
            get {
                return ResourceManager.GetString("Save_before_HTML_question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save changes dlg.
        /// </summary>
        public static string SaveChanges_Dlg {
            get {
                return ResourceManager.GetString("SaveChanges_Dlg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file channel not found: {0}.
        /// </summary>
        public static string SaveFile_ChannelNotFound {
            get {
                return ResourceManager.GetString("SaveFile_ChannelNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid directory: {0}.
        /// </summary>
        public static string SaveFile_InvalidDirectory {
            get {
                return ResourceManager.GetString("SaveFile_InvalidDirectory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid directory caption.
        /// </summary>
        public static string SaveFile_InvalidDirectory_Caption {
            get {
                return ResourceManager.GetString("SaveFile_InvalidDirectory_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word: {0}.
        /// </summary>
        public static string SaveFile_InvalidKeyWord {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word compiler reserved.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_CompilerReserved {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_CompilerReserved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word dll reserved name.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_DllReservedName {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_DllReservedName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word generic message.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_GenericMessage {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_GenericMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word graphic name.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_GraphicName {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_GraphicName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word invalid digit as initial char.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word object: {0}.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_Object {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_Object", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word reserved file name: {0}.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_ReservedFileName {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_ReservedFileName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word reserved folder names.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_ReservedFolderNames {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_ReservedFolderNames", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word service: {0}, {1}.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_Service {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_Service", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word service name.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_ServiceName {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_ServiceName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file invalid key word trigger name.
        /// </summary>
        public static string SaveFile_InvalidKeyWord_TriggerName {
            get {
                return ResourceManager.GetString("SaveFile_InvalidKeyWord_TriggerName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save file path too long.
        /// </summary>
        public static string SaveFile_PathTooLong {
            get {
                return ResourceManager.GetString("SaveFile_PathTooLong", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html client exception.
        /// </summary>
        public static string SaveHtml_ClientException {
            get {
                return ResourceManager.GetString("SaveHtml_ClientException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html error: {0}, {1}.
        /// </summary>
        public static string SaveHTML_Error {
            get {
                return ResourceManager.GetString("SaveHTML_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html finished error: {0}, {1}.
        /// </summary>
        public static string SaveHtml_FinishedError {
            get {
                return ResourceManager.GetString("SaveHtml_FinishedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html finished ok: {0}.
        /// </summary>
        public static string SaveHtml_FinishedOk {
            get {
                return ResourceManager.GetString("SaveHtml_FinishedOk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html gradient warning: {0}.
        /// </summary>
        public static string SaveHTML_GradientWarning {
            get {
                return ResourceManager.GetString("SaveHTML_GradientWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html starting: {0}.
        /// </summary>
        public static string SaveHtml_Starting {
            get {
                return ResourceManager.GetString("SaveHtml_Starting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html template overwritten: {0}.
        /// </summary>
        public static string SaveHtml_TemplateOverwritten {
            get {
                return ResourceManager.GetString("SaveHtml_TemplateOverwritten", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save html doc.
        /// </summary>
        public static string SaveHTMLDoc {
            get {
                return ResourceManager.GetString("SaveHTMLDoc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save in html.
        /// </summary>
        public static string SaveInHtml {
            get {
                return ResourceManager.GetString("SaveInHtml", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save layout error.
        /// </summary>
        public static string SaveLayoutError {
            get {
                return ResourceManager.GetString("SaveLayoutError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save layout permission error.
        /// </summary>
        public static string SaveLayoutPermissionError {
            get {
                return ResourceManager.GetString("SaveLayoutPermissionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Screen tags grid already exists.
        /// </summary>
        public static string ScreenTagsGrid_AlreadyExists {
            get {
                return ResourceManager.GetString("ScreenTagsGrid_AlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Screen tags grid same document name.
        /// </summary>
        public static string ScreenTagsGrid_SameDocumentName {
            get {
                return ResourceManager.GetString("ScreenTagsGrid_SameDocumentName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script associating char type: {0}, {1}.
        /// </summary>
        public static string Script_AssociatingCharType {
            get {
                return ResourceManager.GetString("Script_AssociatingCharType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script associating different types: {0}, {1}, {2}.
        /// </summary>
        public static string Script_AssociatingDifferentTypes {
            get {
                return ResourceManager.GetString("Script_AssociatingDifferentTypes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script associating incorrect string to bool: {0}.
        /// </summary>
        public static string Script_AssociatingIncorrectStringToBool {
            get {
                return ResourceManager.GetString("Script_AssociatingIncorrectStringToBool", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script associating numeric type: {0}, {1}.
        /// </summary>
        public static string Script_AssociatingNumericType {
            get {
                return ResourceManager.GetString("Script_AssociatingNumericType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script associating string type: {0}, {1}.
        /// </summary>
        public static string Script_AssociatingStringType {
            get {
                return ResourceManager.GetString("Script_AssociatingStringType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script invalid character: {0}, {1}.
        /// </summary>
        public static string Script_InvalidCharacter {
            get {
                return ResourceManager.GetString("Script_InvalidCharacter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script name.
        /// </summary>
        public static string Script_Name {
            get {
                return ResourceManager.GetString("Script_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script editor reference line: {0}.
        /// </summary>
        public static string ScriptEditorReference_Line {
            get {
                return ResourceManager.GetString("ScriptEditorReference_Line", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script tag wrapper old dll version.
        /// </summary>
        public static string ScriptTagWrapper_OldDllVersion {
            get {
                return ResourceManager.GetString("ScriptTagWrapper_OldDllVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Script var exception: {0}, {1}, {2}.
        /// </summary>
        public static string ScriptVarException {
            get {
                return ResourceManager.GetString("ScriptVarException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search box text.
        /// </summary>
        public static string SearchBox_Text {
            get {
                return ResourceManager.GetString("SearchBox_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags all project files.
        /// </summary>
        public static string SearchTags_AllProjectFiles {
            get {
                return ResourceManager.GetString("SearchTags_AllProjectFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags current file.
        /// </summary>
        public static string SearchTags_CurrentFile {
            get {
                return ResourceManager.GetString("SearchTags_CurrentFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags not found: {0}.
        /// </summary>
        public static string SearchTags_NotFound {
            get {
                return ResourceManager.GetString("SearchTags_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags object tag.
        /// </summary>
        public static string SearchTags_Object_Tag {
            get {
                return ResourceManager.GetString("SearchTags_Object_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags occurences: {0}, {1}.
        /// </summary>
        public static string SearchTags_Occurences {
            get {
                return ResourceManager.GetString("SearchTags_Occurences", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags opened files.
        /// </summary>
        public static string SearchTags_OpenedFiles {
            get {
                return ResourceManager.GetString("SearchTags_OpenedFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search tags starts not found: {0}, {1}.
        /// </summary>
        public static string SearchTagsStarts_NotFound {
            get {
                return ResourceManager.GetString("SearchTagsStarts_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security cant close graphic: {0}, {1}.
        /// </summary>
        public static string Security_CantCloseGraphic {
            get {
                return ResourceManager.GetString("Security_CantCloseGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security cant open graphic: {0}, {1}.
        /// </summary>
        public static string Security_CantOpenGraphic {
            get {
                return ResourceManager.GetString("Security_CantOpenGraphic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security cant write to file: {0}.
        /// </summary>
        public static string Security_CantWriteToFile {
            get {
                return ResourceManager.GetString("Security_CantWriteToFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security logout esign tires: {0}.
        /// </summary>
        public static string Security_Logout_EsignTires {
            get {
                return ResourceManager.GetString("Security_Logout_EsignTires", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security read only error.
        /// </summary>
        public static string Security_ReadOnly_Error {
            get {
                return ResourceManager.GetString("Security_ReadOnly_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security handler login blocked msg: {0}.
        /// </summary>
        public static string SecurityHandler_LoginBlocked_Msg {
            get {
                return ResourceManager.GetString("SecurityHandler_LoginBlocked_Msg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security handler loginlog: {0}.
        /// </summary>
        public static string SecurityHandler_Loginlog {
            get {
                return ResourceManager.GetString("SecurityHandler_Loginlog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security handler logoff log: {0}.
        /// </summary>
        public static string SecurityHandler_LogoffLog {
            get {
                return ResourceManager.GetString("SecurityHandler_LogoffLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security handler repeated: {0}.
        /// </summary>
        public static string SecurityHandler_Repeated {
            get {
                return ResourceManager.GetString("SecurityHandler_Repeated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security handler user removed: {0}.
        /// </summary>
        public static string SecurityHandler_UserRemoved {
            get {
                return ResourceManager.GetString("SecurityHandler_UserRemoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select an item.
        /// </summary>
        public static string SelectAnItem {
            get {
                return ResourceManager.GetString("SelectAnItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select graf path.
        /// </summary>
        public static string SelectGrafPath {
            get {
                return ResourceManager.GetString("SelectGrafPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select path.
        /// </summary>
        public static string SelectPath {
            get {
                return ResourceManager.GetString("SelectPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server unavailable: {0}.
        /// </summary>
        public static string Server_Unavailable {
            get {
                return ResourceManager.GetString("Server_Unavailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Services cross reference: {0}, {1}.
        /// </summary>
        public static string ServicesCrossReference {
            get {
                return ResourceManager.GetString("ServicesCrossReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set params error msg.
        /// </summary>
        public static string SetParams_ErrorMsg {
            get {
                return ResourceManager.GetString("SetParams_ErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Short cut description: {0}.
        /// </summary>
        public static string ShortCut_Description {
            get {
                return ResourceManager.GetString("ShortCut_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show e sign window error graphic name: {0}, {1}.
        /// </summary>
        public static string ShowESignWindow_Error_GraphicName {
            get {
                return ResourceManager.GetString("ShowESignWindow_Error_GraphicName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show e sign window error object name: {0}, {1}, {2}.
        /// </summary>
        public static string ShowESignWindow_Error_ObjectName {
            get {
                return ResourceManager.GetString("ShowESignWindow_Error_ObjectName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show e sign window error parameters: {0}.
        /// </summary>
        public static string ShowESignWindow_Error_Parameters {
            get {
                return ResourceManager.GetString("ShowESignWindow_Error_Parameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe add first anchor.
        /// </summary>
        public static string SmartRecipe_AddFirstAnchor {
            get {
                return ResourceManager.GetString("SmartRecipe_AddFirstAnchor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe add second anchor.
        /// </summary>
        public static string SmartRecipe_AddSecondAnchor {
            get {
                return ResourceManager.GetString("SmartRecipe_AddSecondAnchor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe add third anchor.
        /// </summary>
        public static string SmartRecipe_AddThirdAnchor {
            get {
                return ResourceManager.GetString("SmartRecipe_AddThirdAnchor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe anchor already exists.
        /// </summary>
        public static string SmartRecipe_AnchorAlreadyExists {
            get {
                return ResourceManager.GetString("SmartRecipe_AnchorAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe anchor not found: {0}, {1}, {2}.
        /// </summary>
        public static string SmartRecipe_AnchorNotFound {
            get {
                return ResourceManager.GetString("SmartRecipe_AnchorNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe invalid tag: {0}.
        /// </summary>
        public static string SmartRecipe_InvalidTag {
            get {
                return ResourceManager.GetString("SmartRecipe_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe invalid value.
        /// </summary>
        public static string SmartRecipe_InvalidValue {
            get {
                return ResourceManager.GetString("SmartRecipe_InvalidValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe read.
        /// </summary>
        public static string SmartRecipe_Read {
            get {
                return ResourceManager.GetString("SmartRecipe_Read", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe write.
        /// </summary>
        public static string SmartRecipe_Write {
            get {
                return ResourceManager.GetString("SmartRecipe_Write", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe error: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string SmartRecipeError {
            get {
                return ResourceManager.GetString("SmartRecipeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart recipe error exceeded digits.
        /// </summary>
        public static string SmartRecipeError_ExceededDigits {
            get {
                return ResourceManager.GetString("SmartRecipeError_ExceededDigits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spc average.
        /// </summary>
        public static string SPC_Average {
            get {
                return ResourceManager.GetString("SPC_Average", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spc max.
        /// </summary>
        public static string SPC_Max {
            get {
                return ResourceManager.GetString("SPC_Max", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spc min.
        /// </summary>
        public static string SPC_Min {
            get {
                return ResourceManager.GetString("SPC_Min", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spc name.
        /// </summary>
        public static string SPC_Name {
            get {
                return ResourceManager.GetString("SPC_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spc standard deviation.
        /// </summary>
        public static string SPC_StandardDeviation {
            get {
                return ResourceManager.GetString("SPC_StandardDeviation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading.
        /// </summary>
        public static string SplashDescr_Loading {
            get {
                return ResourceManager.GetString("SplashDescr_Loading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading database.
        /// </summary>
        public static string SplashDescr_LoadingDatabase {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingDatabase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading driver.
        /// </summary>
        public static string SplashDescr_LoadingDriver {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingDriver", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading events.
        /// </summary>
        public static string SplashDescr_LoadingEvents {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingEvents", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading finish.
        /// </summary>
        public static string SplashDescr_LoadingFinish {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingFinish", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading graphics.
        /// </summary>
        public static string SplashDescr_LoadingGraphics {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingGraphics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading history.
        /// </summary>
        public static string SplashDescr_LoadingHistory {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading images.
        /// </summary>
        public static string SplashDescr_LoadingImages {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingImages", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading language.
        /// </summary>
        public static string SplashDescr_LoadingLanguage {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingLanguage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading opc.
        /// </summary>
        public static string SplashDescr_LoadingOPC {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingOPC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading opcua.
        /// </summary>
        public static string SplashDescr_LoadingOPCUA {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingOPCUA", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading project.
        /// </summary>
        public static string SplashDescr_LoadingProject {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading recipe.
        /// </summary>
        public static string SplashDescr_LoadingRecipe {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingRecipe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading report.
        /// </summary>
        public static string SplashDescr_LoadingReport {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading rule based system.
        /// </summary>
        public static string SplashDescr_LoadingRuleBasedSystem {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingRuleBasedSystem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading services.
        /// </summary>
        public static string SplashDescr_LoadingServices {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingServices", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading system func.
        /// </summary>
        public static string SplashDescr_LoadingSystemFunc {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingSystemFunc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading tags editor.
        /// </summary>
        public static string SplashDescr_LoadingTagsEditor {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingTagsEditor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading templates.
        /// </summary>
        public static string SplashDescr_LoadingTemplates {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingTemplates", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading tunn.
        /// </summary>
        public static string SplashDescr_LoadingTunn {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingTunn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr loading user func.
        /// </summary>
        public static string SplashDescr_LoadingUserFunc {
            get {
                return ResourceManager.GetString("SplashDescr_LoadingUserFunc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Splash descr renaming project.
        /// </summary>
        public static string SplashDescr_RenamingProject {
            get {
                return ResourceManager.GetString("SplashDescr_RenamingProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Started engine: {0}.
        /// </summary>
        public static string StartedEngine {
            get {
                return ResourceManager.GetString("StartedEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starting engine: {0}.
        /// </summary>
        public static string StartingEngine {
            get {
                return ResourceManager.GetString("StartingEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Startup service cant be deleted.
        /// </summary>
        public static string StartupService_CantBeDeleted {
            get {
                return ResourceManager.GetString("StartupService_CantBeDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Startup service cant be renamed.
        /// </summary>
        public static string StartupService_CantBeRenamed {
            get {
                return ResourceManager.GetString("StartupService_CantBeRenamed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status of redundancy active.
        /// </summary>
        public static string StatusOfRedundancy_Active {
            get {
                return ResourceManager.GetString("StatusOfRedundancy_Active", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status of redundancy stand by.
        /// </summary>
        public static string StatusOfRedundancy_StandBy {
            get {
                return ResourceManager.GetString("StatusOfRedundancy_StandBy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status of redundancy stopped.
        /// </summary>
        public static string StatusOfRedundancy_Stopped {
            get {
                return ResourceManager.GetString("StatusOfRedundancy_Stopped", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status of redundancy waiting.
        /// </summary>
        public static string StatusOfRedundancy_Waiting {
            get {
                return ResourceManager.GetString("StatusOfRedundancy_Waiting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop confirmation.
        /// </summary>
        public static string StopConfirmation {
            get {
                return ResourceManager.GetString("StopConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopped engine: {0}.
        /// </summary>
        public static string StoppedEngine {
            get {
                return ResourceManager.GetString("StoppedEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopped graphics engine: {0}, {1}, {2}.
        /// </summary>
        public static string StoppedGraphicsEngine {
            get {
                return ResourceManager.GetString("StoppedGraphicsEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopping engine: {0}.
        /// </summary>
        public static string StoppingEngine {
            get {
                return ResourceManager.GetString("StoppingEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopping graphics engine: {0}, {1}, {2}.
        /// </summary>
        public static string StoppingGraphicsEngine {
            get {
                return ResourceManager.GetString("StoppingGraphicsEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop redundancy.
        /// </summary>
        public static string StopRedundancy {
            get {
                return ResourceManager.GetString("StopRedundancy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to String validation rules emptyor null string.
        /// </summary>
        public static string StringValidationRules_EmptyorNullString {
            get {
                return ResourceManager.GetString("StringValidationRules_EmptyorNullString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to String validation rules invalid string: {0}.
        /// </summary>
        public static string StringValidationRules_InvalidString {
            get {
                return ResourceManager.GetString("StringValidationRules_InvalidString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree node node name erro on rename.
        /// </summary>
        public static string StudioTreeNode_NodeName_ErroOnRename {
            get {
                return ResourceManager.GetString("StudioTreeNode_NodeName_ErroOnRename", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree node node name invalid char: {0}.
        /// </summary>
        public static string StudioTreeNode_NodeName_InvalidChar {
            get {
                return ResourceManager.GetString("StudioTreeNode_NodeName_InvalidChar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree node node name invalid name.
        /// </summary>
        public static string StudioTreeNode_NodeName_InvalidName {
            get {
                return ResourceManager.GetString("StudioTreeNode_NodeName_InvalidName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view delete confirm caption.
        /// </summary>
        public static string StudioTreeView_Delete_Confirm_Caption {
            get {
                return ResourceManager.GetString("StudioTreeView_Delete_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view delete confirm exception.
        /// </summary>
        public static string StudioTreeView_Delete_Confirm_Exception {
            get {
                return ResourceManager.GetString("StudioTreeView_Delete_Confirm_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view delete confirm text: {0}.
        /// </summary>
        public static string StudioTreeView_Delete_Confirm_Text {
            get {
                return ResourceManager.GetString("StudioTreeView_Delete_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view device.
        /// </summary>
        public static string StudioTreeView_Device {
            get {
                return ResourceManager.GetString("StudioTreeView_Device", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view driver new driver.
        /// </summary>
        public static string StudioTreeView_Driver_NewDriver {
            get {
                return ResourceManager.GetString("StudioTreeView_Driver_NewDriver", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view folder menu new document.
        /// </summary>
        public static string StudioTreeView_FolderMenu_NewDocument {
            get {
                return ResourceManager.GetString("StudioTreeView_FolderMenu_NewDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view new folder error.
        /// </summary>
        public static string StudioTreeView_NewFolder_Error {
            get {
                return ResourceManager.GetString("StudioTreeView_NewFolder_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view new folder fail.
        /// </summary>
        public static string StudioTreeView_NewFolder_Fail {
            get {
                return ResourceManager.GetString("StudioTreeView_NewFolder_Fail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view new folder path too long.
        /// </summary>
        public static string StudioTreeView_NewFolder_PathTooLong {
            get {
                return ResourceManager.GetString("StudioTreeView_NewFolder_PathTooLong", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view remove folder confirm caption.
        /// </summary>
        public static string StudioTreeView_RemoveFolder_Confirm_Caption {
            get {
                return ResourceManager.GetString("StudioTreeView_RemoveFolder_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view remove folder confirm exception.
        /// </summary>
        public static string StudioTreeView_RemoveFolder_Confirm_Exception {
            get {
                return ResourceManager.GetString("StudioTreeView_RemoveFolder_Confirm_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio tree view remove folder confirm text.
        /// </summary>
        public static string StudioTreeView_RemoveFolder_Confirm_Text {
            get {
                return ResourceManager.GetString("StudioTreeView_RemoveFolder_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Success.
        /// </summary>
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm append tags already configured another doc: {0}, {1}, {2}.
        /// </summary>
        public static string SVAlarm_AppendTags_AlreadyConfiguredAnotherDoc {
            get {
                return ResourceManager.GetString("SVAlarm_AppendTags_AlreadyConfiguredAnotherDoc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm export alarms to csv exception: {0}.
        /// </summary>
        public static string SVAlarm_ExportAlarmsToCsv_Exception {
            get {
                return ResourceManager.GetString("SVAlarm_ExportAlarmsToCsv_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm export alarms to csv header state.
        /// </summary>
        public static string SVAlarm_ExportAlarmsToCsv_Header_State {
            get {
                return ResourceManager.GetString("SVAlarm_ExportAlarmsToCsv_Header_State", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm export alarms to csv invalid param empty: {0}, {1}.
        /// </summary>
        public static string SVAlarm_ExportAlarmsToCsv_InvalidParam_Empty {
            get {
                return ResourceManager.GetString("SVAlarm_ExportAlarmsToCsv_InvalidParam_Empty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm export alarms to csv invalid param wrong extension: {0}, {1}.
        /// </summary>
        public static string SVAlarm_ExportAlarmsToCsv_InvalidParam_WrongExtension {
            get {
                return ResourceManager.GetString("SVAlarm_ExportAlarmsToCsv_InvalidParam_WrongExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm update tags invalid tag: {0}.
        /// </summary>
        public static string SVAlarm_UpdateTags_InvalidTag {
            get {
                return ResourceManager.GetString("SVAlarm_UpdateTags_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm update tags invalid tag type: {0}, {1}.
        /// </summary>
        public static string SVAlarm_UpdateTags_InvalidTagType {
            get {
                return ResourceManager.GetString("SVAlarm_UpdateTags_InvalidTagType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarm update tags invalid type: {0}.
        /// </summary>
        public static string SVAlarm_UpdateTags_InvalidType {
            get {
                return ResourceManager.GetString("SVAlarm_UpdateTags_InvalidType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarms create document exits: {0}.
        /// </summary>
        public static string SVAlarms_Create_DocumentExits {
            get {
                return ResourceManager.GetString("SVAlarms_Create_DocumentExits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarms delete debug: {0}.
        /// </summary>
        public static string SVAlarms_Delete_Debug {
            get {
                return ResourceManager.GetString("SVAlarms_Delete_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarms document not found: {0}, {1}.
        /// </summary>
        public static string SVAlarms_DocumentNotFound {
            get {
                return ResourceManager.GetString("SVAlarms_DocumentNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarms exception: {0}, {1}.
        /// </summary>
        public static string SVAlarms_Exception {
            get {
                return ResourceManager.GetString("SVAlarms_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv alarms invalid parameter: {0}.
        /// </summary>
        public static string SVAlarms_InvalidParameter {
            get {
                return ResourceManager.GetString("SVAlarms_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv application stop app message.
        /// </summary>
        public static string SVApplication_StopApp_Message {
            get {
                return ResourceManager.GetString("SVApplication_StopApp_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications beep exception: {0}.
        /// </summary>
        public static string SVApplications_Beep_Exception {
            get {
                return ResourceManager.GetString("SVApplications_Beep_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications beep invalid duration.
        /// </summary>
        public static string SVApplications_Beep_InvalidDuration {
            get {
                return ResourceManager.GetString("SVApplications_Beep_InvalidDuration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications beep invalid frequency.
        /// </summary>
        public static string SVApplications_Beep_InvalidFrequency {
            get {
                return ResourceManager.GetString("SVApplications_Beep_InvalidFrequency", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications get translation language document not found.
        /// </summary>
        public static string SVApplications_GetTranslation_LanguageDocumentNotFound {
            get {
                return ResourceManager.GetString("SVApplications_GetTranslation_LanguageDocumentNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications get translation target language empty.
        /// </summary>
        public static string SVApplications_GetTranslation_TargetLanguageEmpty {
            get {
                return ResourceManager.GetString("SVApplications_GetTranslation_TargetLanguageEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send email attachment not found: {0}.
        /// </summary>
        public static string SVApplications_SendEmail_AttachmentNotFound {
            get {
                return ResourceManager.GetString("SVApplications_SendEmail_AttachmentNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send email attachments size limit.
        /// </summary>
        public static string SVApplications_SendEmail_AttachmentsSizeLimit {
            get {
                return ResourceManager.GetString("SVApplications_SendEmail_AttachmentsSizeLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send email invalid param.
        /// </summary>
        public static string SVApplications_SendEmail_InvalidParam {
            get {
                return ResourceManager.GetString("SVApplications_SendEmail_InvalidParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send email no email: {0}.
        /// </summary>
        public static string SVApplications_SendEmail_NoEmail {
            get {
                return ResourceManager.GetString("SVApplications_SendEmail_NoEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send email unexpected exception: {0}.
        /// </summary>
        public static string SVApplications_SendEmail_UnexpectedException {
            get {
                return ResourceManager.GetString("SVApplications_SendEmail_UnexpectedException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send email async invalid tag: {0}.
        /// </summary>
        public static string SVApplications_SendEmailAsync_InvalidTag {
            get {
                return ResourceManager.GetString("SVApplications_SendEmailAsync_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send whats app alias: {0}.
        /// </summary>
        public static string SVApplications_SendWhatsApp_Alias {
            get {
                return ResourceManager.GetString("SVApplications_SendWhatsApp_Alias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send whats app exception: {0}.
        /// </summary>
        public static string SVApplications_SendWhatsApp_Exception {
            get {
                return ResourceManager.GetString("SVApplications_SendWhatsApp_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send whats app invalid param.
        /// </summary>
        public static string SVApplications_SendWhatsApp_InvalidParam {
            get {
                return ResourceManager.GetString("SVApplications_SendWhatsApp_InvalidParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications send whats app invalid phone number: {0}.
        /// </summary>
        public static string SVApplications_SendWhatsApp_InvalidPhoneNumber {
            get {
                return ResourceManager.GetString("SVApplications_SendWhatsApp_InvalidPhoneNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications set language runtime error.
        /// </summary>
        public static string SVApplications_SetLanguage_RuntimeError {
            get {
                return ResourceManager.GetString("SVApplications_SetLanguage_RuntimeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv applications unexpected error: {0}.
        /// </summary>
        public static string SVApplications_UnexpectedError {
            get {
                return ResourceManager.GetString("SVApplications_UnexpectedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database append tags to database debug: {0}, {1}.
        /// </summary>
        public static string SVDatabase_AppendTagsToDatabase_Debug {
            get {
                return ResourceManager.GetString("SVDatabase_AppendTagsToDatabase_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database append tags to database no document: {0}.
        /// </summary>
        public static string SVDatabase_AppendTagsToDatabase_NoDocument {
            get {
                return ResourceManager.GetString("SVDatabase_AppendTagsToDatabase_NoDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database append tags to database no tag: {0}, {1}.
        /// </summary>
        public static string SVDatabase_AppendTagsToDatabase_NoTag {
            get {
                return ResourceManager.GetString("SVDatabase_AppendTagsToDatabase_NoTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database append tags to database no tags added: {0}.
        /// </summary>
        public static string SVDatabase_AppendTagsToDatabase_NoTagsAdded {
            get {
                return ResourceManager.GetString("SVDatabase_AppendTagsToDatabase_NoTagsAdded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database append tags to database tag in use: {0}, {1}.
        /// </summary>
        public static string SVDatabase_AppendTagsToDatabase_TagInUse {
            get {
                return ResourceManager.GetString("SVDatabase_AppendTagsToDatabase_TagInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create database cant create with integer.
        /// </summary>
        public static string SVDatabase_CreateDatabase_CantCreateWithInteger {
            get {
                return ResourceManager.GetString("SVDatabase_CreateDatabase_CantCreateWithInteger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create database cant create with reserved word.
        /// </summary>
        public static string SVDatabase_CreateDatabase_CantCreateWithReservedWord {
            get {
                return ResourceManager.GetString("SVDatabase_CreateDatabase_CantCreateWithReservedWord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create database debug: {0}.
        /// </summary>
        public static string SVDatabase_CreateDatabase_Debug {
            get {
                return ResourceManager.GetString("SVDatabase_CreateDatabase_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create database invalid name.
        /// </summary>
        public static string SVDatabase_CreateDatabase_InvalidName {
            get {
                return ResourceManager.GetString("SVDatabase_CreateDatabase_InvalidName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create database name null or empty.
        /// </summary>
        public static string SVDatabase_CreateDatabase_NameNullOrEmpty {
            get {
                return ResourceManager.GetString("SVDatabase_CreateDatabase_NameNullOrEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create database wrong action: {0}, {1}.
        /// </summary>
        public static string SVDatabase_CreateDatabase_WrongAction {
            get {
                return ResourceManager.GetString("SVDatabase_CreateDatabase_WrongAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create table query debug: {0}, {1}.
        /// </summary>
        public static string SVDatabase_CreateTableQuery_Debug {
            get {
                return ResourceManager.GetString("SVDatabase_CreateTableQuery_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create table query empty param: {0}.
        /// </summary>
        public static string SVDatabase_CreateTableQuery_EmptyParam {
            get {
                return ResourceManager.GetString("SVDatabase_CreateTableQuery_EmptyParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create table query no channel: {0}.
        /// </summary>
        public static string SVDatabase_CreateTableQuery_NoChannel {
            get {
                return ResourceManager.GetString("SVDatabase_CreateTableQuery_NoChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database create table query no document: {0}.
        /// </summary>
        public static string SVDatabase_CreateTableQuery_NoDocument {
            get {
                return ResourceManager.GetString("SVDatabase_CreateTableQuery_NoDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database empty doc name: {0}.
        /// </summary>
        public static string SVDatabase_EmptyDocName {
            get {
                return ResourceManager.GetString("SVDatabase_EmptyDocName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database exception: {0}, {1}.
        /// </summary>
        public static string SVDatabase_Exception {
            get {
                return ResourceManager.GetString("SVDatabase_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database invalid parameter: {0}.
        /// </summary>
        public static string SVDatabase_InvalidParameter {
            get {
                return ResourceManager.GetString("SVDatabase_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database remove tags from database debug: {0}, {1}.
        /// </summary>
        public static string SVDatabase_RemoveTagsFromDatabase_Debug {
            get {
                return ResourceManager.GetString("SVDatabase_RemoveTagsFromDatabase_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database remove tags from database no document: {0}.
        /// </summary>
        public static string SVDatabase_RemoveTagsFromDatabase_NoDocument {
            get {
                return ResourceManager.GetString("SVDatabase_RemoveTagsFromDatabase_NoDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database remove tags from database no tag: {0}, {1}.
        /// </summary>
        public static string SVDatabase_RemoveTagsFromDatabase_NoTag {
            get {
                return ResourceManager.GetString("SVDatabase_RemoveTagsFromDatabase_NoTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database remove tags from database no tags removed: {0}.
        /// </summary>
        public static string SVDatabase_RemoveTagsFromDatabase_NoTagsRemoved {
            get {
                return ResourceManager.GetString("SVDatabase_RemoveTagsFromDatabase_NoTagsRemoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv database remove tags from database tag not config: {0}, {1}.
        /// </summary>
        public static string SVDatabase_RemoveTagsFromDatabase_TagNotConfig {
            get {
                return ResourceManager.GetString("SVDatabase_RemoveTagsFromDatabase_TagNotConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event create trigger file created: {0}.
        /// </summary>
        public static string SVEvent_CreateTrigger_FileCreated {
            get {
                return ResourceManager.GetString("SVEvent_CreateTrigger_FileCreated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event create trigger file exist: {0}.
        /// </summary>
        public static string SVEvent_CreateTrigger_FileExist {
            get {
                return ResourceManager.GetString("SVEvent_CreateTrigger_FileExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event create trigger invalid parameter: {0}, {1}.
        /// </summary>
        public static string SVEvent_CreateTrigger_InvalidParameter {
            get {
                return ResourceManager.GetString("SVEvent_CreateTrigger_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event get trigger header file not exist: {0}.
        /// </summary>
        public static string SVEvent_GetTriggerHeader_FileNotExist {
            get {
                return ResourceManager.GetString("SVEvent_GetTriggerHeader_FileNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event get trigger header invalid parameter: {0}, {1}.
        /// </summary>
        public static string SVEvent_GetTriggerHeader_InvalidParameter {
            get {
                return ResourceManager.GetString("SVEvent_GetTriggerHeader_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event get trigger info file not exist: {0}.
        /// </summary>
        public static string SVEvent_GetTriggerInfo_FileNotExist {
            get {
                return ResourceManager.GetString("SVEvent_GetTriggerInfo_FileNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event get trigger info invalid parameter: {0}, {1}.
        /// </summary>
        public static string SVEvent_GetTriggerInfo_InvalidParameter {
            get {
                return ResourceManager.GetString("SVEvent_GetTriggerInfo_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event get trigger status file not exist: {0}.
        /// </summary>
        public static string SVEvent_GetTriggerStatus_FileNotExist {
            get {
                return ResourceManager.GetString("SVEvent_GetTriggerStatus_FileNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event get trigger status invalid parameter: {0}, {1}.
        /// </summary>
        public static string SVEvent_GetTriggerStatus_InvalidParameter {
            get {
                return ResourceManager.GetString("SVEvent_GetTriggerStatus_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event remove event file not exist: {0}.
        /// </summary>
        public static string SVEvent_RemoveEvent_FileNotExist {
            get {
                return ResourceManager.GetString("SVEvent_RemoveEvent_FileNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event remove event invalid parameter: {0}, {1}.
        /// </summary>
        public static string SVEvent_RemoveEvent_InvalidParameter {
            get {
                return ResourceManager.GetString("SVEvent_RemoveEvent_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv event save event invalid parameter.
        /// </summary>
        public static string SVEvent_SaveEvent_InvalidParameter {
            get {
                return ResourceManager.GetString("SVEvent_SaveEvent_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv file delete not found: {0}.
        /// </summary>
        public static string SVFile_Delete_NotFound {
            get {
                return ResourceManager.GetString("SVFile_Delete_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv file delete directory not found: {0}.
        /// </summary>
        public static string SVFile_DeleteDirectory_NotFound {
            get {
                return ResourceManager.GetString("SVFile_DeleteDirectory_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv file no file loaded msg.
        /// </summary>
        public static string SVFile_NoFileLoaded_Msg {
            get {
                return ResourceManager.GetString("SVFile_NoFileLoaded_Msg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function exception: {0}, {1}.
        /// </summary>
        public static string SVFunction_Exception {
            get {
                return ResourceManager.GetString("SVFunction_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library phi drivers create 1.
        /// </summary>
        public static string SVFunctionLibrary_PHIDrivers_Create1 {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_PHIDrivers_Create1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications beep 2.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_Beep2 {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_Beep2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications disconnect viewer by id.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_DisconnectViewerById {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_DisconnectViewerById", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications disconnect viewer by ip.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_DisconnectViewerByIp {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_DisconnectViewerByIp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications get connected viewers.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_GetConnectedViewers {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_GetConnectedViewers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications get current id.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_GetCurrentId {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_GetCurrentId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications get email list.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_GetEmailList {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_GetEmailList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv applications get email settings.
        /// </summary>
        public static string SVFunctionLibrary_SVApplications_GetEmailSettings {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVApplications_GetEmailSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv history change table type.
        /// </summary>
        public static string SVFunctionLibrary_SVHistory_ChangeTableType {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVHistory_ChangeTableType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv history change table type 1.
        /// </summary>
        public static string SVFunctionLibrary_SVHistory_ChangeTableType1 {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVHistory_ChangeTableType1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv history export tag historic.
        /// </summary>
        public static string SVFunctionLibrary_SVHistory_ExportTagHistoric {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVHistory_ExportTagHistoric", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv history export tag historic 1.
        /// </summary>
        public static string SVFunctionLibrary_SVHistory_ExportTagHistoric1 {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVHistory_ExportTagHistoric1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv history export tags by timestamp 1.
        /// </summary>
        public static string SVFunctionLibrary_SVHistory_ExportTagsByTimestamp1 {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVHistory_ExportTagsByTimestamp1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv history export tags by timestamp 2.
        /// </summary>
        public static string SVFunctionLibrary_SVHistory_ExportTagsByTimestamp2 {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVHistory_ExportTagsByTimestamp2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration get json value.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_GetJsonValue {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_GetJsonValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration json parse to dictionary.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_JsonParseToDictionary {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_JsonParseToDictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration json read dictionary.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_JsonReadDictionary {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_JsonReadDictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration json read nodes.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_JsonReadNodes {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_JsonReadNodes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration json read string.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_JsonReadString {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_JsonReadString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration json write string.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_JsonWriteString {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_JsonWriteString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration xml read dictionary.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_XmlReadDictionary {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_XmlReadDictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration xml read nodes.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_XmlReadNodes {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_XmlReadNodes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration xml read string.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_XmlReadString {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_XmlReadString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration xml write dictionary.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_XmlWriteDictionary {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_XmlWriteDictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv integration xml write string.
        /// </summary>
        public static string SVFunctionLibrary_SVIntegration_XmlWriteString {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVIntegration_XmlWriteString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system delete assertion.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertion {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system delete assertions.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertions {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system delete assertions containing.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertionsContaining {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_DeleteAssertionsContaining", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system get assertions.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_GetAssertions {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_GetAssertions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system insert new assertion.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_InsertNewAssertion {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_InsertNewAssertion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system insert new assertions.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_InsertNewAssertions {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_InsertNewAssertions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system reset assertion list.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_ResetAssertionList {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_ResetAssertionList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system run.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_Run {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_Run", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system run all flowcharts.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_RunAllFlowcharts {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_RunAllFlowcharts", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system stop all flowcharts.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_StopAllFlowcharts {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_StopAllFlowcharts", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv function library sv rule based system stop flowchart.
        /// </summary>
        public static string SVFunctionLibrary_SVRuleBasedSystem_StopFlowchart {
            get {
                return ResourceManager.GetString("SVFunctionLibrary_SVRuleBasedSystem_StopFlowchart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save all as html multiple calls: {0}.
        /// </summary>
        public static string SVGraphics_SaveAllAsHTML_MultipleCalls {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAllAsHTML_MultipleCalls", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save all graphics as html queueing.
        /// </summary>
        public static string SVGraphics_SaveAllGraphicsAsHTML_Queueing {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAllGraphicsAsHTML_Queueing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save all graphics as html saving.
        /// </summary>
        public static string SVGraphics_SaveAllGraphicsAsHTML_Saving {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAllGraphicsAsHTML_Saving", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save all templates as html queueing.
        /// </summary>
        public static string SVGraphics_SaveAllTemplatesAsHTML_Queueing {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAllTemplatesAsHTML_Queueing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save all templates as html saving.
        /// </summary>
        public static string SVGraphics_SaveAllTemplatesAsHTML_Saving {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAllTemplatesAsHTML_Saving", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save as html finished saving images.
        /// </summary>
        public static string SVGraphics_SaveAsHTML_FinishedSavingImages {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAsHTML_FinishedSavingImages", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save as html starting saving images.
        /// </summary>
        public static string SVGraphics_SaveAsHTML_StartingSavingImages {
            get {
                return ResourceManager.GetString("SVGraphics_SaveAsHTML_StartingSavingImages", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save graphic as html already queued: {0}, {1}.
        /// </summary>
        public static string SVGraphics_SaveGraphicAsHTML_AlreadyQueued {
            get {
                return ResourceManager.GetString("SVGraphics_SaveGraphicAsHTML_AlreadyQueued", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save graphic as html already saving: {0}, {1}.
        /// </summary>
        public static string SVGraphics_SaveGraphicAsHTML_AlreadySaving {
            get {
                return ResourceManager.GetString("SVGraphics_SaveGraphicAsHTML_AlreadySaving", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save graphic as html queueing: {0}.
        /// </summary>
        public static string SVGraphics_SaveGraphicAsHTML_Queueing {
            get {
                return ResourceManager.GetString("SVGraphics_SaveGraphicAsHTML_Queueing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save template as html already queued: {0}, {1}.
        /// </summary>
        public static string SVGraphics_SaveTemplateAsHTML_AlreadyQueued {
            get {
                return ResourceManager.GetString("SVGraphics_SaveTemplateAsHTML_AlreadyQueued", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save template as html already saving: {0}, {1}.
        /// </summary>
        public static string SVGraphics_SaveTemplateAsHTML_AlreadySaving {
            get {
                return ResourceManager.GetString("SVGraphics_SaveTemplateAsHTML_AlreadySaving", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv graphics save template as html queueing: {0}.
        /// </summary>
        public static string SVGraphics_SaveTemplateAsHTML_Queueing {
            get {
                return ResourceManager.GetString("SVGraphics_SaveTemplateAsHTML_Queueing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history append tags already configured: {0}, {1}.
        /// </summary>
        public static string SVHistory_AppendTags_AlreadyConfigured {
            get {
                return ResourceManager.GetString("SVHistory_AppendTags_AlreadyConfigured", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history append tags already configured another doc: {0}, {1}, {2}.
        /// </summary>
        public static string SVHistory_AppendTags_AlreadyConfiguredAnotherDoc {
            get {
                return ResourceManager.GetString("SVHistory_AppendTags_AlreadyConfiguredAnotherDoc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history append tags debug: {0}, {1}.
        /// </summary>
        public static string SVHistory_AppendTags_Debug {
            get {
                return ResourceManager.GetString("SVHistory_AppendTags_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history append tags tag not exist: {0}, {1}.
        /// </summary>
        public static string SVHistory_AppendTags_TagNotExist {
            get {
                return ResourceManager.GetString("SVHistory_AppendTags_TagNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history create debug: {0}.
        /// </summary>
        public static string SVHistory_Create_Debug {
            get {
                return ResourceManager.GetString("SVHistory_Create_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Svh istory create document exits: {0}.
        /// </summary>
        public static string SVHIstory_Create_DocumentExits {
            get {
                return ResourceManager.GetString("SVHIstory_Create_DocumentExits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history create error: {0}.
        /// </summary>
        public static string SVHistory_Create_Error {
            get {
                return ResourceManager.GetString("SVHistory_Create_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history delete debug: {0}.
        /// </summary>
        public static string SVHistory_Delete_Debug {
            get {
                return ResourceManager.GetString("SVHistory_Delete_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history document not found: {0}, {1}.
        /// </summary>
        public static string SVHistory_DocumentNotFound {
            get {
                return ResourceManager.GetString("SVHistory_DocumentNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history error i tag not found: {0}.
        /// </summary>
        public static string SVHistory_Error_ITagNotFound {
            get {
                return ResourceManager.GetString("SVHistory_Error_ITagNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history error tag not found: {0}.
        /// </summary>
        public static string SVHistory_Error_TagNotFound {
            get {
                return ResourceManager.GetString("SVHistory_Error_TagNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history exception: {0}, {1}.
        /// </summary>
        public static string SVHistory_Exception {
            get {
                return ResourceManager.GetString("SVHistory_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history export tag historic blank fields error: {0}.
        /// </summary>
        public static string SVHistory_ExportTagHistoric_Blank_Fields_Error {
            get {
                return ResourceManager.GetString("SVHistory_ExportTagHistoric_Blank_Fields_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history export tag historic error: {0}.
        /// </summary>
        public static string SVHistory_ExportTagHistoric_Error {
            get {
                return ResourceManager.GetString("SVHistory_ExportTagHistoric_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history export tag historic invalid fields error: {0}.
        /// </summary>
        public static string SVHistory_ExportTagHistoric_Invalid_Fields_Error {
            get {
                return ResourceManager.GetString("SVHistory_ExportTagHistoric_Invalid_Fields_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history invalid parameter: {0}.
        /// </summary>
        public static string SVHistory_InvalidParameter {
            get {
                return ResourceManager.GetString("SVHistory_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history invalid parameter 1: {0}, {1}.
        /// </summary>
        public static string SVHistory_InvalidParameter1 {
            get {
                return ResourceManager.GetString("SVHistory_InvalidParameter1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history remove tags debug: {0}, {1}.
        /// </summary>
        public static string SVHistory_RemoveTags_Debug {
            get {
                return ResourceManager.GetString("SVHistory_RemoveTags_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv history remove tags not configured: {0}, {1}.
        /// </summary>
        public static string SVHistory_RemoveTags_NotConfigured {
            get {
                return ResourceManager.GetString("SVHistory_RemoveTags_NotConfigured", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration error exception: {0}, {1}.
        /// </summary>
        public static string SVIntegration_Error_Exception {
            get {
                return ResourceManager.GetString("SVIntegration_Error_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration error file not exist: {0}, {1}.
        /// </summary>
        public static string SVIntegration_Error_FileNotExist {
            get {
                return ResourceManager.GetString("SVIntegration_Error_FileNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration error invalid extension: {0}, {1}, {2}.
        /// </summary>
        public static string SVIntegration_Error_InvalidExtension {
            get {
                return ResourceManager.GetString("SVIntegration_Error_InvalidExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration error node not exist: {0}, {1}.
        /// </summary>
        public static string SVIntegration_Error_NodeNotExist {
            get {
                return ResourceManager.GetString("SVIntegration_Error_NodeNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration error starts or ends with whitespace: {0}, {1}.
        /// </summary>
        public static string SVIntegration_Error_StartsOrEndsWithWhitespace {
            get {
                return ResourceManager.GetString("SVIntegration_Error_StartsOrEndsWithWhitespace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration get json value no key: {0}.
        /// </summary>
        public static string SVIntegration_GetJsonValue_NoKey {
            get {
                return ResourceManager.GetString("SVIntegration_GetJsonValue_NoKey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv integration info new file created: {0}, {1}, {2}.
        /// </summary>
        public static string SVIntegration_Info_NewFileCreated {
            get {
                return ResourceManager.GetString("SVIntegration_Info_NewFileCreated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math circle area runtime logger msg 01.
        /// </summary>
        public static string SVMath_CircleArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_CircleArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math circle sector area runtime logger msg 01: {0}, {1}.
        /// </summary>
        public static string SVMath_CircleSectorArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_CircleSectorArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math circle sector area runtime logger msg 02.
        /// </summary>
        public static string SVMath_CircleSectorArea_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_CircleSectorArea_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math cylinder volume runtime logger msg 01: {0}, {1}.
        /// </summary>
        public static string SVMath_CylinderVolume_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_CylinderVolume_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math cylinder volume runtime logger msg 02.
        /// </summary>
        public static string SVMath_CylinderVolume_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_CylinderVolume_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math pyramid volume runtime logger msg 01: {0}, {1}.
        /// </summary>
        public static string SVMath_PyramidVolume_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_PyramidVolume_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math pyramid volume runtime logger msg 02.
        /// </summary>
        public static string SVMath_PyramidVolume_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_PyramidVolume_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math rectangle area runtime logger msg 01: {0}, {1}.
        /// </summary>
        public static string SVMath_RectangleArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_RectangleArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math rectangle area runtime logger msg 02.
        /// </summary>
        public static string SVMath_RectangleArea_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_RectangleArea_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math sphere area runtime logger msg 01.
        /// </summary>
        public static string SVMath_SphereArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_SphereArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math sphere volume runtime logger msg 01.
        /// </summary>
        public static string SVMath_SphereVolume_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_SphereVolume_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math square area runtime logger msg 01.
        /// </summary>
        public static string SVMath_SquareArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_SquareArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math square area diagonal runtime logger msg 01.
        /// </summary>
        public static string SVMath_SquareAreaDiagonal_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_SquareAreaDiagonal_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math trapezoid area runtime logger msg 01: {0}, {1}, {2}.
        /// </summary>
        public static string SVMath_TrapezoidArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_TrapezoidArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math trapezoid area runtime logger msg 02.
        /// </summary>
        public static string SVMath_TrapezoidArea_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_TrapezoidArea_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math triangle area runtime logger msg 01: {0}, {1}.
        /// </summary>
        public static string SVMath_TriangleArea_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_TriangleArea_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math triangle area runtime logger msg 02.
        /// </summary>
        public static string SVMath_TriangleArea_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_TriangleArea_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math tube cylinder volume runtime logger msg 01: {0}, {1}.
        /// </summary>
        public static string SVMath_TubeCylinderVolume_RuntimeLogger_Msg01 {
            get {
                return ResourceManager.GetString("SVMath_TubeCylinderVolume_RuntimeLogger_Msg01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv math tube cylinder volume runtime logger msg 02.
        /// </summary>
        public static string SVMath_TubeCylinderVolume_RuntimeLogger_Msg02 {
            get {
                return ResourceManager.GetString("SVMath_TubeCylinderVolume_RuntimeLogger_Msg02", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv recipe append tags invalid tag: {0}, {1}, {2}.
        /// </summary>
        public static string SVRecipe_AppendTags_InvalidTag {
            get {
                return ResourceManager.GetString("SVRecipe_AppendTags_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv recipe error doc not found: {0}, {1}.
        /// </summary>
        public static string SVRecipe_Error_DocNotFound {
            get {
                return ResourceManager.GetString("SVRecipe_Error_DocNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv recipe error empty doc name: {0}.
        /// </summary>
        public static string SVRecipe_Error_EmptyDocName {
            get {
                return ResourceManager.GetString("SVRecipe_Error_EmptyDocName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv recipe exception: {0}, {1}.
        /// </summary>
        public static string SVRecipe_Exception {
            get {
                return ResourceManager.GetString("SVRecipe_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv recipe successful save: {0}.
        /// </summary>
        public static string SVRecipe_SuccessfulSave {
            get {
                return ResourceManager.GetString("SVRecipe_SuccessfulSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv report save file invalid path: {0}.
        /// </summary>
        public static string SVReport_SaveFile_InvalidPath {
            get {
                return ResourceManager.GetString("SVReport_SaveFile_InvalidPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv rule based system run unexpected exception: {0}, {1}.
        /// </summary>
        public static string SVRuleBasedSystem_Run_UnexpectedException {
            get {
                return ResourceManager.GetString("SVRuleBasedSystem_Run_UnexpectedException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags copy type error: {0}, {1}.
        /// </summary>
        public static string SVTags_CopyTypeError {
            get {
                return ResourceManager.GetString("SVTags_CopyTypeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags copy type error 2: {0}, {1}.
        /// </summary>
        public static string SVTags_CopyTypeError2 {
            get {
                return ResourceManager.GetString("SVTags_CopyTypeError2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags create tags group document exits: {0}.
        /// </summary>
        public static string SVTags_CreateTagsGroup_DocumentExits {
            get {
                return ResourceManager.GetString("SVTags_CreateTagsGroup_DocumentExits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags document not found: {0}, {1}.
        /// </summary>
        public static string SVTags_DocumentNotFound {
            get {
                return ResourceManager.GetString("SVTags_DocumentNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags duplicated email: {0}, {1}.
        /// </summary>
        public static string SVTags_DuplicatedEmail {
            get {
                return ResourceManager.GetString("SVTags_DuplicatedEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags duplicated notification: {0}, {1}.
        /// </summary>
        public static string SVTags_DuplicatedNotification {
            get {
                return ResourceManager.GetString("SVTags_DuplicatedNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags duplicated whats app: {0}, {1}.
        /// </summary>
        public static string SVTags_DuplicatedWhatsApp {
            get {
                return ResourceManager.GetString("SVTags_DuplicatedWhatsApp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags empty notification: {0}.
        /// </summary>
        public static string SVTags_EmptyNotification {
            get {
                return ResourceManager.GetString("SVTags_EmptyNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags empty tags group: {0}.
        /// </summary>
        public static string SVTags_EmptyTagsGroup {
            get {
                return ResourceManager.GetString("SVTags_EmptyTagsGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags exception: {0}, {1}.
        /// </summary>
        public static string SVTags_Exception {
            get {
                return ResourceManager.GetString("SVTags_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags exception already used tag: {0}, {1}.
        /// </summary>
        public static string SVTags_Exception_AlreadyUsedTag {
            get {
                return ResourceManager.GetString("SVTags_Exception_AlreadyUsedTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags exception invalid characteres: {0}, {1}.
        /// </summary>
        public static string SVTags_Exception_InvalidCharacteres {
            get {
                return ResourceManager.GetString("SVTags_Exception_InvalidCharacteres", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid email: {0}, {1}.
        /// </summary>
        public static string SVTags_InvalidEmail {
            get {
                return ResourceManager.GetString("SVTags_InvalidEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid notification: {0}, {1}.
        /// </summary>
        public static string SVTags_InvalidNotification {
            get {
                return ResourceManager.GetString("SVTags_InvalidNotification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid param: {0}.
        /// </summary>
        public static string SVTags_InvalidParam {
            get {
                return ResourceManager.GetString("SVTags_InvalidParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid property: {0}, {1}.
        /// </summary>
        public static string SVTags_InvalidProperty {
            get {
                return ResourceManager.GetString("SVTags_InvalidProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid property value: {0}, {1}.
        /// </summary>
        public static string SVTags_InvalidPropertyValue {
            get {
                return ResourceManager.GetString("SVTags_InvalidPropertyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid tags group: {0}, {1}.
        /// </summary>
        public static string SVTags_InvalidTagsGroup {
            get {
                return ResourceManager.GetString("SVTags_InvalidTagsGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags invalid whats app: {0}, {1}.
        /// </summary>
        public static string SVTags_InvalidWhatsApp {
            get {
                return ResourceManager.GetString("SVTags_InvalidWhatsApp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags save hist error no tag: {0}, {1}.
        /// </summary>
        public static string SVTags_SaveHist_Error_NoTag {
            get {
                return ResourceManager.GetString("SVTags_SaveHist_Error_NoTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags save hist error param: {0}.
        /// </summary>
        public static string SVTags_SaveHist_Error_Param {
            get {
                return ResourceManager.GetString("SVTags_SaveHist_Error_Param", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sv tags filter invalid param: {0}, {1}.
        /// </summary>
        public static string SVTagsFilter_InvalidParam {
            get {
                return ResourceManager.GetString("SVTagsFilter_InvalidParam", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Symbol not exist: {0}.
        /// </summary>
        public static string Symbol_NotExist {
            get {
                return ResourceManager.GetString("Symbol_NotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Symbol web error exception: {0}.
        /// </summary>
        public static string Symbol_Web_Error_Exception {
            get {
                return ResourceManager.GetString("Symbol_Web_Error_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Symbol web error not found: {0}.
        /// </summary>
        public static string Symbol_Web_Error_NotFound {
            get {
                return ResourceManager.GetString("Symbol_Web_Error_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System memory usage install: {0}.
        /// </summary>
        public static string System_MemoryUsageInstall {
            get {
                return ResourceManager.GetString("System_MemoryUsageInstall", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System out of memory install folder: {0}.
        /// </summary>
        public static string System_OutOfMemoryInstallFolder {
            get {
                return ResourceManager.GetString("System_OutOfMemoryInstallFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System out of memory project folder.
        /// </summary>
        public static string System_OutOfMemoryProjectFolder {
            get {
                return ResourceManager.GetString("System_OutOfMemoryProjectFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System resource msg.
        /// </summary>
        public static string SystemResourceMsg {
            get {
                return ResourceManager.GetString("SystemResourceMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System tags cant be deleted.
        /// </summary>
        public static string SystemTags_CantBeDeleted {
            get {
                return ResourceManager.GetString("SystemTags_CantBeDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System tags cant be renamed.
        /// </summary>
        public static string SystemTags_CantBeRenamed {
            get {
                return ResourceManager.GetString("SystemTags_CantBeRenamed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System template cloning.
        /// </summary>
        public static string SystemTemplate_Cloning {
            get {
                return ResourceManager.GetString("SystemTemplate_Cloning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Table report editor reference info: {0}, {1}.
        /// </summary>
        public static string TableReportEditorReference_Info {
            get {
                return ResourceManager.GetString("TableReportEditorReference_Info", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag duplicated: {0}.
        /// </summary>
        public static string Tag_Duplicated {
            get {
                return ResourceManager.GetString("Tag_Duplicated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag same name: {0}.
        /// </summary>
        public static string Tag_SameName {
            get {
                return ResourceManager.GetString("Tag_SameName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag save error name.
        /// </summary>
        public static string Tag_Save_Error_Name {
            get {
                return ResourceManager.GetString("Tag_Save_Error_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag auto complete box invalid tag: {0}.
        /// </summary>
        public static string TagAutoCompleteBoxInvalidTag {
            get {
                return ResourceManager.GetString("TagAutoCompleteBoxInvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag combo box dim 0.
        /// </summary>
        public static string TagComboBoxDim0 {
            get {
                return ResourceManager.GetString("TagComboBoxDim0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag combo box dim 1.
        /// </summary>
        public static string TagComboBoxDim1 {
            get {
                return ResourceManager.GetString("TagComboBoxDim1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag combo box dim 2.
        /// </summary>
        public static string TagComboBoxDim2 {
            get {
                return ResourceManager.GetString("TagComboBoxDim2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag combo box dim 3.
        /// </summary>
        public static string TagComboBoxDim3 {
            get {
                return ResourceManager.GetString("TagComboBoxDim3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag dirty question: {0}.
        /// </summary>
        public static string TagDirty_Question {
            get {
                return ResourceManager.GetString("TagDirty_Question", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception do not aceppt generic: {0}.
        /// </summary>
        public static string TagException_DoNotAcepptGeneric {
            get {
                return ResourceManager.GetString("TagException_DoNotAcepptGeneric", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception exception: {0}.
        /// </summary>
        public static string TagException_Exception {
            get {
                return ResourceManager.GetString("TagException_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception invalid index: {0}.
        /// </summary>
        public static string TagException_InvalidIndex {
            get {
                return ResourceManager.GetString("TagException_InvalidIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception invalid matrix index: {0}, {1}, {2}.
        /// </summary>
        public static string TagException_InvalidMatrixIndex {
            get {
                return ResourceManager.GetString("TagException_InvalidMatrixIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception invalid member: {0}, {1}.
        /// </summary>
        public static string TagException_InvalidMember {
            get {
                return ResourceManager.GetString("TagException_InvalidMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception invalid property: {0}, {1}.
        /// </summary>
        public static string TagException_InvalidProperty {
            get {
                return ResourceManager.GetString("TagException_InvalidProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag exception invalid vector index: {0}, {1}.
        /// </summary>
        public static string TagException_InvalidVectorIndex {
            get {
                return ResourceManager.GetString("TagException_InvalidVectorIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag finder btn find text.
        /// </summary>
        public static string TagFinder_BtnFindText {
            get {
                return ResourceManager.GetString("TagFinder_BtnFindText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag finder btn stop text.
        /// </summary>
        public static string TagFinder_BtnStopText {
            get {
                return ResourceManager.GetString("TagFinder_BtnStopText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag importer error invalid format: {0}.
        /// </summary>
        public static string TagImporter_ErrorInvalidFormat {
            get {
                return ResourceManager.GetString("TagImporter_ErrorInvalidFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag importer error opening file: {0}.
        /// </summary>
        public static string TagImporter_ErrorOpeningFile {
            get {
                return ResourceManager.GetString("TagImporter_ErrorOpeningFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag integration delete.
        /// </summary>
        public static string TagIntegration_Delete {
            get {
                return ResourceManager.GetString("TagIntegration_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag integration dlg tag limit title.
        /// </summary>
        public static string TagIntegrationDlg_TagLimitTitle {
            get {
                return ResourceManager.GetString("TagIntegrationDlg_TagLimitTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag integration dlg tag limit warning.
        /// </summary>
        public static string TagIntegrationDlg_TagLimitWarning {
            get {
                return ResourceManager.GetString("TagIntegrationDlg_TagLimitWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag manager invalid tag.
        /// </summary>
        public static string TagManager_InvalidTag {
            get {
                return ResourceManager.GetString("TagManager_InvalidTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag name invalid tag name reserved word: {0}.
        /// </summary>
        public static string TagName_InvalidTagName_ReservedWord {
            get {
                return ResourceManager.GetString("TagName_InvalidTagName_ReservedWord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag numeric description eng units.
        /// </summary>
        public static string TagNumeric_Description_EngUnits {
            get {
                return ResourceManager.GetString("TagNumeric_Description_EngUnits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag numeric header eng units.
        /// </summary>
        public static string TagNumeric_Header_EngUnits {
            get {
                return ResourceManager.GetString("TagNumeric_Header_EngUnits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag numeric header max value.
        /// </summary>
        public static string TagNumeric_Header_MaxValue {
            get {
                return ResourceManager.GetString("TagNumeric_Header_MaxValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag numeric header min value.
        /// </summary>
        public static string TagNumeric_Header_MinValue {
            get {
                return ResourceManager.GetString("TagNumeric_Header_MinValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags name.
        /// </summary>
        public static string Tags_Name {
            get {
                return ResourceManager.GetString("Tags_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags select one.
        /// </summary>
        public static string Tags_SelectOne {
            get {
                return ResourceManager.GetString("Tags_SelectOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag script error.
        /// </summary>
        public static string TagScriptError {
            get {
                return ResourceManager.GetString("TagScriptError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag script integer error.
        /// </summary>
        public static string TagScriptIntegerError {
            get {
                return ResourceManager.GetString("TagScriptIntegerError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag script syntax error.
        /// </summary>
        public static string TagScriptSyntaxError {
            get {
                return ResourceManager.GetString("TagScriptSyntaxError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid clipboard more than two columns.
        /// </summary>
        public static string TagsGrid_ClipboardMoreThanTwoColumns {
            get {
                return ResourceManager.GetString("TagsGrid_ClipboardMoreThanTwoColumns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid comm configured another server: {0}.
        /// </summary>
        public static string TagsGrid_CommConfiguredAnotherServer {
            get {
                return ResourceManager.GetString("TagsGrid_CommConfiguredAnotherServer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid tag already in use: {0}.
        /// </summary>
        public static string TagsGrid_TagAlreadyInUse {
            get {
                return ResourceManager.GetString("TagsGrid_TagAlreadyInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid tag empty.
        /// </summary>
        public static string TagsGrid_TagEmpty {
            get {
                return ResourceManager.GetString("TagsGrid_TagEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid tag error.
        /// </summary>
        public static string TagsGrid_TagError {
            get {
                return ResourceManager.GetString("TagsGrid_TagError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid tag property error: {0}.
        /// </summary>
        public static string TagsGrid_TagPropertyError {
            get {
                return ResourceManager.GetString("TagsGrid_TagPropertyError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags grid tags modified error: {0}.
        /// </summary>
        public static string TagsGrid_TagsModifiedError {
            get {
                return ResourceManager.GetString("TagsGrid_TagsModifiedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags group caption tag duplicate.
        /// </summary>
        public static string TagsGroup_Caption_TagDuplicate {
            get {
                return ResourceManager.GetString("TagsGroup_Caption_TagDuplicate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags group error tag duplicate: {0}.
        /// </summary>
        public static string TagsGroup_Error_TagDuplicate {
            get {
                return ResourceManager.GetString("TagsGroup_Error_TagDuplicate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags group import alarm notification header error.
        /// </summary>
        public static string TagsGroup_Import_AlarmNotificationHeaderError {
            get {
                return ResourceManager.GetString("TagsGroup_Import_AlarmNotificationHeaderError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags group import tags grid header error.
        /// </summary>
        public static string TagsGroup_Import_TagsGridHeaderError {
            get {
                return ResourceManager.GetString("TagsGroup_Import_TagsGridHeaderError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object array.
        /// </summary>
        public static string TagsObject_Array {
            get {
                return ResourceManager.GetString("TagsObject_Array", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object column x.
        /// </summary>
        public static string TagsObject_ColumnX {
            get {
                return ResourceManager.GetString("TagsObject_ColumnX", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object dynamic.
        /// </summary>
        public static string TagsObject_Dynamic {
            get {
                return ResourceManager.GetString("TagsObject_Dynamic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object name.
        /// </summary>
        public static string TagsObject_Name {
            get {
                return ResourceManager.GetString("TagsObject_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object plain z.
        /// </summary>
        public static string TagsObject_PlainZ {
            get {
                return ResourceManager.GetString("TagsObject_PlainZ", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object row y.
        /// </summary>
        public static string TagsObject_RowY {
            get {
                return ResourceManager.GetString("TagsObject_RowY", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags object type.
        /// </summary>
        public static string TagsObject_Type {
            get {
                return ResourceManager.GetString("TagsObject_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags service tag is not dynamic vector: {0}.
        /// </summary>
        public static string TagsService_TagIsNotDynamicVector {
            get {
                return ResourceManager.GetString("TagsService_TagIsNotDynamicVector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag view limit size exceded: {0}.
        /// </summary>
        public static string TagView_LimitSizeExceded {
            get {
                return ResourceManager.GetString("TagView_LimitSizeExceded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T document name error predefined type: {0}.
        /// </summary>
        public static string TDocument_NameError_PredefinedType {
            get {
                return ResourceManager.GetString("TDocument_NameError_PredefinedType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temp answer no: {0}.
        /// </summary>
        public static string Temp_AnswerNo {
            get {
                return ResourceManager.GetString("Temp_AnswerNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temp couldnot remove: {0}.
        /// </summary>
        public static string Temp_CouldnotRemove {
            get {
                return ResourceManager.GetString("Temp_CouldnotRemove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temp remove ask.
        /// </summary>
        public static string Temp_RemoveAsk {
            get {
                return ResourceManager.GetString("Temp_RemoveAsk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template create icon: {0}.
        /// </summary>
        public static string Template_CreateIcon {
            get {
                return ResourceManager.GetString("Template_CreateIcon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template navigation tree no permission: {0}.
        /// </summary>
        public static string Template_NavigationTree_NoPermission {
            get {
                return ResourceManager.GetString("Template_NavigationTree_NoPermission", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template on tag changed debug log: {0}, {1}, {2}.
        /// </summary>
        public static string Template_OnTagChangedDebugLog {
            get {
                return ResourceManager.GetString("Template_OnTagChangedDebugLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template subscribe error: {0}.
        /// </summary>
        public static string Template_Subscribe_Error {
            get {
                return ResourceManager.GetString("Template_Subscribe_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template license is dirty document.
        /// </summary>
        public static string TemplateLicense_IsDirtyDocument {
            get {
                return ResourceManager.GetString("TemplateLicense_IsDirtyDocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template not found exception: {0}.
        /// </summary>
        public static string TemplateNotFoundException {
            get {
                return ResourceManager.GetString("TemplateNotFoundException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security export error: {0}.
        /// </summary>
        public static string TemplateSecurity_Export_Error {
            get {
                return ResourceManager.GetString("TemplateSecurity_Export_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security export successfully.
        /// </summary>
        public static string TemplateSecurity_Export_Successfully {
            get {
                return ResourceManager.GetString("TemplateSecurity_Export_Successfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security import error: {0}.
        /// </summary>
        public static string TemplateSecurity_Import_Error {
            get {
                return ResourceManager.GetString("TemplateSecurity_Import_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security import successfully.
        /// </summary>
        public static string TemplateSecurity_Import_Successfully {
            get {
                return ResourceManager.GetString("TemplateSecurity_Import_Successfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security invalid license.
        /// </summary>
        public static string TemplateSecurity_InvalidLicense {
            get {
                return ResourceManager.GetString("TemplateSecurity_InvalidLicense", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security sure delete.
        /// </summary>
        public static string TemplateSecurity_SureDelete {
            get {
                return ResourceManager.GetString("TemplateSecurity_SureDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template security without permission: {0}.
        /// </summary>
        public static string TemplateSecurity_WithoutPermission {
            get {
                return ResourceManager.GetString("TemplateSecurity_WithoutPermission", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text align bottom.
        /// </summary>
        public static string TextAlignBottom {
            get {
                return ResourceManager.GetString("TextAlignBottom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text align center.
        /// </summary>
        public static string TextAlignCenter {
            get {
                return ResourceManager.GetString("TextAlignCenter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text align justify.
        /// </summary>
        public static string TextAlignJustify {
            get {
                return ResourceManager.GetString("TextAlignJustify", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text align left.
        /// </summary>
        public static string TextAlignLeft {
            get {
                return ResourceManager.GetString("TextAlignLeft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text align right.
        /// </summary>
        public static string TextAlignRight {
            get {
                return ResourceManager.GetString("TextAlignRight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text align top.
        /// </summary>
        public static string TextAlignTop {
            get {
                return ResourceManager.GetString("TextAlignTop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text wrapping no wrap.
        /// </summary>
        public static string TextWrappingNoWrap {
            get {
                return ResourceManager.GetString("TextWrappingNoWrap", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text wrapping wrap.
        /// </summary>
        public static string TextWrappingWrap {
            get {
                return ResourceManager.GetString("TextWrappingWrap", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text wrapping wrap with overflow.
        /// </summary>
        public static string TextWrappingWrapWithOverflow {
            get {
                return ResourceManager.GetString("TextWrappingWrapWithOverflow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Title horizontal alignment invalid value: {0}.
        /// </summary>
        public static string TitleHorizontalAlignment_InvalidValue {
            get {
                return ResourceManager.GetString("TitleHorizontalAlignment_InvalidValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin append tags debug: {0}.
        /// </summary>
        public static string TordaLin_AppendTags_Debug {
            get {
                return ResourceManager.GetString("TordaLin_AppendTags_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin append tags invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_AppendTags_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_AppendTags_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin append tags no tag: {0}, {1}.
        /// </summary>
        public static string TordaLin_AppendTags_NoTag {
            get {
                return ResourceManager.GetString("TordaLin_AppendTags_NoTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin append tags no tags added: {0}.
        /// </summary>
        public static string TordaLin_AppendTags_NoTagsAdded {
            get {
                return ResourceManager.GetString("TordaLin_AppendTags_NoTagsAdded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin append tags null comm properties: {0}, {1}.
        /// </summary>
        public static string TordaLin_AppendTags_NullCommProperties {
            get {
                return ResourceManager.GetString("TordaLin_AppendTags_NullCommProperties", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin append tags tag in use: {0}, {1}.
        /// </summary>
        public static string TordaLin_AppendTags_TagInUse {
            get {
                return ResourceManager.GetString("TordaLin_AppendTags_TagInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin create debug: {0}.
        /// </summary>
        public static string TordaLin_Create_Debug {
            get {
                return ResourceManager.GetString("TordaLin_Create_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin create document exits: {0}.
        /// </summary>
        public static string TordaLin_Create_DocumentExits {
            get {
                return ResourceManager.GetString("TordaLin_Create_DocumentExits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin create invalid document name: {0}.
        /// </summary>
        public static string TordaLin_Create_InvalidDocumentName {
            get {
                return ResourceManager.GetString("TordaLin_Create_InvalidDocumentName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin create invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_Create_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_Create_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin delete debug: {0}.
        /// </summary>
        public static string TordaLin_Delete_Debug {
            get {
                return ResourceManager.GetString("TordaLin_Delete_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin delete invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_Delete_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_Delete_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin document not found: {0}, {1}.
        /// </summary>
        public static string TordaLin_DocumentNotFound {
            get {
                return ResourceManager.GetString("TordaLin_DocumentNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin error append tag: {0}, {1}.
        /// </summary>
        public static string TordaLin_ErrorAppendTag {
            get {
                return ResourceManager.GetString("TordaLin_ErrorAppendTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin exception: {0}, {1}.
        /// </summary>
        public static string TordaLin_Exception {
            get {
                return ResourceManager.GetString("TordaLin_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin get driver tag list debug: {0}.
        /// </summary>
        public static string TordaLin_GetDriverTagList_Debug {
            get {
                return ResourceManager.GetString("TordaLin_GetDriverTagList_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin get driver tag list invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_GetDriverTagList_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_GetDriverTagList_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin get header debug: {0}.
        /// </summary>
        public static string TordaLin_GetHeader_Debug {
            get {
                return ResourceManager.GetString("TordaLin_GetHeader_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin get header invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_GetHeader_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_GetHeader_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin invalid parameter: {0}.
        /// </summary>
        public static string TordaLin_InvalidParameter {
            get {
                return ResourceManager.GetString("TordaLin_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin invalid property: {0}, {1}, {2}.
        /// </summary>
        public static string TordaLin_InvalidProperty {
            get {
                return ResourceManager.GetString("TordaLin_InvalidProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin invalid type: {0}, {1}, {2}.
        /// </summary>
        public static string TordaLin_InvalidType {
            get {
                return ResourceManager.GetString("TordaLin_InvalidType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin no type: {0}, {1}.
        /// </summary>
        public static string TordaLin_No_Type {
            get {
                return ResourceManager.GetString("TordaLin_No_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin remove tags debug: {0}.
        /// </summary>
        public static string TordaLin_RemoveTags_Debug {
            get {
                return ResourceManager.GetString("TordaLin_RemoveTags_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin remove tags invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_RemoveTags_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_RemoveTags_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin remove tags no tag: {0}, {1}.
        /// </summary>
        public static string TordaLin_RemoveTags_NoTag {
            get {
                return ResourceManager.GetString("TordaLin_RemoveTags_NoTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin remove tags no tags removed: {0}.
        /// </summary>
        public static string TordaLin_RemoveTags_NoTagsRemoved {
            get {
                return ResourceManager.GetString("TordaLin_RemoveTags_NoTagsRemoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin remove tags tag comm already config: {0}, {1}.
        /// </summary>
        public static string TordaLin_RemoveTags_TagCommAlreadyConfig {
            get {
                return ResourceManager.GetString("TordaLin_RemoveTags_TagCommAlreadyConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin remove tags tag comm not config: {0}, {1}.
        /// </summary>
        public static string TordaLin_RemoveTags_TagCommNotConfig {
            get {
                return ResourceManager.GetString("TordaLin_RemoveTags_TagCommNotConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin set header debug: {0}.
        /// </summary>
        public static string TordaLin_SetHeader_Debug {
            get {
                return ResourceManager.GetString("TordaLin_SetHeader_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin set header invalid functionality: {0}.
        /// </summary>
        public static string TordaLin_SetHeader_InvalidFunctionality {
            get {
                return ResourceManager.GetString("TordaLin_SetHeader_InvalidFunctionality", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin set header invalid property debug: {0}.
        /// </summary>
        public static string TordaLin_SetHeader_InvalidProperty_Debug {
            get {
                return ResourceManager.GetString("TordaLin_SetHeader_InvalidProperty_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin set read write debug: {0}, {1}, {2}.
        /// </summary>
        public static string TordaLin_SetReadWrite_Debug {
            get {
                return ResourceManager.GetString("TordaLin_SetReadWrite_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin set read write invalid property: {0}, {1}, {2}.
        /// </summary>
        public static string TordaLin_SetReadWrite_InvalidProperty {
            get {
                return ResourceManager.GetString("TordaLin_SetReadWrite_InvalidProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin set read write property to false: {0}, {1}, {2}, {3}.
        /// </summary>
        public static string TordaLin_SetReadWritePropertyToFalse {
            get {
                return ResourceManager.GetString("TordaLin_SetReadWritePropertyToFalse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin value already defined: {0}, {1}, {2}.
        /// </summary>
        public static string TordaLin_ValueAlreadyDefined {
            get {
                return ResourceManager.GetString("TordaLin_ValueAlreadyDefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Torda lin viewer only: {0}.
        /// </summary>
        public static string TordaLin_ViewerOnly {
            get {
                return ResourceManager.GetString("TordaLin_ViewerOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total message.
        /// </summary>
        public static string TotalMessage {
            get {
                return ResourceManager.GetString("TotalMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error dynamic vector.
        /// </summary>
        public static string tpErrorDynamicVector {
            get {
                return ResourceManager.GetString("tpErrorDynamicVector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error index.
        /// </summary>
        public static string tpErrorIndex {
            get {
                return ResourceManager.GetString("tpErrorIndex", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error member.
        /// </summary>
        public static string tpErrorMember {
            get {
                return ResourceManager.GetString("tpErrorMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error path.
        /// </summary>
        public static string tpErrorPath {
            get {
                return ResourceManager.GetString("tpErrorPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error property.
        /// </summary>
        public static string tpErrorProperty {
            get {
                return ResourceManager.GetString("tpErrorProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error sintax.
        /// </summary>
        public static string tpErrorSintax {
            get {
                return ResourceManager.GetString("tpErrorSintax", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error tag.
        /// </summary>
        public static string tpErrorTag {
            get {
                return ResourceManager.GetString("tpErrorTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tp error tag scren tag.
        /// </summary>
        public static string tpErrorTagScrenTag {
            get {
                return ResourceManager.GetString("tpErrorTagScrenTag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tree view node with reserved words: {0}.
        /// </summary>
        public static string TreeView_NodeWithReservedWords {
            get {
                return ResourceManager.GetString("TreeView_NodeWithReservedWords", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend context menu filter 1d.
        /// </summary>
        public static string Trend_ContextMenu_Filter1d {
            get {
                return ResourceManager.GetString("Trend_ContextMenu_Filter1d", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend context menu filter 1h.
        /// </summary>
        public static string Trend_ContextMenu_Filter1h {
            get {
                return ResourceManager.GetString("Trend_ContextMenu_Filter1h", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend context menu filter 1w.
        /// </summary>
        public static string Trend_ContextMenu_Filter1w {
            get {
                return ResourceManager.GetString("Trend_ContextMenu_Filter1w", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend context menu filter 30m.
        /// </summary>
        public static string Trend_ContextMenu_Filter30m {
            get {
                return ResourceManager.GetString("Trend_ContextMenu_Filter30m", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend context menu filter 30s.
        /// </summary>
        public static string Trend_ContextMenu_Filter30s {
            get {
                return ResourceManager.GetString("Trend_ContextMenu_Filter30s", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend edit same name: {0}.
        /// </summary>
        public static string Trend_Edit_SameName {
            get {
                return ResourceManager.GetString("Trend_Edit_SameName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend empty pen parameter: {0}, {1}.
        /// </summary>
        public static string Trend_EmptyPenParameter {
            get {
                return ResourceManager.GetString("Trend_EmptyPenParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend error parse end date: {0}, {1}.
        /// </summary>
        public static string Trend_Error_Parse_EndDate {
            get {
                return ResourceManager.GetString("Trend_Error_Parse_EndDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend error parse initial date: {0}, {1}.
        /// </summary>
        public static string Trend_Error_Parse_InitialDate {
            get {
                return ResourceManager.GetString("Trend_Error_Parse_InitialDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend function error no pen: {0}.
        /// </summary>
        public static string Trend_Function_Error_NoPen {
            get {
                return ResourceManager.GetString("Trend_Function_Error_NoPen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid cursor value.
        /// </summary>
        public static string Trend_Grid_CursorValue {
            get {
                return ResourceManager.GetString("Trend_Grid_CursorValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid description.
        /// </summary>
        public static string Trend_Grid_Description {
            get {
                return ResourceManager.GetString("Trend_Grid_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid hide.
        /// </summary>
        public static string Trend_Grid_Hide {
            get {
                return ResourceManager.GetString("Trend_Grid_Hide", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid interpolated.
        /// </summary>
        public static string Trend_Grid_Interpolated {
            get {
                return ResourceManager.GetString("Trend_Grid_Interpolated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid line style.
        /// </summary>
        public static string Trend_Grid_LineStyle {
            get {
                return ResourceManager.GetString("Trend_Grid_LineStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid marker type.
        /// </summary>
        public static string Trend_Grid_MarkerType {
            get {
                return ResourceManager.GetString("Trend_Grid_MarkerType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid max.
        /// </summary>
        public static string Trend_Grid_Max {
            get {
                return ResourceManager.GetString("Trend_Grid_Max", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid min.
        /// </summary>
        public static string Trend_Grid_Min {
            get {
                return ResourceManager.GetString("Trend_Grid_Min", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid pen color.
        /// </summary>
        public static string Trend_Grid_PenColor {
            get {
                return ResourceManager.GetString("Trend_Grid_PenColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid reset.
        /// </summary>
        public static string Trend_Grid_Reset {
            get {
                return ResourceManager.GetString("Trend_Grid_Reset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid sample.
        /// </summary>
        public static string Trend_Grid_Sample {
            get {
                return ResourceManager.GetString("Trend_Grid_Sample", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid show legend.
        /// </summary>
        public static string Trend_Grid_ShowLegend {
            get {
                return ResourceManager.GetString("Trend_Grid_ShowLegend", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid tag.
        /// </summary>
        public static string Trend_Grid_Tag {
            get {
                return ResourceManager.GetString("Trend_Grid_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid tag value.
        /// </summary>
        public static string Trend_Grid_TagValue {
            get {
                return ResourceManager.GetString("Trend_Grid_TagValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend grid thickness.
        /// </summary>
        public static string Trend_Grid_Thickness {
            get {
                return ResourceManager.GetString("Trend_Grid_Thickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend invalid parameter: {0}, {1}.
        /// </summary>
        public static string Trend_InvalidParameter {
            get {
                return ResourceManager.GetString("Trend_InvalidParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend invalid parameter create: {0}, {1}.
        /// </summary>
        public static string Trend_InvalidParameterCreate {
            get {
                return ResourceManager.GetString("Trend_InvalidParameterCreate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend line style parameter.
        /// </summary>
        public static string Trend_LineStyleParameter {
            get {
                return ResourceManager.GetString("Trend_LineStyleParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend load config exception: {0}.
        /// </summary>
        public static string Trend_LoadConfig_Exception {
            get {
                return ResourceManager.GetString("Trend_LoadConfig_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend load config no file.
        /// </summary>
        public static string Trend_LoadConfig_NoFile {
            get {
                return ResourceManager.GetString("Trend_LoadConfig_NoFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend marker parameter.
        /// </summary>
        public static string Trend_MarkerParameter {
            get {
                return ResourceManager.GetString("Trend_MarkerParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu add pen.
        /// </summary>
        public static string Trend_Menu_AddPen {
            get {
                return ResourceManager.GetString("Trend_Menu_AddPen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu auto scale.
        /// </summary>
        public static string Trend_Menu_AutoScale {
            get {
                return ResourceManager.GetString("Trend_Menu_AutoScale", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu export to csv.
        /// </summary>
        public static string Trend_Menu_ExportToCsv {
            get {
                return ResourceManager.GetString("Trend_Menu_ExportToCsv", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu fit to now.
        /// </summary>
        public static string Trend_Menu_FitToNow {
            get {
                return ResourceManager.GetString("Trend_Menu_FitToNow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu multiple scales.
        /// </summary>
        public static string Trend_Menu_MultipleScales {
            get {
                return ResourceManager.GetString("Trend_Menu_MultipleScales", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu pause.
        /// </summary>
        public static string Trend_Menu_Pause {
            get {
                return ResourceManager.GetString("Trend_Menu_Pause", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu play.
        /// </summary>
        public static string Trend_Menu_Play {
            get {
                return ResourceManager.GetString("Trend_Menu_Play", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend menu single scale.
        /// </summary>
        public static string Trend_Menu_SingleScale {
            get {
                return ResourceManager.GetString("Trend_Menu_SingleScale", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pen does not exist: {0}.
        /// </summary>
        public static string Trend_Pen_DoesNotExist {
            get {
                return ResourceManager.GetString("Trend_Pen_DoesNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pen color parameter.
        /// </summary>
        public static string Trend_PenColorParameter {
            get {
                return ResourceManager.GetString("Trend_PenColorParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend refresh time limit message.
        /// </summary>
        public static string Trend_RefreshTime_limit_message {
            get {
                return ResourceManager.GetString("Trend_RefreshTime_limit_message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend save config exception: {0}.
        /// </summary>
        public static string Trend_SaveConfig_Exception {
            get {
                return ResourceManager.GetString("Trend_SaveConfig_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend save config only json extension.
        /// </summary>
        public static string Trend_SaveConfig_OnlyJsonExtension {
            get {
                return ResourceManager.GetString("Trend_SaveConfig_OnlyJsonExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend show data grid pens.
        /// </summary>
        public static string Trend_Show_DataGrid_Pens {
            get {
                return ResourceManager.GetString("Trend_Show_DataGrid_Pens", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend show lock y axis.
        /// </summary>
        public static string Trend_ShowLockYAxis {
            get {
                return ResourceManager.GetString("Trend_ShowLockYAxis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend show tooltip.
        /// </summary>
        public static string Trend_ShowTooltip {
            get {
                return ResourceManager.GetString("Trend_ShowTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend spc sigma deviation parameter.
        /// </summary>
        public static string Trend_SpcSigmaDeviationParameter {
            get {
                return ResourceManager.GetString("Trend_SpcSigmaDeviationParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend zoom in.
        /// </summary>
        public static string Trend_ZoomIn {
            get {
                return ResourceManager.GetString("Trend_ZoomIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend zoom out.
        /// </summary>
        public static string Trend_ZoomOut {
            get {
                return ResourceManager.GetString("Trend_ZoomOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend config header config.
        /// </summary>
        public static string TrendConfig_HeaderConfig {
            get {
                return ResourceManager.GetString("TrendConfig_HeaderConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg description.
        /// </summary>
        public static string TrendPenaDlg_Description {
            get {
                return ResourceManager.GetString("TrendPenaDlg_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg is interpol.
        /// </summary>
        public static string TrendPenaDlg_IsInterpol {
            get {
                return ResourceManager.GetString("TrendPenaDlg_IsInterpol", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg line style.
        /// </summary>
        public static string TrendPenaDlg_LineStyle {
            get {
                return ResourceManager.GetString("TrendPenaDlg_LineStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg line thickness.
        /// </summary>
        public static string TrendPenaDlg_LineThickness {
            get {
                return ResourceManager.GetString("TrendPenaDlg_LineThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg marker.
        /// </summary>
        public static string TrendPenaDlg_Marker {
            get {
                return ResourceManager.GetString("TrendPenaDlg_Marker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg marker circle.
        /// </summary>
        public static string TrendPenaDlg_MarkerCircle {
            get {
                return ResourceManager.GetString("TrendPenaDlg_MarkerCircle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg marker none.
        /// </summary>
        public static string TrendPenaDlg_MarkerNone {
            get {
                return ResourceManager.GetString("TrendPenaDlg_MarkerNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg marker triangle.
        /// </summary>
        public static string TrendPenaDlg_MarkerTriangle {
            get {
                return ResourceManager.GetString("TrendPenaDlg_MarkerTriangle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg pen color.
        /// </summary>
        public static string TrendPenaDlg_PenColor {
            get {
                return ResourceManager.GetString("TrendPenaDlg_PenColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg show legend.
        /// </summary>
        public static string TrendPenaDlg_ShowLegend {
            get {
                return ResourceManager.GetString("TrendPenaDlg_ShowLegend", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend pena dlg tag.
        /// </summary>
        public static string TrendPenaDlg_Tag {
            get {
                return ResourceManager.GetString("TrendPenaDlg_Tag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend scott plot context menu copy screenshot.
        /// </summary>
        public static string TrendScottPlot_ContextMenu_CopyScreenshot {
            get {
                return ResourceManager.GetString("TrendScottPlot_ContextMenu_CopyScreenshot", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend scott plot context menu fit scale to view.
        /// </summary>
        public static string TrendScottPlot_ContextMenu_FitScaleToView {
            get {
                return ResourceManager.GetString("TrendScottPlot_ContextMenu_FitScaleToView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend scott plot context menu fit to now.
        /// </summary>
        public static string TrendScottPlot_ContextMenu_FitToNow {
            get {
                return ResourceManager.GetString("TrendScottPlot_ContextMenu_FitToNow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend scott plot context menu remove cursor.
        /// </summary>
        public static string TrendScottPlot_ContextMenu_RemoveCursor {
            get {
                return ResourceManager.GetString("TrendScottPlot_ContextMenu_RemoveCursor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend scott plot context menu save screenshot.
        /// </summary>
        public static string TrendScottPlot_ContextMenu_SaveScreenshot {
            get {
                return ResourceManager.GetString("TrendScottPlot_ContextMenu_SaveScreenshot", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend scott plot context menu set cursor here.
        /// </summary>
        public static string TrendScottPlot_ContextMenu_SetCursorHere {
            get {
                return ResourceManager.GetString("TrendScottPlot_ContextMenu_SetCursorHere", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trigger engine debug: {0}, {1}, {2}.
        /// </summary>
        public static string Trigger_Engine_Debug {
            get {
                return ResourceManager.GetString("Trigger_Engine_Debug", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trigger reason calendar.
        /// </summary>
        public static string Trigger_Reason_Calendar {
            get {
                return ResourceManager.GetString("Trigger_Reason_Calendar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trigger reason condition.
        /// </summary>
        public static string Trigger_Reason_Condition {
            get {
                return ResourceManager.GetString("Trigger_Reason_Condition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trigger reason interval.
        /// </summary>
        public static string Trigger_Reason_Interval {
            get {
                return ResourceManager.GetString("Trigger_Reason_Interval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trigger reason trigger.
        /// </summary>
        public static string Trigger_Reason_Trigger {
            get {
                return ResourceManager.GetString("Trigger_Reason_Trigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Triggers import fail: {0}.
        /// </summary>
        public static string Triggers_ImportFail {
            get {
                return ResourceManager.GetString("Triggers_ImportFail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to True is enabled.
        /// </summary>
        public static string True_IsEnabled {
            get {
                return ResourceManager.GetString("True_IsEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun import fail: {0}.
        /// </summary>
        public static string Tun_ImportFail {
            get {
                return ResourceManager.GetString("Tun_ImportFail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun item different tag type: {0}, {1}.
        /// </summary>
        public static string TunItem_DifferentTagType {
            get {
                return ResourceManager.GetString("TunItem_DifferentTagType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun item view not a tag: {0}.
        /// </summary>
        public static string TunItemView_NotATag {
            get {
                return ResourceManager.GetString("TunItemView_NotATag", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun item view not valid left.
        /// </summary>
        public static string TunItemView_NotValidLeft {
            get {
                return ResourceManager.GetString("TunItemView_NotValidLeft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun item view not valid right.
        /// </summary>
        public static string TunItemView_NotValidRight {
            get {
                return ResourceManager.GetString("TunItemView_NotValidRight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tunn error empty: {0}.
        /// </summary>
        public static string TunnError_Empty {
            get {
                return ResourceManager.GetString("TunnError_Empty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun util name arg exception.
        /// </summary>
        public static string TunUtil_NameArgException {
            get {
                return ResourceManager.GetString("TunUtil_NameArgException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun util tags arg exception.
        /// </summary>
        public static string TunUtil_TagsArgException {
            get {
                return ResourceManager.GetString("TunUtil_TagsArgException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun view clipboard more than three columns.
        /// </summary>
        public static string TunView_ClipboardMoreThanThreeColumns {
            get {
                return ResourceManager.GetString("TunView_ClipboardMoreThanThreeColumns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun view item already configured: {0}.
        /// </summary>
        public static string TunView_ItemAlreadyConfigured {
            get {
                return ResourceManager.GetString("TunView_ItemAlreadyConfigured", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tun view same row.
        /// </summary>
        public static string TunView_SameRow {
            get {
                return ResourceManager.GetString("TunView_SameRow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T view can save data type: {0}.
        /// </summary>
        public static string TView_CanSaveDataType {
            get {
                return ResourceManager.GetString("TView_CanSaveDataType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T view export confirm caption.
        /// </summary>
        public static string TView_Export_Confirm_Caption {
            get {
                return ResourceManager.GetString("TView_Export_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T view import confirm caption.
        /// </summary>
        public static string TView_Import_Confirm_Caption {
            get {
                return ResourceManager.GetString("TView_Import_Confirm_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T view import data type xml confirm text.
        /// </summary>
        public static string TView_ImportDataTypeXml_Confirm_Text {
            get {
                return ResourceManager.GetString("TView_ImportDataTypeXml_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T view import export confirm text.
        /// </summary>
        public static string TView_ImportExport_Confirm_Text {
            get {
                return ResourceManager.GetString("TView_ImportExport_Confirm_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T view reload external: {0}.
        /// </summary>
        public static string TView_Reload_External {
            get {
                return ResourceManager.GetString("TView_Reload_External", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ua plus error: {0}.
        /// </summary>
        public static string uaPlusError {
            get {
                return ResourceManager.GetString("uaPlusError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update item more than 1 line error.
        /// </summary>
        public static string UpdateItem_MoreThan1Line_Error {
            get {
                return ResourceManager.GetString("UpdateItem_MoreThan1Line_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update item no line error.
        /// </summary>
        public static string UpdateItem_NoLine_Error {
            get {
                return ResourceManager.GetString("UpdateItem_NoLine_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error extern error.
        /// </summary>
        public static string UserFunction_Error_ExternError {
            get {
                return ResourceManager.GetString("UserFunction_Error_ExternError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error no open parenthesis.
        /// </summary>
        public static string UserFunction_Error_NoOpenParenthesis {
            get {
                return ResourceManager.GetString("UserFunction_Error_NoOpenParenthesis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error open close parenthesis.
        /// </summary>
        public static string UserFunction_Error_OpenCloseParenthesis {
            get {
                return ResourceManager.GetString("UserFunction_Error_OpenCloseParenthesis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error parenthesis.
        /// </summary>
        public static string UserFunction_ErrorParenthesis {
            get {
                return ResourceManager.GetString("UserFunction_ErrorParenthesis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function function added: {0}, {1}.
        /// </summary>
        public static string UserFunction_FunctionAdded {
            get {
                return ResourceManager.GetString("UserFunction_FunctionAdded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error: {0}, {1}.
        /// </summary>
        public static string UserFunctionError {
            get {
                return ResourceManager.GetString("UserFunctionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error dll import sintax error: {0}.
        /// </summary>
        public static string UserFunctionError_DllImportSintaxError {
            get {
                return ResourceManager.GetString("UserFunctionError_DllImportSintaxError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User function error invalid string position: {0}.
        /// </summary>
        public static string UserFunctionError_InvalidStringPosition {
            get {
                return ResourceManager.GetString("UserFunctionError_InvalidStringPosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User list domain users domain not found.
        /// </summary>
        public static string UserList_DomainUsers_DomainNotFound {
            get {
                return ResourceManager.GetString("UserList_DomainUsers_DomainNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User list domain users empty domain.
        /// </summary>
        public static string UserList_DomainUsers_EmptyDomain {
            get {
                return ResourceManager.GetString("UserList_DomainUsers_EmptyDomain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validate app caption.
        /// </summary>
        public static string ValidateApp_Caption {
            get {
                return ResourceManager.GetString("ValidateApp_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validating progress bar start.
        /// </summary>
        public static string ValidatingProgressBar_Start {
            get {
                return ResourceManager.GetString("ValidatingProgressBar_Start", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation rules valid custom.
        /// </summary>
        public static string ValidationRules_ValidCustom {
            get {
                return ResourceManager.GetString("ValidationRules_ValidCustom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation rules valid interval: {0}, {1}, {2}.
        /// </summary>
        public static string ValidationRules_ValidInterval {
            get {
                return ResourceManager.GetString("ValidationRules_ValidInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validation rules valid size.
        /// </summary>
        public static string ValidationRules_ValidSize {
            get {
                return ResourceManager.GetString("ValidationRules_ValidSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validations field name.
        /// </summary>
        public static string Validations_FieldName {
            get {
                return ResourceManager.GetString("Validations_FieldName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify complete.
        /// </summary>
        public static string Verify_Complete {
            get {
                return ResourceManager.GetString("Verify_Complete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Video remote download.
        /// </summary>
        public static string Video_RemoteDownload {
            get {
                return ResourceManager.GetString("Video_RemoteDownload", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Video remote download error: {0}.
        /// </summary>
        public static string Video_RemoteDownload_Error {
            get {
                return ResourceManager.GetString("Video_RemoteDownload_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View enable.
        /// </summary>
        public static string View_Enable {
            get {
                return ResourceManager.GetString("View_Enable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer connect exception: {0}.
        /// </summary>
        public static string Viewer_Connect_Exception {
            get {
                return ResourceManager.GetString("Viewer_Connect_Exception", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer connected: {0}, {1}.
        /// </summary>
        public static string Viewer_Connected {
            get {
                return ResourceManager.GetString("Viewer_Connected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer connecting to active machine: {0}, {1}.
        /// </summary>
        public static string Viewer_ConnectingToActiveMachine {
            get {
                return ResourceManager.GetString("Viewer_ConnectingToActiveMachine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer disconnected.
        /// </summary>
        public static string Viewer_Disconnected {
            get {
                return ResourceManager.GetString("Viewer_Disconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer failed connection.
        /// </summary>
        public static string Viewer_FailedConnection {
            get {
                return ResourceManager.GetString("Viewer_FailedConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer failed connection error: {0}.
        /// </summary>
        public static string Viewer_FailedConnectionError {
            get {
                return ResourceManager.GetString("Viewer_FailedConnectionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer not exist.
        /// </summary>
        public static string Viewer_NotExist {
            get {
                return ResourceManager.GetString("Viewer_NotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer open without project.
        /// </summary>
        public static string Viewer_OpenWithoutProject {
            get {
                return ResourceManager.GetString("Viewer_OpenWithoutProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer open with project.
        /// </summary>
        public static string Viewer_OpenWithProject {
            get {
                return ResourceManager.GetString("Viewer_OpenWithProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash error on connection.
        /// </summary>
        public static string Viewer_Splash_ErrorOnConnection {
            get {
                return ResourceManager.GetString("Viewer_Splash_ErrorOnConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash init connection.
        /// </summary>
        public static string Viewer_Splash_InitConnection {
            get {
                return ResourceManager.GetString("Viewer_Splash_InitConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash init graphics engine.
        /// </summary>
        public static string Viewer_Splash_InitGraphicsEngine {
            get {
                return ResourceManager.GetString("Viewer_Splash_InitGraphicsEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash init pre caching.
        /// </summary>
        public static string Viewer_Splash_InitPreCaching {
            get {
                return ResourceManager.GetString("Viewer_Splash_InitPreCaching", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash init tag manager.
        /// </summary>
        public static string Viewer_Splash_InitTagManager {
            get {
                return ResourceManager.GetString("Viewer_Splash_InitTagManager", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash runtime connected.
        /// </summary>
        public static string Viewer_Splash_RuntimeConnected {
            get {
                return ResourceManager.GetString("Viewer_Splash_RuntimeConnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash save ip port.
        /// </summary>
        public static string Viewer_Splash_SaveIpPort {
            get {
                return ResourceManager.GetString("Viewer_Splash_SaveIpPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash try connecting.
        /// </summary>
        public static string Viewer_Splash_TryConnecting {
            get {
                return ResourceManager.GetString("Viewer_Splash_TryConnecting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer splash unzip.
        /// </summary>
        public static string Viewer_Splash_Unzip {
            get {
                return ResourceManager.GetString("Viewer_Splash_Unzip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer tray label.
        /// </summary>
        public static string Viewer_Tray_Label {
            get {
                return ResourceManager.GetString("Viewer_Tray_Label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Viewer tag manager engine error.
        /// </summary>
        public static string ViewerTagManager_EngineError {
            get {
                return ResourceManager.GetString("ViewerTagManager_EngineError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl opcda db read option.
        /// </summary>
        public static string VXL_OPCDA_DB_ReadOption {
            get {
                return ResourceManager.GetString("VXL_OPCDA_DB_ReadOption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl opcda db read write option.
        /// </summary>
        public static string VXL_OPCDA_DB_ReadWriteOption {
            get {
                return ResourceManager.GetString("VXL_OPCDA_DB_ReadWriteOption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl opcda db write option.
        /// </summary>
        public static string VXL_OPCDA_DB_WriteOption {
            get {
                return ResourceManager.GetString("VXL_OPCDA_DB_WriteOption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl engine initialize error: {0}.
        /// </summary>
        public static string VXLEngine_InitializeError {
            get {
                return ResourceManager.GetString("VXLEngine_InitializeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl engine invalid address.
        /// </summary>
        public static string VXLEngine_InvalidAddress {
            get {
                return ResourceManager.GetString("VXLEngine_InvalidAddress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl item read: {0}.
        /// </summary>
        public static string VXLItem_Read {
            get {
                return ResourceManager.GetString("VXLItem_Read", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vxl item write: {0}.
        /// </summary>
        public static string VXLItem_Write {
            get {
                return ResourceManager.GetString("VXLItem_Write", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning not authorized acess.
        /// </summary>
        public static string Warning_NotAuthorizedAcess {
            get {
                return ResourceManager.GetString("Warning_NotAuthorizedAcess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning save all documents.
        /// </summary>
        public static string Warning_SaveAllDocuments {
            get {
                return ResourceManager.GetString("Warning_SaveAllDocuments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor create trigger.
        /// </summary>
        public static string ZentaDex_CalvoLor_CreateTrigger {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_CreateTrigger", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor get trigger header.
        /// </summary>
        public static string ZentaDex_CalvoLor_GetTriggerHeader {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_GetTriggerHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor get trigger info.
        /// </summary>
        public static string ZentaDex_CalvoLor_GetTriggerInfo {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_GetTriggerInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor get trigger status.
        /// </summary>
        public static string ZentaDex_CalvoLor_GetTriggerStatus {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_GetTriggerStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor remove event.
        /// </summary>
        public static string ZentaDex_CalvoLor_RemoveEvent {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_RemoveEvent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor save event.
        /// </summary>
        public static string ZentaDex_CalvoLor_SaveEvent {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_SaveEvent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor send 1.
        /// </summary>
        public static string ZentaDex_CalvoLor_Send1 {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_Send1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor send 2.
        /// </summary>
        public static string ZentaDex_CalvoLor_Send2 {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_Send2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex calvo lor send 3.
        /// </summary>
        public static string ZentaDex_CalvoLor_Send3 {
            get {
                return ResourceManager.GetString("ZentaDex_CalvoLor_Send3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex drara vio send email empty host error: {0}.
        /// </summary>
        public static string ZentaDex_DraraVio_SendEmail_EmptyHostError {
            get {
                return ResourceManager.GetString("ZentaDex_DraraVio_SendEmail_EmptyHostError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex drara vio send email empty recipients warning.
        /// </summary>
        public static string ZentaDex_DraraVio_SendEmail_EmptyRecipientsWarning {
            get {
                return ResourceManager.GetString("ZentaDex_DraraVio_SendEmail_EmptyRecipientsWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex drara vio send email empty username error: {0}.
        /// </summary>
        public static string ZentaDex_DraraVio_SendEmail_EmptyUsernameError {
            get {
                return ResourceManager.GetString("ZentaDex_DraraVio_SendEmail_EmptyUsernameError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex drara vio send email recipient error: {0}.
        /// </summary>
        public static string ZentaDex_DraraVio_SendEmail_RecipientError {
            get {
                return ResourceManager.GetString("ZentaDex_DraraVio_SendEmail_RecipientError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex drara vio send email sender error: {0}.
        /// </summary>
        public static string ZentaDex_DraraVio_SendEmail_SenderError {
            get {
                return ResourceManager.GetString("ZentaDex_DraraVio_SendEmail_SenderError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex get event properties.
        /// </summary>
        public static string ZentaDex_GetEventProperties {
            get {
                return ResourceManager.GetString("ZentaDex_GetEventProperties", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex get history header.
        /// </summary>
        public static string ZentaDex_GetHistoryHeader {
            get {
                return ResourceManager.GetString("ZentaDex_GetHistoryHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex get history tags list.
        /// </summary>
        public static string ZentaDex_GetHistoryTagsList {
            get {
                return ResourceManager.GetString("ZentaDex_GetHistoryTagsList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex get recipe header.
        /// </summary>
        public static string ZentaDex_GetRecipeHeader {
            get {
                return ResourceManager.GetString("ZentaDex_GetRecipeHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe append tags to recipes.
        /// </summary>
        public static string ZentaDex_PHIRecipe_AppendTagsToRecipes {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_AppendTagsToRecipes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe append tags to recipes 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_AppendTagsToRecipes1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_AppendTagsToRecipes1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe create recipe.
        /// </summary>
        public static string ZentaDex_PHIRecipe_CreateRecipe {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_CreateRecipe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe create recipe 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_CreateRecipe1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_CreateRecipe1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe create recipe 2.
        /// </summary>
        public static string ZentaDex_PHIRecipe_CreateRecipe2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_CreateRecipe2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe create recipe 3.
        /// </summary>
        public static string ZentaDex_PHIRecipe_CreateRecipe3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_CreateRecipe3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe create recipe 4.
        /// </summary>
        public static string ZentaDex_PHIRecipe_CreateRecipe4 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_CreateRecipe4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe get recipe names.
        /// </summary>
        public static string ZentaDex_PHIRecipe_GetRecipeNames {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_GetRecipeNames", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe get recipe tags.
        /// </summary>
        public static string ZentaDex_PHIRecipe_GetRecipeTags {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_GetRecipeTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe load 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_Load1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_Load1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe load 2.
        /// </summary>
        public static string ZentaDex_PHIRecipe_Load2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_Load2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe load and wait 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_LoadAndWait1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_LoadAndWait1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe load and wait 2.
        /// </summary>
        public static string ZentaDex_PHIRecipe_LoadAndWait2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_LoadAndWait2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe remove recipe.
        /// </summary>
        public static string ZentaDex_PHIRecipe_RemoveRecipe {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_RemoveRecipe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe remove tags from recipe.
        /// </summary>
        public static string ZentaDex_PHIRecipe_RemoveTagsFromRecipe {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_RemoveTagsFromRecipe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe remove tags from recipe 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_RemoveTagsFromRecipe1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_RemoveTagsFromRecipe1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe replace tags from recipe.
        /// </summary>
        public static string ZentaDex_PHIRecipe_ReplaceTagsFromRecipe {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_ReplaceTagsFromRecipe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe save 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_Save1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_Save1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe save 2.
        /// </summary>
        public static string ZentaDex_PHIRecipe_Save2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_Save2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe save and wait 1.
        /// </summary>
        public static string ZentaDex_PHIRecipe_SaveAndWait1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_SaveAndWait1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi recipe save and wait 2.
        /// </summary>
        public static string ZentaDex_PHIRecipe_SaveAndWait2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIRecipe_SaveAndWait2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi reports change format.
        /// </summary>
        public static string ZentaDex_PHIReports_ChangeFormat {
            get {
                return ResourceManager.GetString("ZentaDex_PHIReports_ChangeFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi reports print.
        /// </summary>
        public static string ZentaDex_PHIReports_Print {
            get {
                return ResourceManager.GetString("ZentaDex_PHIReports_Print", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi reports save file.
        /// </summary>
        public static string ZentaDex_PHIReports_SaveFile {
            get {
                return ResourceManager.GetString("ZentaDex_PHIReports_SaveFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string clone.
        /// </summary>
        public static string ZentaDex_PHIString_Clone {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Clone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string compare 1.
        /// </summary>
        public static string ZentaDex_PHIString_Compare1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Compare1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string compare 2.
        /// </summary>
        public static string ZentaDex_PHIString_Compare2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Compare2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string compare 3.
        /// </summary>
        public static string ZentaDex_PHIString_Compare3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Compare3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string compare 4.
        /// </summary>
        public static string ZentaDex_PHIString_Compare4 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Compare4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string compare ordinal 1.
        /// </summary>
        public static string ZentaDex_PHIString_CompareOrdinal1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_CompareOrdinal1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string compare ordinal 2.
        /// </summary>
        public static string ZentaDex_PHIString_CompareOrdinal2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_CompareOrdinal2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string concat 1.
        /// </summary>
        public static string ZentaDex_PHIString_Concat1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Concat1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string concat 2.
        /// </summary>
        public static string ZentaDex_PHIString_Concat2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Concat2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string concat 3.
        /// </summary>
        public static string ZentaDex_PHIString_Concat3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Concat3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string concat 4.
        /// </summary>
        public static string ZentaDex_PHIString_Concat4 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Concat4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string concat 5.
        /// </summary>
        public static string ZentaDex_PHIString_Concat5 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Concat5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string concat 6.
        /// </summary>
        public static string ZentaDex_PHIString_Concat6 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Concat6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string contains.
        /// </summary>
        public static string ZentaDex_PHIString_Contains {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Contains", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string copy.
        /// </summary>
        public static string ZentaDex_PHIString_Copy {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Copy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string copy to.
        /// </summary>
        public static string ZentaDex_PHIString_CopyTo {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_CopyTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string ends with.
        /// </summary>
        public static string ZentaDex_PHIString_EndsWith {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_EndsWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string equals.
        /// </summary>
        public static string ZentaDex_PHIString_Equals {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Equals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string format 1.
        /// </summary>
        public static string ZentaDex_PHIString_Format1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Format1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string format 2.
        /// </summary>
        public static string ZentaDex_PHIString_Format2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Format2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string format 3.
        /// </summary>
        public static string ZentaDex_PHIString_Format3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Format3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string format 4.
        /// </summary>
        public static string ZentaDex_PHIString_Format4 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Format4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string get hash code.
        /// </summary>
        public static string ZentaDex_PHIString_GetHashCode {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_GetHashCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of 1.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOf1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOf1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of 2.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOf2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOf2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of 3.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOf3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOf3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of 4.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOf4 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOf4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of 5.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOf5 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOf5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of 6.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOf6 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOf6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of any 1.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOfAny1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOfAny1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of any 2.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOfAny2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOfAny2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string index of any 3.
        /// </summary>
        public static string ZentaDex_PHIString_IndexOfAny3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IndexOfAny3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string insert.
        /// </summary>
        public static string ZentaDex_PHIString_Insert {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Insert", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string intern.
        /// </summary>
        public static string ZentaDex_PHIString_Intern {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Intern", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string is interned.
        /// </summary>
        public static string ZentaDex_PHIString_IsInterned {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IsInterned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string is normalized.
        /// </summary>
        public static string ZentaDex_PHIString_IsNormalized {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IsNormalized", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string is null or empty.
        /// </summary>
        public static string ZentaDex_PHIString_IsNullOrEmpty {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IsNullOrEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string is null or white space.
        /// </summary>
        public static string ZentaDex_PHIString_IsNullOrWhiteSpace {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_IsNullOrWhiteSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string join 1.
        /// </summary>
        public static string ZentaDex_PHIString_Join1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Join1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string join 2.
        /// </summary>
        public static string ZentaDex_PHIString_Join2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Join2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string join 3.
        /// </summary>
        public static string ZentaDex_PHIString_Join3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Join3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of 1.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOf1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOf1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of 2.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOf2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOf2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of 3.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOf3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOf3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of 4.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOf4 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOf4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of 5.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOf5 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOf5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of 6.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOf6 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOf6", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of any 1.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOfAny1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOfAny1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of any 2.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOfAny2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOfAny2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string last index of any 3.
        /// </summary>
        public static string ZentaDex_PHIString_LastIndexOfAny3 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_LastIndexOfAny3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string normalize.
        /// </summary>
        public static string ZentaDex_PHIString_Normalize {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Normalize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string pad left 1.
        /// </summary>
        public static string ZentaDex_PHIString_PadLeft1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_PadLeft1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string pad left 2.
        /// </summary>
        public static string ZentaDex_PHIString_PadLeft2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_PadLeft2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string pad right 1.
        /// </summary>
        public static string ZentaDex_PHIString_PadRight1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_PadRight1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string pad right 2.
        /// </summary>
        public static string ZentaDex_PHIString_PadRight2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_PadRight2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string remove 1.
        /// </summary>
        public static string ZentaDex_PHIString_Remove1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Remove1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string remove 2.
        /// </summary>
        public static string ZentaDex_PHIString_Remove2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Remove2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string replace 1.
        /// </summary>
        public static string ZentaDex_PHIString_Replace1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Replace1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string replace 2.
        /// </summary>
        public static string ZentaDex_PHIString_Replace2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Replace2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string split 1.
        /// </summary>
        public static string ZentaDex_PHIString_Split1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Split1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string split 2.
        /// </summary>
        public static string ZentaDex_PHIString_Split2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Split2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string starts with.
        /// </summary>
        public static string ZentaDex_PHIString_StartsWith {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_StartsWith", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string substring 1.
        /// </summary>
        public static string ZentaDex_PHIString_Substring1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Substring1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string substring 2.
        /// </summary>
        public static string ZentaDex_PHIString_Substring2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Substring2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to char array 1.
        /// </summary>
        public static string ZentaDex_PHIString_ToCharArray1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToCharArray1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to char array 2.
        /// </summary>
        public static string ZentaDex_PHIString_ToCharArray2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToCharArray2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to lower.
        /// </summary>
        public static string ZentaDex_PHIString_ToLower {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToLower", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to lower invariant.
        /// </summary>
        public static string ZentaDex_PHIString_ToLowerInvariant {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToLowerInvariant", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to string.
        /// </summary>
        public static string ZentaDex_PHIString_ToString {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to upper.
        /// </summary>
        public static string ZentaDex_PHIString_ToUpper {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToUpper", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string to upper invariant.
        /// </summary>
        public static string ZentaDex_PHIString_ToUpperInvariant {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_ToUpperInvariant", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string trim 1.
        /// </summary>
        public static string ZentaDex_PHIString_Trim1 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Trim1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string trim 2.
        /// </summary>
        public static string ZentaDex_PHIString_Trim2 {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_Trim2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string trim end.
        /// </summary>
        public static string ZentaDex_PHIString_TrimEnd {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_TrimEnd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex phi string trim start.
        /// </summary>
        public static string ZentaDex_PHIString_TrimStart {
            get {
                return ResourceManager.GetString("ZentaDex_PHIString_TrimStart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history add save mode.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_AddSaveMode {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_AddSaveMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history append tags.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_AppendTags {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_AppendTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history append tags 1.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_AppendTags1 {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_AppendTags1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history change settings.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_ChangeSettings {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_ChangeSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history change type.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_ChangeType {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_ChangeType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history create.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_Create {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_Create", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history create 1.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_Create1 {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_Create1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history delete.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_Delete {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history load history to tag 1.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_LoadHistoryToTag1 {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_LoadHistoryToTag1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history load history to tag 1 param error: {0}.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_LoadHistoryToTag1_ParamError {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_LoadHistoryToTag1_ParamError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history load history to tag 1 tag error.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagError {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history load history to tag 1 tag type error.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagTypeError {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_LoadHistoryToTag1_TagTypeError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history remove save mode.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_RemoveSaveMode {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_RemoveSaveMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history remove tags.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_RemoveTags {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_RemoveTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history remove tags 1.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_RemoveTags1 {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_RemoveTags1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history update tags deadband.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_UpdateTagsDeadband {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_UpdateTagsDeadband", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex renrivan history update tags deadband 1.
        /// </summary>
        public static string ZentaDex_RENRIVANHistory_UpdateTagsDeadband1 {
            get {
                return ResourceManager.GetString("ZentaDex_RENRIVANHistory_UpdateTagsDeadband1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zenta dex set event properties.
        /// </summary>
        public static string ZentaDex_SetEventProperties {
            get {
                return ResourceManager.GetString("ZentaDex_SetEventProperties", resourceCulture);
            }
        }
    }
}
