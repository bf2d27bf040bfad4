/*
 * Handles mouse-wheel zooming and scrolling, the pan button, and switching between design, script
 * and split layouts for the graphic view. In the editor, wheel handlers are attached to certain
 * object kinds, recursing through groupings. Both wheel handlers step the zoom by setting the
 * slider to the base-2 log of the zoom level plus or minus 0.025. The Show methods share
 * m_SelectedButton, resize rows of the presentation grid and recolor the three view buttons.
 */
using System;
using WPFHelpers.Controls;
using Graphics.Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite.RuntimeConfiguration;
using System.ComponentModel;
using Editors;
using System.Windows.Input;
using System.Linq.Expressions;

namespace Graphics
{
    public partial class GView : Grid, IView
    {

        /// <summary>
        /// Returns at once at runtime. MultiTagViewer, GTrend, GMatrixGrid and GAlarm components
        /// get the wheel handler directly. For a GGrouping each child is visited recursively, so
        /// nested groups are covered. Other objects get no handler.
        /// </summary>
        private void RegisterObjectPreviewMouseWheelEvent(IGraphicObject oObject)
        {
            if (Program.IsRuntime)
                return;

            if (oObject is MultiTagViewer || oObject is GTrend || oObject is GMatrixGrid || oObject is GAlarm)
            {
                oObject.Component.PreviewMouseWheel += Component_PreviewMouseWheel;
                return;
            }

            if (oObject is GGrouping)
            {
                for (int i = 0; i < (oObject as GGrouping).Children.Count; i++)
                    RegisterObjectPreviewMouseWheelEvent((oObject as GGrouping).Children[i]);
            }
        }
        
