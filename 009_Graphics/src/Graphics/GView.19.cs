/*
 * Handles the view's mouse-wheel scrolling and zooming, the pan-mode toggle, and switching between
 * design, script and split layouts. Wheel handlers either scroll (Ctrl held) or step the shared
 * ZoomControler slider. The pan button's state follows scrollbar visibility, and
 * m_bPrePan/m_bPanning carry pan state between the toggle and EndPan. The layout methods resize
 * rows of the presentation grid, prepare ScriptView from m_oSelectedObjects, and record the active
 * button in m_SelectedButton, which IsDesignChecked and the hover colouring read.
 */
using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Controls;

namespace Graphics
{
    /// <summary>
    /// Logique d'interaction pour GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Attaches the wheel handler to the components of matrix grids, alarms, trends and
        /// multi-tag viewers, recursing into groupings so nested objects of those types are reached
        /// too. Other object types get no handler.
        /// </summary>
        private void RegisterObjectPreviewMouseWheelEvent(IGraphicObject oObject)
        {
            if (oObject is GMatrixGrid || oObject is GAlarm || oObject is GTrend || oObject is MultiTagViewer)
            {
                ( (UIElement)oObject.Component).PreviewMouseWheel += new MouseWheelEventHandler(this.Component_PreviewMouseWheel);
            }
            else if (oObject is GGrouping)
            {
                for (int i = 0; i < ((GGrouping)oObject).Children.Count; i++)
                {
                    RegisterObjectPreviewMouseWheelEvent(((GGrouping)oObject).Children[i]);
                }
            }
        }

