using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.ProjectSettings;

namespace WPFHelpers.Compilers
{
    /// <summary>
    /// The project's own libraries (its script references) that the web screens' module compile references: the studio
    /// adds them when a project opens (005 Main.InitializeProject.cs) and removes them when it closes (Main.DocksAndCommands.cs).
    /// </summary>
    public partial class CsToJs
    {
        public static List<string> ProjectDlls { get; } = new List<string>();

        public static void AddProjectDlls()
        {
            RemoveProjectDlls();
            if (ProjectSettingsHandler.ScriptReferences != null)
                ProjectDlls.AddRange(ProjectSettingsHandler.ScriptReferences.Keys.Where(File.Exists));
        }

        public static void RemoveProjectDlls()
        {
            ProjectDlls.Clear();
        }
    }
}
