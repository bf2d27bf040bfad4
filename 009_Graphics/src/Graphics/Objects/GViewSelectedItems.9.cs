using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ConfigSuite.Dependency;
using System.Drawing;
using WPFHelpers;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Logging;
using Kernel.GO.Primitives;
using WPFHelpers.StyleSelectors;
using WPFHelpers.Collections;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Security;

namespace Graphics.Objects
{
	public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, Kernel.Helpers.ICommonObject
	{
		#region INotifyProperiChanged implementation
#if false // repeat of GViewSelectedItems.10.cs
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Lock-free subscribe: Delegate.Combine returns a new delegate, and the swap is
				// retried whenever another thread replaced the handler after it was read. This way
				// a handler added at the same moment is never lost.
				PropertyChangedEventHandler prevHandler;
				PropertyChangedEventHandler newHandler = propertyChangedHandler;
				do
				{
					prevHandler = newHandler;
					PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler)Delegate.Combine(prevHandler, value);
					newHandler = Interlocked.CompareExchange(ref propertyChangedHandler, combinedHandler, prevHandler);
				} while (prevHandler != newHandler);
			}
			// Same retry loop for removal, so a handler added or removed by another thread between
			// the read and the swap survives.
			remove
			{
				PropertyChangedEventHandler prevHandler;
				PropertyChangedEventHandler newHandler = propertyChangedHandler;
				do
				{
					prevHandler = newHandler;
					PropertyChangedEventHandler remainingHandler = (PropertyChangedEventHandler)Delegate.Remove(prevHandler, value);
					newHandler = Interlocked.CompareExchange(ref propertyChangedHandler, remainingHandler, prevHandler);
				} while (prevHandler != newHandler);
			}
		}
#endif
		#endregion
		#region INotifyPropertyChanging implementation
#if false // repeat of GViewSelectedItems.10.cs
		/// <summary>
		/// Occurs when a property value is changing.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging
        {
            // Same compare-exchange pattern as PropertyChanged, applied to
            // DynamicPropertyChanging.
            add
            {
                PropertyChangingEventHandler prevHandler;
                PropertyChangingEventHandler newHandler = DynamicPropertyChanging;
                do
                {
                    prevHandler = newHandler;
                    PropertyChangingEventHandler combinedHandler = (PropertyChangingEventHandler)Delegate.Combine(prevHandler, value);
                    newHandler = Interlocked.CompareExchange(ref DynamicPropertyChanging, combinedHandler, prevHandler);
                } while (prevHandler != newHandler);
            }
            remove
            {
                PropertyChangingEventHandler prevHandler;
                PropertyChangingEventHandler newHandler = DynamicPropertyChanging;
                do
                {
                    prevHandler = newHandler;
                    PropertyChangingEventHandler remainingHandler = (PropertyChangingEventHandler)Delegate.Remove(prevHandler, value);
                    newHandler = Interlocked.CompareExchange(ref DynamicPropertyChanging, remainingHandler, prevHandler);
                } while (prevHandler != newHandler);
            }
        }
#endif
		#endregion

		/// <summary>
		/// Acts only when the common object is a GGroupScreen. The pre-cache list is shown when any
		/// cache is enabled and any cache, not necessarily the same one, has option index 1. This
		/// method never hides it again.
		/// </summary>
		private void RefreshScreenState()
		{
			bool s1 = false, s2 = false;
			Dictionary<object, PropertyDescriptor> dd;
			if (!(this.CommonObject is GGroupScreen))
				return;
			if (descriptorCaches.TryGetValue("Cache", out dd))
			{
				foreach (KeyValuePair<object, PropertyDescriptor> oItem in dd)
				{
					// Descriptors whose value is not a GPropCache are skipped and do not affect
					// either flag.
					GPropCache cacheG = oItem.Value.GetValue(oItem.Key) as GPropCache;
					if (cacheG == null)
						continue;

					if (cacheG.IsEnable.Value)
						s2 = true;
					if (cacheG.Options.SelectedIndex == 1)
						s1 = true;
				}

				object o;
				if (s2 && s1 && cachedValues.TryGetValue("GPropCache&PreCachedList", out o))
				{
					var preCached = o as GPropCachePreCachedList;
					if (preCached != null)
					{
						// The screens list is requested before the pre-cache list is made visible.
						var group = this.CommonObject as GGroupScreen;
						if (group != null)
							group.groupScreen_getScreensList();
						preCached.Visibility = Visibility.Visible;
					}
				}
			}
		}

