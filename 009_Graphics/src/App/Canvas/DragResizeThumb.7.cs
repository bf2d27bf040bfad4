/*
 * Keeps a thumb and its badge placed over one point of a target object with points, as that object
 * is resized, rotated or zoomed. ApplyResizeAdjust and ComputeRotatedOrigin compare the object's
 * current top, left, height and width with the Start values, and project any edge movement through
 * Angle. ApplyResizeAdjust folds that projection into LeftOffset, TopOffset and MoveTransform,
 * while CommitPreview passes it to PreviewLocationAndSize. UpdateDraggedPoint, ApplyTranslation
 * and SetScale rewrite child 0 (translate) and child 1 (scale) of the thumb's and the badge's
 * render transform groups. OnPointPropertyChanged re-places the thumb when its point changes
 * outside a drag.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
#nullable enable
namespace App.Canvas
{
  internal partial class DragResizeThumb : ControlThumb, IDisposable
  {
    private void ApplyResizeAdjust()
    {
      // The offsets start from the footer container's position and are then corrected by
      // ShiftAlongRotationY or ShiftAlongRotationX.
      this.LeftOffset = FooterPropertyContainer._Left;
      this.TopOffset = FooterPropertyContainer._Top;
      bool topChanged = this.StartTop != ((AbstractGObjectWithPoints) this.TargetObject).getTop();
      bool leftChanged = this.StartLeft != ((AbstractGObjectWithPoints) this.TargetObject).getLeft();
      bool heightChanged = this.StartHeightPoint != ((AbstractGObjectWithPoints) this.TargetObject).getHeightPoint();
      bool widthChanged = this.StartWidthPoint != ((AbstractGObjectWithPoints) this.TargetObject).getWidthPoint();
      // The deltas are growth against OriginalSize; for example, a height of 120 against an
      // original 100 gives a HeightDelta of 20.
      this.HeightDelta = ((AbstractGObjectWithPoints) this.TargetObject).getHeight() - OriginalSize._Height;
      this.WidthDelta = ((AbstractGObjectWithPoints) this.TargetObject).getWidth() - OriginalSize._Width;
      // A moved top edge takes precedence over a height change. Height alone shifts with the delta
      // negated.
      if (topChanged)
        this.ShiftAlongRotationY(this.HeightDelta, this.StartTop - ((AbstractGObjectWithPoints) this.TargetObject).getTop());
      else if (heightChanged)
        this.ShiftY(-this.HeightDelta);
      // The horizontal axis is checked on its own, so a vertical and a horizontal shift can both
      // apply in one call.
      if (leftChanged)
        this.ShiftAlongRotationX(this.WidthDelta, this.StartLeft - ((AbstractGObjectWithPoints) this.TargetObject).getLeft());
      else if (widthChanged)
        this.ShiftX(-this.WidthDelta);
    }

    public void CommitPreview()
    {
      double left;
      double top;
      this.ComputeRotatedOrigin(out left, out top);
      ((AbstractGObjectWithPoints) this.TargetObject).PreviewLocationAndSize(left, top);
    }

    /// <summary>
    /// Math.Sin and Math.Cos take radians, so Angle is in radians. With Angle 0, StartTop 50 and a
    /// current top of 40, top drops by 10 and left is unchanged.
    /// </summary>
    private void ComputeRotatedOrigin(out double left, out double top)
    {
      left = FooterPropertyContainer._Left;
      top = FooterPropertyContainer._Top;
      bool topChanged = this.StartTop != ((AbstractGObjectWithPoints) this.TargetObject).getTop();
      bool leftChanged = this.StartLeft != ((AbstractGObjectWithPoints) this.TargetObject).getLeft();
      if (topChanged)
      {
        // Vertical movement is projected with -Angle, and horizontal movement with +Angle.
        top -= (this.StartTop - ((AbstractGObjectWithPoints) this.TargetObject).getTop()) * Math.Cos(-this.Angle);
        left -= (this.StartTop - ((AbstractGObjectWithPoints) this.TargetObject).getTop()) * Math.Sin(-this.Angle);
      }
      // With the left edge unchanged, only the vertical correction applies.
      if (!leftChanged)
        return;
      left -= (this.StartLeft - ((AbstractGObjectWithPoints) this.TargetObject).getLeft()) * Math.Cos(this.Angle);
      top -= (this.StartLeft - ((AbstractGObjectWithPoints) this.TargetObject).getLeft()) * Math.Sin(this.Angle);
    }

    public void UpdateDraggedPoint(GPosition position)
    {
      // The thumb's Parent must be a FrameworkElement whose TemplatedParent is a
      // ResizeRotateChrome, or these casts throw.
      double zoomLevel = ((ResizeRotateChrome) ((FrameworkElement) this.Parent).TemplatedParent).ZoomLevel;
      // DragTransform is stored before the null check, so SetScale can reuse it later.
      this.DragTransform = new TranslateTransform(position._X, position._Y);
      if (this.TargetObject == null)
        return;
      ((TransformGroup) this.RenderTransform).Children[0] = new TranslateTransform((position._X - ((AbstractGObjectWithPoints)this.TargetObject).getLeft() - 2.0) / zoomLevel, (position._Y - ((AbstractGObjectWithPoints)this.TargetObject).getTop() - 2.0) / zoomLevel);
      ((TransformGroup) ((UIElement) this.Badge).RenderTransform).Children[0] = new TranslateTransform((position._X - ((AbstractGObjectWithPoints)this.TargetObject).getLeft()) / zoomLevel, (position._Y - ((AbstractGObjectWithPoints)this.TargetObject).getTop()) / zoomLevel);
    }

    /// <summary>
    /// In a TransformGroup the translate (child 0) runs before the scale (child 1). Dividing by
    /// zoom makes the scaled result equal the raw offset. For example, X 110, left 100 and zoom 2
    /// give 4 for the thumb and 5 for the badge, because the thumb subtracts an extra 2.0.
    /// </summary>
    public void ApplyTranslation(TranslateTransform translate, double zoom)
    {
      ((TransformGroup) this.RenderTransform).Children[0] = new TranslateTransform((translate.X - ((AbstractGObjectWithPoints)this.TargetObject).getLeft() - 2.0) / zoom, (translate.Y - ((AbstractGObjectWithPoints)this.TargetObject).getTop() - 2.0) / zoom);
      ((TransformGroup) ((UIElement) this.Badge).RenderTransform).Children[0] = new TranslateTransform((translate.X - ((AbstractGObjectWithPoints)this.TargetObject).getLeft()) / zoom, (translate.Y - ((AbstractGObjectWithPoints)this.TargetObject).getTop()) / zoom);
    }

    /// <summary>
    /// Child 1 of both groups must be a ScaleTransform. DragTransform must already hold a
    /// TranslateTransform, which UpdateDraggedPoint sets, because ApplyTranslation reads its X and
    /// Y.
    /// </summary>
    public void SetScale(double scale)
    {
      ((ScaleTransform) ((TransformGroup) this.RenderTransform).Children[1]).ScaleX = scale;
      ((ScaleTransform) ((TransformGroup) this.RenderTransform).Children[1]).ScaleY = scale;
      ((ScaleTransform) ((TransformGroup) ((UIElement) this.Badge).RenderTransform).Children[1]).ScaleX = scale;
      ((ScaleTransform) ((TransformGroup) ((UIElement) this.Badge).RenderTransform).Children[1]).ScaleY = scale;
      this.ApplyTranslation((TranslateTransform) this.DragTransform, scale);
    }

    /// <summary>
    /// A null target, or any type other than the three listed, yields 0.
    /// </summary>
    public int GetPointCount()
    {
      if (this.TargetObject is GLine)
        return ((GLine) this.TargetObject).Points.Count;
      if (this.TargetObject is GPolygon)
        return ((GPolygon) this.TargetObject).Points.Count;
      return this.TargetObject is GPolyLine ? ((GPolyLine) this.TargetObject).Points.Count : 0;
    }

    /// <summary>
    /// At Angle 0, sin is 0 and 1 - cos is 0, so MoveTransform is unchanged and only TopOffset
    /// moves by the full offset.
    /// </summary>
    private void ShiftAlongRotationY(double delta, double offset)
    {
      this.LeftOffset -= offset * Math.Sin(-this.Angle);
      this.TopOffset -= offset * Math.Cos(-this.Angle);
      // The offsets are updated even when no MoveTransform exists.
      if (this.MoveTransform == null)
        return;
      ((TranslateTransform) this.MoveTransform).X += delta * this.ResizeScale.Y * Math.Sin(-this.Angle);
      ((TranslateTransform) this.MoveTransform).Y += -(this.ResizeScale.Y * delta * (1.0 - Math.Cos(-this.Angle)));
    }

    /// <summary>
    /// Applies the same rotation terms as the MoveTransform part of ShiftAlongRotationY with the
    /// signs reversed, and leaves the offsets alone. It receives the height delta negated.
    /// </summary>
    private void ShiftY(double delta)
    {
      if (this.MoveTransform == null)
        return;
      ((TranslateTransform) this.MoveTransform).X += -(delta * this.ResizeScale.Y * Math.Sin(-this.Angle));
      ((TranslateTransform) this.MoveTransform).Y += this.ResizeScale.Y * delta * (1.0 - Math.Cos(-this.Angle));
    }

    /// <summary>
    /// Mirrors ShiftAlongRotationY for the horizontal axis, using +Angle and ResizeScale.X.
    /// </summary>
    private void ShiftAlongRotationX(double delta, double offset)
    {
      this.LeftOffset -= offset * Math.Cos(this.Angle);
      this.TopOffset -= offset * Math.Sin(this.Angle);
      if (this.MoveTransform == null)
        return;
      ((TranslateTransform) this.MoveTransform).X += -(delta * this.ResizeScale.X * (1.0 - Math.Cos(this.Angle)));
      ((TranslateTransform) this.MoveTransform).Y += this.ResizeScale.X * delta * Math.Sin(this.Angle);
    }

    private void ShiftX(double delta)
    {
      if (this.MoveTransform == null)
        return;
      ((TranslateTransform) this.MoveTransform).X += delta * this.ResizeScale.X * (1.0 - Math.Cos(this.Angle));
      ((TranslateTransform) this.MoveTransform).Y += -(this.ResizeScale.X * delta * Math.Sin(this.Angle));
    }

    protected void OnPointPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // During a drag the thumb drives the point, so change events are ignored.
      if (this.IsDragging)
        return;
      // Any exception here, such as a PointIndex beyond the current point count, is swallowed and
      // the thumb stays where it is.
      try
      {
        // A reference comparison, so only the point at PointIndex triggers a re-placement.
        if (sender == ((AbstractGObjectWithPoints)this.TargetObject).Points[this.PointIndex])
          this.UpdateDraggedPoint(sender as GPosition);
      }
      catch
      {
      }
    }

    public void Dispose()
    {
      GC.SuppressFinalize(this);
      this.Dispose(true);
    }
  }
}
