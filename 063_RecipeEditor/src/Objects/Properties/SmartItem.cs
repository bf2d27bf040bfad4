/*
 * Holds one editable recipe entry: a tag, a type index, a token, quantity/until-end pairs, flags,
 * an anchored value and a collection of AnchorItem children, all persisted through data contract
 * members. Property setters raise PropertyChanging before a change and PropertyChanged after it,
 * so listeners can record undo state and refresh views. Once SetNotificationChanges has been
 * called, changes in the anchors collection or in any anchor are caught and re-raised as PHI event
 * args that carry this item and the child. A separate BrushEditor callback is invoked before edits
 * that affect anchors, type or quantities, and a GetItemIndex callback supplies the position used
 * to build UI automation ids.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace RecipeEditor.Objects.Properties
{
    [DataContract(Name = "SmartItem", Namespace = "RecipeEditor.Objects.Properties")]
    public partial class SmartItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IReferencedObject, IDisposable
    {
        /// <summary>
        /// Persisted fields. Their names in the DataMember attributes form the serialized contract,
        /// so renaming those strings breaks loading of stored data.
        /// </summary>
        [DataMember(Name = "Tag")]
        private string str_Tag;
        [DataMember(Name = "TypeIndex")]
        private int i_TypeIndex;
        [DataMember(Name = "Token")]
        private int i_Token;
        [DataMember(Name = "ValueAnchored")]
        private string str_ValueAnchored;
        [DataMember(Name = "Line")]
        private int i_Line;
        [DataMember(Name = "Anchors")]
        private PHIObservableCollectionWpf<AnchorItem> ocAnchors;
        [DataMember(Name = "Quant1")]
        private int i_Quant1;
        [DataMember(Name = "UntilEnd1")]
        private bool b_UntilEnd1;
        [DataMember(Name = "Quant2")]
        private int i_Quant2;
        [DataMember(Name = "UntilEnd2")]
        private bool b_UntilEnd2;
        [DataMember(Name = "IsUnique")]
        private bool b_IsUnique;
        [DataMember(Name = "KeepIndentation")]
        private bool? b_KeepIndentation;

        /// <summary>
        /// Runtime-only state, not serialized: the undo/redo flag, expand/select UI flags, the raw
        /// delegate fields behind the custom events, and the dispose guard.
        /// </summary>
        private bool b_InUndoRedo;
        private bool b_IsExp, b_IsSel;
        private PropertyChangedEventHandler _PropertyChanged;
        private PropertyChangingEventHandler _PropertyChanging;
        private BrushEditor _BrushEditorHandler;
        private bool bDisposed;
        private GetItemIndexHandler _GetItemIndexHandler;

        /// <summary>
        /// While true, the setters skip SetChanging but still raise SetChanged, so changes replayed
        /// by undo/redo produce PropertyChanged only and record no new changing step; the flag is
        /// pushed down to every current anchor.
        /// </summary>
        public bool InUndoRedo
        {
            get
            {
                return b_InUndoRedo;
            }
            set
            {
                if (b_InUndoRedo == value)
                    return;

                b_InUndoRedo = value;
                foreach (AnchorItem oItem in Anchors)
                    oItem.InUndoRedo = value;
            }
        }

        /// <summary>
        /// New items default to Line -1, both quantities 1, unique and keeping indentation. Clone
        /// passes false so it can fill the collection with copies instead of three blank anchors.
        /// </summary>
        public SmartItem(bool addNewItems = true)
        {
            str_Tag = "";
            str_ValueAnchored = "";
            i_Line = -1;
            ocAnchors = new PHIObservableCollectionWpf<AnchorItem>();
            i_Quant1 = 1;
            i_Quant2 = 1;
            b_IsUnique = true;
                b_KeepIndentation = true;
            if (addNewItems)
            {
                ocAnchors.Add(new AnchorItem()); ocAnchors.Add(new AnchorItem());
                ocAnchors.Add(new AnchorItem());
            }

        }

        /// <summary>
        /// Wires the anchors collection and each anchor present at call time to this item's relay
        /// handlers. Anchors added afterwards are not wired by this method, so it must be called
        /// again after the collection is replaced.
        /// </summary>
        public void SetNotificationChanges()
        {
            Anchors.RegisterOnCollectionChanged(Anchors_CollChanged);
            Anchors.RegisterOnPropertyChanging(Change_ChildObject);

            foreach (AnchorItem oItem in Anchors)
            {
                oItem.RegisterOnPropertyChanged(Child_PropertyChanged);
                oItem.RegisterOnPropertyChanging(Change_ChildObject);
                oItem.RegisterGetItemIndex(GetAnchorItemIndex);
            }
        }


        /// <summary>
        /// Add and Remove are reported as a PHI child change named SmartItems/Anchors; any other
        /// action (Replace, Move, Reset) or a null argument falls through to a plain Anchors
        /// change.
        /// </summary>
        private void Anchors_CollChanged(object a, NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
                if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
                {
                    SetChildChanged(new PHIPropertyChangedEventArgs("SmartItems", "Anchors", this, "Changed"));
                    return;
                }

            SetChanged("Anchors");

        }

        /// <summary>
        /// Three paths: plain args from a sender that is not an AnchorItem (such as the collection)
        /// are forwarded as a plain changing event; plain args from an anchor trigger the
        /// BrushEditor callback with that anchor and are wrapped as Anchors/&lt;property&gt; with
        /// {this, anchor}; PHI args already wrapped below are rewrapped under SmartItems, keeping
        /// the deepest property name and the original child and changing type.
        /// </summary>
        private void Change_ChildObject(object a, PropertyChangingEventArgs e)
        {
            if (e is PHIPropertyChangingEventArgs == false)
                if (a is AnchorItem == false)
                {
                    SetChanging(e.PropertyName);
                    return;
                }
                else
                {
                    if (_BrushEditorHandler != null)
                        _BrushEditorHandler(this, null, a as AnchorItem);
                    SetChildChanging(new PHIPropertyChangingEventArgs("Anchors", e.PropertyName, new object[] { this, a }, "Changed"));
                }
            else
            {
                PHIPropertyChangingEventArgs ev = e as PHIPropertyChangingEventArgs;
                String prop;
                // Prefers the nested sub-property name so the innermost changed property survives
                // each level of wrapping; e.g. args with sub-property "Value" become
                // SmartItems/Value.
                if (!String.IsNullOrEmpty(ev.SubPropertyName))
                    prop = ev.SubPropertyName;
                else
                    prop = e.PropertyName;

                SetChildChanging(new PHIPropertyChangingEventArgs("SmartItems", prop, new object[] { this, ev.ChildObject }, ev.ChangingType));
            }
        }

        /// <summary>
        /// Mirrors Change_ChildObject for the after-change event, except that it does not invoke
        /// the BrushEditor callback.
        /// </summary>
        void Child_PropertyChanged(object a, PropertyChangedEventArgs e)
        {
            if (e is PHIPropertyChangedEventArgs == false)
            {
                if (a is AnchorItem == false)
                {
                    SetChanged(e.PropertyName);
                    return;
                }

                SetChildChanged(new PHIPropertyChangedEventArgs("Anchors", e.PropertyName, new object[] { this, a }, "Changed"));
            }
            else
            {
                PHIPropertyChangedEventArgs ev = e as PHIPropertyChangedEventArgs;
                String prop;
                if (!String.IsNullOrEmpty(ev.SubPropertyName))
                    prop = ev.SubPropertyName;
                else
                    prop = e.PropertyName;

                SetChildChanged(new PHIPropertyChangedEventArgs("SmartItems", prop, new object[] { this, ev.ChildObject }, ev.ChangedType));
            }
        }



        /// <summary>
        /// Only Tag and ValueAnchored are checked: an item with a blank tag and no anchored value
        /// counts as empty even if it has anchors, a token or non-default quantities.
        /// </summary>
        public bool IsEmpty()
        {
            if (string.IsNullOrEmpty(Tag))
                if (string.IsNullOrEmpty(ValueAnchored))
                    return true;
            return false;
        }

        public string Tag
        {
            get
            {
                return str_Tag;
            }
            set
            {
                if (str_Tag == value)
                    return;

                // The changing event is raised before the field is written so listeners can still
                // read the old value.
                if (!InUndoRedo)
                    SetChanging("Tag");

                str_Tag = value;
                SetChanged("Tag");
            }
        }

        public int TypeIndex
        {
            get
            {
                return i_TypeIndex;
            }
            set
            {
                if (i_TypeIndex == value)
                    return;

                if (!InUndoRedo)
                {
                    SetChanging("TypeIndex");
                }
                // Invoked with no anchor argument before the type changes, as in the other setters
                // that touch quantities or anchors.
                if (_BrushEditorHandler != null)
                    _BrushEditorHandler(this, null, null);

                i_TypeIndex = value;
                SetChanged("TypeIndex");
                // Type is derived from i_TypeIndex and has no setter, so its change is announced
                // here as well.
                SetChanged("Type");
            }
        }

        public string Type
        {
            get
            {
                // Enum ToString yields the member name; an index with no matching eSmartItemType
                // member formats as its number, e.g. "7".
                return ((eSmartItemType)i_TypeIndex).ToString();
            }
        }

        public int Token
        {
            get
            {
                return i_Token;
            }
            set
            {
                if (i_Token == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Token");
                i_Token = value;
                SetChanged("Token");
            }
        }

        public PHIObservableCollectionWpf<AnchorItem> Anchors
        {
            get
            {
                return ocAnchors;
            }
            // Unlike the other setters there is no equality check, so assigning the same
            // collection still raises both events. The new collection's handlers are not attached
            // here; callers follow with SetNotificationChanges.
            set
            {
                if (!InUndoRedo)
                    SetChanging("Anchors");
                if (_BrushEditorHandler != null)
                    _BrushEditorHandler(this, null, null);
                ocAnchors = value;
                SetChanged("Anchors");
            }
        }



        /// <summary>
        /// True only when both collections have the same count and each pair at the same position
        /// is equal by AnchorItem.Equals; e.g. the same anchors in a different order compare as
        /// unequal.
        /// </summary>
        private bool cmpOlsColl(PHIObservableCollectionWpf<AnchorItem> oCollA)
        {
            if (Anchors.Count != oCollA.Count)
                return false;
            for (int i = 0; i < oCollA.Count; i++)
                if (Anchors[i].Equals(oCollA[i]) == false)
                    return false;
            return true;
        }

        public string ValueAnchored
        {
            get
            {
                return str_ValueAnchored;
            }
            // Announced only as a PHI child change named ValueAnchored with an empty sub-property,
            // marked Changed when a value is set and Remove when it is cleared to null or empty;
            // no plain ValueAnchored change is raised.
            set
            {
                if (str_ValueAnchored == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("ValueAnchored");
                str_ValueAnchored = value;

                if (string.IsNullOrEmpty(str_ValueAnchored) == false)
                    SetChildChanged(new PHIPropertyChangedEventArgs("ValueAnchored", "", this, "Changed"));
                else
                    SetChildChanged(new PHIPropertyChangedEventArgs("ValueAnchored", "", this, "Remove"));

            }
        }

        public int Line
        {
            get
            {
                return i_Line;
            }
            // Line is updated silently: neither changing nor changed events fire, so setting it is
            // never recorded by listeners.
            set
            {
                if (i_Line != value)
                {
                    i_Line = value;
                }
            }
        }

        public bool IsUnique
        {
            get
            {
                return b_IsUnique;
            }
            set
            {
                if (b_IsUnique == value)
                    return;

                b_IsUnique = value;
                SetChanged("IsUnique");
            }
        }

        public bool KeepIndentation
        {
            // A null backing value (data stored before this member existed) reads as true.
            get
            {
                if (b_KeepIndentation == null)
                    return true;
                else
                    return (bool)b_KeepIndentation;
            }
            set
            {
                // Comparing the nullable old value with the new bool treats null as different from
                // both true and false, so the first assignment after a null always stores and
                // notifies.
                bool? bOld = b_KeepIndentation;
                bool bNew = value;
                if (bOld == bNew)
                    return;

                if (!InUndoRedo)
                    SetChanging("KeepIndentation");

                b_KeepIndentation = value;
                SetChanged("KeepIndentation");
            }
        }
        public bool IsExp
        {
            get
            {
                return b_IsExp;
            }
            // Raises Changed on every assignment, even when the value is unchanged.
            set
            {
                b_IsExp = value;
                SetChanged("IsExp");
            }
        }
        public bool IsSel
        {
            get
            {
                return b_IsSel;
            }
            // Selection is stored without any notification.
            set
            {
                if (b_IsSel != value)
                    b_IsSel = value;
            }
        }

        public int Quant1
        {
            get
            {
                return i_Quant1;
            }
            set
            {
                if (i_Quant1 == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Quant1");

                if (_BrushEditorHandler != null)
                    _BrushEditorHandler(this, null, null);
                i_Quant1 = value;
                SetChanged("Quant1");

            }
        }

        public bool UntilEnd1
        {
            get
            {
                return b_UntilEnd1;
            }
            set
            {
                if (b_UntilEnd1 == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("UntilEnd1");

                if (_BrushEditorHandler != null)
                    _BrushEditorHandler(this, null, null);

                b_UntilEnd1 = value;
                SetChanged("UntilEnd1");
            }
        }

        public int Quant2
        {
            get
            {
                return i_Quant2;
            }
            set
            {
                if (i_Quant2 == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("Quant2");
                if (_BrushEditorHandler != null)
                    _BrushEditorHandler(this, null, null);
                i_Quant2 = value;
                SetChanged("Quant2");
            }
        }

        public bool UntilEnd2
        {
            get
            {
                return b_UntilEnd2;
            }
            set
            {
                if (b_UntilEnd2 == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("UntilEnd2");

                if (_BrushEditorHandler != null)
                    _BrushEditorHandler(this, null, null);

                b_UntilEnd2 = value;
                SetChanged("UntilEnd2");
            }
        }
        /// <summary>
        /// Copies another item's settings into this one through the public setters, so each
        /// differing value raises its own events while unchanged values stay silent. ValueAnchored
        /// is cleared first and assigned last, so its Remove/Changed child notifications bracket
        /// the other updates.
        /// </summary>
        public void SetSmartItemProps(SmartItem oSmartItem)
        {
            ValueAnchored = "";

            if (Tag != oSmartItem.Tag)
                Tag = oSmartItem.Tag;

            if (TypeIndex != oSmartItem.TypeIndex)
                TypeIndex = oSmartItem.TypeIndex;

            // When the anchors differ, this item takes the other item's collection instance
            // itself, not a copy, so both items then share one collection, and it is wired to this
            // item's handlers.
            if (cmpOlsColl(oSmartItem.Anchors) == false)
            {
                Anchors = oSmartItem.Anchors;
                SetNotificationChanges();
            }

            if (Quant1 != oSmartItem.Quant1)
                Quant1 = oSmartItem.Quant1;

            if (UntilEnd1 != oSmartItem.UntilEnd1)
                UntilEnd1 = oSmartItem.UntilEnd1;

            if (Quant2 != oSmartItem.Quant2)
                Quant2 = oSmartItem.Quant2;

            if (UntilEnd2 != oSmartItem.UntilEnd2)
                UntilEnd2 = oSmartItem.UntilEnd2;

            if (IsUnique != oSmartItem.IsUnique)
                IsUnique = oSmartItem.IsUnique;
            if (KeepIndentation != oSmartItem.KeepIndentation)
                KeepIndentation = oSmartItem.KeepIndentation;

            if (Token != oSmartItem.Token)
                Token = oSmartItem.Token;

            if (Line != oSmartItem.Line)
                Line = oSmartItem.Line;

            ValueAnchored = oSmartItem.ValueAnchored;
        }

        /// <summary>
        /// Adds and removes by compare-and-swap: the combined delegate is written only if the field
        /// still holds the value read, otherwise the loop retries with the newer value, so
        /// concurrent subscribers are not lost without taking a lock.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler ovEventHandler;
                PropertyChangedEventHandler uEventHandler = _PropertyChanged;
                do
                {
                    ovEventHandler = uEventHandler;
                    PropertyChangedEventHandler uNewValue = (PropertyChangedEventHandler)Delegate.Combine(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _PropertyChanged, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
            remove
            {
                PropertyChangedEventHandler ovEventHandler;
                PropertyChangedEventHandler uEventHandler = _PropertyChanged;
                do
                {
                    ovEventHandler = uEventHandler;
                    PropertyChangedEventHandler uNewValue = (PropertyChangedEventHandler)Delegate.Remove(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _PropertyChanged, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
        }
        /// <summary>
        /// Reads the delegate field twice, once for the null check and once for the call.
        /// </summary>
        protected void SetChanged(String prop)
        {
            if (_PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        protected void SetChildChanged(PHIPropertyChangedEventArgs e)
        {
            if (_PropertyChanged != null)
                _PropertyChanged(this, e);
        }

        /// <summary>
        /// Replaces rather than stacks: if handlers exist, any whose target method equals the new
        /// handler's method is removed first, then the handler is added, so registering twice
        /// leaves one entry. The block after the else runs only on that path because the first
        /// branch returns.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Propery changed handling unwanted during validating.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (_PropertyChanged == null)
            {
                _PropertyChanged += handler;
                return;
            }
            else
                UnregisterOnPropertyChanged(handler);
            {
                _PropertyChanged += handler;
                return;
            }
        }

        /// <summary>
        /// Matching is by Method only, not by target, so the same handler method bound to a
        /// different object is removed too; e.g. two items relaying through Child_PropertyChanged
        /// on one source would both be unhooked.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_PropertyChanged != null)
            {
                Delegate[] ovInvocationList = _PropertyChanged.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    var ovDelegate = ovInvocationList[i];
                    if (ovDelegate.Method == handler.Method)
                    {
                        _PropertyChanged -= (PropertyChangedEventHandler)ovDelegate;
                    }
                }
            }
        }
        /// <summary>
        /// Same lock-free add/remove loop as PropertyChanged, applied to the changing delegate.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler ovEventHandler;
                PropertyChangingEventHandler uEventHandler = _PropertyChanging;
                do
                {
                    ovEventHandler = uEventHandler;
                    PropertyChangingEventHandler uNewValue = (PropertyChangingEventHandler)Delegate.Combine(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _PropertyChanging, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
            remove
            {
                PropertyChangingEventHandler ovEventHandler;
                PropertyChangingEventHandler uEventHandler = _PropertyChanging;
                do
                {
                    ovEventHandler = uEventHandler;
                    PropertyChangingEventHandler uNewValue = (PropertyChangingEventHandler)Delegate.Remove(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _PropertyChanging, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
        }
        protected void SetChanging(String name)
        {
            if (_PropertyChanging != null)
                _PropertyChanging(this, new PropertyChangingEventArgs(name));
        }
        protected void SetChildChanging(PHIPropertyChangingEventArgs e)
        {
            if (_PropertyChanging != null)
                _PropertyChanging(this, e);
        }

        /// <summary>
        /// Same replace-by-method registration as RegisterOnPropertyChanged, for the changing
        /// event.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Propery changing handling unwanted during validating.
            if (LogicalCompiler.ValidatingApplication)
                return;

                if (_PropertyChanging == null)
                {
                    _PropertyChanging += handler;
                    return;
                }
                else
                    UnregisterOnPropertyChanging(handler);
                {
                    _PropertyChanging += handler;
                    return;
                }
        }

        /// <summary>
        /// Removes every registered delegate whose Method equals the handler's method, regardless
        /// of the object it is bound to.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_PropertyChanging != null)
            {
                Delegate[] ovInvocationList = _PropertyChanging.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    var ovDelegate = ovInvocationList[i];
                    if (ovDelegate.Method == handler.Method)
                    {
                        _PropertyChanging -= (PropertyChangingEventHandler)ovDelegate;
                    }
                }
            }
        }

        /// <summary>
        /// Lock-free add/remove for the BrushEditor callback, with the same retry loop as the other
        /// events.
        /// </summary>
        public event BrushEditor BrushEditorEvent
        {
            add
            {
                BrushEditor ovEventHandler;
                var uEventHandler = _BrushEditorHandler;
                do
                {
                    ovEventHandler = uEventHandler;
                    var uNewValue = (BrushEditor)Delegate.Combine(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _BrushEditorHandler, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
            remove
            {
                BrushEditor ovEventHandler;
                var uEventHandler = _BrushEditorHandler;
                do
                {
                    ovEventHandler = uEventHandler;
                    var uNewValue = (BrushEditor)Delegate.Remove(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _BrushEditorHandler, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
        }

        /// <summary>
        /// Null handlers are ignored; unlike the change events there is no validation-mode check
        /// here. An existing entry with the same method is removed before the handler is added.
        /// </summary>
        public void RegisterBrushEditorEvent(BrushEditor handler)
        {
            if (handler == null)
                return;

            if (_BrushEditorHandler == null)
            {
                BrushEditorEvent += handler;
                return;
            }
            else
                UnregisterBrushEditorEvent(handler);
            {
                BrushEditorEvent += handler;
                return;
            }
        }

        /// <summary>
        /// Null is ignored; otherwise every delegate with a matching method is detached through the
        /// event's remove accessor.
        /// </summary>
        public void UnregisterBrushEditorEvent(BrushEditor handler)
        { 
            if (handler == null)
                return;

            if (_BrushEditorHandler != null)
            {
                Delegate[] ovInvocationList = _BrushEditorHandler.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    var ovDelegate = ovInvocationList[i];
                    if (ovDelegate.Method == handler.Method)
                    {
                        BrushEditorEvent -= (BrushEditor)ovDelegate;
                    }
                }
            }
        }
        /// <summary>
        /// Copies the persisted fields and UI flags directly into fresh backing fields, deep-copies
        /// each anchor through AnchorItem.Clone, and copies no subscribers. The clone's relays are
        /// not wired until SetNotificationChanges is called on it.
        /// </summary>
        public Object Clone()
        {
            SmartItem oClone = new SmartItem(false);
            oClone.str_Tag = Tag;
            oClone.i_Token = Token;
            oClone.i_TypeIndex = TypeIndex;
            oClone.str_ValueAnchored = ValueAnchored;
            oClone.i_Line = Line;
            oClone.i_Quant1 = i_Quant1;
            oClone.b_UntilEnd1 = b_UntilEnd1;
            oClone.i_Quant2 = i_Quant2;
            oClone.b_UntilEnd2 = b_UntilEnd2;
            oClone.b_IsUnique = b_IsUnique;
            // These two go through setters; IsExp raises Changed, but the new object has no
            // subscribers yet so nothing is delivered.
            oClone.IsSel = b_IsSel;
            oClone.IsExp = IsExp;
            oClone.b_KeepIndentation = b_KeepIndentation;

            foreach (AnchorItem oItem in Anchors)
                oClone.Anchors.Add(oItem.Clone() as AnchorItem);

            return oClone;
        }

        /// <summary>
        /// Compares method names only, so a different method with the same name, even on another
        /// type, also counts as registered.
        /// </summary>
        public bool IsPropertyChangingEventHandlerRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (_PropertyChanging != null)
            {
                Delegate[] ovInvocationList = _PropertyChanging.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    if (((PropertyChangingEventHandler)ovInvocationList[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (_PropertyChanged != null)
            {
                Delegate[] ovInvocationList = _PropertyChanged.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    if (((PropertyChangedEventHandler)ovInvocationList[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same name-only check as the two methods above, for the BrushEditor callback.
        /// </summary>
        public bool IsBrushEditorEventRegistered(BrushEditor prospectiveHandler)
        {
            if (_BrushEditorHandler != null)
            {
                Delegate[] ovInvocationList = _BrushEditorHandler.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    if (((BrushEditor)ovInvocationList[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The data contract serializer does not run the constructor, so members absent from stored
        /// data stay at their defaults; this restores the three default anchors and the
        /// KeepIndentation default of true in that case.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext a)
        {
            if (ocAnchors == null)
            {
                ocAnchors = new PHIObservableCollectionWpf<AnchorItem>();
                ocAnchors.Add(new AnchorItem());
                ocAnchors.Add(new AnchorItem());
                ocAnchors.Add(new AnchorItem());
            }

            if (b_KeepIndentation == null)
                b_KeepIndentation = true;
        }

        #region IReferencedObject Members

        /// <summary>
        /// The reference is keyed by Tag, so items with the same tag produce equal-looking
        /// references.
        /// </summary>
        public Kernel.Messages.EditorReference GetEditorReference()
        {
            return new RecipeEditorReference(Tag, "SmartItem");
        }

        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The bDisposed guard makes repeated calls no-ops. Each anchor is unhooked from this
        /// item's relays and disposed before its slot is nulled, then the collection is cleared and
        /// dropped, so Anchors returns null afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.bDisposed)
                return;

            if (disposing)
            {
                if (ocAnchors != null)
                {
                    ocAnchors.UnregisterOnCollectionChanged(Anchors_CollChanged);
                    ocAnchors.UnregisterOnPropertyChanging(Change_ChildObject);

                    for (int a = 0; a < ocAnchors.Count; a++)
                    {
                        ocAnchors[a].UnregisterOnPropertyChanged(Child_PropertyChanged);
                        ocAnchors[a].UnregisterOnPropertyChanging(Change_ChildObject);
                        ocAnchors[a].Dispose();
                        ocAnchors[a] = null;
                    }

                    ocAnchors.Clear();
                    ocAnchors = null;
                }

                str_Tag = null;
                str_ValueAnchored = null;
            }

            this.bDisposed = true;
        }

        #endregion
        /// <summary>
        /// Lock-free add/remove for the index callback, using the same compare-and-swap loop as the
        /// other events.
        /// </summary>
        public event GetItemIndexHandler GetItemIndex
        {
            add
            {
                GetItemIndexHandler ovEventHandler;
                var uEventHandler = _GetItemIndexHandler;
                do
                {
                    ovEventHandler = uEventHandler;
                    var uNewValue = (GetItemIndexHandler)Delegate.Combine(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _GetItemIndexHandler, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
            remove
            {
                GetItemIndexHandler ovEventHandler;
                var uEventHandler = _GetItemIndexHandler;
                do
                {
                    ovEventHandler = uEventHandler;
                    var uNewValue = (GetItemIndexHandler)Delegate.Remove(ovEventHandler, value);
                    uEventHandler = Interlocked.CompareExchange(ref _GetItemIndexHandler, uNewValue, ovEventHandler);
                }
                while (uEventHandler != (object)ovEventHandler);
            }
        }

        /// <summary>
        /// Falls back to 0 when no callback is set; with several callbacks attached, the value
        /// returned by the last one is used.
        /// </summary>
        public int ItemIndex
        {
            get
            {
                if (_GetItemIndexHandler != null)
                    return _GetItemIndexHandler(this);
                return 0;
            }
        }

        /// <summary>
        /// Skipped in validation mode like the change events; otherwise keeps one entry per method
        /// by removing a match before adding.
        /// </summary>
        public void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (_GetItemIndexHandler == null)
            {
                GetItemIndex += handler;
                return;
            }
            else
                UnregisterGetItemIndex(handler);
            {
                GetItemIndex += handler;
                return;
            }
        }

        /// <summary>
        /// Removes every index callback whose Method equals the handler's method.
        /// </summary>
        public void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (_GetItemIndexHandler != null)
            {
                Delegate[] ovInvocationList = _GetItemIndexHandler.GetInvocationList();
                for (int i = 0; i < ovInvocationList.Length; i++)
                {
                    var ovDelegate = ovInvocationList[i];
                    if (ovDelegate.Method == handler.Method)
                    {
                        GetItemIndex -= (GetItemIndexHandler)ovDelegate;
                    }
                }
            }
        }

        /// <summary>
        /// Concatenates this item's index with the anchor's position as text without a separator;
        /// e.g. item 3 and anchor 1 give "31", and an anchor not in the collection gives "3-1".
        /// </summary>
        public string GetAnchorItemIndex(AnchorItem item)
        {
            string prefix = ItemIndex.ToString();
            int iItemIndex = Anchors.IndexOf(item);
            return prefix + iItemIndex.ToString();
        }

        /// <summary>
        /// Each automation id prefixes a fixed control name with ItemIndex, e.g. index 2 gives
        /// "2btnRemoveItem", so ids change whenever the item's index changes.
        /// </summary>
        public string BtnRemoveItemAutomationId { get { return ItemIndex + "btnRemoveItem"; } }
        public string TagPickerAutomationId { get { return ItemIndex + "tpTagName"; } }
        public string CmbTypeAutomationId { get { return ItemIndex + "cmbType"; } }
        public string TxtQuant1AutomationId { get { return ItemIndex + "txtQuant1"; } }
        public string TxtQuant2AutomationId { get { return ItemIndex + "txtQuant2"; } }
        public string ChkEnd1AutomationId { get { return ItemIndex + "chkEnd1"; } }
        public string ChkEnd2AutomationId { get { return ItemIndex + "chkEnd2"; } }
        public string BtnRemoveAnchoredValueAutomationId { get { return ItemIndex + "btnRemoveAnchoredValue"; } }
    }
}
