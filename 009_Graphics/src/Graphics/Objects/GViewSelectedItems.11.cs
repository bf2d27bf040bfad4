using Editors;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Graphics.Mementos;
using WPFHelpers.Collections;

namespace Graphics.Objects;

[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GViewSelectedItems")]
public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
{
#if false // repeat of GViewSelectedItems.10.cs (the handlers GView registers take no sender)
        public delegate void BeginPropertiesChangedHandler(GViewSelectedItems sender);
#endif
        public event BeginPropertiesChangedHandler BeginPropertiesChangedEvent
        {
            add { beginChangedHandler += value; }
            remove { beginChangedHandler -= value; }
        }
        /// <summary>
        /// Removes any handler with the same method and target before adding, so repeated registration
        /// leaves a single subscription per method and target and the notice is raised once.
        /// </summary>
        public void RegisterBeginPropertiesChanged(BeginPropertiesChangedHandler handler)
	    {
		    // With no subscribers there is nothing to match, and the handler is added directly.
		    if (beginChangedHandler != null)
		    {
			    UnegisterBeginPropertiesChanged(handler);
		    }
		    BeginPropertiesChangedEvent += handler;
        }
        public void UnegisterBeginPropertiesChanged(BeginPropertiesChangedHandler handler)
        {
	        if (beginChangedHandler != null)
	        {
		        // Matching is by handler.Method and handler.Target, so only a subscribed delegate
		        // with the same method on the same target instance is removed.
		        Delegate[] del = beginChangedHandler.GetInvocationList();
		        for (int i = 0; i < del.Length; i++)
		        {
			        Delegate temp = del[i];
			        if (temp.Method == handler.Method && ReferenceEquals(temp.Target, handler.Target))
			        {
				        // Removal goes through the event accessor, which leaves the invocation
				        // list being walked as it was, so the loop stays valid while entries are
				        // removed.
				        BeginPropertiesChangedEvent -= (BeginPropertiesChangedHandler)temp;
			        }
		        }
	        }
        }
        private BeginPropertiesChangedHandler beginChangedHandler;

#if false // repeat of GViewSelectedItems.10.cs (the handlers GView registers take no sender)
		public delegate void CanCleanTempMementoHandler(GViewSelectedItems sender);
#endif
		public event CanCleanTempMementoHandler CanCleanTempMementoEvent
		{
			add { canCleanTempMemento += value; }
			remove { canCleanTempMemento -= value; }
		}
		/// <summary>
		/// Same once-only rule as RegisterBeginPropertiesChanged: an existing handler with the same
		/// method and target is removed first.
		/// </summary>
		public void RegisterCanCleanTempMemento(CanCleanTempMementoHandler handler)
		{
			if (canCleanTempMemento != null)
			{
				UnregisterCanCleanTempMemento(handler);
			}
			CanCleanTempMementoEvent += handler;
		}
		public void UnregisterCanCleanTempMemento(CanCleanTempMementoHandler handler)
		{
			if (canCleanTempMemento != null)
			{
				Delegate[] del = canCleanTempMemento.GetInvocationList();
				for (int i = 0; i < del.Length; i++)
				{
					Delegate temp = del[i];
					if (temp.Method == handler.Method && ReferenceEquals(temp.Target, handler.Target))
					{
						CanCleanTempMementoEvent -= (CanCleanTempMementoHandler)temp;
					}
				}
			}
		}
		private CanCleanTempMementoHandler canCleanTempMemento;

#if false // repeat of GViewSelectedItems.10.cs (the handlers GView registers take no sender)
		public delegate void EndPropertiesChangedHandler(GViewSelectedItems sender);
#endif
		public event EndPropertiesChangedHandler EndPropertiesChangedEvent
		{
			add { endChangedHandler += value; }
			remove { endChangedHandler -= value; }
		}
		/// <summary>
		/// Same once-only rule as RegisterBeginPropertiesChanged, applied to the end-of-change
		/// notice.
		/// </summary>
		public void RegisterEndPropertiesChanged(EndPropertiesChangedHandler handler)
		{
			if (endChangedHandler != null)
			{
				UnregisterEndPropertiesChanged(handler);
			}
			EndPropertiesChangedEvent += handler;
		}
		public void UnregisterEndPropertiesChanged(EndPropertiesChangedHandler handler)
		{
			if (endChangedHandler != null)
			{
				Delegate[] del = endChangedHandler.GetInvocationList();
				for (int i = 0; i < del.Length; i++)
				{
					Delegate temp = del[i];
					if (temp.Method == handler.Method && ReferenceEquals(temp.Target, handler.Target))
					{
						EndPropertiesChangedEvent -= (EndPropertiesChangedHandler)temp;
					}
				}
			}
		}
		private EndPropertiesChangedHandler endChangedHandler;
        /// <summary>
        /// Clears only the begin and end subscriptions; handlers on canCleanTempMemento stay
        /// attached.
        /// </summary>
        private void ClearEventHandlers()
	    {
		    endChangedHandler = null;
		    beginChangedHandler = null;
	    }

        private WPFHelpers.Collections.PHIObservableCollectionWpf<object> selectedItems;
        public WPFHelpers.Collections.PHIObservableCollectionWpf<object> SelectedItems => selectedItems;

        /// <summary>
        /// Keyed by property name, then by selected object, giving each object's own descriptor for
        /// that property.
        /// </summary>
        private Dictionary<string, Dictionary<object, PropertyDescriptor>> objectPropertyDescriptors;
        public Dictionary<string, Dictionary<object, PropertyDescriptor>> ObjectProperties => objectPropertyDescriptors;

        /// <summary>
        /// One entry per property name; the value is nullable, so a property can be marked as
        /// neither equal nor different.
        /// </summary>
        private Dictionary<string, bool?> EqualityStates;
        public Dictionary<string, bool?> EqualsProp => EqualityStates ;

        private Dictionary<string, Dictionary<object, PropertyInfo>> subProperties;
        public Dictionary<string, Dictionary<object, PropertyInfo>> SubProperties => subProperties;

        private Dictionary<string, bool?> ChangeFlags;
        public Dictionary<string, bool?> EqualsSubProp => ChangeFlags;

        private Dictionary<string, INotifyPropertyChanged> PropertyContainers;
		
        private Dictionary<string, INotifyPropertyChanged> ChangedContainers;
		private Dictionary<string, INotifyPropertyChanged> Subscriptions;
	    /// <summary>
	    /// Calls between BeginCompoundDo and EndCompoundDo are grouped by the undo history, so each
	    /// Begin needs a matching End.
	    /// </summary>
	    public void BeginCompoundDo()
		{
			undoRedoHistory.BeginCompoundDo();
		}
		public bool IsCompoundindDo => undoRedoHistory.IsCompoundindDo;

		public void EndCompoundDo()
		{
			undoRedoHistory.EndCompoundDo();
		}
		private Dictionary<string, ICommonProperty> commonProperties;
        private GraphicsUndoRedoHistory<Dictionary<string, ICommonProperty>> undoRedoHistory;

        private bool isIdle;

        private string parentName;

        private bool isDragging;

        private Dictionary<string, object> ActiveProperties;

        private Dictionary<string, object> PendingProperties;
        private object CurrentItem;

        private bool forceUpdate;

        private List<object> itemsList;


        private PropertyChangedEventHandler propertyChangedHandler;
        private PropertyChangingEventHandler propertyChangingHandler;
        private static GViewSelectedItems defaultInstance;
    }
