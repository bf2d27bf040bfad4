/*
 * Holds the settings of one historical-data item request as a data-contract object: tag, item,
 * start and end times both as text and as DateTime, start and end indexes, item type, value count,
 * resample interval, bounds and sync flags, and a Guid identity. The protected constructor seeds
 * the defaults. Clone copies the stored settings into a new instance of the runtime subclass.
 * Dispose clears the reference fields once. OldTag is outside both serialization and Clone.
 */
using System;
using System.Runtime;
using Kernel.Messages;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;


namespace OPCHDAClientEditor
{
    /// <summary>
    /// Only fields marked DataMember are serialized. The data-contract serializer does not run
    /// constructors, so fields missing from the input stay null or zero rather than taking the
    /// constructor defaults.
    /// </summary>
    [DataContract(Name = nameof(AbstractOPCHDAItem), Namespace = "OPCHDAClientEditor")]
    public abstract class AbstractOPCHDAItem : IOPCHDAItem, Kernel.Tag.IReferencedObject, System.ICloneable, System.IDisposable
    {

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DataMember(Name = nameof(Tag))]
        string _Tag;
        public string Tag
        {
            get { return _Tag; }
            set
            {
                _Tag = value;
            }
        }

        /// <summary>
        /// OldTag has no DataMember, so it is lost on a serialization round trip and is not copied
        /// by Clone.
        /// </summary>
        string _OldTag;
        public string OldTag
        {
            get { return _OldTag; }
            set
            {
                _OldTag = value;
            }
        }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DataMember(Name = nameof(Item))]
        string _Item;
        public string Item
        {
            get { return _Item; }
            set
            {
                _Item = value;
            }
        }

        [DataMember(Name = nameof(StartTime))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _StartTime;
        public string StartTime
        {
            get { return _StartTime; }
            set
            {
                _StartTime = value;
            }
        }

        [DataMember(Name = nameof(EndTime))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _EndTime;
        public string EndTime
        {
            get { return _EndTime; }
            set
            {
                _EndTime = value;
            }
        }

        [DataMember(Name = nameof(ItemType))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _ItemType;
        public string ItemType
        {
            get { return _ItemType; }
            set
            {
                _ItemType = value;
            }
        }

        [DataMember(Name = nameof(NumValues))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _NumValues;
        public int NumValues
        {
            get { return _NumValues; }
            set
            {
                _NumValues = value;
            }
        }

        [DataMember(Name = nameof(ResampleInterval))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _ResampleInterval;
        public int ResampleInterval
        {
            get { return _ResampleInterval; }
            set
            {
                _ResampleInterval = value;
            }
        }

        [DataMember(Name = nameof(Bounds))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _Bounds;
        public string Bounds
        {
            get { return _Bounds; }
            set
            {
                _Bounds = value;
            }
        }

        [DataMember(Name = nameof(Sync))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _Sync;
        public string Sync
        {
            // Falls back to the Asynchronous name when the stored value is null or empty, which
            // covers items deserialized without a Sync entry. A caller therefore never reads an
            // empty Sync.
            get { return string.IsNullOrEmpty(_Sync) ? Kernel.Helpers.eSync.Asynchronous.ToString() : _Sync; }
            set
            {
                _Sync = value;
            }
        }

        /// <summary>
        /// Serialized under the name "Guid" even though the property is Id, so stored data must
        /// keep that element name.
        /// </summary>
        [DataMember(Name = "Guid")]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        Guid _Guid;
        public Guid Id
        {
            get { return _Guid; }
            set { _Guid = value; }
        }

        [DataMember(Name = nameof(StartTimeDate))]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        DateTime _StartTimeDate;
        public DateTime StartTimeDate
        {
            get { return _StartTimeDate; }
            set { _StartTimeDate = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DataMember(Name = nameof(EndTimeDate))]
		DateTime _EndTimeDate;
        public DateTime EndTimeDate
        {
            get { return _EndTimeDate; }
            set { _EndTimeDate = value; }
        }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DataMember(Name = nameof(StartTimeIndex))]
        int _StartTimeIndex;
        public int StartTimeIndex
        {
            get { return _StartTimeIndex; }
            set { _StartTimeIndex = value; }
        }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DataMember(Name = nameof(EndTimeIndex))]
        int _EndTimeIndex;
        public int EndTimeIndex
        {
            get { return _EndTimeIndex; }
            set { _EndTimeIndex = value; }
        }
        public virtual Kernel.Messages.EditorReference GetEditorReference()
        {
            // The reference carries the literal text "Tag" (the property name, not its value)
            // together with this item's Id.
            return new Kernel.Messages.OPCHDAEditorReference($"{nameof(Tag)}", this.Id);
        }

        public object Clone()
        {
            // Builds the copy as the runtime subclass, which therefore needs a public
            // parameterless constructor, or Activator throws. That constructor assigns a fresh
            // Guid, which the Id copy below then overwrites.
            var ret = System.Activator.CreateInstance(GetType());
            ((IOPCHDAItem)ret).Tag = this.Tag;
            ((IOPCHDAItem)ret).Item = this.Item;
            ((IOPCHDAItem)ret).StartTime = this.StartTime;
            ((IOPCHDAItem)ret).EndTime = this.EndTime;
            ((IOPCHDAItem)ret).ItemType = this.ItemType;
            ((IOPCHDAItem)ret).NumValues = this.NumValues;
            ((AbstractOPCHDAItem)ret).ResampleInterval = this.ResampleInterval;
            ((IOPCHDAItem)ret).Bounds = this.Bounds;
            ((IOPCHDAItem)ret).Sync = this.Sync;
            ((IOPCHDAItem)ret).Id = this.Id;
            ((IOPCHDAItem)ret).StartTimeDate = this.StartTimeDate;
            ((IOPCHDAItem)ret).EndTimeDate = this.EndTimeDate;
            ((IOPCHDAItem)ret).StartTimeIndex = this.StartTimeIndex;
            ((IOPCHDAItem)ret).EndTimeIndex = this.EndTimeIndex;
            return ret;
        }

        #region Dispose
        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running once cleanup has been done explicitly.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Fields are cleared only on an explicit Dispose. A call with false only sets the
            // flag.
            if (disposing)
            {
                _Item = null;
                _StartTime = null;
                _EndTime = null;
                _ItemType = null;
                _Bounds = null;
                _Tag = null;
                _Sync = null;
                _OldTag = null;
                // After disposal Id reads Guid.Empty, and reference properties such as Tag and
                // Item read null. Sync still returns the Asynchronous fallback.
                _Guid = Guid.Empty;
            }

            disposed = true;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Subclasses start from these defaults: empty tag, item and time strings, and "Raw" type.
        /// Example: a new item reads one value, resamples every 60, and has Bounds "False" and Sync
        /// "Asynchronous", with a new Guid.
        /// </summary>
        protected AbstractOPCHDAItem()
        {
            _Tag = "";
            _Item = "";
            _StartTime = "";
            _EndTime = "";
            _ItemType = "Raw";
            _NumValues = 1;
            _ResampleInterval = 60;
            _Bounds = "False";
            _Sync = "Asynchronous";
            _Guid = Guid.NewGuid();
        }
        #endregion
    }
}
