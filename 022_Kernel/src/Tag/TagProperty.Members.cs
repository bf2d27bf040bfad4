using System;
using System.Collections.Generic;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// The members the pieces of TagProperty use and none declares. The pieces name the same
    /// state under three sets of names (TagProperty.cs, the scrambled names, TagProperty.4.cs);
    /// here the other names are bound to the fields of TagProperty.cs, so a value set under one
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

        // Handlers of the Changing and CanChanging events and of GetEngineNameEvent.
        private PropertyChangingHandler VryQyMHdUN;
        private CanChangingHandler YpbQ44cCOW;
        private static GetEngineName c3hQzKXwP5;

        // Set once the property is disposed.
        private bool YCDJaS1b77;

        // True when the last write changed the value and reached the owner tag; false when the
        // value was unchanged.
        private bool f4mQsUtNpO;

        // True while a driver write (ValueComm) runs.
        private bool BYKQMelRj8;

        // NeedsSync.
        private bool thLQnXltCC;

        // FromViewerId: the viewer that made the last write.
        private string o2jQb4Fs04;

        private object JUTQP7v8cG
        {
            get { return _value; }
            set { _value = value; }
        }

        private object _previousValue
        {
            get { return _value; }
            set { _value = value; }
        }

        private EnumTagType gXNQ7iRs4R
        {
            get { return _type; }
            set { _type = value; }
        }

        private List<IEvent> ap7QcuaJFi
        {
            get { return _events; }
            set { _events = value; }
        }

        private byte TFEQkCiAbg
        {
            get { return _propIndex; }
            set { _propIndex = value; }
        }

        private byte _thisTagKey
        {
            get { return _propIndex; }
        }

        private object yT9QoHqS1O
        {
            get { return _tag; }
            set { _tag = value; }
        }

        private object _tagKey
        {
            get { return _tag; }
        }

        private EngineInfo Q2bJtGDDVf
        {
            get { return _engineInfo; }
            set { _engineInfo = value; }
        }

        private string _clientId
        {
            get { return o2jQb4Fs04; }
            set { o2jQb4Fs04 = value; }
        }

        private bool _valueChanged
        {
            get { return f4mQsUtNpO; }
            set { f4mQsUtNpO = value; }
        }

        /// <summary>
        /// The CanChanging handlers: asked before a write; false refuses it.
        /// </summary>
        public CanChangingHandler CanSetValueCallBack
        {
            get { return YpbQ44cCOW; }
        }

        /// <summary>
        /// The Changing handlers: called with the new value before it is stored; false refuses it.
        /// </summary>
        public PropertyChangingHandler ValueSetCallBack
        {
            get { return VryQyMHdUN; }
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
        private void jPlQBHRKyF()
        {
            UpdateOwnerQualityTimestamp(Tag as AbstractTag);
        }
    }
}
