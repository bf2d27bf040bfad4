/*
 * Holds a visibility value, an enabled flag and two observable string collections (AllGraphics and
 * PreCachedSelecteds) as an editable property object, reporting each change through the base
 * container's SetChanged. SetNotificationChanges forwards the PreCachedSelecteds collection's own
 * changing and changed events as notifications for that property, and Dispose detaches them again.
 * Clone and SetValue copy all four values into another instance. CompareTo reports 0 only when all
 * four values match.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;

using Editors;
using Editors.PropertyObjects;

using Kernel.Messages;
using Kernel;
using Kernel.Helpers;

using WPFHelpers.Collections;
using WPFHelpers.InterfacesWpf;

namespace Graphics.Objects.Properties
{
    public class GPropCachePreCachedList : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IPGVisibility
    {
        #region Fields

        private Visibility _Visibility;
        private bool _IsEnabled;

        private PHIObservableCollectionWpf<String> _AllGraphics;
        /// <summary>
        /// Only this field carries a DataMember name, so PreCachedSelecteds is serialized under
        /// that name.
        /// </summary>
        [DataMember(Name = "PreCachedSelecteds")]
        private PHIObservableCollectionWpf<String> _PreCachedSelecteds;

        #endregion

        #region Propeprties

        public Visibility Visibility
        {
            get
            {
                return _Visibility;
            }

            set
            {
                // The equality guard suppresses redundant notifications, so setting the current
                // value raises nothing.
                if (_Visibility == value)
                    return;

                _Visibility = value;

                SetChanged("Visibility");
            }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (_IsEnabled == value)
                    return;

                _IsEnabled = value;

                SetChanged("IsEnabled");
            }
        }

        public PHIObservableCollectionWpf<String> AllGraphics
        {
            get { return _AllGraphics; }
            set
            {
                // This compares references, so assigning a different collection raises a
                // notification even when the contents match. Handlers added by
                // SetNotificationChanges stay on the instance they were registered on.
                if (_AllGraphics != value)
                {
                    _AllGraphics = value;
                    SetChanged("AllGraphics");
                }
            }
        }

        public PHIObservableCollectionWpf<String> PreCachedSelecteds
        {
            get { return _PreCachedSelecteds; }
            set
            {
                if (_PreCachedSelecteds != value)
                {
                    _PreCachedSelecteds = value;
                    SetChanged("PreCachedSelecteds");
                }
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// A new instance starts collapsed, disabled by default, with two empty collections.
        /// </summary>
        public GPropCachePreCachedList()
        {

            _Visibility = Visibility.Collapsed;
            _AllGraphics = new PHIObservableCollectionWpf<string>();
            _PreCachedSelecteds = new PHIObservableCollectionWpf<string>();
            // The constructor body runs after the field initializer below, so the final value is
            // true even though the field is declared false.
            _IsCommonPropertyEqual = true;
        }
        #endregion
        #region set change notification
        /// <summary>
        /// Only PreCachedSelecteds is wired; edits inside AllGraphics raise no notification here.
        /// Passing false removes exactly the two handlers added by passing true.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            if (subscribed)
            {
                _PreCachedSelecteds.RegisterOnPropertyChanging(PropertyOnChanging);
                _PreCachedSelecteds.RegisterOnCollectionChanged(CollectionChanged);
            }
            else
            {
                _PreCachedSelecteds.UnregisterOnPropertyChanging(PropertyOnChanging);
                _PreCachedSelecteds.UnregisterOnCollectionChanged(CollectionChanged);
            }
        }

        /// <summary>
        /// Any pending change inside the collection is reported as the whole PreCachedSelecteds
        /// property changing, paired with the changed call below.
        /// </summary>
        void PropertyOnChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("PreCachedSelecteds");
        }

        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("PreCachedSelecteds");
        }
        #endregion

        #region Clone

        public virtual object Clone()
        {
            // CreateInstance on GetType() makes a derived instance clone to its own type; it
            // requires a public parameterless constructor, and only the four values set below are
            // carried over. The setters raise change notifications on the new object.
            object newP = Activator.CreateInstance(GetType());
            ((GPropCachePreCachedList)newP).Visibility = Visibility;
            ((GPropCachePreCachedList)newP).IsEnabled = IsEnabled;
            ((GPropCachePreCachedList)newP).AllGraphics.SetCollection(AllGraphics);
            ((GPropCachePreCachedList)newP).PreCachedSelecteds.SetCollection(PreCachedSelecteds);
            return newP;

        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// This is an equality test, not an ordering: it returns 0 or 1, never a negative value. A
        /// null or foreign object fails the pattern match and yields 1. The collections are
        /// compared with their own Equals.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (!(obj is GPropCachePreCachedList n))
            {
                return 1;
            }

            if (!n.AllGraphics.Equals(AllGraphics))
            {
                return 1;
            }
            if (n.IsEnabled.CompareTo(IsEnabled) != 0)
                return 1;
            if (n.Visibility.CompareTo(Visibility) != 0)
                return 1;
            if (!n.PreCachedSelecteds.Equals(PreCachedSelecteds))
            {
                return 1;
            }
            return 0;
        }
        #endregion
        #region IGraphicProperty Members
        /// <summary>
        /// propertyName is ignored and all four values are copied together. A null or differently
        /// typed newValue leaves this instance unchanged.
        /// </summary>
        public void SetValue(Object newValue, String propertyName)
        {
            GPropCachePreCachedList p = newValue as GPropCachePreCachedList;
            if (null != p)
            {
                Visibility = p.Visibility;
                IsEnabled = p.IsEnabled;
                // The source collections are cloned first, and the clones are passed to
                // SetCollection on this instance's existing collections.
                AllGraphics.SetCollection((p.AllGraphics.Clone() as PHIObservableCollectionWpf<String>));
                PreCachedSelecteds.SetCollection((p.PreCachedSelecteds.Clone() as PHIObservableCollectionWpf<String>));
            }
        }

        #endregion

        #region Common Property members

        private bool _IsCommonPropertyEqual = false;
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return _IsCommonPropertyEqual;
            }

            set
            {
                if (_IsCommonPropertyEqual != value)
                {
                    _IsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        private bool _IsSampleProperty;
        [Browsable(false)]
        public bool IsSampleProperty
        {
            get
            {
                return _IsSampleProperty;
            }

            set
            {
                // Unlike the other setters, this one raises no change notification.
                if (_IsSampleProperty != value)
                    _IsSampleProperty = value;
            }
        }

        public bool HasError
        {
            get
            {
                // This is constantly false, and Validate below always returns true without adding
                // to errors.
                return false;
            }
        }

        public void CloneValidationEvents(object oTargetObject)
        {

        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "",string objectName="",string fileName="",string filePath="")
        {
            return true;
        }

        #endregion

        #region Dispose
        bool disposed = false;
        /// <summary>
        /// The disposed flag makes repeated calls return at once. base.Dispose runs whether or not
        /// disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // If disposing equals true, dispose all managed 
            // and unmanaged resources. 
            if (disposing)
            {
                if (_PreCachedSelecteds != null)
                {
                    // The handlers are removed before Clear, so clearing does not raise SetChanged
                    // during teardown. Afterwards both collection properties return null.
                    _PreCachedSelecteds.UnregisterOnPropertyChanging(PropertyOnChanging);
                    _PreCachedSelecteds.UnregisterOnCollectionChanged(CollectionChanged);
                    _PreCachedSelecteds.Clear();
                    _PreCachedSelecteds = null;
                }

                if (_AllGraphics != null)
                {
                    _AllGraphics.Clear();
                    _AllGraphics = null;
                }
            }

            base.Dispose(disposing);
            disposed = true;
        }
        #endregion

    }


}
