/*
 * Part of the GView grid that holds a document's graphic objects on a top-level canvas. It exposes
 * the change-view event and the document binding, and maps canvas elements back to their graphic
 * objects to find what lies under a point. It also commits pending edits by moving keyboard focus:
 * PreviewUpdateData must run before BeforeUpdateData, and they share the oUpdateDataControl field.
 * Tab owners and the runtime object order are resynced from the document items and from the canvas
 * child order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xaml;
using Editors;
using Graphics.Dialogs;
using Graphics.Objects;
using Kernel.Helpers;
using ImagesEditor;
using Kernel;
using Color = System.Windows.Media.Color;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using System.Windows.Media.Converters;
using System.Windows.Threading;
using System.ComponentModel;
using WPFHelpers;

namespace Graphics
{
    public partial class GView : Grid, IView, INotifyPropertyChanged
    {

        public event MouseButtonEventHandler OnChangeView
        {
            add
            {
                MouseButtonEventHandler mouseButtonEventHandler;
                MouseButtonEventHandler oldMouseButtonEventHandler = changeViewHandler;
                do
                {
                    // Lock-free add: combine from the snapshot, then swap only if the field still
                    // holds that snapshot; otherwise retry with the value another thread stored.
                    mouseButtonEventHandler = oldMouseButtonEventHandler;
                    MouseButtonEventHandler combinedHandler = (MouseButtonEventHandler)Delegate.Combine(mouseButtonEventHandler, value);
                    oldMouseButtonEventHandler = Interlocked.CompareExchange<MouseButtonEventHandler>(ref changeViewHandler, combinedHandler, mouseButtonEventHandler);
                }
                while (oldMouseButtonEventHandler != mouseButtonEventHandler);
            }
            remove
            {
                MouseButtonEventHandler mouseButtonEventHandler;
                MouseButtonEventHandler oldMouseButtonEventHandler = changeViewHandler;
                do
                {
                    // Same compare-and-retry loop as add, so concurrent subscribe and unsubscribe
                    // calls cannot lose each other's changes.
                    mouseButtonEventHandler = oldMouseButtonEventHandler;
                    MouseButtonEventHandler remainingHandler = (MouseButtonEventHandler)Delegate.Remove(mouseButtonEventHandler, value);
                    oldMouseButtonEventHandler = Interlocked.CompareExchange<MouseButtonEventHandler>(ref changeViewHandler, remainingHandler, mouseButtonEventHandler);
                }
                while (oldMouseButtonEventHandler != mouseButtonEventHandler);
            }
        }

        [HidePropertyAttribute]
        public IDocument Document
        {
            get
            {
                return _document;
            }

            set
            {
                // The cast means any IDocument that is not a GDocument throws InvalidCastException
                // here, before ParentName is touched.
                _document = (GDocument)value;
                m_oCommonProperties.ParentName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(_document.Path, _document.Editor.Path, _document.Editor.Extention);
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
        private IGraphicObject GraphicObjectFromFrameworkElement(FrameworkElement frameworkElement)
        {
            // Linear search by reference equality on Component; the first match wins, and null
            // means the element belongs to no item.
            foreach (IGraphicObject graphicObject in _document.Items)
            {
                if (frameworkElement == graphicObject.Component)
                    return graphicObject;
            }
            return null;
        }

        private FrameworkElement HitTest(Point hitpoint)
        {
            FrameworkElement element = null;
            FrameworkElement result = null;
            // Children are scanned in canvas order and result is overwritten on each match, so the
            // last matching child wins.
            foreach (UIElement child in topCanvas.Children)
            {
                element = child as FrameworkElement;
                // The grid child is never a hit candidate.
                if (child == null || child.Equals(grid))
                    continue;
                if (element.IsMouseOver)
                    result = element;
                // Wrapped controls and charts are tested by bounds as well as IsMouseOver, whether
                // they sit directly on the canvas or inside a ContentControl.
                if ((element is NetControlWrapper || (element is ContentControl && ((ContentControl)element).Content is NetControlWrapper)) && inArea(element, hitpoint))
                {
                    result = element;
                }
                else if ((element is Chart || (element is ContentControl && ((ContentControl)element).Content is Chart)) && inArea(element, hitpoint))
                {
                    // While the create tool is placing an object, charts are not returned from the
                    // bounds test, though IsMouseOver can still select them above.
                    if (!m_oGOCreateTool.IsCreatingAnObject())
                        result = element;
                }
            }

            return result;
        }

        private bool inArea(FrameworkElement fe, Point point)
        {
            bool result = false;
            try
            {
                double tcFeTop = Canvas.GetTop(fe);
                double tcFeLeft = Canvas.GetLeft(fe);

                // Bounds are inclusive: with Left 10 and ActualWidth 100, X values from 10 to 110
                // count as inside. An unset Left or Top (NaN) fails every comparison, so the
                // result is false.
                if (tcFeLeft <= point.X && point.X <= tcFeLeft + fe.ActualWidth && tcFeTop <= point.Y && point.Y <= tcFeTop + fe.ActualHeight)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        public void UpdateData()
        {
            PreviewUpdateData();
            BeforeUpdateData();
        }

        public void PreviewUpdateData()
        {
            // Remembers the ContentControl around the focused element, then takes focus to the
            // view so that control loses focus.
            oUpdateDataControl = WPFHelper.GetVisualParent<ContentControl>(Keyboard.FocusedElement as Visual);
            Keyboard.Focus(this);
        }
        public void BeforeUpdateData()
        {
            // Null when PreviewUpdateData found no ContentControl. Clearing the field afterwards
            // makes a repeated call do nothing.
            if (oUpdateDataControl != null)
            {
                Keyboard.Focus(oUpdateDataControl);
                ScriptView.UpdateSave(oUpdateDataControl);
                oUpdateDataControl = null;
            }
        }
        public void UpdateTabsOwners()
        {
            // Every GTab item gets the document's full name as its tab owner.
            foreach (IGraphicObject item in ((GDocument)Document).Items)
            {
                if (item is GTab)
                {
                    ((GTab)item).TabConfig.Owner = ((GDocument)Document).FullNameDocument;
                }
            }
        }
        public void UpdateRuntimeViewOrder()
        {
            ((GDocument)Document).ClearObjectList();
            // The list is rebuilt in canvas child order, so it follows the visual stacking;
            // children with no matching graphic object are skipped.
            foreach (var itemUpdateItem in topCanvas.Children)
            {
                IGraphicObject igo;
                if ((igo = GraphicObjectFromFrameworkElement((FrameworkElement)itemUpdateItem)) != null)
                    ((GDocument)Document).FillObjectList(igo.Name.Text);
            }
        }
    }
}
