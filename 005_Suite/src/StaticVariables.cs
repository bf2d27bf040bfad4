/*
 * Keeps a run-as-administrator flag in an XML file in the install folder, plus a small holder for
 * a recent file's name and path. RunAsAdminConfig reads the file lazily on the first get or set of
 * Value, and creates it with the flag on when it is absent. A set writes only a changed marker
 * into the file and keeps the new value in memory. Flush later writes that value, clears the
 * marker and, in an administrator process, widens the file's access rights. Once a load or a flush
 * fails, Value reads as true.
 */
using System.IO;
using System.Security.Principal;
using System.Windows;
using System.Xml;

namespace Suite
{
    public static class RunAsAdminConfig
    {
        /// <summary>
        /// Resolved once, when the type is first used.
        /// </summary>
        private static readonly string filePath = Kernel.Helpers.Paths.AppendInstallPath("RunAsAdmin.config");
        /// <summary>
        /// Set at the start of LoadInternal and never reset, so a failed load is not retried and
        /// CanOpen keeps its failed state.
        /// </summary>
        private static bool Loaded { get; set; }
        private static bool CanOpen { get; set; }
        /// <summary>
        /// Defaults to true, so a set that goes ahead after a failed load compares the new value
        /// against true.
        /// </summary>
        private static bool LastKnownValue { get; set; } = true;

        /// <summary>
        /// True while the file holds changed=true and the in-memory value has not yet been written
        /// to the value attribute; Flush does nothing while it is false. Reading the file never
        /// sets it, so it starts false each run.
        /// </summary>
        public static bool Changed
        {
            get; set;
        }

