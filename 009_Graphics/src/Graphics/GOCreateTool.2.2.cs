/*
 * Turns one canvas click into part of a new graphics object: AddCreationPoint rounds the point,
 * appends it to m_oCreationPoints, then branches on the kind held in m_oGraphicsObject. For most
 * kinds it creates the matching G-prefixed object, clones that object's preview element with
 * CloneObject and hands the clone and the point to SetDefaults. Line, PolyLine and Polygon build
 * their preview on the first point only, and on later points extend the element already stored at
 * index 0 of m_oFrameworkElements. Grouping builds its marker rectangle directly, and some kinds
 * attach Obj_GetObjectStyleEvent only while their preview is built.
 */
using System;
using System.Windows;
using System.Windows.Shapes;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using ConfigSuite.Security;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Trend;
using System.Xml.Linq;
using System.Xml.Schema;
using Graphics.Objects.ChartObjects;


namespace Graphics
{
    public partial class GOCreateTool
    {
        #region AddCreationPoint
        /// <summary>
        /// add an XY point to the object spec list
        /// </summary>
        /// <param name="pt">XY point coordinates</param>
        public void AddCreationPoint(Point pt)
        {
            // Cleared on every call, before the point is stored and before the switch, so it
            // applies whichever kind is being created.
            DynamicCanvas.CanShrink = false;

            // Rounds each coordinate to a whole number with Math.Round's default midpoint rule,
            // which rounds halves to the even neighbour: a click at (12.5, 13.5) is stored as (12,
            // 14).
            pt.X = Math.Round(pt.X);
            pt.Y = Math.Round(pt.Y);

            // The rounded point is appended for every kind, including kinds the switch does not
            // list, so m_oCreationPoints grows by one on each call.
            m_oCreationPoints.Add(pt);

            // A kind with no case here only records the point and builds no preview.
            switch (m_oGraphicsObject)
            {
                case GView.GraphicsObjects.Button:
                    GButton btn = new GButton();

                    // The style handler is attached before GetPreviewObject is called and detached
                    // after SetDefaults, so it is only wired up while the preview is created,
                    // cloned and given its defaults.
                    btn.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    // CloneObject is called with 0 as its second argument; the "as" cast yields
                    // null rather than throwing when the clone is not a FrameworkElement, and that
                    // null is what reaches SetDefaults.
                    FrameworkElement btnElem = CloneObject(btn.GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(btnElem, pt);

                    btn.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);

                    break;

                case GView.GraphicsObjects.ComboBox:
                    GComboBox cb = new GComboBox();
                    cb.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement cbo = CloneObject(cb.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(cbo, pt);

                    break;
                case GView.GraphicsObjects.CheckBox:
                    GCheckBox gcb = new GCheckBox();
                    FrameworkElement cb_gcb = CloneObject(gcb.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(cb_gcb, pt);

                    break;
                case GView.GraphicsObjects.TextBox:
                    GTextBox tb = new GTextBox();
                    tb.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement t_tb = CloneObject(tb.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(t_tb, pt);

                    tb.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);

                    break;
                case GView.GraphicsObjects.Label:
                    GLabel l = new GLabel();
                    l.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement t_l = CloneObject(l.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(t_l, pt);

                    break;

                case GView.GraphicsObjects.Alarm:
                    GAlarm alarm = new GAlarm();
                    FrameworkElement a_alarm = CloneObject(alarm.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(a_alarm, pt);
                    break;

                case GView.GraphicsObjects.Bitmap:
                    GBitmap gbmp = new GBitmap();
                    FrameworkElement gbmp_elem = CloneObject(gbmp.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gbmp_elem, pt);
                    break;
                case GView.GraphicsObjects.Trend:
                    // Trend skips the preview-and-clone step and passes a freshly constructed
                    // SuiteTrendObject straight to SetDefaults.
                    SetDefaults(new SuiteTrendObject(), pt);
                    break;
                case GView.GraphicsObjects.ScatterGraph:
                    var o_scatterGraph = new GScatterGraph();
                    // The result of the cast is typed by var, but it is still a FrameworkElement
                    // or null.
                    var sgraph = CloneObject(o_scatterGraph.GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(sgraph, pt);
                    break;
                case GView.GraphicsObjects.TrendScottPlot:
                    // Like Trend, this kind gets a new TrendScottPlotObject directly, with no
                    // preview or CloneObject call.
                    SetDefaults(new TrendScottPlotObject(), pt);
                    break;
                case GView.GraphicsObjects.BarGraph:
                    GBarGraph gbargraph = new GBarGraph();
                    FrameworkElement MbarCtl = CloneObject(gbargraph.GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(MbarCtl, pt);
                    break;


                case GView.GraphicsObjects.MultitagViewer:
                    MultiTagViewer multi = new MultiTagViewer();
                    FrameworkElement multiElem = CloneObject(multi.GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(multiElem, pt);

                    break;

                case GView.GraphicsObjects.PieGraph:
                    // Same clone-then-default sequence as the other kinds, with the GPieGraph kept
                    // only long enough to get its preview.
                    FrameworkElement MPieGraphControl = CloneObject(new GPieGraph().GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(MPieGraphControl, pt);
                    break;

                case GView.GraphicsObjects.MatrixGrid:
                    GMatrixGrid gmatrix = new GMatrixGrid();
                    FrameworkElement ptrgridelm = CloneObject(gmatrix.GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(ptrgridelm, pt);
                    break;

                case GView.GraphicsObjects.VideoPlayer:
                    GVideoPlayer gplayer = new GVideoPlayer();
                    FrameworkElement ptrvplayerelm = CloneObject(gplayer.GetPreviewObject(), 0) as FrameworkElement;
                    SetDefaults(ptrvplayerelm, pt);
                    break;

                case GView.GraphicsObjects.NetControl:
                    // Only this case is wrapped in a try block: any exception from building the
                    // control, cloning its preview, applying defaults or setting IsBrowseable
                    // lands in the catch below.
                    try
                    {
                        // The GNetControl is built from the NetControl value rather than with a
                        // parameterless constructor.
                        GNetControl netControl = new GNetControl(NetControl);
                        FrameworkElement netCtl = CloneObject(netControl.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(netCtl, pt);

                        // Set on the GNetControl instance after SetDefaults has run, not on the
                        // cloned element.
                        netControl.IsBrowseable = NetControlBrowseable;
                    }
                    catch (Exception)
                    {
                        // The caption is the localized notification text framed by "::" on both
                        // sides.
                        CustomMessageBox.Show(StringTable.Notification_Constrols, "::" + StringTable.Notification + "::");

                        // After the message, the current view's control selection is finalized and
                        // the whole creation is ended through Finalize(false, null).
                        currentView.SelectControl_Finalize();

                        Finalize(false, null);
                    }
                    break;

                case GView.GraphicsObjects.Rectangle:
                    GRectangle gRect = new GRectangle();
                    FrameworkElement npRect = CloneObject(gRect.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(npRect, pt);
                    break;

                case GView.GraphicsObjects.Ellipse:
                    GEllipse gEllps = new GEllipse();
                    FrameworkElement npEllps = CloneObject(gEllps.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(npEllps, pt);

                    break;

                case GView.GraphicsObjects.Line:
                    // The first point of a line creates the preview element; every later point
                    // only moves its end point.
                    if (m_oFrameworkElements.Count == 0)
                    {
                        GLine gLine = new GLine();
                        FrameworkElement vnpEllps = CloneObject(gLine.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(vnpEllps, pt);
                    }
                    else
                    {
                        // The cast assumes the first call left a Line at index 0 of
                        // m_oFrameworkElements; a different element type there makes it throw.
                        // With clicks at (10, 20) then (50, 60), X2 and Y2 become 50 and 60; a
                        // third click at (70, 80) replaces them again rather than adding a
                        // segment.
                        Line line = (Line)m_oFrameworkElements[0];
                        line.X2 = pt.X;
                        line.Y2 = pt.Y;
                    }
                    break;

                case GView.GraphicsObjects.PolyLine:
                    // A polyline is created on its first point; each later click appends its
                    // rounded point to the Points of the Polyline at index 0, so three clicks add
                    // two points after creation.
                    if (m_oFrameworkElements.Count == 0)
                    {
                        GPolyLine gPolyLine = new GPolyLine();
                        FrameworkElement polyLineElem = CloneObject(gPolyLine.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(polyLineElem, pt);
                    }
                    else
                    {
                        ((Polyline)m_oFrameworkElements[0]).Points.Add(pt);
                    }

                    break;

                case GView.GraphicsObjects.Polygon:
                    // Same pattern as the polyline: the first point creates the Polygon preview
                    // and each later point is appended to the Points of the element at index 0.
                    if (m_oFrameworkElements.Count == 0)
                    {
                        GPolygon gPolygon = new GPolygon();
                        FrameworkElement polygonElem = CloneObject(gPolygon.GetPreviewObject(), 0) as FrameworkElement;

                        SetDefaults(polygonElem, pt);
                    }
                    else
                    {
                        ((Polygon)m_oFrameworkElements[0]).Points.Add(pt);
                    }

                    break;

                case GView.GraphicsObjects.Grouping:
                    // Grouping does not go through a G-prefixed object, CloneObject or
                    // SetDefaults; the rectangle is built and positioned here.
                    Rectangle prect = new Rectangle();

                    // The element is given the name "CreationObject" here; no other case in this
                    // method sets a name directly.
                    prect.Name = "CreationObject";

                    // A transparent fill with a white-to-dark-gray gradient stroke draws only the
                    // outline of the area.
                    prect.Fill = new RadialGradientBrush(System.Windows.Media.Colors.Transparent, System.Windows.Media.Colors.Transparent);

                    prect.Stroke = new RadialGradientBrush(System.Windows.Media.Colors.White, System.Windows.Media.Colors.DarkGray);

                    prect.RadiusX = 1;

                    prect.RadiusY = 1;

                    // The rectangle's top-left corner is placed at the rounded click point; no
                    // width or height is set here.
                    Canvas.SetLeft(prect, pt.X);
                    Canvas.SetTop(prect, pt.Y);

                    // Added to m_oFrameworkElements directly, since SetDefaults is not called for
                    // this kind.
                    m_oFrameworkElements.Add(prect);

                    // The click point is kept in originalTop and originalLeft, the Y and X of the
                    // rectangle's anchor corner.
                    originalTop = pt.Y;
                    originalLeft = pt.X;

                    break;

                case GView.GraphicsObjects.Symbol:
                    GSymbol gCtl = new GSymbol();
                    FrameworkElement gCtlElem = CloneObject(gCtl.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gCtlElem, pt);
                    break;
                case GView.GraphicsObjects.ListBox:
                    GListBox glistbox = new GListBox();

                    glistbox.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement gCtlMatrix = CloneObject(glistbox.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gCtlMatrix, pt);
                    break;

                case GView.GraphicsObjects.RadioButton:
                    GRadioButton gradiobotton = new GRadioButton();

                    FrameworkElement gCtlRadioBtn = CloneObject(gradiobotton.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gCtlRadioBtn, pt);
                    break;

                case GView.GraphicsObjects.DateTimePicker:
                    GDateTimePicker gdatetimepicker = new GDateTimePicker();

                    gdatetimepicker.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);

                    FrameworkElement gCtlDateTimePicker = CloneObject(gdatetimepicker.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gCtlDateTimePicker, pt);
                    break;

                case GView.GraphicsObjects.Menu:
                    GMenu gMenu = new GMenu();
                    gMenu.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement gCtlMenu = CloneObject(gMenu.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gCtlMenu, pt);

                    gMenu.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    break;

                case GView.GraphicsObjects.GroupScreen:
                    GGroupScreen ggroup = new GGroupScreen();
                    FrameworkElement gCtlGroup = CloneObject(ggroup.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gCtlGroup, pt);
                    break;

                case GView.GraphicsObjects.DataGrid:
                    GDataGrid ggrid = new GDataGrid();
                    FrameworkElement ggridElem = CloneObject(ggrid.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(ggridElem, pt);
                    break;

                case GView.GraphicsObjects.Dashboard:
                    GDashboard gdashaboard = new GDashboard();
                    FrameworkElement gdashaboardElem = CloneObject(gdashaboard.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gdashaboardElem, pt);
                    break;

                case GView.GraphicsObjects.UserObject:
                    // The object initializer sets the parent name from UserObjectParentName and
                    // casts currentView.Document to IGraphicSecurity for ParentSecurity; that cast
                    // throws if the document does not implement the interface.
                    GUserObject ggUsrObj = new GUserObject { TemplateParentInfo = { ParentName = UserObjectParentName }, ParentSecurity = (ConfigSuite.Security.IGraphicSecurity)currentView.Document };
                    // Instead of cloning, a new instance of the preview's runtime type is made
                    // through its public parameterless constructor, so none of the preview
                    // instance's property values are copied; Activator.CreateInstance throws if
                    // that type has no such constructor.
                    FrameworkElement gUsrObjElem = Activator.CreateInstance(ggUsrObj.GetPreviewObject().GetType()) as FrameworkElement;

                    SetDefaults(gUsrObjElem, pt);
                    break;

                case GView.GraphicsObjects.Tab:
                    GTab gTab = new GTab();
                    // As with Button, TextBox and Menu, the style handler is attached around
                    // building, cloning and defaulting the preview and then detached.
                    gTab.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement ggTab = CloneObject(gTab.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(ggTab, pt);

                    gTab.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    break;

                case GView.GraphicsObjects.Slider:
                    GSlider gSlider = new GSlider();
                    FrameworkElement gSliderElem = CloneObject(gSlider.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gSliderElem, pt);
                    break;

                case GView.GraphicsObjects.Browser:
                    GBrowserCtrl gBrowser = new GBrowserCtrl();
                    FrameworkElement gBrowserElem = CloneObject(gBrowser.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gBrowserElem, pt);
                    break;

                case GView.GraphicsObjects.GroupBox:
                    GGroupbox gpbox = new GGroupbox();
                    FrameworkElement gpboxElem = CloneObject(gpbox.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gpboxElem, pt);
                    break;

                case GView.GraphicsObjects.SmartMessage:
                    GSmartMessage gsmartMessageObject = new GSmartMessage();

                    // The style handler is attached before the preview is requested and cloned,
                    // matching the other styled controls.
                    gsmartMessageObject.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    FrameworkElement gsmartmessageElem = CloneObject(gsmartMessageObject.GetPreviewObject(), 0) as FrameworkElement;

                    SetDefaults(gsmartmessageElem, pt);
                    break;
            }
        }
        #endregion
    }
}
