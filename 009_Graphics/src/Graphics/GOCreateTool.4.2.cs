/*
 * Turns the preview shapes drawn during a create or paste gesture into a finished graphics object
 * on the canvas, or discards them. Finalize reads the shared tool state: the object kind in
 * m_oGraphicsObject, the helper shapes in m_oFrameworkElements and the clicked points in
 * m_oCreationPoints. A first switch builds a new instance or a clone of the copied object, and a
 * second switch works out its location, size and points from the last helper shape or from the
 * copy. Most successful and failing paths remove the helpers from the canvas and reset that state,
 * so the tool starts empty for the next gesture.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ConfigSuite.Internationalization;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using PositionComparers;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Graphics
{
    public partial class GOCreateTool
    {
        /// <summary>
        /// Returns the placed object, or null when creation is cancelled, a NetControl cannot be
        /// built, or a polyline or polygon collapses to a single distinct point. With bCreate true,
        /// at least one helper element must exist, because Last() throws on an empty sequence.
        /// </summary>
        public AbstractGObject Finalize(bool bCreate, AbstractGObject copyObj)
        {
            // Cancel path: nothing is built and only the helpers and state are discarded; copyObj
            // is ignored.
            if (!bCreate)
            {
                // entferne die Hilfselemente vom Canvas
                foreach (FrameworkElement element in m_oFrameworkElements)
                {
                    // Removing only elements the canvas still holds avoids touching children that
                    // were already taken off elsewhere.
                    if (m_oCanvas.Children.Contains(element))
                        m_oCanvas.Children.Remove(element);
                }
                // Resetting the kind to None, together with clearing both lists, leaves the tool
                // in its idle state, matching the cleanup at the end of the method.
                m_oGraphicsObject = GView.GraphicsObjects.None;
                m_oFrameworkElements.Clear();
                m_oCreationPoints.Clear();
                return null;
            }

            // These two static flags on DynamicCanvas are set on every create path, before the
            // object is built, including paths that later return null.
            Controls.DynamicCanvas.CanShrink = true;
            Controls.DynamicCanvas.AdjustScroll = true;

            AbstractGObject newGObject = null;
            AbstractGObjectNetControls gNetControl = null;
            // letztes definiertes Element
            FrameworkElement line = m_oFrameworkElements.Last();
            // The last helper element is the shape that defines the object; its canvas Left and
            // Top become the start point used to place every box-shaped kind and the NetControl.
            Point startPoint = new Point(Canvas.GetLeft(line), Canvas.GetTop(line));

            // erstelle oder kopiere Objekt
            switch (m_oGraphicsObject)
            {
                // Every case follows the same pattern: clone copyObj and cast it to the expected
                // type, or construct a fresh default instance. If the clone is of another type,
                // the "as" cast yields null and newGObject stays null.
                case GView.GraphicsObjects.Button:
                    newGObject = copyObj != null ? copyObj.Clone() as GButton : new GButton();
                    break;
                case GView.GraphicsObjects.TextBox:
                    newGObject = copyObj != null ? copyObj.Clone() as GTextBox : new GTextBox();
                    break;
                case GView.GraphicsObjects.CheckBox:
                    newGObject = copyObj != null ? copyObj.Clone() as GCheckBox : new GCheckBox();
                    break;
                case GView.GraphicsObjects.ComboBox:
                    newGObject = copyObj != null ? copyObj.Clone() as GComboBox : new GComboBox();
                    break;
                case GView.GraphicsObjects.Bitmap:
                    newGObject = copyObj != null ? copyObj.Clone() as GBitmap : new GBitmap();
                    break;
                case GView.GraphicsObjects.MultitagViewer:
                    newGObject = copyObj != null ? copyObj.Clone() as MultiTagViewer : new MultiTagViewer();
                    break;
                case GView.GraphicsObjects.MatrixGrid:
                    newGObject = copyObj != null ? copyObj.Clone() as GMatrixGrid : new GMatrixGrid();
                    break;
                case GView.GraphicsObjects.RadioButton:
                    newGObject = copyObj != null ? copyObj.Clone() as GRadioButton : new GRadioButton();
                    break;
                case GView.GraphicsObjects.Alarm:
                    newGObject = copyObj != null ? copyObj.Clone() as GAlarm : new GAlarm();
                    break;
                case GView.GraphicsObjects.Line:
                    newGObject = copyObj != null ? copyObj.Clone() as GLine : new GLine();
                    break;
                case GView.GraphicsObjects.Rectangle:
                    newGObject = copyObj != null ? copyObj.Clone() as GRectangle : new GRectangle();
                    break;
                case GView.GraphicsObjects.Ellipse:
                    newGObject = copyObj != null ? copyObj.Clone() as GEllipse : new GEllipse();
                    break;
                case GView.GraphicsObjects.PolyLine:
                    newGObject = copyObj != null ? copyObj.Clone() as GPolyLine : new GPolyLine();
                    break;
                case GView.GraphicsObjects.Polygon:
                    newGObject = copyObj != null ? copyObj.Clone() as GPolygon : new GPolygon();
                    break;
                case GView.GraphicsObjects.Label:
                    newGObject = copyObj != null ? copyObj.Clone() as GLabel : new GLabel();
                    break;
                case GView.GraphicsObjects.Grouping:
                    newGObject = copyObj != null ? copyObj.Clone() as GGrouping : new GGrouping();
                    break;
                case GView.GraphicsObjects.NetControl:
                    try
                    {
                        // The NetControl is kept in gNetControl rather than newGObject; it is only
                        // moved into newGObject after it has been positioned successfully in the
                        // second switch. A failed cast also ends up in the catch below, because
                        // setting IsBrowseable on null throws.
                        GNetControl netControl = copyObj != null ? copyObj.Clone() as GNetControl : new GNetControl(NetControl);
                        // makiere als Browser
                        netControl.IsBrowseable = NetControlBrowseable;
                        gNetControl = netControl;
                    }
                    catch (Exception)
                    {
                        // Left null, placing it below fails into that case's error message.
                        gNetControl = null;
                    }
                    break;
                case GView.GraphicsObjects.GroupBox:
                    newGObject = copyObj != null ? copyObj.Clone() as GGroupbox : new GGroupbox();
                    break;
                case GView.GraphicsObjects.Tab:
                    newGObject = copyObj != null ? copyObj.Clone() as GTab : new GTab();
                    break;
                case GView.GraphicsObjects.Menu:
                    newGObject = copyObj != null ? copyObj.Clone() as GMenu : new GMenu();
                    break;
                case GView.GraphicsObjects.GroupScreen:
                    newGObject = copyObj != null ? copyObj.Clone() as GGroupScreen : new GGroupScreen();
                    break;
                case GView.GraphicsObjects.Trend:
                    newGObject = copyObj != null ? copyObj.Clone() as GTrend : new GTrend();
                    break;
                case GView.GraphicsObjects.TrendScottPlot:
                    newGObject = copyObj != null ? copyObj.Clone() as GTrendScottPlot : new GTrendScottPlot();
                    break;
                case GView.GraphicsObjects.BarGraph:
                    newGObject = copyObj != null ? copyObj.Clone() as GBarGraph : new GBarGraph();
                    break;
                case GView.GraphicsObjects.ScatterGraph:
                    newGObject = copyObj != null ? copyObj.Clone() as GScatterGraph : new GScatterGraph();
                    break;
                case GView.GraphicsObjects.PieGraph:
                    newGObject = copyObj != null ? copyObj.Clone() as GPieGraph : new GPieGraph();
                    break;
                case GView.GraphicsObjects.Symbol:
                    newGObject = copyObj != null ? copyObj.Clone() as GSymbol : new GSymbol();
                    break;
                case GView.GraphicsObjects.UserObject:
                    // For user objects, an empty parent name in the template info is filled from
                    // UserObjectParentName, and this applies to copies as well as new instances. A
                    // null TemplateParentInfo is left alone.
                    GUserObject user = copyObj != null ? copyObj.Clone() as GUserObject : new GUserObject();
                    // Wenn kein Parent angegeben ist, den Namen der Zeichnung übernehmen
                    if (user.TemplateParentInfo != null && string.IsNullOrEmpty(user.TemplateParentInfo.ParentName))
                        user.TemplateParentInfo.ParentName = UserObjectParentName;
                    newGObject = user;
                    break;
                case GView.GraphicsObjects.DataGrid:
                    newGObject = copyObj != null ? copyObj.Clone() as GDataGrid : new GDataGrid();
                    break;
                case GView.GraphicsObjects.Dashboard:
                    newGObject = copyObj != null ? copyObj.Clone() as GDashboard : new GDashboard();
                    break;
                case GView.GraphicsObjects.Slider:
                    newGObject = copyObj != null ? copyObj.Clone() as GSlider : new GSlider();
                    break;
                case GView.GraphicsObjects.VideoPlayer:
                    newGObject = copyObj != null ? copyObj.Clone() as GVideoPlayer : new GVideoPlayer();
                    break;
                case GView.GraphicsObjects.Browser:
                    newGObject = copyObj != null ? copyObj.Clone() as GBrowserCtrl : new GBrowserCtrl();
                    break;
                case GView.GraphicsObjects.ListBox:
                    newGObject = copyObj != null ? copyObj.Clone() as GListBox : new GListBox();
                    break;
                case GView.GraphicsObjects.DateTimePicker:
                    newGObject = copyObj != null ? copyObj.Clone() as GDateTimePicker : new GDateTimePicker();
                    break;
                case GView.GraphicsObjects.SmartMessage:
                    newGObject = copyObj != null ? copyObj.Clone() as GSmartMessage : new GSmartMessage();
                    break;
            }

            // positioniere Objekt
            switch (m_oGraphicsObject)
            {
                case GView.GraphicsObjects.Line:
                    // Only a freshly drawn line takes its geometry from the helper Line; a pasted
                    // line keeps the points it was cloned with.
                    if (copyObj == null)
                    {
                        Line drawnLine = (Line)line;
                        AbstractGObjectWithPoints line2 = newGObject as AbstractGObjectWithPoints;
                        PointCollection points2 = new PointCollection(2);
                        // Both endpoints are rounded to whole pixels before the bounding box is
                        // computed, so location, size and stored points all rest on the same
                        // integer coordinates.
                        points2.Add(new Point(Math.Round(drawnLine.X1), Math.Round(drawnLine.Y1)));
                        points2.Add(new Point(Math.Round(drawnLine.X2), Math.Round(drawnLine.Y2)));
                        double halfWidth = 0;
                        double halfHeight = 0;
                        double halfWidth2 = 0;
                        double halfHeight2 = 0;

                        // CalculateBoundingRect fills four values through ref. The code uses the
                        // first pair as Left and Top, and the absolute differences to the second
                        // pair as height and width.
                        CalculateBoundingRect(points2, ref halfWidth, ref halfHeight, ref halfWidth2, ref halfHeight2);
                        // erstelle Location
                        GLocation loc = new GLocation();
                        loc._Left = Math.Round(halfWidth);
                        loc._Top = Math.Round(halfHeight);
                        loc._LeftTag.Expression = loc._Left.ToString("F0");
                        loc._TopTag.Expression = loc._Top.ToString("F0");
                        // erstelle Groesse
                        GSize size = new GSize();
                        double height = Math.Abs(halfHeight - halfHeight2);
                        double width = Math.Abs(halfWidth - halfWidth2);
                        // A purely horizontal or vertical line would have zero height or width, so
                        // it is given at least 1. If the pairs come back as (10,21) and (110,21),
                        // width becomes 100 and height goes from 0 to 1.
                        size._Height = height > 0 ? height : 1;
                        size._Width = width > 0 ? width : 1;

                        // Size and location are assigned before the tag expressions for height and
                        // width are written. This is the same order the polyline branch uses.
                        newGObject.Size = size;
                        newGObject.Location = loc;

                        // definiere Tags
                        size._HeightTag.Expression = size._Height.ToString("F0");
                        size._WidthTag.Expression = size._Width.ToString("F0");
                        // The two endpoints are stored as GPosition values in drawing order, X1/Y1
                        // first and then X2/Y2, reusing the rounded coordinates.
                        GPosition modPoint = new GPosition();
                        modPoint._X = Math.Round(drawnLine.X1);
                        modPoint._Y = Math.Round(drawnLine.Y1);
                        line2.Points.Add(modPoint);

                        modPoint = new GPosition();
                        modPoint._X = Math.Round(drawnLine.X2);
                        modPoint._Y = Math.Round(drawnLine.Y2);
                        line2.Points.Add(modPoint);
                    }

                    // Both new and pasted lines go onto the canvas here, before any paste offset
                    // is applied.
                    m_oCanvas.Children.Add(newGObject.Component);

                    // kopiertes Objekt an die Einfügeposition setzen
                    if (copyObj != null && m_oCreationPoints.Count == 1)
                    {
                        // A paste with exactly one creation point moves the cloned line to that
                        // clicked point. setPoints takes the rounded location and
                        // RecalculatePoints is called after it.
                        GLocation pasteLocation = new GLocation();
                        pasteLocation._Left = Math.Round(m_oCreationPoints[0].X);
                        pasteLocation._Top = Math.Round(m_oCreationPoints[0].Y);
                        ((GLine)newGObject).setPoints(pasteLocation);
                        ((GLine)newGObject).RecalculatePoints();
                    }
                    break;

                case GView.GraphicsObjects.PolyLine:
                case GView.GraphicsObjects.Polygon:
                    if (copyObj == null)
                    {
                        // The helper is either a Polyline or a Polygon, and its Points collection
                        // is read directly. Any other Shape type would fail in the cast inside the
                        // else branch.
                        Shape shape = (Shape)line;
                        AbstractGObjectWithPoints polyLine = newGObject as AbstractGObjectWithPoints;
                        GLocation loc = new GLocation();
                        PointCollection points;
                        if (shape is Polyline)
                            points = ((Polyline)shape).Points;
                        else
                            points = ((Polygon)shape).Points;

                        double halfWidth = 0;
                        double halfHeight = 0;
                        double halfWidth2 = 0;
                        double halfHeight2 = 0;

                        // The bounding box is computed over every helper point, including the
                        // trailing one that the loop below leaves out of the stored points.
                        CalculateBoundingRect(points, ref halfWidth, ref halfHeight, ref halfWidth2, ref halfHeight2);
                        // erstelle Location
                        loc._Left = Math.Round(halfWidth);
                        loc._Top = Math.Round(halfHeight);
                        loc._LeftTag.Expression = loc._Left.ToString("F0");
                        loc._TopTag.Expression = loc._Top.ToString("F0");
                        // erstelle Groesse
                        GSize size = new GSize();
                        double height = Math.Abs(halfHeight - halfHeight2);
                        double width = Math.Abs(halfWidth - halfWidth2);
                        // The same minimum of 1 as for lines keeps a flat polyline from getting a
                        // zero size.
                        size._Height = height > 0 ? height : 1;
                        size._Width = width > 0 ? width : 1;

                        polyLine.Size = size;
                        polyLine.Location = loc;

                        // definiere Tags
                        size._HeightTag.Expression = size._Height.ToString("F0");
                        size._WidthTag.Expression = size._Width.ToString("F0");

                        // der letzte Punkt wird nicht übernommen
                        for (int index = 0; index < points.Count - 1; index++)
                        {
                            // Each kept point is rounded to whole pixels. For example, a helper
                            // with points (0,0), (50,40) and (52,41) stores only (0,0) and
                            // (50,40).
                            GPosition gPoint = new GPosition();
                            gPoint._X = Math.Round(points[index].X);
                            gPoint._Y = Math.Round(points[index].Y);
                            polyLine.Points.Add(gPoint);
                        }

                        // These two early returns leave before the object is added to the canvas.
                        // The helper cleanup and state reset at the end of the method do not run
                        // on this path.
                        if (polyLine.Points.Count == 1)
                            return null;

                        // Objekt nur übernehmen, wenn es mehr als einen unterschiedlichen Punkt besitzt
                        if (polyLine.Points.Distinct(new PositionComparer()).Count() == 1)
                            return null;
                    }

                    // Drawn and pasted polylines and polygons share this add and paste step, which
                    // mirrors the line branch but casts to AbstractGObjectWithPoints.
                    m_oCanvas.Children.Add(newGObject.Component);

                    // kopiertes Objekt an die Einfügeposition setzen
                    if (copyObj != null && m_oCreationPoints.Count == 1)
                    {
                        GLocation pasteLocation = new GLocation();
                        pasteLocation._Left = Math.Round(m_oCreationPoints[0].X);
                        pasteLocation._Top = Math.Round(m_oCreationPoints[0].Y);
                        ((AbstractGObjectWithPoints)newGObject).setPoints(pasteLocation);
                        ((AbstractGObjectWithPoints)newGObject).RecalculatePoints();
                    }
                    break;

                case GView.GraphicsObjects.NetControl:
                    try
                    {
                        // The whole NetControl placement sits in a try, so a null gNetControl left
                        // by the first switch throws here and lands in the catch.
                        GLocation netLocation = new GLocation();
                        netLocation._Left = Math.Round(startPoint.X);
                        netLocation._Top = Math.Round(startPoint.Y);
                        GSize netSize = new GSize();
                        // A copy keeps its own raw height and width. A drawn control uses the
                        // helper size, but any side of 5 or less falls back to 100, so a 3-by-200
                        // drag gives height 100 and width 200.
                        if (copyObj != null)
                        {
                            netSize._Height = copyObj.Size._Height;
                            netSize._Width = copyObj.Size._Width;
                        }
                        else
                        {
                            netSize._Height = line.Height > 5 ? line.Height : 100;
                            netSize._Width = line.Width > 5 ? line.Width : 100;
                        }
                        // Unlike the line and polyline branches, the size tags here are written
                        // with plain ToString() and no "F0" format.
                        netSize._HeightTag.Expression = netSize._Height.ToString();
                        netSize._WidthTag.Expression = netSize._Width.ToString();

                        gNetControl.Size = netSize;
                        gNetControl.Location = netLocation;
                        // The component is positioned on the canvas directly from the rounded
                        // start point, in addition to the Location object.
                        Canvas.SetLeft(gNetControl.Component, Math.Round(startPoint.X));
                        Canvas.SetTop(gNetControl.Component, Math.Round(startPoint.Y));
                        m_oCanvas.Children.Add(gNetControl.Component);
                        newGObject = gNetControl;
                    }
                    catch (Exception)
                    {
                        // On any failure the user sees the NetControl error text, and the tool is
                        // cleaned up exactly as on the cancel path before null is returned.
                        CustomMessageBox.Show(Application.Current.MainWindow, StringTable.NetControlError);
                        foreach (FrameworkElement element in m_oFrameworkElements)
                        {
                            if (m_oCanvas.Children.Contains(element))
                                m_oCanvas.Children.Remove(element);
                        }
                        m_oGraphicsObject = GView.GraphicsObjects.None;
                        m_oFrameworkElements.Clear();
                        m_oCreationPoints.Clear();
                        return null;
                    }
                    break;

                // All remaining kinds are placed as boxes: the top-left corner comes from the
                // helper's start point and the size from the helper's extent.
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
                    // hole neue Location
                    GLocation gloc = new GLocation();
                    // Location is the rounded start point; these raw values are set directly, and
                    // their tag expressions are not written at this point.
                    gloc._Left = Math.Round(startPoint.X);
                    gloc._Top = Math.Round(startPoint.Y);
                    // hole neue Size
                    GSize gsize = new GSize();
                    // Each object type supplies its own default and minimum sizes through
                    // IGraphicObject. This cast and these calls assume newGObject is not null.
                    Size defaultSize = ((IGraphicObject)newGObject).getDefaultSize();
                    Size minimumSize = ((IGraphicObject)newGObject).getMinimumSize();
                    // Each side is judged on its own. With a minimum of 20x20, a default of 100x30
                    // and a helper of 200 wide by 10 high, the width stays 200 and the height
                    // falls back to 30.
                    gsize._Height = line.Height > minimumSize.Height ? line.Height : defaultSize.Height;
                    gsize._Width = line.Width > minimumSize.Width ? line.Width : defaultSize.Width;
                    gsize._HeightTag.Expression = gsize._Height.ToString();
                    gsize._WidthTag.Expression = gsize._Width.ToString();

                    if (m_oGraphicsObject == GView.GraphicsObjects.UserObject)
                    {
                        // User objects ignore the drawn extent and take the size from
                        // GetSize(false), which replaces both the values and their tag
                        // expressions.
                        GSize userSize = ((GUserObject)newGObject).GetSize(false);
                        gsize._Width = userSize._Width;
                        gsize._Height = userSize._Height;
                        gsize._HeightTag.Expression = gsize._Height.ToString();
                        gsize._WidthTag.Expression = gsize._Width.ToString();
                    }

                    // begrenze auf den Canvas
                    if (gloc.Left.Value > 0)
                    {
                        // When Left is positive, the right edge is limited to twice the canvas
                        // ActualWidth. With Left.Value 900, Width.Value 200 and ActualWidth 500,
                        // the limit is 1000 and the width is cut to 100.
                        double maxWidth = m_oCanvas.ActualWidth * 2;
                        if (gloc.Left.Value + gsize.Width.Value > maxWidth)
                            gsize.Width.Value = maxWidth - gloc.Left.Value;
                    }
                    else
                    {
                        // When Left is zero or negative, an object whose Left minus Width falls
                        // below minus ActualWidth is moved to that bound. For example, Left -400
                        // and Width 200 on a 500-wide canvas gives -600, so Left becomes -500.
                        double minLeft = m_oCanvas.ActualWidth * -1;
                        if (gloc.Left.Value - gsize.Width.Value < minLeft)
                            gloc.Left.Value = minLeft;
                    }

                    // The vertical bounds follow the same rules using ActualHeight, first for Top
                    // above zero and then for Top at zero or below.
                    if (gloc.Top.Value > 0)
                    {
                        double maxHeight = m_oCanvas.ActualHeight * 2;
                        if (gloc.Top.Value + gsize.Height.Value > maxHeight)
                            gsize.Height.Value = maxHeight - gloc.Top.Value;
                    }
                    else
                    {
                        double minTop = m_oCanvas.ActualHeight * -1;
                        if (gloc.Top.Value - gsize.Height.Value < minTop)
                            gloc.Top.Value = minTop;
                    }

                    // copiere Objekt
                    if (copyObj != null)
                    {
                        // definiere Size
                        gsize._HeightTag.IsClonning = true;
                        gsize._WidthTag.IsClonning = true;
                        // The tag expressions are taken from the copy's Display tags, not its
                        // internal ones. IsClonning is set to true just before these assignments
                        // and reset to false straight after them.
                        gsize._Height = copyObj.Size._Height;
                        gsize._Width = copyObj.Size._Width;
                        gsize._HeightTag.Expression = copyObj.Size.DisplayHeightTag.Expression;
                        gsize._WidthTag.Expression = copyObj.Size.DisplayWidthTag.Expression;
                        gsize._HeightTag.IsClonning = false;
                        gsize._WidthTag.IsClonning = false;
                        // definiere Location
                        gloc._TopTag.IsClonning = true;
                        gloc._LeftTag.IsClonning = true;
                        // The copy's location replaces the start point and the clamped values in
                        // the raw fields. The canvas position set below, however, still uses the
                        // start point.
                        gloc._Left = copyObj.Location._Left;
                        gloc._Top = copyObj.Location._Top;
                        gloc._LeftTag.Expression = copyObj.Location.DisplayLeftTag.Expression;
                        gloc._TopTag.Expression = copyObj.Location.DisplayTopTag.Expression;
                        gloc._TopTag.IsClonning = false;
                        gloc._LeftTag.IsClonning = false;
                    }

                    // registriere Objekt
                    newGObject.RegisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    // Size and Location are assigned while Obj_GetObjectStyleEvent is registered,
                    // and the handler is removed right after placement. It is attached only for
                    // this step.
                    newGObject.Size = gsize;
                    newGObject.Location = gloc;
                    Canvas.SetLeft(newGObject.Component, Math.Round(startPoint.X));
                    Canvas.SetTop(newGObject.Component, Math.Round(startPoint.Y));
                    newGObject.UnregisterGetObjectStyle(Obj_GetObjectStyleEvent);
                    // The component is added only after its canvas position has been set.
                    m_oCanvas.Children.Add(newGObject.Component);

                    if (m_oGraphicsObject == GView.GraphicsObjects.Tab)
                    {
                        string owner = "";
                        try
                        {
                            // A tab records the name of the document in the enclosing GView as its
                            // owner. Any failure in the lookup or the assignment is swallowed, and
                            // the owner is left unset.
                            owner = WPFHelper.GetVisualParent<GView>(m_oCanvas).Document.Name;
                            ((GTab)newGObject).TabConfig.Owner = owner;
                        }
                        catch
                        { }
                    }
                    break;
            }

            // übernehme den Drehpunkt des kopierten Objekts
            AbstractGObjectWithActionRotatable rotatable = newGObject as AbstractGObjectWithActionRotatable;
            // The copy's pivot is carried over only when both objects are rotatable and the copy's
            // centre marker is not in its PositionCenter state.
            AbstractGObjectWithActionRotatable copyRotatable = copyObj as AbstractGObjectWithActionRotatable;
            if (rotatable != null && copyRotatable != null && !copyRotatable.CenterMarker.PositionCenter)
            {
                // The marker is cloned, not shared, so moving the new object's pivot later does
                // not change the source. UpdateObjectCenter then applies the new marker.
                rotatable.CenterMarker = copyRotatable.CenterMarker.Clone() as GCenterMarker;
                rotatable.UpdateObjectCenter();
            }

            // entferne die Hilfselemente vom Canvas
            foreach (FrameworkElement element in m_oFrameworkElements)
            {
                // Reaching here means the object was built, so the helper shapes are removed from
                // the canvas.
                if (m_oCanvas.Children.Contains(element))
                    m_oCanvas.Children.Remove(element);
            }
            // The state reset matches the cancel and error paths, leaving the tool with no kind
            // selected and no pending points.
            m_oGraphicsObject = GView.GraphicsObjects.None;
            m_oFrameworkElements.Clear();
            m_oCreationPoints.Clear();

            // gebe zurück
            return newGObject;
        }
    }
}
