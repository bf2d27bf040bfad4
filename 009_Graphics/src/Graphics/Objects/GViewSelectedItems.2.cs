using System;
using System.ComponentModel;
using System.Linq;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;

namespace Graphics.Objects
{
    /// <summary>
    ///     For showing various properties of multiple selected items
    /// </summary>
    public partial class GViewSelectedItems
        : IPropertyContainer,
            INotifyPropertyChanged,
            INotifyPropertyChanging,
            IHelpIndex,
            IDisposable,
            ICommonObject
    {
        #region Event Handlers

#if false // repeat of GViewSelectedItems.3.2.cs
        // Occurs when a property is changed.
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Checks whether the properties are being updated by this instance.
            if (isDirty) return;

            // Checks whether the IsCommonPropertyEqual or the error state is changed.
            if (e.PropertyName is "IsCommonPropertyEqual" or "Error") return;

            // Checks whether the item is visible on UI (prevents expanding in UI).
            if (sender is GMultiTagViewer &&
                e.PropertyName is "AllowColumnConfig" or "SelectedColumn" or "GroupBoxVisibility" or "Visibility")
                return;

            // Checks whether the history manager is changing the target.
            if (undoRedoHistory.InUndoRedo) return;

            // Changes are copied only while isBatchSuspended is true. Otherwise the change stays
            // on the sender alone, and the begin and end events are both skipped, so they stay
            // paired.
            if (!isBatchSuspended) return;

            // Gets the corresponding group of the common properties.
            var value = extraValuesByName.SingleOrDefault(x => x.Value == sender);

            // Invokes the begin event before changing the properties.
            var isBrushValue = value.Value is GBrushes;
            if (beginPropertiesChanged != null && !isBrushValue) beginPropertiesChanged();

            // Checks whether the null.
            if (value.Key != null)
            {
                // Guards the indexer below, which would throw KeyNotFoundException for a name with
                // no per-item properties.
                if (ObjectProperties.ContainsKey(value.Key))
                {
                    foreach (var subProperty in ObjectProperties[value.Key])
                        if (subProperty.Value.GetValue(subProperty.Key) is ICommonProperty property)
                        {
                            // Updates the property value.
                            isDirty = true;
                            // isDirty is set around each copy. The PropertyChanged events that
                            // SetValue raises on the other items then return at the top of this
                            // handler instead of being copied back again.
                            property.IsCommonPropertyEqual = true;
                            // Copies the property named by e.PropertyName from the sender to this
                            // item's matching property.
                            property.SetValue(value.Value, e.PropertyName);
                            isDirty = false;
                        }

                    ((ICommonProperty)value.Value).IsCommonPropertyEqual = true;
                }
            }
            else
            {
                // Searches the target among the cached values.
                value = cachedValues.SingleOrDefault(x => x.Value == sender);

                // Checks whether the null.
                if (value.Key != null && SubProperties.ContainsKey(value.Key))
                {
                    foreach (var subPropertyUi in SubProperties[value.Key])
                        // Gets the target property.
                        if (subPropertyUi.Value.GetValue(subPropertyUi.Key, null) is ICommonProperty property)
                        {
                            // Sets the common property state.
                            isDirty = true;
                            // Same re-entrancy guard as in the ObjectProperties branch above.
                            property.IsCommonPropertyEqual = true;
                            property.SetValue(value.Value, e.PropertyName);
                            isDirty = false;
                        }

                    ((ICommonProperty)value.Value).IsCommonPropertyEqual = true;
                    // Only the cached-value path recomputes the common property state after
                    // copying.
                    UpdateCommonPropertyState(value.Key);
                }
            }

            // Checks whether the end event is null.
            if (endPropertiesChanged == null || isBrushValue) return;

            // Invokes the end event when changing the properties.
            endPropertiesChanged();
        }
#endif

        // Occurs during the drag drop operation.
        private void NotifyItemMoving(IDragDropProperty item)
        {
            // Finds the target property.
            var item1 = item;
            // SingleOrDefault gives a pair with a null Key when no notifier matches, which the
            // check below tests. It throws if two entries share the same parent.
            var property = notifiersByName.SingleOrDefault(x => x.Value == item1);

            // Searches for the target in all of the ClipViewControl properties.
            if (property.Key != null)
                foreach (var subProperty in ObjectProperties[property.Key])
                {
                    // Finds the target drag drop property.
                    if (subProperty.Value.GetValue(subProperty.Key) is not IDragDropProperty dragDropProperty) continue;

                    // Raises the drop event for corresponding similar property.
                    dragDropProperty.OnItemMoving();
                }
        }

        // Occurs when a item is moved.
        private void NotifyItemMoved(IDragDropProperty item)
        {
            // Finds the target property.
            var property = notifiersByName.SingleOrDefault(x => x.Value == item);

            // Searches for the target in all of the ClipViewControl properties.
            if (property.Key != null)
                foreach (var subProperty in ObjectProperties[property.Key])
                {
                    // Finds the target drag drop property.
                    if (subProperty.Value.GetValue(subProperty.Key) is not IDragDropProperty dragDropProperty) continue;

                    // Raises the drop event for corresponding similar property.
                    dragDropProperty.OnItemMoved();
                }
        }

        #endregion
    }
}
