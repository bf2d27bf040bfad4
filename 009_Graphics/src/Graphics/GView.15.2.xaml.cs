/*
 * Finds the element on the top canvas under a point, exposes the view's document and canvas,
 * commits pending input before a save, and rebuilds the document's object order from the canvas.
 * HitTest walks topCanvas children in order and keeps the last match, using inArea as a bounds
 * check for wrapped .NET controls and charts. PreviewUpdateData must run before BeforeUpdateData:
 * the first records the ContentControl around the focused element and moves focus away, the second
 * refocuses it, saves it through ScriptView.UpdateSave and clears it. UpdateData runs the two in
 * that order.
 */
#region Using directives

using ConfigSuite;
using Editors;
using Editors.ITS_Helpers;
using Graphics.Dialogs;
using Graphics.Editors;
using Graphics.GraphicObjects;
using Graphics.Objects;
using Kernel;
using Kernel.Events;
using Kernel.Helpers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using TagsGroupEditor;
using WPFHelpers;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using ScottPlot.Plottables;
#endregion

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, INotifyPropertyChanged, IDisposable
    {
        #region Private methods

        /// <summary>
        /// Returns null when nothing matches; otherwise the last matching child in Children order
        /// wins, because the loop keeps overwriting result instead of stopping at the first hit.
        /// </summary>
        private FrameworkElement HitTest(Point hitpoint)
        {
            FrameworkElement result = null;
            FrameworkElement item = null;
            foreach (UIElement element in topCanvas.Children)
            {
                item = element as FrameworkElement;

                if (element == null)
                {
                    continue;
                }

                // The view's own grid is excluded so it is never reported as the hit element.
                if (element.Equals(grid))
                {
                    continue;
                }

                // Elements reporting IsMouseOver match directly; wrapped .NET controls and charts
                // also match by position through inArea, and charts only while the create tool is
                // not creating an object.
                if (item.IsMouseOver)
                {
                    result = item;
                }
                else if ((item is NetControlWrapper ||
                          (item is ContentControl && ((ContentControl)item).Content is NetControlWrapper)) &&
                         inArea(item, hitpoint))
                {
                    result = item;
                }
                else if ((item is Chart ||
                          (item is ContentControl && ((ContentControl)item).Content is Chart)) &&
                         inArea(item, hitpoint) &&
                         !m_oGOCreateTool.IsCreatingAnObject())
                {
                    result = item;
                }
            }

            return result;
        }

        /// <summary>
        /// Edges are inclusive: with left 10 and ActualWidth 100, X values from 10 to 110 count as
        /// inside. An unset Canvas.Top or Left is NaN, so every comparison fails and the result is
        /// false; any exception also yields false.
        /// </summary>
        private bool inArea(FrameworkElement fe, Point point)
        {
            double top, left;
            bool ok = false;

            try
            {
                top = Canvas.GetTop(fe);
                left = Canvas.GetLeft(fe);
                if (left <= point.X && point.X <= left + fe.ActualWidth && top <= point.Y && point.Y <= top + fe.ActualHeight)
                    ok = true;
            }
            catch (Exception) { }
            return ok;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Both accessors use a compare-and-swap loop: build the combined or reduced delegate from
        /// a snapshot, store it only if the field still holds that snapshot, and otherwise retry
        /// with the newer value, so concurrent subscriptions are not lost.
        /// </summary>
        public event MouseButtonEventHandler OnChangeView
        {
            add
            {
                MouseButtonEventHandler handler2;
                MouseButtonEventHandler handler = this.changeViewHandler;
                do
                {
                    handler2 = handler;
                    MouseButtonEventHandler handler3 = (MouseButtonEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<MouseButtonEventHandler>(ref this.changeViewHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                MouseButtonEventHandler handler2;
                MouseButtonEventHandler handler = this.changeViewHandler;
                do
                {
                    handler2 = handler;
                    MouseButtonEventHandler handler3 = (MouseButtonEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<MouseButtonEventHandler>(ref this.changeViewHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        /// <summary>
        /// Gets the instance of GDocument this GView is representing.
        /// </summary>
        [HidePropertyAttribute]
        public IDocument Document
        {
            get
            {
                return _document;
            }

            // Any IDocument that is not a GDocument throws on the cast; the parent name is built
            // from the document path plus its editor's path and extension, so Editor must already
            // be set.
            set
            {
                _document = (GDocument)value;
                m_oCommonProperties.ParentName = Paths.GetDocumentFullNameFromPath(_document.Path, _document.Editor.Path, _document.Editor.Extention);
            }
        }

        [HidePropertyAttribute]
        public FrameworkElement Container
        {
            get
            {
                return topCanvas;
            }
        }

        public void UpdateData()
        {
            PreviewUpdateData();
            BeforeUpdateData();
        }

        /// <summary>
        /// Enforces the OnValueChanged method of the control that has the focus (must be a TextBox for the
        /// effect to take play).
        /// </summary>
        /// <remarks>
        /// <para>The TextBox OnValueChanged event does not fire automatically when the focus moves into another
        /// control, thus GView needs to trick TextBox to behave correctly.</para>
        /// <para>This problem originates from the several automatic "save" function (ctrl+s, external save, application
        /// close, etc.). This way we are sure that no data loss occurs; for example: write value in a text box
        /// and close directly after, the value is automatically updated and saved to the document.</para>
        /// </remarks>
        public void PreviewUpdateData()
        {
            // Remembers the ContentControl enclosing the focused element so it can be saved after
            // focus is moved.
            oUpdateDataControl = WPFHelpers.WPFHelper.GetVisualParent<ContentControl>(Keyboard.FocusedElement as System.Windows.Media.Visual);
            // Taking focus into the view makes the edited control lose focus.
            Keyboard.Focus(this);
        }

        public void BeforeUpdateData()
        {
            // Does nothing if PreviewUpdateData found no ContentControl or the stored control was
            // already saved.
            if (oUpdateDataControl != null)
            {
                Keyboard.Focus(oUpdateDataControl);
                this.ScriptView.UpdateSave(oUpdateDataControl);
                // Clearing the field stops a later call from saving the same control again.
                oUpdateDataControl = null;
            }
        }

        /// <summary>
        /// Only GTab items are touched; each gets the document's full name as its tab owner.
        /// </summary>
        public void UpdateTabsOwners()
        {
            foreach (IGraphicObject go in ((GDocument)Document).Items)
            {
                if (go is GTab)
                {
                    ((GTab)go).TabConfig.Owner = ((GDocument)Document).FullNameDocument;
                }
            }
        }

        /// <summary>
        /// The document's list is cleared and refilled by name in topCanvas Children order, so that
        /// order becomes the runtime order.
        /// </summary>
        public void UpdateRuntimeViewOrder()
        {
            IGraphicObject go;

            ((GDocument)Document).ClearObjectList();

            foreach (UIElement el in topCanvas.Children)
            {
                go = GraphicObjectFromFrameworkElement((FrameworkElement)el);

                // Children that map to no graphic object are left out of the list.
                if (go == null)
                {
                    continue;
                }

                ((GDocument)Document).FillObjectList(go.Name.Text);
            }
        }

        #endregion
    }
}
