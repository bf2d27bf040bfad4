/*
 * Holds the settings of an OPC UA client channel or device document, saves them with DataContract
 * serialization, and edits them through change-notifying properties. Each typed value also has a
 * string wrapper, and HeaderNameMap routes column keys to those wrappers, so UpdateDocProperty can
 * set any of them by reflection from plain text. The Enable text is either a constant or an
 * expression: UpdateEnableLogic sets the expression source, BuildDll compiles or loads it,
 * LoadSaveExpression subscribes it, and EvaluateEnable reads its result. Connection settings move
 * between a channel document (.chnl) and its device documents (.opcuacl): CopyDeviceValue pulls
 * them, and SendDeviceValue with CopyValuesTo pushes them. The class also searches and renames tag
 * references, validates tag syntax in its expressions, and lists tags bound to the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.IO;
using System.Text.Json.Nodes;
using Editors;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Exceptions;
using WPFHelpers.Dialogs;
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using WPFHelpers;
using Newtonsoft.Json;
using OPCUAClientEditor.Objects.Properties;

namespace OPCUAClientEditor
{
    /// <summary>
    /// The DataMember names below are the persisted format, so renaming one stops older files from
    /// loading that member. KnownType lets the serializer handle enableLogic, which is declared
    /// through an interface.
    /// </summary>
    [DataContract(Name = "OPCUADocument", Namespace = "OPCUAEditor")]
    [KnownType(typeof(LogicalExpr))]
    public class OPCUADocument : AbstractDocument, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Combined "host:port" text. When it loads non-empty, OnDeserializedMethod splits it into
        /// target and port and then clears it.
        /// </summary>
        [DataMember(Name = "OpcServer")]
        private string server = "";

        [DataMember(Name = "Target")]
        private string target = "";

        /// <summary>
        /// 9001 is also the fallback in OnDeserializedMethod and the preset in IsSameChannelConfig.
        /// </summary>
        [DataMember(Name = "Port")]
        private int port = 9001;

        /// <summary>
        /// Stored as text rather than a bool. WriteTypeIndex reads it as 1 only when it equals
        /// "TRUE" ignoring case.
        /// </summary>
        [DataMember(Name = "SyncWrite")]
        private string syncWrite = "FALSE";

        /// <summary>
        /// Either "TRUE", "FALSE" (any case) or expression text. LoadSaveExpression and Validate
        /// treat every other value as an expression.
        /// </summary>
        [DataMember(Name = "Enable")]
        private string enable = "TRUE";

        /// <summary>
        /// A null value reads as "None" through SecurityMode.
        /// </summary>
        [DataMember(Name = "SecurityMode")]
        private string securityMode;

        [DataMember(Name = "SecurityPolicy")]
        private string securityPolicy;

        /// <summary>
        /// Null after LoadSaveExpression whenever Enable is a constant. UpdateEnableLogic recreates
        /// it on demand.
        /// </summary>
        [DataMember(Name = "EnableLogic")]
        private ILogicalExpr enableLogic;

        /// <summary>
        /// DataContractSerializer does not run field initializers, so this default only holds for
        /// new documents. OnDeserializedMethod restores true when no credentials were stored.
        /// </summary>
        [DataMember(Name = "IsAnonymous")]
        private bool isAnonymous = true;

        [DataMember(Name = "Username")]
        private string username;

        [DataMember(Name = "Password")]
        private string password;

        [DataMember(Name = "ServerName")]
        private string serverName;


        /// <summary>
        /// 0 is Subscription and 1 is Force Read, as ReadTypeString maps them.
        /// </summary>
        [DataMember(Name = "ReadType")]
        private int readType;

        /// <summary>
        /// Nullable, so a file without this member loads as null; OnDeserializedMethod then sets it
        /// to 1000.
        /// </summary>
        [DataMember(Name = "ReadInterval")]
        private int? readInterval = 1000;


        /// <summary>
        /// Status, StatusRead and StatusWrite are scanned by Validate for malformed tag references.
        /// </summary>
        [DataMember(Name = "Status")]
        private string status;

        [DataMember(Name = "StatusRead")]
        private string statusRead;

        [DataMember(Name = "StatusWrite")]
        private string statusWrite;


        /// <summary>
        /// Backing store for the PublishingInterval, MaxNotificationsPerPublish,
        /// SubscriptionPriority, SamplingInterval, QueueSize and DiscardOldest wrappers. Those
        /// wrappers write to it without SetChanging or SetChanged.
        /// </summary>
        [DataMember(Name = "SubscriptionProperties")]
        private OPCUASubscriptionProperties subscriptionProps = new OPCUASubscriptionProperties();


        /// <summary>
        /// Selects the Save and SaveAs paths. When true, this document pushes its values to devices
        /// instead of pulling them from the channel.
        /// </summary>
        [DataMember(Name = "IsDriverDevice")]
        private bool isDriverDevice;

        /// <summary>
        /// A null value, as from a file without this member, reads as 1 everywhere in this class,
        /// even though new documents start at 0.
        /// </summary>
        [DataMember(Name = "ArrayBrowseMode")]
        private int? arrayBrowseMode = 0;

        #region Properties

        /// <summary>
        /// While true, setters skip SetChanging but still call SetChanged.
        /// </summary>
        private bool inUndoRedo;
        /// <summary>
        /// Set by LoadSaveExpression: true or false for a constant Enable, null when Enable is an
        /// expression to be evaluated.
        /// </summary>
        private bool? evaluate;
        /// <summary>
        /// Raised by CopyValuesTo around a device Save, so that Save does not immediately call
        /// CopyDeviceValue and overwrite the values just pushed.
        /// </summary>
        private bool updatingDeviceInfo;
        public bool IsUpdateingDeviceInfo { get { return updatingDeviceInfo; } set { updatingDeviceInfo = value; } }
        /// <summary>
        /// One shared factory creates every document's enable expression and compiler.
        /// </summary>
        private static LogicalFactory lFactory = new LogicalFactory();
        /// <summary>
        /// Replaced on each BuildDll and disposed in Dispose.
        /// </summary>
        private ILogicalCompiler compiler;
        /// <summary>
        /// Setting a new value also rewrites the enable expression source at once through
        /// UpdateEnableLogic, before SetChanged is raised.
        /// </summary>
        public string Enable
        {
            get { return enable ?? ""; }
            set
            {
                if (enable != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Enable");
                    }

                    enable = value;

                    UpdateEnableLogic();

                    SetChanged("Enable");
                }
            }
        }

        public string Target
        {
            get
            {
                // Trims on read only; the stored field keeps any spaces.
                return target != null ? target.Trim() : "";
            }
            set
            {
                if (target != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Target");
                    }
                    target = value;
                    SetChanged("Target");
                }
            }
        }


        public int Port
        {
            get { return port; }
            set
            {
                if (port != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Port");
                    }
                    port = value;

                    SetChanged("Port");
                }
            }
        }

        /// <summary>
        /// Text that is not a whole number is ignored and leaves Port unchanged, so "abc" keeps
        /// 9001.
        /// </summary>
        public string PortString
        {
            get { return Port.ToString(); }
            set
            {
                int number;
                if (!int.TryParse(value, out number))
                {
                    return;
                }
                Port = number;
            }
        }

        private bool disposed = false;
        /// <summary>
        /// Maps header keys, ignoring case, to property names for GetHeaderPropertyInfo; for
        /// example "PORT" resolves to PortString. Every target is a string property, so
        /// UpdateDocProperty can pass text straight through Convert.ChangeType and let each setter
        /// parse it.
        /// </summary>
        private static readonly Dictionary<string, string> HeaderNameMap =
            new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                ["enable"] = "Enable",
                ["target"] = "Target",
                ["port"] = "PortString",
                ["servername"] = "ServerName",
                ["action"] = "ActionString",
                ["write"] = "Write",        
                ["isanonymous"] = "IsAnonymousString",
                ["username"] = "Username",  
                ["password"] = "Password",   
                ["securitymode"] = "SecurityMode",
                ["securitypolicy"] = "SecurityPolicy",
                ["readtype"] = "ReadTypeString",
                ["readinterval"] = "ReadIntervalString",
                ["publishinginterval"] = "PublishingIntervalString",
                ["maxnotificationsperpublish"] = "MaxNotificationsPerPublishString",
                ["subscriptionpriority"] = "SubscriptionPriorityString",
                ["samplinginterval"] = "SamplingIntervalString",
                ["queuesize"] = "QueueSizeString",
                ["discardoldest"] = "DiscardOldestString",
            };

        /// <summary>
        /// Null reads as an empty string. The setter compares ordinally, so a change of case alone
        /// counts as a change.
        /// </summary>
        public string ServerName
        {
            get { return serverName ?? ""; }
            set
            {
                if (serverName != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("ServerName");
                    }
                    serverName = value;
                    SetChanged("ServerName");
                }
            }
        }

        /// <summary>
        /// Action and Actions come from the base class. The getter shows the localized label and
        /// falls back to the ReadWrite label for any unlisted value.
        /// </summary>
        public string ActionString
        {
            get
            {
                string b = "";

                switch (Action)
                {
                    case Actions.ReadWrite:
                    default:
                        b = StringTable.VXL_OPCDA_DB_ReadWriteOption;
                        break;
                    case Actions.Read:
                        b = StringTable.VXL_OPCDA_DB_ReadOption;
                        break;
                    case Actions.Write:
                        b = StringTable.VXL_OPCDA_DB_WriteOption;
                        break;
                }

                return b;
            }

            // Matches localized labels ignoring case. Text that matches none of them leaves Action
            // unchanged.
            set
            {
                switch (value)
                {
                    case var _ when value.ToLower() == StringTable.VXL_OPCDA_DB_ReadOption.ToLower():
                        Action = Actions.Read;
                        break;
                    case var _ when value.ToLower() == StringTable.VXL_OPCDA_DB_WriteOption.ToLower():
                        Action = Actions.Write;
                        break;
                    case var _ when value.ToLower() == StringTable.VXL_OPCDA_DB_ReadWriteOption.ToLower():
                        Action = Actions.ReadWrite;
                        break;
                }
            }
        }

        /// <summary>
        /// Integer view of syncWrite, where 1 means "TRUE" and 0 means anything else.
        /// </summary>
        public int WriteTypeIndex
        {
            get
            {
                return syncWrite?.ToUpper() == "TRUE" ? 1 : 0;
            }

            set
            {
                // Only 0 and 1 are acted on. Because the guard compares case-sensitively, a stored
                // "true" set to 1 is rewritten as "TRUE" and raises a change.
                switch (value)
                {
                    case 1 when syncWrite != "TRUE":
                        if (!inUndoRedo)
                        {
                            SetChanging("SyncWrite");
                        }

                        syncWrite = "TRUE";

                        SetChanged("SyncWrite");
                        break;
                    case 0 when syncWrite != "FALSE":
                        if (!inUndoRedo)
                        {
                            SetChanging("SyncWrite");
                        }

                        syncWrite = "FALSE";

                        SetChanged("SyncWrite");
                        break;
                }
            }
        }

        /// <summary>
        /// Sync/async label view of WriteTypeIndex. Unknown text is ignored.
        /// </summary>
        public string Write
        {
            get
            {
                return WriteTypeIndex == 1 ? StringTable.OPCUA_Sync : StringTable.OPCUA_Async;
            }

            set
            {
                value = value.ToLower();
                if (value == StringTable.OPCUA_Async.ToLower())
                {
                    WriteTypeIndex = 0;
                }
                else if (value == StringTable.OPCUA_Sync.ToLower())
                {
                    WriteTypeIndex = 1;
                }
            }
        }

        public bool IsAnonymous
        {
            get
            {
                return isAnonymous;
            }
            set
            {
                if (isAnonymous != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("IsAnonymous");
                    }
                    isAnonymous = value;
                    SetChanged("IsAnonymous");
                }
            }
        }

        /// <summary>
        /// Exposed as "true" or "false". bool.TryParse accepts any case, and other text is ignored.
        /// </summary>
        public string IsAnonymousString
        {
            get { return IsAnonymous.ToString().ToLower(); }
            set
            {
                bool temp;
                if (!bool.TryParse(value, out temp))
                {
                    return;
                }
                IsAnonymous = temp;
            }
        }

        /// <summary>
        /// Null reads as an empty string, so header and copy code never see null here.
        /// </summary>
        public string Username
        {
            get { return username ?? ""; }
            set
            {
                if (username != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Username");
                    }
                    username = value;
                    SetChanged("Username");
                }
            }
        }

        public string Password
        {
            get { return password ?? ""; }
            set
            {
                if (password != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Password");
                    }
                    password = value;
                    SetChanged("Password");
                }
            }
        }

        /// <summary>
        /// Null assignments are ignored, so the property cannot be cleared back to null. An unset
        /// value reads as "None".
        /// </summary>
        public string SecurityMode
        {
            get { return securityMode ?? "None"; }
            set
            {
                if (securityMode != value && value != null)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("SecurityMode");
                    }
                    securityMode = value;
                    SetChanged("SecurityMode");
                }
            }
        }

        /// <summary>
        /// Follows the same rules as SecurityMode: null is refused and an unset value reads "None".
        /// </summary>
        public string SecurityPolicy
        {
            get { return securityPolicy ?? "None"; }
            set
            {
                if (securityPolicy != value && value != null)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("SecurityPolicy");
                    }
                    securityPolicy = value;
                    SetChanged("SecurityPolicy");
                }
            }
        }

        public int ReadType
        {
            get { return readType; }
            set
            {
                if (readType != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("ReadType");
                    }

                    readType = value;

                    SetChanged("ReadType");
                }
            }
        }

        /// <summary>
        /// Returns fixed English text, not localized labels. GetHeaderDataList compares against
        /// exactly "Subscription" and "Force Read".
        /// </summary>
        public string ReadTypeString
        {
            get
            {
                switch (ReadType)
                {
                    case 0: return "Subscription";
                    case 1:
                        return "Force Read";
                    default:
                        return "";
                }
            }

            set
            {
                // Compared lowercased, so "FORCE READ" selects 1. Any other text keeps the current
                // ReadType.
                value = value.ToLower();
                if (value == "force read")
                    ReadType = 1;
                else if (value == "subscription")
                    ReadType = 0;
            }
        }

        public int ReadInterval
        {
            // Null reads as 1000, matching the OnDeserializedMethod fallback.
            get { return readInterval ?? 1000; }
            set
            {
                if (readInterval != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("ReadInterval");
                    }
                    readInterval = value;
                    SetChanged("ReadInterval");
                }
            }
        }

        /// <summary>
        /// Non-numeric text is ignored. Negative numbers pass through to ReadInterval.
        /// </summary>
        public string ReadIntervalString
        {
            get { return (ReadInterval).ToString(); }
            set
            {
                int temp;
                if (!int.TryParse(value, out temp))
                {
                    return;
                }
                ReadInterval = temp;
            }
        }

        /// <summary>
        /// Writes through to subscriptionProps without change notification, so edits made here do
        /// not go through SetChanging or SetChanged.
        /// </summary>
        public int PublishingInterval
        {
            get { return subscriptionProps.PublishingInterval; }
            set
            {
                subscriptionProps.PublishingInterval = value;
            }
        }

        public string PublishingIntervalString
        {
            get { return (PublishingInterval).ToString(); }
            set
            {
                int conv;
                if (!int.TryParse(value, out conv))
                {
                    return;
                }
                PublishingInterval = conv;
            }
        }

        /// <summary>
        /// Exposed here as MaxNotificationsPerPublish, stored in subscriptionProps as
        /// MaxNotificationPerPublish.
        /// </summary>
        public uint MaxNotificationsPerPublish
        {
            get { return subscriptionProps.MaxNotificationPerPublish; }
            set
            {
                subscriptionProps.MaxNotificationPerPublish = value;
            }
        }

        public string MaxNotificationsPerPublishString
        {
            get { return (MaxNotificationsPerPublish).ToString(); }
            set
            {
                uint conv;
                if (!uint.TryParse(value, out conv))
                {
                    return;
                }
                MaxNotificationsPerPublish = conv;
            }
        }

        public byte SubscriptionPriority
        {
            get { return subscriptionProps.Priority; }
            set
            {
                subscriptionProps.Priority = value;
            }
        }

        /// <summary>
        /// Only values 0 to 255 parse as a byte. "300" or "-1" leaves the priority unchanged.
        /// </summary>
        public string SubscriptionPriorityString
        {
            get { return (SubscriptionPriority).ToString(); }
            set
            {
                byte conv;
                if (byte.TryParse(value, out conv))
                {
                    SubscriptionPriority = conv;
                }
            }
        }

        public int SamplingInterval
        {
            get { return subscriptionProps.SamplingInterval; }
            set
            {
                subscriptionProps.SamplingInterval = value;
            }
        }

        public string SamplingIntervalString
        {
            get { return (SamplingInterval).ToString(); }
            set
            {
                int conv;
                if (!int.TryParse(value, out conv))
                {
                    return;
                }
                SamplingInterval = conv;
            }
        }

        /// <summary>
        /// uint.TryParse rejects negative text, so "-5" leaves the queue size unchanged.
        /// </summary>
        public uint QueueSize
        {
            get { return subscriptionProps.QueueSize; }
            set
            {
                subscriptionProps.QueueSize = value;
            }
        }

        public string QueueSizeString
        {
            get { return (QueueSize).ToString(); }
            set
            {
                uint conv;
                if (!uint.TryParse(value, out conv))
                {
                    return;
                }
                QueueSize = conv;
            }
        }

        public bool DiscardOldest
        {
            get { return subscriptionProps.DiscardOldest; }
            set
            {
                subscriptionProps.DiscardOldest = value;
            }
        }

        /// <summary>
        /// Exposed as lowercase "true" or "false", matching IsAnonymousString.
        /// </summary>
        public string DiscardOldestString
        {
            get { return (DiscardOldest).ToString().ToLower(); }
            set
            {
                bool conv;
                if (!bool.TryParse(value, out conv))
                {
                    return;
                }
                DiscardOldest = conv;
            }
        }

        public int ArrayBrowseMode
        {
            // Null reads as 1, although new documents start with 0.
            get { return arrayBrowseMode == null ? 1 : (int)arrayBrowseMode; }
            set
            {
                {
                    if (arrayBrowseMode == null || arrayBrowseMode != value)
                    {
                        if (!inUndoRedo)
                        {
                            SetChanging("ArrayBrowseMode");
                        }

                        arrayBrowseMode = value;

                        SetChanged("ArrayBrowseMode");
                    }
                }
            }
        }

        /// <summary>
        /// Has no change notification or undo hook; it only selects the Save and SaveAs paths.
        /// </summary>
        public bool IsDriverDevice
        {
            get { return isDriverDevice; }
            set
            {
                isDriverDevice = value;
            }
        }

        public string Server
        {
            get { return server ?? ""; }
            set
            {
                if (server != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Server");
                    }
                    server = value;
                    SetChanged("Server");
                }
            }
        }

        /// <summary>
        /// Returns Server unchanged. After OnDeserializedMethod splits a stored server value, this
        /// is empty.
        /// </summary>
        public string ServerUri
        {
            get
            {
                return Server;
            }
        }

        public string Status
        {
            get
            {
                // Trimmed on read, while Validate scans the untrimmed field.
                return status != null ? status.Trim() : "";
            }
            set
            {
                if (status != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("Status");
                    }
                    status = value;
                    SetChanged("Status");
                }
            }
        }

        public string StatusRead
        {
            get
            {
                return statusRead != null ? statusRead.Trim() : "";
            }
            set
            {
                if (statusRead != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("StatusRead");
                    }
                    statusRead = value;
                    SetChanged("StatusRead");
                }
            }
        }

        public string StatusWrite
        {
            get
            {
                return statusWrite != null ? statusWrite.Trim() : "";
            }
            set
            {
                if (statusWrite != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("StatusWrite");
                    }
                    statusWrite = value;
                    SetChanged("StatusWrite");
                }
            }
        }

        /// <summary>
        /// Raises both SyncWrite and WriteTypeIndex, because WriteTypeIndex is derived from this
        /// text.
        /// </summary>
        public string SyncWrite
        {
            get { return syncWrite ?? ""; }
            set
            {
                if (syncWrite != value)
                {
                    if (!inUndoRedo)
                    {
                        SetChanging("SyncWrite");
                    }
                    syncWrite = value;
                    SetChanged("SyncWrite");
                    SetChanged("WriteTypeIndex");
                }
            }
        }

        /// <summary>
        /// Returns the live instance, not a copy. CopyDeviceValue and CopyValuesTo clone it before
        /// handing it to another document.
        /// </summary>
        public OPCUASubscriptionProperties SubscriptionProperties
        { 
            get { return subscriptionProps; }
        }

        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set
            {
                inUndoRedo = value;
            }
        }

        /// <summary>
        /// return the enable logic
        /// </summary>
        public ILogicalExpr EnableLogic
        {
            get { return enableLogic; }
        }

        #endregion

        #region ILogicalObject

        public void LoadSaveExpression(IEngine eng, bool activate)
        {
            // Constants short-circuit: "TRUE" or "FALSE" in any case caches the result in evaluate
            // and drops the expression object. Any other text is built in runtime mode, which
            // loads an existing DLL if there is one, and is then subscribed to the engine.
            string operationMode = enable.ToUpper();
            if (operationMode == "TRUE")
            {
                evaluate = true;
                enableLogic = null;
            }
            else if (operationMode == "FALSE")
            {
                evaluate = false;
                enableLogic = null;
            }
            else
            {
                evaluate = null;

                BuildDll(true);
                if (enableLogic != null)
                {
                    enableLogic.Subscribe(eng, this, 2, activate);
                }
            }
        }

        /// <summary>
        /// Checks the cached constant first, then treats a missing expression as false, then reads
        /// the expression's last result.
        /// </summary>
        public bool EvaluateEnable()
        {
            bool returnValue = false;
            try
            {
                if (evaluate.HasValue)
                    returnValue = evaluate.Value;
                else if (enableLogic == null)
                    returnValue = false;
                else
                    returnValue = enableLogic.LastResultBool;
            }
            catch (ExprNotExecutedExpection)
            {
                // An expression that has not run yet throws on LastResultBool. In that case it is
                // executed once here and read again; if that also fails, the error is logged and
                // the result is false.
                try
                {
                    enableLogic.Execute(null);
                    returnValue = enableLogic.LastResultBool;
                }
                catch (Exception ex)
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Essential, new Kernel.Messages.MessageData(
                        StringTable.History_EnableExpr_Error, FullNameDocument, ex, GetEditorReference())
                    );
                    returnValue = false;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Re-executes the expression only while it is subscribed; otherwise the call does nothing.
        /// </summary>
        public void EnableChanged()
        {
            if (enableLogic != null)
            {
                if (enableLogic.IsSubscribed)
                {
                    enableLogic.Execute<bool>(null);
                }

            }

        }
        #endregion

        /// <summary>
        /// Creates the target folder first, so saving into a new channel folder does not fail.
        /// </summary>
        public override void Save()
        {
            // pre-saving
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(this.Path)))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.Path));
            }

            // A driver device pushes its values to every device, but only when it has unsaved
            // edits. Other documents pull values from their channel, unless the save was started
            // by such a push.
            if (IsDriverDevice)
            {
                if (IsDirty)
                {
                    SendDeviceValue();
                }
            }
            else if (!IsUpdateingDeviceInfo)
            {
                CopyDeviceValue();
            }

            // The enable expression is compiled on every save, then the base class writes the
            // file.
            BuildDll(false);
            base.Save();
        }

        /// <summary>
        /// A driver device saves through SaveAsDevice instead of the normal dialog path.
        /// </summary>
        public override void SaveAs()
        {
            if (IsDriverDevice)
            {
                base.SaveAsDevice();
                return;
            }

            base.SaveAs();
        }

        /// <summary>
        /// Skips the folder creation, device sync and compilation done by Save, and forces HasFile
        /// so the base class saves without asking for a file.
        /// </summary>
        public void SaveForced()
        {
            if (!HasFile)
            {
                HasFile = true;
            }
            base.Save();
        }

        public override void SaveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = sender as Microsoft.Win32.SaveFileDialog;

            if (dialog == null)
            {
                return;
            }

            base.SaveFileDialog_FileOk(sender, e);

            if (e.Cancel)
            {
                return;
            }

            // The chosen file must sit at least one folder below Editor.Path. With Editor.Path
            // "C:\P", start is 5: "C:\P\Chan\dev.opcuacl" leaves "Chan\dev.opcuacl" (2 parts,
            // accepted), while "C:\P\dev.opcuacl" leaves one part, shows the error and cancels.
            int start = Editor.Path.Length + 1;

            // A name shorter than the editor path plus separator cannot be checked, so the dialog
            // result is left as the base class set it.
            if (dialog.FileName.Length < start)
            {
                return;
            }

            string path = dialog.FileName;

            // Verificar se o caminho está completo
            int end = path.Length;
            if (path.Substring(start, end - start).Split('\\').Length < 2)
            {
                CustomMessageBox.Show(
                    System.Windows.Application.Current.MainWindow,
                    string.Format(StringTable.SaveFile_ChannelNotFound, Editor.Path),
                    StringTable.SaveFile_InvalidDirectory_Caption,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds a JSON snapshot from the raw fields, so unset strings appear as JSON null rather
        /// than the property fallbacks.
        /// </summary>
        public string GetDeviceInfo()
        {
            JsonObject deviceInfo = new JsonObject()
            {
                { "OpcServer", this.server },
                { "Target", this.target },
                { "Port", this.port },
                { "SyncWrite", this.syncWrite },
                { "SecurityMode", this.securityMode },
                { "SecurityPolicy", this.securityPolicy },
                { "IsAnonymous", this.isAnonymous },
                { "Username", this.username },
                { "ServerName", this.serverName },
                { "ReadType", this.readType },
                { "ReadInterval", this.readInterval },
                { "Status", this.status },
            };

            // Normalized to 1 when null, as the property does.
            deviceInfo.Add("ArrayBrowseMode", this.arrayBrowseMode == null ? 1 : (int)this.arrayBrowseMode);
            // Stored as a JSON string holding Newtonsoft output, not as a nested object.
            // SetDeviceInfo parses that string back.
            deviceInfo.Add("SubscriptionProperties", JsonConvert.SerializeObject(subscriptionProps));

            return deviceInfo.ToString();
        }

        /// <summary>
        /// Assigns fields directly, bypassing the setters, so no SetChanging, SetChanged or undo
        /// entry happens. A missing key sets its string field to null.
        /// </summary>
        public void SetDeviceInfo(JsonObject json)
        {
            try
            {
                if (json == null)
                    return;

                this.server = json["OpcServer"]?.ToString();

                this.target = json["Target"]?.ToString();

                // TryParse writes 0 to its out field on failure, so a missing or invalid "Port"
                // sets port to 0. The same holds for readType, and isAnonymous becomes false.
                int.TryParse(json["Port"]?.ToString(), out this.port);

                this.syncWrite = json["SyncWrite"]?.ToString();

                this.securityMode = json["SecurityMode"]?.ToString();

                this.securityPolicy = json["SecurityPolicy"]?.ToString();

                bool.TryParse(json["IsAnonymous"]?.ToString(), out this.isAnonymous);

                this.username = json["Username"]?.ToString();

                this.password = json["Password"]?.ToString();

                this.serverName = json["ServerName"]?.ToString();
                int.TryParse(json["ReadType"]?.ToString(), out this.readType);

                // Unlike Port, an invalid or missing ReadInterval keeps the current value.
                if (int.TryParse(json["ReadInterval"]?.ToString(), out int value3))
                    this.readInterval = value3;

                // The browse mode is read under the name GetDeviceInfo writes; without one it is 1.
                if (json["ArrayBrowseMode"]?.ToString() is String arrayBrowseModeString && int.TryParse(arrayBrowseModeString, out int arrayBrowseMode))
                    this.arrayBrowseMode = arrayBrowseMode;
                else
                    this.arrayBrowseMode = 1;

                // Missing, empty or "null" subscription text, or a failed deserialization, falls
                // back to a fresh default instance.
                var jsonSub = json["SubscriptionProperties"];
                var subscriptionPropsJson = jsonSub != null ? jsonSub.ToString() : null;
                this.subscriptionProps = (!string.IsNullOrEmpty(subscriptionPropsJson)
                   ? JsonConvert.DeserializeObject<OPCUASubscriptionProperties>(subscriptionPropsJson) : null) ?? new OPCUASubscriptionProperties();
            }
            catch
            {

            }
        }

        public string GetChannelName(bool isFullPath)
        {
            // The first path segment of the document name is its channel folder. "Chan1\Dev1"
            // yields "Chan1\Chan1.chnl", prefixed with the client root when isFullPath is true.
            string[] splits = FullNameDocument.Split(System.IO.Path.DirectorySeparatorChar);

            if (splits.Length == 0)
            {
                return FullNameDocument;
            }

            string path = isFullPath ? Kernel.Helpers.Paths.OPCUAClientPath : "";

            string relativeChannelPath = System.IO.Path.Combine(splits[0], splits[0] + ".chnl");

            return System.IO.Path.Combine(path, relativeChannelPath);
        }

        /// <summary>
        /// Copy the channel document values to this document
        /// </summary>
        public void CopyDeviceValue()
        {
            // Pulls values from the channel document through its getters, so nulls arrive as their
            // fallbacks ("" or "None", ReadInterval 1000, ArrayBrowseMode 1). Fields are assigned
            // directly, so no change is signalled, and nothing happens without an Editor or when
            // the channel does not load as an OPCUADocument.
            string channelPath = GetChannelName(true);

            if (Editor == null)
            {
                return;
            }

            OPCUADocument doc = Editor.CreateDocument(channelPath) as OPCUADocument;

            if (doc == null)
            {
                return;
            }
        
            server = doc.Server;
            target = doc.Target;
            port = doc.Port;
            syncWrite = doc.SyncWrite;
            securityMode = doc.SecurityMode;
            securityPolicy = doc.SecurityPolicy;
            isAnonymous = doc.IsAnonymous;
            username = doc.Username;
            password = doc.Password;
            serverName = doc.ServerName;
            status = doc.Status;
            readType = doc.ReadType;
            readInterval = doc.ReadInterval;
            arrayBrowseMode = doc.ArrayBrowseMode;

            // Cloned so that this document and the channel never share one subscription object.
            subscriptionProps = doc.SubscriptionProperties == null ? new OPCUASubscriptionProperties() : doc.SubscriptionProperties.Clone();
        }

        public void SendDeviceValue()
        {
            OPCUADocument channelDocument;

            // Pushes to every .opcuacl file anywhere under this folder, loading each through the
            // editor, copying into it and saving it.
            string[] channels = Directory.GetFiles(this.Folder, "*.opcuacl", SearchOption.AllDirectories);

            for (int i = 0; i < channels.Length; i++)
            {
                if (Editor == null)
                {
                    continue;
                }

                OPCUADocument device = Editor.CreateDocument(channels[i]) as OPCUADocument;

                if (device == null)
                {
                    continue;
                }
                this.CopyValuesTo(device, true);
            }

            // Documents already open for this channel are updated in memory as well, without
            // saving, so their views show the new values.
            IViewContainer container = Editor?.Container;
            if (container == null)
            {
                return;
            }

            string path = GetChannelName(true);
            List<IView> views = Editor?.Container.GetChannelDriversOpened(path);

            if (views == null)
            {
                return;
            }

            foreach (IView view in views)
            {
                if (view != null)
                {
                    channelDocument = view.Document as OPCUADocument;
                    if (channelDocument != null)
                    {
                        // The document's IsDirty flag is saved before the copy and put back after
                        // it, so the push does not change whether that open document counts as
                        // modified.
                        bool saved = channelDocument.IsDirty;
                        this.CopyValuesTo(channelDocument, false);  
                        channelDocument.IsDirty = saved;
                    }
                }
            }
        }

        /// <summary>
        /// Copies through the target's setters, so the target runs its own SetChanging and
        /// SetChanged. SecurityMode and SecurityPolicy ignore null, so a null here leaves the
        /// target's value unchanged.
        /// </summary>
        private void CopyValuesTo(OPCUADocument doc, bool updateDeviceDocument)
        {
            if (doc != null)
            {
                doc.Server = this.server;
            
                doc.Target = this.target;
                doc.Port = this.port;
                doc.SyncWrite = this.syncWrite;
                doc.SecurityMode = this.securityMode;
                doc.SecurityPolicy = this.securityPolicy;
                doc.IsAnonymous = this.isAnonymous;
                doc.Username = this.username;
                doc.Password = this.password;
                doc.ServerName = this.serverName;
                doc.Status = this.status;
                doc.ReadType = this.readType;
                doc.ReadInterval = (this.readInterval == null) ? 1000 : (int)this.readInterval;
                doc.ArrayBrowseMode = (this.arrayBrowseMode == null ? 1 : (int)this.arrayBrowseMode);

                // The subscription object is assigned directly as a clone, bypassing the wrapper
                // properties.
                doc.subscriptionProps = this.subscriptionProps == null ? new OPCUASubscriptionProperties() : this.subscriptionProps.Clone();

                // The flag is raised around Save so that a target that is not a driver device does
                // not pull values back from the channel during that save. It is cleared again
                // afterwards.
                if (updateDeviceDocument)
                {
                    doc.IsUpdateingDeviceInfo = true;
                    doc.Save();
                    doc.IsUpdateingDeviceInfo = false;
                }
            }
        }
        /// <summary>
        /// See if the configuration is compatible with the current channel configuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public bool IsSameChannelConfig(Dictionary<string, string> configuration)
        {
            // Checks each of the eleven preset keys that the configuration contains, ignoring key
            // case. A value passes if it equals, ignoring case, either the preset default or this
            // channel's current value. Keys the configuration lacks are skipped, and extra keys
            // are ignored. For example, {"port":"502"} against a channel on 9001 fails both
            // comparisons and returns false.
            if (configuration == null)
            {
                return false;
            }

            // Defaults as text. Booleans compare through ToString, so "False" and a configuration
            // "false" match.
            var presetHeaders = new Dictionary<string, object> {
                { "OpcServer", "" },
                { "Target", ""},
                { "Port", 9001},
                { "SyncWrite", "FALSE" },
                { "SecurityMode", ""},
                { "SecurityPolicy", ""},
                { "IsAnonymous", false},
                { "Username", ""},
                { "ServerName", ""},
                { "ReadType", 0},
                { "ReadInterval", 1000}
            };
            var channelHeaders = new Dictionary<string, object> {
                { "OpcServer", this.server},
                { "Target", this.target},
                { "Port", this.port},
                { "SyncWrite", this.syncWrite},
                { "SecurityMode", this.securityMode},
                { "SecurityPolicy", this.securityPolicy},
                { "IsAnonymous", this.isAnonymous},
                { "Username", this.username},
                { "ServerName", this.serverName},
                { "ReadType", this.readType},
                { "ReadInterval", this.readInterval}
            };

            // Keys are lowercased for lookup. Two configuration keys that differ only in case make
            // ToDictionary throw ArgumentException.
            var deviceDict = configuration
                .ToDictionary(
                    kvp => kvp.Key.ToLowerInvariant(),
                    kvp => kvp.Value,
                    StringComparer.OrdinalIgnoreCase);

            var channelDict = channelHeaders
                .ToDictionary(
                    kvp => kvp.Key.ToLowerInvariant(),
                    kvp => kvp.Value,
                    StringComparer.OrdinalIgnoreCase);

            foreach (var header in presetHeaders)
            {
                var key = header.Key.ToLowerInvariant();
                var configValue = header.Value?.ToString();

                if (!deviceDict.TryGetValue(key, out var devValue))
                {
                    continue;
                }

                channelDict.TryGetValue(key, out var channelValue);
                var channelValueString = channelValue?.ToString();

                // Comparar valores
                if (!string.Equals(devValue, configValue, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(devValue, channelValueString, StringComparison.OrdinalIgnoreCase) &&
                    (!string.IsNullOrEmpty(devValue) || !string.IsNullOrEmpty(configValue)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Update the enable logic with the enable expression
        /// </summary>
        public void UpdateEnableLogic()
        {
            // Created lazily under a name built from FullName and the document directory plus
            // "_Enable", then reused.
            if (enableLogic == null)
            {
                enableLogic = lFactory.CreateExpr(Paths.ReturnCompiledGroupName(FullName, Editor?.DocDirectory) + "_Enable", false);
            }

            bool boolean;
            // Constants are stored lowercased, so Enable "True" becomes the source "true".
            // Expression text is kept exactly.
            if (Boolean.TryParse(Enable, out boolean))
            {
                enableLogic.SourceCode = Enable.ToLower();
            }
            else
            {
                enableLogic.SourceCode = Enable;
            }
        }

        /// <summary>
        /// Returns one display string per column in a fixed order. Twelve base columns are followed
        /// by six subscription columns for Subscription (18 in all), the read interval for Force
        /// Read (13), or nothing for an unknown read type.
        /// </summary>
        public List<string> GetHeaderDataList()
        {
            List<string> listHeader = new List<string>();

            string enableValue = Enable;
            string onlyConfigValue = SecurityMode;
            string tempReadTypeString = ReadTypeString;

            // Only exactly "TRUE" or "FALSE" is lowercased; "True" is shown as stored.
            listHeader.Add((enableValue == "TRUE" || enableValue == "FALSE") ? enableValue.ToLower() : enableValue);
            listHeader.Add(Target);
            listHeader.Add(PortString);
            listHeader.Add(ServerName);
            listHeader.Add(ActionString);
            listHeader.Add(Write);
            listHeader.Add(IsAnonymousString);
            listHeader.Add(Username);
            // Shows one '*' per password character, so "abc" appears as "***".
            listHeader.Add(String.Empty.PadLeft(Password.Length, '*'));
            // "SignEncrypt" is shown as its localized label; other modes are shown as stored.
            listHeader.Add(onlyConfigValue == "SignEncrypt" ? StringTable.OPCUA_Sign_Encrypt : onlyConfigValue);
            listHeader.Add(SecurityPolicy);
            listHeader.Add(tempReadTypeString);

            if (tempReadTypeString == "Subscription")
            {
                listHeader.Add(PublishingIntervalString);
                listHeader.Add(MaxNotificationsPerPublishString);
                listHeader.Add(SubscriptionPriorityString);
                listHeader.Add(SamplingIntervalString);
                listHeader.Add(QueueSizeString);
                listHeader.Add(DiscardOldestString);
            }
            else if (tempReadTypeString == "Force Read")
            {
                listHeader.Add(ReadIntervalString);
            }

            return listHeader;
        }

        /// <summary>
        /// Verifica se obtém referenciação de @TAG_NAME no texto fornecido
        /// </summary>
        public override void SearchTags(string searchEntry, string property, List<Kernel.Messages.MessageData> list, Kernel.Messages.EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            if (String.IsNullOrEmpty(property) && property.Contains('@'))
            {
                return;
            }

            // Each line of the property text is scanned separately, and tags are enumerated per
            // line.
            List<string> partsExprs = property.Split('\n').ToList();

            foreach (string part in partsExprs)
            {
                TagEnumerator tenum = new TagEnumerator(part);

                while (tenum.MoveNext())
                {
                    string docTag, tagName;
                    // Without case sensitivity both sides are uppercased, and a leading '@' is
                    // then removed from both so the comparisons below use bare names.
                    if (isCaseSensitive)
                    {
                        docTag = tenum.Current.TagFull;
                        tagName = searchEntry;
                    }
                    else
                    {
                        docTag = tenum.Current.TagFull.ToUpper();
                        tagName = searchEntry.ToUpper();
                    }

                    if (docTag.StartsWith('@'.ToString()))
                    {
                        docTag = docTag.Substring(1);
                    }
                    if (tagName.StartsWith('@'.ToString()))
                    {
                        tagName = tagName.Substring(1);
                    }

                    // Whole word means exact equality, or a search entry of "*" matching every
                    // tag. Only this mode reports the full tag length.
                    if (isMatchWholeWord)
                    {
                        if (docTag.Equals(tagName) || (searchEntry == "*"))
                        {
                            // ed must be an OPCUAEditorReference, or this cast throws. The last
                            // argument is false when the reference info is "Enable" or "Sync
                            // Write".
                            list.Add(CreateTagReference(tenum.Current.TagFull,
                                new Kernel.Messages.OPCUAEditorReference(
                                    ((Kernel.Messages.OPCUAEditorReference)ed).GetReferenceInfo(), tenum.Current.Position, tenum.Current.TagFull.Length,
                                    docTag, (ed.GetReferenceInfo() != "Enable" && ed.GetReferenceInfo() != "Sync Write")
                                )
                                ));
                        }
                    }
                    else if (tagName.StartsWith('@'.ToString()))
                    {
                        tagName = tagName.Substring(1);

                        if (docTag.StartsWith(tagName) || (searchEntry == "@*"))
                        {
                            list.Add(CreateTagReference(tenum.Current.TagFull,
                                new Kernel.Messages.OPCUAEditorReference(
                                    ((Kernel.Messages.OPCUAEditorReference)ed).GetReferenceInfo(), tenum.Current.Position, searchEntry.Length + 1,
                                    docTag, (ed.GetReferenceInfo() != "Enable" && ed.GetReferenceInfo() != "Sync Write")
                                )
                                ));
                        }
                    }
                    else if (tagName.StartsWith("*") && tagName.EndsWith("*"))
                    {
                        tagName = tagName.Replace("*", "");

                        if (docTag.Contains(tagName))
                        {
                            list.Add(CreateTagReference(tenum.Current.TagFull,
                                new Kernel.Messages.OPCUAEditorReference(
                                    ((Kernel.Messages.OPCUAEditorReference)ed).GetReferenceInfo(), tenum.Current.Position, searchEntry.Length + 1,
                                        docTag, (ed.GetReferenceInfo() != "Enable" && ed.GetReferenceInfo() != "Sync Write")
                                )
                                ));
                        }
                    }
                    else if (tagName.StartsWith("*"))
                    {
                        tagName = tagName.Substring(1);

                        if (docTag.EndsWith(tagName))
                        {
                            list.Add(CreateTagReference(tenum.Current.TagFull,
                                new Kernel.Messages.OPCUAEditorReference(
                                    ((Kernel.Messages.OPCUAEditorReference)ed).GetReferenceInfo(), tenum.Current.Position, searchEntry.Length + 1,
                                    docTag, (ed.GetReferenceInfo() != "Enable" && ed.GetReferenceInfo() != "Sync Write")
                                )
                                ));
                        }
                    }
                    else if (tagName.EndsWith("*"))
                    {
                        tagName = tagName.Replace("*", "");

                        if (docTag.StartsWith(tagName))
                        {
                            list.Add(CreateTagReference(tenum.Current.TagFull,
                                new Kernel.Messages.OPCUAEditorReference(
                                    ((Kernel.Messages.OPCUAEditorReference)ed).GetReferenceInfo(), tenum.Current.Position, searchEntry.Length + 1,
                                    docTag, (ed.GetReferenceInfo() != "Enable" && ed.GetReferenceInfo() != "Sync Write")
                                )
                                ));
                        }
                    }
                    else
                    {
                        if (docTag.Contains(tagName) || (searchEntry == "*"))
                        {
                            list.Add(CreateTagReference(tenum.Current.TagFull,
                                new Kernel.Messages.OPCUAEditorReference(
                                    ((Kernel.Messages.OPCUAEditorReference)ed).GetReferenceInfo(), tenum.Current.Position, searchEntry.Length + 1,
                                    docTag, (ed.GetReferenceInfo() != "Enable" && ed.GetReferenceInfo() != "Sync Write")
                                )
                                ));
                        }
                    }
                }

                // Each line gets its own enumerator, so it is disposed before the next line is
                // scanned.
                tenum.Dispose();
                tenum = null;
            }
        }

        void SearchTagsGrid(List<Kernel.Messages.MessageData> list, string searchEntry, bool isCaseSensitive, bool isMatchWholeWord)
        {
            // Collects the client-side tags bound to this document and searches each one as a
            // one-tag expression. A '@' is added where missing so TagEnumerator recognizes the
            // name.
            string documentFullPath = this.FullNameDocument;
            List<string> tagsNames = TagsGrid.SearchTagsGrid(Kernel.Helpers.ServerType.CLIENT.ToString(), documentFullPath);

            foreach (string tagString in tagsNames)
            {
                SearchTags(searchEntry, tagString.StartsWith('@'.ToString()) ? tagString : '@' + tagString, list, GetEditorReference("Tags List"), isCaseSensitive, isMatchWholeWord);
            }
        }

        public override Kernel.Messages.EditorReference GetEditorReference()
        {
            return new Kernel.Messages.OPCUAEditorReference();
        }

        public Kernel.Messages.EditorReference GetEditorReference(string info)
        {
            return new Kernel.Messages.OPCUAEditorReference(info);
        }

        /// <summary>
        /// Searches only the Enable expression, which must contain '@', and then the tags grid.
        /// Replacing affects only Enable, and only its last match.
        /// </summary>
        public override List<Kernel.Messages.MessageData> GetTagReferences(
            string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            List<Kernel.Messages.MessageData> returnList = new List<Kernel.Messages.MessageData>();
            bool replacedTagInDocument = false;
            int messageDataLenght;

            messageDataLenght = returnList.Count;

            if (Enable.Contains('@'))
            {
                // search enable tags
                SearchTags(searchEntry, Enable, returnList, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);

                if (replace && returnList.Count > messageDataLenght)
                {
                    replacedTagInDocument = true;
                    Kernel.Messages.OPCUAEditorReference foundRef = (Kernel.Messages.OPCUAEditorReference)returnList[returnList.Count - 1].m_Reference;
                    // Uses the last match's Column and Length. For "@A>1" with Column 0 and Length
                    // 2, Remove(1,1) drops "A" and Insert(1, newName) puts the new name after the
                    // '@'.
                    Enable = Enable.Remove(foundRef.Column + 1, foundRef.Length - 1);
                    Enable = Enable.Insert(foundRef.Column + 1, newName);
                }
            }
            SearchTagsGrid(returnList, searchEntry, isCaseSensitive, isMatchWholeWord);

            if (replacedTagInDocument)
            {
                // Saves synchronously on the current thread's dispatcher, and only when Enable was
                // rewritten.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() => Save());
            }

            return returnList;
        }

        public override IList<object> getLogicalObjects()
        {
            List<object> returnValue = new List<object>();

            // Gathers tags from every manager whose server matches the editor and whose group path
            // ends with this document's name.
            Dictionary<string, TagManager> temp = TagManager.Managers;

            try
            {
                foreach (TagManager tagDB in temp.Values)
                {
                    for (int i = 0; i < tagDB.Tags.Count; i++)
                    {
                        ITag tag = tagDB.Tags[i] as ITag;

                        if (tag != null && tag.CommUri.Server == this.Editor.Server && tag.CommUri.Group.EndsWith(FullNameDocument))
                        {
                            returnValue.Add(tag);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return returnValue;
        }

        public override string getLogicalObjectDescription(object logicalObject)
        {
            // Tags are described by their name value; any other object falls back to ToString.
            ITag tag = logicalObject as ITag;

            if (tag != null)
            {
                return tag.Name.ValueString;
            }

            return logicalObject.ToString();
        }

        public override System.Windows.Media.Imaging.BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            // Every logical object gets the same communication icon.
            return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Comm.ico", "OPCUAClientEditor");
        }

        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Comm.ico", "OPCUAClientEditor");
        }

        /// <summary>
        /// Valida as expressões Enable, Status, StatusRead e StatusWrite
        /// </summary>
        /// <param name="detailedValition">emitir mensagens que dizem respeito a validação das propriedades realizada por esta função</param>
        public override bool Validate(ref List<Kernel.Messages.MessageData> errors, bool detailedValition)
        {
            bool returnValue = false;

            // Starts from the base result, so a base failure stays false even if every check here
            // passes.
            returnValue = base.Validate(ref errors, detailedValition);

            string operationMode;

            TagEnumerator tagEnumerator;

            operationMode = String.IsNullOrEmpty(this.enable) ? "" : this.enable.ToUpper();

            // Enable is scanned only when it is an expression. The constants "TRUE" and "FALSE"
            // contain no tags.
            if (!String.IsNullOrEmpty(operationMode)
                && (operationMode != "TRUE") && (operationMode != "FALSE"))
            {
                tagEnumerator = new TagEnumerator(this.enable);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current == null)
                    {
                        continue;
                    }

                    var enumTagStringError = tagEnumerator.Current.ErrorCode;

                    // Each tag error adds a message naming the property and its error code and
                    // text, and marks the result invalid without stopping the scan.
                    if (enumTagStringError.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new Kernel.Messages.MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", enumTagStringError.Key, enumTagStringError.Value), Name, "Enable"), this.FullNameDocument, this.GetEditorReference("Enable")));
                        returnValue = false;
                    }
                }
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }


            // Status, StatusRead and StatusWrite are scanned only when not empty, using the same
            // per-tag error check as Enable.
            if (!String.IsNullOrEmpty(status))
            {
                tagEnumerator = new TagEnumerator(status);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current == null)
                    {
                        continue;
                    }

                    var enumTagStringError = tagEnumerator.Current.ErrorCode;

                    if (enumTagStringError.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new Kernel.Messages.MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", enumTagStringError.Key, enumTagStringError.Value), Name, "Status"), this.FullNameDocument, this.GetEditorReference("Status")));
                        returnValue = false;
                    }
                }
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }

            if (!String.IsNullOrEmpty(statusRead))
            {
                tagEnumerator = new TagEnumerator(statusRead);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current == null)
                    {
                        continue;
                    }

                    var enumTagStringError = tagEnumerator.Current.ErrorCode;

                    if (enumTagStringError.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new Kernel.Messages.MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", enumTagStringError.Key, enumTagStringError.Value), Name, "StatusRead"), this.FullNameDocument, this.GetEditorReference("StatusRead")));
                        returnValue = false;
                    }
                }
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }

            if (!String.IsNullOrEmpty(statusWrite))
            {
                tagEnumerator = new TagEnumerator(statusWrite);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current == null)
                    {
                        continue;
                    }

                    var enumTagStringError = tagEnumerator.Current.ErrorCode;

                    if (enumTagStringError.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new Kernel.Messages.MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", enumTagStringError.Key, enumTagStringError.Value), Name, "StatusWrite"), this.FullNameDocument, this.GetEditorReference("StatusWrite")));
                        returnValue = false;
                    }
                }
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Gera o dll que contém a lógica de Enable do documento
        /// </summary>
        public override bool BuildDll(bool isRuntime = false)
        {
            // A new compiler is created on every call. Editor must be set, because the compiled
            // name uses its DocDirectory.
            compiler = lFactory.CreateCompiler(true);

            compiler.Name = Paths.ReturnCompiledGroupName(Name, Editor.DocDirectory);

            compiler.Path = Folder;

            compiler.GenerateDll = true;

            // The expression source is refreshed from Enable first, so the compiled unit matches
            // the current text.
            UpdateEnableLogic();

            if (enableLogic != null)
            {
                compiler.Units.Add(enableLogic);
            }

            if (isRuntime)
            {
                // In runtime mode, an existing "SmartView.CustomLogic.<Name>.dll" in Folder is
                // loaded instead of rebuilt. For Name "Dev1" that is
                // "SmartView.CustomLogic.Dev1.dll".
                if (System.IO.File.Exists(System.IO.Path.Combine(Folder, "SmartView.CustomLogic." + Name) + ".dll"))
                {
                    return compiler.Load();
                }
            }
            return compiler.Compile(true);
        }

        #region Serialization Hooks

        /// <summary>
        /// Executed after deserialization
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // DataContractSerializer does not run constructors or field initializers, so members
            // missing from older files arrive null or zero. A file with neither credential is
            // treated as anonymous with empty credentials.
            if (username == null && password == null)
            {
                isAnonymous = true;
                username = "";
                password = "";
            }

            if (serverName == null)
            {
                serverName = "";
            }

            if (readInterval == null)
            {
                readInterval = 1000;
            }

            if (status == null)
            {
                status = "";
            }
            if (statusRead == null)
            {
                statusRead = "";
            }

            if (statusWrite == null)
            {
                statusWrite = "";
            }

            // Converts a stored "host:port" once: "plc1:4840" gives target "plc1" and port 4840.
            // Text without ':' keeps port 9001, and unparsable port text leaves 0.
            if (!string.IsNullOrEmpty(server))
            {
                string[] splits = server.Split(':');
                if (splits.Length > 1)
                {
                    target = splits[0];
                    Int32.TryParse(splits[1], out port);
                }
                else
                {
                    // Retrieve the target
                    target = splits[0];
                    port = 9001; // Default
                }
                // Cleared so the conversion does not run again on a later load of the saved file.
                server = null;
            }

            if (subscriptionProps == null)
            {
                subscriptionProps = new OPCUASubscriptionProperties();
            }
        }

        #endregion

        #region Dispose Methods

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <param name="disposing"></param>

        protected override void Dispose(bool disposing)
        {
            // Runs only once. The flag is set after base.Dispose, so a second call returns
            // immediately.
            if (disposed)
                return;
            if (disposing)
            {
                if (enableLogic != null)
                {
                    enableLogic.Dispose();
                    enableLogic = null;
                }

                if (compiler != null)
                {
                    compiler.Dispose();
                    compiler = null;
                }

                // Main Properties
                enable = null;
                // After disposal the string getters return their fallbacks, such as "" or "None",
                // instead of throwing.
                server = null;
                syncWrite = null;
                securityMode = securityPolicy = null;
                username = password = serverName = null;
                target = null;

                status = statusRead = statusWrite = null;
            }

            base.Dispose(disposing);

            // prevent calls after dispose
            disposed = true;
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// Lookup ignores case. An unknown key returns null, which UpdateDocProperty reports as
        /// false.
        /// </summary>
        public System.Reflection.PropertyInfo GetHeaderPropertyInfo(string name)
        {
            if (!HeaderNameMap.TryGetValue(name, out var propertyName))
            {
                return null;
            }

            return this.GetType().GetProperty(propertyName);
        }

        /// <summary>
        /// Atualiza uma determinada propriedade do documento com algum valor específico.
        /// Valores de propriedades válidas permitidas são:
        /// Enable, Target, Port, ServerName, Action, Write, IsAnonymous, Username, Password, SecurityMode, SecurityPolicy,
        /// ReadType, ReadInterval, PublishingInterval, MaxNotificationsPerPublish, SubscriptionPriority, SamplingInterval, QueueSize, DiscardOldest
        /// </summary>
        /// <param name="key">Atributo de propriedade a ser mudado.</param>
        /// <param name="value">Valor a ser colocado na propriedade escolhida.</param>
        /// <returns>True se conseguiu atualizar propriedade passada a metodo, false caso iso não tenha sido possível.</returns>
        public override bool UpdateDocProperty(string key, string value)
        {
            // Sets a header column from text through reflection. Returns true only when the
            // property's string form changed.
            var property = GetHeaderPropertyInfo(key);
            if (property == null)
            {
                return false;
            }

            var oldValue = property.GetValue(this).ToString();

            // Every mapped property is a string, so this returns the same text. A null value
            // yields null and returns false.
            var convertedValue = Convert.ChangeType(value, property.PropertyType);
            if (convertedValue == null)
            {
                return false;
            }

            // Atribuir valor
            property.SetValue(this, convertedValue);

            // Comparing string forms catches the setters that silently ignore input: "abc" for
            // "port" leaves "9001", so the result is false, while "502" gives true.
            return oldValue != property.GetValue(this).ToString();
        }

        #endregion

        /// <summary>
        /// The values 0 to 10 follow, in order, the first eleven columns of GetHeaderDataList, with
        /// WriteType matching the Write column.
        /// </summary>
        public enum HeaderEnum
        {
            Enable = 0,
            Target = 1,
            Port = 2,
            ServerName = 3,
            Action = 4,
            WriteType = 5,
            IsAnonymous = 6,
            Username = 7,
            Password = 8,
            SecurityMode = 9,
            SecurityPolicy = 10,
            Valid = 11,
        }
    }
}
