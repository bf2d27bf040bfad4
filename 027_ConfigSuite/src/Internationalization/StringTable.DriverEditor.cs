namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to Data changed.
        /// </summary>
        public static string Driver_Data_Changed {
            get {
                return ResourceManager.GetString("Driver_Data_Changed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Route path:.
        /// </summary>
        public static string Driver_RoutePath {
            get {
                return ResourceManager.GetString("Driver_RoutePath", resourceCulture);
            }
        }
    }
}
