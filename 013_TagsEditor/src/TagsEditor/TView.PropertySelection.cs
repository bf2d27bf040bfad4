/*
 * Keeps the property panel in step with the tag list's selection. RefreshSelection is the entry
 * point. It skips a selection that has not changed and clears the panel when no tag is selected.
 * For a row whose tag has no name, it rebuilds the wrapper from the document's tag list, then
 * calls SetSelectedProperty. That method builds a property object for the tag, registers change
 * handlers on it and passes it to the enclosing dock. Older property objects are released by a
 * short background thread that only posts ReleaseProperties to the UI dispatcher. Any running
 * disposal thread is joined first, so releases happen in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using Editors;
using TagsEditor.DockableWindow;
using Kernel;
using WPFHelpers.DataVirtualization;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable
    {
        private void RefreshSelection(TagsEditor.Controls.TagsList.TagWrapper tag, bool forceSelection)
        {
            // Returns early when not pasting, the selected index equals the one last handled, and
            // the list's comparison with these flags succeeds.
            if (!isPasting && lastSelectedIndex == TagList.SelectedIndex && TagList.CompareSelectedItemsWithOne(true, false, true)) return;
            if (tag == null)
            {
                // Resetting the remembered index means the next selection is not short-circuited
                // by the check above.
                lastSelectedIndex = -1;
                // The dock is reached as the parent of this grid's parent grid; with no tag, it is
                // shown the document-level property instead.
                if (base.Parent is Grid && (base.Parent as Grid).Parent is TDock)
                {
                    ((base.Parent as Grid).Parent as TDock).OnSelected(((base.Parent as Grid).Parent as TDock).getPropertyForDoc());
                }
                if (disposalThread != null && disposalThread.ThreadState == System.Threading.ThreadState.Running)
                {
                    disposalThread.Join();
                    disposalThread = null;
                }
                // Holds the old references so they can still be released after currentProperty is
                // cleared.
                TProperty prevProperty = currentProperty;
                TProperty prevAlarmProperty = alarmProperty;
                currentProperty = null;
                disposalThread = new Thread(new ParameterizedThreadStart(DisposeUnselectedProperties));
                disposalThread.Priority = ThreadPriority.Highest;
                disposalThread.IsBackground = true;
                disposalThread.Name = "DisposeUnselectedProperties";
                // Argument order matters: DisposeUnselectedProperties reads index 2 as the
                // dispatcher.
                object[] parameters = new object[] { prevProperty, prevAlarmProperty, Dispatcher };
                disposalThread.Start(parameters);
                return;
            }
            // For a nameless tag, the selected row's index is used to fetch the tag from the
            // manager's Tags list. If the index is out of range or any link is null, the original
            // wrapper is passed on unchanged.
            if (tag.Name == null)
            {
                DataWrapper<TagWrapper> selected = TagList.SelectedItem as DataWrapper<TagWrapper>;
                if (selected != null && selected.Index >= 0)
                {
                    IList<object> tags = ((TDocument)Document)?.Manager?.Tags;
                    if (tags != null && tags.Count > selected.Index)
                    {
                        tag = new TagWrapper(this, tags[selected.Index], -1);
                    }
                }
            }
            SetSelectedProperty(tag, forceSelection);
            // Stores -1 when this comparison holds, so the next call is not skipped by the index
            // check.
            if (TagList.CompareSelectedItemsWithOne(false, true, false)) lastSelectedIndex = -1;
            else lastSelectedIndex = TagList.SelectedIndex;
        }


        /// <summary>
        /// Runs on the background thread but releases nothing itself; it posts ReleaseProperties at
        /// Send priority, so the release runs on the UI thread.
        /// </summary>
        private void DisposeUnselectedProperties(object parameters)
        {
            DisposeContext context = new DisposeContext();
            context.Owner = this;
            context.Arguments = parameters as object[];
            (context.Arguments[2] as System.Windows.Threading.Dispatcher).BeginInvoke(new Action(context.ReleaseProperties), System.Windows.Threading.DispatcherPriority.Send);
        }

        public void SetSelectedProperty(TagsEditor.Controls.TagsList.TagWrapper item, bool forceSelection = false)
        {
            if (isPropertyMode) return;
            if (item == null) return;
            // Same tag name, same alarm object and not an array type means nothing to rebuild;
            // array property types are always rebuilt.
            if (currentProperty != null && currentProperty.TagObject != null
                && currentProperty.PGName != null && currentProperty.PGName.Equals(item.Name)
                && alarmProperty == currentProperty
                && !(currentProperty is TPropertyTagArray1Dim)
                && !(currentProperty is TPropertyTagArray2Dim)
                && !(currentProperty is TPropertyTagArray3Dim)) return;
            TDock tDock;
            if (TagList.CompareSelectedItemsWithOne(false, true, false))
            {
                tDock = (base.Parent as Grid)?.Parent as TDock;
                if (tDock != null)
                {
                    tDock.OnSelected(tDock.getPropertyForDoc());
                }
                return;
            }
            // Unless forced, returns when the selected row already wraps this exact item
            // (reference equality).
            if (!forceSelection && TagList.CompareSelectedItemsWithOne(true, false, false))
            {
                DataWrapper<TagWrapper> selected = TagList.SelectedItem as DataWrapper<TagWrapper>;
                if (selected != null && selected.Data == item) return;
            }

            TProperty property = getPropertyForTagObject(item.Name, item.TagObject, ((TDocument)Document).IsDTE);

            if (disposalThread != null && disposalThread.ThreadState == System.Threading.ThreadState.Running)
            {
                disposalThread.Join();
                disposalThread = null;
            }
            // Releases the property from two selections back. For example, after A then B,
            // selecting C releases A's property and keeps B's as lastProperty.
            if (lastProperty != null)
            {
                TProperty prevAlarmProperty = alarmProperty;
                disposalThread = new Thread(new ParameterizedThreadStart(DisposeUnselectedProperties));
                disposalThread.Priority = ThreadPriority.Highest;
                disposalThread.IsBackground = true;
                disposalThread.Name = "DisposeUnselectedProperties";
                object[] parameters = new object[] { lastProperty, prevAlarmProperty, Dispatcher };
                disposalThread.Start(parameters);
            }
            lastProperty = currentProperty;
            currentProperty = null;
            alarmProperty = null;
            currentProperty = property;

            if (currentProperty != null)
            {
                currentProperty.RegisterOnPropertyChanged(TPropertyChanged);
                currentProperty.RegisterOnPropertyChanging(OnTagPropertyChanging);
                currentProperty.RegisterOnUpdateProperty(OnPropertyUpdated);
            }
            // The property is built and hooked even when this view's document is not active, but
            // the dock is only updated when it is.
            if (Document.Editor.Container.ActiveView == null || Document.Editor.Container.ActiveView.Document != Document) return;
            if (TagList.SelectedItem == null) return;
            tDock = (base.Parent as Grid)?.Parent as TDock;
            if (tDock == null) return;
            // Falls back to the raw tag object when no property could be built.
            if (currentProperty != null)
            {
                tDock.OnSelected(currentProperty);
            }
            else
            {
                tDock.OnSelected(item.TagObject);
            }
        }
    }
}
