/*
 * Handles tag selection in this view and publishes a matching property object to the enclosing
 * dock container. ApplySelection filters out repeated selections and rebuilds a nameless wrapper.
 * It then hands the item to SetSelectedProperty, or on null resets to the document-level property.
 * SetSelectedProperty builds the tag's property, rotates currentProperty into lastProperty, hooks
 * handlers and notifies the container. Both methods share backgroundThread: a running helper is
 * joined before another is started.
 */
using Core.Classes;
using Core.Global;
using Editors;
using Editors.Helpers;
using Editors.Manager;
using System;
using System.Windows.Controls;
using System.ComponentModel;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using System.Diagnostics;
using WPFHelpers.DataVirtualization;
using System.Threading;
using System.Windows.Threading;
using TagsEditor.DockableWindow;

namespace TagsEditor
{
	public partial class TView : Grid, IView, ISelectable, IDisposable
	{
        #region editor methods
        /// <summary>
        /// forceSelection is passed through to SetSelectedProperty, where it bypasses the same-item
        /// check.
        /// </summary>
        private void ApplySelection(TagWrapper item, bool forceSelection)
        {
            // The early exit needs an editable view, the same index as the previous call and the
            // list check to pass.
            if (isReadOnly == false && lastSelectedIndex == TagList.SelectedIndex)
            {
                if (TagList.CompareSelectedItemsWithOne(true, false, true) == true)
                    return;
            }

            if (item != null)
            {
                // A wrapper without a name is replaced by one built from the manager's tag at the
                // selected row's index; a negative index keeps the item as is.
                if (item.Name == null && TagList.SelectedItem is DataWrapper<TagWrapper> selectedTag && selectedTag.Index >= 0)
                    item = new TagWrapper(this, ((TDocument)Document).Manager.Tags[selectedTag.Index]);

                SetSelectedProperty(item, forceSelection);

                // Setting -1 means the next call cannot match the top check unless SelectedIndex
                // is also -1.
                if (TagList.CompareSelectedItemsWithOne(false, true, false) == true)
                    lastSelectedIndex = -1;
                else
                    lastSelectedIndex = TagList.SelectedIndex;
                return;
            }

            // With no item, the container is shown the property for the whole document.
            lastSelectedIndex = -1;

            if (base.Parent is Grid parentGrid && parentGrid.Parent is TDock container)
                container.OnSelected(container.getPropertyForDoc());

            // Only a helper in the Running state is waited for.
            if (backgroundThread != null && backgroundThread.ThreadState == System.Threading.ThreadState.Running)
            {
                backgroundThread.Join();
                backgroundThread = null;
            }

            // Both references are captured before currentProperty is cleared, so the helper still
            // receives them.
            TProperty unselectedProperty = currentProperty;
            TProperty unselectedDetailProperty = alarmProperty;
            currentProperty = null;

            backgroundThread = new Thread(new ParameterizedThreadStart(DisposeUnselectedProperties));
            backgroundThread.Priority = ThreadPriority.Highest;
            backgroundThread.IsBackground = true;
            backgroundThread.Name = "DisposeUnselectedProperties";
            // Order matters: DisposeUnselectedProperties reads the Dispatcher from index 2.
            object[] parameters = new object[] { unselectedProperty, unselectedDetailProperty, base.Dispatcher };
            backgroundThread.Start(parameters);
        }

