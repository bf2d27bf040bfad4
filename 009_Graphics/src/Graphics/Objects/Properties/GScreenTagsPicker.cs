/*
 * Keeps a list of screen tag items read from a target graphics document, plus a list of
 * tag/screen-tag pairs, and serializes both through DataContract. Changing Target from one
 * non-empty value to another reloads the document's screen tags through PopulateScreenTags and
 * drops pairs whose screen tag no longer exists. The constructor calls SetNotificationChanges,
 * which hooks the two collections so that their edits are re-raised as ScreenTags or
 * ScreenTagsDictionary notifications on PropertyChanging and PropertyChanged. Clone copies both
 * lists, while CompareTo, SetValue and SetScreenTags look only at ScreenTags. Dispose unhooks
 * those handlers and empties both collections.
 */
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GScreenTagsPicker", Namespace = "Graphics.Objects.Properties")]
    public class GScreenTagsPicker : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Serialized as "ScreenTags"; after a refresh in PopulateScreenTags this is the document's
        /// own Items collection.
        /// </summary>
        [DataMember(Name = "ScreenTags")]
        private PHIObservableCollectionWpf<ScreenTagItem> mScreenTags;
        /// <summary>
        /// Serialized as "ScreenTagsDictionary"; PopulateScreenTags removes pairs whose non-empty
        /// ScreenTag is no longer among the names in mScreenTags.
        /// </summary>
        [DataMember(Name = "ScreenTagsDictionary")]
        private PHIObservableCollectionWpf<PairTagScreenTag> mScreenTagsDictionary;
        /// <summary>
        /// Written by SetNotificationChanges. When false, the changing forwarders are registered as
        /// well as the collection-changed ones.
        /// </summary>
        private bool mSubscribed = false;
        /// <summary>
        /// While true, the ScreenTagsDictionary setter skips its PropertyChanging notification and
        /// raises only PropertyChanged.
        /// </summary>
        private bool mInUndoRedo = false;
        private string mTarget;
        private bool mEnabled;
        /// <summary>
        /// Backing delegates for the two events. The event accessors update them with a
        /// compare-and-swap loop instead of a lock.
        /// </summary>
        private PropertyChangedEventHandler mPropertyChanged;
        private PropertyChangingEventHandler mPropertyChanging;
        private bool mIsCommonPropertyEqual;
        /// <summary>
        /// True only while Dispose(true) is tearing down the collections.
        /// </summary>
        private bool mbInGarbageCollect;
        private bool mbDisposed;
        #endregion

        #region Public Members
        public PHIObservableCollectionWpf<ScreenTagItem> ScreenTags
        {
            get => mScreenTags;
            // There is no equality check and no Changing notification, so assigning even the same
            // reference raises PropertyChanged.
            set
            {
                mScreenTags = value;
                SetChanged("ScreenTags");
            }
        }
        public PHIObservableCollectionWpf<PairTagScreenTag> ScreenTagsDictionary
        {
            get => mScreenTagsDictionary;
            set
            {
                if (!InUndoRedo)
                    SetChanging("ScreenTagsDictionary");
                mScreenTagsDictionary = value;
                SetChanged("ScreenTagsDictionary");
            }
        }
        public bool InUndoRedo
        {
            get => mInUndoRedo;
            set
            {
                mInUndoRedo = value;
            }
        }
        public string Target
        {
            get => mTarget;
            set
            {
                // Returns early on the same value so no reload or notification happens. Only a
                // change away from a non-empty target reloads. For example, "" to "Main" just
                // stores the value, while "Main" to "Alarms" loads the Alarms document. "Main" to
                // "" runs PopulateScreenTags, which then takes its empty-target branch.
                if (mTarget == value)
                    return;
                bool bHadTarget = !string.IsNullOrEmpty(mTarget);
                mTarget = value;
                if (bHadTarget)
                    PopulateScreenTags();
                SetChanged("Target");
            }
        }
        public bool Enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                SetChanged("Enabled");
            }
        }
        #endregion
        #region Constructor
        public GScreenTagsPicker()
        {
            // Both collections must exist before SetNotificationChanges, because it registers
            // handlers on them.
            mScreenTags = new PHIObservableCollectionWpf<ScreenTagItem>();
            mScreenTagsDictionary = new PHIObservableCollectionWpf<PairTagScreenTag>();
            mTarget = "";
            mEnabled = true;
            IsCommonPropertyEqual = true;
            SetNotificationChanges(false);
        }
        #endregion
        #region Functions
        #region Notification & Subscription Changes
        #region Undo/Redo
        /// <summary>
        /// Passing false registers the changing forwarders and the collection-changed forwarders.
        /// Passing true registers only the collection-changed ones.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            mSubscribed = subscribed;
            if (!mSubscribed)
            {
                mScreenTags.RegisterOnPropertyChanging(OnScreenTagsChanging);
                mScreenTagsDictionary.RegisterOnPropertyChanging(OnScreenTagsDictionaryChanging);
            }
            #region SubscribedItems Changes
            mScreenTags.RegisterOnCollectionChanged(OnScreenTagsCollectionChanged);
            #endregion
            #region Target Changes
            mScreenTagsDictionary.RegisterOnCollectionChanged(OnScreenTagsDictionaryCollectionChanged);
            #endregion
        }
        /// <summary>
        /// Updates the Screen Tag to be modified in respect to the actual variables connected to it
        /// </summary>
        public void PopulateScreenTags()
        {
            // The document is rebuilt only when the list differs by name and position. Local [A,B]
            // against document [A,C] refreshes, while [A,B] against [A,B] leaves everything alone
            // even if other item data differs.
            bool bCheckItems = false;
            if (!string.IsNullOrEmpty(Target))
            {
                // Opens Paths.GraphicsPath + Target + ".gra" through a new GEditor and quietly
                // returns if the result is not a GDocument.
                GDocument pDocument = new GEditor().CreateDocument(Paths.GraphicsPath + Target + ".gra") as GDocument;
                if (pDocument == null)
                    return;
                if (ScreenTags.Count != pDocument.ScreenTags.Items.Count)
                {
                    bCheckItems = true;
                }
                else
                {
                    for (int i = 0; i < ScreenTags.Count; i++)
                    {
                        if (ScreenTags[i].Name != pDocument.ScreenTags.Items[i].Name)
                        {
                            bCheckItems = true;
                            break;
                        }
                    }
                }
                if (bCheckItems)
                {
                    List<string> pAddedValues = new List<string>();
                    // Assigns the document's collection by reference through the setter, which
                    // raises PropertyChanged for ScreenTags.
                    ScreenTags = pDocument.ScreenTags.Items;
                    foreach (ScreenTagItem pItem in ScreenTags)
                        pAddedValues.Add(pItem.Name);
                    // Walks backwards so that a removal does not shift entries that have not been
                    // visited yet. With names [A,C] and pair screen tags B, A and "", only the B
                    // pair is removed. Pairs with an empty screen tag are always kept.
                    for (int i = ScreenTagsDictionary.Count - 1; i >= 0; i--)
                    {
                        if (!string.IsNullOrEmpty(ScreenTagsDictionary[i].ScreenTag) && !pAddedValues.Contains(ScreenTagsDictionary[i].ScreenTag))
                            ScreenTagsDictionary.Remove(ScreenTagsDictionary[i]);
                    }
                }
            }
            else if (ScreenTags == null)
            {
                // With no target and no list, a single placeholder item with empty values is
                // created so that the list is never null.
                ScreenTags = new PHIObservableCollectionWpf<ScreenTagItem>();
                ScreenTags.Add(new ScreenTagItem("", "", null));
            }
        }
        private void OnScreenTagItemChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ScreenTags");
        }
        private void OnScreenTagsChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged("ScreenTags");
        }
        /// <summary>
        /// Forwards a change notification from the collection as a change of the ScreenTags
        /// property, so that observers of the picker see edits made inside the list.
        /// </summary>
        private void OnScreenTagsChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ScreenTags");
        }

        /// <summary>
        /// Forwards changing notifications from the pair collection as ScreenTagsDictionary
        /// changes.
        /// </summary>
        private void OnScreenTagsDictionaryChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ScreenTagsDictionary");
        }
        private void OnScreenTagsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("ScreenTags");
        }
        private void OnScreenTagsDictionaryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("ScreenTagsDictionary");
        }
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// Compares the counts, then each position with ScreenTagItem's != operator, so order
        /// matters. A null argument throws on the Count access.
        /// </summary>
        public bool IsScreenTagsEqual(PHIObservableCollectionWpf<ScreenTagItem> oFiels)
        {
            if (oFiels.Count != ScreenTags.Count)
                return false;
            for (int i = 0; i < oFiels.Count; i++)
                if (oFiels[i] != ScreenTags[i])
                    return false;
            return true;
        }
        /// <summary>
        /// Raises Changing, refills the existing ScreenTags instance through SetCollection instead
        /// of assigning a new reference, then raises Changed. Nothing is raised when the two lists
        /// already compare equal.
        /// </summary>
        public void SetScreenTags(PHIObservableCollectionWpf<ScreenTagItem> collection)
        {
            if (IsScreenTagsEqual(collection))
                return;
            SetChanging("ScreenTags");
            ScreenTags.SetCollection(collection);
            SetChanged("ScreenTags");
        }
        #endregion
        #region Property Changed/Changing
        /// <summary>
        /// Raises PropertyChanged for the given name to current subscribers, if there are any.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (mPropertyChanged != null)
                mPropertyChanged(this, new PropertyChangedEventArgs(name));
            return;
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Takes a snapshot of the delegate, builds the combined list, and installs it only
                // if the field still holds the snapshot. Otherwise it retries with the value
                // CompareExchange returned, so concurrent subscribers are not lost.
                PropertyChangedEventHandler vp;
                PropertyChangedEventHandler vn = this.mPropertyChanged;
                do
                {
                    vp = vn;
                    PropertyChangedEventHandler v = (PropertyChangedEventHandler)Delegate.Combine(vp, value);
                    vn = System.Threading.Interlocked.CompareExchange(ref this.mPropertyChanged, v, vp);
                }
                while (vp != vn);
            }
            remove
            {
                // Works the same way as add, but uses Delegate.Remove.
                PropertyChangedEventHandler vp;
                PropertyChangedEventHandler vn = this.mPropertyChanged;
                do
                {
                    vp = vn;
                    PropertyChangedEventHandler v = (PropertyChangedEventHandler)Delegate.Remove(vp, value);
                    vn = System.Threading.Interlocked.CompareExchange(ref this.mPropertyChanged, v, vp);
                }
                while (vp != vn);
            }
        }
        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Before adding, it
        /// removes every existing delegate with the same Method, which keeps one subscription per
        /// method. Because only Method is compared, a handler of that method bound to another
        /// instance is also replaced.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (mPropertyChanged != null)
            {
                Delegate[] pDelegates = mPropertyChanged.GetInvocationList();
                for (int i = 0; i < pDelegates.Length; i++)
                {
                    Delegate pDelegate = pDelegates[i];
                    if (pDelegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)pDelegate;
                    }
                }
            }
            PropertyChanged += handler;
        }
        /// <summary>
        /// Removes every delegate whose Method matches, whatever its target. Unlike registration,
        /// this also runs during application validation.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (mPropertyChanged != null)
            {
                Delegate[] pDelegates = mPropertyChanged.GetInvocationList();
                for (int i = 0; i < pDelegates.Length; i++)
                {
                    Delegate pDelegate = pDelegates[i];
                    if (pDelegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)pDelegate;
                    }
                }
            }
        }
        /// <summary>
        /// Raises PropertyChanging only when there is at least one subscriber.
        /// </summary>
        protected void SetChanging(string name)
        {
            if (mPropertyChanging == null)
                return;
            mPropertyChanging(this, new PropertyChangingEventArgs(name));
        }
        /// <summary>
        /// Uses the same compare-and-swap add/remove pattern as PropertyChanged, on
        /// mPropertyChanging.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler vp;
                PropertyChangingEventHandler vn = this.mPropertyChanging;
                do
                {
                    vp = vn;
                    PropertyChangingEventHandler v = (PropertyChangingEventHandler)Delegate.Combine(vp, value);
                    vn = System.Threading.Interlocked.CompareExchange(ref this.mPropertyChanging, v, vp);
                }
                while (vp != vn);
            }
            remove
            {
                PropertyChangingEventHandler vp;
                PropertyChangingEventHandler vn = this.mPropertyChanging;
                do
                {
                    vp = vn;
                    PropertyChangingEventHandler v = (PropertyChangingEventHandler)Delegate.Remove(vp, value);
                    vn = System.Threading.Interlocked.CompareExchange(ref this.mPropertyChanging, v, vp);
                }
                while (vp != vn);
            }
        }
        /// <summary>
        /// Mirrors RegisterOnPropertyChanged for PropertyChanging: it skips during validation and
        /// replaces delegates with the same Method.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (mPropertyChanging != null)
            {
                Delegate[] pDelegates = mPropertyChanging.GetInvocationList();
                for (int i = 0; i < pDelegates.Length; i++)
                {
                    Delegate pDelegate = pDelegates[i];
                    if (pDelegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)pDelegate;
                    }
                }
            }
            PropertyChanging += handler;
        }
        /// <summary>
        /// Mirrors UnregisterOnPropertyChanged for PropertyChanging.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (mPropertyChanging == null)
                return;
            Delegate[] pDelegates = mPropertyChanging.GetInvocationList();
            for (int i = 0; i < pDelegates.Length; i++)
            {
                Delegate pDelegate = pDelegates[i];
                if (pDelegate.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)pDelegate;
                }
            }
        }
        #endregion
        #region ICloneable, ICompare
        /// <summary>
        /// Only the two collections are copied, each through its own Clone. Target, Enabled and
        /// InUndoRedo keep the constructor's defaults.
        /// </summary>
        public object Clone()
        {
            GScreenTagsPicker pItem = new GScreenTagsPicker();
            pItem.ScreenTags = (PHIObservableCollectionWpf<ScreenTagItem>)ScreenTags.Clone();
            pItem.ScreenTagsDictionary = (PHIObservableCollectionWpf<PairTagScreenTag>)ScreenTagsDictionary.Clone();            
            return pItem;
        }
        /// <summary>
        /// Returns 0 only for another picker whose ScreenTags compare equal, and 1 in every other
        /// case. It never returns a negative value, so it acts as an equality test rather than an
        /// ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GScreenTagsPicker pItem = obj as GScreenTagsPicker;
            if (pItem == null)
                return 1;
            if (pItem.IsScreenTagsEqual(ScreenTags))
                return 0;
            return 1;
        }
        /// <summary>
        /// propertyName is ignored. Only ScreenTags is taken from the source picker, through
        /// SetScreenTags, and a value that is not a picker is ignored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GScreenTagsPicker pFields = newValue as GScreenTagsPicker;
            if (pFields == null)
                return;
            SetScreenTags(pFields.ScreenTags);
        }
        #endregion
        #region Values Equal
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes. The constructor starts it
        /// at true.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual { get => mIsCommonPropertyEqual; set { if (mIsCommonPropertyEqual == value) return; mIsCommonPropertyEqual = value; this.SetChanged("IsCommonPropertyEqual"); } }
        #endregion
        #region Validation
        /// <summary>
        /// The validation members do nothing: HasError is always false and Validate always returns
        /// true without touching errors.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        [Browsable(false)]
        public bool HasError => false;
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
        #endregion
        #region Garbage Collection
        public bool InGarbageCollect => mbInGarbageCollect;
        /// <summary>
        /// Runs the managed teardown once, and suppresses finalization because the teardown has
        /// already run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// InGarbageCollect stays true for the whole teardown. Each item is unhooked and its slot
        /// set to null before the list is cleared. mbDisposed is set even when disposing is false,
        /// so a later call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //if we are already disposed, don't do it again
            if (mbDisposed)
                return;
            if (disposing)
            {
                mbInGarbageCollect = true;
                if (mScreenTags != null)
                {
                    mScreenTags.UnregisterOnPropertyChanging(OnScreenTagsChanging);
                    mScreenTags.UnregisterOnCollectionChanged(OnScreenTagsCollectionChanged);
                    for (int i = 0; i < mScreenTags.Count; i++)
                    {
                        mScreenTags[i].UnregisterOnPropertyChanging(OnScreenTagItemChanging);
                        mScreenTags[i] = null;
                    }
                    mScreenTags.Clear();
                    mScreenTags = null;
                }
                if (mScreenTagsDictionary != null)
                {
                    mScreenTagsDictionary.UnregisterOnPropertyChanging(OnScreenTagsDictionaryChanging);
                    mScreenTagsDictionary.UnregisterOnCollectionChanged(OnScreenTagsDictionaryCollectionChanged);
                    mScreenTagsDictionary.Clear();
                    mScreenTagsDictionary = null;
                }
                mbInGarbageCollect = false;
            }
            mbDisposed = true;
        }
        #endregion
        #endregion
    }
}
