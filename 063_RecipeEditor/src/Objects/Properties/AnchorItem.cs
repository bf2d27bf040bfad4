using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.ComponentModel;
using Kernel.Logic;
using WPFHelpers;
using WPFHelpers.Controls;

namespace RecipeEditor.Objects.Properties
{
    [DataContract(Name = "AnchorItem", Namespace = "RecipeEditor.Objects.Properties")]

    /// <summary>
    /// This Item contains the information for the anchor,
    /// the probe uses for placement and identification.
    /// </summary>
    public partial class AnchorItem : ICloneable, IDisposable, IEquatable<AnchorItem>
    {
        #region Vars, Properties

        [DataMember(Name = "Anchor")]
        string anchor;
        [DataMember(Name = "Line")]
        int line;
        [DataMember(Name = "Token")]
        int token;
        [DataMember(Name = "Offset")]
        int offset;
        private bool firePropertyChanged;
        private bool isSel;
        private bool inUndoRedo;

        private PropertyChangedEventHandler _PropertyChanged;

        private PropertyChangingEventHandler _PropertyChanging;

        private bool disposedValue;


        /// <summary>
        /// Event used for registering clients to the AnchorItem OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // This is a lock-free add. It combines the delegate against a snapshot and retries
            // whenever another thread replaced _PropertyChanged in the meantime, so concurrent
            // subscriptions are never lost.
            add
            {
                PropertyChangedEventHandler originalHandler;
                PropertyChangedEventHandler currentlyExecutingHandler
                    = this._PropertyChanged;
                do
                {
                    originalHandler = currentlyExecutingHandler;
                    PropertyChangedEventHandler newHandler
                        = (PropertyChangedEventHandler)Delegate.Combine(originalHandler, value);
                    currentlyExecutingHandler
                        = Interlocked.CompareExchange<PropertyChangedEventHandler>
                            (ref this._PropertyChanged, newHandler, originalHandler);
                } while (currentlyExecutingHandler != originalHandler);
            }
            // This removal uses the same compare-and-swap retry as add. Removing a handler that is
            // not subscribed leaves the list unchanged.
            remove
            {
                PropertyChangedEventHandler originalHandler;
                PropertyChangedEventHandler currentlyExecutingHandler
                    = this._PropertyChanged;
                do
                {
                    originalHandler = currentlyExecutingHandler;
                    PropertyChangedEventHandler newHandler
                        = (PropertyChangedEventHandler)Delegate.Remove(originalHandler, value);
                    currentlyExecutingHandler
                        = Interlocked.CompareExchange<PropertyChangedEventHandler>
                            (ref this._PropertyChanged, newHandler, originalHandler);
                } while (currentlyExecutingHandler != originalHandler);
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            // The PropertyChanging add uses the same lock-free compare-and-swap pattern as
            // PropertyChanged.
            add
            {
                PropertyChangingEventHandler originalHandler;
                PropertyChangingEventHandler currentlyExecutingHandler
                    = this._PropertyChanging;
                do
                {
                    originalHandler = currentlyExecutingHandler;
                    PropertyChangingEventHandler newHandler
                        = (PropertyChangingEventHandler)Delegate.Combine(originalHandler, value);
                    currentlyExecutingHandler
                        = Interlocked.CompareExchange<PropertyChangingEventHandler>
                            (ref this._PropertyChanging, newHandler, originalHandler);
                } while (currentlyExecutingHandler != originalHandler);
            }
            remove
            {
                PropertyChangingEventHandler originalHandler;
                PropertyChangingEventHandler currentlyExecutingHandler
                    = this._PropertyChanging;
                do
                {
                    originalHandler = currentlyExecutingHandler;
                    PropertyChangingEventHandler newHandler
                        = (PropertyChangingEventHandler)Delegate.Remove(originalHandler, value);
                    currentlyExecutingHandler
                        = Interlocked.CompareExchange<PropertyChangingEventHandler>
                            (ref this._PropertyChanging, newHandler, originalHandler);
                } while (currentlyExecutingHandler != originalHandler);
            }
        }

