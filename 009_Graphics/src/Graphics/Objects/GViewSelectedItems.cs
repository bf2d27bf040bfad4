using System;
using System.Collections.Generic;
using System.ComponentModel;
using Editors;
using Graphics.Mementos;
using Kernel.Helpers;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
		public partial class GViewSelectedItems :
		IPropertyContainer,
		IHelpIndex,
		INotifyPropertyChanged,
		INotifyPropertyChanging,
		IDisposable,
		ICommonObject
	{
		private ref BeginPropertiesChangedHandler beginPropertiesChanged => ref beginChangedHandler;
		private ref CanCleanTempMementoHandler canCleanTempMementoHandler => ref canCleanTempMemento;
		private ref EndPropertiesChangedHandler endPropertiesChanged => ref endChangedHandler;
#if false // repeat of GViewSelectedItems.11.cs
		private PHIObservableCollectionWpf<object> selectedItems;
#endif
		private ref Dictionary<string, Dictionary<object, PropertyDescriptor>> descriptorCaches => ref objectPropertyDescriptors;
		private ref Dictionary<string, bool?> equalityFlags => ref EqualityStates;
		private ref Dictionary<string, Dictionary<object, System.Reflection.PropertyInfo>> propertyInfoGroups => ref subProperties;
		private ref Dictionary<string, bool?> cachedEqualityFlags => ref ChangeFlags;
		private ref Dictionary<string, INotifyPropertyChanged> notifiersByName => ref PropertyContainers;
		private ref Dictionary<string, INotifyPropertyChanged> notifyTargets => ref ChangedContainers;
		private ref Dictionary<string, INotifyPropertyChanged> instanceNotifiers => ref Subscriptions;
#if false // repeat of GViewSelectedItems.11.cs
		private Dictionary<string, ICommonProperty> commonProperties;
		private GraphicsUndoRedoHistory<Dictionary<string, ICommonProperty>> undoRedoHistory;
#endif
		private ref bool isBatchSuspended => ref isIdle;
#if false // repeat of GViewSelectedItems.11.cs
		private string parentName;
#endif
		private ref bool isDirty => ref isDragging;
		private ref Dictionary<string, object> extraValuesByName => ref ActiveProperties;
		private ref Dictionary<string, object> cachedValues => ref PendingProperties;
		private ref object commonObject => ref CurrentItem;
		private ref bool forceUpdateValue => ref forceUpdate;
#if false // repeat of GViewSelectedItems.11.cs
		private List<object> itemsList;
		private PropertyChangedEventHandler propertyChangedHandler;
		private PropertyChangingEventHandler propertyChangingHandler;
#endif

		#region Events

		#region BeginPropertiesChanged
#if false // repeat of GViewSelectedItems.11.cs
		public delegate void BeginPropertiesChangedHandler(object sender, EventArgs e);
		public event BeginPropertiesChangedHandler BeginPropertiesChangedEvent
		{
			add { beginPropertiesChanged += value; }
			remove { beginPropertiesChanged -= value; }
		}

		/// <summary>
		/// Any registered handler with the same method and target is removed first, so registering
		/// twice still leaves one subscription. The same method bound to another instance is kept.
		/// </summary>
		public void RegisterBeginPropertiesChanged(BeginPropertiesChangedHandler handler)
		{
			if (beginPropertiesChanged != null)
				UnegisterBeginPropertiesChanged(handler);
			BeginPropertiesChangedEvent += handler;
		}

		public void UnegisterBeginPropertiesChanged(BeginPropertiesChangedHandler handler)
		{
			if (beginPropertiesChanged != null)
			{
				// GetInvocationList returns a snapshot, so removing entries inside this loop is
				// allowed. Does nothing when no handler is registered.
				foreach (Delegate del in beginPropertiesChanged.GetInvocationList())
					if (del.Method == handler.Method && ReferenceEquals(del.Target, handler.Target))
						BeginPropertiesChangedEvent -= (BeginPropertiesChangedHandler)del;
			}
		}
#endif
		#endregion BeginPropertiesChanged

		#region CanCleanTempMemento
#if false // repeat of GViewSelectedItems.11.cs
		public delegate void CanCleanTempMementoHandler(object sender, EventArgs e);
		public event CanCleanTempMementoHandler CanCleanTempMementoEvent
		{
			add { canCleanTempMementoHandler += value; }
			remove { canCleanTempMementoHandler -= value; }
		}

		/// <summary>
		/// Same replace-then-add rule as RegisterBeginPropertiesChanged: one subscription per
		/// handler method and target.
		/// </summary>
		public void RegisterCanCleanTempMemento(CanCleanTempMementoHandler handler)
		{
			if (canCleanTempMementoHandler != null)
				UnregisterCanCleanTempMemento(handler);
			CanCleanTempMementoEvent += handler;
		}

		public void UnregisterCanCleanTempMemento(CanCleanTempMementoHandler handler)
		{
			if (canCleanTempMementoHandler != null)
			{
				foreach (Delegate del in canCleanTempMementoHandler.GetInvocationList())
					if (del.Method == handler.Method && ReferenceEquals(del.Target, handler.Target))
						CanCleanTempMementoEvent -= (CanCleanTempMementoHandler)del;
			}
		}
#endif
		#endregion CanCleanTempMemento

		#region EndPropertiesChanged

#if false // repeat of GViewSelectedItems.11.cs
		public delegate void EndPropertiesChangedHandler(object sender, EventArgs e);
		public event EndPropertiesChangedHandler EndPropertiesChangedEvent
		{
			add { endPropertiesChanged += value; }
			remove { endPropertiesChanged -= value; }
		}

		/// <summary>
		/// Same replace-then-add rule as RegisterBeginPropertiesChanged: one subscription per
		/// handler method and target.
		/// </summary>
		public void RegisterEndPropertiesChanged(EndPropertiesChangedHandler handler)
		{
			if (endPropertiesChanged != null)
				UnregisterEndPropertiesChanged(handler);
			EndPropertiesChangedEvent += handler;
		}

		public void UnregisterEndPropertiesChanged(EndPropertiesChangedHandler handler)
		{
			if (endPropertiesChanged != null)
			{
				foreach (Delegate del in endPropertiesChanged.GetInvocationList())
					if (del.Method == handler.Method && ReferenceEquals(del.Target, handler.Target))
						EndPropertiesChangedEvent -= (EndPropertiesChangedHandler)del;
			}
		}
#endif
		#endregion EndPropertiesChanged

		#endregion

		/// <summary>
		/// Drops all begin and end listeners at once, whoever registered them.
		/// </summary>
		private void ClearChangeHandlers()
		{
			endPropertiesChanged = null;
			beginPropertiesChanged = null;
		}

		#region Properties
#if false // repeat of GViewSelectedItems.11.cs
		/// <summary>
		/// Changes made until the matching EndCompoundDo are grouped as one undo step, so every
		/// call needs a matching EndCompoundDo.
		/// </summary>
		public void BeginCompoundDo()
		{
			undoRedoHistory.BeginCompoundDo();
		}

		public bool IsCompoundindDo
		{
			get { return undoRedoHistory.IsCompoundindDo; }
		}

		public void EndCompoundDo()
		{
			undoRedoHistory.EndCompoundDo();
		}

		public PHIObservableCollectionWpf<object> SelectedItems
		{
			get { return selectedItems; }
		}

		/// <summary>
		/// Returns the live dictionary, not a copy, so callers change this object's state directly.
		/// </summary>
		public Dictionary<string, Dictionary<object, PropertyDescriptor>> ObjectProperties
		{
			get { return descriptorCaches; }
		}

		public Dictionary<string, bool?> EqualsProp
		{
			get { return equalityFlags; }
		}
		/// <summary>
		/// Live dictionary, like ObjectProperties.
		/// </summary>
		public Dictionary<string, Dictionary<object, System.Reflection.PropertyInfo>> SubProperties
		{
			get { return propertyInfoGroups; }
		}

		public Dictionary<string, bool?> EqualsSubProp
		{
			get { return cachedEqualityFlags; }
		}
#endif

		#endregion Properties


		#region Methodes

		/// <summary>
		/// Empties the selection and both equality flag maps before the helper caches are cleared.
		/// </summary>
		public void Clear()
		{
			selectedItems.Clear();
			equalityFlags.Clear();
			cachedEqualityFlags.Clear();
			ClearHelpers();
		}
		#endregion Methodes
	}
}
