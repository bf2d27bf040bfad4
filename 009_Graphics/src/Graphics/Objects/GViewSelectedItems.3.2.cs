using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Controls;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Microsoft.Win32;
using Newtonsoft.Json;
using SYROZA.SymbolFactory.API;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        #region Events

        /// <summary>
        /// Copies a changed common property to all selected items that hold it
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (isDragging) return;

            // These names report state of the shared view itself, so copying them would loop edits
            // back into the selection.
            if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error") return;

            if (sender is GMultiTagViewer && (e.PropertyName == "AllowColumnConfig" || e.PropertyName == "SelectedColumn"
                || e.PropertyName == "GroupBoxVisibility" || e.PropertyName == "Visibility"))
                return;

            // Edits raised while undo or redo replays, or while the view is not idle, are not
            // copied again to the items.
            if (undoRedoHistory.InUndoRedo || !isIdle) return;

            // The sender is the shared property object, so its key is found by reference; a sender
            // held twice throws here.
            KeyValuePair<string, object> remember = ActiveProperties.SingleOrDefault(c => c.Value == sender);
            bool isBrush = remember.Value is GBrushes;
            if (beginChangedHandler != null && !isBrush)
                beginChangedHandler();

            if (remember.Key != null)
            {
                if (ObjectProperties.ContainsKey(remember.Key))
                {
                    foreach (var v in ObjectProperties[remember.Key])
                    {
                        var temp = v.Value.GetValue(v.Key) as ICommonProperty;
                        if (temp != null)
                        {
                            // The flag keeps the item's own change notice from re-entering this
                            // handler and copying the value back.
                            isDragging = true;
                            temp.IsCommonPropertyEqual = true;
                            temp.SetValue(remember.Value, e.PropertyName);
                            isDragging = false;
                        }
                    }

                    ((ICommonProperty)remember.Value).IsCommonPropertyEqual = true;
                }
            }
            else
            {
                // A sender not among the active properties may be a pending sub-property, which
                // uses its own item map.
                remember = PendingProperties.SingleOrDefault(c => c.Value == sender);
                if (remember.Key != null && SubProperties.ContainsKey(remember.Key))
                {
                    foreach (var v in SubProperties[remember.Key])
                    {
                        var temp = v.Value.GetValue(v.Key) as ICommonProperty;
                        if (temp != null)
                        {
                            isDragging = true;
                            temp.IsCommonPropertyEqual = true;
                            temp.SetValue(remember.Value, e.PropertyName);
                            isDragging = false;
                        }
                    }

                    ((ICommonProperty)remember.Value).IsCommonPropertyEqual = true;
                    // After a sub-property copy its equality state is worked out again, since
                    // active properties are marked equal directly instead.
                    UpdateCommonPropertyState(remember.Key);
                }
            }

            if (endChangedHandler != null && !isBrush)
                endChangedHandler();
        }

#if false // repeat of GViewSelectedItems.2.cs (NotifyItemMoving/NotifyItemMoved, the ones GViewSelectedItems.6 registers)
        /// <summary>
        /// Tells the matching drag and drop properties of the selected items that moving started
        /// </summary>
        void NotifyItemsMoving(IDragDropProperty o)
        {
            // Containers are keyed by the runtime type name of the dragged object, so only items
            // of that exact type are told.
            var temp = PropertyContainers.SingleOrDefault(t => t.Key == o.Object.GetType().Name);
            if (temp.Key != null)
                foreach (var v in ObjectProperties[temp.Key])
                {
                    var x = v.Value.GetValue(v.Key) as IDragDropProperty;
                    if (x != null)
                        x.OnItemMoving();
                }

        }

        /// <summary>
        /// Tells the matching drag and drop properties of the selected items that moving ended
        /// </summary>
        void NotifyItemsMoved(IDragDropProperty o)
        {
            var temp = PropertyContainers.SingleOrDefault(t => t.Key == o.Object.GetType().Name);
            if (temp.Key != null)
                foreach (var v in ObjectProperties[temp.Key])
                {
                    var x = v.Value.GetValue(v.Key) as IDragDropProperty;
                    if (x != null)
                        x.OnItemMoved();
                }

        }
#endif

        #endregion

        /// <summary>
        /// Builds the properties shared by all selected items and drops those not held by every item
        /// </summary>
        public PropertyDescriptorCollection GetSelectionCommonProperties()
        {
            // Each item narrows the running list, starting from null, so an empty selection leaves
            // it null and gives an empty collection.
            List<PropertyDescriptor> common = null;
            foreach (var item in selectedItems)
                common = MergeCommonProperties(common, item);

            // A copy is walked because entries are removed from the dictionary inside the loop.
            foreach (var property in new Dictionary<string, Dictionary<object, PropertyDescriptor>>(objectPropertyDescriptors))
            {
                // A property kept only when one descriptor exists per selected item, so a property
                // missing from any item is dropped from the containers and equality states too.
                if (property.Value.Count == SelectedItems.Count)
                    continue;

                objectPropertyDescriptors.Remove(property.Key);
                PropertyContainers.Remove(property.Key);
                EqualityStates.Remove(property.Key);
            }

            return new PropertyDescriptorCollection(common == null ? new PropertyDescriptor[0] : common.ToArray());
        }
    }
}
