using System;
using System.Collections.Generic;
using System.Threading;
using Kernel.Engine;
using ServiceCommonTypes.Tags;
using System.Linq;
using Google.Protobuf;
using System.Runtime.Serialization;

namespace Kernel.Tag
{
	/// <summary>
	/// Property can contain bool, double, int, string and date/time value. 
	/// Property is also tag triggers of tag events.
	/// 
	/// Each tag can have any number of properties.
	/// Each tag has properties described on configuration page, but also it
	/// can have any number of the dynamical properties created on request.
	/// If property of such type no more needed it should be released.
	/// </summary>
	/// <seealso>Class TagManager</seealso>
	[DataContract(Name = "TagProperty", Namespace = "Kernel.Tag")]
	public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable
	{
		//Fields

		private object _value;

		[DataMember(Name = "Type", Order = 1)]
		private EnumTagType _type;

		private string _name;
		private List<IEvent> _events;
		private byte _propIndex;
		private bool _firstSubscription = true;
		private bool _fromViewerSet;
		private bool _fullInit;
		private object _tag;
		private PropertyChangingHandler _propertyChanging;
		private CanChangingHandler _canChanging;
		private static TagProperty.GetEngineName _getEngineName;
		private EngineInfo _engineInfo;
		private bool _engineFlag;

		//Value helpers

		private T? GetNullableValue<T>() where T : struct
		{
			// A value of a different type reads as null, so at most one of the typed members below
			// carries the value when serialized.
			if (_value == null || !(_value is T))
			{
				return null;
			}

			return (T?)_value;
		}

		private string GetStringValue()
		{
			if (_value == null)
			{
				return null;
			}

			// Non-string values read as null here, so ValueString stays empty for numeric, boolean
			// and date values.
			if (_value is string)
			{
				return (string)_value;
			}

			return null;
		}

		private void SetNullableValue<T>(T? value) where T : struct
		{
			if (value.HasValue)
			{
				// A value is stored only when no value is held yet or the held value has the same
				// runtime type; a null input or a type mismatch leaves the current value
				// unchanged.
				if (_value == null || _value.GetType() == value.GetType())
				{
					SetValue(value, true, true);
				}
			}
		}

		private void SetStringValue(string value)
		{
			if (value != null)
			{
				if (_value == null || _value.GetType() == value.GetType())
				{
					SetValue(value, true, true);
				}
			}
		}

		/// <summary>
		/// These private members exist only for contract serialization; each exposes the single
		/// stored value under its own typed name.
		/// </summary>
		[DataMember(Name = "valInt", Order = 2)]
		private int? valInt
		{
			get { return GetNullableValue<int>(); }
			set { SetNullableValue<int>(value); }
		}

		[DataMember(Name = "valReal", Order = 3)]
		private double? valReal
		{
			get { return GetNullableValue<double>(); }
			set { SetNullableValue<double>(value); }
		}

		[DataMember(Name = "valBool", Order = 4)]
		private bool? valBool
		{
			get { return GetNullableValue<bool>(); }
			set { SetNullableValue<bool>(value); }
		}

		[DataMember(Name = "valString", Order = 5)]
		private string valString
		{
			get { return GetStringValue(); }
			set { SetStringValue(value); }
		}

		[DataMember(Name = "valDatetime", Order = 6)]
		private DateTime? valDatetime
		{
			get { return GetNullableValue<DateTime>(); }
			set { SetNullableValue<DateTime>(value); }
		}

		//Methods

		/// <summary>
		/// Constructor
		/// </summary>
		public TagProperty()
		{
			_fullInit = true;
			_fromViewerSet = false;
        }

		public TagProperty(object tag) : this()
		{
			_tag = tag;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="type">Type of property</param>
		/// <param name="propIndex">Index of property.</param>
		/// <param name="value">Value of property</param>
		public TagProperty(object tag, EnumTagType type, byte propIndex, object value) : this(tag)
		{
			_type = type; //Type of property
			_propIndex = propIndex; //Index
			_value = value; //Value of type object
		}

		//Properties

		/// <summary>
		/// Type of property.
		/// </summary>
		public EnumTagType Type { get { return _type; } }

		public bool HasEventsSubscribedByClients()
		{
			try
			{
				if (_events != null)
				{
					foreach (var ev in _events)
					{
						// Only events addressed to these two engine names count as client
						// subscriptions; events to any other engine are ignored.
						if (ev.To != null && (ev.To.EngineName == "TagsEngine" || ev.To.EngineName == "WebTagsService"))
						{
							return true;
						}
					}
				}
			}
			catch { }

			return false;
		}

        public void RemoveEvents(string viewerId)
        {
            if (_events != null)
            {
                List<IEvent> lEventList = new List<IEvent>();

                //------------------------------------------------------------------------------------
                //remove the viewer from the viewer list and mark the events for deletion
                //if the viewer list is empty
                lock (_events)
                {
                foreach (var e in _events)
                {
                    if (e.ViewerIds != null)
                    {
                        // A viewer may share an event with other viewers; the event is dropped
                        // only when this was its last viewer.
                        if (e.ViewerIds.Contains(viewerId))
                        {
                            e.ViewerIds.Remove(viewerId);

                            if (e.ViewerIds.Count == 0)
                                lEventList.Add(e);
                        }
                    }
                }
                }

                //------------------------------------------------------------------------------------
                //Remove events that viewer was subscribed to and raise events that they were removed
                foreach (var e in lEventList)
                {
                    Subscribe(e, false);
                    TagManager.RemoveEventSubscribeEvent(e);
                }
            }
        }

		/// <summary>
		/// Subscribes or unsubscribes this property to the specified event.
		/// </summary>
		/// <param name="ev">Event on which to issue or stop message</param>
		/// <param name="subscribe">If true - subscribes, if false - unsubscribes.</param> 
		/// <param name="forceforceSendProperties">Force to send property immediately after subscription.</param>
		public void Subscribe(IEvent ev, bool subscribe, bool forceforceSendProperties = false)
		{
			if (_events == null)
			{
				_events = new List<IEvent>();
			}

			List<IEvent> lockObj = _events;
			bool lockTaken = false;
			try
			{
				// The lock object is the list instance captured before entry, so Exit always
				// releases the same object that Enter took even if _events were reassigned
				// meanwhile.
				System.Threading.Monitor.Enter(lockObj, ref lockTaken);

				if (subscribe) //Подписка
				{
					// Adding an event that is already in the list is skipped, so repeated
					// subscribe calls leave a single entry.
					if (!IsSubscribed(ev))
					{
						_events.Add(ev);
					}

					// Only the first subscription ever made on this property registers it with
					// TagManager; the flag is never reset here, so later subscriptions after a
					// full unsubscribe do not register again.
					if (_firstSubscription) //если первая подписка клиента, то первая подписка пересылается сервису
					{
						_firstSubscription = false;
						TagManager.AddSubscription(this, forceforceSendProperties);
					}
				}
				else //Отмена подписки
				{
					_events.Remove(ev);

					// The subscription is released only in a remote program and only once the last
					// event is gone; in a local program, or while other events remain, nothing is
					// released.
					if (ConfigSuite.RuntimeConfiguration.Program.IsRemote && _events.Count == 0)
					{
						if (ViewerTagManager.IsRunning)
						{
							// The viewer-side release needs a TagKey; if _tag is any other object,
							// nothing is released on this path.
							if (_tag is TagKey)
							{
								ViewerTagManager.RemoveSubscription(_tag as TagKey);
							}
						}
						else
						{
							TagManager.RemoveSubscription(this);
						}
					}
				}
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(lockObj);
			}
		}

		public bool IsSubscribed(IEvent ev)
		{
			if (_events == null)
			{
				return false;
			}

			lock (_events)
			{
				for (int i = 0; i < _events.Count; i++)
				{
					if (_events[i] == ev)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
