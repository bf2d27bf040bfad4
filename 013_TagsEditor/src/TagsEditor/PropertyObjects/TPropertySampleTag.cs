/*
 * Holds the shared state for editing a set of selected tag properties. This includes the selected
 * items and name-keyed maps of property descriptors, reflection PropertyInfo objects, boolean
 * flags and change notifiers. It also keeps two name-keyed dictionaries of property wrappers. The
 * begin and end change events use lock-free add/remove accessors, and the Register methods swap
 * out any earlier handler bound to the same method before subscribing. ClearHelpers tears down the
 * metadata, handlers, undo history and wrappers, unhooking and disposing each wrapper, and Clear
 * also empties the selection and flag maps. Compound undo steps are passed straight to the undo
 * history.
 */
namespace TagsEditor.PropertyObjects
{
    #region Using directives

    using Kernel;
    using Kernel.Helpers;
    using Kernel.Tag;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using Editors.PropertyObjects;
    using System.Collections.Concurrent;
    using TagsEditor.Controls.TagsList;
    using System.Windows;
    using Editors;
    using System.Windows.Input;
    using Memento;

    #endregion

    [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GViewSelectedItems")]
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region properties

        /// <summary>
        /// Backing delegate for BeginPropertiesChangedEvent. ClearChangedHandlers assigns it
        /// directly, skipping the accessors.
        /// </summary>
        private BeginPropertiesChangedHandler beginChangedHandler;

        public event BeginPropertiesChangedHandler BeginPropertiesChangedEvent
        {
            add
            {
                BeginPropertiesChangedHandler _ = null;
                BeginPropertiesChangedHandler trackPurpose = beginChangedHandler;

                // Lock-free update: read the current delegate, build the combined one, and publish
                // it with CompareExchange only if the field still holds what was read. If another
                // thread subscribed in between, CompareExchange returns that newer delegate, which
                // differs from the snapshot, so the loop combines again on top of it and no
                // subscription is lost.
                do
                {
                    _ = trackPurpose;
                    BeginPropertiesChangedHandler BeginPropertiesChanges = (BeginPropertiesChangedHandler)System.Delegate.Combine(_, value);
                    trackPurpose = System.Threading.Interlocked.CompareExchange(ref beginChangedHandler, BeginPropertiesChanges, _);

                } while (trackPurpose != _);
            }

            remove
            {
                BeginPropertiesChangedHandler _ = null;
                BeginPropertiesChangedHandler trackPurpose = beginChangedHandler;

                do
                {
                    _ = trackPurpose;
                    // Delegate.Remove drops the last matching occurrence of value and returns the
                    // list unchanged if value is absent, so removing an unknown handler is
                    // harmless.
                    BeginPropertiesChangedHandler BeginPropertiesChangesRemove = (BeginPropertiesChangedHandler)System.Delegate.Remove(_, value);
                    trackPurpose = System.Threading.Interlocked.CompareExchange(ref beginChangedHandler, BeginPropertiesChangesRemove, _);

                } while (trackPurpose != _);
            }
        }

        /// <summary>
        /// Backing delegate for EndPropertiesChangedEvent, updated with the same compare-and-swap
        /// pattern as the begin event.
        /// </summary>
        private EndPropertiesChangedHandler endChangedHandler;

        public event EndPropertiesChangedHandler EndPropertiesChangedEvent
        {
            add
            {
                EndPropertiesChangedHandler _ = null;
                EndPropertiesChangedHandler trackPurpose = endChangedHandler;

                do
                {
                    _ = trackPurpose;
                    EndPropertiesChangedHandler EndPropertiesChanges = (EndPropertiesChangedHandler)System.Delegate.Combine(_, value);
                    trackPurpose = System.Threading.Interlocked.CompareExchange(ref endChangedHandler, EndPropertiesChanges, _);

                } while (trackPurpose != _);
            }

            remove
            {
                EndPropertiesChangedHandler _ = null;
                EndPropertiesChangedHandler trackPurpose = endChangedHandler;

                do
                {
                    _ = trackPurpose;
                    EndPropertiesChangedHandler EndPropertiesChangesRemove = (EndPropertiesChangedHandler)System.Delegate.Remove(_, value);
                    trackPurpose = System.Threading.Interlocked.CompareExchange(ref endChangedHandler, EndPropertiesChangesRemove, _);

                } while (trackPurpose != _);
            }
        }

        /// <summary>
        /// Keeps at most one subscription per handler method. Every existing invocation whose
        /// Method equals handler.Method is removed, even when its target instance differs, before
        /// handler is added. For example, if instance A's OnBegin is subscribed and B's OnBegin is
        /// registered, A's is dropped and only B's remains.
        /// </summary>
        public void RegisterBeginPropertiesChanged(BeginPropertiesChangedHandler handler)
        {
            if (beginChangedHandler != null)
            {
                // The invocation list is a snapshot array, so unsubscribing through the event
                // inside the loop does not disturb the iteration.
                System.Delegate[] getEventInvocations = beginChangedHandler.GetInvocationList();

                for (int i = 0; i < getEventInvocations.Length; i++)
                {
                    System.Delegate getDelegate = getEventInvocations[i];
                    if (getDelegate.Method == handler.Method)
                    {
                        BeginPropertiesChangedEvent -= (BeginPropertiesChangedHandler)getDelegate;
                    }
                }
            }

            BeginPropertiesChangedEvent += handler;
        }

        /// <summary>
        /// Same replace-then-subscribe rule as RegisterBeginPropertiesChanged, applied to the end
        /// event.
        /// </summary>
        public void RegisterEndPropertiesChanged(EndPropertiesChangedHandler handler)
        {
            if (endChangedHandler != null)
            {
                System.Delegate[] getEventInvocations = endChangedHandler.GetInvocationList();

                for (int i = 0; i < getEventInvocations.Length; i++)
                {
                    System.Delegate getDelegate = getEventInvocations[i];
                    if (getDelegate.Method == handler.Method)
                    {
                        EndPropertiesChangedEvent -= (EndPropertiesChangedHandler)getDelegate;
                    }
                }
            }

            EndPropertiesChangedEvent += handler;
        }

        /// <summary>
        /// Drops all subscribers of both events at once. ClearHelpers calls it.
        /// </summary>
        private void ClearChangedHandlers()
        {
            beginChangedHandler = null;
            endChangedHandler = null;
        }

        /// <summary>
        /// Passes through to the undo history's compound-step methods. EndCompoundDo below is the
        /// matching call.
        /// </summary>
        public void BeginCompoundDo()
        {
            undoHistory.BeginCompoundDo();
        }

        public void EndCompoundDo()
        {
            undoHistory.EndCompoundDo();
        }

        /// <summary>
        /// Backing list returned by SelectedItems. The same instance is handed out, so callers that
        /// edit it change this object's state.
        /// </summary>
        private ObservableCollection<TProperty> Properties;

        public ObservableCollection<TProperty> SelectedItems
        {
            get
            {
                return Properties;
            }
        }

        /// <summary>
        /// Two-level map keyed by property name, then by an object, and exposed as
        /// ObjectProperties.
        /// </summary>
        private Dictionary<string, Dictionary<object, PropertyDescriptor>> subPropertyDescriptors;

        public Dictionary<string, Dictionary<object, PropertyDescriptor>> ObjectProperties
        {
            get
            {
                return subPropertyDescriptors;
            }
        }

        private Dictionary<string, bool?> FlagStates;

        public Dictionary<string, bool?> EqualsProp
        {
            get
            {
                return FlagStates;
            }
        }

        /// <summary>
        /// Same two-level shape as subPropertyDescriptors but holding reflection PropertyInfo
        /// objects, and exposed as SubProperties.
        /// </summary>
        private Dictionary<string, Dictionary<object, PropertyInfo>> propertyInfosByName;

        public Dictionary<string, Dictionary<object, PropertyInfo>> SubProperties
        {
            get
            {
                return propertyInfosByName;
            }
        }

        private Dictionary<string, bool?> ExtraFlagStates;

        public Dictionary<string, bool?> EqualsSubProp
        {
            get
            {
                return ExtraFlagStates;
            }
        }

        /// <summary>
        /// Empties the selection, runs ClearHelpers, then clears both flag maps.
        /// </summary>
        public void Clear()
        {
            Properties.Clear();
            ClearHelpers();
            FlagStates.Clear();
            ExtraFlagStates.Clear();
        }

        private Dictionary<string, INotifyPropertyChanged> ChangeNotifiers;
        private Dictionary<string, INotifyPropertyChanged> PropertyNotifiers;
        private Dictionary<string, INotifyPropertyChanged> SubPropertyNotifiers;

        //this function clear all metadata information
        public void ClearHelpers()
        {
            subPropertyDescriptors.Clear();
            ChangeNotifiers.Clear();
            propertyInfosByName.Clear();
            PropertyNotifiers.Clear();
            ClearChangedHandlers();
            commonTagProperties.Clear();
            undoHistory.Clear();

            // Entries are taken from the front and removed one by one instead of enumerated with
            // foreach, because removing from a Dictionary during enumeration throws. Each wrapper
            // that is an ICommonTagProperty is detached from this object's changing and changed
            // handlers, and each one that is IDisposable is disposed, before its entry is removed.
            while (primaryProperties.Count > 0)
            {
                KeyValuePair<string, object> getResult = primaryProperties.ElementAt(0);

                if (getResult.Value is ICommonTagProperty getIsGood)
                {
                    // A new delegate built from the same instance method and target compares equal
                    // to the one originally registered, which is what lets it identify that
                    // subscription.
                    getIsGood.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnItemPropertyChanging));
                    getIsGood.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnItemPropertyChanged));
                }

                if (getResult.Value is IDisposable getReady)
                {
                    getReady.Dispose();
                }

                primaryProperties.Remove(getResult.Key);
            }

            // Same detach, dispose and remove sequence as the primary dictionary, applied to the
            // secondary wrappers.
            while (secondaryProperties.Count > 0)
            {
                KeyValuePair<string, object> key = secondaryProperties.ElementAt(0);

                if (key.Value is ICommonTagProperty getIsGood)
                {
                    getIsGood.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnItemPropertyChanging));
                    getIsGood.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnItemPropertyChanged));
                }

                if (key.Value is IDisposable getReady)
                {
                    getReady.Dispose();
                }

                secondaryProperties.Remove(key.Key);
            }

            primaryProperties.Clear();
            secondaryProperties.Clear();
            // Resets the cached last value so nothing carries over to the next selection.
            lastValue = null;
        }

        #endregion
        #region fields

        private Dictionary<string, ICommonTagProperty> commonTagProperties;
        /// <summary>
        /// Undo history whose entries are dictionaries of name to ICommonTagProperty, and the same
        /// type as commonTagProperties. ClearHelpers clears it.
        /// </summary>
        private UndoRedoHistory<Dictionary<string, ICommonTagProperty>> undoHistory;
        private bool isUpdating;
        protected AbstractVector m_oTagArray;

        #endregion

        #region methods, set get functions

        /// <summary>
        /// Exposes the underlying vector and is hidden from the property grid by Browsable(false).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override object TagObject
        {
            get
            {
                return m_oTagArray;
            }
        }

        private bool isApplyingValue = false;

        private Dictionary<string, object> primaryProperties;
        private Dictionary<string, object> secondaryProperties;
        private object lastValue;

        [System.ComponentModel.Browsable(false)]
        private ITag TagItem
        {
            get
            {
                TagItemAllocator allocator = new();
                return allocator.alloc(m_oTagArray.getSample().StringType) as ITag;
            }
        }
        #endregion

        #region events

        /// <summary>
        /// Subscribes handler on each item in the selection at the time of the call. Items added to
        /// SelectedItems afterwards are not subscribed.
        /// </summary>
        public void RegisterItemsChanged(PropertyChangedEventHandler handler)
        {
            foreach (var getItem in Properties)
            {
                getItem.RegisterOnPropertyChanged(handler);
            }
        }

        /// <summary>
        /// Same as RegisterItemsChanged, but for the changing notification, and covers only the
        /// items present when it is called.
        /// </summary>
        public void RegisterItemsChanging(PropertyChangingEventHandler handler)
        {
            foreach (var getItem in Properties)
            {
                getItem.RegisterOnPropertyChanging(handler);
            }
        }

        #endregion

        private Dictionary<string, object> ExtraValues;
        internal static TPropertySampleTag Instance4;
    }
}