#if false // repeat of GViewSelectedItems.10.cs
		public object CommonObject
		{
			get
			{
				return commonObject;
			}
		}

		/// <summary>
		/// Looked up from the first selected item only and kept in parentName. If that item's
		/// parent is not a GDocument, the name stays empty and the lookup is retried on the next
		/// call.
		/// </summary>
		public string GetObjectsParentName()
		{
			if (string.IsNullOrEmpty(parentName))
			{
				if (selectedItems.Count > 0)
				{
					GDocument doc = ((IGraphicObject)selectedItems[0]).ParentSecurity as GDocument;
					if (doc != null)
					{
						parentName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(doc.Path, doc.Editor.Path, doc.Editor.Extention);

					}
				}
			}
			return parentName;
		}

		/// <summary>
		/// Returns a document only after GetObjectsParentName has stored a name. Before that, it
		/// returns null even when a document exists.
		/// </summary>
		public GDocument GetObjectsParentDocument()
		{
			if (!string.IsNullOrEmpty(parentName))
			{
				if (selectedItems.Count > 0)
				{
					GDocument doc = ((IGraphicObject)selectedItems[0]).ParentSecurity as GDocument;
					if (doc != null)
					{
						return doc;
					}
				}
			}
			return null;
		}

		public bool ForceUpdate
		{
			get
			{
				return forceUpdateValue;
			}
			set
			{
				forceUpdateValue = value;
			}
		}

		public IList<object> Items
		{
			get
            {
                // Built on first read and kept, so later changes are not reflected.
                if (itemsList == null)
                {
                    itemsList = new List<object>();
                    itemsList.AddRange(PropertyWrapper.CreateItemsList(this));
                }
                return itemsList;

			}
		}
#endif

		#region IGest
#if false // repeat of GViewSelectedItems.10.cs
		public void Config(object sender, RoutedEventArgs e)
		{
		}

		public bool IsSubscribed
		{
			get { return false; }
		}
		public void Subscribe(IEngine e, bool activate)
		{
		}

		public void AddUnit(ILogicalUnit unit)
		{
		}

		public void RemoveUnit(ILogicalUnit unit)
		{
		}

		public void AddExpr(ILogicalExpr expr)
		{
		}

		public void RemoveExpr(ILogicalExpr expr)
		{
		}

		public void GetLogics(IList<ILogicalUnit> units)
		{
		}

		public void Handler(int id)
		{
		}
#endif
		#endregion

		#region IHelpIndex Membri di

#if false // repeat of GViewSelectedItems.10.cs
		public bool Changed
		{
			get
			{
				return false;
			}

			set
			{
			}
		}

		public string getIndex()
		{
			return "";
		}
#endif

		#endregion

#if false // repeat of GViewSelectedItems.10.cs
		///<summary>
		///Notifica ai clients che questa proprietà ha cambiato il suo
		///valore.
		///</summary>
		///<param name="name">Nome della proprietà che ha cambaito valore.</param>
		protected void SetChanged(string name)
		{
			if (propertyChangedHandler != null)
				propertyChangedHandler(this, new PropertyChangedEventArgs(name));
		}

		protected void SetChanging(string name)
		{
			if (DynamicPropertyChanging != null)
				DynamicPropertyChanging(this, new PropertyChangingEventArgs(name));
		}
#endif

		/// <summary>
		/// Only the first selected item is checked. With no selection, or a first item that is not
		/// an AbstractGObject, assignment is allowed. The error text from CanSetScreen is
		/// discarded.
		/// </summary>
		private bool CanSetScreenFor(string tag)
		{
			if (selectedItems.Count > 0 && selectedItems[0] is AbstractGObject)
			{
				GDocument doc = ((AbstractGObject)selectedItems[0]).ParentDocument;
				string pp = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(doc.Path, doc.Editor.Path, doc.Editor.Extention);
				string err = string.Empty;
				return GGroupScreen.CanSetScreen(tag, pp, doc, ref err);
			}
			return true;
		}

#if false // repeat of GViewSelectedItems.10.cs
		public void Dispose()
        {
		}
#endif

		#region Object implementation

#if false // repeat of GViewSelectedItems.10.cs
		[Browsable(false)]
		public Dispatcher DispatcherObject
		{
			get
			{
				return null;
			}
		}
#endif

		#endregion
#if false // repeat of GViewSelectedItems.11.cs
		public delegate void BeginPropertiesChangedHandler();
		public delegate void CanCleanTempMementoHandler(Boolean canClean);
		public delegate void EndPropertiesChangedHandler();
#endif
	}
}