        private void Component_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With left Ctrl down the wheel scrolls instead of zooming, and the event is marked
            // handled so it goes no further.
            if (Key.LeftCtrl.IsDown())
            {
                e.Handled = true;
                Point canvasPoint = e.GetPosition(this.topCanvas);
                // Delta is divided by 120 per notch with integer truncation. For example, Delta
                // -240 gives -2, so the offset drops by two anchor heights (scrolling up), while a
                // partial Delta of 60 gives 0 and no scroll.
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + GraphicObject.AnchorSize.Height * (int)(e.Delta / 120));
            }
            else
            {
                double zoomLevel = ZoomControler.ZoomLevel;
                // The slider works on a log2 scale. For example, at zoom 1.0 a wheel-up sets it to
                // log2(1.025) ≈ 0.0356, and a wheel-down sets it to log2(0.975).
                ZoomControler.ZoomSlider.Value = (e.Delta > 0) ? Math.Log(zoomLevel + 0.025, 2) : Math.Log(zoomLevel - 0.025, 2);
            }
        }

        /// <summary>
        /// Same zoom step as the component handler, but with Ctrl held it only stores the current
        /// scroll offsets in VOffset/HOffset rather than scrolling.
        /// </summary>
        private void topCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Key.LeftCtrl.IsDown())
            {
                e.Handled = true;
                Point canvasPoint = e.GetPosition(this.topCanvas);
                VOffset = scroll.VerticalOffset;
                HOffset = scroll.HorizontalOffset;
            }
            else
            {
                double zoomLevel = ZoomControler.ZoomLevel;
                ZoomControler.ZoomSlider.Value = (e.Delta > 0) ? Math.Log(zoomLevel + 0.025, 2) : Math.Log(zoomLevel - 0.025, 2);
            }
        }

        private void PanMode_Click(object sender, RoutedEventArgs e)
        {
            // Checking the button only arms panning through m_bPrePan. Unchecking it mid-pan
            // resets the cursor and ends the pan through EndPan.
            if (PanMode.IsChecked == true)
            {
                topCanvas.Cursor = Cursors.ScrollAll;
                m_bPrePan = true;
            }
            else if (m_bPanning)
            {
                topCanvas.Cursor = null;
                EndPan();
            }
            else
            {
                m_bPrePan = false;
            }
        }

        private void HorizontalScrollBarIsChanged(object sender, EventArgs e)
        {
            // This handler and the vertical one write the same button state, so the most recent
            // scrollbar change decides whether pan mode is offered.
            if ((scroll.ComputedHorizontalScrollBarVisibility == Visibility.Visible))
            {
                PanMode.IsEnabled = true;
                PanMode.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                PanMode.IsEnabled = false;
                PanMode.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void VerticalScrollBarIsChanged(object sender, EventArgs e)
        {
            if ((scroll.ComputedVerticalScrollBarVisibility == Visibility.Visible))
            {
                PanMode.IsEnabled = true;
                PanMode.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                PanMode.IsEnabled = false;
                PanMode.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public bool IsDesignChecked()
        {
            return m_SelectedButton == designButton;
        }

        private void Button_SetSelectedColor(Button button)
        {
            button.Background = k_ButtonSelectedBackground;
            button.Foreground = k_ButtonSelectedForeground;
        }

        private void Button_SetUnselectedColor(Button button)
        {
            button.Foreground = k_ButtonUnselectedForeground;
            button.Background = k_ButtonUnselectedBackground;
        }

        private void Button_SetHoverColor(Button button)
        {
            // The selected button keeps its selected colours. Others get only their foreground set
            // to the selected background brush on hover.
            if(m_SelectedButton == button)
            {
                return;
            }
            button.Foreground = k_ButtonSelectedBackground;
        }

        private void ShowDesign()
        {
            // These row heights are set before the initialization check, so they apply even when
            // the method returns early without touching the buttons.
            presentation.RowDefinitions[RowCanvas].Height = new GridLength(25);
            presentation.RowDefinitions[RowScript].Height = new GridLength(0);
            if (IsInitialized == false)
            {
                return;
            }

            Button_SetSelectedColor(designButton);
            Button_SetUnselectedColor(scriptButton);
            Button_SetUnselectedColor(splitButton);
            // The canvas row takes this grid's first-row height only when the pointer is not over
            // the design button. Otherwise it keeps the 25 set above.
            if (!designButton.IsMouseOver)
            {
                presentation.RowDefinitions[RowCanvas].Height = base.RowDefinitions[0].Height;
            }
            m_SelectedButton = designButton;
            borderZoom.Visibility = Visibility.Visible;
            scroll.Focus();
        }

        private void ShowScript()
        {
            presentation.RowDefinitions[RowCanvas].Height = new GridLength(0);
            presentation.RowDefinitions[RowScript].Height = new GridLength(25);
            ScriptView.InitializeViewScriptFocused(this);
            // The editor receives an object only when exactly one is selected. With none or
            // several selected, it receives null.
            ScriptView.InitializeEditor(Document.getLogicalObjects(), m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] : null);
            if (m_oSelectedObjects.Count > 0)
            {
                ScriptView.InitializeFocusedTextArea();
            }

            Button_SetSelectedColor(scriptButton);
            Button_SetUnselectedColor(designButton);
            Button_SetUnselectedColor(splitButton);
            if (!scriptButton.IsMouseOver)
            {
                // With nothing selected, the canvas row is expanded rather than the script row,
                // leaving the script row at 25.
                if (m_oSelectedObjects.Count == 0)
                    presentation.RowDefinitions[RowCanvas].Height = base.RowDefinitions[0].Height;
                else
                    presentation.RowDefinitions[RowScript].Height = base.RowDefinitions[0].Height;
            }
            m_SelectedButton = scriptButton;
            // The zoom controls are hidden because the canvas is not the main area in script mode.
            borderZoom.Visibility = Visibility.Hidden;
        }

        private void ShowSplit()
        {
            // Both rows get the same height as this grid's first row, so canvas and script share
            // the space.
            presentation.RowDefinitions[RowCanvas].Height = base.RowDefinitions[0].Height;
            presentation.RowDefinitions[RowScript].Height = base.RowDefinitions[0].Height;
            ScriptView.InitializeViewScriptFocused(this);
            ScriptView.InitializeEditor(Document.getLogicalObjects(), m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] : null);
            if (m_oSelectedObjects.Count > 0)
            {
                ScriptView.InitializeFocusedTextArea();
            }
            Button_SetSelectedColor(splitButton);
            Button_SetUnselectedColor(designButton);
            Button_SetUnselectedColor(scriptButton);
            m_SelectedButton = splitButton;
            // Runs after the button state is updated, then the zoom controls are shown and the
            // scroll viewer is focused.
            ScriptView.InitializeGViewFocusedTextArea();
            borderZoom.Visibility = Visibility.Visible;
            scroll.Focus();
        }
    }
}
