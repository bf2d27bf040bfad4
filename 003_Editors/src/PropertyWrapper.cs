/*
 * Wraps one reflected property of a host object so an editor can bind to its name, category, order
 * and value. CreateItemsList builds a wrapper for every browsable, non-hidden property and sorts
 * them by order. Each wrapper listens to the host for changes to its own property name, and to the
 * property's current value if that value also notifies. It rebroadcasts either kind of change as a
 * ContentValue change, except while its own setter is running.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Kernel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Editors
{
	public class PropertyWrapper : INotifyPropertyChanged, IDisposable
	{
		#region Fields

		private static List<object> emptyList = new List<object>();

		private object obj;
		private string category;
		private PropertyInfo property;
		private bool changed = false;
		private int nOrder = 999999;

		private PropertyChangedEventHandler eventHandler;

		#endregion

		#region Ctors

		public static List<object> CreateItemsList(object obj)
		{
			var list = new List<object>();
			foreach (var prop in obj.GetType().GetProperties())
			{
				// TypeDescriptor filtered by BrowsableAttribute.Yes also returns properties that
				// have no Browsable attribute; any property it leaves out is skipped.
				if (TypeDescriptor.GetProperties(obj, new Attribute[] { BrowsableAttribute.Yes })[prop.Name] != null)
				{
					var attributes = TypeDescriptor.GetProperties(obj, new Attribute[] { BrowsableAttribute.Yes })[prop.Name].Attributes;
					string catigory = null;
					bool hide = false;
					int? order = null;
					foreach (var attribute in attributes)
					{
						if (attribute as CategoryAttribute != null)
							catigory = ((CategoryAttribute)attribute).Category;
						if (attribute as HidePropertyAttribute != null)
							hide = true;
						// PropertyOrderAttribute is tested before OrderAttribute for each
						// attribute, but when several order attributes are present the last one
						// enumerated sets the order.
						if (attribute is PropertyOrderAttribute)
						{
							order = ((PropertyOrderAttribute)attribute).Order;
						}
						else if (attribute is OrderAttribute)
						{
							order = ((OrderAttribute)attribute).Order;
						}
					}

					if (!hide)
					{
						if (order != null)
							list.Add(new PropertyWrapper(obj, catigory, prop, (int)order));
						else
							list.Add(new PropertyWrapper(obj, catigory, prop));
					}
				}
			}

			// Unordered wrappers keep the default 999999 and sort after lower values; OrderBy is
			// stable, so equal orders keep the order GetProperties returned.
			return list.Cast<object>().OrderBy(oProp => ((PropertyWrapper)oProp).Order).ToList();
		}

		public static void SetChanged(object obj, PropertyChangedEventHandler handler, string name)
		{
			if (handler != null)
			{
				handler(obj, new PropertyChangedEventArgs(name));
			}
		}

		public PropertyWrapper(object obj, string category, PropertyInfo prop)
		{
			this.obj = obj;
			this.category = category;
			this.property = prop;

			// Host changes go through OnInnerPropertyChanged, which drops events for other
			// property names.
			var item = this.obj as INotifyPropertyChanged;
			if (item != null)
			{
				item.PropertyChanged += new PropertyChangedEventHandler(OnInnerPropertyChanged);
			}

			// Only the value present at construction is watched; a value assigned later is not
			// subscribed.
			var tmp = property.GetValue(this.obj, null) as INotifyPropertyChanged;
			if (tmp != null)
			{
				tmp.PropertyChanged += OnPropertyChanged;
			}
		}

		public PropertyWrapper(object obj, string category, PropertyInfo prop, int nOrder)
		{
			this.obj = obj;
			this.category = category;
			this.property = prop;
			this.nOrder = nOrder;

			var item = this.obj as INotifyPropertyChanged;
			if (item != null)
			{
				item.PropertyChanged += new PropertyChangedEventHandler(OnInnerPropertyChanged);
			}

			var value = property.GetValue(this.obj, null) as INotifyPropertyChanged;
			if (value != null)
				value.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return property.Name; }
		}

		public string Category
		{
			get
			{
				// A property without CategoryAttribute falls into the localized catch-all group.
				return category != null ? category : StringTable.PropertyWrapper_Others;
			}
		}

		public object ContentValue
		{
			get { return property.GetValue(obj, null); }

			set
			{
				// The flag stops InvokeStandardPropertyChangedEvent from echoing this write back
				// as a ContentValue change. ChangeType converts the incoming value, for example
				// the string "5" to 5 for an int property.
				changed = true;
				property.SetValue(obj, Convert.ChangeType(value, property.PropertyType), null);
				changed = false;
			}
		}

		public int Order
		{
			get { return nOrder; }
			set { nOrder = value; }
		}

		public IList<object> Items
		{
			get
			{
				// Values that are not IPropertyContainer yield the static empty list, and every
				// wrapper shares that same instance.
				var item = property.GetValue(obj, null) as IPropertyContainer;
				if (item == null)
					return emptyList;

				return item.Items;
			}
		}

		public PropertyInfo Property
		{
			get { return property; }
		}

		#endregion

		#region Event Handlers

		private void OnInnerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!_disposed && e.PropertyName == Name)
				InvokeStandardPropertyChangedEvent();
		}

		/// <summary>
		/// Any change inside the wrapped value is reported as a ContentValue change, whatever
		/// property name it carries.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvokeStandardPropertyChangedEvent();
		}

		#endregion

		#region Helpers

		private void InvokeStandardPropertyChangedEvent()
		{
			//prevents the event being raised ridiculous amount of times

			if (eventHandler != null)
				if (!changed)
					eventHandler(this, new PropertyChangedEventArgs("ContentValue"));
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged
		{
			// The combined delegate is installed only if eventHandler still equals the value that
			// was read; otherwise the loop retries with the newer handler, so concurrent
			// subscriptions are not lost.
			add
			{
				PropertyChangedEventHandler original = this.eventHandler;
				PropertyChangedEventHandler expected;
				do
				{
					expected = original;
					PropertyChangedEventHandler newEvent = (PropertyChangedEventHandler)System.Delegate.Combine(expected, value);
					original = System.Threading.Interlocked.CompareExchange(ref this.eventHandler, newEvent, expected);
				} while (original != expected);
			}

			remove
			{
				PropertyChangedEventHandler original = this.eventHandler;
				PropertyChangedEventHandler expected;
				do
				{
					expected = original;
					PropertyChangedEventHandler newEvent = (PropertyChangedEventHandler)System.Delegate.Remove(expected, value);
					original = System.Threading.Interlocked.CompareExchange(ref this.eventHandler, newEvent, expected);
				} while (original != expected);
			}
		}

		#endregion

		#region IDisposable Members

		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region IDisposable Members

		protected bool _disposed;

		protected virtual void Dispose(bool disposing)
		{
			// Only explicit disposal clears the fields; a second call returns without effect.
			if (!disposing)
				return;

			if (_disposed)
				return;

			obj = null;
			category = null;
			property = null;
			_disposed = true;
		}
		#endregion
	}
}
