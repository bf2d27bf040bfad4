/*
 * Places and drags the handle for one vertex of a point-based graphic object, keeping three things
 * in step: the thumb, its adorner element and ParentView, a TranslateTransform holding the vertex
 * in canvas coordinates. A drag clamps and grid-snaps the vertex, writes it into the object's
 * Points list and previews the new bounds. CaptureBounds and LoadTransforms record the object's
 * top, left and point size and the content host's rotation. ComputeOffset, ApplyResize and
 * OffsetRotated compare the current bounds with those records and turn the shift through Angle, so
 * those recordings must be taken first.
 */
namespace PointEditing
{
    internal partial class PointThumb : Graphics.Objects.Thumbs.ControlThumb, System.IDisposable
    {
       /// <summary>
       /// Pushes the rotation-corrected location from ComputeOffset to the object as a preview;
       /// DragPoint calls it after every vertex move.
       /// </summary>
       public void PreviewResize()
       {
          double left; double top;
          ComputeOffset(out left, out top);
          ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).PreviewLocationAndSize(left, top);
       }
       
       /// <summary>
       /// Moves the vertex by a drag delta and turns the new thumb position back into canvas
       /// coordinates by inverting SetPosition's formula: with zoom 2, left 100 and thumb X 24, the
       /// canvas X is 24 * 2 + 2 + 100 = 150.
       /// </summary>
       private void DragPoint(double offsetX, double offsetY)
       {
          double zoom; System.Windows.Point thumbPosition; System.Windows.Point snapped;

          // The zoom comes from the ResizeRotateChrome that templates this thumb's parent, so the
          // thumb must be hosted inside that chrome.
          zoom = ((Graphics.Objects.Adorners.ResizeRotateChrome)((System.Windows.FrameworkElement)this.Parent).TemplatedParent).ZoomLevel;
          // The canvas may trim the offsets by reference before they are clamped below.
          if (ParentCanvas != null)
             ((Graphics.Controls.DynamicCanvas)ParentCanvas).ValidatePointPosition(graphicObject as Graphics.Objects.AbstractGObjectWithPoints, PointIndex, ref offsetX, ref offsetY);
          // Keeps the vertex between -ActualWidth and twice ActualWidth of the canvas: with width
          // 500, ParentView.X 900 and offsetX 200, 1100 exceeds 1000, so offsetX becomes 100.
          if (((System.Windows.Media.TranslateTransform)ParentView).X + offsetX > ((System.Windows.FrameworkElement)canvas).ActualWidth * 2.0)
          {
              offsetX = ((System.Windows.FrameworkElement)canvas).ActualWidth * 2.0 - ((System.Windows.Media.TranslateTransform)ParentView).X;
          }
          else if (((System.Windows.Media.TranslateTransform)ParentView).X + offsetX < -((System.Windows.FrameworkElement)canvas).ActualWidth)
          {
             offsetX = -((System.Windows.FrameworkElement)canvas).ActualWidth - ((System.Windows.Media.TranslateTransform)ParentView).X;
          }
             
          // The same clamp is applied vertically against ActualHeight.
          if (((System.Windows.Media.TranslateTransform)ParentView).Y + offsetY > ((System.Windows.FrameworkElement)canvas).ActualHeight * 2.0)
             offsetY = ((System.Windows.FrameworkElement)canvas).ActualHeight * 2.0 - ((System.Windows.Media.TranslateTransform)ParentView).Y;
          else if (((System.Windows.Media.TranslateTransform)ParentView).Y + offsetY < -((System.Windows.FrameworkElement)canvas).ActualHeight)
          {
             offsetY = -((System.Windows.FrameworkElement)canvas).ActualHeight - ((System.Windows.Media.TranslateTransform)ParentView).Y;
          }

          // Children[0] of the thumb's transform group is the translation; the offset is added to
          // it.
          thumbPosition = new System.Windows.Point(((System.Windows.Media.TranslateTransform)((System.Windows.Media.TransformGroup)this.RenderTransform).Children[0]).X + offsetX, ((System.Windows.Media.TranslateTransform)((System.Windows.Media.TransformGroup)this.RenderTransform).Children[0]).Y + offsetY);
          ((System.Windows.Media.TranslateTransform)((System.Windows.Media.TransformGroup)this.RenderTransform).Children[0]).X = thumbPosition.X;
          ((System.Windows.Media.TranslateTransform)((System.Windows.Media.TransformGroup)this.RenderTransform).Children[0]).Y = thumbPosition.Y;
          ((System.Windows.Media.TranslateTransform)((System.Windows.Media.TransformGroup)adornerElement.RenderTransform).Children[0]).X = thumbPosition.X + 2.0 / zoom;
          ((System.Windows.Media.TranslateTransform)((System.Windows.Media.TransformGroup)adornerElement.RenderTransform).Children[0]).Y = thumbPosition.Y + 2.0 / zoom;
          // The adorner sits 2 / zoom further on than the thumb, which matches the unscaled 2-unit
          // offset SetPosition gives the two. Snapping works in canvas units, and the snapped
          // point becomes both ParentView and the stored vertex.
          snapped = ((Graphics.GView)ViewHost).SnapPointToGrid(new System.Windows.Point(thumbPosition.X * zoom + 2.0 + graphicObject.Location._Left, thumbPosition.Y * zoom + 2.0 + graphicObject.Location._Top));
          ((System.Windows.Media.TranslateTransform)ParentView).X = snapped.X;
          ((System.Windows.Media.TranslateTransform)ParentView).Y = snapped.Y;
          ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).Points[PointIndex]._X = ((System.Windows.Media.TranslateTransform)ParentView).X;
          ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).Points[PointIndex]._Y = ((System.Windows.Media.TranslateTransform)ParentView).Y;
          ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).RecalculatePoints();
          // RecalculatePoints runs before the preview, so ComputeOffset sees the object's bounds
          // after the vertex change.
          PreviewResize();
       }
       
       /// <summary>
       /// These four values are the baseline that ComputeOffset and ApplyResize compare against, so
       /// this must run before a drag changes the object.
       /// </summary>
       private void CaptureBounds()
       {
          // Height and width come from the point-based getters, not getHeight and getWidth.
          originalTop = ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop();
          originalLeft = ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft();
          originalHeight = ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getHeightPoint();
          originalWidth = ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getWidthPoint();
       }
       
       /// <summary>
       /// Reads the content host's rotation; a TransformGroup is expected to hold the rotation at
       /// Children[0] and a translation at Children[1].
       /// </summary>
       private void LoadTransforms()
       {
          dragOrigin = ContentHost.RenderTransformOrigin;
          if (ContentHost.RenderTransform is System.Windows.Media.TransformGroup)
          {
              // pointSnapshot holds the live translation object, which OffsetRotated later
              // changes, while ExtraState holds a copy taken here.
              pointerCache = ((System.Windows.Media.TransformGroup)ContentHost.RenderTransform).Children[0] as System.Windows.Media.RotateTransform;
              pointSnapshot = ((System.Windows.Media.TransformGroup)ContentHost.RenderTransform).Children[1] as System.Windows.Media.TranslateTransform;
              ExtraState = ((System.Windows.Media.TranslateTransform)pointSnapshot).Clone();
          }
          else
          {
              pointerCache = ContentHost.RenderTransform as System.Windows.Media.RotateTransform;
          }

          // Angle is stored in radians (90 degrees gives about 1.5708) and is 0 when no rotation
          // is found.
          if (pointerCache != null)
              Angle = ((System.Windows.Media.RotateTransform)pointerCache).Angle * System.Math.PI / 180.0;
          else
              Angle = 0.0;
       }
       
       /// <summary>
       /// Decides for each axis whether the object moved or only resized. A changed top or left
       /// takes precedence over a changed height or width.
       /// </summary>
       private void ApplyResize()
       {
          bool leftChanged;

          bool topChanged = originalTop != ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop();
          leftChanged = originalLeft != ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft();
          bool heightChanged = originalHeight != ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getHeightPoint();
          bool widthChanged = originalWidth != ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getWidthPoint();

          // Deltas are measured against SizeClone using getHeight and getWidth, while the change
          // tests above use the point-based getters.
          verticalChange = ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getHeight() - SizeClone._Height;
          deltaY = ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getWidth() - SizeClone._Width;
          // newWidth and newHeight start from LocationClone's left and top before OffsetRotated
          // shifts them.
          newWidth = LocationClone._Left;
          newHeight = LocationClone._Top;
          if (topChanged)
              OffsetRotated(verticalChange, originalTop - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop());
          else if (heightChanged)
              ApplyRotationY(-verticalChange);
          if (leftChanged)
              MoveByDelta(deltaY, originalLeft - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft());
          else if (widthChanged)
              ApplyRotationX(-deltaY);
       }
       
       /// <summary>
       /// ParentView is always replaced, but the thumb and adorner translations are set only when
       /// an object is attached. The thumb is offset 2 units less than the adorner, and both are
       /// divided by zoom.
       /// </summary>
       public void SetPosition(Graphics.Objects.Properties.GPosition position)
       {
          double zoom;

          zoom = ((Graphics.Objects.Adorners.ResizeRotateChrome)((System.Windows.FrameworkElement)this.Parent).TemplatedParent).ZoomLevel;
          ParentView = new System.Windows.Media.TranslateTransform(position._X, position._Y);
          if (graphicObject != null)
          {
             ((System.Windows.Media.TransformGroup)this.RenderTransform).Children[0] = new System.Windows.Media.TranslateTransform((position._X - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft() - 2.0) / zoom, (position._Y - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop() - 2.0) / zoom);
             ((System.Windows.Media.TransformGroup)adornerElement.RenderTransform).Children[0] = new System.Windows.Media.TranslateTransform((position._X - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft()) / zoom, (position._Y - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop()) / zoom);
          } 
       }
       
       /// <summary>
       /// The same placement as SetPosition, but with no null check, so graphicObject must be set.
       /// </summary>
       public void UpdateTranslation(System.Windows.Media.TranslateTransform translation, double zoom)
       {
          ((System.Windows.Media.TransformGroup)this.RenderTransform).Children[0] = new System.Windows.Media.TranslateTransform((translation.X - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft() - 2.0) / zoom, (translation.Y - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop() - 2.0) / zoom);
          ((System.Windows.Media.TransformGroup)adornerElement.RenderTransform).Children[0] = new System.Windows.Media.TranslateTransform((translation.X - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft()) / zoom, (translation.Y - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop()) / zoom);
       }
       
       /// <summary>
       /// Both transform groups must hold a ScaleTransform at Children[1]. A TransformGroup applies
       /// Children[0] before Children[1], so the translation is multiplied by the scale; passing
       /// the scale as zoom makes the rendered offset come out as position minus left, minus 2 for
       /// the thumb.
       /// </summary>
       public void SetScale(double scale)
       {
          ((System.Windows.Media.ScaleTransform)((System.Windows.Media.TransformGroup)adornerElement.RenderTransform).Children[1]).ScaleX = scale;
          ((System.Windows.Media.ScaleTransform)((System.Windows.Media.TransformGroup)adornerElement.RenderTransform).Children[1]).ScaleY = scale;
          ((System.Windows.Media.ScaleTransform)((System.Windows.Media.TransformGroup)this.RenderTransform).Children[1]).ScaleX = scale;
          ((System.Windows.Media.ScaleTransform)((System.Windows.Media.TransformGroup)this.RenderTransform).Children[1]).ScaleY = scale;
          UpdateTranslation((System.Windows.Media.TranslateTransform)ParentView, scale);
       }
       
       /// <summary>
       /// A null object fails every `is` test and yields 0, as does any type other than the three
       /// listed.
       /// </summary>
       public int GetPointCount()
       {
          if (graphicObject is Graphics.Objects.GLine)              
              return ((Graphics.Objects.GLine)graphicObject).Points.Count;
          if (graphicObject is Graphics.Objects.GPolygon)
              return ((Graphics.Objects.GPolygon)graphicObject).Points.Count;
          if (graphicObject is Graphics.Objects.GPolyLine)
               return ((Graphics.Objects.GPolyLine)graphicObject).Points.Count;
             return 0;
       }
       
       /// <summary>
       /// Starts from LocationClone and turns each shift in top or left into the rotated frame.
       /// With Angle 0 and top going from 50 to 40, top drops by 10 and left stays the same. At 90
       /// degrees, cos(-Angle) is 0 and sin(-Angle) is -1, so left grows by 10 and top stays the
       /// same.
       /// </summary>
       private void ComputeOffset(out double left, out double top)
       {
          bool leftChanged;

          left = LocationClone._Left;
          top = LocationClone._Top;
          bool topChanged = originalTop != ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop();
          leftChanged = originalLeft != ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft();
          if(topChanged)
          {
              top = top - (originalTop - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop()) * System.Math.Cos(-Angle);
              left = left - (originalTop - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getTop()) * System.Math.Sin(-Angle);
          }
          // This runs even when the top branch already ran, so both shifts add up.
          if (leftChanged)
          {
             left = left - (originalLeft - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft()) * System.Math.Cos(Angle);
             top = top - (originalLeft - ((Graphics.Objects.AbstractGObjectWithPoints)graphicObject).getLeft()) * System.Math.Sin(Angle);
          }
       }

       /// <summary>
       /// Shifts newHeight and newWidth by the position change turned through -Angle, as
       /// ComputeOffset's top branch does.
       /// </summary>
       private void OffsetRotated(double sizeDelta, double positionDelta)
       {
          newHeight = newHeight - positionDelta * System.Math.Cos(-Angle);
          // Changes the live translation captured by LoadTransforms, scaled by the vertical
          // transform origin. At Angle 0, sin is 0 and 1 - cos is 0, so the translation does not
          // move.
          if (pointSnapshot != null)
          {
             System.Windows.Media.TranslateTransform translation = (System.Windows.Media.TranslateTransform)pointSnapshot;
             translation.X = translation.X + sizeDelta * dragOrigin.Y * System.Math.Sin(-Angle);
             translation.Y = translation.Y + -(dragOrigin.Y * sizeDelta * (1.0 - System.Math.Cos(-Angle)));
          }
          newWidth = newWidth - positionDelta * System.Math.Sin(-Angle);
       }
    }
}
