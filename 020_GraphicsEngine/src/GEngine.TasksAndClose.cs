/*
 * Runs the engine's periodic task step and its graphic close paths. ProcessTasks returns early
 * while the engine is paused. Otherwise it acts on static flags set by NeedLogoffIdleTime and
 * SendUpdateMTV, consumes queued open, close and precache requests from loadedItems, and applies
 * any pending MTV dynamic update. The static closeGraphic overloads choose which view to close,
 * either from the running logical unit's event or from the active views, and pass its name to
 * configUpdateHandler. closeGraphicInScreen likewise passes the screen to groupScreenCloseHandler.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics;
using Graphics.Helpers;
using Graphics.Objects;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Security;
using Sessions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using W = WPFHelpers;
namespace GraphicsEngine
{
    public partial class GEngine : AbstractEngine, IGraphicsEngine
    {
        /// <summary>
        /// Arguments that are not a GGroupScreen are silently ignored; the same holds for
        /// CloseGraphicInScreen.
        /// </summary>
        public void OpenGraphicInScreen(object oGroupScreen, string sGraphic)
        {
            if (oGroupScreen is GGroupScreen groupscreen)
            {
                openGraphicInScreen(groupscreen, sGraphic);
            }
        }

        public void CloseGraphicInScreen(object oGroupScreen)
        {
            if (oGroupScreen is GGroupScreen screen)
            {
                closeGraphicInScreen(screen);
            }
        }

        /// <summary>
        /// Only sets a static flag; the logoff itself runs on the next unpaused ProcessTasks call.
        /// </summary>
        public static void NeedLogoffIdleTime()
        {
            idleLogoffRequested = true;
        }

        private void EnforceIdleLogoff()
        {
            Kernel.Security.SecurityHandler.logoff(StringTable.Audit_Logout_InativeTime, false);

            // After logoff the permissions change, so editable components, read-only objects and
            // taskbar access are refreshed to match the new security state.
            UpdateEditDoActionComponents();
            UpdateReadOnlyObjects();
            UpdateTaskbarAccess(Kernel.Security.SecurityHandler.CanAccessTaskbar);
        }

        public void UpdateScreenTagReferences()
        {
            foreach (var view in graphicsManager.LoadedViews)
            {
                view.UpdateScreenTagReference();
            }
        }

        public override void ProcessTasks()
        {
            base.ProcessTasks();

            // Returning here leaves the logoff flag, the queue and the MTV flags untouched, so
            // they are acted on once the engine resumes.
            if (s_ePause != EnginePauseState.Running && s_pausedEngines.Contains(EngineName))
            {
                return;
            }

            if (idleLogoffRequested)
            {
                // The flag is cleared before the logoff so the request is handled once.
                idleLogoffRequested = false;
                EnforceIdleLogoff();
            }

            for (int i = 0; i < loadedItems.Count; i++)
            {
                // Every branch reads and removes the head of loadedItems, so requests are taken
                // from the front in queue order.
                SessionState state = loadedItems[0];
                switch (state.GetStep())
                {
                    case CacheTaskStep.Open:
                        {
                            Paths.ResetCache();

                            graphicsManager.OpenGraphic(state.Name, state.Properties, state.IsActive, state.View);
                            // The window style goes to the last entry of LoadedViews, guarded
                            // against a null or empty list.
                            if (graphicsManager.LoadedViews != null && graphicsManager.LoadedViews.Count > 0)
                            {
                                ApplyWindowStyle(graphicsManager.LoadedViews.Last());
                            }
                            loadedItems.RemoveAt(0);
                            break;
                        }
                    case CacheTaskStep.Close:
                        {
                            for (int j = 0; j < graphicsManager.LoadedViews.Count; j++)
                            {
                                GRuntimeView view = graphicsManager.LoadedViews[j];
                                // Names are compared case-insensitively, and only the first
                                // matching view that has stored properties loses its entry.
                                if (view.Document.Name.ToUpper() == state.Name.ToUpper() && viewProperties.ContainsKey(view))
                                {
                                    viewProperties.Remove(view);
                                    break;
                                }
                            }
                            graphicsManager.CloseGraphic(state.Name);
                            loadedItems.RemoveAt(0);
                            break;
                        }
                    case CacheTaskStep.Precache:
                        {
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Information, RuntimeSource.Graphics, string.Format(StringTable.PreCaching_Starting, state.Name));
                            // A null view is not cached, but the request is still removed below.
                            GRuntimeView grv = graphicsManager.GetGraphic(state.Name, state.Properties, true);
                            if (grv != null)
                            {
                                Graphics.Helpers.CacheWindowsHelper.AddCachedWindow(state.Name, grv);
                            }
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Information, RuntimeSource.Graphics, string.Format(StringTable.PreCaching_Ending, state.Name));
                            loadedItems.RemoveAt(0);
                            break;
                        }
                    default:
                        loadedItems.RemoveAt(0);
                        break;
                }
            }

            if (m_bUpdateMTVDynamic && !string.IsNullOrEmpty(m_sTagToUpdate))
            {
                string tagToUpdate = m_sTagToUpdate;
                // Only the segment after the last slash is used, e.g. "Area/Sub/Tag" becomes
                // "Tag".
                if (tagToUpdate.Contains("/"))
                {
                    string[] splitTag = tagToUpdate.Split('/');
                    tagToUpdate = splitTag[splitTag.Length - 1];
                }
                UpdateMTVDynamic(tagToUpdate);
                // Both fields are reset so the same tag is not updated again on the next call.
                m_bUpdateMTVDynamic = false;
                m_sTagToUpdate = "";
            }

            if (initializedFlag)
            {
                // Set by SendUpdateMTV; screen tag references are refreshed before the full MTV
                // update and the flag is cleared so this runs once per request.
                UpdateScreenTagReferences();
                initializedFlag = false;
                UpdateMTVDynamic(true);
            }
        }

        public static void SendUpdateMTV()
        {
            initializedFlag = true;
        }

        public static void closeGraphic()
        {
            if (graphicsManager == null)
            {
                return;
            }

            // When a logical unit is running, the view to close is taken from its triggering event
            // before any name-based fallback.
            Kernel.Logic.LogicalUnit lu = Kernel.Logic.LogicalUnit.CurrentExecutingUnit;
            if (lu != null)
            {
                GViewElement element = lu.Event.Info as GViewElement;
                if (element != null)
                {
                    graphicsManager.CloseRuntimeView(element);
                    return;
                }

                AbstractGObject e = lu.Event.Info as AbstractGObject;
                if (e != null)
                {
                    FrameworkElement component = e.Component;
                    // Walks up the WPF parent chain from the object's component until it reaches
                    // its hosting GRuntimeView; if none is found, the name-based fallback below is
                    // used.
                    while (component != null)
                    {
                        if (component is GRuntimeView)
                        {
                            GRuntimeView view = component as GRuntimeView;
                            graphicsManager.CloseRuntimeView(view);
                            return;
                        }
                        component = component.Parent as FrameworkElement;
                    }
                }
            }

            // Starts from the engine's current view name, which stays empty if there is no current
            // view or document.
            string curView = "";
            GEngine engine = (GEngine)graphicsManager.GetEngine;
            if (engine.actualView != null && engine.actualView.Document != null)
            {
                curView = engine.actualView.Document.FullNameDocument;
            }

            // Any active view with a different name replaces the choice, so the last such active
            // view in LoadedViews wins.
            foreach (var view in graphicsManager.LoadedViews)
            {
                if (view.IsActive && view.Document != null && view.Document.FullNameDocument != curView)
                {
                    curView = view.Document.FullNameDocument;
                }
            }

            closeGraphic(curView);
        }

        public static void closeGraphic(string sGraphic)
        {
            // An empty name, or no registered handler, makes the close a no-op.
            if (!string.IsNullOrEmpty(sGraphic) && configUpdateHandler != null)
            {
                configUpdateHandler.Invoke(sGraphic);
            }
        }

        public static void closeGraphicInScreen(GGroupScreen groupscreen)
        {
            if (groupscreen == null) return;
            if (groupScreenCloseHandler != null)
            {
                groupScreenCloseHandler.Invoke(groupscreen);
            }
        }
    }
}
