using System;
using System.Collections.Generic;
using System.ComponentModel;
using Editors;
using Kernel.Helpers;
using System.Linq;
using System.Reflection;
using WPFHelpers.Collections;
using Graphics.Objects.Properties;
using Graphics.Mementos;
using IMementoProper = Memento.IMemento<System.Collections.Generic.Dictionary<string, Kernel.Helpers.ICommonProperty>>;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        #region CommonProperty managing

#if false // repeat of GViewSelectedItems.cs
        public void Clear()
        {
            selectedItems.Clear();

            // Clearing the selection also drops every cached descriptor, container and common
            // property, because they describe only the items that were selected.
            ClearHelpers();

            EqualityStates.Clear();
            ChangeFlags.Clear();
        }
#endif

        public void ClearHelpers()
        {
            objectPropertyDescriptors.Clear();
            PropertyContainers.Clear();

            subProperties.Clear();
            ChangedContainers.Clear();

            ClearEventHandlers();

            commonProperties.Clear();
            // The recorded steps point at properties that are being torn down here, so the history
            // is emptied together with them.
            undoRedoHistory.Clear();

            // Entries are removed one at a time because a dictionary cannot be changed while it is
            // being enumerated. Handlers are detached before Dispose, so no change event reaches
            // this object from a disposed property.
            while (ActiveProperties.Count > 0)
            {
                var toRemove = ActiveProperties.ElementAt(0);

                if (toRemove.Value is ICommonProperty)
                {
                    ((ICommonProperty)toRemove.Value).UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    ((ICommonProperty)toRemove.Value).UnregisterOnPropertyChanged(OnItemPropertyChanged);
                }
                if (toRemove.Value is IDisposable)
                {
                    ((IDisposable)toRemove.Value).Dispose();
                }

                ActiveProperties.Remove(toRemove.Key);
            }

            // Pending properties get the same teardown as active ones: detach the handlers,
            // dispose, then remove.
            while (PendingProperties.Count > 0)
            {
                var toRemove = PendingProperties.ElementAt(0);

                if (toRemove.Value is ICommonProperty)
                {
                    ((ICommonProperty)toRemove.Value).UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    ((ICommonProperty)toRemove.Value).UnregisterOnPropertyChanged(OnItemPropertyChanged);
                }
                if (toRemove.Value is IDisposable)
                {
                    ((IDisposable)toRemove.Value).Dispose();
                }

                PendingProperties.Remove(toRemove.Key);
            }

            ActiveProperties.Clear();
            PendingProperties.Clear();

            CurrentItem = null;
        }

        #endregion

        public GViewSelectedItems()
        {
            selectedItems = new PHIObservableCollectionWpf<object>();

            objectPropertyDescriptors = new Dictionary<string, Dictionary<object, PropertyDescriptor>>();
            EqualityStates = new Dictionary<string, bool?>();

            subProperties = new Dictionary<string, Dictionary<object, PropertyInfo>>();
            ChangeFlags = new Dictionary<string, bool?>();

            PropertyContainers = new Dictionary<string, INotifyPropertyChanged>();
            ChangedContainers = new Dictionary<string, INotifyPropertyChanged>();
            Subscriptions = new Dictionary<string, INotifyPropertyChanged>();

            commonProperties = new Dictionary<string, ICommonProperty>();

            // The object starts idle; only Undo and Redo set isIdle to false, and only for the
            // time they run.
            isIdle = true;
            parentName = "";

            ActiveProperties = new Dictionary<string, object>();
            PendingProperties = new Dictionary<string, object>();

            commonProperties = new Dictionary<string, ICommonProperty>();

            // The history is bound to this commonProperties instance. ClearHelpers therefore
            // clears the dictionary in place rather than replacing it, which keeps the two linked.
            undoRedoHistory = new GraphicsUndoRedoHistory<Dictionary<string, ICommonProperty>>(commonProperties);
        }

        #region CommonProperties undo / redo

        /// <summary>
        /// Undo last operation
        /// </summary>
        /// <returns></returns>
        public bool Undo()
        {
            // Returns false only when there is nothing to undo. Steps that are not property value
            // mementos still count as undone and return true.
            if (!undoRedoHistory.CanUndo)
            {
                return false;
            }

            Kernel.Helpers.ICommonProperty ICprp; ;
            // Peek before Undo so that the memento for the step being undone is the one read; Undo
            // moves it to the redo side.
            var mometoICopro = undoRedoHistory.PeekUndo() as global::Mementos.PropertyMemento.PropertyValueMemento;

            undoRedoHistory.Undo();

            if (mometoICopro == null)
            {
                return true;
            }

            ICprp = mometoICopro.GetValue() as Kernel.Helpers.ICommonProperty;

            if (ICprp == null)
            {
                return true;
            }

            // isIdle stays false while the restored state is applied. The finally block resets it
            // even if the update throws.
            isIdle = false;

            try
            {
                // The live instance from ActiveProperties is preferred, then PendingProperties. If
                // neither holds the name, the value taken from the memento is updated instead.
                if (ActiveProperties.ContainsKey(mometoICopro.PropertyName))
                {
                    ICprp = ActiveProperties[mometoICopro.PropertyName] as Kernel.Helpers.ICommonProperty;
                }
                else if (PendingProperties.ContainsKey(mometoICopro.PropertyName))
                {
                    ICprp = PendingProperties[mometoICopro.PropertyName] as Kernel.Helpers.ICommonProperty;
                }

                // Restores the equality flag that was captured together with the value when the
                // change was recorded.
                ICprp.IsCommonPropertyEqual = mometoICopro.GetShowGridConfig();

                if (mometoICopro.GetEqualityCheck())
                {
                    UpdateCommonPropertyState(mometoICopro.PropertyName);
                }
            }
            finally
            {
                isIdle = true;
            }

            return true;
        }
        /// <summary>
        /// Redo last Undo operation
        /// </summary>
        /// <returns></returns>
        public bool Redo()
        {
            Kernel.Helpers.ICommonProperty ICprp; ;

            if (!undoRedoHistory.CanRedo)
            {
                return false;
            }

            // Peek before Redo for the same reason as in Undo.
            var memento = undoRedoHistory.PeekRedo() as global::Mementos.PropertyMemento.PropertyValueMemento;

            undoRedoHistory.Redo();

            if (memento == null)
            {
                return true;
            }

            ICprp = memento.GetValue() as Kernel.Helpers.ICommonProperty;

            if (ICprp == null)
            {
                return true;
            }

            try
            {
                isIdle = false;

                if (ActiveProperties.ContainsKey(memento.PropertyName))
                {
                    ICprp = ActiveProperties[memento.PropertyName] as Kernel.Helpers.ICommonProperty;
                }
                else if (PendingProperties.ContainsKey(memento.PropertyName))
                {
                    ICprp = PendingProperties[memento.PropertyName] as Kernel.Helpers.ICommonProperty;
                }

                ICprp.IsCommonPropertyEqual = memento.GetShowGridConfig();

                if (memento.GetEqualityCheck())
                {
                    UpdateCommonPropertyState(memento.PropertyName);
                }
            }
            finally
            {
                isIdle = true;
            }

            return true;
        }

        #endregion

        private void OnCommonPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Changes raised while the history itself is undoing or redoing are not recorded, so
            // replaying a step never adds a new history entry.
            if (!undoRedoHistory.InUndoRedo)
            {
                // The memento stores the property's position in commonProperties, found by
                // reference. A sender that is not registered there gives -1 and is ignored.
                var indexOf = commonProperties.Values.ToList().IndexOf(sender as ICommonProperty);

                if (indexOf == -1)
                {
                    return;
                }

                var currentProperty = commonProperties.ElementAt(indexOf);

                global::Mementos.PropertyMemento.PropertyValueMemento memento;

                //special case pour le brush pour le undo/redo
                if (currentProperty.Value is Objects.Properties.GBrushes)
                {
                    // Brush edits are recorded under the changed sub-property's name from the
                    // event, not under the dictionary key. Undo and redo then look that name up in
                    // ActiveProperties and PendingProperties.
                    memento = new global::Mementos.PropertyMemento.PropertyValueMemento(indexOf, e.PropertyName,
                                                      PendingProperties.Values.Contains(currentProperty.Value),
                                                     ((ICloneable)currentProperty.Value).Clone(),
                                                     currentProperty.Value.IsCommonPropertyEqual);
                }
                else
                {
                    memento = new global::Mementos.PropertyMemento.PropertyValueMemento(indexOf, currentProperty.Key,
                                                     PendingProperties.Values.Contains(currentProperty.Value),
                                                     ((ICloneable)currentProperty.Value).Clone(),
                                                     currentProperty.Value.IsCommonPropertyEqual);
                }

                if (memento != null)
                {
                    undoRedoHistory.Do(memento);
                }
            }
        }
    }
}
