/*
 * Holds six OPC UA subscription and monitoring settings with serializable defaults, and notifies
 * listeners around each change. Every setter ignores a value equal to the current one. Otherwise
 * it raises PropertyChanging, writes the field, then raises PropertyChanged. The two event backing
 * delegates are updated with a lock-free compare-and-swap loop. The Register methods first strip
 * any subscriber that has the same target method, so registering a handler again leaves a single
 * copy. Clone copies the values into a fresh instance without its subscribers.
 */
using Kernel.Logic;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Threading;

namespace OPCUAClientEditor.Objects.Properties
{
    /// <summary>
    /// The contract and member names are fixed by these attributes, so renaming C# members keeps
    /// the serialized form unchanged. DataContractSerializer does not run field initializers, so a
    /// member missing from the input deserializes as 0 or false rather than the defaults below.
    /// </summary>
    [DataContract(Name = "OPCUASubscriptionProperty", Namespace = "OPCUAClientEditor.Objects.Properties")]
    public class OPCUASubscriptionProperties : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Property

        /// <summary>The publishing interval.</summary>
        [DataMember(Name = "PublishingInterval")]
        int publishingInterval = 1000;

        /// <summary>The maximum notifications per publish.</summary>
        [DataMember(Name = "MaxNotificationPerPublish")]
        uint maxNotificationPerPublish = 1000;

        /// <summary>The priority.</summary>
        [DataMember(Name = "Priority")]
        byte priority = 0;

        /// <summary>The sampling interval.</summary>
        [DataMember(Name = "SamplingInterval")]
        int samplingInterval = 500;

        /// <summary>Size of the queue.</summary>
        [DataMember(Name = "QueueSize")]
        uint queueSize = 1;

        /// <summary>True to discard oldest.</summary>
        [DataMember(Name = "DiscardOldest")]
        bool discardOldest = false;

        #endregion

        #region Constructor

