/*
 * Provides the shared base for editor documents. Static events tell any listener about renames and
 * channel creation, and per-instance events let an owner say whether a same-named file is already
 * open or react to a replacement. The register methods remove any matching subscription before
 * adding it. Fields hold file and editing state, and the DataMember ones carry the password,
 * action, group items, hash code and grid size into serialization.
 */
using Kernel;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using System.ComponentModel;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;

namespace Editors
{
    [KnownType(typeof(AbstractDocument.GroupItem))]
    public abstract partial class AbstractDocument : IDocument, INotifyPropertyChanging, INotifyPropertyChanged, ISelectable, IDisposable
    {
        #region EVENT HANDLERS

        #region RENAME DOCUMENT

        public static event RenameDocumentHandler RenameDocumentEvent;

        /// <summary>
        /// Unregistering first keeps the invocation list free of duplicates, so registering the
        /// same method on the same target twice still gives one call per rename.
        /// </summary>
        public static void RegisterRenameDocument(RenameDocumentHandler handler)
        {
            UnregisterRenameDocument(handler);

            RenameDocumentEvent += handler;
        }

        /// <summary>
        /// A list entry matches when both its method and its target object equal the handler's, so
        /// two instances of one listener class stay separate; each matching entry causes one
        /// removal.
        /// </summary>
        public static void UnregisterRenameDocument(RenameDocumentHandler handler)
        {
            if (RenameDocumentEvent == null) return;

            Delegate[] dels = RenameDocumentEvent.GetInvocationList();
            for (int i = 0; i < dels.Length; i++)
            {
                Delegate d = dels[i];
                if (d.Method == handler.Method && d.Target == handler.Target)
                {
                    RenameDocumentEvent -= handler;
                }
            }
        }

        protected static void OnRenameDocument(string newDocPath, string oldDocPath = null)
        {
            // Copying the event to a local keeps the null check and the call on the same list,
            // even if a handler unsubscribes between them.
            var tmp = RenameDocumentEvent;

            if (tmp == null)
                return;

            tmp(newDocPath, oldDocPath);
        }

        #endregion

        #region CREATE CHANNEL

        public static event CreateChannelHandler CreateChannellEvent;

        public static void RegisterCreateChannelEvent(CreateChannelHandler handler)
        {
            UnregisterCreateChannelEvent(handler);

            CreateChannellEvent += handler;
        }

        public static void UnregisterCreateChannelEvent(CreateChannelHandler handler)
        {
            if (CreateChannellEvent == null) return;

            Delegate[] dels = CreateChannellEvent.GetInvocationList();
            for (int i = 0; i < dels.Length; i++)
            {
                Delegate d = dels[i];
                if (d.Method == handler.Method && d.Target == handler.Target)
                {
                    CreateChannellEvent -= handler;
                }
            }
        }

        /// <summary>
        /// Passes the new document path and its parent path to every channel-creation subscriber;
        /// with none registered it does nothing.
        /// </summary>
        protected static void OnCreateChannellEvent(string newDocPath, string parentPath)
        {
            var tmp = CreateChannellEvent;
            if (tmp == null)
            {
                return;
            }
            tmp(newDocPath, parentPath);
        }

        #endregion

        #region REPLACE EXIST

        public event ReplaceExistentHandler ReplaceExistent;

        protected void OnReplaceExistent()
        {
            var tmp = ReplaceExistent;
            if (tmp != null)
            {
                tmp(this);
            }
        }

        #endregion

        #region CHECK FILE SAME NAME OPENED

        public event CheckFileSameNameOpenedHandler CheckFileSameNameOpened;

        /// <summary>
        /// With no subscriber the answer is false, so saving is not blocked; with several, the
        /// multicast call returns only the last handler's result.
        /// </summary>
        protected bool OnCheckFileSameNameOpened()
        {
            bool checkReturn = false;

            CheckFileSameNameOpenedHandler tmp = CheckFileSameNameOpened;

            if (tmp == null)
                return checkReturn;

            return tmp(this);
        }

        #endregion

        #endregion

        #region MEMBER

        #region PRIVATE

        private string _filePath = null;

        protected bool _hasFile = false;
        protected bool _newFile = true;
        protected bool _hasError = false;
        protected bool _messagedisplayed = false;

        private bool _showall = false;
        protected bool _isRenaming = false;
        private bool _engineeringLocked = true;
        private bool _isSelected = false;

        private IEditor _editor = null;
        private bool _canExitEdit = false;

        /// <summary>
        /// The Name values fix the serialized names apart from the field names, so renaming a field
        /// does not change its stored name.
        /// </summary>
        [DataMember(Name = "EngineeringPassword")]
        private string _engineeringPassword = null;

        [DataMember(Name = "Action")]
        private Actions action = Actions.Normal;

        [DataMember(Name = "Items")]
        private IList<IGroupItem> _items = new List<IGroupItem>();

        [DataMember(Name = "EPHC")]
        private string _engineeringPasswordHashCode = null;

        [DataMember(Name = "GridSize")]
        private int? _gridSize = null;

        #endregion

        protected readonly string documentTitle = StringTable.Document_;


        public bool saveCancel = false;

        private string _name = null;

        private static string _extFilter = "All Files|*.*";


        private UpdateReservedWordsEnvetHandler _updateReservedWords;

        private bool _disposed = false;

        #endregion

        /// <summary>
        /// Returns true only when a file already exists at the current path and a listener reports
        /// an open document with the same name, after a warning is shown; File.Exists gives false
        /// for a null or missing path, so new unsaved documents pass.
        /// </summary>
        protected virtual bool CannotSave()
        {
            if (System.IO.File.Exists(_filePath))
            {
                if (OnCheckFileSameNameOpened())
                {
                    WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.Document_SaveSameName, StringTable.Warning, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                    return true;
                }

                return false;
            }
            return false;
        }
    }
}
