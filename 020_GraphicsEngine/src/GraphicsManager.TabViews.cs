/*
 * Attaches or detaches the runtime view on each tab's selected page inside graphics documents, and
 * closes runtime views with a log entry. ProcessDocumentTabs collects tabs from a document's
 * top-level items and from user objects' children, and hands each to OpenTabView. OpenTabView then
 * calls ProcessDocumentTabs on the nested document, so tabs inside tabs are handled at any depth.
 * One flag runs through the whole walk: true subscribes, false closes. The view-element overload
 * of CloseRuntimeView looks up the matching view and passes it to the view overload.
 */
using System.Linq;
using System.Windows.Controls;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers.Utils;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        #region Private Methods

        /// <summary>
        /// Any input that is not a GDocument does nothing, and tabs with no pages are skipped.
        /// </summary>
        private static void ProcessDocumentTabs(object oDocument_, bool bExecuteOnlyOneTime_)
        {
            if (oDocument_ is GDocument)
            {
                foreach (GTab tab in ((GDocument) oDocument_).Items.Where(gTab => gTab is GTab && ((GTab) gTab).Pages.Count > 0))
                {
                    OpenTabView(tab, bExecuteOnlyOneTime_);
                }

                // Tabs are taken only from the direct children of user objects, not from deeper
                // levels.
                foreach (GUserObject userObject in ((GDocument) oDocument_).Items.Where(gUserObject => gUserObject is GUserObject))
                {
                    foreach (GTab tab in userObject.Children.Where(gTab => gTab is GTab && ((GTab) gTab).Pages.Count > 0))
                    {
                        OpenTabView(tab, bExecuteOnlyOneTime_);
                    }
                }
            }
        }

        private static void OpenTabView(object oDocument_, bool bExecuteOnlyOneTime_)
        {
            // Only the selected page is handled, and only when its content is a ScrollViewer
            // holding a GTabRuntimeView.
            if (!(((GTab) oDocument_).m_oTab.SelectedItem is TabItem) || !(((TabItem) ((GTab) oDocument_).m_oTab.SelectedItem)
                    .Content is ScrollViewer))
            {
                return;
            }

            var slice = (((TabItem) ((GTab) oDocument_).m_oTab.SelectedItem).Content as ScrollViewer)
                ?.Content as GTabRuntimeView;

            if (slice == null) return;

            var oDocument = slice.Document as GDocument;

            if (oDocument == null) return;

            // A view with no parent is marked open-pending and subscribed now. A view with a
            // parent is subscribed now and also gets a re-subscribe action registered under the
            // document's full name. Multi-tag viewers are hooked from a ToList snapshot before the
            // objects are subscribed.
            if (bExecuteOnlyOneTime_)
            {
                if (slice.GetParent() == null)
                {
                    slice.SetOpenPending();
                }

                ((AbstractDocument) oDocument).Subscribe(engine, true);

                if (slice.GetParent() != null)
                {
                    GEngineHelper.AddOnOpenActionToExecute(((AbstractDocument) oDocument).FullName,
                        () => { ((AbstractDocument) oDocument).Subscribe(engine, true); });
                }

                foreach (IGraphicObject tagViewer in oDocument.Items.Where(item => item is MultiTagViewer).ToList())
                {
                    ((GEngine) engine).HookUpdateMTVDynamic(tagViewer as MultiTagViewer);
                }

                oDocument.SubscribeObjects(engine, true);
            }
            else
            {
                // Because of the break, only the first GViewElement found gets its close handler
                // called.
                foreach (IGraphicObject viewElement in oDocument.Items)
                {
                    if (viewElement is GViewElement)
                    {
                        ((GViewElement) viewElement).GRuntimeView_OnClose();
                        break;
                    }
                }
            }

            // Recursing here brings tabs nested in the shown page under the same flag.
            ProcessDocumentTabs(oDocument, bExecuteOnlyOneTime_);
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        ///  Closes the runtimeview
        /// </summary>
        /// <param name="gRuntimeView">The runtime view</param>
        public void CloseRuntimeView(GRuntimeView gRuntimeView)
        {
            // A null view, including a failed lookup from the other overload, closes and logs
            // nothing.
            if (gRuntimeView == null) return;

            gRuntimeView.Close();
            
            // The entry records the document name, local machine name, IP address and remote port.
            RuntimeLogger.Log(LogLevel.MessageSeverity.High, RuntimeSource.Runtime, string.Format(StringTable.GraphicsManager_ScreenClosed, gRuntimeView.Document.Name, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort));
        }

        /// <summary>
        ///  Closes the runtimeview for the given viewelement
        /// </summary>
        /// <param name="gViewElement">The Viewelement</param>
        public void CloseRuntimeView(GViewElement gViewElement)
        {
            GRuntimeView gRuntimeView = null;

            foreach (var gRuntimeView_ in views)
            {
                var oDocument = gRuntimeView_.Document as GDocument;

                if (oDocument == null) continue;

                // Only each document's first GViewElement is checked, and it is matched by
                // reference.
                var eElement = oDocument.Items.Where(ele => ele is GViewElement).FirstOrDefault() as GViewElement;

                if (eElement == null) continue;

                if (eElement == gViewElement)
                {
                    gRuntimeView = gRuntimeView_;
                    break;
                }
            }

            // If no view matched, null is passed, and that overload returns at once.
            CloseRuntimeView(gRuntimeView);
        }

        #endregion
    }
}
