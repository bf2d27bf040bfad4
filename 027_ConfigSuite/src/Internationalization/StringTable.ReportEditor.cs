namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to Print setup (the report view's button that shows the printer's dialog).
        /// </summary>
        public static string ReportView_PrintSetup {
            get {
                return ResourceManager.GetString("ReportView_PrintSetup", resourceCulture);
            }
        }
    }
}
