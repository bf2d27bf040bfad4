/*
 * Holds the settings of an OPC HDA client document: server, remote PC, trigger, action, an enable
 * expression, an engineering password with its stored hash, and a list of item properties. The
 * data contract serializer persists every field under its DataMember name. UpdateEnableLogic
 * builds or refreshes a logical expression from the Enable text. UpdateEPHC stores an MD5 hex hash
 * of the password, and ValidateEPHC later checks a password against that hash. Dispose releases
 * the items and the expression and clears the string fields.
 */
using ConfigSuite;
using Editors;
using Kernel;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using OPCHDAClientEditor.OPCHDAKernel;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
namespace OPCHDAClientEditor
{
    #region CUSTOM CODE

    /// <summary>
    /// KnownType lets the serializer accept a LogicalExpr instance in enableLogic, which is
    /// declared only as the interface ILogicalExpr.
    /// </summary>
    [KnownType(typeof(LogicalExpr))]
    [DataContract(Name = "AbstractOPCHDA", Namespace = "OPCHDAClientEditor")]
    public abstract class AbstractOPCHDA : IOPCHDA, IReferencedObject, IDisposable
    {
        #region PROPERTIES

        #region OPCHDA PASSWORD
        [DataMember(Name = "EngineeringPassword")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String engineeringPassword;
        public String EngineeringPassword
        {
            get { return engineeringPassword; }
            set
            {
                engineeringPassword = value;
            }
        }
        #endregion

        #region OPCHDA SERVER
        [DataMember(Name = "Server")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String server = "";
        public String Server
        {
            get { return server; }
            set
            {
                server = value;
            }
        }
        #endregion

        #region REMOTE PC
        [DataMember(Name = "RemotePC")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String remotePC = "";
        public String RemotePC
        {
            get { return remotePC; }
            set
            {
                remotePC = value;
            }
        }
        #endregion

        #region TRIGGER
        [DataMember(Name = "Trigger")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String trigger = "";
        public String Trigger
        {
            get { return trigger; }
            set
            {
                trigger = value;
            }
        }
        #endregion

        #region ACTION
        [DataMember(Name = "Action")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String action = "Read";
        public String Action
        {
            get { return action; }
            set
            {
                action = value;
            }
        }
        #endregion

        #region ENABLE
        [DataMember(Name = "Enable")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String enable = "TRUE";
        [DataMember(Name = "EnableLogic")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ILogicalExpr enableLogic = null;
        public String Enable
        {
            get { return enable; }
            set {
                enable = value;
            }
        }
        public ILogicalExpr EnableLogic
        {
            get { return enableLogic; }
            set { enableLogic = value; }
        }
        /// <summary>
        /// Creates the expression on the first call, named docName plus "_Enable", then copies
        /// Enable into its source code. Call it again after Enable changes, or the expression keeps
        /// the old text.
        /// </summary>
        public void UpdateEnableLogic(String docName)
        {
            if (enableLogic == null)
            {
                LogicalFactory lFact = new LogicalFactory();
                enableLogic = lFact.CreateExpr(docName + "_Enable", false);
            }
            bool dummy;
            // Boolean text in any casing parses, so "TRUE" becomes "true". Any other text, such as
            // a tag expression, is passed on unchanged.
            if (bool.TryParse(Enable, out dummy))
            {
                enableLogic.SourceCode = Enable.ToLower();
            }
            else
            {
                enableLogic.SourceCode = Enable;
            }
        }
        #endregion

        #region OPCHDA EPHC
        [DataMember(Name = "EPHC")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String ephc;
        public String EPHC
        {
            get { return ephc; }
            set
            {
                ephc = value;
            }
        }
        #endregion

        /// <summary>
        /// Hex-encodes the digest with two lowercase digits per byte, so a 16-byte MD5 digest gives
        /// a 32-character string.
        /// </summary>
        private static String GetHashString(HashAlgorithm hash, string input)
        {
            byte[] data = hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
        /// <summary>
        /// With no stored hash there is nothing to check, so validation passes. With no password
        /// and a null or empty compare it fails. Otherwise the chosen text is hashed and matched
        /// against EPHC.
        /// </summary>
        public bool ValidateEPHC(String compare = null)
        {
            if (EPHC == null) return true;
            if (EngineeringPassword == null && String.IsNullOrEmpty(compare)) return false;

            MD5 md5 = MD5.Create();
            // Any non-null compare wins over the stored password, even an empty one.
            String toCompare = compare != null? compare : this.EngineeringPassword;
            String calculated = GetHashString(md5, toCompare);

            // Equals is ordinal and case-sensitive, so EPHC has to be in the lowercase hex form
            // that GetHashString produces.
            if(EPHC.Equals(calculated)) return true;
            else return false;
        }
        /// <summary>
        /// EngineeringPassword must be non-null, because Encoding.GetBytes throws on a null string.
        /// Call this after changing the password so that ValidateEPHC with no argument matches
        /// again.
        /// </summary>
        public void UpdateEPHC()
        {
            MD5 md5 = MD5.Create();
            String hash = GetHashString(md5, EngineeringPassword);
            EPHC = hash;
        }

        #region ITEMS LIST
        [DataMember(Name = "ItemsList")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<OPCHDAItemProperties> itemsList = new ObservableCollection<OPCHDAItemProperties>();
        public ObservableCollection<OPCHDAItemProperties> ItemsList
        {
            get { return itemsList; }
            set { itemsList = value; }
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns null here. Derived classes override it to supply a reference to their editor.
        /// </summary>
        public virtual EditorReference GetEditorReference()
        {
            return null;
        }

        #region IDISPOSABLE
        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops. When disposing is false, only the flag
        /// is set and managed members are left untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (itemsList != null)
                {
                    // Each item is disposed and its slot nulled before the collection is cleared.
                    // Afterwards ItemsList reads null, so callers must not use it after Dispose.
                    for (int i = 0; i < itemsList.Count; i++)
                    {
                        itemsList[i].Dispose();
                        itemsList[i] = null;
                    }
                    itemsList.Clear();
                    itemsList = null;
                }

                // EnableLogic also reads null after disposal, so a later UpdateEnableLogic call
                // would build a new expression.
                if (enableLogic != null)
                {
                    enableLogic.Dispose();
                    enableLogic = null;
                }

                action  = null;
                server = null;
                enable = null;
                remotePC = null;
                trigger = null;
            }

            disposed = true;
        }
        #endregion IDISPOSABLE
    }
    #endregion
}
