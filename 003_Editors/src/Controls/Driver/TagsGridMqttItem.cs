/*
 * Holds one MQTT tag row of a driver grid. The constructor parses a comm URI into item, topic, QoS
 * and retain, and stores the tag name. Each setter acts only when the value differs: it raises
 * PropertyChanging (skipped while InUndoRedo is set) and then PropertyChanged. The Tag setter also
 * records the name held before the first rename in OldTag. hasChangeConfig checks the row against
 * a tag's comm string, while Equals compares Tag, Topic, QoS and Retain but not Item.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Kernel.Tag;
using Kernel.Logic;
using Kernel.Helpers.Drivers;
using Kernel.Helpers;

namespace Editors.Controls.Driver
{
    public class TagsGridMqttItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable
	{
		protected string		_tag;			// property
		protected string		_item;
		private string			_oldTag;
		protected string		_topic;
		protected byte			_qos;
		protected bool			_retain;
		protected bool			_inUndoRedo;

		#region Public methods

		public TagsGridMqttItem()
		{
		}

		/// <summary>
		/// Fields are filled directly, so a leading "@" on tagName is kept and no events fire.
		/// </summary>
		public TagsGridMqttItem(string commURI, string tagName)
		{
			IDriverMqttURI opcURI = new DriverMqttURI(commURI);
			_item = opcURI.Item;
			_topic = opcURI.Topic;
			_retain = opcURI.Retain;
			_qos = opcURI.QoS;
			_tag = tagName;
		}

		public string Tag
		{
			get 
			{
				if (_tag != null)
					return _tag;
				else
					return "";
			}
			set 
			{
				// The "@" is stripped before the comparison, so assigning "@Pump1" to a row
				// already named "Pump1" changes nothing and raises no events.
				if (value.StartsWith("@"))
				{
					value = value.Substring(1);
				}

				if (_tag != value)
				{
					// During undo/redo only PropertyChanging is suppressed; PropertyChanged below
					// still fires.
					if (!_inUndoRedo)
					{
						SetChanging("Tag");

						// Only the first previous name is kept: after renames A to B to C, OldTag
						// stays A until it is cleared. Renames done while _inUndoRedo is set never
						// touch it.
						if (string.IsNullOrEmpty(_oldTag))
							_oldTag = _tag;
					}
					_tag = value;
				
					SetChanged("Tag");
				}
			}
		}

		public string Item
		{
			get {return _item;}
			set
			{
				if (_item != value)
				{
					if (!_inUndoRedo)
						SetChanging("Item");
					_item = value;
					SetChanged("Item");
				}
			}
		}
    
		/// <summary>
		/// Plain accessor that raises no events, so Clone can restore the value after the Tag
		/// setter has run.
		/// </summary>
		public string OldTag
		{
			get 
			{
				return _oldTag;
			}
			set 
			{
				_oldTag = value;
			}
		}

		public string Topic
		{
			get 
			{
				if (_topic != null)
					return _topic;
				else return "";
			}
			set 
			{
				if (_topic != value)
				{
					if (!_inUndoRedo)
						SetChanging("Topic");
					_topic = value;
					SetChanged("Topic");
				}
			}
		}

		public byte QoS
		{
			get {return _qos;}
			set
			{
				if (_qos != value)
				{
					if (!_inUndoRedo)
						SetChanging("QoS");
					_qos = value;
					SetChanged("QoS");
				}
			}
		}

		public bool Retain
		{
			get {return _retain;}
			set
			{
				if (_retain != value)
				{
					if (!_inUndoRedo)
						SetChanging("Retain");
					_retain = value;
					SetChanged("Retain");
				}
			}
		}

		/// <summary>
		/// While true, every setter skips PropertyChanging but still raises PropertyChanged.
		/// </summary>
		public bool InUndoRedo
		{
			get {return _inUndoRedo;}
			set {_inUndoRedo = value;}
		}

		#endregion
    
		#region INotifyPropertyChanging Members

		private PropertyChangingEventHandler eventPropertChanging;
		public event PropertyChangingEventHandler PropertyChanging
		{
			add
			{
				PropertyChangingEventHandler oldHandler;
				PropertyChangingEventHandler assumedHandler;

				oldHandler = this.eventPropertChanging;
				// Lock-free update: it combines the handler with a snapshot, and CompareExchange
				// stores the result only if the field still equals that snapshot. Otherwise it
				// retries with the value another thread stored.
				do
				{
					assumedHandler = oldHandler;
					PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)Delegate.Combine(assumedHandler, value);
					oldHandler = Interlocked.CompareExchange(ref eventPropertChanging, newHandler, assumedHandler);
				} while (oldHandler != assumedHandler);
			}
			remove
			{
				PropertyChangingEventHandler oldHandler;
				PropertyChangingEventHandler assumedHandler;

				oldHandler = this.eventPropertChanging;
				do
				{
					assumedHandler = oldHandler;
					PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)Delegate.Remove(assumedHandler, value);
					oldHandler = Interlocked.CompareExchange(ref eventPropertChanging, newHandler, assumedHandler);
				} while (oldHandler != assumedHandler);
			}
		}


		protected void SetChanging(string prop)
		{
			if (this.eventPropertChanging != null)
				this.eventPropertChanging(this, new PropertyChangingEventArgs(prop));
			
		}
		
		/// <summary>
		/// Before adding, it removes existing handlers with the same target method, so registering
		/// one method twice leaves a single subscription. It does nothing while
		/// LogicalCompiler.ValidatingApplication is true.
		/// </summary>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			// avoid memory leak in design mode!
			if (LogicalCompiler.ValidatingApplication)
				return;

			//  on 64 bit remote connection when object recreated handler duplicates and causes memory leak

			if (eventPropertChanging != null)
				UnregisterOnPropertyChanging(handler);
			this.PropertyChanging += handler;

		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (eventPropertChanging == null)
				return;

			Delegate[] delegates = eventPropertChanging.GetInvocationList();
			for (int index = 0; index < delegates.Length; index++)  
			{
				Delegate curDelegate = delegates[index];
				// Only Method is compared, not Target, so handlers of the same method bound to
				// different instances are all removed.
				if (curDelegate.Method == handler.Method)
					this.PropertyChanging -= (PropertyChangingEventHandler)curDelegate;// unregister
			}
		}

		#endregion

		#region INotifyPropertyChanged Members


		private PropertyChangedEventHandler eventPropertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler oldHandler;
				PropertyChangedEventHandler assumedHandler;

				oldHandler = this.eventPropertyChanged;
				do
				{
					assumedHandler = oldHandler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(assumedHandler, value);
					oldHandler = Interlocked.CompareExchange(ref eventPropertyChanged, newHandler, assumedHandler);
				} while (oldHandler != assumedHandler);
			}
			remove
			{
				PropertyChangedEventHandler oldHandler;
				PropertyChangedEventHandler assumedHandler;

				oldHandler = this.eventPropertyChanged;
				do
				{
					assumedHandler = oldHandler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(assumedHandler, value);
					oldHandler = Interlocked.CompareExchange(ref eventPropertyChanged, newHandler, assumedHandler);
				} while (oldHandler != assumedHandler);
			}
		}


		protected void SetChanged(string prop)
		{
			if (this.eventPropertyChanged != null)
				this.eventPropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		/// <summary>
		/// Same flow as RegisterOnPropertyChanging, applied to PropertyChanged.
		/// </summary>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// avoid memory leak in design mode!
			if (LogicalCompiler.ValidatingApplication)
				return;

			//  on 64 bit remote connection when object recreated handler duplicates and causes memory leak

			if (eventPropertyChanged != null)
				UnregisterOnPropertyChanged(handler);
			this.PropertyChanged += handler;

		}

		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (eventPropertyChanged == null)
				return;

			Delegate[] delegates = eventPropertyChanged.GetInvocationList();
			for (int index = 0; index<delegates.Length; index++)  
			{
				Delegate curDelegate = delegates[index];
				if (curDelegate.Method == handler.Method)
					this.PropertyChanged -= (PropertyChangedEventHandler)curDelegate;// unregister
			}
		}

		#endregion


		#region ICloneable Members

		/// <summary>
		/// Values are copied through the setters. The clone starts with no subscribers, so no
		/// events reach anyone.
		/// </summary>
		public object Clone()
		{
			TagsGridMqttItem clonedItem = new TagsGridMqttItem();
			clonedItem.Tag = Tag;
			clonedItem.Topic = Topic;
			clonedItem.QoS = QoS;
			clonedItem.Retain = Retain;
			clonedItem.Item = Item;

			// This must follow the Tag assignment, because the Tag setter on the fresh clone sets
			// OldTag to the clone's earlier null tag.
			clonedItem.OldTag = OldTag;

			return clonedItem;
		}

		/// <summary>
		/// Returns true as soon as topic, QoS or retain parsed from tag.Comm.ValueString differs
		/// from this row. Item and the tag name are not compared. Topic yields "" for a null field,
		/// so an unset topic matches an empty parsed topic.
		/// </summary>
		public bool hasChangeConfig(ITag tag)
		{
			IDriverMqttURI mqttURI = new DriverMqttURI(tag.Comm.ValueString);

			if (!mqttURI.Topic.Equals(this.Topic))
				return true;
			if (!mqttURI.QoS.Equals(this.QoS))
				return true;
			if (!mqttURI.Retain.Equals(this.Retain))
				return true;
			
			return false;
		}

		#endregion

		#region Extended Methods

		/// <summary>
		/// Rows with equal Tag, Topic, QoS and Retain are equal even if Item differs. A null Tag or
		/// Topic compares as "" through the getters.
		/// </summary>
		public override bool Equals(object obj)
		{
			TagsGridMqttItem item;
			if (obj as TagsGridMqttItem != null)
				item = obj as TagsGridMqttItem;
			else
				return false;

			if (Tag.Equals(item.Tag))
				if (Topic.Equals(item.Topic))
					if (QoS.Equals(item.QoS))
						if (Retain.Equals(item.Retain))
                            return true;

			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Protected IDisposable Members

		/// <summary>
		/// isDisposed makes repeat calls do nothing. The string fields are cleared only when
		/// disposing is true, and event subscriptions are left in place.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.isDisposed)
			{
				if (disposing)
				{
					_oldTag = null;

					_item = null;
					_topic = null;
					_tag = null;
				}
				this.isDisposed = true;
			}
		}

		private bool isDisposed;

		#endregion
	}
}
