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
            if (XQ4wmFKnLGO)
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

                if (RZ4wmrNO21c != null)
                {
                    foreach (TagsListItem item in RZ4wmrNO21c)
                    {
                        item.Dispose();
                    }

                    RZ4wmrNO21c.Clear();
                    RZ4wmrNO21c = null;
                }

                if (PXHwmVF4Os7 != null)
                {
                    PXHwmVF4Os7.Dispose();
                    PXHwmVF4Os7 = null;
                }

                if (Uopwm0mVHNp != null)
                {
                    Uopwm0mVHNp.Dispose();
                    Uopwm0mVHNp = null;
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

                if (JrHwmWjiGUc != null)
                {
                    JrHwmWjiGUc.Clear();
                    JrHwmWjiGUc = null;
                }

                if (SElwmKOwjtJ != null)
                    SElwmKOwjtJ = null;

                if (teiwmq3F0GU != null)
                    teiwmq3F0GU = null;

                if (wjhwmAxqM9L != null)
                {
                    for (int i = 0; i < wjhwmAxqM9L.Count; i++)
                    {
                        wjhwmAxqM9L[i] = null;
                    }

                    wjhwmAxqM9L.Clear();
                    wjhwmAxqM9L = null;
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

                if (dH8wmZ7cMoA != null)
                {
                    for (int i = 0; i < dH8wmZ7cMoA.Count; i++)
                    {
                        dH8wmZ7cMoA[i].Dispose();
                        dH8wmZ7cMoA[i] = null;
                    }

                    dH8wmZ7cMoA.Clear();
                    dH8wmZ7cMoA = null;
                }

                if (QLcwmEGZLOw != null)
                    QLcwmEGZLOw = null;
            }

            XQ4wmFKnLGO = true;
        }

        #endregion variables

        #region Properties

        public static bool IsUpdateViewEventHandlerRegistered(UpdateView prospectiveHandler)
        {
            if (ts0wmBoH9T6 != null)
            {
                Delegate[] invocationList = ts0wmBoH9T6.GetInvocationList();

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
            if (UVhwm6yvlFc != null)
            {
                Delegate[] invocationList = UVhwm6yvlFc.GetInvocationList();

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
            if (XBhwmR04b3N != null)
            {
                Delegate[] invocationList = XBhwmR04b3N.GetInvocationList();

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
            if (IeVwmYrvbbI)
            {
                return;
            }

            IeVwmYrvbbI = true;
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
                        new ScrollChangedEventHandler(IHXwm9YBmm1));

                    this.TGrid.SelectionChanged += new SelectionChangedEventHandler(dvDwmxuHmYn);

                    return;
            }

            this.IeVwmYrvbbI = true;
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
