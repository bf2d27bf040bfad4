/*
 * The GMenu part covers teardown and script export. Dispose detaches the menu's change handlers
 * from each owned brush, their expressions, the menu configuration and the font, then disposes and
 * drops them. A live WPF menu is instead handed to its dispatcher thread for AttachMenuItemClicks.
 * The CsToJsObjectsList getter walks the configuration tree and turns item scripts into
 * CsToJsObject entries, logging script errors against the parent document as it goes. The GIF
 * helpers hand the background brush either the scroll viewer or the menu as the target for
 * CreateGifBackground.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Compilers;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        // Enumeradores

        #region MenuLineStyle

        /// <summary>
        /// Enumeration for the line style.
        /// </summary>
        public enum MenuLineStyle
        {
            /// <summary>
            /// Solid line style.
            /// </summary>
            Solid,
            /// <summary>
            /// Dashed line style.
            /// </summary>
            Dashed,
            /// <summary>
            /// Dotted line style.
            /// </summary>
            Dotted
        }
        #endregion

        /// <summary>
        /// Runs at most once: the disposed flag is set only after base.Dispose returns. Managed
        /// members are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                if (backgroundBrush != null)
                {
                    // Handlers are unregistered before Dispose so the brush no longer holds
                    // callbacks into this menu. A new delegate built from the same method compares
                    // equal, which allows it to be removed.
                    backgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    backgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    // The brush's expression is released first and then cleared from the brush.
                    // This happens before the brush itself is disposed.
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        backgroundBrush.Expression.Dispose();
                        backgroundBrush.Expression = null;
                    }
                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }

                if (foregroundBrush != null)
                {
                    foregroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    foregroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (foregroundBrush.Expression != null)
                    {
                        foregroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        foregroundBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        foregroundBrush.Expression.Dispose();
                        foregroundBrush.Expression = null;
                    }
                    foregroundBrush.Dispose();
                    foregroundBrush = null;
                }

                if (pressedBrush != null)
                {
                    pressedBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    pressedBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (pressedBrush.Expression != null)
                    {
                        pressedBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        pressedBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        pressedBrush.Expression.Dispose();
                        pressedBrush.Expression = null;
                    }
                    pressedBrush.Dispose();
                    pressedBrush = null;
                }

                // The menu configuration and the font follow the same pattern, but they have no
                // expression to release.
                if (menuConfig != null)
                {
                    menuConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    menuConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    menuConfig.Dispose();
                    menuConfig = null;
                }

                if (font != null)
                {
                    font.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    font.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    font.Dispose();
                    font = null;
                }

                // A WPF control can only be touched on its dispatcher's thread, so work on m_oMenu
                // is queued there when that thread is alive and running.
                if (m_oMenu != null)
                {
                    // Verificar si el hilo está en ejecución
                    if (m_oMenu.Dispatcher.Thread.IsAlive &&
                        m_oMenu.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                    {
                        // BeginInvoke returns right away. AttachMenuItemClicks clears the items
                        // and nulls m_oMenu later, on the UI thread.
                        m_oMenu.Dispatcher.BeginInvoke(new Action(AttachMenuItemClicks));
                    }
                    else
                    {
                        // If the dispatcher thread is not running, nothing can be queued to it, so
                        // the reference is simply dropped.
                        m_oMenu = null;
                    }
                }

                // The scroll viewer is only dereferenced, not disposed.
                if (scrollViewer != null) scrollViewer = null;
            }

            base.Dispose(disposing);
            // If base.Dispose throws, this line is not reached and disposed stays false.
            disposed = true;
        }

        /// <summary>
        /// The six GIF helpers take no arguments, so each can be passed as a plain delegate. Each
        /// one passes either scrollViewer or m_oMenu to CreateGifBackground.
        /// </summary>
        private void RenderGifOnScroller()
        {
            backgroundBrush.CreateGifBackground(scrollViewer);
        }

        private void RenderGifOnMenu()
        {
            backgroundBrush.CreateGifBackground(m_oMenu);
        }

        private void RenderGifOnScrollerRetry()
        {
            backgroundBrush.CreateGifBackground(scrollViewer);
        }

        private void RenderGifOnMenuRetry()
        {
            backgroundBrush.CreateGifBackground(m_oMenu);
        }

        private void RenderGifOnScrollerLoop()
        {
            backgroundBrush.CreateGifBackground(scrollViewer);
        }

        private void RenderGifOnMenuLoop()
        {
            backgroundBrush.CreateGifBackground(m_oMenu);
        }

        /// <summary>
        /// Reference equality: true only for this exact instance.
        /// </summary>
        private bool IsThisObject(IGraphicObject graphicObject)
        {
            return graphicObject == this;
        }

        /// <summary>
        /// Returns at once if m_oMenu was already cleared. Items are cast to MenuItem, so any other
        /// item type throws InvalidCastException.
        /// </summary>
        private void AttachMenuItemClicks()
        {
            if (m_oMenu == null) return;

            foreach (var m_oItem in m_oMenu.Items)
                ((MenuItem)m_oItem).Click += new RoutedEventHandler(OnMenuItemClicked);

            // The items are cleared only after the loop, because changing the collection while
            // foreach enumerates it would throw.
            m_oMenu.Items.Clear();
            m_oMenu = null;
        }

        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                // The list comes from the base class and is extended in place with one entry per
                // scripted tree item that is visited.
                var result = base.CsToJsObjectsList;

                // Recorremos el arbol
                foreach (GTreeItem k in menuConfig.AllGTreeItems)
                {
                    // Verificar si un control tiene código y no tiene hijos en el árbol.
                    if ((!string.IsNullOrEmpty(k.Logic.Code) && k.Items.Count == 0) ||
                        (!string.IsNullOrEmpty(k.Parent.Logic.Code) && k.Items.Count == 0))
                    {
                        // Only leaves qualify, and only if they or their direct parent carry code.
                        // From each one the walk climbs to the root. For example, leaf C without
                        // code, under B with code, under A with code, adds B's function and then
                        // A's.
                        GTreeItem itemTmp = k;
                        // Recorrer la lista a partir de él
                        while (itemTmp != null)
                        {
                            // Si existe código.
                            if (!string.IsNullOrEmpty(itemTmp.Logic.Code))
                            {
                                string scriptErrorLoc = null;
                                // A syntax error does not stop the export. It is logged, the
                                // document is flagged, and the code is still parsed and added
                                // below.
                                if (itemTmp.Logic.HasError)
                                {
                                    var sb = new Kernel.Exceptions.ScriptSyntaxException(
                                                  string.Format(StringTable.HTMLSave_ExprException,
                                                                Name.Text,
                                                                itemTmp.Logic.DisplayFunctionName,
                                                                StringTable.HTMLSave_ScriptSyntaxMessage));
                                    AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(sb, ParentDocument);
                                    // Setting HasError on ParentDocument lets the save process see
                                    // that at least one script failed.
                                    ParentDocument.HasError = true;
                                }

                                // Procesar el codigo para que se ajuste a la plataforma.
                                string logicCodeJs = itemTmp.Logic.Code; // Código JavaScript
                                // Parse reports a location through scriptErrorLoc, which is not
                                // read here. TrimEnd removes only trailing newline characters, not
                                // spaces or carriage returns.
                                logicCodeJs = ParentDocument.Parse(logicCodeJs, out scriptErrorLoc, false, false).TrimEnd('\n');

                                // The function name is produced by GenerateCsToJsFunctionName from
                                // the item's FunctionName. The entry is built with true and the
                                // return type void.
                                var js = new CsToJsObject(GenerateCsToJsFunctionName(itemTmp.Logic.FunctionName), logicCodeJs, true, "void");
                                result.Add(js);
                            }

                            // The loop ends when an item with a null Parent has been processed.
                            itemTmp = itemTmp.Parent;
                        }
                    }
                }

                // The base list is returned even when no tree item had code.
                return result;
            }
        }
    }
}
