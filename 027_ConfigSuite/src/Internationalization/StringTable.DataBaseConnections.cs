namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to This connection is used in the project. Remove it anyway?.
        /// </summary>
        public static string DataBaseConnDlg_InUsedRemoveConfirmMsg {
            get {
                return ResourceManager.GetString("DataBaseConnDlg_InUsedRemoveConfirmMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove the selected connection?.
        /// </summary>
        public static string DataBaseConnDlg_RemoveConfirmMsg {
            get {
                return ResourceManager.GetString("DataBaseConnDlg_RemoveConfirmMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type: .
        /// </summary>
        public static string DataBaseConnDlg_Type {
            get {
                return ResourceManager.GetString("DataBaseConnDlg_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection {0} already exists; the imported line was skipped.
        /// </summary>
        public static string DatabaseConnection_Import_ConnectionAlreadyExists {
            get {
                return ResourceManager.GetString("DatabaseConnection_Import_ConnectionAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not import the database connections from {0}.
        /// </summary>
        public static string DatabaseConnection_ImportFail {
            get {
                return ResourceManager.GetString("DatabaseConnection_ImportFail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database Connections.
        /// </summary>
        public static string Main_ManageDBConnCommand_Label {
            get {
                return ResourceManager.GetString("Main_ManageDBConnCommand_Label", resourceCulture);
            }
        }
    }
}
