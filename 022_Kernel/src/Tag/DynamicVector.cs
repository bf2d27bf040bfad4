/*
 * Implements a one-dimensional tag vector whose length changes at runtime. Elements are appended
 * to or removed from a backing list, and after each change the element names are rebuilt and Size1
 * is set to the list count. Additions and flagged removals are passed to TagManager, while the
 * single-tag Add and Remove change the list directly. A tab-separated communication string (Comm)
 * is parsed into a CommURI holding server, group and item. Edits to that string raise
 * PropertyChanged for "Communication" through a lock-free event accessor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using Object = System.Object;

namespace Kernel.Tag
{
    [DataContract(Namespace = "Kernel.Tag", Name = "DynamicVector")]
    public class DynamicVector : Vector1Dim, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the single-tag Remove before it takes an element out. Clear sets it only for the
        /// first element it removes, and Remove itself never resets it.
        /// </summary>
        public bool isCleaning = false;
        public Mutex mutex = new Mutex();

        /// <summary>
        /// Used by Clone through Activator.CreateInstance, so the size property must point back at
        /// the new instance.
        /// </summary>
        public DynamicVector()
        {
            Size1.Tag = this;
        }

        /// <summary>
        /// Each of the nSize1 slots gets its own clone of the sample, so no two elements share
        /// state, or every slot is null when there is no sample. The elements are then renamed, for
        /// example V[0], V[1], V[2] for a size of 3.
        /// </summary>
        public DynamicVector(string sType, int nSize1, Vector1Dim oldTag) : base(sType, nSize1)
        {
            SetName(oldTag.GetParent(), oldTag.AtomicName);
            var sample = getSample();
            for (int i = 0; i < nSize1; i++)
                this[i] = sample == null ? null : (AbstractTypeString)((ICloneable)sample).Clone();
            SetElementsName();
        }

        public DynamicVector(Vector1Dim oldTag)
        {
            // A null source is rejected because the type, size and name are all read from it.
            if (oldTag == null)
                throw new ArgumentException();
            _type = oldTag.StringType;
            Size1 = oldTag.Size1.Clone() as TagProperty;
            // Only a copy of the size property is taken over, reset to 0 and re-pointed at this tag, so the
            // new vector starts empty.
            Size1.ValueInt = 0;
            Size1.Tag = this;
            buildVector();
            SetName(oldTag.GetParent(), oldTag.AtomicName);
            // The sample gets the same name as element 0.
            m_oSample = getSample();
            if (m_oSample != null)
                m_oSample.SetName(_parent, string.Format("{0}[0]", AtomicName));
        }

        public override TagProperty Size1
        {
            get
            {
                return base.Size1;
            }
            protected set
            {
                base.Size1 = value;
            }
        }

        /// <summary>
        /// Makes a deep copy. The size property is cloned against the new tag, so buildVector
        /// creates that many null slots, and each slot is then filled with a clone of this vector's
        /// element. Every element up to Size1 must be non-null and ICloneable.
        /// </summary>
        public override Object Clone()
        {
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
            DynamicVector oTag = Activator.CreateInstance(GetType()) as DynamicVector;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
            oTag._type = StringType;
            oTag.Size1 = Size1.Clone(oTag) as TagProperty;
            oTag.buildVector();
            for (int i = 0; i < oTag.Size1.ValueInt; i++)
                oTag[i] = (AbstractTypeString)((ICloneable)this[i]).Clone();
            oTag.SetName(_parent, AtomicName);
            oTag.m_oSample = oTag.getSample();
            if (oTag.m_oSample != null)
                oTag.m_oSample.SetName(_parent, string.Format("{0}[0]", AtomicName));
            oTag.Comm = Comm;
            // Reading CommUri rather than the field creates the URI first when it is missing.
            oTag.CommUri = CommUri.Clone() as ICommURI;
            return oTag;
        }
        /// <summary>
        /// Null slots are skipped. Elements are named from _name, while the sample uses AtomicName.
        /// </summary>
        protected override void SetElementsName()
        {
            AbstractTypeString tag = null;
            for (int i = 0; i < Count; i++)
            {
                tag = this[i];
                if (tag != null)
                    tag.SetName(_parent, string.Format("{0}[{1}]", _name, i));
            }
            if (m_oSample != null)
                m_oSample.SetName(_parent, string.Format("{0}[0]", AtomicName));
        }

        /// <summary>
        /// A negative size throws. The list is filled with null placeholders so that every index
        /// below Size1 can be assigned through the indexer.
        /// </summary>
        protected override void buildVector()
        {
            if (Size1.ValueInt < 0)
                throw new ArgumentOutOfRangeException("Size1");
            m_oTagVector = new List<AbstractTypeString>(Size1.ValueInt);
            for (int i = 0; i < Size1.ValueInt; i++)
                m_oTagVector.Add(null);
        }

        [DataMember(Order = 38, Name = "Comm")]
        private string comm;

        /// <summary>
        /// Assigning the same value returns without notifying. Otherwise "Communication" is raised
        /// before the field changes, unless HdaURI.ChangedTypeName reports the change as IsRead or
        /// IsEnabled.
        /// </summary>
        public string Comm { get => comm; set
            {
                if (comm == value)
                    return;
                String type = HdaURI.ChangedTypeName(comm, value);
                if (string.IsNullOrEmpty(type) || (!type.Equals("IsRead") && !type.Equals("IsEnabled")))
                    SetChanged("Communication");

                comm = value;
                if (comm == null)
                    return;
                // The URI is updated only when there are at least three tab-separated fields. For
                // example, a server name, "G1" and "I1" give Server as the ServerType name,
                // matched case-insensitively, Group "G1" and Item "I1". An unknown server name
                // makes Enum.Parse throw.
                String[] split = comm.Split('\t');
                if (split.Length <= 2)
                    return;

                if (commUri == null)
                    commUri = new CommURI("");
                if (split.Length > 0)
                    commUri.Server = ((ServerType)Enum.Parse(typeof(ServerType), split[0], true)).ToString();
                if (split.Length > 1)
                {
                    commUri.Group = split[1];
                    if (split.Length > 2)
                        commUri.Item = split[2];
                }
            }
        }

        ICommURI commUri;

        /// <summary>
        /// The URI is created lazily from comm. At runtime its Uri is re-synced to comm on every
        /// read where the two differ.
        /// </summary>
        public ICommURI CommUri
        {
            get
            {
                if (commUri == null)
                    commUri = new CommURI(comm);
                else if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && commUri.Uri != comm)
                    commUri.Uri = comm;
                return commUri;
            }

            set
            {
                commUri = value;
            }
        }

        PropertyChangedEventHandler propertyChanged;

        bool disposed;
        /// <summary>
        /// A null tag is ignored. The element is appended, all elements are renamed, and Size1 is
        /// then synced to the list count.
        /// </summary>
        public void Add(AbstractTypeString tag)
        {
            if (tag == null)
                return;
            m_oTagVector.Add(tag);
            SetElementsName();
            Size1.ValueInt = m_oTagVector.Count;
        }

        /// <summary>
        /// After removing the tag, the method polls every 10 ms and does not return until
        /// NumberOfViewersConnected reports zero. Only then are the remaining elements renamed and
        /// the size updated.
        /// </summary>
        public void Remove(AbstractTypeString tag)
        {
            if (tag == null)
                return;
            isCleaning = true;
            m_oTagVector.Remove(tag);
            while (LicenseInfo.NumberOfViewersConnected() > 0)
            {
                Thread.Sleep(10);
            }
            SetElementsName();
            Size1.ValueInt = m_oTagVector.Count;

            return;
        }

        /// <summary>
        /// The tag is located by index, and TagManager removes it using the vector's full name and
        /// that index. A tag not in the list only logs a warning. A tag that is not an
        /// AbstractTypeString throws on the cast.
        /// </summary>
        public void Remove(ITypeString tag, bool isRemovingTun, bool canPauseUnpause = true, bool canSaveManager = true)
        {
            int indexTag = 0;
            if (tag == null)
            {
                return;
            }
            indexTag = m_oTagVector.IndexOf((AbstractTypeString)tag);
            if (indexTag >= 0)
            {
                TagManager.RemoveTagFromDynamicVector(TagManager.GetVectorFullName(this), indexTag, isRemovingTun, canPauseUnpause, canSaveManager, true);
            }
            else
            {
                Logger.Log(LogLevel.MessageSeverity.warn, StringTable.DynamicVectorRemoveError);
            }

        }

        /// <summary>
        /// Forwards to the full overload with isUDT false, which lets TagManager create and insert
        /// the element.
        /// </summary>
        public ITypeString Add(bool isImport = false, bool canPauseUnpause = true)
        {
            return Add(false, isImport, canPauseUnpause);
        }

        public ITypeString Add(bool isUDT, bool isImport, bool canPauseUnpause = true)
        {
            return TagManager.AddTagToDynamicVector(this, isUDT, isImport, canPauseUnpause);
        }

        public ITypeString AddFromRecipe()
        {
            return TagManager.AddTagToDynamicVectorFromRecipe(this);
        }

        /// <summary>
        /// Each pass restarts the enumeration and removes the current first element. isCleaning is
        /// true only for the first removal, and it is dropped if viewers are connected afterwards.
        /// The manager is allowed to save only when the last element goes (Count == 1). Each
        /// removed tag is disposed. Any exception ends the loop and logs a warning naming this
        /// vector and "Clear".
        /// </summary>
        public void Clear()
        {
            try
            {
                bool isFirst = true;
                while (Count > 0)
                {
                    Reset();
                    if (!MoveNext())
                        continue;
                    ITypeString tag = Current;
                    isCleaning = isFirst;
                    isFirst = false;
                    Remove(tag, false, false, Count == 1);
                    if (isCleaning && LicenseInfo.NumberOfViewersConnected() > 0)
                        isCleaning = false;
                    tag.Dispose();
                }

                Size1.ValueInt = m_oTagVector.Count;
            }
            catch
            {
                Logger.Log(LogLevel.MessageSeverity.warn, String.Format(StringTable.RemoveDynamicTagInvalidIndex, AtomicName, "Clear"));
            }
        }

        /// <summary>
        /// The accessors retry until CompareExchange confirms the field was unchanged between read
        /// and write, so concurrent subscribers are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler;
                PropertyChangedEventHandler test;
                do
                {
                    propertyChangedEventHandler = propertyChanged;
                    test = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler, value);
                }
                while (propertyChangedEventHandler != Interlocked.CompareExchange(ref propertyChanged, test, propertyChangedEventHandler));
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler;
                PropertyChangedEventHandler test;
                do
                {
                    propertyChangedEventHandler = propertyChanged;
                    test = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler, value);
                } while (propertyChangedEventHandler != Interlocked.CompareExchange(ref propertyChanged, test, propertyChangedEventHandler));
            }
        }

        /// <summary>
        /// Handlers are invoked synchronously on the caller's thread with the property name.
        /// </summary>
        protected void SetChanged(String prop)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Any handler with the same method is removed first, so registering the same method twice
        /// leaves a single subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
            else
                PropertyChanged += handler;
        }

        /// <summary>
        /// Handlers are matched by method only, not by target, so the same method bound to another
        /// object is removed as well.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged != null)
            {
                Delegate[] invocationList = propertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate del = invocationList[i];
                    if (del.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }

        /// <summary>
        /// comm and commUri get defaults before the base runs, and an empty list replaces a missing
        /// one afterwards. Members read after loading are therefore not null.
        /// </summary>
        protected override void Deserialized(StreamingContext context)
        {
            if (comm == null)
                comm = "";

            if (commUri == null)
            {
                commUri = new CommURI("");
                commUri.Uri = comm;
            }

            base.Deserialized(context);

            if (m_oTagVector == null)
                m_oTagVector = new List<AbstractTypeString>();
        }

        protected override void Serializing(StreamingContext context)
        {
            base.Serializing(context);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing. The URI is disposed only on the
        /// disposing path, while the base is called in both cases.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (commUri != null)
                {
                    commUri.Dispose();
                    commUri = null;
                }

                comm = null;
            }

            base.Dispose(disposing);

            disposed = true;
        }
    }
}
