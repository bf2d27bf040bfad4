using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using Editors;
using Editors.Migrator;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers;

namespace OPCDAClientEditor
{
    /// <summary>
    /// The studio's editor of OPC DA client documents (.opcdacl under Driver\OPC DA Client), one
    /// channel folder a device. The studio registers it at start (Main.AddEditor) and the driver
    /// helpers create it for the OPC DA channels; written from those callers, its document and its
    /// view, on the model of the OPC UA and OPC HDA client editors.
    /// </summary>
    public class OPCDAEditor : AbstractEditor, ICommunicationEditor
    {
        public OPCDAEditor() : base(new OPCDADocumentFactory(), new OPCDAViewFactory())
        {
        }

        #region Properties
        public override BitmapImage DocumentIcon => Res.LoadBmpPackedImage(@"\Icons\driverWorksheet.ico", "OPCDAClientEditor");

        public override BitmapImage EditorIcon => Res.LoadBmpPackedImage(@"\Icons\Comm.ico", "OPCDAClientEditor");

        // The property grid's help key (GenericDocProperty.getIndex) and the driver tree read this name.
        public override string Name => "OPC DA Client";

        public override string Extention => Paths.FILE_EXTENSION_OPCDA;

        // The server the tags grid writes into the tags' addresses, the one OPCDADocument searches.
        public override string Server => ServerType.Opcda.ToString();

        public override string DocDirectory => Paths.DOC_DIRECTORY_OPCDA;

        public override Uri DocumentIconUri => Res.GetBmpPackedImageUri(@"\Icons\Server.ico", "OPCDAClientEditor");

        public override Uri EditorIconUri => Res.GetBmpPackedImageUri(@"\Icons\Comm.ico", "OPCDAClientEditor");

        public override string ComboName => ServerType.Opcda.ToString();

        public override bool IncludeInLogicalTree => true;

        public override bool IncludeDocsInLogicalTree => true;

        public override ELogicalTreeOrder getLogicalTreeOrder => ELogicalTreeOrder.Channel;

