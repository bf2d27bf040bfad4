/*
 * Exposes a tag's full name as a read-only string property, recomputed on each read from the tag's
 * immediate parent and its internal name. Every setter, whether typed, comm or script, ends in an
 * empty setter, so writes never change the result. Subscription, sync and client-event members do
 * nothing. The Changing and CanChanging handler lists are still kept. Their add and remove
 * accessors are lock-free, and the Register methods swap out a handler that has the same method.
 * Dispose drops both handler lists and the tag reference.
 */
using System;
using ProtoBuf;
using System.Threading;
using Kernel.Engine;

namespace Kernel.Tag {
	/// <summary>
	/// Хранит полное имя тега
	/// </summary>
	public class TagNameProperty : ITagProperty {
		private byte _index;
		private AbstractTag _tag;
		private DateTime _timestamp;
		private EngineInfo _engineInfo;
		private PropertyChangingHandler _onChangingHandler;
		private CanChangingHandler _onCanChangingHandler;
		
		private bool _disposed = false;

		public TagNameProperty(AbstractTag tag) {
			_tag = tag;
		}

		public object ValueComm { set { } }
		/// <summary>
		/// Writes are ignored. The typed setters below all assign here, so none of them changes the
		/// name.
		/// </summary>
		public object Value { get => ValueString; set { ; } }
		public int ValueInt { get => 0; set { Value = value; } }
		public double ValueReal { get => 0; set { Value = value; } }
		public bool ValueBool { get => false; set { Value = value; } }

		public string ValueString {
			get {
				// Only the immediate parent is consulted. No parent, or a parent with an empty
				// name, gives the bare internal name. A parent that has its own parent joins with
				// ".". A top-level parent joins with "/". Example: parent "Area" with no parent
				// and tag "T1" gives "Area/T1". If "Area" has a parent, the result is "Area.T1".
				var path = _tag.Parent;
				if(path == null) {					
					return _tag.NameInternal;
				} else if(path.Name.Length <= 0) {					
					return _tag.NameInternal;
				} else if(path.Parent != null) {
					return path.Name + "." + _tag.NameInternal;
				}
				return path.Name + "/" + _tag.NameInternal;
			} 
			set {
				if(value == null) {
					return;
				}
				Value = value;
			} 
		}
		public DateTime ValueDateTime { get => DateTime.MinValue; set { Value = value; } }

		public void SetValueFromClient(object value, string clientId) {}
		public void SetValueFromRedundantServer(object value) {}

		public EnumTagType Type { get => EnumTagType.String; }
		public DateTime Timestamp { get => _timestamp; set => _timestamp = value; }
		public byte Index { get => _index; set => _index = value; }
		/// <summary>
		/// The setter uses "as", so assigning any object that is not an AbstractTag leaves _tag
		/// null.
		/// </summary>
		public object Tag { get => _tag; set => _tag = value as AbstractTag; }

		public EngineInfo EngineInfo { get => _engineInfo; set => _engineInfo = value; }

		public void Subscribe(IEvent ev, bool activate, bool forceSendProperties = false) { }

		// The name is never subscribed (Subscribe does nothing).
		public bool IsSubscribed(IEvent ev) { return false; }
		
		public void SendEvents() {}

		public bool NeedsSync { get { return false; } set { } }
		public bool UpdateQuality { get => false;  }

