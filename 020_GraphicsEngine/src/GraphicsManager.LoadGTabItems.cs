/*
 * Fills one page of a GTab with a runtime view of a graphics document, or with an error text when
 * the document is not in the document list or is already shown by an enclosing runtime view.
 * LoadGTabItems first walks up the visual tree to detect self-containment, then checks the
 * document list, loads the document and calls UpdateGTabItems for nested GTab objects before
 * placing the view in the tab item at nIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics;
using Graphics.Objects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        /// <summary>
        /// Both the error path and the normal path cast gTab.m_oTab.Items[nIndex] to TabItem, so
        /// that index must hold a TabItem.
        /// </summary>
        public static void LoadGTabItems(GTab gTab, IEngine engine, bool activate, string DocName = "", int nIndex = 0)
        {
            bool found = false;

            if (!String.IsNullOrEmpty(DocName))
            {
                // An enclosing runtime view that already shows this document would make it contain itself
                var parent = VisualTreeHelper.GetParent((DependencyObject)gTab.Component);
                // The walk does not stop at the first match; it runs to the root and only ever
                // sets found to true.
                while (parent != null)
                {
                    var targetItem = parent as GTabRuntimeView;
                    if (targetItem != null)
                    {
                        if (targetItem.Document.Name == DocName)
                        {
                            found = true;
                        }
                    }
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }

            List<string> allDocuments = new List<string>();
            // Collects every *.gra document under the graphics path, subfolders included, and
            // DocName is then matched against these entries as given.
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, allDocuments, "*.gra", "");

            // Either case replaces the page content with an error message and returns before any
            // document is loaded.
            if (!allDocuments.Contains(DocName) || found)
            {
                TabItem oErrorTabItem = (TabItem)gTab.m_oTab.Items[nIndex];

                string sError;
                // Because found is checked first, the cross-reference message wins over the
                // not-found message.
                if (found)
                {
                    sError = string.Format(StringTable.DisplayCrossReference_GGroupScreen, DocName);
                }
                else
                {
                    // The not-found message names the tab page header, not the document.
                    sError = string.Format(StringTable.GTab_NotFoundTab, oErrorTabItem.Header);
                }

                TextBlock oTextBlock = new TextBlock { Text = sError };
                oTextBlock.TextWrapping = TextWrapping.Wrap;
                // The same text shown on the page is also logged as an error.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, oTextBlock.Text);

                ScrollViewer oErrorViewer = new ScrollViewer();
                oErrorViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                oErrorViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                oErrorViewer.Content = oTextBlock;
                oErrorViewer.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                oErrorViewer.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);

                oErrorTabItem.Content = oErrorViewer;
                // Giving the text the tab item's width makes it wrap inside the page.
                oTextBlock.Width = oErrorTabItem.Width;
                return;
            }

            string t = Paths.FormPath(Paths.GraphicsPath, DocName);
            GDocument oDocument = new GEditor().CreateDocument(t) as GDocument;

            int nSelectedIndex = 0;
            if (gTab != null)
            {
                if (gTab.m_oTab != null)
                {
                    // A SelectedIndex of -1 or 0 leaves nSelectedIndex at 0, so with no selection
                    // page 0 counts as selected; with nIndex 2 and SelectedIndex 2 the view is
                    // created as the selected one.
                    if (gTab.m_oTab.SelectedIndex > 0)
                    {
                        nSelectedIndex = gTab.m_oTab.SelectedIndex;
                    }
                }
            }

            GTabRuntimeView oRuntimeView = new GTabRuntimeView(oDocument, gTab.m_oTab, nIndex == nSelectedIndex);

            // While caching, video players in the document lose their on-load handler.
            if (gTab.IsCaching)
            {
                foreach (var item in oDocument.Items.Where(x => x is GVideoPlayer))
                {
                    ((GVideoPlayer)item).RemoveOnLoadEventHandler();
                }
            }

            foreach (var item in oDocument.Items.Where(x => x is GTab))
            {
                // Nested tabs directly in the document are updated with activate set to true.
                UpdateGTabItems((GTab)item, engine, true, "", false);
            }

            foreach (var item in oDocument.Items.Where(x => x is GUserObject))
            {
                foreach (var oChild in ((GUserObject)item).Children.Where(x => x is GTab))
                {
                    // Tabs inside user objects use the class's static engine field, not the engine
                    // parameter.
                    UpdateGTabItems((GTab)oChild, GraphicsManager.engine, true, "", false);
                }
            }

            TabItem oTabItem = (TabItem)gTab.m_oTab.Items[nIndex];
            ScrollViewer oScrollViewer = new ScrollViewer();

            // Each scroll bar appears automatically when its flag is set and is hidden otherwise.
            if (gTab.HorizontalScroll.Value)
            {
                oScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                oScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            if (gTab.VerticalScroll.Value)
            {
                oScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                oScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            oScrollViewer.Content = oRuntimeView;
            // The view keeps a reference to the tab item that hosts it.
            oRuntimeView.TabItem = oTabItem;
            ((ContentControl)oTabItem).Content = oScrollViewer;
        }
    }
}
