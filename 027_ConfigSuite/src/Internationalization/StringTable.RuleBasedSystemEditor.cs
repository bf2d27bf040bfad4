namespace ConfigSuite.Internationalization {
    public partial class StringTable {

        /// <summary>
        ///   Looks up a localized string similar to The action's name is empty or used by another action: {0}.
        /// </summary>
        public static string Rbs_Action_InvalidName {
            get {
                return ResourceManager.GetString("Rbs_Action_InvalidName", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Action {0} of rule {1} failed: {2}.
        /// </summary>
        public static string Rbs_Engine_Action_Error {
            get {
                return ResourceManager.GetString("Rbs_Engine_Action_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rule {0} could not be run: {1}.
        /// </summary>
        public static string Rbs_Engine_Rule_Error {
            get {
                return ResourceManager.GetString("Rbs_Engine_Rule_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The condition of rule {0} is not valid: the rule is not run.
        /// </summary>
        public static string Rbs_Engine_Rule_InvalidCondition {
            get {
                return ResourceManager.GetString("Rbs_Engine_Rule_InvalidCondition", resourceCulture);
            }
        }
    }
}
