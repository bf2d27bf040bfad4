using Editors;
using Graphics;
using Graphics.Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using WPFHelpers;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;

namespace GraphicsEngine
{
    public partial class GEngine : AbstractEngine, IGraphicsEngine
    {
        public override string EngineName { get { return "Graphics"; } }


        /// <summary>
        /// Close all GRuntimes
        /// </summary>
        public static void closeAllGraphics()
        {
            if (graphicsManager != null) {
                // closeGraphic is called while LoadedViews is being enumerated; if closing removes
                // the view from that collection, the enumeration can throw.
                foreach (GRuntimeView gr in graphicsManager.LoadedViews) {
                    closeGraphic(((GDocument)gr.Document).Name);
                }
            }
        }

        /// <summary>
        /// Disable all GRuntimes
        /// </summary>
        public static void disableAllGraphics()
        {
            if (graphicsManager != null) {
                foreach (GRuntimeView gr in graphicsManager.LoadedViews) {
                    gr.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Enable all GRuntimes
        /// </summary>
        public static void enableAllGraphics()
        {
            if (graphicsManager != null) {
                foreach (GRuntimeView gr in graphicsManager.LoadedViews) {
                    gr.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets the actual view raised on Windows
        /// </summary>
        public static Window ActualView()
        {
            if (graphicsManager != null) {
                return ((GEngine)graphicsManager.GetEngine).actualView;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Gets Initial Screen Window instance
        /// </summary>
        public static Window InitialScreen()
        {
            if (graphicsManager != null) {
                // This looks up the screen named by the project's startup setting; the last two
                // arguments are passed exactly as shown.
                return graphicsManager.GetGraphic(ProjectSettingsHandler.StartupScreen, null, false);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Update the taskbar access of the first loaded graphic
        /// </summary>
        /// <param name="canAccessTaskbar"></param>
        public static void UpdateTaskbarAccess(bool canAccessTaskbar)
        {
            if (graphicsManager != null && graphicsManager.LoadedViews.Count > 0) {
                // The first loaded view is updated only when it already has an entry in
                // viewProperties; otherwise the call does nothing.
                if (viewProperties.ContainsKey(graphicsManager.LoadedViews[0])) {
                    GRuntimeView gr1 = graphicsManager.LoadedViews[0];
                    // The setter is called only when the value actually changes.
                    if (gr1.HasAccessTaskBar != canAccessTaskbar) {
                        gr1.HasAccessTaskBar = canAccessTaskbar;
                    }
                }
            }
        }

        /// <summary>
        /// Callback when the UndoCounter or the RedoCounter has been changed
        /// </summary>
        public static void UpdateEditDoActionComponents()
        {
            if (graphicsManager != null) {
                foreach (GRuntimeView vw in graphicsManager.LoadedViews) {
                    // The cast assumes every loaded view holds a GDocument, and an invalid cast
                    // throws.
                    foreach (IGraphicObject grObject in ((GDocument)vw.Document).Items) {
                        grObject.UpdateEditDoActionComponents();
                    }
                }
            }
        }

        /// <summary>
        /// Update all IsReadOnly of opened or loaded graphics
        /// </summary>
        public static void UpdateReadOnlyObjects()
        {
            if (graphicsManager != null) {
                foreach (GRuntimeView grView in graphicsManager.LoadedViews) {
                    foreach (IGraphicObject grObject in ((GDocument)grView.Document).Items) {
                        grObject.UpdateReadOnlyComponents();
                    }
                }
            }
        }

        /// <summary>
        /// Hook the UpdateMTVDynamic method to the multiTagViewer's UpdateMVTDynamic event
        /// </summary>
        public void HookUpdateMTVDynamic(MultiTagViewer multiTagViewer)
        {
            if (multiTagViewer != null) {
                // A new delegate to the same static method is built for each call; removal in
                // UnhookUpdateMTVDynamic relies on delegate equality, so both sides must keep
                // using the same method.
                multiTagViewer.RegisterOnUpdateMVTDynamic(new MultiTagViewer.UpdateMVTDynamicHandler(UpdateMTVDynamic));
            }
        }

        /// <summary>
        /// Unhook the UpdateMTVDynamic method from the multiTagViewer's UpdateMVTDynamic event
        /// </summary>
        public void UnhookUpdateMTVDynamic(MultiTagViewer multiTagViewer)
        {
            if (multiTagViewer != null) {
                multiTagViewer.UnregisterOnUpdateMVTDynamic(new MultiTagViewer.UpdateMVTDynamicHandler(UpdateMTVDynamic));
            }
        }

        /// <summary>
        /// Update MTVDynamic Method
        /// </summary>
        public static void UpdateMTVDynamic(bool needUpdate)
        {
            // An empty tag name is passed with the caller's flag, which lets the flag act on every
            // tag rather than on one.
            UpdateMTVDynamic(string.Empty, needUpdate);
        }

        /// <summary>
        /// Update MTVDynamic Method
        /// </summary>
        public static void UpdateMTVDynamic(string tagName)
        {
            // A single tag update never forces a refresh.
            UpdateMTVDynamic(tagName, false);
        }

        /// <summary>
        /// Update MTVDynamic Method
        /// </summary>
        public static void UpdateMTVDynamic(string tagName, bool alwaysUpdate)
        {
        }

        /// <summary>
        /// Get Mouse Position
        /// </summary>
        public static object GetMousePosition()
        {
            // The position is relative to the active view, and null means there is no manager or
            // no active view, so callers must check the boxed result before unboxing it.
            if (graphicsManager != null && ((GEngine)graphicsManager.GetEngine).actualView != null) {
                return Mouse.GetPosition(((GEngine)graphicsManager.GetEngine).actualView);
            }
            return null;
        }

        public static GDocument GetCurrentGraphic()
        {
            // The document is read through an "as" cast, so a view whose document is not a
            // GDocument also yields null.
            if (graphicsManager != null && ((GEngine)graphicsManager.GetEngine).actualView != null && ((GEngine)graphicsManager.GetEngine).actualView.Document != null) {
                return ((GEngine)graphicsManager.GetEngine).actualView.Document as GDocument;
            }
            return null;
        }

        /// <summary>
        /// Get all opened documents having the name docName. Empty if not found or not opened
        /// </summary>
        /// <param name="docName">Precomposite name of GDocument with full path</param>
        public static List<GDocument> GetAllOpenedGDocument(string docName)
        {
            // An empty list is returned, never null, including for blank names.
            List<GDocument> list = new List<GDocument>();
            if (string.IsNullOrWhiteSpace(docName)) {
                return list;
            }
            // Only a lowercase match of the editor's extension is stripped, so "Main.xxx" becomes
            // "Main" before comparing; if the name contains no other dot, LastIndexOf finds the
            // extension's own dot.
            if (docName.ToLower().EndsWith("." + new GEditor().Extention)) {
                docName = docName.Substring(0, docName.LastIndexOf("."));
            }
            if (graphicsManager != null && graphicsManager.LoadedViews != null) {
                foreach (GRuntimeView grView in graphicsManager.LoadedViews) {
                    // The comparison ignores case on both sides, so several views of the same
                    // document can all be returned.
                    if (grView != null && grView.Document != null && grView.Document.FullNameDocument.ToLower() == docName.ToLower()) {
                        list.Add(grView.Document as GDocument);
                    }
                }
            }
            return list;
        }

    }
}
