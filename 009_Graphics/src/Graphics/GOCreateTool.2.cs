/*
 * Turns the clicks of an object-creation gesture into a preview element on the canvas. Each call
 * to AddCreationPoint rounds the clicked point, appends it to m_oCreationPoints, and then switches
 * on m_oGraphicsObject, the kind of object being drawn. Line, polyline and polygon build their
 * preview on the first point and then extend it with each later point. Most other kinds build a
 * fresh preview from their graphics object's GetPreviewObject, clone it with CloneObject and hand
 * the clone to SetDefaults with the point. Several control kinds briefly register
 * Obj_GetObjectStyleEvent on the temporary object, so the style lookup is available while the
 * preview is built and cloned.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Trend;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WPFHelpers.Dialogs;

namespace Graphics
{
    #region GOCreateTool
    public partial class GOCreateTool
    {
        /// <summary>
        /// Add a point to the creation points list.
        /// </summary>
        /// <param name="pt">The point.</param>
        public void AddCreationPoint(Point pt)
        {
            // Shrinking of the dynamic canvas is switched off on every call, before any point is
            // stored or any element is built.
            DynamicCanvas.CanShrink = false;

            // Coordinates are snapped to whole units before they are stored or used. Math.Round
            // with no mode rounds halves to even, so 12.5 becomes 12, 13.5 becomes 14 and 12.6
            // becomes 13.
            pt.X = Math.Round(pt.X);
            pt.Y = Math.Round(pt.Y);

            // Every point is kept, including points that only move or extend an existing preview,
            // so m_oCreationPoints grows by one per call whatever the object kind.
            m_oCreationPoints.Add(pt);

            GView.GraphicsObjects obj = m_oGraphicsObject;
            // The construction path depends on the object kind set on the tool. A kind with no
            // case here still has its point added, but nothing is built.
            switch (obj)
            {
                case GView.GraphicsObjects.Line:
                    {
                        // An empty element list means this is the first click of the line, so the
                        // preview is created and placed at pt.
                        if (m_oFrameworkElements.Count == 0)
                        {
                            GLine line = new();

                            // The GLine only supplies the preview. The element cloned from that
                            // preview is what SetDefaults receives.
                            FrameworkElement el_line = CloneObject(line.GetPreviewObject(), 0) as FrameworkElement;

                            SetDefaults(el_line, pt);
                        }
                        else
                        {
                            // Later clicks reuse the first element as the Line preview and move
                            // its end to pt. With clicks at (10,10) and then (50,20), the end
                            // lands at (50,20). A third click moves the end again rather than
                            // adding a segment. The cast throws if element 0 is not a Line.
                            Line line = (Line)m_oFrameworkElements[0];
                            line.X2 = pt.X;
                            line.Y2 = pt.Y;
                        }
                        break;
                    }
                case GView.GraphicsObjects.PolyLine:
                    {
                        // The first click creates the polyline preview. Each later click appends
                        // pt to its Points instead of moving an existing vertex.
                        if (m_oFrameworkElements.Count == 0)
                        {
                            GPolyLine line = new();

                            FrameworkElement el_line = CloneObject(line.GetPreviewObject(), 0) as FrameworkElement;
                            SetDefaults(el_line, pt);
                        }
                        else
                        {
                            // Element 0 must be a Polyline here, because the cast throws
                            // otherwise. Vertices accumulate in click order.
                            System.Windows.Shapes.Polyline line = (System.Windows.Shapes.Polyline)m_oFrameworkElements[0];
                            line.Points.Add(pt);
                        }
                        break;
                    }
                case GView.GraphicsObjects.Polygon:
                    {
                        // Works like the polyline case, except that later points go into a Polygon
                        // shape, which closes back to its first vertex.
                        if (m_oFrameworkElements.Count == 0)
                        {
                            GPolygon line = new();

                            FrameworkElement el_line = CloneObject(line.GetPreviewObject(), 0) as FrameworkElement;

                            SetDefaults(el_line, pt);
                        }
                        else
                        {
                            ((System.Windows.Shapes.Polygon)m_oFrameworkElements[0]).Points.Add(pt);
                        }
                        break;
                    }
                case GView.GraphicsObjects.Grouping:
                    {
                        // Grouping draws a plain rectangle directly rather than a graphics object
                        // preview. It has a transparent fill, a white-to-gray gradient outline, a
                        // corner radius of 1 and the name CreationObject.
                        System.Windows.Shapes.Rectangle rect = new()
                        {
                            Name = "CreationObject",

                            Fill = new RadialGradientBrush(Colors.Transparent, Colors.Transparent),

                            Stroke = new RadialGradientBrush(Colors.White, Colors.DarkGray),

                            RadiusX = 1,

                            RadiusY = 1
                        };

                        // The rectangle is placed at the click on the canvas and appended to
                        // m_oFrameworkElements. Unlike the line cases, it is added on every call,
                        // with no check of the list's count.
                        Canvas.SetLeft(rect, pt.X);
                        Canvas.SetTop(rect, pt.Y);
                        m_oFrameworkElements.Add(rect);

                        // The click is stored in originalTop and originalLeft, so the rectangle's
                        // starting corner is available outside this method.
                        originalTop = pt.Y;
                        originalLeft = pt.X;
                        break;
                    }
                case GView.GraphicsObjects.Rectangle: ///: Create Rectangle and apply style
                    {
                        // Rectangle and ellipse take the common path: create the graphics object,
                        // clone its preview element and let SetDefaults place the clone at pt.
                        GRectangle rect = new();

                        FrameworkElement el_rect = CloneObject(rect.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(el_rect, pt);
                        break;
                    }

                case GView.GraphicsObjects.Ellipse: ///: Create Ellipse and apply style
                    {
                        GEllipse ellipse = new();
                        FrameworkElement el_ellipse = CloneObject(ellipse.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(el_ellipse, pt);
                        break;
                    }
                case GView.GraphicsObjects.Button: ///: Create and apply style
                    {
                        Graphics.Objects.GButton btn = new();
                        // The style handler is attached only while the preview is obtained and
                        // cloned, then detached before SetDefaults runs. The other styled controls
                        // below repeat the same register, clone, unregister order.
                        btn.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        FrameworkElement fe_btn = CloneObject(btn.GetPreviewObject(), 0) as FrameworkElement;
                        btn.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe_btn, pt);
                        break;
                    }
                case GView.GraphicsObjects.TextBox: ///: Create and apply style
                    {
                        // The text box follows the same styled-control sequence, so SetDefaults
                        // sees a clone built while the style handler was attached.
                        Graphics.Objects.GTextBox itemToAdd = new();

                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.CheckBox: ///: Create and apply style
                    {
                        GCheckBox itemToAdd = new();

                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.ComboBox: ///: Create and apply style
                    {
                        Graphics.Objects.GComboBox itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Bitmap:
                    {
                        // Bitmap, viewer, chart and media kinds register no style handler and go
                        // straight from preview to clone.
                        GBitmap item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.MultitagViewer:
                    {
                        MultiTagViewer item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }

                case GView.GraphicsObjects.RadioButton: ///: Create and apply style
                    {
                        Graphics.Objects.GRadioButton itemToAdd = new();

                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement radiobtn = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(radiobtn, pt);
                        break;
                    }
                case GView.GraphicsObjects.Alarm: ///: Create and apply style
                    {
                        Graphics.Objects.GAlarm itemToAdd = new();

                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Label:
                    {
                        GLabel itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                // The data grid takes the unstyled path with no handler, unlike the matrix grid
                // that follows.
                case GView.GraphicsObjects.DataGrid:
                    {
                        Graphics.Objects.GDataGrid itemToAdd = new();

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.MatrixGrid:
                    {
                        Graphics.Objects.GMatrixGrid itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.GroupBox:
                    {
                        Graphics.Objects.GGroupbox itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Tab:
                    {
                        Graphics.Objects.GTab itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }

                case GView.GraphicsObjects.Menu:
                    {
                        Graphics.Objects.GMenu itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.GroupScreen:
                    {
                        Graphics.Objects.GGroupScreen itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.NetControl: ///: Create and apply style
                    {

                        // Building the .NET control preview can throw. The try covers
                        // construction, the browseable flag, the clone and SetDefaults.
                        try
                        {
                            // The control is built from the tool's NetControl value, and
                            // NetControlBrowseable is copied onto it before the preview is taken.
                            Graphics.Objects.GNetControl itemToAdd = new(NetControl);
                            itemToAdd.IsBrowseable = NetControlBrowseable;

                            FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                            SetDefaults(fe, pt);
                            // On success this break leaves the switch and skips the catch. The
                            // break after the catch is reached only after a failure.
                            break;
                        }
                        catch (Exception)
                        {
                            // On any failure, creation is ended with Finalize(false), a localized
                            // notification is shown, and then the view's control selection is
                            // finalized, in that order. The point already added to
                            // m_oCreationPoints stays in the list.
                            Finalize(false);
                            CustomMessageBox.Show(StringTable.Notification_Constrols, $"::{StringTable.Notification}::");

                            currentView.SelectControl_Finalize();
                        }
                        break;
                    }
                case GView.GraphicsObjects.PieGraph:
                    {
                        // The pie graph, and the bar graph and dashboard after it, are built like
                        // the bitmap: no style handler, just a clone of the preview.
                        GPieGraph item = new();

                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.BarGraph:
                    {
                        GBarGraph item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Dashboard:
                    {
                        GDashboard item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Symbol:
                    {
                        GSymbol item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }

                case GView.GraphicsObjects.Trend:
                    {
                        // Trend objects are passed to SetDefaults as they are, with no preview or
                        // clone step.
                        var item = new SuiteTrendObject();

                        SetDefaults(item, pt);
                        break;
                    }
                case GView.GraphicsObjects.TrendScottPlot:
                    {
#pragma warning disable CA1416 // Validar la compatibilidad de la plataforma
                        var item = new TrendScottPlotObject();

                        SetDefaults(item, pt);
#pragma warning restore CA1416 // Validar la compatibilidad de la plataforma

                        break;
                    }

                case GView.GraphicsObjects.ScatterGraph:
                    {
                        // The scatter graph and slider use the unstyled clone path, like the other
                        // charts.
                        GScatterGraph item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Slider:
                    {
                        GSlider item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.DateTimePicker: ///: Create and apply style
                    {
                        Graphics.Objects.GDateTimePicker itemToAdd = new();

                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.VideoPlayer:
                    {
                        // The video player and browser control use the unstyled clone path as
                        // well.
                        GVideoPlayer item = new();
                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.Browser:
                    {
                        GBrowserCtrl item = new();

                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.ListBox: ///: Create and apply style
                    {
                        // The list box returns to the styled sequence, attaching the handler
                        // around the clone and removing it before placement.
                        GListBox item = new();
                        item.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                        FrameworkElement fe = CloneObject(item.GetPreviewObject(), 0) as FrameworkElement;
                        item.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.UserObject: ///: Create and apply style
                    {
                        // The user object gets its parent name from UserObjectParentName. It takes
                        // the current view's document as ParentSecurity when that document
                        // implements IGraphicSecurity; otherwise the as cast leaves ParentSecurity
                        // null.
                        GUserObject? itemToAdd = new()
                        {
                            TemplateParentInfo = { ParentName = UserObjectParentName },
                            ParentSecurity = currentView.Document as IGraphicSecurity
                        };

                        object ret = itemToAdd;
                        // GetPreviewObject is looked up and invoked by reflection on the object's
                        // runtime type. This throws if no public method with that name exists, or
                        // if the call returns null.
                        ret = ret.GetType().GetMethod("GetPreviewObject").Invoke(ret, null);
                        // The preview's type is instantiated afresh through its parameterless
                        // constructor rather than cloned. Only the type of the preview carries
                        // over, not its state.
                        FrameworkElement fe = Activator.CreateInstance(ret.GetType()) as FrameworkElement;
                        SetDefaults(fe, pt);
                        break;
                    }
                case GView.GraphicsObjects.SmartMessage: ///: Create and apply style
                    {
                        // The smart message closes the list with the same register, clone,
                        // unregister and SetDefaults order as the other styled controls.
                        GSmartMessage itemToAdd = new();
                        itemToAdd.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        FrameworkElement fe = CloneObject(itemToAdd.GetPreviewObject(), 0) as FrameworkElement;
                        itemToAdd.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                        SetDefaults(fe, pt);
                        break;
                    }
            }
        }

        #endregion GOCreateTool
    }
}