		public event PropertyChangingHandler Changing {
			add {
				// Snapshot, combine, then publish with CompareExchange. If another thread replaced
				// the field in between, the loop retries so no concurrent subscription is lost.
				PropertyChangingHandler previousHandler, handler;

				do {
					previousHandler = _onChangingHandler;
					handler = (PropertyChangingHandler)Delegate.Combine(previousHandler, value);
				} while(Interlocked.CompareExchange(ref _onChangingHandler, handler, previousHandler) != previousHandler);
			}
			remove {
				PropertyChangingHandler previousHandler, handler;

				// Same retry loop as add, using Delegate.Remove. Removing a handler that is not in
				// the list leaves it unchanged.
				do {
					previousHandler = _onChangingHandler;					
					handler = (PropertyChangingHandler)Delegate.Remove(previousHandler, value);
				} while(Interlocked.CompareExchange(ref _onChangingHandler, handler, previousHandler) != previousHandler);
			}
		}
		public event CanChangingHandler CanChanging {
			add {
				CanChangingHandler previousHandler, handler;

				do {
					previousHandler = _onCanChangingHandler;
					handler = (CanChangingHandler)Delegate.Combine(previousHandler, value);
				} while(Interlocked.CompareExchange(ref _onCanChangingHandler, handler, previousHandler) != previousHandler);
			}
			remove {
				CanChangingHandler previousHandler, handler;

				do {
					previousHandler = _onCanChangingHandler;					
					handler = (CanChangingHandler)Delegate.Remove(previousHandler, value);
				} while(Interlocked.CompareExchange(ref _onCanChangingHandler, handler, previousHandler) != previousHandler);
			}
		}

		public void CopyEvents(ITagProperty source) { }
		public void SendSystemEvents() { }
		public bool HasEventsSubscribedByClients() { return true; }
		public void RemoveEvents(string viewerId) {}

		public int CompareTo(object obj) {
			return 0;
		}
		/// <summary>
		/// Builds a fresh instance from the current tag and then rebinds it. Handlers, index,
		/// timestamp and engine info are not copied.
		/// </summary>
		public object Clone(AbstractTag tag) {
			var res = this.Clone() as TagNameProperty;
			res._tag = tag;
			return res;
		}
		public object Clone() {
			return new TagNameProperty((AbstractTag)this.Tag);
		}

		/// <summary>
		/// Acts as a replace, not an add. A subscriber with the same method is removed first, so
		/// registering one method twice keeps a single subscription.
		/// </summary>
		public void RegisterOnChanging(PropertyChangingHandler handler) {
			if(_onChangingHandler != null) {
				UnregisterOnChanging(handler);
			}
			this.Changing += handler;
		}
		public void UnregisterOnChanging(PropertyChangingHandler handler) {
			if(_onChangingHandler == null) {
				return;
			}
			Delegate[] subscribers = _onChangingHandler.GetInvocationList();

			for(int count = 0; count < subscribers.Length; count++) {
				var currentHandler = subscribers[count];

				// Only Method is compared, not Target, so a handler bound to a different object
				// with the same method also matches. Only the first match is removed.
				if(currentHandler.Method == handler.Method) {
					this.Changing -= (PropertyChangingHandler)currentHandler;
					break;
				}
			}
		}
		/// <summary>
		/// Same replace-then-add rule as RegisterOnChanging, applied to the CanChanging list.
		/// </summary>
		public void RegisterOnCanChanging(CanChangingHandler handler) {
			if(_onCanChangingHandler != null) {
				UnregisterOnCanChanging(handler);
			}
			this.CanChanging += handler;
		}
		public void UnregisterOnCanChanging(CanChangingHandler handler) {
			if(_onCanChangingHandler == null) {
				return;
			}
			var subscribers = _onCanChangingHandler.GetInvocationList();

			for(int count = 0; count < subscribers.Length; count++) {
				var currentHandler = subscribers[count];

				if(currentHandler.Method == handler.Method) {
					this.CanChanging -= (CanChangingHandler)currentHandler;
					break;
				};
			}
		}

		public ScriptVar ValueScript { 
			// The script value is produced by casting the computed name string to ScriptVar.
			get => (ScriptVar)ValueString;
			set => Value = value.ScriptVarValue;
		}

		public string FromViewerId {
			// Пользователь, установивший значение
			get { return null; }
			set {}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Guarded by _disposed, so repeated calls do nothing. The disposing flag is not consulted.
		/// Clearing the fields releases subscribers and the tag reference.
		/// </summary>
		public virtual void Dispose(bool disposing) {
			if(_disposed) {
				return;
			}

			_onChangingHandler = null;
			_onCanChangingHandler = null;
			_tag = null;

			_disposed = true;
		}
	}
}
