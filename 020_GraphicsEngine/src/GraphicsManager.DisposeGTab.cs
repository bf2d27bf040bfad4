/*
 * Handles teardown and tab switching for nested tab controls, where each tab page's content is a
 * ScrollViewer wrapping a GTabRuntimeView whose Document is a GDocument. DisposeGTab walks that
 * structure depth-first, disposing inner GTab objects before their parent's view.
 * OnTabSelectionChanged reads the owning GTab from the TabControl's Tag. For the tab being left,
 * it either keeps the view as cached and resets its elements, or updates subscriptions. For the
 * tab being entered, it tries to open the document first and falls back to initializing the tab
 * item.
 */
using Graphics;
using Graphics.Objects;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        /// <summary>
        /// Recurses through each GDocument's child GTab items, so a whole tree of nested tabs is
        /// released from one root call; a null tab or missing inner control ends the call quietly.
        /// </summary>
        public void DisposeGTab(GTab gTab)
        {
            // Any exception is caught and dropped, which also ends the remaining walk without
            // notice to the caller.
            try
            {
                if (gTab == null || gTab.m_oTab == null)
                    return;

                foreach (var item in gTab.m_oTab.Items)
                {
                    var tab = item as TabItem;
                    if (tab == null)
                        continue;

                    var scrollViewer = tab.Content as ScrollViewer;
                    if (scrollViewer == null)
                        continue;

                    var grv = scrollViewer.Content as GTabRuntimeView;
                    if (grv == null)
                        continue;

                    var doc = grv.Document as GDocument;
                    if (doc != null && doc.Items != null)
                    {
                        // The Where filter keeps only GTab items, so the typed foreach cast cannot
                        // fail on other document objects.
                        foreach (GTab child in doc.Items.Where(p => p is GTab))
                        {
                            DisposeGTab(child);
                        }
                    }

                    // Runs after the children loop, so child views are disposed before the view
                    // that holds them.
                    grv.Dispose();
                }
            }
            catch
            {
            }
        }

        private static void OnTabSelectionChanged(object sender, object e)
        {
            // A direct cast, so any argument other than SelectionChangedEventArgs throws here.
            var args = (SelectionChangedEventArgs)e;

            var tabControl = sender as TabControl;
            if (tabControl == null)
                return;

            var ownerTab = tabControl.Tag as GTab;
            if (ownerTab == null)
                return;

            // While the owner's cache is being reset, selection changes are ignored in both
            // directions.
            if (ownerTab.ResetingCache)
                return;

            if (args.RemovedItems.Count > 0)
            {
                // Only the first removed item is handled.
                var removedTab = args.RemovedItems[0] as TabItem;
                if (removedTab != null)
                {
                    GTabRuntimeView removedView = null;
                    GDocument removedDoc = null;

                    // removedDoc stays null when caching is off or the content shape differs,
                    // which sends control to the subscription update below.
                    if (ownerTab.Cache != null && ownerTab.Cache.IsEnable.Value)
                    {
                        var removedScrollViewer = removedTab.Content as ScrollViewer;
                        if (removedScrollViewer != null)
                            removedView = removedScrollViewer.Content as GTabRuntimeView;

                        if (removedView != null)
                            removedDoc = removedView.Document as GDocument;
                    }

                    if (removedDoc != null)
                    {
                        // The view is kept for reuse. View elements are closed, trends and video
                        // players return to initial values, and other object types are left as
                        // they are.
                        removedView.IsCached = true;

                        foreach (var gObject in removedDoc.Items)
                        {
                            var vElement = gObject as GViewElement;
                            if (vElement != null)
                            {
                                vElement.GRuntimeView_OnClose();
                                continue;
                            }
                            var trend = gObject as GTrend;
                            if (trend != null)
                            {
                                trend.SetObjectInitValues();
                                continue;
                            }
                            var videoPlayer = gObject as GVideoPlayer;
                            if (videoPlayer != null)
                            {
                                videoPlayer.SetObjectInitValues();
                            }
                        }

                        ((UIElement)removedView).Focus();
                    }
                    else
                    {
                        UpdateTabSubscriptions(args.OriginalSource as TabControl, removedTab);
                    }
                }
            }

            if (args.AddedItems.Count > 0)
            {
                var tabItem = args.AddedItems[0] as TabItem;
                if (tabItem == null)
                    return;

                // A true result means the document was opened, so initialization is skipped.
                if (TryOpenTabDocument(ownerTab, tabItem))
                    return;

                InitTabItem(args.OriginalSource as TabControl, tabItem, true, false);

                // With caching on and a GDocument view present after initialization, opening is
                // attempted a second time, and its result is ignored.
                if (ownerTab.Cache == null || !ownerTab.Cache.IsEnable.Value)
                    return;

                var scrollViewer = tabItem.Content as ScrollViewer;
                if (scrollViewer == null)
                    return;

                var grv = scrollViewer.Content as GTabRuntimeView;
                if (grv == null)
                    return;

                if (!(grv.Document is GDocument))
                    return;

                TryOpenTabDocument(ownerTab, tabItem);
            }
        }
    }
}
