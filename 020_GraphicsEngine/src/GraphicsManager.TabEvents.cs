/*
 * Static tab-event handlers for runtime tab documents. TryOpenTabDocument prepares a newly shown
 * tab's document: it reinitializes cache functions, applies graphic objects, runs the open action
 * and starts the first viewer element's timer. UpdateTabSubscriptions records the selected tab
 * index, closes the first view element, then calls the engine subscription methods with false and
 * unhooks multi-tag viewers.
 */
using WPFHelpers.Utils;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel.Engine;
using Kernel.Exceptions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        #region Methods

        #region Event Handling

        /// <summary>
        /// Returns true with no work when e is null. Returns false when the tab is null, its cache
        /// is disabled, or e does not hold a ScrollViewer wrapping a GTabRuntimeView with a
        /// document.
        /// </summary>
        private static bool TryOpenTabDocument(object s, object e)
        {
            var context = new DocumentContext();
            // A direct cast, so a non-GTab sender throws, while a null sender becomes null and
            // yields false.
            var obj = (GTab)s;
            if (obj == null)
                return false;
            if (e == null)
                return true;
            if (obj.Cache == null || !obj.Cache.IsEnable.Value)
                return false;
            var sv = ((ContentControl)e).Content as ScrollViewer;
            if (!(sv?.Content is GTabRuntimeView view))
                return false;
            context.Document = view.Document;
            if (context.Document == null)
                return false;
            view.IsCached = false;
            // Needed so cache functions are well initialized after doc change
            context.Document.InitializeCacheFunctions();
            foreach (var item in context.Document.Items)
            {
                // Nested tabs only get their selected document reinitialized and skip
                // ApplyToGraphicObjects; every other item is applied, and group screens also
                // reinitialize their inner document.
                if (item is GTab tab && obj.Cache.IsEnable.Value
                    && tab.m_oTab?.SelectedContent is ScrollViewer tabSv
                    && tabSv.Content is GTabRuntimeView tabView
                    && tabView.Document is GDocument tabDoc)
                {
                    tabDoc.InitializeCacheFunctions();
                    continue;
                }
                ApplyToGraphicObjects(item, context.Document);
                if (item is GGroupScreen group
                    && group.ContentControl?.Content is ScrollViewer groupSv
                    && groupSv.Content is GTabRuntimeView groupView
                    && groupView.Document is GDocument groupDoc)
                    groupDoc.InitializeCacheFunctions();
            }

            // The open action is queued under the document's full name, then pending actions are
            // executed at once.
            GEngineHelper.AddOnOpenActionToExecute(context.Document.FullName, context.OpenGraphic4);
            GEngineHelper.ExecutePendingActions();
            // Only the first matching item is used, and only if it is a GViewElement.
            var viewerVariables = context.Document.Items.FirstOrDefault(DelegateCache.Instance.MatchesExactTypeD) as GViewElement;
            if (viewerVariables != null)
            {
                viewerVariables.InitOnWhile();
                viewerVariables.StartTimer();
            }
            context.Document.ExecuteTemplatesAllOnTagChanged();
            return true;
        }

        private static void UpdateTabSubscriptions(object s, object e)
        {
            if (s == null || e == null)
                return;
            var sv = ((ContentControl)e).Content as ScrollViewer;
            if (sv == null)
                return;
            var tabControl = (ItemsControl)s;
            // An empty tab control passes; a non-empty one that does not contain e stops here.
            if (!tabControl.Items.IsEmpty && !tabControl.Items.Contains(e))
                return;
            var obj = tabControl.Tag as GTab;
            if (obj != null)
                obj.m_iLastSelectedIndex = obj.m_oTab.Items.IndexOf(e);
            if (sv.Content == null)
                return;
            var doc = (sv.Content as GTabRuntimeView)?.Document;
            if (doc == null)
                return;
            foreach (var item in doc.Items)
            {
                // Only the first GViewElement in the document is closed.
                if (item is GViewElement viewElement)
                {
                    viewElement.GRuntimeView_OnClose();
                    break;
                }
            }
            doc.SubscribeObjects(engine, false);
            // ToList snapshots the matches before unhooking.
            foreach (var x in doc.Items.Where(DelegateCache.Instance.IsTagViewerThree).ToList())
                ((GEngine) engine).UnhookUpdateMTVDynamic(x as Graphics.Objects.MultiTagViewer);
            doc.Subscribe(engine, false);
            ProcessDocumentTabs(doc, false);
        }
        #endregion
        #endregion
    }
}
