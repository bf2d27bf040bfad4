namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to Always on top.
        /// </summary>
        public static string DataWatcher_AlwaysOnTop {
            get {
                return ResourceManager.GetString("DataWatcher_AlwaysOnTop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clean.
        /// </summary>
        public static string DataWatcher_Clean {
            get {
                return ResourceManager.GetString("DataWatcher_Clean", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string DataWatcher_ClearFilter {
            get {
                return ResourceManager.GetString("DataWatcher_ClearFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load all tags.
        /// </summary>
        public static string DataWatcher_LoadAllTags {
            get {
                return ResourceManager.GetString("DataWatcher_LoadAllTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load....
        /// </summary>
        public static string DataWatcher_LoadTree {
            get {
                return ResourceManager.GetString("DataWatcher_LoadTree", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string DataWatcher_Remove {
            get {
                return ResourceManager.GetString("DataWatcher_Remove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save....
        /// </summary>
        public static string DataWatcher_SaveTree {
            get {
                return ResourceManager.GetString("DataWatcher_SaveTree", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System tags.
        /// </summary>
        public static string DataWatcher_ShowSystemTags {
            get {
                return ResourceManager.GetString("DataWatcher_ShowSystemTags", resourceCulture);
            }
        }
    }
}