        public void SetSelectedProperty(TagWrapper item, bool forceSelection = false)
        {
            TProperty selectedProperty = null;

            if (isAlarmMode)
                return;

            if (item == null)
                return;

            if (currentProperty != null && currentProperty.TagObject != null && currentProperty.PGName != null)
            {
                // The same name with alarmProperty being the same object means the tag is already
                // shown; array property types are excluded from this shortcut and are always
                // rebuilt.
                if (currentProperty.PGName.Equals(item.Name) == true && alarmProperty == currentProperty
                    && !(currentProperty is TPropertyTagArray1Dim)
                    && !(currentProperty is TPropertyTagArray2Dim)
                    && !(currentProperty is TPropertyTagArray3Dim))
                    return;
            }

            // When this list check passes, the container gets the document-level property instead
            // of a tag property.
            if (TagList.CompareSelectedItemsWithOne(false, true, false) == true)
            {
                if (base.Parent is Grid docGrid && docGrid.Parent is TDock docContainer)
                    docContainer.OnSelected(docContainer.getPropertyForDoc());
                return;
            }

            // Without forceSelection, reselecting the same wrapper object the list holds is
            // ignored.
            if (forceSelection == false && TagList.CompareSelectedItemsWithOne(true, false, false) == true)
            {
                if (TagList.SelectedItem is DataWrapper<TagWrapper> selectedTag && selectedTag.Data == item)
                    return;
            }

            selectedProperty = getPropertyForTagObject(item.Name, item.TagObject, ((TDocument)Document).IsDTE);

            if (backgroundThread != null && backgroundThread.ThreadState == System.Threading.ThreadState.Running)
            {
                backgroundThread.Join();
                backgroundThread = null;
            }

            // The previous lastProperty goes to a new helper before the fields rotate below.
            if (lastProperty != null)
            {
                TProperty lastDetailProperty = alarmProperty;
                backgroundThread = new Thread(new ParameterizedThreadStart(DisposeUnselectedProperties));
                backgroundThread.Priority = ThreadPriority.Highest;
                backgroundThread.IsBackground = true;
                backgroundThread.Name = "DisposeUnselectedProperties";
                object[] parameters = new object[] { lastProperty, lastDetailProperty, base.Dispatcher };
                backgroundThread.Start(parameters);
            }

            // After this rotation, the next call passes the current property to a helper.
            lastProperty = currentProperty;
            currentProperty = null;
            alarmProperty = null;
            currentProperty = selectedProperty;

            // If no property could be built, the raw TagObject goes to the container, but only
            // when this document's view is active and a row is selected.
            if (currentProperty == null)
            {
                if (Document.Editor.Container.ActiveView == null || Document.Editor.Container.ActiveView.Document != Document)
                    return;

                if (TagList.SelectedItem == null)
                    return;

                if (base.Parent is Grid tagGrid && tagGrid.Parent is TDock tagContainer)
                    tagContainer.OnSelected(item.TagObject);
                return;
            }

            // Handlers are attached before the active-view check, so they stay hooked even when
            // the container is not notified.
            currentProperty.RegisterOnPropertyChanged(TPropertyChanged);
            currentProperty.RegisterOnPropertyChanging(HandlePropertyChanging);
            currentProperty.RegisterOnUpdateProperty(OnUpdateProperty);

            if (Document.Editor.Container.ActiveView == null || Document.Editor.Container.ActiveView.Document != Document)
                return;

            if (TagList.SelectedItem == null)
                return;

            if (!(base.Parent is Grid parentGrid) || !(parentGrid.Parent is TDock container))
                return;
            container.OnSelected(currentProperty);
        }
        #region method

        /// <summary>
        /// disposes the unselected properties
        /// </summary>
        private void DisposeUnselectedProperties(object parameters)
        {
            // Expects the three-element array built by the callers: property, detail property,
            // Dispatcher.
            object[] parametersUser = parameters as object[];

            (parametersUser[2] as System.Windows.Threading.Dispatcher).BeginInvoke(new Action(() =>
            {
                // Runs on the dispatcher thread at Send priority and blocks until the thread in
                // backgroundThread leaves the Running state, then clears the field.
                while ((backgroundThread != null) && (backgroundThread.ThreadState == System.Threading.ThreadState.Running))
                {
                    backgroundThread.Join();
                }
                backgroundThread = null;
            }), DispatcherPriority.Send);
        }
        #endregion
        #endregion
    }
}