        public override IList<string> Groups
        {
            get
            {
                // Each document becomes "OPC DA Client\" plus its name, e.g. "OPC DA
                // Client\Chan1". Names that start with the message template's name, compared
                // without case, are left out.
                IList<string> ret = new List<string>();
                foreach (var item in GetAllDocuments())
                    if (!item.ToUpper().StartsWith(StringTable.DeviceProtocol_MessagesTemplate.ToUpper()))
                        ret.Add($@"OPC DA Client\{item}");
                return ret;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes the channel document of a device; an existing file is left as it is.
        /// </summary>
        public override void CreateDeviceDocument(string path, object info = null)
        {
            // If the file already exists, the method returns before writing anything, so calling
            // it again never overwrites a channel file.
            if (File.Exists(path))
                return;
            OPCDADocument document = new OPCDADocument();
            document.Editor = new OPCDAEditor();
            document.Path = path;
            document.IsDriverDevice = true;
            // Only a DeviceMigratorItem carries settings: its DeviceInfo JSON text is parsed into
            // the document, and a non-empty Status replaces the document's own. Any other info
            // gives a document with default settings.
            if (info is DeviceMigratorItem item)
            {
                if (!string.IsNullOrEmpty(item.DeviceInfo))
                    document.SetDeviceInfo(JsonSerializer.Deserialize<JsonObject>(item.DeviceInfo));
                if (!string.IsNullOrEmpty(item.Status))
                    document.Status = item.Status;
            }
            document.SaveForced();
        }

        /// <summary>
        /// Moves the client documents of a project made before the devices into one device folder
        /// for each distinct connection (GetDeviceInfo), and points their tags at the new group.
        /// </summary>
        public bool MigrateToDriverAsDevice()
        {
            try
            {
                var documents = LoadAllDocuments();
                // No documents to load means nothing to migrate, which counts as success.
                if (documents == null)
                    return true;

                var result = new List<DeviceMigratorItem>();
                foreach (var dataDocument in documents.OfType<OPCDADocument>())
                {
                    var deviceInfo = dataDocument.GetDeviceInfo();
                    // Documents with the same device info share one entry, so one connection used
                    // by three documents yields one device folder holding all three.
                    var referenceTable = result.FirstOrDefault(item => item.DeviceInfo == deviceInfo);
                    if (referenceTable == null)
                    {
                        // Keys are numbered in the order new device infos appear: the first is
                        // StudioTreeView_Device followed by "1", the next by "2".
                        referenceTable = new DeviceMigratorItem()
                        {
                            Key = $"{StringTable.StudioTreeView_Device}{result.Count + 1}",
                            DeviceInfo = deviceInfo,
                            DocsConverted = new List<string>(),
                        };
                        result.Add(referenceTable);
                    }
                    referenceTable.DocsConverted.Add(dataDocument.FullNameDocument);
                    // The entry takes the first non-empty Status among its documents.
                    if (string.IsNullOrEmpty(referenceTable.Status))
                        referenceTable.Status = dataDocument.Status;
                }

                foreach (var item in result)
                {
                    var drvDeviceFolder = System.IO.Path.Combine(Paths.OPCDAClientPath, item.Key);
                    if (!Directory.Exists(drvDeviceFolder))
                        Directory.CreateDirectory(drvDeviceFolder);
                    // The channel file is named after the key, as "<key>.chnl" inside the key's
                    // folder.
                    CreateDeviceDocument(System.IO.Path.Combine(drvDeviceFolder, $"{item.Key}.chnl"), item);

                    foreach (var doc in item.DocsConverted)
                    {
                        // doc may include subfolders: "Sub\Doc1" moves from the client folder's
                        // Sub to the device folder's Sub, and that directory is created first.
                        var oldLocation = System.IO.Path.Combine(Paths.OPCDAClientPath, $"{doc}.{Extention}");
                        var newLocation = System.IO.Path.Combine(drvDeviceFolder, $"{doc}.{Extention}");
                        var directory = System.IO.Path.GetDirectoryName(oldLocation);
                        var targetDirectory = System.IO.Path.GetDirectoryName(newLocation);
                        if (!File.Exists(oldLocation)) continue;
                        if (!Directory.Exists(targetDirectory)) Directory.CreateDirectory(targetDirectory);
                        File.Move(oldLocation, newLocation);
                        // Once no client document remains in or below the old folder, it is
                        // deleted with its contents. A document at the root never triggers this,
                        // because the root holds the device folders the documents were just moved
                        // into.
                        if (Directory.GetFiles(directory, $"*.{Extention}", SearchOption.AllDirectories).Length == 0)
                            Directory.Delete(directory, true);

                        // The compiled logic file named after the moved document is removed from
                        // the driver folder.
                        var validator = System.IO.Path.Combine(Paths.DriverPath, $"SmartView.CustomLogic.{doc}.dll");
                        if (File.Exists(validator))
                            File.Delete(validator);
                    }
                }

                var tagManagers = new List<TagManager>();
                TagManager.Init(false, true);
                foreach (var tag in TagManager.RetrieveAllTags())
                {
                    // Only tags addressed to this editor's server are rewritten.
                    if (tag.CommUri.Server != Server)
                        continue;
                    // A group "Chan\Doc1" splits into channel "Chan" and path "Doc1"; if "Doc1"
                    // was moved under key K, the group becomes "Chan\K\Doc1". A group without a
                    // separator is left alone.
                    var groups = tag.CommUri.Group.Split(System.IO.Path.DirectorySeparatorChar);
                    if (groups == null || groups.Length <= 1)
                        continue;
                    var channelName = groups[0];
                    var tagPath = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), groups.Skip(1).ToArray());
                    var channel = result.FirstOrDefault(item => item.DocsConverted.Contains(tagPath));
                    if (channel == null)
                        continue;
                    tag.CommUri.Group = $"{channelName}{System.IO.Path.DirectorySeparatorChar}{channel.Key}{System.IO.Path.DirectorySeparatorChar}{tagPath}";
                    // Comm.Value is refreshed from the rewritten URI so that the stored address
                    // matches the new group.
                    tag.Comm.Value = tag.CommUri.Uri;

                    // The walk climbs to the top TagManager. Each top manager is listed once and
                    // saved once, after all tags have been rewritten.
                    var parent = tag.GetParent();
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
                // Any failure shows the message and returns false; files already moved and folders
                // already deleted stay that way.
                WPFHelpers.Dialogs.CustomMessageBox.Show(
                    string.Format(StringTable.DriverAsDevice_Migration_Error, e.Message), StringTable.Error,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        public override bool CheckVersion()
        {
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Returns true when CompareVersion with this assembly's file version gives a negative
            // value.
            return ConfigSuite.Configuration.Version.CompareVersion(info.FileVersion) < 0;
        }

        public override void UpgradeVersion()
        {
            base.UpgradeVersion();
            try
            {
                // The migration's result is not checked, and any exception from it is ignored
                // here; MigrateToDriverAsDevice already reports its own errors.
                if (ConfigSuite.Configuration.Version.CompareVersion("4.1.3.0") < 0)
                    MigrateToDriverAsDevice();
            }
            catch
            {
            }
        }
        #endregion
    }
}
