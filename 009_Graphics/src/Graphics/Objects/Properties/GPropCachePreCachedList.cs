/*
 * A property container for graphic objects that holds a visibility state, an enabled flag and two
 * string collections: one of all graphics and one of pre-cached selections. Each setter ignores an
 * equal value and otherwise raises a change notification through SetChanged. Edits to the
 * pre-cached collection are relayed as notifications on this object only after
 * SetNotificationChanges(true) has been called. Those handlers are removed by
 * SetNotificationChanges(false) or by Dispose. Clone and SetValue copy all four values between
 * instances, while CompareTo reports only equal (0) or different (1).
 */
using Editors;
using Graphics.Helpers;
using Graphics.Pipes.Branches;
using Graphics.ViewObject;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using Kernel.Helpers;
using WPFHelpers.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Graphics.Objects.Design;
using WPFHelpers.InterfacesWpf;

namespace Graphics.Objects.Properties
{
    public class GPropCachePreCachedList : AbstractPropertyContainer, System.ICloneable, System.IComparable, IGraphicProperty,
        ICommonProperty, IPGVisibility

    {
        /// <summary>
        /// Starts as Collapsed, so the property stays hidden until a caller sets another value.
        /// </summary>
        private Visibility _Visibility = Visibility.Collapsed;
        public Visibility Visibility
        {
            get { return _Visibility; }
            set 
            {
                if (_Visibility == value)
                    return;
                _Visibility = value;
                SetChanged("Visibility");
            }
        }

        private bool _IsEnabled;

        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (_IsEnabled == value)
                    return;
                _IsEnabled = value;
                SetChanged("IsEnabled");
            }
        }
        private PHIObservableCollectionWpf<string> _AllGraphics = new PHIObservableCollectionWpf<string>();
        public PHIObservableCollectionWpf<string> AllGraphics
        {
            get => _AllGraphics;
            set
            {
                // This compares references, so assigning a different collection with the same
                // contents still raises a notification.
                if (_AllGraphics != value)
                {
                    _AllGraphics = value;
                    SetChanged("AllGraphics");
                }
            }
        }
        /// <summary>
        /// Of the two collections, only this one carries a DataMember attribute here.
        /// </summary>
        [DataMember(Name = "PreCachedSelecteds")]
        private PHIObservableCollectionWpf<string> _PreCachedSelecteds = new PHIObservableCollectionWpf<string>();
        public PHIObservableCollectionWpf<string> PreCachedSelecteds
        {
            get => _PreCachedSelecteds;
            set
            {
                if (_PreCachedSelecteds != value)
                {
                    _PreCachedSelecteds = value;
                    SetChanged("PreCachedSelecteds");
                }
            }
        }

        /// <summary>
        /// Pass true to start relaying changes to the pre-cached collection and false to stop. The
        /// same two handler methods are used in both branches, so the false branch removes exactly
        /// what the true branch added.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            if (subscribed)
            {
                _PreCachedSelecteds.RegisterOnPropertyChanging(PCSChangingCollection);
                _PreCachedSelecteds.RegisterOnCollectionChanged(PCSChangedCollection);
            }
            else
            {
                _PreCachedSelecteds.UnregisterOnPropertyChanging(PCSChangingCollection);
                _PreCachedSelecteds.UnregisterOnCollectionChanged(PCSChangedCollection);
            }
        }
        /// <summary>
        /// Turns any change to the collection into a property-level notification under the name
        /// "PreCachedSelecteds", so listeners on this object see edits to the list as a change to
        /// the property.
        /// </summary>
        private void PCSChangingCollection(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("PreCachedSelecteds");
        }
        private void PCSChangedCollection(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("PreCachedSelecteds");
        }

        public virtual object Clone()
        {
            // Creating the runtime type lets a subclass clone as its own type, which requires that
            // type to have a public parameterless constructor.
            GPropCachePreCachedList oGP = (GPropCachePreCachedList)System.Activator.CreateInstance(base.GetType());
            oGP.Visibility = this.Visibility;
            oGP.IsEnabled = this.IsEnabled;
            // SetCollection fills the new instance's existing collections rather than assigning
            // this instance's references.
            oGP.AllGraphics.SetCollection( this.AllGraphics);
            oGP.PreCachedSelecteds.SetCollection(this.PreCachedSelecteds);
            return oGP;
        }
        /// <summary>
        /// Only 0 or 1 is returned, never a negative value, so the result tells equality and is not
        /// a sort order.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            GPropCachePreCachedList oGP = obj as GPropCachePreCachedList;
            if (oGP == null)
                return 1;
            bool oTemp = oGP.IsEnabled;
            System.Windows.Visibility oV = oGP.Visibility;
            // For example, if this instance is Visible and the other is Collapsed, the nested
            // checks stop here and 1 is returned.
            if (oV.CompareTo(this.Visibility) == 0)
            {
                if (oTemp.CompareTo(this.IsEnabled) == 0)
                {
                    // The cast does not change which Equals runs: the call still dispatches to the
                    // collection type's own Equals override.
                    if (((Object)oGP.PreCachedSelecteds).Equals(this.PreCachedSelecteds))
                    {
                        if (((Object)oGP.AllGraphics).Equals(this.AllGraphics))
                            return 0;
                    }
                }
            }
            return 1;
        }
        public void SetValue(object newValue, String propertyName)
        {
            // A null argument or one of another type leaves this instance unchanged.
            GPropCachePreCachedList oSource = newValue as GPropCachePreCachedList;
            if (oSource == null)
                return;
            this.Visibility = oSource.Visibility;
            this.IsEnabled = oSource.IsEnabled;
            // The new contents come from clones of the source collections, so this instance does
            // not take over the source's collection objects.
            AllGraphics.SetCollection(oSource.AllGraphics.Clone() as PHIObservableCollectionWpf<string>);
            this.PreCachedSelecteds.SetCollection((oSource.PreCachedSelecteds).Clone() as PHIObservableCollectionWpf<string>);
        }
        /// <summary>
        /// Excluded from serialization, so after deserialization the value comes from field
        /// initialisation, if that runs, not from the saved data.
        /// </summary>
        [field: NonSerialized]
        bool _IsCommonPropertyEqual = true;
        [System.ComponentModel.Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return _IsCommonPropertyEqual;
            }
            set
            {
                if (_IsCommonPropertyEqual == value)
                    return;
                _IsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        [field: NonSerialized]
        bool _IsSampleProperty = false;
        [System.ComponentModel.Browsable(false)]
        public bool IsSampleProperty
        {
            get
            {
                return _IsSampleProperty;
            }
            // Unlike the other setters, this one never raises a change notification.
            set
            {
                _IsSampleProperty = value;
            }
        }

        /// <summary>
        /// This property has no validation: it never reports an error, and Validate always accepts.
        /// </summary>
        public bool HasError { get { return false; } }
        public void CloneValidationEvents(object oTargetObject) { }
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
        /// <summary>
        /// Guards Dispose so that a second call does nothing.
        /// </summary>
        private bool disposedValue;

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handlers are removed before Clear, so clearing does not send change
                    // notifications back into this object. After disposal both collection
                    // properties return null.
                    if (_PreCachedSelecteds != null)
                    {
                        _PreCachedSelecteds.UnregisterOnPropertyChanging(PCSChangingCollection);
                        _PreCachedSelecteds.UnregisterOnCollectionChanged(PCSChangedCollection);
                        _PreCachedSelecteds.Clear();
                        _PreCachedSelecteds = null;
                    }
                    if (_AllGraphics != null)
                    {
                        _AllGraphics.Clear();
                        _AllGraphics = null;
                    }
                }
                // The base class is disposed whether or not managed cleanup ran.
                base.Dispose(disposing);
                disposedValue = true;
            }
        }
}
}
