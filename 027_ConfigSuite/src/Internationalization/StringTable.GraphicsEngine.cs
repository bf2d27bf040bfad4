namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to Started graphics engine: {0}, {1}, {2}.
        /// </summary>
        public static string StartedGraphicsEngine {
            get {
                return ResourceManager.GetString("StartedGraphicsEngine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starting graphics engine: {0}, {1}, {2}.
        /// </summary>
        public static string StartingGraphicsEngine {
            get {
                return ResourceManager.GetString("StartingGraphicsEngine", resourceCulture);
            }
        }
    }
}
