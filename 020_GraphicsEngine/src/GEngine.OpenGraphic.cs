/*
 * Tracks graphics by name in loadedItems as pending or queued session states, refreshes or tears
 * down a group screen's displayed document, and passes requests to open or cache a graphic on to
 * static delegates. The public static entry points check their arguments, fill in default tags and
 * call whichever handler is set; only cacheFinished returns a result. ShowGraphicTabs works on the
 * document that DisplayView returns: with the screen cache enabled the view is kept and
 * reinitialized, otherwise its tabs are released and its subscriptions dropped before the document
 * is disposed.
 */
using ConfigSuite;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel.Engine;
using Sessions;
using System;
using System.Collections.Generic; // For Dictionary
using System.Linq; // Required to use LINQ Extension Methods
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace GraphicsEngine
{
    public partial class GEngine : AbstractEngine, IGraphicsEngine
    {
        private bool IsGraphicMissing(string c)
        {
            // Without a list nothing counts as missing, so callers get false rather than true.
            if (loadedItems == null)
            {
                return false;
            }
            // Both names are lowered before comparing, so "Main" matches a stored "main".
            var b = loadedItems.FirstOrDefault(d => d.Name.ToLower() == c.ToLower());
            // The found entry is judged by its Name: a null Name means the graphic counts as
            // missing.
            return b.Name == null;
        }

        private void AddPendingGraphic(string command)
        {
            var state = new SessionState();
            state.Handler = CacheTaskStep.Pending;
            state.Name = command;
            // No duplicate check is made, so the same name can be added more than once.
            loadedItems.Add(state);
        }

        private void AddQueuedGraphic(string command)
        {
            var state = new SessionState();
            state.Handler = CacheTaskStep.Queued;
            state.Name = command;
            loadedItems.Add(state);
        }

        private void ShowGraphicTabs(GGroupScreen screen)
        {
            if (screen == null)
            {
                return;
            }

            // A cached screen keeps its view alive, so its items are reset to their initial values
            // instead of being rebuilt.
            if (screen.Cache.IsEnable.Value && screen.ContentControl != null)
            {
                var scrollViewer = screen.ContentControl.Content as ScrollViewer;
                var tabRuntimeView = scrollViewer?.Content as GTabRuntimeView;
                var doc = tabRuntimeView?.Document;
                if (doc != null)
                {
                    // Focus and reinitialization happen only when the document holds at least one
                    // GViewElement.
                    if (doc.Items.FirstOrDefault(x => x is GViewElement) is GViewElement)
                    {
                        scrollViewer.Focus();
                        foreach (var item in doc.Items)
                        {
                            item.SetObjectInitValues();
                        }
                    }
                }
            }

            var viewTag = "";
            // viewTag starts empty and is passed by ref, so DisplayView may change it.
            var document = screen.DisplayView(ref viewTag, this);
            // Cached screens keep their document, and a null document leaves nothing to release.
            if (screen.Cache.IsEnable.Value || document == null)
            {
                return;
            }

            foreach (GTab tab in document.Items.Where(x => x is GTab))
            {
                graphicsManager.DisposeGTab(tab);
            }

            // Tabs inside user objects are released too, but only their direct children are
            // checked.
            foreach (GUserObject userObject in document.Items.Where(x => x is GUserObject))
            {
                foreach (GTab tab in userObject.Children.Where(x => x is GTab))
                {
                    graphicsManager.DisposeGTab(tab);
                }
            }

            // Both subscriptions to this engine are removed before Dispose, so the disposed
            // document no longer calls back into the engine.
            document.SubscribeObjects(this, false);
            document.Subscribe(this, false);
            document.Dispose();
        }

        public static bool cacheFinished(string sGraphic)
        {
            return cacheCheckHandler(sGraphic);
        }

        public static void cacheGraphic(string sGraphic)
        {
            cacheGraphicHandler(sGraphic);
        }

        #region openGraphic

        public static void openGraphic(string sGraphic, bool isOpenedSystemTray = false)
        {
            // With no tags, an empty dictionary is passed rather than null.
            GEngine.openGraphic(sGraphic, new Dictionary<string, string>(), isOpenedSystemTray);
        }

        public static void openGraphic(string sGraphic, string tag, bool isOpenedSystemTray = false)
        {
            var tags = new Dictionary<string, string>();
            // A single tag is stored under the "_default_" key.
            tags.Add("_default_", tag);
            GEngine.openGraphic(sGraphic, tags, isOpenedSystemTray);
        }

        public static void openGraphic(string sGraphic, Dictionary<string, string> tags, bool isOpenedSystemTray = false)
        {
            // A null or empty name is ignored, and nothing happens if openGraphicHandler is unset.
            if (String.IsNullOrEmpty(sGraphic) == false)
            {
                if (openGraphicHandler != null)
                    openGraphicHandler(sGraphic, tags, isOpenedSystemTray);
            }
        }
        #endregion

        #region openGraphicInScreen
        public static void openGraphicInScreen(GGroupScreen groupscreen, string sGraphic)
        {
            // With no tag given, an empty string is passed as the tag.
            openGraphicInScreen(groupscreen, sGraphic, "");
        }

        /// <param name="groupscreen">A group screen for open</param>
        /// <param name="sGraphic">A graphic for open</param>
        public static void openGraphicInScreen(GGroupScreen groupscreen, string sGraphic, string sTag)
        {
            if (String.IsNullOrEmpty(sGraphic) == false)
            {
                if (groupscreen != null)
                {
                    if (eventCallback != null)
                        eventCallback(groupscreen, sGraphic, sTag);
                }
            }
        }

        public static void openGraphicInScreen(GGroupScreen groupscreen, string sGraphic, string sScreenTag, string sTag)
        {
            if (String.IsNullOrEmpty(sGraphic) == true) { return; }
            if (groupscreen != null)
            {
                // docState runs with both tags, but only when eventCallback is set.
                if (eventCallback != null)
                    docState(groupscreen, sGraphic, sScreenTag, sTag);
            }
        }

        public static void openGraphicInScreen(GGroupScreen groupscreen, string sGraphic, Dictionary<string, string> tags)
        {
            if (String.IsNullOrEmpty(sGraphic) == false)
            {
                if (groupscreen != null)
                {
                    // The tags dictionary is passed on unchanged, so it may be null.
                    if (openInScreenWithTagsHandler != null)
                        openInScreenWithTagsHandler(groupscreen, sGraphic, tags);
                }
            }
        }

        #endregion
    }
}