        private void Component_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With Control held, the event is marked handled so the component does not also react,
            // and the view scrolls 48 units: up for a negative delta, down otherwise.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
                Point position = e.GetPosition(topCanvas);
                if (e.Delta < 0)
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset - 48);
                else
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 48);
            }

            // Runs with or without Control. Example: at zoom level 1.0 with a positive delta the
            // slider gets log2(1.025), about 0.036; with a negative delta it gets log2(0.975),
            // about -0.037.
            ZoomControler.ZoomSlider.Value = e.Delta > 0 ? (Math.Log(ZoomControler.ZoomLevel + 0.025, 2)) : (Math.Log(ZoomControler.ZoomLevel - 0.025, 2));
        }
        
        private void topCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Control the current vertical offset is saved in VOffset. With Control the
            // event is marked handled and the horizontal offset is saved in HOffset instead.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                VOffset = scroll.VerticalOffset;
            }
            else
            {
                e.Handled = true;
                Point position = e.GetPosition(topCanvas);
                HOffset = scroll.HorizontalOffset;
            }
            ZoomControler.ZoomSlider.Value = e.Delta > 0 ? (Math.Log(ZoomControler.ZoomLevel + 0.025, 2)) : (Math.Log(ZoomControler.ZoomLevel - 0.025, 2));
        }

        /// <summary>
        /// Moves between normal, pre-pan and panning through m_bPrePan and m_bPanning. Only the
        /// checked case starts anything; unchecking either ends an active pan through EndPan or
        /// just leaves pre-pan.
        /// </summary>
        private void PanMode_Click(object sender, RoutedEventArgs e)
        {
            if (PanMode.IsChecked == true)      //(1)Normal => press "panning button" => PrePanning
            {
                m_bPrePan = true;
                topCanvas.Cursor = Cursors.ScrollAll;
            }
            else if (m_bPanning)                //(3)Panning => press => 
                EndPan();
            else                                //(2)PrePanning => press =>
            {
                m_bPrePan = false;
                topCanvas.Cursor = null;
            }
        }

        private void HorizontalScrollBarIsChanged(object sender, EventArgs e)
        {
            // The pan button is usable only while the horizontal scroll bar is computed visible.
            // Hidden keeps its layout space, unlike Collapsed.
            if (scroll.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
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
            // Mirrors the horizontal handler but tests only the vertical bar, so the button
            // follows whichever handler ran last.
            if (scroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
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

        #region Change view manegement 

        /// <summary>
        /// Design mode is known only from which button ShowDesign, ShowScript or ShowSplit last
        /// stored.
        /// </summary>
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
            button.Background = k_ButtonUnselectedBackground;
            button.Foreground = k_ButtonUnselectedForeground;
        }

        /// <summary>
        /// Hover pairs the selected background with the unselected foreground, so it differs from
        /// both other states.
        /// </summary>
        private void Button_SetHoverColor(Button button)
        {
            button.Background = k_ButtonSelectedBackground;
            button.Foreground = k_ButtonUnselectedForeground;
        }

        /// <summary>
        /// Does nothing until the control is initialized. It collapses the script row and row 1,
        /// and the canvas row takes the height of this grid's first row.
        /// </summary>
        private void ShowDesign()
        {
            if (IsInitialized)
            {

                Button_SetUnselectedColor(scriptButton);
                Button_SetUnselectedColor(splitButton);

                m_SelectedButton = designButton;

                presentation.RowDefinitions[RowScript].Height = new GridLength(0);
                presentation.RowDefinitions[RowCanvas].Height = RowDefinitions[0].Height;

                presentation.RowDefinitions[1].Height = new GridLength(0);
                presentation.RowDefinitions[RowCanvas].Height = RowDefinitions[0].Height;

                borderZoom.Visibility = Visibility.Visible;

                // Skipping a hovered button keeps its hover color from being overwritten.
                if (!designButton.IsMouseOver)
                    Button_SetSelectedColor(designButton);

                topCanvas.Focus();
            }
        }

        private void ShowScript()
        {
            if (IsInitialized)
            {
                Button_SetUnselectedColor(splitButton);
                Button_SetUnselectedColor(designButton);
                

                m_SelectedButton = scriptButton;

                // The canvas row collapses and the script row takes the first row's height. The
                // zoom border is hidden because no canvas is shown.
                presentation.RowDefinitions[RowCanvas].Height = new GridLength(0);
                presentation.RowDefinitions[RowScript].Height = RowDefinitions[0].Height;

                borderZoom.Visibility = Visibility.Hidden;

                if (!scriptButton.IsMouseOver)
                    Button_SetSelectedColor(scriptButton);

                ScriptView.InitializeViewScriptFocused(this, false);
                // The editor gets the document's logical objects and the selected object only when
                // exactly one is selected; with none or several it gets null.
                ScriptView.InitializeEditor(Document.getLogicalObjects(), (m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] : null), false);
                // Any selection focuses the selected-object text area; otherwise the view's own
                // text area is focused.
                if (m_oSelectedObjects.Count > 0)
                    ScriptView.InitializeFocusedTextArea();
                else
                    ScriptView.InitializeGViewFocusedTextArea();
            }
        }

        private void ShowSplit()
        {
            if (IsInitialized)
            {
                Button_SetUnselectedColor(designButton);
                Button_SetUnselectedColor(scriptButton);

                m_SelectedButton = splitButton;

                // Both rows take the first row's height, and row 1 gets a fixed 25 units instead
                // of the zero used in design mode.
                presentation.RowDefinitions[RowScript].Height = RowDefinitions[0].Height;
                presentation.RowDefinitions[RowCanvas].Height = RowDefinitions[0].Height;
                presentation.RowDefinitions[1].Height = new GridLength(25);

                borderZoom.Visibility = Visibility.Visible;

                if (!splitButton.IsMouseOver)
                    Button_SetSelectedColor(splitButton);

                ScriptView.InitializeViewScriptFocused(this, false);
                ScriptView.InitializeEditor(Document.getLogicalObjects(), (m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] : null), false);
                if (m_oSelectedObjects.Count > 0)
                    ScriptView.InitializeFocusedTextArea();
                else
                    ScriptView.InitializeGViewFocusedTextArea();

                // Focus returns to the canvas after the script editor is set up, so the design
                // surface ends up focused.
                topCanvas.Focus();
            }
        }

        #endregion

    }
}
