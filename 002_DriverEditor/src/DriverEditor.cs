/*
 * Upgrades and manages driver worksheet documents (".drv") for the editor framework.
 * UpgradeVersion compares the stored configuration version against fixed thresholds and runs the
 * matching migration steps in order: rebuilding DLLs, rebuilding and saving, and regrouping sheets
 * into devices. MigrateToDriverAsDevice groups sheets by driver type and their non-default
 * properties. It creates one device document per group through CreateDeviceDocument and moves each
 * sheet into that device's folder. Finally it rewrites the communication group of the affected
 * tags to include the device key.
 */
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System;

namespace DriverEditor
{
    /// <summary>
    /// The driver editor.
    /// </summary>
    public partial class DriverEditor : AbstractEditor, ICommunicationEditor
    {
        #region Properties

        /// <summary>
        /// Gets the name of driver editor.
        /// </summary>
        public override string Name
        {
            get { return StringTable.DriverEditor_Name; }
        }

        /// <summary>
        /// Gets the extention of driver.
        /// </summary>
        public override string Extention
        {
            get { return "drv"; }
        }

        /// <summary>
        /// Gets the server tag.
        /// </summary>
        public override string Server
        {
            get { return ServerType.Driver.ToString(); }
        }

        /// <summary>
        /// Gets the driver documentation directory.
        /// </summary>
        public override string DocDirectory
        {
            get { return "Driver"; }
        }

        /// <summary>
        /// Gets the name of the type in the combobox.
        /// </summary>
        public override string ComboName
        {
            get { return ServerType.SmartView.ToString(); }
        }

        /// <summary>
        /// Gets a value indicating whether to include the documents in logical tree.
        /// </summary>
        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether to include the documents in logical tree.
        /// </summary>
        public override bool IncludeDocsInLogicalTree
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the document icon.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapImage DocumentIcon
        {
            get { return WPFHelpers.Res.LoadBmpPackedImage(@"\Icons\driverWorksheet.ico", "DriverEditor"); }
        }

        /// <summary>
        /// Gets the editor icon.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapImage EditorIcon
        {
            get
            {
                return WPFHelpers.Res.LoadBmpPackedImage(@"\Icons\DriverEditor.ico", "DriverEditor");
            }
        }

        /// <summary>
        /// Gets the order for the editor in the logical tree.
        /// </summary>
        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get { return ELogicalTreeOrder.Drivers; }
        }

        /// <summary>
        /// Gets the document icon path.
        /// </summary>
        public override Uri DocumentIconUri
        {
            get { return WPFHelpers.Res.GetBmpPackedImageUri(@"\Icons\docDriver.ico", "DriverEditor"); }
        }

