using System.Configuration;

namespace TagsEditor.Properties
{
    // Generated class
    // Represents application settings.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.2.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance;

        public static Settings Default => defaultInstance;

        public Settings() {
        }

        static Settings()
        {
            defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        }
    }
}
