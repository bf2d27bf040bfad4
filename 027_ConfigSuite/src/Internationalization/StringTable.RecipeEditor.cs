namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to The anchors of a smart recipe item are found more than once in the text.
        /// </summary>
        public static string AnchorNotUnique {
            get {
                return ResourceManager.GetString("AnchorNotUnique", resourceCulture);
            }
        }
    }
}
