/*
 * Switches the embedded document tabs of a GTab on or off. On activation it checks each configured
 * tab path against the .gra files found under the graphics folder and puts a warning placeholder
 * into tabs whose document is missing or equals DocName. It then initialises either every tab,
 * when tab caching with option 1 is on, or only the selected one, and registers the
 * selection-change handler once. On deactivation it walks the hosted runtime views and
 * unsubscribes each document from the engine. Before that it recurses into nested GTabs, including
 * those inside GUserObjects, and unhooks MultiTagViewer updates.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        /// <summary>
        /// Makes an update of all the <see cref="GTabItem"/> defined in the <paramref name="gTab"/>.
        /// </summary>
        public static void UpdateGTabItems(GTab gTab, IEngine engine, bool activate, string DocName = "", bool isCaching = false)
        {
            // The two branches share no local state: true builds and initialises the tab contents,
            // false tears down the engine subscriptions of the documents already shown.
            if (activate)
            {
                // tabIndex pairs each ColumnsFields entry with the entry at the same position in
                // m_oTab.Items. Both lists must be in the same order, and Items must hold a
                // TabItem at every such position, or the index or cast in the else branch throws.
                int tabIndex = 0;
                System.Collections.Generic.List<string> lGraphicPath = new();
                // Fills lGraphicPath with every .gra file in the graphics folder and its
                // subfolders. The Contains test below compares configured paths with these strings
                // exactly.
                Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, lGraphicPath, "*.gra", "");

                System.Collections.Generic.IEnumerator<GTabItem> enumAllTabItems = gTab.TabConfig.ColumnsFields.GetEnumerator();
                try
                {
                    while (enumAllTabItems.MoveNext())
                    {
                        GTabItem tabItemConfig = enumAllTabItems.Current;

                        // A configured path that is absent from the found files, or that equals
                        // DocName, takes the else branch and gets the not-found placeholder
                        // instead of a document.
                        if (lGraphicPath.Contains(tabItemConfig.Path) && tabItemConfig.Path != DocName)
                        {
                            ScrollViewer scrollViewer = new ScrollViewer();

                            if (gTab.HorizontalScroll.Value)
                            {
                                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                            }
                            else
                            {
                                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                            }

                            if (gTab.VerticalScroll.Value)
                            {
                                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                            }
                            else
                            {
                                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                            }
                        }
                        else
                        {
                            // The placeholder replaces whatever content the TabItem at this
                            // position held.
                            TabItem notFoundTabItem = (TabItem)gTab.m_oTab.Items[tabIndex];
                            // The message is built from the localized format string and the
                            // configured path, and the same text is logged as a warning against
                            // the engine source.
                            TextBlock textBlock = new TextBlock() { Text = string.Format(StringTable.GTab_NotFoundTab, tabItemConfig.Path) };
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Engine, textBlock.Text);

                            ScrollViewer notFoundScrollViewer = new ScrollViewer();
                            notFoundScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                            notFoundScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                            notFoundScrollViewer.Content = textBlock;
                            // Both scroll bars are hidden and the viewer is centred, so only the
                            // message sits in the middle of the tab.
                            notFoundScrollViewer.VerticalAlignment = VerticalAlignment.Center;
                            notFoundScrollViewer.HorizontalAlignment = HorizontalAlignment.Center;
                            notFoundTabItem.Content = notFoundScrollViewer;
                        }

                        // Incremented on both branches so tabIndex stays aligned with the position
                        // in ColumnsFields.
                        tabIndex++;
                    }
                }
                finally
                {
                    (enumAllTabItems as System.IDisposable)?.Dispose();
                }

                // When Component is not a TabControl, no tab is initialised, but the selection
                // handler below is still registered.
                var subTabControl = gTab.Component as TabControl;

                if (subTabControl != null)
                {
                    // Pre-caching runs only when the cache is enabled and option index 1 is
                    // chosen. IsCaching is held true for the whole loop and reset afterwards.
                    if (gTab.Cache.IsEnable.Value && gTab.Cache.Options.SelectedIndex == 1)
                    {
                        //Activate caching
                        gTab.IsCaching = true;

                        // The loop runs over the control's Items rather than ColumnsFields, so the
                        // header lookup below needs its own bounds check.
                        for (int i = 0; i < subTabControl.Items.Count; i++)
                        {
                            TabItem oElement = subTabControl.Items[i] as TabItem;

                            if (oElement != null)
                            {
                                string strHeader = null;
                                // For example, with three tab items and two configured fields, the
                                // third item is still initialised but logs nothing, because
                                // strHeader stays null.
                                if (gTab.TabConfig.ColumnsFields.Count > i)
                                {
                                    strHeader = gTab.TabConfig.ColumnsFields[i].Path;
                                }

                                if (!string.IsNullOrEmpty(strHeader))
                                {
                                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Graphics, string.Format(StringTable.PreCaching_Tab_Ending, gTab.Name.Text, strHeader));
                                }

                                // Each tab is built without preselection, and the caller's
                                // isCaching flag is passed on unchanged.
                                InitTabItem(subTabControl, oElement, false, isCaching); // No preselect at startup for each tab

                                if (!string.IsNullOrEmpty(strHeader))
                                {
                                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Graphics, string.Format(StringTable.PreCaching_Tab_Ending, gTab.Name.Text, strHeader));
                                }
                            }
                        }

                        //Deactivate caching
                        gTab.IsCaching = false;
                    }
                    else if (gTab.m_oTab.IsLoaded || (gTab.ParentDocument != null && gTab.ParentDocument.Cache.IsEnable.Value))
                    {
                        // Without pre-caching, only the currently selected tab is initialised,
                        // with preselection. This happens only when the tab control is loaded or
                        // the parent document caches.
                        InitTabItem(subTabControl, subTabControl.SelectedItem as TabItem, true, false);
                    }
                }

                // The check keeps repeated activations from adding OnTabSelectionChanged more than
                // once.
                if (gTab.IsSelectionChangedRegistered() == false)
                {
                    gTab.RegisterGTabSelectionChanged(OnTabSelectionChanged);
                }
            }
            else
            {
                // Deactivation walks the tab control's items directly, not the configured fields.
                IEnumerator enumAllTab = ((IEnumerable)gTab.m_oTab.Items).GetEnumerator();
                try
                {
                    while (enumAllTab.MoveNext())
                    {
                        object objTab = enumAllTab.Current;
                        GDocument gDocument = null;

                        TabItem tabItem = objTab as TabItem;
                        // Only tabs whose content is a ScrollViewer holding a GTabRuntimeView are
                        // processed. This skips, for example, the not-found placeholders, whose
                        // ScrollViewer holds a TextBlock.
                        if (tabItem is null || !(tabItem.Content is ScrollViewer) || !((tabItem.Content as ScrollViewer).Content is GTabRuntimeView))
                        {
                            continue;
                        }

                        gDocument = ((tabItem.Content as ScrollViewer).Content as GTabRuntimeView).Document;
                        if (gDocument == null)
                        {
                            continue;
                        }

                        // For the selected tab, a document containing a GViewElement is closed
                        // through that element and unsubscribed. The continue skips the
                        // nested-tab, user-object and MultiTagViewer teardown and SubscribeObjects
                        // below.
                        if (gTab.m_oTab.SelectedItem == objTab)
                        {
                            GViewElement gViewElement = gDocument.Items.FirstOrDefault((IGraphicObject drgGObject) => (drgGObject is GViewElement)) as GViewElement;
                            if (gViewElement is not null)
                            {
                                gViewElement.GRuntimeView_OnClose();
                                gDocument.Subscribe(engine, false);
                                continue;
                            }
                        }

                        //Reset every TAB connected to the document (update comlink & tab inputs)
                        ReadOnlyCollection<IGraphicObject> gObjsTab = gDocument.Items;

                        // Each GTab directly in the document is deactivated recursively with the
                        // same engine. The recursion ends at documents that contain no further
                        // GTab.
                        IEnumerator enumerator = gObjsTab.Where((IGraphicObject x) => x is GTab).GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                GTab connectedGTab = (GTab)enumerator.Current;
                                UpdateGTabItems(connectedGTab, engine, false);
                            }
                        }
                        finally
                        {
                            (enumerator as System.IDisposable)?.Dispose();
                        }

                        ReadOnlyCollection<IGraphicObject> gUserObjs = gDocument.Items;

                        IEnumerator enumAllUserObjects = gUserObjs.Where((IGraphicObject x) => x is GUserObject).GetEnumerator();
                        try
                        {
                            while (enumAllUserObjects.MoveNext())
                            {
                                // GTabs can also sit inside a GUserObject, so each user object's
                                // Children are searched as well.
                                IEnumerator enumChildTabs = ((GUserObject)enumAllUserObjects.Current).Children.Where((IGraphicObject x) => x is GTab).GetEnumerator();
                                try
                                {
                                    while (enumChildTabs.MoveNext())
                                    {
                                        GTab childGTab = (GTab)enumChildTabs.Current;
                                        // These nested calls pass the static
                                        // GraphicsManager.engine rather than the engine parameter
                                        // used above.
                                        UpdateGTabItems(childGTab, GraphicsManager.engine, false);
                                    }
                                }
                                finally
                                {
                                    (enumChildTabs as System.IDisposable)?.Dispose();
                                }
                            }
                        }
                        finally
                        {
                            (enumAllUserObjects as System.IDisposable)?.Dispose();
                        }

                        ReadOnlyCollection<IGraphicObject> gMultiTagViewerGObjsTab = gDocument.Items;

                        // The MultiTagViewers are copied into a list before unhooking. The cast to
                        // GEngine requires the static engine to be a GEngine, otherwise it throws.
                        System.Collections.Generic.List<IGraphicObject>.Enumerator enumeratorMTV = gMultiTagViewerGObjsTab.Where((IGraphicObject x) => x is MultiTagViewer).ToList().GetEnumerator();
                        try
                        {
                            while (enumeratorMTV.MoveNext())
                            {
                                IGraphicObject currentMTV = enumeratorMTV.Current;
                                ((GEngine)GraphicsManager.engine).UnhookUpdateMTVDynamic(currentMTV as MultiTagViewer);
                            }
                        }
                        finally
                        {
                            enumeratorMTV.Dispose();
                        }

                        if (gDocument != null)
                        {
                            // The document's objects are unsubscribed first, then the document
                            // itself, both from the engine passed in.
                            gDocument.SubscribeObjects(engine, false);
                            gDocument.Subscribe(engine, false);
                        }
                    }
                }
                finally
                {
                    (enumAllTab as System.IDisposable)?.Dispose();
                }
            }
        }

    }
}