        /// <summary>
        /// Gets the editor icon path.
        /// </summary>
        public override Uri EditorIconUri
        {
            get { return WPFHelpers.Res.GetBmpPackedImageUri(@"\Icons\DriverEditor.ico", "DriverEditor"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Check if the version of the document is the same that the driver editor. 
        /// </summary>
        /// <returns>True if the version are different, false otherwise.</returns>
        public override bool CheckVersion()
        {
            // Returns true only when CompareVersion against the file version of the assembly
            // running this code gives a negative result; the summary's "different" wording does
            // not match what the comparison checks.
            return ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        /// <summary>
        /// Update the version if neccesary.
        /// </summary>
        public override void UpgradeVersion()
        {
            IList<IDocument> docs;

            // The base upgrade runs first; the driver-specific steps below follow in threshold
            // order, so an old configuration can pass through all three.
            base.UpgradeVersion();

            try
            {
                // A configuration below "0.9" only rebuilds each document's DLL without saving;
                // the "0.11" step below does the same but also saves, so a configuration below
                // "0.9" is rebuilt twice.
                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0)
                {
                    docs = LoadAllDocuments();
                    if (docs != null)
                    {
                        foreach (IDocument doc in docs)
                        {
                            // Raises the base migration notification with the document's full name
                            // before it is rebuilt.
                            base.OnUpdateMigratingDocument(doc.FullNameDocument);
                            doc.BuildDll(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("0.11") < 0)
                {
                    docs = LoadAllDocuments();
                    if (docs != null)
                    {
                        foreach (IDocument doc in docs)
                        {
                            base.OnUpdateMigratingDocument(doc.FullNameDocument);
                            doc.BuildDll(false);
                            doc.Save();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                // Regrouping into devices runs last, after any DLL rebuilds; any exception it lets
                // escape is caught and dropped here, and its own failures are reported inside the
                // method.
                if (ConfigSuite.Configuration.Version.CompareVersion("4.1.3.0") < 0)
                    MigrateToDriverAsDevice();
            }
            catch
            { }
        }

        /// <summary>
        /// Check if a drv sheet can be renamed.
        /// </summary>
        /// <param name="folderName">The folder name to rename.</param>
        /// <param name="parentPath">The parent path of the folder.</param>
        /// <returns>True if the folder can be renamed, false otherwise.</returns>
        public override bool CanRenameFolder(string folderName, string parentPath)
        {
            // A null or empty parent path, or one outside Paths.DriverPath, is never renameable;
            // folderName is not consulted.
            if (!string.IsNullOrEmpty(parentPath))
            {
                if (parentPath.StartsWith(Paths.DriverPath))
                {
                    // Replace removes every occurrence of DriverPath, not just the prefix, and the
                    // first backslash-separated segment is taken as the driver name; e.g.
                    // DriverPath + "DriverA\\Device1" gives "DriverA".
                    var driverName = parentPath.Replace(Paths.DriverPath, "").Split('\\').First();
                    // Built-in drivers are checked first; otherwise the name must match a "*.json"
                    // file name (without extension) in DriverConfigPath, compared
                    // case-sensitively.
                    if (Constants.SupportedDrivers.Contains(driverName))
                        return true;

                    if (Directory.Exists(Paths.DriverConfigPath))
                    {
                        List<string> driverNames = new List<string>();
                        var files = Directory.GetFiles(Paths.DriverConfigPath, "*.json");

                        for (int i = 0; i < files.Length; i++)
                        {
                            var file = files[i];

                            driverNames.Add(System.IO.Path.GetFileNameWithoutExtension(file));
                        }

                        if (driverNames.Contains(driverName))
                            return true;
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Create a new document of the driver for migration.
        /// </summary>
        /// <param name="path">The path of the document.</param>
        /// <param name="info">The information to add to the document.</param>
        public override void CreateDeviceDocument(string path, object info = null)
        {
            DriverDocument driver;

            // An existing file is left untouched, so repeated migrations do not overwrite a device
            // document already on disk.
            if (!File.Exists(path))
                driver = new DriverDocument();
            else
                return;

            // The document gets its own editor instance and is marked as a driver device rather
            // than a worksheet.
            driver.Editor = new DriverEditor();
            driver.Path = path;

            driver.Type = Kernel.Helpers.DriverTypes.Driver;
            driver.IsDriverDevice = true;

            // Info of any other type, or null, leaves Status and both lists at their defaults.
            Objects.DriverDeviceMigrator info2 = info as Objects.DriverDeviceMigrator;
            if (info2 != null)
            {
                if (!string.IsNullOrEmpty(info2.Status))
                    driver.Status = info2.Status;
                if (info2.PropsDocument != null)
                    driver.PropsDocument = new List<Objects.Properties.DriverDocumentProperty>(info2.PropsDocument);

                if (info2.DocsConverted != null)
                    driver.DocsConverted = new List<string>(info2.DocsConverted);
            }

            // Saves through SaveForced rather than Save.
            driver.SaveForced();
            return;
        }

        /// <summary>
        /// Returns true when no documents load or when the whole migration completes, and false
        /// after showing an error box for any exception; steps done before the failure are not
        /// undone.
        /// </summary>
        public bool MigrateToDriverAsDevice()
        {
            bool result = false;

            try
            {
                var docs = LoadAllDocuments();
                if (docs == null)
                    return true;

                // Caches the default worksheet property names per driver type, so each type is
                // queried once.
                Dictionary<string, List<string>> defaultProps = new Dictionary<string, List<string>>();

                List<Objects.DriverDeviceMigrator> devices = new List<Objects.DriverDeviceMigrator>();

                foreach (var doc in docs)
                {
                    var currentDoc = doc as DriverDocument;
                    // Documents that are not DriverDocument instances, or that have no properties,
                    // take no part in the migration.
                    if (currentDoc == null)
                        continue;

                    if (currentDoc.PropsDocument == null)
                        continue;

                    if (!defaultProps.TryGetValue(currentDoc.DriverType, out List<string> props))
                    {
                        props = Util.DriverUtil.GetWorksheetsProperties(currentDoc.DriverType);
                        defaultProps.Add(currentDoc.DriverType, props);
                    }

                    // Device properties are the sheet's properties whose names are not worksheet
                    // defaults; these decide which sheets share a device.
                    var deviceProps = currentDoc.PropsDocument.Where(item => !props.Contains(item.Name)).ToList();

                    // Sheets share a device only when their driver type matches and their device
                    // properties match in the same order.
                    Objects.DriverDeviceMigrator migratorOrigin = devices.FirstOrDefault(item => item.Type == currentDoc.DriverType && item.PropsDocument != null && item.PropsDocument.SequenceEqual(deviceProps));

                    if (migratorOrigin == null)
                    {
                        // Keys are numbered per driver type: the first distinct property set of
                        // type T gets the localized device label plus "1", the next plus "2", and
                        // so on.
                        var count = devices.Count(item => item.Type == currentDoc.DriverType);

                        migratorOrigin = new Objects.DriverDeviceMigrator()
                        {
                            Type = currentDoc.DriverType,
                            Key = ConfigSuite.Internationalization.StringTable.StudioTreeView_Device + (count + 1),
                            PropsDocument = new List<Objects.Properties.DriverDocumentProperty>(deviceProps),
                            DocsConverted = new List<string>()
                        };

                        devices.Add(migratorOrigin);
                    }

                    migratorOrigin.DocsConverted.Add(currentDoc.FullNameDocument);

                    // The device takes the status of the first grouped sheet whose status is
                    // non-empty.
                    if (string.IsNullOrEmpty(migratorOrigin.Status))
                        migratorOrigin.Status = currentDoc.Status;
                }

                foreach (var item in devices)
                {
                    // Each device folder is DriverPath/Type/Key and holds a "Key.chnl" document.
                    string dirName = System.IO.Path.Combine(item.Type, item.Key);
                    string path = System.IO.Path.Combine(Paths.DriverPath, dirName);
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);

                    CreateDeviceDocument(System.IO.Path.Combine(path, item.Key + ".chnl"), item);

                    foreach (var docName in item.DocsConverted)
                    {
                        string oldPath = System.IO.Path.Combine(Paths.DriverPath, docName + ".drv");

                        // Sheets whose old file is missing are skipped, so a partly moved set can
                        // be processed again.
                        if (!File.Exists(oldPath))
                            continue;

                        // Strips "Type\\" from the document name (every occurrence); e.g.
                        // "T\\Sheet1" in device "Device1" becomes "Sheet1" and moves to
                        // DriverPath/T/Device1/Sheet1.drv.
                        string drvFilename = docName.Replace(item.Type + System.IO.Path.DirectorySeparatorChar, "");

                        string newPath = System.IO.Path.Combine(path, drvFilename + ".drv");

                        string newFolder = System.IO.Path.GetDirectoryName(newPath);

                        if (!Directory.Exists(newFolder))
                            Directory.CreateDirectory(newFolder);

                        File.Move(oldPath, newPath);

                        string oldFolder = System.IO.Path.GetDirectoryName(oldPath);

                        // The search includes subfolders, so with the example above the old folder
                        // DriverPath/T holds the moved sheets under Device1 and is kept; it is
                        // deleted recursively only once no ".drv" file remains anywhere below it.
                        if (Directory.GetFiles(oldFolder, "*.drv", System.IO.SearchOption.AllDirectories).Length == 0)
                            Directory.Delete(oldFolder, true);

                        // The sheet's custom logic DLL, named from its old document name, is
                        // deleted after the move.
                        string customLogicFullPath = System.IO.Path.Combine(Paths.DriverPath, "SmartView.CustomLogic." + docName + ".dll");

                        if (File.Exists(customLogicFullPath))
                            File.Delete(customLogicFullPath);
                    }
                }

                // The tag manager is initialised before tags are read and reset after the changed
                // roots are saved.
                Kernel.Tag.TagManager.Init(false, true);

                // Migrate tag values
                var tags = TagManager.RetrieveAllTags(false);

                List<TagManager> parents = new List<TagManager>();

                foreach (var tag in tags)
                {
                    // Only tags whose communication server is SmartView and whose group is a
                    // converted sheet name are rewritten.
                    if (tag.CommUri.Server != ServerType.SmartView.ToString())
                        continue;

                    string group = tag.CommUri.Group;

                    var device = devices.FirstOrDefault(item => item.DocsConverted.Contains(group));
                    if (device == null)
                        continue;

                    string[] paths = group.Split(System.IO.Path.DirectorySeparatorChar);
                    // A group with no separator has no sheet part after the type and is left
                    // unchanged.
                    if (paths.Length <= 1)
                        continue;

                    string paths2 = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), paths.Skip(1).ToArray());

                    // Inserts the device key after the first segment; e.g. "T\\Sheet1" becomes
                    // "T\\Device1\\Sheet1", and the Comm value is then set from the updated URI.
                    tag.CommUri.Group = paths[0] + System.IO.Path.DirectorySeparatorChar + device.Key + System.IO.Path.DirectorySeparatorChar + paths2;
                    tag.Comm.Value = tag.CommUri.Uri;

                    var parent = tag.GetParent();
                    // Walks up to the topmost parent, so each tag tree is saved once through its
                    // root, however many of its tags changed.
                    while (parent != null && parent.GetParent() != null)
                    {
                        parent = parent.GetParent();
                    }

                    if (parent != null && !parents.Contains(parent))
                        parents.Add(parent);
                }

                foreach (var parent in parents)
                {
                    parent.Save();
                }

                Kernel.Tag.TagManager.Reset();

                result = true;
            }
            catch (Exception ex)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(string.Format(StringTable.DriverAsDevice_Migration_Error, ex.Message),
                    StringTable.Error,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);

                result = false;
            }

            return result;
        }
        #endregion
    }
}
