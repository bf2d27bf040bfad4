/*
 * Lets the user drag the rotation center marker of a rotatable graphic object, and keeps the thumb
 * and its marker ellipse placed over that center. On load it subscribes to property changes of the
 * marker, the object's size and the templated chrome, so edits made elsewhere reposition it while
 * no drag runs. A drag records the pre-drag marker and translate offsets, opens a compound undo,
 * and starts a 100 ms timer that scrolls the view and moves the marker while the view reports an
 * edge. Pointer deltas move the marker only when the latest tick did not scroll. On release the
 * undo entry is created, the object is reset from a clone taken at drag start, and the whole move
 * is replayed as one delta.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using WPFHelpers.Utils;
using Graphics.Controls;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Threading;

namespace Graphics.Objects.Thumbs
{
    public class CenterThumb : Thumb
    {
        /// <summary>
        /// Element rotation at drag start, in radians; timer ticks use it to turn scroll steps into
        /// the element's frame.
        /// </summary>
        private double currentRotation;
        private Adorner adorner;
        private ContentControl element;
        private Canvas canvas;
        private GView _GViewParent;
        private AbstractGObjectWithActionRotatable objCenter;
        private AbstractGObjectWithActionRotatable objClone;
        private TranslateTransform markerTransform;
        /// <summary>
        /// Marker position in the object's own units: CenterX times width and CenterY times height.
        /// </summary>
        private double X;
        private double Y;
        /// <summary>
        /// Angle translate offsets at drag start, stored with undoCentermarker for the undo entry.
        /// </summary>
        private double sX;
        private double sY;
        private GCenterMarker undoCentermarker;
        private GCenterMarker centerMarker;
        private Shape centerMarkerShape;
        private Point p11;
        private Point p22;
        private Timer timer;
        protected OnMouseWhile MouseWhile;
        /// <summary>
        /// Set on each timer tick to whether that tick scrolled; while true, pointer deltas are
        /// dropped.
        /// </summary>
        private bool isMarkerChanged = false;

        public CenterThumb()
        {
            markerTransform = new TranslateTransform();
            DragDelta += new DragDeltaEventHandler(CenterThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(CenterThumb_DragCompleted);
            DragStarted += new DragStartedEventHandler(CenterThumb_DragStarted);
            Loaded += new RoutedEventHandler(CenterThumb_Loaded);
        }
        
        private void CenterThumb_Loaded(object sender, RoutedEventArgs e) 
        {
            // A ContentControl whose Tag isn't rotatable has no center to move, so the thumb hides
            // and stops here.
            if (DataContext is ContentControl && !((DataContext as ContentControl).Tag is AbstractGObjectWithActionRotatable))
            {
                Visibility = Visibility.Collapsed;
                e.Handled = true;
                return;
            }

            objCenter = ((ContentControl)DataContext).Tag as AbstractGObjectWithActionRotatable;

            centerMarker = objCenter.CenterMarker;

            if (centerMarker != null)
                centerMarker.RegisterOnPropertyChanged(ProcessPropertyChanged);

            objCenter.Size.RegisterOnPropertyChanged(ProcessPropertyChanged);           

            // The ellipse is found by name in the parent grid; UpdatePosition and SetCenMarkerVisi
            // write to its transform and opacity.
            if (((Grid)VisualParent).FindName("CenterMarker") != null)
                centerMarkerShape = (Ellipse)((Grid)VisualParent).FindName("CenterMarker");

            UpdatePosition();
            SetCenMarkerVisi();

            ((ResizeRotateChrome)TemplatedParent).RegisterOnPropertyChanged(ProcessPropertyChanged);
        }

        private void CenterThumb_DragStarted(object sender, DragStartedEventArgs e)
	{
	    p11 = Mouse.GetPosition(Parent as Window);

	    element = DataContext as ContentControl;
	    objCenter = element.Tag as AbstractGObjectWithActionRotatable;
	    canvas = (element.Parent as Canvas);
	    _GViewParent = UIHelper.FindVisualAncestorByType<GView>(canvas);

	    // Pre-drag state for undo, handed over as a list on release.
	    undoCentermarker = objCenter.CenterMarker.Clone() as GCenterMarker;
	    sX = objCenter.GAngle.TranslateOffsetX;
	    sY = objCenter.GAngle.TranslateOffsetY;

	    MouseWhile = new OnMouseWhile(timer_Elapsed);
	    // The timer fires on a pool thread every 100 ms, starting at once; CallbackMethod moves
	    // each tick to the UI thread. CenterThumb_DragCompleted disposes it.
	    timer = new Timer(CallbackMethod);
	    timer.Change(0, 100);

	    // Stays false for the whole drag and is set back to true on release.
	    Graphics.Controls.DynamicCanvas.CanShrink = false;

	    if (element == null)
	    	return;

	    if (element.DataContext is GView && !(element.DataContext as GView).IsCompoundindDo)
	    	(element.DataContext as GView).BeginCompoundDo();

	    // Snapshot of the object at drag start; on release its offsets and marker values are
	    // restored before the move is replayed.
	    objClone = objCenter.Clone() as AbstractGObjectWithActionRotatable;
	    canvas = VisualTreeHelper.GetParent(element) as Canvas;

	    if (canvas == null)
	    	return;

	    RotateTransform rotation = null;

	    // In a TransformGroup the rotation is expected as the first child.
	    if (element.RenderTransform is TransformGroup)
	    {
	    	TransformGroup transformGroup = (TransformGroup)element.RenderTransform;
	    	rotation = transformGroup.Children[0] as RotateTransform;
	    }
	    else
	    {
	    	rotation = element.RenderTransform as RotateTransform;
	    }

	    if (rotation != null)
	    {
	    	currentRotation = rotation.Angle * Math.PI / 180;
	    }
	    else
	    {
	    	currentRotation = 0;
	    }
	}

        private void CallbackMethod(object state)
        {
            // Invoke blocks the pool thread until timer_Elapsed has run on the UI thread, where
            // the WPF objects it touches live.
            Dispatcher.Invoke(this.MouseWhile);
        }

	private void timer_Elapsed()
	{
	    double upx;
	    double upy;
	
	    double downx;
	    double downy;

	    if (_GViewParent == null)
	    	return;

	    ViewEdge edges = _GViewParent.GetCurrentScrollViewerEdge(true);

	    bool rightEdge = (edges & ViewEdge.Right) != 0;
	    bool leftEdge = (edges & ViewEdge.Left) != 0;
	    bool bottomEdge = (edges & ViewEdge.Bottom) != 0;
	    bool topEdge = (edges & ViewEdge.Top) != 0;

	    upx = 0;
	    upy = 0;

	    // The step is ScrollMovementLimit times ResizeMultiplier, signed by edge; right overrides
	    // left and top overrides bottom when both flags are set.
	    if (leftEdge)
	    {
	    	upx = -_GViewParent.ScrollMovementLimit * _GViewParent.ResizeMultiplier;
	    }

	    if (rightEdge)
	    {
	    	upx = _GViewParent.ScrollMovementLimit * _GViewParent.ResizeMultiplier;
	    }

	    if (bottomEdge)
	    {
	    	upy = _GViewParent.ScrollMovementLimit * _GViewParent.ResizeMultiplier;
	    }

	    if (topEdge)
	    {
	    	upy = -_GViewParent.ScrollMovementLimit * _GViewParent.ResizeMultiplier;
	    }

	    isMarkerChanged = upx != 0 || upy != 0;

	    if (!isMarkerChanged)
	    	return;

	    double zoom = ((ResizeRotateChrome)TemplatedParent).ZoomLevel;

	    // Example: a step of 10 becomes 5 at zoom 2, and also 5 at zoom 0.5.
	    if (zoom < 1)
	    {
	        upx *= zoom;
	        upy *= zoom;
	    }
	    else
	    {
	        upx /= zoom;
	        upy /= zoom;
	    }

	    // Rotates the step by minus the element's angle into its unrotated frame. At 90 degrees a
	    // step of (5, 0) becomes (0, -5).
	    double cos_theta = Math.Cos(currentRotation);
	    double sin_theta = Math.Sin(currentRotation);
	    downx = cos_theta * upx + sin_theta * upy;
	    downy = sin_theta * -upx + cos_theta * upy;
	    
	    UpdatePosition(downx, downy);
	    
	    objCenter.CenterMarker._Left = this.X;
	    objCenter.CenterMarker._Top = this.Y;
	
	    // A width or height below 1 counts as 1, so the ratio stays finite. Example: X 50 on width
	    // 200 gives CenterX 0.25.
	    objCenter.CenterMarker.CenterX = this.X / (double)(objCenter.Size._Width < 1 ? 1 : objCenter.Size._Width);
	    objCenter.CenterMarker.CenterY = this.Y / (double)(objCenter.Size._Height < 1 ? 1 : objCenter.Size._Height);
	
	    objCenter.CenterMarker.PositionCenter = false;

	    InvalidateMeasure();
	    InvalidateArrange();
	
	    objCenter.UpdateRotatedCenter(this.element.RenderTransformOrigin.X, this.element.RenderTransformOrigin.Y);
	    objCenter.UpdateObjectCenter();
	
	    _GViewParent.AdjustPanel();
	    // The view scrolls by the zoom-scaled but unrotated step, truncated to whole units.
	    _GViewParent.UpdateScrollViewerOffset((int)upx, (int)upy, ViewEdge.None);
	}

	private void CenterThumb_DragDelta(object sender, DragDeltaEventArgs e)
	{
	    if (objCenter == null)
		return;

	    if (_GViewParent == null)
	    	return;

	    // An edge tick already moved the marker, so pointer deltas are dropped until a tick
	    // reports no edge.
	    if (isMarkerChanged)
	    {
	    	e.Handled = true;
	    	return;
	    }
	    
	    if (element == null)
	    {
	    	e.Handled = true;
	    	return;
	    }

	    double zoom = ((ResizeRotateChrome)TemplatedParent).ZoomLevel;
	    
	    // The thumb's change is multiplied by zoom before UpdatePosition adds it to X and Y.
	    double upx = e.HorizontalChange * zoom;
	    double upy = e.VerticalChange * zoom;
	
	    UpdatePosition(upx, upy);
	
	    objCenter.CenterMarker._Left = this.X;
	    objCenter.CenterMarker._Top = this.Y;
	
	    objCenter.CenterMarker.CenterX = objCenter.CenterMarker._Left / (double)(objCenter.Size._Width < 1 ? 1 : objCenter.Size._Width);
	    objCenter.CenterMarker.CenterY = objCenter.CenterMarker._Top / (double)(objCenter.Size._Height < 1 ? 1 : objCenter.Size._Height);
	
	    objCenter.CenterMarker.PositionCenter = false;

	    InvalidateMeasure();
	    InvalidateArrange();

	    objCenter.UpdateRotatedCenter(this.element.RenderTransformOrigin.X, this.element.RenderTransformOrigin.Y);
	    
	    objCenter.UpdateObjectCenter();
	
	    _GViewParent.AdjustPanel();

	    e.Handled = true;
	}

	private void CenterThumb_DragCompleted(object sender, DragCompletedEventArgs e)
	{
	    if (objCenter == null)
            	return;
    	
	    // The timer is disposed and the edge flag cleared before the replay below.
	    if (timer != null)
	    {
	    	isMarkerChanged = false;
	    	timer.Dispose();
	    	timer = null;
	    }

	    p22 = Mouse.GetPosition(Parent as Window);

	    centerMarker.PositionCenter = false;
	    
	    if (element != null)
	    {
	    	if (element.DataContext is GView)
	    	{
	    		GView parentSurface = (element.DataContext as GView);

	    		List<object> tuple = new List<object>();
	    		tuple.Add(undoCentermarker);
	    		tuple.Add(sX);
	    		tuple.Add(sY);

	    		// The entry takes the pre-drag marker and offsets and is created inside the
	    		// compound operation opened at drag start, which ends further down.
	    		parentSurface.CreateThumbUndoRedo(objCenter, tuple, this);

	    		// The marker's whole move from drag start to release, pointer and edge-scroll
	    		// alike; it is replayed below on top of the restored pre-drag state.
	    		double zoom = ((ResizeRotateChrome)TemplatedParent).ZoomLevel;
	    		// Final marker position of the drag, read before the object is reset.
	    		double fx = this.X;
	    		double fy = this.Y;

	    		double a = objCenter.GAngle.DoubleAngle;

	    		objCenter.GAngle.TranslateOffsetX = objClone.GAngle.TranslateOffsetX;
	    		objCenter.GAngle.TranslateOffsetY = objClone.GAngle.TranslateOffsetY;
	    		objCenter.CenterMarker._Left = objClone.CenterMarker._Left;
	    		objCenter.CenterMarker._Top = objClone.CenterMarker._Top;
	    		objCenter.CenterMarker.CenterX = objClone.CenterMarker.CenterX;
	    		objCenter.CenterMarker.CenterY = objClone.CenterMarker.CenterY;
	    		objCenter.CenterMarker.PositionCenter = objClone.CenterMarker.PositionCenter;
	    		objCenter.UpdateObjectCenter();

	    		objCenter.UpdateObjectTranslateTransform();
	    		objCenter.GAngle.DoubleAngle = 0;

	    		// X and Y are recomputed from the restored marker ratios.
	    		UpdatePosition();

	    		// Divided by zoom because CenterThumb_DragDelta multiplies by it again. Example:
	    		// fx 120, restored X 80 and zoom 2 give a change of 20, which adds 40 and puts X
	    		// back at 120. The replay runs with DoubleAngle at 0, and the saved angle is set
	    		// again afterwards.
	    		DragDeltaEventArgs e1 = new DragDeltaEventArgs((fx - this.X) / zoom, (fy - this.Y) / zoom);
	    		CenterThumb_DragDelta(sender, e1);

	    		objCenter.GAngle.DoubleAngle = a;

	    		if (parentSurface.IsCompoundindDo)
	    			parentSurface.EndCompoundDo();

	    		// Queued at Input priority, so the panel adjusts after the work already on the
	    		// dispatcher.
	    		Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(AdjustParentPanel));
	    	}

	    	if (this.adorner != null)
	    	{
	    		AdornerLayer layer = AdornerLayer.GetAdornerLayer(canvas);

	    		if (layer != null)
	    			layer.Remove(adorner);

	    		this.adorner = null;
	    	}
	    }

	    // Lets the canvas shrink again and sets AdjustScroll.
	    Graphics.Controls.DynamicCanvas.CanShrink = true;
	    Graphics.Controls.DynamicCanvas.AdjustScroll = true;
	}

	/// <summary>
	/// Places the thumb at (X - 1) / zoom and the ellipse at (X + 1) / zoom from the marker's
	/// stored ratios, replacing the first child of each TransformGroup. An
	/// InvalidOperationException inside is caught and ignored.
	/// </summary>
	public void UpdatePosition()
	{
	    double zoom = 0;

	    try
	    {
	        if (objCenter != null && objCenter.Component.DataContext != null)
	        {
	            if (objCenter.CenterMarker == null)
	                return;

	            zoom = ((ResizeRotateChrome)TemplatedParent).ZoomLevel;

	            this.X = objCenter.CenterMarker.CenterX * objCenter.Size._Width;
	            this.Y = objCenter.CenterMarker.CenterY * objCenter.Size._Height;
	        }
	
	        this.markerTransform.X = (X - 1) / zoom;
	
	        this.markerTransform.Y = (Y - 1) / zoom;

	        ((TransformGroup)RenderTransform).Children[0] = markerTransform;
	        ((TransformGroup)centerMarkerShape.RenderTransform).Children[0] = new TranslateTransform((this.X + 1) / zoom, (this.Y + 1) / zoom);
	    }
	    catch (InvalidOperationException)
	    {}
	}

	/// <summary>
	/// The parameters shadow the fields. The offsets are added to this.X and this.Y only while the
	/// pointer lies within one canvas size beyond each edge of topCanvas; for a 400-wide canvas
	/// that is X from -400 to 800. Outside that band the transforms are set again unchanged.
	/// </summary>
	public void UpdatePosition(double X, double Y)
	{
	    if (objCenter == null)
	    	return;
	    
	    double zoom = ((ResizeRotateChrome)TemplatedParent).ZoomLevel;
	
	    Canvas parent = (objCenter.Component.DataContext as GView).topCanvas;
	
	    Point mouse = Mouse.GetPosition(parent);
	
	    double vh = -parent.ActualHeight;
	    double avh = parent.ActualHeight * 2;
	
	    double vw = -parent.ActualWidth;
	    double avw = parent.ActualWidth * 2;
	    
	    if (mouse.Y >= vh && mouse.Y <= avh && mouse.X >= vw && mouse.X <= avw)
	    {
	        this.X = this.X + X;
	        this.Y = this.Y + Y;

	        markerTransform.X = (this.X - 1) / zoom;
	
	        markerTransform.Y = (this.Y - 1) / zoom;
	    }

	    ((TransformGroup)RenderTransform).Children[0] = markerTransform;
	    ((TransformGroup)centerMarkerShape.RenderTransform).Children[0] = new TranslateTransform((this.X + 1) / zoom, (this.Y + 1) / zoom);
	}

	/// <summary>
	/// The thumb uses Visibility, but the ellipse only gets opacity 0 or 1, so it stays in layout.
	/// </summary>
	private void SetCenMarkerVisi()
	{
	    Visibility v = Visibility.Visible;
	
	    if (objCenter == null)
		return;
	    
	    if (centerMarker == null)
	    {
	        v = Visibility.Collapsed;
	    }
	    else
	    {
	        if (centerMarker.Visible)
	        {
	            v = Visibility.Visible;
	        }
	        else
	        {
	            v = Visibility.Collapsed;
	        }
	    }
	    
	    Visibility = v;
	    centerMarkerShape.Opacity = centerMarker != null && centerMarker.Visible == true ? 1 : 0;
	}

	protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
	{
		// Ignored during a drag, because the drag itself writes CenterX and CenterY.
		if (IsDragging)
			return;

		if (obj == centerMarker)
		{
			if (e.PropertyName == "CenterX")
			{
				UpdatePosition();
			}
			else if (e.PropertyName == "CenterY")
			{
				UpdatePosition();
			}
			else if (e.PropertyName == "LocationValue")
			{
				UpdatePosition();
			}
			else if (e.PropertyName == "Visible")
			{
				SetCenMarkerVisi();
			}
		}
		else if (obj == objCenter.Size)
		{
			UpdatePosition();
		}
		else if (e.PropertyName == "ZoomLevel")
		{
			UpdatePosition();
		}

		return;
	}

	private void AdjustParentPanel()
	{
	    _GViewParent.AdjustPanel();
	}

	/// <summary>
	/// Signature of timer_Elapsed, which CallbackMethod runs through Dispatcher.Invoke.
	/// </summary>
	protected delegate void OnMouseWhile();
    }
}
