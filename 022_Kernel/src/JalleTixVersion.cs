/*
 * Exposes the suite version as a read-only application setting through one synchronized default
 * instance, and keeps a second static slot with a null check and a getter.
 */
namespace Kernel {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.2.0.0")]
    internal sealed class JalleTixVersion : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// Synchronized wraps the instance so several threads can read it; the field is set once,
        /// when the class is first used.
        /// </summary>
        private static JalleTixVersion defaultInstance = ((JalleTixVersion)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new JalleTixVersion())));
        
        private static JalleTixVersion sharedInstance;
        
        public static JalleTixVersion Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5.1")]
        public string SuiteVersion {
            get {
                return ((string)(this["SuiteVersion"]));
            }
        }
        
        internal static bool IsSharedInstanceMissing() {
            return sharedInstance == null;
        }
        
        internal static JalleTixVersion GetSharedInstance() {
            // Returns the field as it stands, so callers get null while IsSharedInstanceMissing is
            // true.
            return sharedInstance;
        }
    }
}
