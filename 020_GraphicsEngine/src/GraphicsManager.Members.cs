using System.Linq;
using System.Windows.Controls;
using Graphics;
using Graphics.Objects;
using WPFHelpers.Utils;

namespace GraphicsEngine
{
    /// <summary>
    /// The members GraphicsManager's pieces call and none declares, written from those calls.
    /// </summary>
    public partial class GraphicsManager
    {
        /// <summary>
        /// Readies a page of a tab: its screen is loaded into it if it shows none yet
        /// (LoadGTabItems) and subscribed to the engine; isCaching loads it ahead of use (its objects
        /// set to their first values, not opened). With preselect the page is the one shown: its
        /// screen is opened (its OnWhile timer made, OnOpen) when the page shows, or at once if it
        /// shows already.
        /// </summary>
        public static void InitTabItem(TabControl tabControl, TabItem tabItem, bool preselect, bool isCaching = false)
        {
            GTab gTab = tabControl?.Tag as GTab;
            if (gTab == null || tabItem == null)
                return;
            int index = tabControl.Items.IndexOf(tabItem);
            if (index < 0)
                return;

            GTabRuntimeView view = (tabItem.Content as ScrollViewer)?.Content as GTabRuntimeView;
            if (view?.Document == null)
            {
                if (index >= gTab.TabConfig.ColumnsFields.Count)
                    return;
                LoadGTabItems(gTab, engine, true, gTab.TabConfig.ColumnsFields[index].Path, index);
                view = (tabItem.Content as ScrollViewer)?.Content as GTabRuntimeView;
                // A page whose screen is missing shows a message instead.
                if (view?.Document == null)
                    return;
            }

            GDocument document = view.Document;
            if (!document.IsSubscribed)
            {
                document.IsCaching = isCaching;
                document.Subscribe(engine, true);
                foreach (MultiTagViewer viewer in document.Items.OfType<MultiTagViewer>().ToList())
                    ((GEngine)engine).HookUpdateMTVDynamic(viewer);
                document.SubscribeObjects(engine, true);
                if (isCaching)
                {
                    document.SetObjectsInitValues();
                    document.IsCaching = false;
                }
            }

            if (!preselect || isCaching)
                return;

            GEngineHelper.AddOnOpenActionToExecute(document.FullName, () =>
            {
                (document.Items.FirstOrDefault(item => item is GViewElement) as GViewElement)?.InitOnWhile();
                view.OnOpen();
            });
            ScrollViewer page = (ScrollViewer)tabItem.Content;
            if (page.IsLoaded)
                GEngineHelper.ExecutePendingActions();
            else
                page.Loaded += OnScrollViewerLoaded;
        }

        private sealed partial class DispatchState
        {
            internal GraphicsManager Manager;

            internal object ClosingView;
        }

        /// <summary>
        /// A cached tab page shown again (TryOpenTabDocument): its screen runs its open logic.
        /// </summary>
        private sealed class DocumentContext
        {
            public GDocument Document;

            internal void OpenGraphic4()
            {
                Document?.OnOpenGraphic();
            }
        }
    }
}
