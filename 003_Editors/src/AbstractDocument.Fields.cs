using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Helpers;

namespace Editors
{
    public abstract partial class AbstractDocument
    {
        // The pieces read the fields of AbstractDocument.cs under these names.
        private ref string ghaw9mXx0yR => ref _filePath;
        private ref IEditor ifdw9A5QqFh => ref _editor;
        private ref string VFcw9VRaSeB => ref _engineeringPassword;
        private ref Actions MIvw902Hxkg => ref action;
        private ref IList<IGroupItem> w3sw9Zjbij0 => ref _items;
        private ref string baGw9Gd2S45 => ref _engineeringPasswordHashCode;
        private ref int? Vijw9EOmWMy => ref _gridSize;
        private ref UpdateReservedWordsEnvetHandler SDnw9OdHoAb => ref _updateReservedWords;
        private ref bool HjXw9odO8KI => ref _disposed;

        /// <summary>Set when the document changed since it was last saved.</summary>
        private bool tTiw9eIo2T6;

        /// <summary>Set when the document may not be saved.</summary>
        private bool c7hw9WYDLQZ;

        /// <summary>Set by Subscribe: the document's tags are subscribed to the engine.</summary>
        private bool tBDw9qpus4B;

        /// <summary>Set while a backup is being restored, so the nested Open starts no other restore.</summary>
        private bool rMRw91n1i3n;

        /// <summary>How many times Open met the file in use by another process.</summary>
        private int G2cw9Sod6GL;

        /// <summary>Start and end of the text of a file-in-use error.</summary>
        private string hmgw9PiLC2s;
        private string AJFw97n9jK0;

        /// <summary>Lock taken by Open.</summary>
        private static object tZ6w9bXhtGf;

        private EventHandler IUGw9cPXQw6;
        private EventHandler JvMw9kXq8GS;
        private EventHandler vOdw9nkJyHR;
        private FinalizeValidationHandler T85w9MwMEk7;
        private PropertyChangedEventHandler ba;
        private PropertyChangingEventHandler Gdjw9s9AWYa;

        /// <summary>
        /// The document was written to its file: it is no longer modified.
        /// </summary>
        protected void ResetModifiedState()
        {
            this.IsDirty = false;
        }
    }
}