        private static void LoadInternal()
        {
            Loaded = true;

            if (File.Exists(filePath))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(filePath);
                    XmlNode node = doc.SelectSingleNode("//setting[@name='RunAsAdmin']");
                    // Throws when the setting element or its value attribute is missing, or when
                    // the text is not a boolean. The catch below then marks the file as unusable.
                    LastKnownValue = bool.Parse(node.Attributes["value"].Value);
                    CanOpen = true;
                }
                catch
                {
                    CanOpen = false;
                    string text = string.Format(ConfigSuite.Internationalization.StringTable.Main_AlwaysRunAsAdmin_CantLoadConfig, filePath);
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, text);
                }
            }
            else
            {
                // create config file itself
                try
                {
                    XmlDocument doc = new XmlDocument();

                    var root = doc.CreateElement("configuration");
                    doc.AppendChild(root);

                    var settings = doc.CreateElement("settings");
                    root.AppendChild(settings);

                    var node = doc.CreateElement("setting");
                    node.SetAttribute("name", "RunAsAdmin");
                    // Written as lowercase "true", which bool.Parse reads back.
                    node.SetAttribute("value", true.ToString().ToLower());
                    settings.AppendChild(node);

                    doc.Save(filePath);

                    LastKnownValue = true;
                    CanOpen = true;
                }
                catch
                {
                    CanOpen = false;
                    string text = string.Format(ConfigSuite.Internationalization.StringTable.Main_AlwaysRunAsAdmin_CantLoadConfig, filePath);
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, text);
                }
            }
        }

        /// <summary>
        /// Falls back to true whenever the file could not be loaded or a flush failed.
        /// </summary>
        public static bool Value
        {
            get
            {
                if (Loaded == false)
                {
                    LoadInternal();
                }
                if (CanOpen == false)
                {
                    return true;
                }
                else
                {
                    return LastKnownValue;
                }
            }
            set
            {
                if (Loaded == false)
                {
                    LoadInternal();
                }

                // When the file is unusable, the user is asked whether to go on. No leaves both
                // memory and file unchanged; Yes goes on to a write, which may rebuild the file.
                if (CanOpen == false)
                {
                    var answer = WPFHelpers.Dialogs.CustomMessageBox.Show(string.Format(ConfigSuite.Internationalization.StringTable.Main_AlwaysRunAsAdmin_InvalidConfigTitle, filePath), ConfigSuite.Internationalization.StringTable.Main_AlwaysRunAsAdmin_InvalidConfigTitle, MessageBoxButton.YesNo, MessageBoxImage.Error);
                    if (answer == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                // The marker flips only when the value differs, so setting the same value keeps
                // it and setting the value back clears it. Example: stored true and Changed false;
                // setting false writes changed=true; setting true again sees Changed true and
                // writes changed=false.
                bool success = TryToChangeConfig(Changed != (value != LastKnownValue));
                if (success == true)
                {
                    // Only memory is updated here; the file's value attribute still holds the old
                    // value until Flush runs.
                    LastKnownValue = value;
                }
                else
                {
                    WPFHelpers.Dialogs.CustomMessageBox.Show(string.Format(ConfigSuite.Internationalization.StringTable.Security_CantWriteToFile, filePath), ConfigSuite.Internationalization.StringTable.Main_AlwaysRunAsAdmin_SaveErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes the in-memory value and clears the marker, but only after a set has recorded a
        /// change. Each failure path sets CanOpen to false and returns before Changed is cleared,
        /// so a later Flush tries again.
        /// </summary>
        public static void Flush()
        {
            if (Changed == false)
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            XmlNode node = null;
            if (File.Exists(filePath))
            {
                try
                {
                    var fileInfo = new FileInfo(filePath);
                    // A file under 4 bytes cannot hold the setting, so it is deleted and rebuilt
                    // below. A file that fails to parse is also deleted.
                    if (fileInfo.Length < 4)
                    {
                        File.Delete(filePath);
                    }
                    else
                    {
                        try
                        {
                            doc.Load(filePath);
                            node = doc.SelectSingleNode("//setting[@name='RunAsAdmin']");
                        }
                        catch
                        {
                            File.Delete(filePath);
                        }
                    }
                }
                catch
                {
                    CanOpen = false;
                    return;
                }
            }

            // Node is null when the file was absent or was deleted above, and a fresh document is
            // then built.
            if (node != null)
            {
                //config file exists, change node
                try
                {
                    XmlElement element = node as XmlElement;
                    if (element == null)
                    {
                        CanOpen = false;
                        return;
                    }
                    element.SetAttribute("value", (LastKnownValue).ToString().ToLower());
                    // The marker is reset because the file now matches memory.
                    element.SetAttribute("changed", false.ToString().ToLower());

                    doc.Save(filePath);
                    CanOpen = true;
                }
                catch
                {
                    CanOpen = false;
                    return;
                }
            }
            else
            {
                // create config file itself
                try
                {

                    var root = doc.CreateElement("configuration");
                    doc.AppendChild(root);

                    var settings = doc.CreateElement("settings");
                    root.AppendChild(settings);

                    var node2 = doc.CreateElement("setting");
                    node2.SetAttribute("name", "RunAsAdmin");
                    node2.SetAttribute("value", (LastKnownValue).ToString().ToLower());
                    node2.SetAttribute("changed", false.ToString().ToLower());
                    settings.AppendChild(node2);

                    doc.Save(filePath);
                    CanOpen = true;
                }
                catch
                {
                    CanOpen = false;
                    return;
                }
            }
            // Apply permissions
            if (Kernel.Helpers.ProcessHelper.IsCurrentProcessAdmin(false))
            {
                try
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                    var fileSecurity = fileInfo.GetAccessControl();
                    var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sid, System.Security.AccessControl.FileSystemRights.ListDirectory | System.Security.AccessControl.FileSystemRights.CreateFiles | System.Security.AccessControl.FileSystemRights.AppendData | System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes | System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes | System.Security.AccessControl.FileSystemRights.ReadAttributes | System.Security.AccessControl.FileSystemRights.WriteAttributes | System.Security.AccessControl.FileSystemRights.ReadPermissions, System.Security.AccessControl.AccessControlType.Allow));
                    fileInfo.SetAccessControl(fileSecurity);
                }
                catch { }
            }
            // Reached only after a successful save.
            Changed = false;
        }

        /// <summary>
        /// Rewrites only the changed attribute and returns false on any error, leaving Changed
        /// untouched. It shares its deletion and rebuild steps with Flush.
        /// </summary>
        private static bool TryToChangeConfig(bool changed)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode node = null;
            if (File.Exists(filePath))
            {
                try
                {
                    var fileInfo = new FileInfo(filePath);
                    // Same rule as in Flush: files under 4 bytes or that fail to parse are deleted
                    // and rebuilt.
                    if (fileInfo.Length < 4)
                    {
                        File.Delete(filePath);
                    }
                    else
                    {
                        try
                        {
                            doc.Load(filePath);
                            node = doc.SelectSingleNode("//setting[@name='RunAsAdmin']");
                        }
                        catch
                        {
                            File.Delete(filePath);
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }

            if (node != null)
            {
                //config file exists, change node
                try
                {
                    XmlElement element = node as XmlElement;
                    if (element == null)
                    {
                        return false;
                    }
                    element.SetAttribute("changed", changed.ToString().ToLower());
                    doc.Save(filePath);
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // create config file itself
                try
                {
                    var root = doc.CreateElement("configuration");
                    doc.AppendChild(root);

                    var settings = doc.CreateElement("settings");
                    root.AppendChild(settings);

                    var node2 = doc.CreateElement("setting");
                    node2.SetAttribute("name", "RunAsAdmin");
                    // A rebuilt file gets value true here. The value actually chosen reaches the
                    // file only through Flush.
                    node2.SetAttribute("value", true.ToString().ToLower());
                    node2.SetAttribute("changed", changed.ToString().ToLower());
                    settings.AppendChild(node2);

                    doc.Save(filePath);
                }
                catch
                {
                    return false;
                }
            }
            // Changed follows the file only after a save succeeds.
            Changed = changed;
            return true;
        }
    }

    /// <summary>
    /// Pairs a display name with a file path; neither is checked.
    /// </summary>
    public class MostRecentFile
    {
        public MostRecentFile(string name, string path)
        {
            Name = name; Path = path;
        }
        public string Name { get; set; }
        public string Path { get; set; }

    }
}