        /// <summary>Default constructor.</summary>
        public OPCUASubscriptionProperties()
        {

        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the publishing interval.</summary>
        public int PublishingInterval
        {
            get { return publishingInterval; }
            set
            {
                // Returning early on equal values means listeners see events only for real
                // changes.
                if (publishingInterval == value)
                    return;

                // Changing is raised while the field still holds the old value, so handlers can
                // read it before the write; Changed follows the write.
                SetChanging("PublishingInterval");
                publishingInterval = value;
                SetChanged("PublishingInterval");
            }
        }

        /// <summary>Gets or sets the maximum notification per publish.</summary>
        public uint MaxNotificationPerPublish
        {
            get { return maxNotificationPerPublish; }
            set
            {
                if (maxNotificationPerPublish == value)
                    return;

                SetChanging("MaxNotificationPerPublish");
                maxNotificationPerPublish = value;
                SetChanged("MaxNotificationPerPublish");
            }
        }

        /// <summary>Gets or sets the priority.</summary>
        public byte Priority
        {
            get { return priority; }
            set
            {
                if (priority == value)
                    return;

                SetChanging("Priority");
                priority = value;
                SetChanged("Priority");
            }
        }

        /// <summary>Gets or sets the sampling interval.</summary>
        public int SamplingInterval
        {
            get { return samplingInterval; }
            set
            {
                if (SamplingInterval == value)
                    return;

                SetChanging("SamplingInterval");
                samplingInterval = value;
                SetChanged("SamplingInterval");
            }
        }

        /// <summary>Gets or sets the size of the queue.</summary>
        public uint QueueSize
        {
            get { return queueSize; }
            set
            {
                if (queueSize == value)
                    return;

                SetChanging("QueueSize");
                queueSize = value;
                SetChanged("QueueSize");
            }
        }

        /// <summary>Gets or sets a value indicating whether the discard oldest.</summary>
        public bool DiscardOldest
        {
            get { return discardOldest; }
            set
            {
                if (discardOldest == value)
                    return;

                SetChanging("DiscardOldest");
                discardOldest = value;
                SetChanged("DiscardOldest");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>Clones this object.</summary>
        public OPCUASubscriptionProperties Clone()
        {
            // The initializer goes through the setters, but the new object has no subscribers yet,
            // so no events fire. Handlers on this instance are not carried over.
            return new OPCUASubscriptionProperties()
            {
                PublishingInterval = this.PublishingInterval,
                MaxNotificationPerPublish = this.maxNotificationPerPublish,
                Priority = this.priority,
                SamplingInterval = this.samplingInterval,
                QueueSize = this.queueSize,
                DiscardOldest = this.discardOldest
            };
        }

        #endregion


        #region PropertyChanged

        /// <summary>
        /// Null while nothing is subscribed; SetChanged and the Unregister method test for this.
        /// </summary>
        PropertyChangedEventHandler? propertyChanged;
        /// <summary>Defines add and remove for the changed event.</summary>
        public event PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler prev, curr;
                // Delegates are immutable, so Combine builds a new list from a snapshot.
                // CompareExchange stores it only if the field still equals that snapshot; if
                // another thread changed it in between, the loop retries with the newer value and
                // no subscription is lost.
                do
                {
                    prev = propertyChanged!;
                    curr = (PropertyChangedEventHandler)Delegate.Combine(prev, value!);
                } while (Interlocked.CompareExchange(ref propertyChanged, curr, prev) != prev);
            }
            remove
            {
                PropertyChangedEventHandler prev, curr;
                do
                {
                    // Delegate.Remove drops the last matching entry and yields null when the list
                    // becomes empty, which returns the field to its no-subscriber state.
                    prev = propertyChanged!;
                    curr = (PropertyChangedEventHandler)Delegate.Remove(prev, value!);
                } while (Interlocked.CompareExchange(ref propertyChanged, curr, prev) != prev);
            }
        }

        /// <summary>Handles firing on a change to the event.</summary>
        public void SetChanged(string name)
        {
            // Public, so outside code can also raise a change notification for any name without
            // changing a value.
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Registers the given handler.</summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true, no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication)
                return;

            // Removing first keeps a handler from piling up. For example, registering the same
            // handler twice still leaves one entry, so it runs once per change.
            if (propertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        /// <summary>Unregisters the given handler.</summary>
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged == null)
                return;

            // GetInvocationList returns a snapshot array, so removing entries from the event
            // inside the loop does not disturb the iteration.
            var methods = propertyChanged.GetInvocationList();
            for (int i = 0; i < methods.Length; i++)
            {
                var method = methods[i];
                // Entries are matched on Method only, not on Target, so a handler bound to a
                // different object but using the same method is removed as well.
                if (method.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)method;
            }
        }

        #endregion

        #region PropertyChanging

        PropertyChangingEventHandler? propertyChanging;
        /// <summary>Defines add and remove for the changing event.</summary>
        public event PropertyChangingEventHandler? PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler prev, curr;
                do
                {
                    // Same retry loop as for PropertyChanged, applied to the changing delegate.
                    prev = propertyChanging!;
                    curr = (PropertyChangingEventHandler)Delegate.Combine(prev, value!);
                } while (Interlocked.CompareExchange(ref propertyChanging, curr, prev) != prev);
            }
            remove
            {
                PropertyChangingEventHandler prev, curr;
                do
                {
                    prev = propertyChanging!;
                    curr = (PropertyChangingEventHandler)Delegate.Remove(prev, value!);
                } while (Interlocked.CompareExchange(ref propertyChanging, curr, prev) != prev);
            }
        }

        /// <summary>Handles changing the event.</summary>
        public void SetChanging(string name)
        {
            // Called by each setter before the field is written.
            if (propertyChanging != null)
                propertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>Registers the given handler.</summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Mirrors RegisterOnPropertyChanged. During validation no handler is attached, and an
            // existing handler with the same method is removed before adding.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (propertyChanging != null)
                UnregisterOnPropertyChanging(handler);

            PropertyChanging += handler;
        }

        /// <summary>Unregisters the given handler.</summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging == null)
                return;

            // Snapshot iteration with the same method-only match as UnregisterOnPropertyChanged.
            var methods = propertyChanging.GetInvocationList();
            for (int i = 0; i < methods.Length; i++)
            {
                var method = methods[i];
                if (method.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)method;
            }
        }

        #endregion
    }
}
