using System;
using System.Collections.Generic;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// The members the pieces of TagProperty use and none declares. The pieces name the same
    /// state under two sets of names (TagProperty.cs, TagProperty.SetValue.cs); here the names of
    /// TagProperty.SetValue.cs are bound to the fields of TagProperty.cs, so a value set under one
    /// name is read under the others.
    /// </summary>
    public partial class TagProperty
    {
        public delegate EngineInfo GetEngineName();

        private const int _defaultValueInt = 0;
        private const string _defaultValueString = "";
        private const double _defaultValueReal = 0.0;
        private const bool _defaultValueBool = false;
        private static readonly DateTime _defaultValueDate = DateTime.MinValue;

        // Set once the property is disposed.
        private bool _disposed;

        // True when the last write changed the value and reached the owner tag; false when the
        // value was unchanged.
        private bool _valueChanged;

        // True while a driver write (ValueComm) runs.
        private bool _updateQuality;

        // NeedsSync.
        private bool _needsSync;

        // FromViewerId: the viewer that made the last write.
        private string _clientId;

        private object _previousValue
        {
            get { return _value; }
            set { _value = value; }
        }

        private byte _thisTagKey
        {
            get { return _propIndex; }
        }

        private object _tagKey
        {
            get { return _tag; }
        }

        /// <summary>
        /// The CanChanging handlers: asked before a write; false refuses it.
        /// </summary>
        public CanChangingHandler CanSetValueCallBack
        {
            get { return _canChanging; }
        }

        /// <summary>
        /// The Changing handlers: called with the new value before it is stored; false refuses it.
        /// </summary>
        public PropertyChangingHandler ValueSetCallBack
        {
            get { return _propertyChanging; }
        }

        /// <summary>
        /// After a stored change: the owner tag updates quality, timestamp, alarms and retentive
        /// state, and the change goes to the log book when it is configured to.
        /// </summary>
        private void RaiseValueChanged()
        {
            NotifyOwnerTag();
            Write2Logbook();
        }

        /// <summary>
        /// Marks the property for the clients that subscribed to it.
        /// </summary>
        private void NotifyClients()
        {
            if (HasEventsSubscribedByClients())
                NeedsSync = true;
        }

        private void SendToRedundant()
        {
            CheckAbstractTag();
        }

        /// <summary>
        /// A driver wrote the value it already had: the owner's quality and timestamp are
        /// refreshed all the same.
        /// </summary>
        private void RefreshOwnerQualityTimestamp()
        {
            UpdateOwnerQualityTimestamp(Tag as AbstractTag);
        }
    }
}
