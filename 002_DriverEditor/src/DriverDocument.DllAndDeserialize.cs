/*
 * Compiles a driver document's logic into a loadable assembly, picks out the tags that belong to
 * the document, releases its resources, fills in fields after deserialization and updates named
 * document properties. BuildDll puts the enable logic and, for general-purpose devices, each
 * property logic into a new compiler, then either loads an existing assembly or compiles a new
 * one. Deserialized replaces null fields with defaults. For six legacy driver types it also builds
 * their properties, switches the type to GeneralPurposeDevice and sets NeedRecompileDll so the
 * next BuildDll compiles instead of loading. GetTagsFromDoc filters a shared tag list, keeping
 * tags whose Disk group matches this document's path.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;

#endregion Using directives

namespace DriverEditor
{
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        public override bool BuildDll(bool isRuntime = false)
        {
            // A compiler is created on each call, so units added by earlier builds are not carried
            // into this one.
            compiler = logicalFactory.CreateCompiler(true);
            compiler.GenerateDll = true;

            UpdateEnableLogic();
            compiler.Units.Add(enableLogic); //Enable Logic

            if (Type == DriverTypes.GeneralPurposeDevice)
            {
                foreach (var item in propsDocumentLogics)
                {
                    // Each property logic is refreshed by its dictionary key before it is added as
                    // a compile unit.
                    UpdatePropsLogic(item.Key);
                    compiler.Units.Add(item.Value);
                }
            }

            compiler.Name = Name;
            compiler.Path = Folder;

            // In runtime mode, with no pending recompile, the assembly already in Folder is loaded
            // without compiling. For example, Folder "drivers" and Name "Pump" give
            // "drivers/SmartView.CustomLogic.Pump.dll".
            if (isRuntime && !NeedRecompileDll && File.Exists(System.IO.Path.Combine(Folder, "SmartView.CustomLogic.") + Name + ".dll"))
                return compiler.Load();

            // The flag is cleared before compiling, so it stays cleared even when Compile returns
            // false.
            NeedRecompileDll = false;

            if (!compiler.Compile(false))
                return false;

            return compiler.Load();
        }

        #region DriverEditor

        public override EditorReference GetEditorReference()
        {
            return new DriverEditorReference(FullNameDocument, "");
        }

        public List<ITypeString> GetTagsFromDoc(IList<ITypeString> lDriverTags)
        {
            var response = new List<ITypeString>();

            // Locking the list instance only excludes other code that locks the same list object.
            lock (lDriverTags)
            {
                ITypeString cTag = null;

                for (var i = 0; i < lDriverTags.Count; i++)
                {
                    cTag = lDriverTags[i];

                    // The document path uses tabs as separators and tag groups use backslashes, so
                    // both are normalised to '/'. For example, group "Plant\Line1" matches path
                    // "Plant\tLine1".
                    var tagPathCurrentDoc = Paths.GetParcialPath(FullName);
                    if (!string.IsNullOrEmpty(tagPathCurrentDoc))
                        tagPathCurrentDoc = tagPathCurrentDoc.Replace("\t", "/");

                    // A tag is kept only if it is an ITagComm or a DynamicVector whose CommUri
                    // server is Disk and whose group equals the document path. All other tags are
                    // skipped.
                    if (
                        (
                        !(cTag is ITagComm) ||
                        ((cTag as ITagComm).CommUri.Server != ServerType.Disk.ToString()) ||
                        !((cTag as ITagComm).CommUri.Group.Replace("\\", "/") == tagPathCurrentDoc)
                        )
                            &&
                            (
                            !(cTag is DynamicVector) ||
                            ((cTag as DynamicVector).CommUri.Server != ServerType.Disk.ToString()) ||
                            !((cTag as DynamicVector).CommUri.Group.Replace("\\", "/") == tagPathCurrentDoc)
                            )
                        )
                        continue;

                    // For Server drivers, a tag whose parent has a non-empty StringType is
                    // replaced by that parent. The Contains check adds each parent only once,
                    // while other tags are added as they are.
                    if ((Type == DriverTypes.Server) && (!String.IsNullOrEmpty(cTag.GetParent().StringType)))
                    {
                        if (!response.Contains(cTag.GetParent()))
                            response.Add(cTag.GetParent());
                    }
                    else
                        response.Add(cTag);
                }
            }

            return response;
        }

        #endregion DriverEditor

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here without doing anything.
            if (disposed) return;

            // References are released only on explicit disposal. The base Dispose runs in both
            // cases before the flag is set.
            if (disposing)
            {
                enable = null;
                ip = null;
                statusRead = null;
                statusWrite = null;
                triggerRead = null;
                triggerWrite = null;
                authPassword = null;
                privPassword = null;
                snmpReadCommunity = null;
                snmpWriteCommunity = null;
                bacnetDeviceId = null;
                status = null;
                cachedText = null;

                if (compiler != null)
                {
                    compiler.Dispose();
                    compiler = null;
                }

                if (enableLogic != null)
                {
                    enableLogic.Dispose();
                    enableLogic = null;
                }

                if (messages != null)
                {
                    messages.Clear();
                    messages = null;
                }
            }

            base.Dispose(disposing);

            disposed = true;
        }

        #endregion IDisposable

        #region ISerializable

        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            // Runs after the serializer has filled the fields, so any field missing from the
            // stream is still null here.
            if (enableLogic == null)
                UpdateEnableLogic();

            // Null fields get defaults: empty passwords and device id, "public" for both SNMP
            // communities, "PG" for the connection type and "TRUE" for subscribeItems.
            if (privPassword == null) privPassword = "";
            if (authPassword == null) authPassword = "";
            if (snmpReadCommunity == null) snmpReadCommunity = "public";
            if (snmpWriteCommunity == null) snmpWriteCommunity = "public";
            if (bacnetDeviceId == null) bacnetDeviceId = "";

            if (propsDocument == null)
                propsDocument = new List<Objects.Properties.DriverDocumentProperty>();

            if (propsDocumentLogics == null)
                propsDocumentLogics = new Dictionary<int, ILogicalExpr>();

            if (siemensTypeConnection == null)
                siemensTypeConnection = "PG";

            // These six types are converted. Setting NeedRecompileDll makes BuildDll compile
            // rather than load an existing assembly.
            NeedRecompileDll = driverType == DriverTypes.OpcHDA
                || driverType == DriverTypes.Opc
                || driverType == DriverTypes.Server
                || driverType == DriverTypes.Snmp
                || driverType == DriverTypes.CanFestival
                || driverType == DriverTypes.IEC61850;

            if (NeedRecompileDll)
            {
                if (driverType == DriverTypes.OpcHDA)
                {
                    BuildProperties();
                }
                else if (driverType == DriverTypes.Opc)
                {
                    BuildTcpIpProperties();
                }
                else if (driverType == DriverTypes.Server)
                {
                    BuildDeviceProperties2();
                }
                else if (driverType == DriverTypes.Snmp)
                {
                    BuildSnmpProperties();
                }
                else if (driverType == DriverTypes.CanFestival)
                {
                    BuildDeviceProperties();
                }
                else if (driverType == DriverTypes.IEC61850)
                {
                    CreateDeviceProperties();
                }

                // After this switch, BuildDll adds the property logics, since it does so only for
                // GeneralPurposeDevice.
                driverType = DriverTypes.GeneralPurposeDevice;
            }

            if (subscribeItems == null) subscribeItems = "TRUE";
        }

        #endregion ISerializable

        #region AbstractDocument

        #region public method

        public override bool UpdateDocProperty(string key, string newValue)
        {
            // Returns false for a null list, an empty key or a null value. An empty string is
            // accepted as a new value.
            if (propsDocument == null) return false;
            if (string.IsNullOrEmpty(key)) return false;
            if (newValue == null) return false;

            // Only the first property with a matching Name is updated. If no property has that
            // Name, false is returned.
            var valueInDocument = propsDocument.FirstOrDefault(item => item.Name == key);
            if (valueInDocument == null) //not exist
                return false;

            valueInDocument.Value = newValue;
            return true;
        }

        #endregion public method

        #endregion AbstractDocument
    }
}
