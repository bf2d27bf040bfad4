/*
 * Tears down the driver editor view: it detaches the view's handlers from static notifiers, the
 * tags grid and the loaded document, then disposes the item collections it holds and drops its
 * references. Managed cleanup runs only when called with disposing true, and only once, because of
 * the isDisposed flag. Every cleanup step sits in a single try block, so an exception stops the
 * remaining steps without escaping, and the flag is still set afterwards.
 */
using System;
using System.ComponentModel;
using System.Runtime.Loader;
using System.Windows;
using System.Windows.Controls;

using Editors;
using Editors.Controls;
using Editors.Dialogs;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using Memento;
using WPFHelpers;
using WPFHelpers.Controls;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// Disposes the view
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against repeated calls, so a second Dispose does nothing.
            if (!isDisposed)
            {
                // A false argument skips all managed cleanup and only marks the view as disposed.
                if (disposing)
                {
                    try
                    {
                        // Static and shared publishers keep references to this view through these
                        // delegates. Removing them lets the view be collected and stops callbacks
                        // arriving after teardown.
                        ViewUpdater.UnregisterUpdateOpenedViewGridEvent(RemoveItemsByTag);
                        TagManager.UnregisterOnTagManagerReloaded(ScheduleRefresh);
                        this.PreviewMouseDown -= OnDockMouseDownActivate;
                        // AssemblyLoadContext.Default.Resolving is a static event, so without this
                        // removal the process-wide context would keep this view alive.
                        AssemblyLoadContext.Default.Resolving -= AssemblyLoadHandler;

                        tagsValidationRules = null;

                        DataGridFix tagsGrid = GetTagsGrid();
                        if (tagsGrid != null)
                        {
                            // A newly created delegate still removes the original subscription,
                            // because delegate equality compares the target object and the method.
                            tagsGrid.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(OnSelectedCellsChanged);
                            tagsGrid.BeginningEdit -= new EventHandler<DataGridBeginningEditEventArgs>(dgDebugLog_BeginningEdit);
                            tagsGrid.CellEditEnding -= new EventHandler<DataGridCellEditEndingEventArgs>(OnCellEditEnding);

                            foreach (DataGridColumn column in tagsGrid.Columns)
                            {
                                // Only template columns that have a cell template with a
                                // VisualTree factory pass on to
                                // RemoveHandlerFrameworkElementFactory. Any other column type
                                // becomes null through the as cast and the ?. chain, and is
                                // skipped.
                                DataGridTemplateColumn dgTempCol = column as DataGridTemplateColumn;
                                DataTemplate template = dgTempCol?.CellTemplate;
                                FrameworkElementFactory factory = template?.VisualTree;
                                if (factory != null)
                                {
                                    RemoveHandlerFrameworkElementFactory(dgTempCol.CellTemplate.VisualTree);
                                }
                            }
                        }

                        if (selectionChangedHandler != null)
                        {
                            selectionChangedHandler = null;
                        }

                        if (undoHistory != null)
                        {
                            undoHistory.Clear();
                            undoHistory = null;
                        }

                        if (arrayListCache != null)
                        {
                            arrayListCache.Clear();
                            arrayListCache = null;
                        }

                        if (m_oDocument != null)
                        {
                            // The document's callbacks into this view are unregistered before the
                            // document is disposed, so the view does not react to it while it is
                            // being torn down.
                            m_oDocument.UnregisterOnPropertyChanging(HandleDriverPropertyChanging);
                            m_oDocument.UnregisterFillViewEvent(LoadDocument);
                            m_oDocument.Dispose();
                            m_oDocument = null;
                        }

                        if (driverItems != null)
                        {
                            // Each item is disposed before the list is cleared, because after
                            // Clear the view has no reference left to reach the items.
                            foreach (var item in driverItems)
                            {
                                item.Dispose();
                            }
                            driverItems.Clear();
                            driverItems = null;
                        }

                        if (tagNames != null)
                        {
                            tagNames.Clear();
                            tagNames = null;
                        }

                        if (addedItems != null)
                        {
                            // The indexed loop disposes each entry and nulls its slot, then
                            // empties the list. The same pattern repeats for removedItems and
                            // driverItems2.
                            for (int cLoop = 0; cLoop < addedItems.Count; cLoop++)
                            {
                                addedItems[cLoop].Dispose();
                                addedItems[cLoop] = null;
                            }
                            addedItems.Clear();
                            addedItems = null;
                        }

                        if (removedItems != null)
                        {
                            for (int cLoop = 0; cLoop < removedItems.Count; cLoop++)
                            {
                                removedItems[cLoop].Dispose();
                                removedItems[cLoop] = null;
                            }
                            removedItems.Clear();
                            removedItems = null;
                        }

                        if (driverItems2 != null)
                        {
                            // The view's collection-changed handler is removed first, so it is no
                            // longer registered while the items are disposed and the collection is
                            // emptied.
                            driverItems2.UnregisterOnCollectionChanged(OnItemsCollectionChanged);

                            for (int cLoop = 0; cLoop < driverItems2.Count; cLoop++)
                            {
                                driverItems2[cLoop].Dispose();
                                driverItems2[cLoop] = null;
                            }
                            driverItems2.Clear();
                            driverItems2 = null;
                        }

                        if (managersToSave != null)
                        {
                            managersToSave.Clear();
                            managersToSave = null;
                        }

                        if (tagsToUpdateView != null)
                        {
                            // Entries here are only set to null, not disposed; the view releases
                            // its references without ending their lifetime.
                            for (int cLoop = 0; cLoop < tagsToUpdateView.Count; cLoop++)
                            {
                                tagsToUpdateView[cLoop] = null;
                            }
                            tagsToUpdateView.Clear();
                            tagsToUpdateView = null;
                        }

                        if (stackPanelsById != null)
                        {
                            stackPanelsById.Clear();
                            stackPanelsById = null;
                        }

                        if (statusREpanels != null)
                        {
                            statusREpanels.Clear();
                            statusREpanels = null;
                        }

                        // The view only drops its reference here and calls nothing on the object.
                        tagsView = null;
                    }
                    catch { }
                }
            }

            // The flag is set whatever the value of disposing and whether or not the cleanup
            // threw, so cleanup is never retried.
            isDisposed = true;
        }
    }
}
