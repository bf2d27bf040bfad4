using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;

namespace Graphics.Objects
{
    /// <summary>
    /// The group screen at run time: the members the graphics engine (020 GEngine.OpenScreen,
    /// ShowGraphicTabs, Dispose; GraphicsManager.ApplyGroupScreen) calls and none declares, written
    /// from those callers. The frame shows a screen as a ScrollViewer holding a GTabRuntimeView of it
    /// (the shape the engine reads back); with the screen cache on, the views shown are kept by
    /// screen name and shown again instead of being rebuilt. The kept views outlive the screen that
    /// holds the group screen (a new copy of the group screen is loaded with it each time), so they
    /// are kept in a static table, emptied when the engine goes (DisposeStaticProperties).
    /// </summary>
    public partial class GGroupScreen
    {
        private static readonly Dictionary<string, object> cachedViews = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// True while the screens of the frame are being loaded ahead of use (pre-caching).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsCaching { get; set; }

        /// <summary>
        /// True once the object has been disposed.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool Disposed
        {
            get { return disposed; }
        }

        private string CacheKey(string template)
        {
            return (ParentDocument?.FullName ?? "") + "|" + (Name?.Text ?? "") + "|" + (template ?? "").Replace('/', '\\');
        }

        /// <summary>
        /// The view kept for the screen named, or null.
        /// </summary>
        public object GetCachedWindow(string template)
        {
            lock (cachedViews)
            {
                object view;
                return cachedViews.TryGetValue(CacheKey(template), out view) ? view : null;
            }
        }

        /// <summary>
        /// Keeps the view shown for the screen named, to be shown again next time.
        /// </summary>
        public void AddCachedWindow(string template, object view)
        {
            if (view == null)
                return;
            lock (cachedViews)
            {
                cachedViews[CacheKey(template)] = view;
            }
        }

        /// <summary>
        /// Forgets every kept view (the engine is going).
        /// </summary>
        public static void DisposeStaticProperties()
        {
            lock (cachedViews)
            {
                foreach (object view in cachedViews.Values)
                {
                    if (view is ScrollViewer viewer && viewer.Content is GTabRuntimeView tab)
                        tab.Dispose();
                }
                cachedViews.Clear();
            }
        }

        /// <summary>
        /// The view the frame shows now, or null.
        /// </summary>
        private GTabRuntimeView ShownView()
        {
            return (contentControl?.Content as ScrollViewer)?.Content as GTabRuntimeView;
        }

        /// <summary>
        /// Shows again in the frame a view kept by the cache (GetCachedWindow) for the screen fullName.
        /// </summary>
        public void DisplayView(string fullName, object cachedView)
        {
            ContentControl host = ContentControl;
            if (host == null || cachedView == null || ReferenceEquals(host.Content, cachedView))
                return;

            LeaveShownView(null);
            // A kept view may still stand in the frame of an earlier copy of this group screen.
            if (cachedView is FrameworkElement element && element.Parent is ContentControl oldHost)
                oldHost.Content = null;
            host.Content = cachedView;
        }

        /// <summary>
        /// Shows the screen template in the frame and gives its document, for the engine to subscribe
        /// and open; an empty template empties the frame and gives the document it showed (for the
        /// engine to close). A screen that does not exist gives null and the frame is left as it was.
        /// The screen shown before is handed back to the cache when the cache is on, else it is
        /// unsubscribed from the engine and disposed.
        /// </summary>
        public GDocument DisplayView(ref string template, IEngine engine)
        {
            ContentControl host = ContentControl;
            if (host == null || disposed)
                return null;

            if (string.IsNullOrEmpty(template))
            {
                GTabRuntimeView shown = ShownView();
                host.Content = null;
                // A view the cache keeps waits there, its objects' events dropped.
                if (shown != null && Cache.IsEnable.Value)
                    shown.IsCached = true;
                return shown?.Document;
            }

            template = template.Replace('/', '\\');
            string fullFileName = Paths.FormPath(Paths.GraphicsPath, template);
            if (!Paths.Exists(fullFileName + ".gra"))
            {
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphics, string.Format(StringTable.GTab_NotFoundTab, template));
                return null;
            }

            GDocument document = new GEditor().CreateDocument(fullFileName) as GDocument;
            if (document == null)
                return null;

            LeaveShownView(engine);
            GTabRuntimeView view = new GTabRuntimeView(document, null, true);
            host.Content = new ScrollViewer
            {
                HorizontalScrollBarVisibility = HorizontalScroll.Value ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = VerticalScroll.Value ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden,
                Content = view
            };
            return document;
        }

        private void LeaveShownView(IEngine engine)
        {
            GTabRuntimeView shown = ShownView();
            if (shown == null)
                return;
            contentControl.Content = null;
            if (Cache.IsEnable.Value)
            {
                shown.IsCached = true;
                return;
            }
            GDocument document = shown.Document;
            if (document != null && engine != null)
            {
                document.SubscribeObjects(engine, false);
                document.Subscribe(engine, false);
            }
            shown.Dispose();
            (document as Editors.AbstractDocument)?.Dispose();
        }

        /// <summary>
        /// Shows in the frame, instead of a screen, why the screen expression can't be shown there
        /// (error: the message GGroupScreen.CanSetScreen gave).
        /// </summary>
        public void SetCrossReferenceGrid(string expression, string error)
        {
            ContentControl host = ContentControl;
            if (host == null)
                return;
            LeaveShownView(null);
            host.Content = new TextBlock
            {
                Text = string.IsNullOrEmpty(error) ? string.Format(StringTable.DisplayCrossReference_GGroupScreen, expression) : error,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
