/*
 * Keeps a list of name/value tag items for a graphic object and serializes it through
 * DataContract. Item edits and list changes are passed on as PropertyChanging and PropertyChanged
 * events of this object, under the names "Items", "ObjectTagValue" and "UserObjectTags". The
 * constructor subscribes nothing, so StartDic must run before changes are reported. ResetDic swaps
 * the contents with InUndoRedo set, which silences the changing notifications. OnUpdateItems hands
 * the current name/value map to TagPicker.RaiseEvent.
 */
using Editors;
using Editors.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
	[DataContract(Name = "GDictionaryOfObjectTags")]
	public class GDictionaryOfObjectTags : INotifyPropertyChanged, INotifyPropertyChanging, IComparable
	{
		#region event

		public delegate GView GetGviewHandler();

		public event GetGviewHandler GetGviewEvent;

		/// <summary>
		/// Returns null when no handler is registered; with several handlers, C# delegate
		/// invocation returns the last one's result.
		/// </summary>
		public GView GetGview()
		{
			var handler = GetGviewEvent;
			if (handler != null)
			{
				return handler();
			}

			return null;
		}

		/// <summary>
		/// Any subscribed delegate whose Method equals the new handler's Method is removed first,
		/// so registering twice leaves one copy. The match ignores the target instance, so a
		/// handler with the same method on another object is replaced too.
		/// </summary>
		public void RegisterGetGviewEvent(GetGviewHandler handler)
		{
			if (GetGviewEvent != null)
			{
				var invocationList = GetGviewEvent.GetInvocationList();

				for (var i = 0; i < invocationList.Length; i++)
				{
					var cur = invocationList[i];
					if (cur.Method == handler.Method)
					{
						GetGviewEvent -= cur as GetGviewHandler;
					}
				}
			}

			GetGviewEvent += handler;
		}

		public void UnregisterGetGviewEvent(GetGviewHandler handler)
		{
			if (GetGviewEvent != null)
			{
				var invocationList = GetGviewEvent.GetInvocationList();

				for (var i = 0; i < invocationList.Length; i++)
				{
					var cur = invocationList[i];
					if (cur.Method == handler.Method)
					{
						GetGviewEvent -= cur as GetGviewHandler;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// DataContract deserialization skips the constructor, so this stays null when the data has
		/// no "Items" entry, until OnDeserialized fills it.
		/// </summary>
		[DataMember(Name = "Items")]
		private PHIObservableCollectionWpf<ObjectTagItem> _items;

		/// <summary>
		/// Starts with a single default item.
		/// </summary>
		public GDictionaryOfObjectTags()
		{
			Items = new PHIObservableCollectionWpf<ObjectTagItem>()
			{new()};
		}

		public void StartDic()
		{
			if (Items == null)
			{
				Items = new PHIObservableCollectionWpf<ObjectTagItem>()
				{new()};
			}

			Items.RegisterOnPropertyChanging(OnItemsPropertyChanging);

			foreach (var item in Items)
			{
				item.RegisterUpdateItemsEvent(OnUpdateItems);
				item.RegisterOnPropertyChanging(OnItemPropertyChanging);
				item.RegisterOnPropertyChanged(OnItemPropertyChanged);
			}

			Items.CollectionChanged += OnItemsCollectionChanged;
		}

		/// <summary>
		/// InUndoRedo is raised first so item changes during the swap send no "Items" changing
		/// event. Example: existing [a=1, b=2] and newItems [b=5, c=7] give [a=1, b=5] when
		/// changeExistingItems is true, or copies [b=5, c=7] when it is false and obj is non-null.
		/// A null newItems leaves an empty list.
		/// </summary>
		public void ResetDic(List<ObjectTagItem> newItems, IGraphicObject? obj, bool changeExistingItems = false)
		{
			InUndoRedo = true;

			var items = new PHIObservableCollectionWpf<ObjectTagItem>();
			if (newItems != null)
			{
				if (changeExistingItems)
				{
					items = Items;
					foreach (var p in newItems)
					{
						var item = items.Find(o => o.Name == p.Name);
						if (item != null)
						{
							item.Value = p.Value;
						}
					}
				}
				else
				{
					foreach (var p in newItems)
					{
						// With a null obj nothing is copied, so the list ends up empty.
						if (obj != null)
						{
							items.Add(new ObjectTagItem(p.Name, p.Value));
						}
					}
				}
			}

			Items = items;
			InUndoRedo = false;
			// The new items need their handlers hooked again, and InUndoRedo must already be false
			// so later edits are reported.
			StartDic();
			SetChanged("Items");
		}

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetChanged("Items");

			if (!Updating)
			{
				SetChanged("ObjectTagValue");
			}

			// Only e.NewItems[0] is hooked here.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				var item = e.NewItems![0] as ObjectTagItem;
				item.RegisterUpdateItemsEvent(OnUpdateItems);
				item.RegisterOnPropertyChanging(OnItemPropertyChanging);
				item.RegisterOnPropertyChanged(OnItemPropertyChanged);
			}
		}

		/// <summary>
		/// Hooks the items but not the collection's own events.
		/// </summary>
		public void SetEvents()
		{
			foreach (var item in Items)
			{
				item.RegisterUpdateItemsEvent(OnUpdateItems);
				item.RegisterOnPropertyChanging(OnItemPropertyChanging);
				item.RegisterOnPropertyChanged(OnItemPropertyChanged);
			}
		}

		private void OnItemPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (InUndoRedo)
			{
				return;
			}

			SetChanging("Items");
		}

		private void OnItemsPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (InUndoRedo)
			{
				return;
			}

			SetChanging("Items");
		}

		/// <summary>
		/// A change to Value is reported as "ObjectTagValue"; a change to any other property is
		/// reported as "UserObjectTags".
		/// </summary>
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Value")
			{
				SetChanged("UserObjectTags");

				return;
			}

			SetChanged("ObjectTagValue");
		}

		private void OnUpdateItems()
		{
			SetChanged("Items");

			// Unnamed tags are skipped; of two tags with the same name, the later value is sent.
			var dictionary = new Dictionary<string, string>();
			foreach (var tag in Items)
			{
				if (!string.IsNullOrEmpty(tag.Name))
				{
					dictionary[tag.Name] = tag.Value!;
				}
			}

			TagPicker.RaiseEvent(dictionary);
		}

		public PHIObservableCollectionWpf<ObjectTagItem> Items
		{
			// Never returns null. When the field is null, each read yields a new empty collection
			// that is not stored, so anything added to it is lost.
			get => _items ?? new PHIObservableCollectionWpf<ObjectTagItem>();
			set => _items = value;
		}

		/// <summary>
		/// Built anew on every read. Because it uses Add, two items with the same non-empty name
		/// throw ArgumentException.
		/// </summary>
		public Dictionary<string, string> Dic
		{
			get
			{
				var dic = new Dictionary<string, string>();
				foreach (var objectTagItem in Items)
				{
					if (!string.IsNullOrEmpty(objectTagItem.Name))
					{
						dic.Add(objectTagItem.Name, objectTagItem.Value);
					}
				}

				return dic;
			}
		}

		private bool _inUndoRedo;

		public bool InUndoRedo
		{
			// Only copied to the items present now; items added later keep their own flag.
			set
			{
				_inUndoRedo = value;

				foreach (var prop in Items)
				{
					prop.InUndoRedo = _inUndoRedo;
				}
			}
			get => _inUndoRedo;
		}

		private bool _updating;

		/// <summary>
		/// Only read in OnItemsCollectionChanged, where it holds back "ObjectTagValue".
		/// </summary>
		public bool Updating
		{
			get => _updating;
			set => _updating = value;
		}

		#region Events

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing when there are no subscribers.
		/// </summary>
		protected void SetChanged(string prop)
		{
			if (PropertyChanged == null)
			{
				return;
			}

			PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		/// <summary>
		/// Uses the same Method-based replacement as RegisterGetGviewEvent.
		/// </summary>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
			{
				UnregisterOnPropertyChanged(handler);
			}

			PropertyChanged += handler;
		}

		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
			{
				var invocationList = PropertyChanged.GetInvocationList();

				for (var i = 0; i < invocationList.Length; i++)
				{
					var cur = invocationList[i];
					if (cur.Method == handler.Method)
					{
						PropertyChanged -= cur as PropertyChangedEventHandler;
					}
				}
			}
		}

		[field: NonSerialized]
		public event PropertyChangingEventHandler PropertyChanging;

		protected void SetChanging(string prop)
		{
			if (PropertyChanging == null)
			{
				return;
			}

			PropertyChanging(this, new PropertyChangingEventArgs(prop));
		}

		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (PropertyChanging != null)
			{
				UnregisterOnPropertyChanging(handler);
			}

			PropertyChanging += handler;
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (PropertyChanging != null)
			{
				var invocationList = PropertyChanging.GetInvocationList();

				for (var i = 0; i < invocationList.Length; i++)
				{
					var cur = invocationList[i];
					if (cur.Method == handler.Method)
					{
						PropertyChanging -= cur as PropertyChangingEventHandler;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns only 0 or 1, so it works as an equality test, not an ordering. Anything that is
		/// not a GDictionaryOfObjectTags, null included, gives 1. Example: [a=1] against [a=1]
		/// gives 0, and against [a=2] gives 1.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is not GDictionaryOfObjectTags tags)
			{
				return 1;
			}

			// Counts all items, unnamed ones included.
			if (Items.Count != tags.Items.Count)
			{
				return 1;
			}

			foreach (var item in Items)
			{
				// Items are matched by name directly, so unnamed items are compared too.
				var other = tags.Items.FirstOrDefault(o => o != null && o.Name == item.Name);
				if (other == null)
				{
					return 1;
				}

				if (!string.Equals(other.Value, item.Value))
				{
					return 1;
				}
			}

			return 0;
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			if (_items == null)
			{
				Items = new PHIObservableCollectionWpf<ObjectTagItem>()
				{new()};
			}
		}

		#region IDisposable Support

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool _disposedValue; // To detect redundant calls

		/// <summary>
		/// The _disposedValue guard limits the work to the first call. Handlers are detached from
		/// the collection and from each item, then each slot is nulled and the list is cleared.
		/// Once the field is null, Items returns fresh empty collections.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposedValue)
			{
				return;
			}

			if (disposing)
			{
				if (Items != null)
				{
					Items.UnregisterOnPropertyChanging(OnItemsPropertyChanging);
					Items.UnregisterOnCollectionChanged(OnItemsCollectionChanged);
					for (var i = 0; i < Items.Count; i++)
					{
						Items[i].UnregisterUpdateItemsEvent(OnUpdateItems);
						Items[i].UnregisterOnPropertyChanging(OnItemPropertyChanging);
						Items[i] = null;
					}

					Items.Clear();
				}
				Items = null;
			}

			_disposedValue = true;
		}

		#endregion
	}
}
