/*
 * Tracks shared state for a set of selected objects: caches of descriptors, notifiers and
 * common-property wrappers, plus an undo/redo history bound to the commonProperties dictionary.
 * The constructor builds every container and leaves isBatchSuspended true. Undo and Redo clear
 * that flag only while they restore a property's equality flag. OnCommonPropertyChanging, when
 * hooked to a common property, records a memento of it before it changes. ClearHelpers unhooks
 * those handlers, disposes cached wrappers and empties the history.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using WPFHelpers.Collections;
using Editors;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using PropertyUndo;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IDisposable
    {
		/// <summary>
		/// Resets the selection state. Each value in extraValuesByName and cachedValues is unhooked
		/// and disposed before it is removed, so no wrapper keeps calling back into this instance.
		/// </summary>
		public void ClearHelpers()
		{
        	descriptorCaches.Clear();
        	notifiersByName.Clear();
        	propertyInfoGroups.Clear();
        	notifyTargets.Clear();
        	ClearChangeHandlers();
        	commonProperties.Clear();
        	undoRedoHistory.Clear();
        	// Taking entry 0 and removing it on each pass avoids changing the dictionary inside a
        	// foreach, which would throw.
        	while (extraValuesByName.Count > 0)
        	{
 				KeyValuePair<string, object> kvpT = extraValuesByName.ElementAt(0);
        		// Only ICommonProperty values can hold the two handlers, so only they are
        		// unregistered; other values are just disposed when they are IDisposable.
        		if (kvpT.Value is ICommonProperty)
        		{
        			(kvpT.Value as ICommonProperty).UnregisterOnPropertyChanging(OnCommonPropertyChanging);
        			(kvpT.Value as ICommonProperty).UnregisterOnPropertyChanged(OnItemPropertyChanged);
        		}
        		if (kvpT.Value is IDisposable)
        			(kvpT.Value as IDisposable).Dispose();
        		extraValuesByName.Remove(kvpT.Key);
        	}
        	while (cachedValues.Count > 0)
        	{
 				KeyValuePair<string, object> kvpT = cachedValues.ElementAt(0);
        		if (kvpT.Value is ICommonProperty)
        		{
        			(kvpT.Value as ICommonProperty).UnregisterOnPropertyChanging(OnCommonPropertyChanging);
        			(kvpT.Value as ICommonProperty).UnregisterOnPropertyChanged(OnItemPropertyChanged);
        		}
        		if (kvpT.Value is IDisposable)
        			(kvpT.Value as IDisposable).Dispose();
        		cachedValues.Remove(kvpT.Key);
        	}
        	extraValuesByName.Clear();
        	cachedValues.Clear();
        	commonObject = null;
		}
		
        public GViewSelectedItems()
        {
        	selectedItems = new RENRIVANObservableCollectionWpf<object>();
        	descriptorCaches = new Dictionary<string, Dictionary<object, PropertyDescriptor>>();
        	equalityFlags = new Dictionary<string, bool?>();
        	propertyInfoGroups = new Dictionary<string, Dictionary<object, PropertyInfo>>();
        	cachedEqualityFlags = new Dictionary<string, bool?>();
        	notifiersByName = new Dictionary<string, INotifyPropertyChanged>();
        	notifyTargets = new Dictionary<string, INotifyPropertyChanged>();
        	instanceNotifiers = new Dictionary<string, INotifyPropertyChanged>();
        	commonProperties = new Dictionary<string, ICommonProperty>();
        	// The history is built on the same commonProperties instance, so it works on the
        	// dictionary this class fills, not on a copy.
        	undoRedoHistory = new GraphicsUndoRedoHistory<Dictionary<string, ICommonProperty>>(commonProperties);
        	// Starts suspended; Undo and Redo set it to false only for the span of their restore
        	// step.
        	isBatchSuspended = true;
        	parentName = "";
        	extraValuesByName = new Dictionary<string, object>();
        	cachedValues = new Dictionary<string, object>();
        }

        /// <summary>
        /// Returns false only when there is nothing to undo. After a step is undone it returns
        /// true, even when the entry was not a property memento.
        /// </summary>
        public bool Undo()
        {
            if (undoRedoHistory.CanUndo)
            {
                // Peek before calling Undo, because Undo moves the entry off the undo stack.
                PropertyMemento.PropertyValueMemento memento = undoRedoHistory.PeekUndo() as PropertyMemento.PropertyValueMemento;
                
                ICommonProperty property;
                
                undoRedoHistory.Undo();
                if (memento == null)
                    return true;
                
                property = memento.GetValue() as ICommonProperty;
                if (property == null)
                    return true;
                
                try
                {
                    isBatchSuspended = false;
                    // Prefers the live wrapper stored under the same name over the memento's
                    // clone. For a memento named "Fill", when extraValuesByName holds "Fill", that
                    // stored instance gets the restored flag; otherwise the cloned value is
                    // updated.
                    if (this.extraValuesByName.ContainsKey(memento.PropertyName))
                    {
                        property = extraValuesByName[memento.PropertyName] as ICommonProperty;
                    }
                    else if (cachedValues.ContainsKey(memento.PropertyName))
                    {
                        property = cachedValues[memento.PropertyName] as ICommonProperty;
                    }
                    
                    property.IsCommonPropertyEqual = memento.GetWasVisible();
                    if (memento.GetIsCommon())
                    {
                        UpdateCommonPropertyState(memento.PropertyName);
                    }
                }
                finally
                {
                    isBatchSuspended = true;
                }
                
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Mirrors Undo, but uses PeekRedo and Redo to read and replay the entry.
        /// </summary>
        public bool Redo()
        {
            if (undoRedoHistory.CanRedo)
            {
                PropertyMemento.PropertyValueMemento memento = undoRedoHistory.PeekRedo() as PropertyMemento.PropertyValueMemento;
                
                ICommonProperty property;
                
                undoRedoHistory.Redo();
                if (memento == null)
                    return true;
                
                property = memento.GetValue() as ICommonProperty;
                if (property == null)
                    return true;
                
                try
                {
                    isBatchSuspended = false;
                    if (extraValuesByName.ContainsKey(memento.PropertyName))
                    {
                        property = extraValuesByName[memento.PropertyName] as ICommonProperty;
                    }
                    else if (cachedValues.ContainsKey(memento.PropertyName))
                    {
                        property = cachedValues[memento.PropertyName] as ICommonProperty;
                    }
                    
                    property.IsCommonPropertyEqual = memento.GetWasVisible();
                    if (memento.GetIsCommon())
                    {
                        UpdateCommonPropertyState(memento.PropertyName);
                    }
                }
                finally
                {
                    isBatchSuspended = true;
                }
                
                return true;
            }
            else
            {
                return false;
            }
        }
		
        private void OnCommonPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Skips recording while the history is replaying, so restoring a value adds no new
            // mementos.
            if (undoRedoHistory.InUndoRedo)
                return;
            if (commonProperties.Values.ToList().Contains(sender as ICommonProperty) == false)
                return;
            // The index is the sender's position among the dictionary values, and ElementAt reads
            // the pair at that position. If the sender is the second value, index is 1 and entry
            // is the second key and value pair.
            Int32 index = commonProperties.Values.ToList().IndexOf(sender as ICommonProperty);
            KeyValuePair<string, ICommonProperty> entry = commonProperties.ElementAt(index);
            PropertyMemento.PropertyValueMemento memento = null;
            
            // For GBrushes the memento is named by the changed sub-property in e.PropertyName, not
            // the dictionary key. The clone snapshots the value before it changes. The third
            // argument records whether the wrapper is one of the cachedValues.
            if (entry.Value is GBrushes)
                memento = new PropertyMemento.PropertyValueMemento(index, e.PropertyName, this.cachedValues.Values.Contains(entry.Value), (entry.Value as ICloneable).Clone(), entry.Value.IsCommonPropertyEqual);
            else
                memento = new PropertyMemento.PropertyValueMemento(index, entry.Key, this.cachedValues.Values.Contains(entry.Value), (entry.Value as ICloneable).Clone(), entry.Value.IsCommonPropertyEqual);
            
            if (memento == null)
            	return;
            
            // Pushes the snapshot onto the undo stack, so a later Undo can restore it.
            undoRedoHistory.Do(memento);
        }
        
    }
}
