/*
 * Turns the temporary shapes drawn on the editing canvas during a create gesture into a real
 * graphics object, or throws them away. Finalize reads the chosen kind from m_oGraphicsObject and
 * builds either a fresh instance or a clone of copyObj. It then takes the location and size from
 * the last preview element, from the points of a line or poly shape, or from the copied object. It
 * adds the new object's Component to m_oCanvas and, on the cancel, error and normal end paths,
 * removes the preview elements and resets m_oGraphicsObject, m_oFrameworkElements and
 * m_oCreationPoints so the next gesture starts empty.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Comparers;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using ConfigSuite.Internationalization;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Graphics
{
    public partial class GOCreateTool
    {
        /// <summary>
        /// With bCreate false it only discards the preview and returns null. Otherwise it returns
        /// the placed object, or null when the kind has no case below, when a poly shape collapses
        /// to one position, or when a NetControl cannot be built or placed. A non-null copyObj
        /// makes it clone that object and reuse its size, location and rotation center instead of
        /// the drawn geometry.
        /// </summary>
        public AbstractGObject Finalize(bool bCreate, AbstractGObject copyObj)
        {
            // Cancel path: the same cleanup as the end of the method, but nothing is built and
            // DynamicCanvas is left untouched.
            if (!bCreate)
            {
                // Each element is checked with Contains before Remove, so elements already taken
                // off the canvas are simply skipped.
                foreach (FrameworkElement oFrkElt in m_oFrameworkElements)
                    if (m_oCanvas.Children.Contains(oFrkElt))
                        m_oCanvas.Children.Remove(oFrkElt);
                m_oGraphicsObject = GView.GraphicsObjects.None;
                m_oFrameworkElements.Clear();
                m_oCreationPoints.Clear();
                return null;
            }

            // Both DynamicCanvas flags are set on every confirmed creation, before any object is
            // built, and are not set back here.
            DynamicCanvas.CanShrink = true;
            DynamicCanvas.AdjustScroll = true;

            AbstractGObject en = null;
            AbstractGObjectNetControls w = null;
            // Last() throws if no preview element was recorded, so a confirmed creation needs at
            // least one. Its Canvas left and top give the drop point p; Canvas.GetLeft returns NaN
            // for an element whose left was never set.
            FrameworkElement oFE = m_oFrameworkElements.Last();
            System.Windows.Point p = new System.Windows.Point(
                Canvas.GetLeft(oFE),
                Canvas.GetTop(oFE));

            // First pass: choose the concrete type only. A kind with no case, such as None, leaves
            // en null; the second switch then does nothing, and the method cleans up and returns
            // null.
            switch (m_oGraphicsObject)
            {
                case GView.GraphicsObjects.Button:
                    en = copyObj == null ? new GButton() : copyObj.Clone() as GButton;
                    break;
                case GView.GraphicsObjects.TextBox:
                    en = copyObj == null ? new GTextBox() : copyObj.Clone() as GTextBox;
                    break;
                case GView.GraphicsObjects.CheckBox:
                    en = copyObj == null ? new GCheckBox() : copyObj.Clone() as GCheckBox;
                    break;
                case GView.GraphicsObjects.ComboBox:
                    en = copyObj == null ? new GComboBox() : copyObj.Clone() as GComboBox;
                    break;
                case GView.GraphicsObjects.Bitmap:
                    en = copyObj == null ? new GBitmap() : copyObj.Clone() as GBitmap;
                    break;
                case GView.GraphicsObjects.MultitagViewer:
                    en = copyObj == null ? new MultiTagViewer() : copyObj.Clone() as MultiTagViewer;
                    break;
                case GView.GraphicsObjects.MatrixGrid:
                    en = copyObj == null ? new GMatrixGrid() : copyObj.Clone() as GMatrixGrid;
                    break;
                case GView.GraphicsObjects.RadioButton:
                    en = copyObj == null ? new GRadioButton() : copyObj.Clone() as GRadioButton;
                    break;
                case GView.GraphicsObjects.Alarm:
                    en = copyObj == null ? new GAlarm() : copyObj.Clone() as GAlarm;
                    break;
                case GView.GraphicsObjects.Line:
                    en = copyObj == null ? new GLine() : copyObj.Clone() as GLine;
                    break;
                case GView.GraphicsObjects.Rectangle:
                    en = copyObj == null ? new GRectangle() : copyObj.Clone() as GRectangle;
                    break;
                case GView.GraphicsObjects.Ellipse:
                    en = copyObj == null ? new GEllipse() : copyObj.Clone() as GEllipse;
                    break;
                case GView.GraphicsObjects.PolyLine:
                    en = copyObj == null ? new GPolyLine() : copyObj.Clone() as GPolyLine;
                    break;
                case GView.GraphicsObjects.Polygon:
                    en = copyObj == null ? new GPolygon() : copyObj.Clone() as GPolygon;
                    break;
                case GView.GraphicsObjects.Label:
                    en = copyObj == null ? new GLabel() : copyObj.Clone() as GLabel;
                    break;
                case GView.GraphicsObjects.Grouping:
                    en = copyObj == null ? new GGrouping() : copyObj.Clone() as GGrouping;
                    break;
                // NetControl is built into w, not en, because its size and location are set
                // through AbstractGObjectNetControls in the second switch. Only there is w copied
                // into en.
                case GView.GraphicsObjects.NetControl:
                    try
                    {
                        // Any exception from the constructor or the clone is swallowed here.
                        GNetControl netControl = copyObj == null ? new GNetControl(NetControl) : copyObj.Clone() as GNetControl;
                        // IsBrowseable is set from NetControlBrowseable both for new controls and
                        // for clones.
                        netControl.IsBrowseable = NetControlBrowseable;
                        w = netControl;
                    }
                    catch (Exception)
                    {
                        // w stays null, so placing it below fails into that case's error message.
                    }
                    break;
                case GView.GraphicsObjects.GroupBox:
                    en = copyObj == null ? new GGroupbox() : copyObj.Clone() as GGroupbox;
                    break;
                case GView.GraphicsObjects.Tab:
                    en = copyObj == null ? new GTab() : copyObj.Clone() as GTab;
                    break;
                case GView.GraphicsObjects.Menu:
                    en = copyObj == null ? new GMenu() : copyObj.Clone() as GMenu;
                    break;
                case GView.GraphicsObjects.GroupScreen:
                    en = copyObj == null ? new GGroupScreen() : copyObj.Clone() as GGroupScreen;
                    break;
                case GView.GraphicsObjects.Trend:
                    en = copyObj == null ? new GTrend() : copyObj.Clone() as GTrend;
                    break;
                case GView.GraphicsObjects.TrendScottPlot:
                    en = copyObj == null ? new GTrendScottPlot() : copyObj.Clone() as GTrendScottPlot;
                    break;
                case GView.GraphicsObjects.BarGraph:
                    en = copyObj == null ? new GBarGraph() : copyObj.Clone() as GBarGraph;
                    break;
                case GView.GraphicsObjects.ScatterGraph:
                    en = copyObj == null ? new GScatterGraph() : copyObj.Clone() as GScatterGraph;
                    break;
                case GView.GraphicsObjects.PieGraph:
                    en = copyObj == null ? new GPieGraph() : copyObj.Clone() as GPieGraph;
                    break;
                case GView.GraphicsObjects.Symbol:
                    en = copyObj == null ? new GSymbol() : copyObj.Clone() as GSymbol;
                    break;
                case GView.GraphicsObjects.UserObject:
                    // For a user object, ParentName is filled from UserObjectParentName only when
                    // TemplateParentInfo exists and its ParentName is null or empty. A clone that
                    // already carries a parent name keeps it.
                    GUserObject userObject = copyObj == null ? new GUserObject() : copyObj.Clone() as GUserObject;
                    if (userObject.TemplateParentInfo != null && string.IsNullOrEmpty(userObject.TemplateParentInfo.ParentName))
                        userObject.TemplateParentInfo.ParentName = UserObjectParentName;
                    en = userObject;
                    break;
                case GView.GraphicsObjects.DataGrid:
                    en = copyObj == null ? new GDataGrid() : copyObj.Clone() as GDataGrid;
                    break;
                case GView.GraphicsObjects.Dashboard:
                    en = copyObj == null ? new GDashboard() : copyObj.Clone() as GDashboard;
                    break;
                case GView.GraphicsObjects.Slider:
                    en = copyObj == null ? new GSlider() : copyObj.Clone() as GSlider;
                    break;
                case GView.GraphicsObjects.VideoPlayer:
                    en = copyObj == null ? new GVideoPlayer() : copyObj.Clone() as GVideoPlayer;
                    break;
                case GView.GraphicsObjects.Browser:
                    en = copyObj == null ? new GBrowserCtrl() : copyObj.Clone() as GBrowserCtrl;
                    break;
                case GView.GraphicsObjects.ListBox:
                    en = copyObj == null ? new GListBox() : copyObj.Clone() as GListBox;
                    break;
                case GView.GraphicsObjects.DateTimePicker:
                    en = copyObj == null ? new GDateTimePicker() : copyObj.Clone() as GDateTimePicker;
                    break;
                case GView.GraphicsObjects.SmartMessage:
                    en = copyObj == null ? new GSmartMessage() : copyObj.Clone() as GSmartMessage;
                    break;
            }

            // Second pass: size and place the object. There are three groups: point-based shapes
            // (Line, PolyLine, Polygon), the NetControl, and all box-shaped objects.
            switch (m_oGraphicsObject)
            {
                case GView.GraphicsObjects.Line:
                    if (copyObj == null)
                    {
                        // For a new line the last preview element must be a WPF Line, or this cast
                        // throws.
                        Line line = (System.Windows.Shapes.Line)oFE;
                        AbstractGObjectWithPoints edl = en as AbstractGObjectWithPoints;
                        PointCollection pcl = new PointCollection(2);
                        // Endpoints are rounded to whole pixels before the bounding box is worked
                        // out, so location, size and stored points all agree.
                        pcl.Add(new System.Windows.Point(Math.Round(line.X1), Math.Round(line.Y1)));
                        pcl.Add(new System.Windows.Point(Math.Round(line.X2), Math.Round(line.Y2)));
                        double xl = 0, yl = 0, max_xl = 0, max_yl = 0;
                        // The four ref values are used as the box's left/top corner and, through
                        // their differences, as its size.
                        CalculateBoundingRect(pcl, ref xl, ref yl, ref max_xl, ref max_yl);

                        GLocation locl = new GLocation();
                        locl._Left = Math.Round(xl);
                        locl._Top = Math.Round(yl);
                        // "F0" prints the rounded value with no decimals, so 12.0 becomes "12" in
                        // the tag expression.
                        locl._LeftTag.Expression = "" + locl._Left.ToString("F0");
                        locl._TopTag.Expression = "" + locl._Top.ToString("F0");
                        GSize gsl = new GSize();

                        // A zero extent is raised to 1. Example: a line from (10,20) to (50,20)
                        // gives width 40 and height 0, stored as 40 by 1.
                        double t = Math.Abs(yl - max_yl), tt = Math.Abs(xl - max_xl);
                        gsl._Height = t > 0 ? t : 1;
                        gsl._Width = tt > 0 ? tt : 1;
                        en.Size = gsl;
                        en.Location = locl;
                        gsl._HeightTag.Expression = "" + gsl._Height.ToString("F0");
                        gsl._WidthTag.Expression = "" + gsl._Width.ToString("F0");

                        GPosition padr = new GPosition();
                        padr._X = Math.Round(line.X1);
                        padr._Y = Math.Round(line.Y1);
                        // The line keeps exactly two positions, its rounded start and end, in
                        // drawing order.
                        edl.Points.Add(padr);
                        padr = new GPosition();
                        padr._X = Math.Round(line.X2);
                        padr._Y = Math.Round(line.Y2);
                        edl.Points.Add(padr);
                    }
                    // The component is put on the canvas before a copied line is moved, so the
                    // copy is placed after it is attached.
                    m_oCanvas.Children.Add(en.Component);
                    // A pasted line with exactly one creation point is moved so that point becomes
                    // its new left/top. setPoints takes the location and RecalculatePoints updates
                    // the points from it. With any other count the clone keeps its own points.
                    if (copyObj != null && m_oCreationPoints.Count == 1)
                    {
                        GLocation lineLoc = new GLocation();
                        lineLoc._Left = Math.Round(m_oCreationPoints[0].X);
                        lineLoc._Top = Math.Round(m_oCreationPoints[0].Y);
                        ((GLine)en).setPoints(lineLoc);
                        ((GLine)en).RecalculatePoints();
                    }
                    break;

                case GView.GraphicsObjects.PolyLine:
                case GView.GraphicsObjects.Polygon:
                    if (copyObj == null)
                    {
                        // Polyline and Polygon previews are both handled as Shape; any other shape
                        // type falls to the Polygon cast and throws.
                        Shape ed = (Shape)oFE;
                        AbstractGObjectWithPoints ep = en as AbstractGObjectWithPoints;
                        GLocation gl = new GLocation();
                        PointCollection pc = null;

                        if (ed is Polyline)
                        {
                            pc = ((Polyline)ed).Points;
                        }
                        else
                        {
                            pc = ((Polygon)ed).Points;
                        }

                        double x = 0, y = 0, max_x = 0, max_y = 0;

                        // The bounding box is taken over every preview point, the last one
                        // included, even though the loop below leaves that point out.
                        CalculateBoundingRect(pc, ref x, ref y, ref max_x, ref max_y);

                        gl._Left = Math.Round(x);
                        gl._Top = Math.Round(y);
                        gl._LeftTag.Expression = "" + gl._Left.ToString("F0");
                        gl._TopTag.Expression = "" + gl._Top.ToString("F0");

                        GSize gsL = new GSize();
                        double height = Math.Abs(y - max_y), width = Math.Abs(x - max_x);
                        // Same rule as for lines: a flat shape gets at least 1 in each dimension.
                        gsL._Height = height > 0 ? height : 1;
                        gsL._Width = width > 0 ? width : 1;
                        en.Size = gsL;
                        en.Location = gl;
                        gsL._HeightTag.Expression = "" + gsL._Height.ToString("F0");
                        gsL._WidthTag.Expression = "" + gsL._Width.ToString("F0");

                        int loop = 0;
                        // Copies every preview point except the last one. Example: a preview with
                        // points A, B, C, D stores A, B and C.
                        while (loop < pc.Count - 1)
                        {
                            GPosition xh = new GPosition();
                            xh._X = Math.Round(pc[loop].X);
                            xh._Y = Math.Round(pc[loop].Y);
                            ep.Points.Add(xh);
                            ++loop;
                        }

                        // A shape left with one position, or with several positions that
                        // PositionEqualityComparer treats as the same, is not created. Null is
                        // returned here before the component is added and before the cleanup at
                        // the end runs.
                        if (ep.Points.Count == 1)
                            return null;
                        if (ep.Points.Distinct(new PositionEqualityComparer()).Count() == 1)
                            return null;
                    }
                    m_oCanvas.Children.Add(en.Component);
                    // A pasted poly shape is moved to the single creation point in the same way as
                    // a pasted line.
                    if (copyObj != null && m_oCreationPoints.Count == 1)
                    {
                        GLocation pointsLoc = new GLocation();
                        pointsLoc._Left = Math.Round(m_oCreationPoints[0].X);
                        pointsLoc._Top = Math.Round(m_oCreationPoints[0].Y);
                        ((AbstractGObjectWithPoints)en).setPoints(pointsLoc);
                        ((AbstractGObjectWithPoints)en).RecalculatePoints();
                    }
                    break;

                case GView.GraphicsObjects.NetControl:
                    try
                    {
                        // The drop point is rounded for the stored location and for the canvas
                        // position alike.
                        GLocation netLoc = new GLocation();
                        netLoc._Left = Math.Round(p.X);
                        netLoc._Top = Math.Round(p.Y);
                        GSize netSize = new GSize();
                        if (copyObj != null)
                        {
                            // A copy keeps the source's size; a new control uses the drawn size,
                            // with 100 replacing any side of 5 or less.
                            netSize._Height = copyObj.Size._Height;
                            netSize._Width = copyObj.Size._Width;
                        }
                        else
                        {
                            netSize._Height = oFE.Height > 5.0 ? oFE.Height : 100.0;
                            netSize._Width = oFE.Width > 5.0 ? oFE.Width : 100.0;
                        }
                        // Plain ToString is used here, so a fractional drawn size keeps its
                        // decimals in the expression.
                        netSize._HeightTag.Expression = netSize._Height.ToString();
                        netSize._WidthTag.Expression = netSize._Width.ToString();
                        // If construction failed above, w is null and this line throws, which
                        // sends control to the catch below.
                        w.Size = netSize;
                        w.Location = netLoc;

                        Canvas.SetLeft(w.Component, Math.Round(p.X));
                        Canvas.SetTop(w.Component, Math.Round(p.Y));
                        m_oCanvas.Children.Add(w.Component);

                        en = w;
                    }
                    catch (Exception)
                    {
                        // Any failure while placing the control shows StringTable.NetControlError,
                        // discards the preview and resets the state, then returns null.
                        CustomMessageBox.Show(Application.Current.MainWindow, StringTable.NetControlError);
                        foreach (FrameworkElement t in m_oFrameworkElements)
                            if (m_oCanvas.Children.Contains(t))
                                m_oCanvas.Children.Remove(t);
                        m_oGraphicsObject = GView.GraphicsObjects.None;
                        m_oFrameworkElements.Clear();
                        m_oCreationPoints.Clear();
                        return null;
                    }
                    break;

                case GView.GraphicsObjects.Button:
                case GView.GraphicsObjects.TextBox:
                case GView.GraphicsObjects.CheckBox:
                case GView.GraphicsObjects.ComboBox:
                case GView.GraphicsObjects.Bitmap:
                case GView.GraphicsObjects.MultitagViewer:
                case GView.GraphicsObjects.MatrixGrid:
                case GView.GraphicsObjects.RadioButton:
                case GView.GraphicsObjects.Alarm:
                case GView.GraphicsObjects.Rectangle:
                case GView.GraphicsObjects.Ellipse:
                case GView.GraphicsObjects.Label:
                case GView.GraphicsObjects.Grouping:
                case GView.GraphicsObjects.GroupBox:
                case GView.GraphicsObjects.Tab:
                case GView.GraphicsObjects.Menu:
                case GView.GraphicsObjects.GroupScreen:
                case GView.GraphicsObjects.Trend:
                case GView.GraphicsObjects.TrendScottPlot:
                case GView.GraphicsObjects.BarGraph:
                case GView.GraphicsObjects.ScatterGraph:
                case GView.GraphicsObjects.PieGraph:
                case GView.GraphicsObjects.Symbol:
                case GView.GraphicsObjects.UserObject:
                case GView.GraphicsObjects.DataGrid:
                case GView.GraphicsObjects.Dashboard:
                case GView.GraphicsObjects.Slider:
                case GView.GraphicsObjects.VideoPlayer:
                case GView.GraphicsObjects.Browser:
                case GView.GraphicsObjects.ListBox:
                case GView.GraphicsObjects.DateTimePicker:
                case GView.GraphicsObjects.SmartMessage:
                    // Box-shaped objects share one path: the drop point is rounded, and the size
                    // comes from the drag unless the drag is too small.
                    GLocation l = new GLocation();
                    l._Left = Math.Round(p.X);
                    l._Top = Math.Round(p.Y);

                    GSize gs = new GSize();
                    // Default and minimum sizes come from the object itself. Each side uses the
                    // drawn size only when it is larger than the minimum, and otherwise the
                    // default. Example: minimum 20x20, default 100x30, drag 10 wide by 50 high
                    // gives width 100 and height 50.
                    Size natSize = ((IGraphicObject)en).getDefaultSize();
                    Size minSize = ((IGraphicObject)en).getMinimumSize();
                    gs._Height = oFE.Height > minSize.Height ? oFE.Height : natSize.Height;
                    gs._Width = oFE.Width > minSize.Width ? oFE.Width : natSize.Width;
                    gs._HeightTag.Expression = gs._Height.ToString();
                    gs._WidthTag.Expression = gs._Width.ToString();

                    // A user object ignores the drag entirely and takes its size from
                    // GetSize(false).
                    if (m_oGraphicsObject == GView.GraphicsObjects.UserObject)
                    {
                        GSize userSize = ((GUserObject)en).GetSize(false);
                        gs._Width = userSize._Width;
                        gs._Height = userSize._Height;
                        gs._HeightTag.Expression = gs._Height.ToString();
                        gs._WidthTag.Expression = gs._Width.ToString();
                    }

                    // Keep the object within the canvas limits
                    if (l.Left.Value > 0)
                    {
                        // On the positive side an object may reach twice the canvas width.
                        // Example: width 800, left 1500 and object width 200 would end at 1700, so
                        // the width is cut to 100.
                        double maxWidth = m_oCanvas.ActualWidth * 2;
                        if (l.Left.Value + gs.Width.Value > maxWidth)
                            gs.Width.Value = maxWidth - l.Left.Value;
                    }
                    else if (l.Left.Value - gs.Width.Value < m_oCanvas.ActualWidth * -1)
                    {
                        l.Left.Value = m_oCanvas.ActualWidth * -1;
                    }

                    // The same limits apply vertically, using ActualHeight.
                    if (l.Top.Value > 0)
                    {
                        double maxHeight = m_oCanvas.ActualHeight * 2;
                        if (l.Top.Value + gs.Height.Value > maxHeight)
                            gs.Height.Value = maxHeight - l.Top.Value;
                    }
                    else if (l.Top.Value - gs.Height.Value < m_oCanvas.ActualHeight * -1)
                    {
                        l.Top.Value = m_oCanvas.ActualHeight * -1;
                    }

                    // A copy overwrites the clamped size and location with the source's values and
                    // display expressions, so the limits above have no effect on pasted objects.
                    // Each tag has IsClonning set to true only while its value and expression are
                    // copied, then set back to false.
                    if (copyObj != null)
                    {
                        gs._HeightTag.IsClonning = true;
                        gs._WidthTag.IsClonning = true;
                        gs._Height = copyObj.Size._Height;
                        gs._Width = copyObj.Size._Width;
                        gs._HeightTag.Expression = copyObj.Size.DisplayHeightTag.Expression;
                        gs._WidthTag.Expression = copyObj.Size.DisplayWidthTag.Expression;
                        gs._HeightTag.IsClonning = false;
                        gs._WidthTag.IsClonning = false;

                        l._TopTag.IsClonning = true;
                        l._LeftTag.IsClonning = true;
                        l._Left = copyObj.Location._Left;
                        l._Top = copyObj.Location._Top;
                        l._LeftTag.Expression = copyObj.Location.DisplayLeftTag.Expression;
                        l._TopTag.Expression = copyObj.Location.DisplayTopTag.Expression;
                        l._TopTag.IsClonning = false;
                        l._LeftTag.IsClonning = false;
                    }

                    // The style handler is attached only while Size, Location and the canvas
                    // position are set, and is detached before the component joins the canvas.
                    en.RegisterGetObjectStyle(new GetObjectStyleHandler(Obj_GetObjectStyleEvent));
                    en.Size = gs;
                    en.Location = l;
                    // The canvas position comes from the raw drop point p, not from the clamped or
                    // copied location stored in l.
                    Canvas.SetLeft(en.Component, Math.Round(p.X));
                    Canvas.SetTop(en.Component, Math.Round(p.Y));
                    en.UnregisterGetObjectStyle(new GetObjectStyleHandler(Obj_GetObjectStyleEvent));
                    m_oCanvas.Children.Add(en.Component);

                    // A tab records the name of the document of the GView that encloses the
                    // canvas. Any exception there, for example when no such GView is found, is
                    // ignored and leaves Owner unchanged.
                    if (m_oGraphicsObject == GView.GraphicsObjects.Tab)
                    {
                        try
                        {
                            ((GTab)en).TabConfig.Owner = WPFHelper.GetVisualParent<GView>(m_oCanvas).Document.Name;
                        }
                        catch { }
                    }
                    break;
            }

            // The rotation center is carried over only when both objects are rotatable and the
            // source's marker is not at PositionCenter. The marker is cloned, not shared, and
            // UpdateObjectCenter applies it to the new object.
            if (en is AbstractGObjectWithActionRotatable && copyObj is AbstractGObjectWithActionRotatable)
            {
                if (!((AbstractGObjectWithActionRotatable)copyObj).CenterMarker.PositionCenter)
                {
                    ((AbstractGObjectWithActionRotatable)en).CenterMarker = ((AbstractGObjectWithActionRotatable)copyObj).CenterMarker.Clone() as GCenterMarker;
                    ((AbstractGObjectWithActionRotatable)en).UpdateObjectCenter();
                }
            }

            // Normal end: the preview elements leave the canvas and all gesture state is cleared,
            // so the next creation starts from None with empty lists.
            foreach (FrameworkElement fe1 in m_oFrameworkElements)
                if (m_oCanvas.Children.Contains(fe1))
                    m_oCanvas.Children.Remove(fe1);
            m_oGraphicsObject = GView.GraphicsObjects.None;
            m_oFrameworkElements.Clear();
            m_oCreationPoints.Clear();

            return en;
        }
    }
}
