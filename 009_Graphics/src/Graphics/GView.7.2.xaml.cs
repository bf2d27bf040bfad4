using Editors;
using Graphics.Controls;
using Graphics.DockableWindows;
using Graphics.Objects;
using Graphics.Objects.Properties;
using ICSharpCode.AvalonEdit.Editing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Graphics
{
	/// <summary>
	/// Interazione per GView.xaml
	/// </summary>
	public partial class GView : System.Windows.Controls.Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
	{
#if false // repeat of GView.5.xaml.cs
		public bool ChangeFocusToCombobox { get { return changeFocusToCB; } set { changeFocusToCB = value; } }
#endif



		#region Mouse
#if false // repeat of GView.5.xaml.cs
		public void SelectControl_Finalize()
		{
			m_oGOCreateTool.Finalize(false, null);
			if (ribbonRefresher != null)
			{
				ribbonRefresher();
			}
		}
#endif

		#region Mouse Events: Selection, Moving, Sizing, Rotating, Creating. New
#if false // repeat of GView.5.xaml.cs
		/// <summary>
		/// Handles a left press on the canvas; the checks run in priority order, so an active pan,
		/// a pan start or a logic error stops the press before any hit test or selection.
		/// </summary>
		private void topCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				m_oOutsideSelectedObject = null;

				// Recorded before the early returns so a move starting from this press always has
				// its origin, even if panning later consumes the event.
				startmovepoint = e.GetPosition(topCanvas);

				// PAN
				if (m_bPanning)
				{
					EndPan();
					e.Handled = true;
					return;
				}

				// Panning starts only when a scroll bar is visible; with nothing to scroll the
				// press falls through to normal selection.
				if (this.m_bPrePan && (scroll.ComputedHorizontalScrollBarVisibility == Visibility.Visible
					|| scroll.ComputedVerticalScrollBarVisibility == Visibility.Visible))
				{
					PanInitialSettings(e.GetPosition(topCanvas), e.GetPosition(scroll)); // PAN
					e.Handled = true;
					return;
				}

				if (logicErrorHandler != null && logicErrorHandler())
				{
					e.Handled = true;
					return;
				}

				Point point = Mouse.GetPosition((IInputElement)sender);

				Create_object(e);

				_clickedMarker = -1;

				FrameworkElement fe = HitTest(point);

				GraphicsDock dock;
				if (this.Parent is Grid)
					dock = ((Grid)(this.Parent)).Parent as GraphicsDock;
				else
					dock = this.Parent as GraphicsDock;

				if (dock != null)
				{
					dock.Activate();

					if (dock.Manager.ActiveContent != dock)
					{
						dock.Manager.SelectDocument(dock);
					}
				}

				Focus();

				// Imposta il framework down/move up
				FrameworkDownUp = fe;

				DownHitPoint = point;

				var o = this.GraphicObjectFromFrameworkElement(fe);

				// The selection rectangle is skipped while drawing polygons, polylines and lines,
				// because each click of those tools adds a vertex.
				if (!m_oGOCreateTool.IsCreatingAnObject() && m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon
					&& m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine && m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
				{
					drawSelectionRect(point);     // Disegna il rettangolo di selezione
				}

				// The view element itself is never selected or moved; a press on the empty canvas
				// only gets the selection rectangle.
				if (o != null && !(o is GViewElement))
				{
					// The flag is cleared around MakeSelection so that selecting with the mouse
					// does not move focus to the combobox.
					ChangeFocusToCombobox = false;

					this.MakeSelection(o);

					ChangeFocusToCombobox = true;

					m_bMoving = true;
					Graphics.Controls.DynamicCanvas.CanShrink = false;
					Graphics.Controls.DynamicCanvas.IsMoving = true;

					// When a script text area holds focus, focus is moved to the scroll viewer and
					// the press ends here, so no double-click script is opened.
					if (Keyboard.FocusedElement is TextArea)
					{
						Keyboard.Focus(scroll);
						e.Handled = true;
						return;
					}

					// Double Click su oggetto
					if (e.ClickCount == 2)
					{
						if (ScriptView.CurrentSelection is Graphics.Objects.AbstractGObjectWithoutAction)
						{
							return;
						}

						if (ScriptView.CurrentSelection is Graphics.Objects.AbstractObjectWithItems)
						{
							return;
						}

						ShowScript();
						m_bMouseCapturing = false;
						e.Handled = true;
						return;
					}
				}

				// Sizes and locations are cloned so a later move or resize can be measured
				// against, or restored to, the values at press time; both lists stay index-aligned
				// with m_oSelectedObjects.
				m_oOriginalSize.Clear();
				m_oOriginalLocation.Clear();

				if (m_oSelectedObjects.Count > 1)
				{
					_mouseInitialPoint = new Dictionary<IGraphicObject, Point>();
					m_bSizing = false;

					foreach (Graphics.Objects.IGraphicObject gbj in this.m_oSelectedObjects)
					{
						Graphics.Objects.Properties.GSize pSize = gbj.Size.Clone() as Graphics.Objects.Properties.GSize;
						m_oOriginalSize.Add(pSize);

						Graphics.Objects.Properties.GLocation pLoc = gbj.Location.Clone() as Graphics.Objects.Properties.GLocation;
						m_oOriginalLocation.Add(pLoc);

						_mouseInitialPoint.Add(gbj, Mouse.GetPosition(gbj.Component));
					}
				}
				else if (m_oSelectedObjects.Count == 1)
				{
					_mouseInitialPoint = new Dictionary<IGraphicObject, Point>();

					Graphics.Objects.Properties.GSize pSize = m_oSelectedObjects[0].Size.Clone() as Graphics.Objects.Properties.GSize;
					m_oOriginalSize.Add(pSize);

					Graphics.Objects.Properties.GLocation pLoc = m_oSelectedObjects[0].Location.Clone() as Graphics.Objects.Properties.GLocation;
					m_oOriginalLocation.Add(pLoc);

					_mouseInitialPoint.Add(m_oSelectedObjects[0], Mouse.GetPosition(m_oSelectedObjects[0].Component));
				}

				// The flag is set only for the CaptureMouse call, so handlers that run during
				// capture can tell it apart from a lost capture.
				if (m_bSizing || m_bMoving || m_bPanning || m_bRotating)
				{
					m_bMouseCapturing = true;
					topCanvas.CaptureMouse();
					m_bMouseCapturing = false;
				}

				e.Handled = true;
			}
			catch (Exception ex)
			{
				this.SelectControl_Finalize();
			}
		}
#endif

		/// <summary>
		/// Seleziona l'oggetto per la modifica. Oggetti Mutipli.
		/// </summary>
		/// <param name="oGraphicObject"></param>
		private void MakeSelection(IGraphicObject oGraphicObject)
		{
			int count;
			if (oGraphicObject != null)
			{
				// Only a lone Ctrl or Shift adds to the selection; Ctrl+Shift together replaces
				// it. Clicking an object already selected keeps the current selection, so a group
				// can be dragged.
				if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)
				{
					if (m_oSelectedObjects.IndexOf(oGraphicObject) < 0)
					{
						AddObjectToSelection(oGraphicObject, false);
						this.m_oSelectedOnMouseDown = oGraphicObject;
					}
				}
				else if (m_oSelectedObjects.IndexOf(oGraphicObject) < 0)
				{
					this.HideMarkers();

					this.SetSelectedObject(oGraphicObject);
					oGraphicObject.SetStrokeMarker(Brushes.Black);
				}

				mouseOffset = Mouse.GetPosition(this.offsetPanel);

				// Stores the clicked object's index in the selection, which stays -1 if the object
				// was not added.
				count = m_oSelectedObjects.IndexOf(oGraphicObject);
				this.mouseRelativeTo = count;
			}
		}

		#endregion

		#endregion


	}
}
