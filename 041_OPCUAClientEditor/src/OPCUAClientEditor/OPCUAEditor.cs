/*
 * Implements the OPC UA client editor: the base class gets the document and view factories, and
 * the properties give its icons, name, file extension, server type and place in the logical tree.
 * Its main job is a one-time migration. UpgradeVersion calls MigrateToDriverAsDevice, which groups
 * the loaded documents by identical device info. It then creates one device folder and one .chnl
 * document per group through CreateDeviceDocument, and moves each grouped .opcuacl file into that
 * folder. Finally it rewrites the group path of every Butano tag so that it passes through the new
 * device key, and saves each affected root tag manager once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using Editors;
using Editors.Migrator;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers;

namespace OPCUAClientEditor
{
    public class OPCUAEditor : AbstractEditor, ICommunicationEditor
    {
        public OPCUAEditor() : base(new OPCUADocumentFactory(), new OPCUAViewFactory())
        {
        }

        #region Properties
        // define editor's icon for LiveView/EditView
        public override BitmapImage DocumentIcon => Res.LoadBmpPackedImage(@"\Icons\driverWorksheet.ico", "OPCUAClientEditor");

        // define editor's icon for toolbox
        public override BitmapImage EditorIcon => Res.LoadBmpPackedImage(@"\Icons\Comm.ico", "OPCUAClientEditor");

        // define Name of the editor
        public override string Name => StringTable.OPCUA_Editor;

        // define editor's Extension
        public override string Extention => @"opcuacl";

        /// <summary>
        /// Server and ComboName report the same server type name, and the migration uses that name
        /// to choose which tags to rewrite.
        /// </summary>
        public override string Server => ServerType.Butano.ToString();

        // define editor's Documentation directory
        public override string DocDirectory =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux)
                ? @"Driver\OPC UA Client".Replace(@"\", "/")
                : @"Driver\OPC UA Client";

        // define editor's icon for LiveView/EditView
        public override Uri DocumentIconUri => Res.GetBmpPackedImageUri(@"\Icons\Server.ico", "OPCUAClientEditor");

        // define editor's icon for toolbox
        public override Uri EditorIconUri => Res.GetBmpPackedImageUri(@"\Icons\Comm.ico", "OPCUAClientEditor");

        public override string ComboName => ServerType.Butano.ToString();

        public override bool IncludeInLogicalTree => true;

        public override bool IncludeDocsInLogicalTree => true;

        public override ELogicalTreeOrder getLogicalTreeOrder => ELogicalTreeOrder.Channel;

        /// <summary>
        /// Gives one entry per document name with the "OPC UA Client\" prefix, so a document
        /// "Plant\Line1" yields "OPC UA Client\Plant\Line1". Names that start with the messages
        /// template text are skipped, and the check ignores case because both sides go through
        /// ToUpper.
        /// </summary>
        public override IList<string> Groups
        {
            get
            {
                var tmp = GetAllDocuments();
                IList<string> ret = new List<string>();
                foreach (var item in tmp)
                    if (!item.ToUpper().StartsWith(StringTable.DeviceProtocol_MessagesTemplate.ToUpper()))
                        ret.Add($@"OPC UA Client\{item}");
                return ret;
            }
        }

        #endregion

        #region Methods

        // create and initialize a new instance of document for this editor
        public override void CreateDeviceDocument(string path, object info = null)
        {
            OPCUADocument dataDocument;
            // A path that already exists is left as it is and nothing is written, so calling this
            // again for the same device keeps the first file.
            if (!File.Exists(path))
            {
                dataDocument = new OPCUADocument();
                dataDocument.Editor = new OPCUAEditor();
            }
            else
            {
                return;
            }

            dataDocument.Path = path;
            dataDocument.IsDriverDevice = true;

            // Info only has an effect when it is a migration item. Its DeviceInfo string must be
            // valid JSON, otherwise the deserializer throws, and inside the migration that
            // exception reaches its catch block.
            if (info is DeviceMigratorItem item)
            {
                if (!string.IsNullOrEmpty(item.DeviceInfo))
                {
                    var jsonObject = JsonSerializer.Deserialize<JsonObject>(item.DeviceInfo);
                    dataDocument.SetDeviceInfo(jsonObject);
                }

                if (!string.IsNullOrEmpty(item.Status))
                    dataDocument.Status = item.Status;
            }

            // Writes the new document to disk at once, whether or not it was marked as changed.
            dataDocument.SaveForced();
        }
        
        public bool MigrateToDriverAsDevice()
        {
            try
            {
                var documents = LoadAllDocuments();

                // A null document list means there is nothing to migrate, and that counts as
                // success.
                if (documents == null)
                    return true;
 
                var result = new List<DeviceMigratorItem>();

                foreach (var document in documents)
                {
                    if (document is OPCUADocument dataDocument)
                    {
                        var deviceInfo = dataDocument.GetDeviceInfo();
                        // Documents are grouped by exact string equality of their device info, so
                        // two documents with the same settings share one device.
                        var referenceTable = result.FirstOrDefault(item => item.DeviceInfo == deviceInfo);

                        if (referenceTable == null)
                        {
                            // Keys are the device label followed by 1, 2, 3 in the order in which
                            // each distinct device info first appears.
                            referenceTable = new DeviceMigratorItem()
                            {
                                Key = $"{StringTable.StudioTreeView_Device}{result.Count + 1}",
                                DeviceInfo = deviceInfo,
                                DocsConverted = new List<string>(),
                            };

                            result.Add(referenceTable);
                        }

                        referenceTable.DocsConverted.Add(dataDocument.FullNameDocument);

                        // The device takes its status from the first document in its group that
                        // has a non-empty status.
                        if (string.IsNullOrEmpty(referenceTable.Status))
                        {
                            referenceTable.Status = dataDocument.Status;
                        }
                    }
                }

                foreach (var item in result)
                {
                    var drvDeviceFolder = System.IO.Path.Combine(Paths.OPCUAClientPath, item.Key);

                    if (!Directory.Exists(drvDeviceFolder))
                        Directory.CreateDirectory(drvDeviceFolder);

                    // Each device gets a folder named after its key and a .chnl document of the
                    // same name inside it, filled from the grouped info.
                    CreateDeviceDocument(System.IO.Path.Combine(drvDeviceFolder, $"{item.Key}.chnl"), item);

                    foreach (var doc in item.DocsConverted)
                    {
                        // The document name may hold subfolders, and they are kept under the
                        // device folder. For example, "A\B" moves from OPCUAClientPath\A\B.opcuacl
                        // to OPCUAClientPath\Device1\A\B.opcuacl when its group key is Device1.
                        var oldLocation = System.IO.Path.Combine(Paths.OPCUAClientPath, $"{doc}.opcuacl");

                        #region move .opcuacl

                        var newLocation = System.IO.Path.Combine(drvDeviceFolder, $"{doc}.opcuacl");
                        var directory = System.IO.Path.GetDirectoryName(oldLocation);
                        var targetDirectory = System.IO.Path.GetDirectoryName(newLocation);

                        // When the source file is missing, the rest of this iteration is skipped,
                        // including the validator removal for that document.
                        if (!File.Exists(oldLocation)) continue;
                        if (!Directory.Exists(targetDirectory)) Directory.CreateDirectory(targetDirectory);

                        File.Move(oldLocation, newLocation);

                        // The old folder is deleted recursively once no .opcuacl file remains in
                        // it or below it. Because the search covers subfolders, the root
                        // OPCUAClientPath keeps its moved files inside the device folders and is
                        // not deleted.
                        if (Directory.GetFiles(directory, "*.opcuacl", SearchOption.AllDirectories).Length == 0)
                            Directory.Delete(directory, true);

                        #endregion

                        #region remove validator

                        var validator = System.IO.Path.Combine(Paths.DriverPath, $"SmartView.CustomLogic.{doc}.dll");

                        if (File.Exists(validator))
                            File.Delete(validator);

                        #endregion
                    }
                }

                var tagManagers = new List<TagManager>();

                // The tag manager must be initialised before tags are retrieved, and it is reset
                // after the saves at the end.
                TagManager.Init(false, true);

                var tags = TagManager.RetrieveAllTags();
                
                foreach (var tag in tags)
                {
                    if (tag.CommUri.Server != ServerType.Butano.ToString())
                        continue;

                    // migrate channel to device
                    var groups = tag.CommUri.Group.Split(System.IO.Path.DirectorySeparatorChar);
                    // The first segment of the group is the channel name and the rest is the
                    // document path. Groups with a single segment have no document to match and
                    // are skipped.
                    if (groups == null || groups.Length <= 1)
                        continue;

                    var channelName = groups[0];
                    var tagPath = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(),
                        groups.Skip(1).ToArray());

                    var channel = result.FirstOrDefault(item => item.DocsConverted.Contains(tagPath));

                    if (channel == null)
                        continue;

                    // For example, group "Chan\A\B" whose document "A\B" went to Device1 becomes
                    // "Chan\Device1\A\B".
                    var deviceId = $"{channelName}{System.IO.Path.DirectorySeparatorChar}{channel.Key}{System.IO.Path.DirectorySeparatorChar}{tagPath}";
                    tag.CommUri.Group = deviceId;

                    // The rebuilt URI is copied back into the Comm value so that the saved tag
                    // carries the new group.
                    tag.Comm.Value = tag.CommUri.Uri;

                    var parent = tag.GetParent();

                    // Walks up to the root manager so that each root is collected once and saved
                    // once, however many of its tags changed.
                    while (parent != null && parent.GetParent() != null)
                        parent = parent.GetParent();

                    if (parent != null && !tagManagers.Contains(parent))
                        tagManagers.Add(parent);
                }
 
                foreach (var tagManager in tagManagers)
                    tagManager.Save();

                TagManager.Reset();

                return true;
            }
            catch (Exception e)
            {
                // Any exception during the migration shows a localized message and returns false.
                // File moves and deletions made before the exception stay in place.
                WPFHelpers.Dialogs.CustomMessageBox.Show(
                    string.Format(StringTable.DriverAsDevice_Migration_Error, e.Message), StringTable.Error,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        public override bool CheckVersion()
        {
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Returns true when CompareVersion gives a negative result for this assembly's file
            // version.
            return ConfigSuite.Configuration.Version.CompareVersion(info.FileVersion) < 0;
        }

        public override void UpgradeVersion()
        {
            base.UpgradeVersion();

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("4.1.3.0") < 0)
                {
                    MigrateToDriverAsDevice();
                }
            }
            catch
            {
                // ignore
            }
        }

        #endregion
    }
}
