namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to The action's name is empty or used by another action: {0}.
        /// </summary>
        public static string Rbs_Action_InvalidName {
            get {
                return ResourceManager.GetString("Rbs_Action_InvalidName", o3oUdgGF9ZV);
            }
        }
    }
}
