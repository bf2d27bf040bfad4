using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Helpers;

namespace Editors
{
    public abstract partial class AbstractDocument
    {
        /// <summary>Set when the document changed since it was last saved.</summary>
        private bool _isDirty;

        /// <summary>Set when the document may not be saved.</summary>
        private bool _isReadOnly;

        /// <summary>Set by Subscribe: the document's tags are subscribed to the engine.</summary>
        private bool _isSubscribed;

        /// <summary>Set while a backup is being restored, so the nested Open starts no other restore.</summary>
        private bool _restoringBackup;

        /// <summary>How many times Open met the file in use by another process.</summary>
        private int _fileInUseCount;

        /// <summary>Start and end of the text of a file-in-use error.</summary>
        private string _fileInUseMessageStart;
        private string _fileInUseMessageEnd;

        /// <summary>Lock taken by Open.</summary>
        private static object _openLock;

        private EventHandler _renamed;
        private EventHandler _saved;
        private EventHandler _closed;
        private FinalizeValidationHandler _finalizeValidationEvent;
        private PropertyChangedEventHandler ba;
        private PropertyChangingEventHandler _propertyChanging;

        /// <summary>
        /// The document was written to its file: it is no longer modified.
        /// </summary>
        protected void ResetModifiedState()
        {
            this.IsDirty = false;
        }
    }
}