        /// <summary>
        /// Anchor Number. Unique system wide designator for a part within the
        /// vision software system.
        /// </summary>
        public string Anchor
        {
            get { return anchor; }
            set
            {
                if (anchor != value)
                {
                    // The changing notification is suppressed while an undo or redo is being
                    // applied. The changed notification below still fires.
                    if (InUndoRedo == false)
                    {
                        SetChanging("Anchor");
                    }
                    anchor = value;
                    // Clear(false) turns this flag off, so a reset can blank the anchor without
                    // any child event.
                    if (firePropertyChanged == true)
                    {
                        // The event tag depends on the new value. A non-empty anchor reports
                        // "Changed" and an empty or null one reports "Remove", so Clear raises
                        // "Remove" when notifications are enabled.
                        if (!String.IsNullOrEmpty(Anchor))
                        {
                            SetChildChanged(new PHIPropertyChangedEventArgs("Anchor", "", this, "Changed"));
                        }
                        else
                        {
                            SetChildChanged(new PHIPropertyChangedEventArgs("Anchor", "", this, "Remove"));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Line NUmber of the referenced position in the program.
        /// </summary>
        public int Line
        {
            get { return line; }
            set
            {
                if (line != value)
                {
                    if (InUndoRedo == false)
                    {
                        SetChanging("Line");
                    }
                    line = value;
                    SetChanged("Line");
                }
            }

        }

        /// <summary>
        /// Offset for the next fixed position (location) to check relative to
        /// the anchor.
        /// </summary>
        public int Offset
        {
            get { return offset; }

            // Offset raises neither changing nor changed notifications, so undo/redo listeners
            // never see edits to it.
            set
            {
                if (offset != value)
                {
                    offset = value;
                }

            }
        }

        /// <summary>
        /// The offset in the argument string literal of the anchor argument. This is
        /// essentuially what makes the anchor unique in the Editor interface. 
        /// </summary>
        public int Token
        {
            get { return token; }

            set
            {
                if (token != value)
                {
                    if (InUndoRedo == false)
                    {
                        SetChanging("Token");
                    }
                    token = value;
                    SetChanged("Token");
                }
            }

        }
        /// <summary>
        /// If this item is the selected item, this IsSel is True.
        /// </summary>
        public bool IsSel
        {
            get
            {
                return isSel;
            }
            set
            {
                // Selection changes raise no notification, so bound views are not told when IsSel
                // flips.
                if (isSel == value) return;
                isSel = value;
            }
        }
        /// <summary>
        /// This item is currently in the middle of an Undo-Redo sequence and does not
        /// send changing notifications to clients.
        /// </summary>
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set
            {
                // This flag is only a switch. The code that performs an undo or redo has to set it
                // before applying values and reset it afterwards.
                if (inUndoRedo == value) return;
                inUndoRedo = value;
            }
        }
        #endregion



        /// <summary>
        /// Copy Properties from one item to the target Item
        /// </summary>
        /// <param name="oAnchorItem">Anchor Item to be copied - SOURCE</param>
        public void SetAnchorItemProps(AnchorItem oAnchorItem)
        {
            // Anchor is blanked first, so that a non-empty source makes the final assignment
            // differ and raise a "Changed" notification once Token, Line and Offset already hold
            // their new values. If the source Anchor is empty, clients receive only the "Remove"
            // notification.
            Anchor = "";
            if (Token != oAnchorItem.Token) Token = oAnchorItem.Token;
            if (Line != oAnchorItem.Line) Line = oAnchorItem.Line;
            if (Offset != oAnchorItem.Offset) Offset = oAnchorItem.Offset;
            // This step goes last on purpose: listeners for the "Changed" child event read the
            // other properties, and by now they are complete.
            Anchor = oAnchorItem.Anchor;
        }


        /// <summary>
        /// reset properties to empty
        /// </summary>
        public void Clear(bool canFirePropertyChanged = true)
        {
            // This flag only gates the Anchor child event. Line and Token still raise SetChanged
            // during a Clear(false).
            firePropertyChanged = canFirePropertyChanged;
            Anchor = "";
            Line = 0;
            Token = 0;
            // -1 marks "no offset", which matches the constructor default. IsEmpty ignores Offset,
            // so a cleared item counts as empty whatever its offset is.
            Offset = -1;
            // The flag is restored unconditionally, so later Anchor edits notify again even if it
            // was false before the call.
            firePropertyChanged = true;
        }

        /// <summary>
        /// This method recives a notification (maybe) from Memento that an undo or
        /// redo operation is about to take place. Generate our changing event for clients.
        /// <param name="e">PropertyChangingEventArgs containing a string the property name.</param>
        /// </summary>
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // This forwards an incoming changing notification as this item's own event, using the
            // same property name.
            SetChanging(e.PropertyName);
        }
        /// <summary>
        /// This method recives a notification (maybe) from Memento that an undo or
        /// redo operation just takes place. Generate our notify event for clients.
        /// <param name="e">PropertyChangedEventArgs containing a string the property name.</param>
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This forwards an incoming changed notification as this item's own event, using the
            // same property name.
            SetChanged(e.PropertyName);
        }


        protected void SetChanged(string prop)
        {
            if (_PropertyChanged != null)
            {
                // Handlers run synchronously on the calling thread in subscription order. An
                // exception from one handler stops the rest.
                _PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        protected void SetChildChanged(PHIPropertyChangedEventArgs e)
        {

            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, e);
            }

        }


        /// <summary>
        /// Regiseter Clients on PropertyChanged Event
        /// </summary>
        /// <param name="handler">PropertyChangedEventHandler</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no subscriptions are made at all.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (_PropertyChanged == null)
            {
                PropertyChanged += handler;
                return;
            }
            // Any existing subscription whose target method matches is removed before adding, so
            // one method is registered at most once, even across different target instances.
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }
        /// <summary>
        /// Unregister clients on the PropertyChanged event.
        /// </summary>
        /// <param name="handler">Delegate</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_PropertyChanged != null)
            {
                Delegate[] handlers = _PropertyChanged.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    Delegate handle = handlers[i];
                    // The comparison is by MethodInfo only. Handlers bound to the same method on
                    // other objects are removed too.
                    if (handle.Method == handler.Method)
                    {
                        PropertyChanged -=
                            (PropertyChangedEventHandler)handle;
                    }
                }
            }
        }


