/*
 * Computes a snapped position for the newest segment of a polyline or polygon preview, and commits
 * a point drag when it ends. ComputeProjectedPoint anchors on the preview's second-to-last point.
 * It snaps to a 45-degree diagonal when the segment's angle is between 30 and 60 degrees, and
 * otherwise to a horizontal or vertical line. ClampToCanvas keeps a position between minus one and
 * plus two canvas sizes on each axis. OnDragCompleted stops the scroll timer, writes the preview
 * back into the object's points and size, records one compound undo step, clears the undo flags on
 * location and size, and removes the drag adorner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using Graphics;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace PointEditing
{
	internal partial class PointThumb : Graphics.Objects.Thumbs.ControlThumb, IDisposable
	{
		/// <summary>
		/// The result is the snapped point, or (0,0) when there is nothing to anchor to or the
		/// diagonal point falls outside the allowed range. isPolyLine picks whether graphicObject
		/// is read as a GPolyLine or a GPolygon preview.
		/// </summary>
		private System.Windows.Point ComputeProjectedPoint(bool isPolyLine, System.Windows.Controls.Canvas targetCanvas)
            {
                System.Windows.Point mouse;
                System.Windows.Point point;
                double tempoX, tempoY;
                int lenX, lenY;
                double x1, y1, x2, y2;
                double angulo;
                double rotacao;
                System.Windows.Point segundoPoint, anterior;
                double m;
                System.Windows.Point perto;
                System.Windows.Media.PointCollection pc;

                // The diagonal branch works from this raw mouse position, while the axis branch
                // uses the clamped copy in point.
                mouse = System.Windows.Input.Mouse.GetPosition(targetCanvas);

                if (isPolyLine)
                {
                    pc = (this.graphicObject as Graphics.Objects.GPolyLine).GetPreviewObject().Points;
                }
                else
                {
                    pc = (this.graphicObject as Graphics.Objects.GPolygon).GetPreviewObject().Points;
                }

                // With fewer than two preview points there is no anchor, so the default (0,0) is
                // returned.
                if (pc.Count <= 1)
                {
                    return new System.Windows.Point();
                }

                point = ClampToCanvas(targetCanvas, mouse);
                // The anchor is the point just before the last one in the preview collection.
                anterior = pc[pc.Count - 2];

                tempoX = anterior.X;
                tempoY = anterior.Y;

                // The distances are truncated to int and are only used to choose between vertical
                // and horizontal snapping.
                lenX = (int)Math.Abs(mouse.X - tempoX);
                lenY = (int)Math.Abs(mouse.Y - tempoY);

                x1 = tempoX;
                x2 = mouse.X;
                y1 = tempoY;
                y2 = mouse.Y;

                // The 30..60 band is tested on the angle from Math.Atan of |dy/dx|, in degrees.
                // When x2 equals x1 the angle is 90 or NaN, so the test fails and the axis snap
                // below is used.
                angulo = Math.Abs(Math.Atan((y2 - y1) / (x2 - x1)) * (180 / Math.PI));

                segundoPoint = new System.Windows.Point();

                // Worked example: with anchor (10,10) and mouse (50,40), atan(30/40) is about 36.9
                // degrees, so the diagonal branch is taken.
                if (angulo >= 30 && angulo <= 60)
                {
                    rotacao = -0.7853981633974483;
                    perto = new System.Windows.Point(x2 - x1, y2 - y1);
                    perto = new System.Windows.Point(perto.X * Math.Cos(rotacao) - perto.Y * Math.Sin(rotacao), perto.X * Math.Sin(rotacao) + perto.Y * Math.Cos(rotacao));
                    perto = new System.Windows.Point(perto.X + x1, perto.Y + y1);

                    m = 0;

                    // Inside the band dx and dy are both non-zero, since equal coordinates give 0
                    // or 90 degrees, so one quadrant below always matches and m ends up at about 1
                    // or -1.
                    if (tempoX < mouse.X && tempoY < mouse.Y)
                    {
                        m = Math.Tan(0.7853981633974483);
                    }
                    else if (tempoX > mouse.X && tempoY < mouse.Y)
                    {
                        m = Math.Tan(2.356194490192345);
                    }
                    else if (tempoX > mouse.X && tempoY > mouse.Y)
                    {
                        m = Math.Tan(3.9269908169872414);
                    }
                    else if (tempoX < mouse.X && tempoY > mouse.Y)
                    {
                        m = Math.Tan(5.497787143782138);
                    }

                    // The point keeps the mouse's Y and moves X onto the diagonal through the
                    // anchor. For anchor (10,10), mouse (50,40) and m of about 1, this gives
                    // (40,40).
                    perto = new System.Windows.Point(tempoX + (mouse.Y - tempoY) / m, mouse.Y);

                    // The diagonal point is kept only inside the same range that ClampToCanvas
                    // allows; otherwise the method returns (0,0).
                    if (perto.Y >= targetCanvas.ActualHeight * -1)
                    {
                        if (perto.Y <= targetCanvas.ActualHeight * 2)
                        {
                            if (perto.X >= targetCanvas.ActualWidth * -1)
                            {
                                if (perto.X <= targetCanvas.ActualWidth * 2)
                                {
                                    segundoPoint.Y = perto.Y;
                                    segundoPoint.X = perto.X;
                                }
                            }
                        }
                    }

                    return segundoPoint;
                }

                // Ties go to vertical. For anchor (10,10) and mouse (15,80), lenX 5 is not above
                // lenY 70, so the result is (10,80).
                if (lenX <= lenY)
                {
                    segundoPoint.X = anterior.X;
                    segundoPoint.Y = point.Y;
                }
                else
                {
                    segundoPoint.X = point.X;
                    segundoPoint.Y = anterior.Y;
                }

                return segundoPoint;
            }

            /// <summary>
            /// Limits X to the range from -ActualWidth to 2*ActualWidth and Y to the range from
            /// -ActualHeight to 2*ActualHeight, and returns the adjusted copy of the Point struct.
            /// </summary>
            private System.Windows.Point ClampToCanvas(System.Windows.Controls.Canvas targetCanvas, System.Windows.Point position)
            {
                System.Windows.Point result;

                result = position;

                // A coordinate of exactly zero takes neither branch and is returned unchanged.
                if (result.X > 0)
                {
                    if (result.X > targetCanvas.ActualWidth * 2)
                    {
                        result.X = targetCanvas.ActualWidth * 2;
                    }
                }
                else if (result.X < 0)
                {
                    if (result.X < targetCanvas.ActualWidth * -1)
                    {
                        result.X = targetCanvas.ActualWidth * -1;
                    }
                }

                if (result.Y > 0)
                {
                    if (result.Y > targetCanvas.ActualHeight * 2)
                    {
                        result.Y = targetCanvas.ActualHeight * 2;
                    }
                }
                else if (result.Y < 0)
                {
                    if (result.Y < targetCanvas.ActualHeight * -1)
                    {
                        result.Y = targetCanvas.ActualHeight * -1;
                    }
                }

                return result;
            }

            /// <summary>
            /// Ends a point drag: it commits the preview geometry, builds the undo entry and resets
            /// the drag-time state.
            /// </summary>
            private void OnDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
            {
                GGrouping group;
                List<Object> undoData;
                AdornerLayer adornerLayer;

                // The timer is disposed and set to null, so a second completion skips this block.
                if (this.UpdateTimer != null)
                {
                    this.IsScrolling = false;
                    ((System.Threading.Timer)this.UpdateTimer).Dispose();
                    this.UpdateTimer = null;
                }

                // For groupings the event is only marked handled, and no commit, undo or cleanup
                // below takes place.
                if (this.graphicObject is GGrouping)
                {
                    e.Handled = true;
                    return;
                }

                // The walk climbs to the outermost group, which is the one resized and unlocked
                // after the edit.
                group = graphicObject.ParentGroup;
                if (group != null)
                {
                    while (group.ParentGroup != null)
                    {
                        group = group.ParentGroup;
                    }

                    group.UpdateSize();
                    group.CanChangeSizeLocation = true;
                }

                ((Graphics.Objects.AbstractGObjectWithPoints)this.graphicObject).StopPreview();
            // The point recalculation, resize and translate-offset update all run between
            // UnregisterEvents and RegisterEvents.
            graphicObject.UnregisterEvents();
                ((Graphics.Objects.AbstractGObjectWithPoints)this.graphicObject).RecalculatePoints();
                this.ApplyResize();
                ((Graphics.Objects.AbstractGObjectWithActionRotatable)this.graphicObject).UpdateTranslateOffset();

                // A polygon or polyline inside a group skips the location and size update and
                // keeps the thumb where it is.
                if (group == null || (!(this.graphicObject is Graphics.Objects.GPolygon) && !(this.graphicObject is Graphics.Objects.GPolyLine)))
                {
                    ((Graphics.Objects.AbstractGObjectWithPoints)this.graphicObject).UpdateLocationAndSize(this.newWidth, this.newHeight, true);
                    // Moves the thumb onto the committed point at PointIndex.
                    this.SetPosition(((Graphics.Objects.AbstractGObjectWithPoints)this.graphicObject).Points[this.PointIndex]);
                }

            graphicObject.RegisterEvents();

                // Undo is recorded only when the host's DataContext is a GView. The thumb entry
                // and the recorded point changes are wrapped in one compound step.
                if (ContentHost.DataContext is GView)
                {
                    ((Graphics.GView)ContentHost.DataContext).BeginCompoundDo();

                    // The undo payload order is PointIndex, PositionClone, LocationClone, then
                    // ExtraState.
                    undoData = new List<object>();
                    undoData.Add(this.PointIndex);
                    undoData.Add(this.PositionClone);
                    undoData.Add(this.LocationClone);
                    undoData.Add(this.ExtraState);

                    ((Graphics.GView)ContentHost.DataContext).CreateThumbUndoRedo(graphicObject, undoData, this);

                    this.RecordPointUndo();

                    this.CreateUndoRedo();

                    ((Graphics.GView)ContentHost.DataContext).EndCompoundDo();
                }

            // These flags are cleared whether or not an undo step was recorded.
            graphicObject.Location.Top.InUndoRedo = false;
            graphicObject.Location.Left.InUndoRedo = false;

            graphicObject.Size.Width.InUndoRedo = false;
            graphicObject.Size.Height.InUndoRedo = false;

            graphicObject.Location.DisplayTopTag.InUndoRedo = false;
            graphicObject.Location.DisplayLeftTag.InUndoRedo = false;

            graphicObject.Size.DisplayWidthTag.InUndoRedo = false;
            graphicObject.Size.DisplayHeightTag.InUndoRedo = false;

                Graphics.Controls.DynamicCanvas.CanShrink = true;
                Graphics.Controls.DynamicCanvas.AdjustScroll = true;
                // RefreshView is queued at Input priority, so it runs after this handler has
                // returned.
                base.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(this.RefreshView));

                // The adorner is removed from the canvas's adorner layer when one exists, and the
                // reference is always cleared.
                if (this.activeAdorner != null)
                {
                    adornerLayer = AdornerLayer.GetAdornerLayer((Visual)this.canvas);
                    if (adornerLayer != null)
                    {
                        adornerLayer.Remove((System.Windows.Documents.Adorner)this.activeAdorner);
                    }
                    this.activeAdorner = null;
                }

                // For lines the view's Sizing and Moving flags are reset at the end of the drag.
                if (this.graphicObject is Graphics.Objects.GLine)
                {
                    ((GView)ContentHost.DataContext).Sizing = false;

                    ((GView)ContentHost.DataContext).Moving = false;
                }
            }
        }
}
