// Code for TagsGrid control
using System;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Controls;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : DataGridFix, IDisposable, System.Windows.Markup.IComponentConnector,
        System.Windows.Markup.IStyleConnector
    {
        #region variables

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                PreviewKeyDown -= dataGrid_KeyDown;
                BeginningEdit -= TagsGrid_BeginningEdit;
                CellEditEnding -= TagsGrid_CellEditEnding;
                CurrentCellChanged -= TagsGrid_CurrentCellChanged;
                ViewUpdater.UnregisterUpdateOpenedViewGridEvent(
                    new ViewUpdater.UpdateOpenedViewGrid(this.TagsGrid_UpdateOpenedTagsGridEvent));

                if (cachedItems != null)
                {
                    foreach (TagsListItem item in cachedItems)
                    {
                        item.Dispose();
                    }

                    cachedItems.Clear();
                    cachedItems = null;
                }

                if (itemOldValue != null)
                {
                    itemOldValue.Dispose();
                    itemOldValue = null;
                }

                if (editingItem != null)
                {
                    editingItem.Dispose();
                    editingItem = null;
                }

                if (UpdatedItems != null)
                {
                    for (int i = 0; i < UpdatedItems.Count; i++)
                    {
                        UpdatedItems[i].Dispose();
                        UpdatedItems[i] = null;
                    }

                    UpdatedItems.Clear();
                    UpdatedItems = null;
                }

                if (changedManagers != null)
                {
                    changedManagers.Clear();
                    changedManagers = null;
                }

                if (gridGroup != null)
                    gridGroup = null;

                if (gridServer != null)
                    gridServer = null;

                if (changedTags != null)
                {
                    for (int i = 0; i < changedTags.Count; i++)
                    {
                        changedTags[i] = null;
                    }

                    changedTags.Clear();
                    changedTags = null;
                }

                if (HostName != null)
                    HostName = null;

                if (oTagsList != null)
                {
                    for (int i = 0; i < oTagsList.Count; i++)
                    {
                        oTagsList[i].Dispose();
                        oTagsList[i] = null;
                    }

                    oTagsList.Clear();
                    oTagsList = null;
                }

                if (saveErrors != null)
                {
                    for (int i = 0; i < saveErrors.Count; i++)
                    {
                        saveErrors[i].Dispose();
                        saveErrors[i] = null;
                    }

                    saveErrors.Clear();
                    saveErrors = null;
                }

                if (QLcwmEGZLOw != null)
                    QLcwmEGZLOw = null;
            }

            _disposed = true;
        }

        #endregion variables

        #region Properties

        public static bool IsUpdateViewEventHandlerRegistered(UpdateView prospectiveHandler)
        {
            if (updateViewEvent != null)
            {
                Delegate[] invocationList = updateViewEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (((UpdateView)invocationList[i]).Target.Equals(prospectiveHandler.Target))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool IsRefreshEventHandlerRegistered(Refresh prospectiveHandler)
        {
            if (RefreshEvent != null)
            {
                Delegate[] invocationList = RefreshEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (((Refresh)invocationList[i]).Target.Equals(prospectiveHandler.Target))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool IsSaveDocumentEventHandlerRegistered(SaveDocument prospectiveHandler)
        {
            if (SaveDocumentEvent != null)
            {
                Delegate[] invocationList = SaveDocumentEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (((SaveDocument)invocationList[i]).Method.Name
                        .Equals(prospectiveHandler.Method.Name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Initializes the Tags Grid
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.8.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater =
                new System.Uri("/Editors;V4.1.5.0;component/controls/tagsgrid.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.8.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.TGrid = ((Editors.Controls.TagsGrid) (target));
                    this.TGrid.AddHandler(ScrollViewer.ScrollChangedEvent,
                        new ScrollChangedEventHandler(TGrid_ScrollChanged));

                    this.TGrid.SelectionChanged += new SelectionChangedEventHandler(TGrid_SelectionChanged);

                    return;
            }

            this._contentLoaded = true;
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.8.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 2)
            {
                ((System.Windows.Controls.Primitives.ButtonBase) (target)).Click +=
                    new System.Windows.RoutedEventHandler(this.browse_Click);
            }
        }

        static TagsGrid()
        {
            BrowseItemEvent = EventManager.RegisterRoutedEvent("BrowseItem", RoutingStrategy.Direct,
                typeof(RoutedEventHandler), typeof(TagsGrid));
            OnChangeEvent = EventManager.RegisterRoutedEvent("OnChange", RoutingStrategy.Direct,
                typeof(RoutedEventHandler), typeof(TagsGrid));
        }

        #endregion Methods
    }
}