        #region Events

        protected void SetChanging(string name)
        {
            if (_PropertyChanging != null)
            {
                _PropertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }
        /// <summary>
        /// Register Clients on PropertyChanging Event
        /// </summary>
        /// <param name="handler">PropertyChangingEventHandler</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (_PropertyChanging == null)
            {
                PropertyChanging += handler;
                return;
            }
            UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_PropertyChanging != null)
            {
                Delegate[] handlers = _PropertyChanging.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    Delegate handle = handlers[i];
                    if (handle.Method == handler.Method)
                    {
                        PropertyChanging -=
                            (PropertyChangingEventHandler)handle;
                    }
                }
            }
        }

        #endregion

        #region Object Implementations and Interfaces
        /// <summary>
        /// The clone copies only the data members. It carries no event subscribers, selection or
        /// undo state, and its Anchor assignment fires no events because nothing is subscribed yet.
        /// </summary>
        public object Clone()
        {
            return new AnchorItem
            {
                Anchor = Anchor,
                Line = Line,
                Token = Token,
                Offset = Offset,

            };
        }
        /// <summary>
        /// Offset is deliberately left out, so items differing only by offset all count as empty.
        /// </summary>
        public bool IsEmpty()
        {
            if (Token != 0) return false;
            if (Line != 0) return false;
            if (!string.IsNullOrEmpty(Anchor)) return false;
            return true;
        }

        public bool IsPropertyChangingEventHandlerRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (_PropertyChanging != null)
            {
                Delegate[] delegates = _PropertyChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    // The match is by method name only, so an overload or a same-named method on
                    // another type also counts as registered.
                    if (((PropertyChangingEventHandler)delegates[i]).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (_PropertyChanged != null)
            {
                Delegate[] delegates = _PropertyChanged.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (((PropertyChangedEventHandler)delegates[i]).Method.Name ==
                        prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose only drops the anchor string. After disposal, Anchor is null, and Equals called
        /// on this item would throw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue) return;

            if (disposing)
            {
                // This leaves the event subscriptions in place.
                anchor = null;

            }

            disposedValue = true;

        }

        #endregion


        /// <summary>
        /// First user code opportunity for initialiing defaults for AnchorItem object.
        /// </summary>
        public AnchorItem()
        {
            // The empty anchor and the offset of -1 are the same "empty" state that Clear
            // produces.
            anchor = "";
            offset = -1;
            // The data contract serializer does not run constructors, so this default is missing
            // on deserialized objects until the OnDeserialized callback sets it.
            firePropertyChanged = true;
        }




      

        // Special name to indicate to the serializer when to raise the event
#pragma warning disable IDE1006 // Naming Styles
        [OnDeserialized]
        private void OnDeserializedRestoreNotification(StreamingContext context)
        {
            // The flag is restored here because deserialization bypasses the constructor and
            // leaves it false, which would otherwise silence Anchor notifications.
            firePropertyChanged = true;
        }
#pragma warning restore IDE1006 // Naming Styles
        #region GetItemIndex Event Hander

        /// <summary>
        /// Event Declaration for GetItemIndex.
        /// </summary>
        public event GetItemIndexHandler GetItemIndex;
        /// <summary>
        /// Property provides the invocation hook for the GetItemIndex Notification.
        /// </summary>
        public string ItemIndex
        {
            get
            {
                string retString;
                // Without a subscriber the index is an empty string, so the automation id reduces
                // to "btnRemoveAnchorItem".
                if (GetItemIndex != null)
                {
                    // With several subscribers, only the last handler's return value is used.
                    retString = GetItemIndex(this);
                }
                else
                {
                    retString = "";
                }
                return retString;
            }
        }
        /// <summary>
        /// Method registers the single requested pass through subscriber
        /// to the event delegate.
        /// </summary>
        /// <param name="handler">GetItemIndexHandler to be registered.</param>
        public void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (GetItemIndex == null)
            {
                GetItemIndex += handler;
                return;
            }
            UnregisterGetItemIndex(handler);
            GetItemIndex += handler;

        }
        /// <summary>
        /// Provides the method to unregister an object from the event delegate.
        /// </summary>
        /// <param name="handler">GetItemIndex handler to be removed from the
        /// notifier.</param>
        public void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (GetItemIndex != null)
            {
                Delegate[] delegates = GetItemIndex.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate handle = delegates[i];
                    if (handle.Method == handler.Method)
                    {
                        GetItemIndex -= (GetItemIndexHandler)handle;
                    }
                }
            }

        }
        #endregion
       

        #region HtmlViewable Additions
        public string BtnRemoveAnchorItemAutomationId
        {
            // The result is the item index followed by "btnRemoveAnchorItem"; for example, index
            // "3" gives "3btnRemoveAnchorItem".
            get { return "" + ItemIndex + "btnRemoveAnchorItem"; }
        }
        #endregion

        /// <summary>
        /// Implements the IEquatable Equals?. True if this
        /// item contains the same configuration as the argument.
        /// </summary>
        /// <param name="other">Item to compare against.</param>
        /// <returns>True if equalk -- False if not.</returns>
        public bool Equals(AnchorItem other)
        {
            // The comparison calls Equals on this item's Anchor, so it throws when that is null
            // (for example after Dispose), and it also throws when other is null. It is case- and
            // culture-sensitive ordinal equality.
            if (Anchor.Equals(other.Anchor))
            {
                int prop1 = Offset;
                if (prop1.Equals(other.Offset))
                {
                    prop1 = Token;
                    if (prop1.Equals(other.Token))
                    {
                        prop1 = Line;
                        if (prop1.Equals(other.Line))
                        {
                            // Offset is compared twice. The result is the same as comparing
                            // Anchor, Offset, Token and Line once each.
                            prop1 = Offset;
                            if (prop1.Equals(other.Offset))
                            {
                                return true;
                            }

                        }
                    }
                }
            }
            return false;
        }











    }
}
