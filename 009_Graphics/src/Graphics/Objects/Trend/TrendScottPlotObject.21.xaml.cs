using Kernel.Engine;
using ScottPlot.Plottables;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
#if false // repeat of TrendScottPlotObject.16.2.xaml.cs, TrendScottPlotObject.xaml.cs
        public bool IsYAxisUnlocked
        {
            get
            {
                return isToolbarEnabled;
            }
            set
            {
                // Same value returns early, so neither icon raises a change notification.
                if (isToolbarEnabled == value)
                {
                    return;
                }
                isToolbarEnabled = value;
                // The two icons always show opposite states: the forbidden icon while the axis is
                // unlocked, the lock icon while it is locked.
                YAxisLockForbiddenIconVisibility = (isToolbarEnabled ? Visibility.Visible : Visibility.Collapsed);
                YAxisLockIconVisibility = (isToolbarEnabled ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        public Visibility YAxisLockForbiddenIconVisibility
        {
            set
            {
                if (value != forbiddenIconVisibility)
                {
                    forbiddenIconVisibility = value;
                    RaisePropertyChanged("YAxisLockForbiddenIconVisibility");
                }
            }
            get
            {
                return forbiddenIconVisibility;
            }
        }

        public Visibility YAxisLockIconVisibility
        {
            set
            {
                if (value != yAxisLockIconVisibility)
                {
                    yAxisLockIconVisibility = value;
                    RaisePropertyChanged("YAxisLockIconVisibility");
                }
            }
            get
            {
                return yAxisLockIconVisibility;
            }
        }
#endif

        /// <summary>
        /// Repeat calls return at once. The flag is set even when disposing is false, but managed
        /// cleanup runs only when disposing is true.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                // Detach the chart's mouse handlers so no input reaches this instance once it is
                // torn down.
                Trend.MouseDown -= OnPlotMouseDown;
                Trend.MouseUp -= OnPlotMouseUp;
                Trend.MouseMove -= OnPlotMouseMove;
                Trend.PreviewMouseWheel -= OnChartMouseWheel;

                if (refreshTimer != null)
                {
                    refreshTimer.Stop();
                    refreshTimer = null;
                }

                if (fakePointTimer != null)
                {
                    fakePointTimer.Dispose();
                    fakePointTimer = null;
                }

                if (pens != null)
                {
                    // Each pen's callback is removed before the list is dropped; otherwise a pen
                    // still held elsewhere would keep this control reachable and keep calling into
                    // it.
                    foreach (Pena pen in pens)
                    {
                        pen.UnregisterOnPropertyChanged(OnPenPropertyChanged);
                    }
                    pens.Clear();
                    pens = null;
                }

                if (DicPenasSpc != null)
                {
                    DicPenasSpc.Clear();
                    DicPenasSpc = null;
                }

                if (exponentialConverter != null)
                {
                    exponentialConverter = null;
                }

                if (tbThickness != null)
                {
                    Binding binding = System.Windows.Data.BindingOperations.GetBinding(tbThickness, System.Windows.Controls.TextBox.TextProperty);
                    if (binding != null)
                    {
                        binding.ValidationRules.Clear();
                    }
                    System.Windows.Data.BindingOperations.ClearBinding(tbThickness, System.Windows.Controls.TextBox.TextProperty);
                    tbThickness = null;
                }

                System.Windows.Data.BindingOperations.ClearAllBindings(this);

                if (checkBoxes != null)
                {
                    foreach (CheckBox checkBox in checkBoxes)
                    {
                        if (checkBox == null)
                        {
                            continue;
                        }
                        // The handler to detach is picked by the Tag text, so these strings must
                        // match the ones used when the handlers were attached. A box with no tag
                        // or another tag is left alone.
                        if (checkBox.Tag?.ToString() == "min")
                        {
                            checkBox.PreviewMouseUp -= OnMinCheckClicked;
                        }
                        else if (checkBox.Tag?.ToString() == "max")
                        {
                            checkBox.PreviewMouseUp -= OnMaxCheckClicked;
                        }
                        else if (checkBox.Tag?.ToString() == "avg")
                        {
                            checkBox.PreviewMouseUp -= OnAverageCheckClicked;
                        }
                        else if (checkBox.Tag?.ToString() == "dev")
                        {
                            checkBox.PreviewMouseUp -= OnStdDevCheckClicked;
                        }
                    }
                    checkBoxes.Clear();
                    checkBoxes = null;
                }

                if (textBoxes != null)
                {
                    foreach (TextBox key in textBoxes)
                    {
                        if (key != null)
                        {
                            key.GotKeyboardFocus -= OnTextBoxGotKeyboardFocus;
                            key.Style = null;
                        }
                    }
                    textBoxes.Clear();
                    textBoxes = null;
                }

                if (axisLabels != null)
                {
                    axisLabels.Clear();
                    axisLabels = null;
                }

                if (oStartDataTimePicker != null)
                {
                    oStartDataTimePicker.Dispose();
                    oStartDataTimePicker = null;
                }

                if (oEndDataTimePicker != null)
                {
                    ((Xceed.Wpf.Toolkit.Primitives.UpDownBase<DateTime?>)oEndDataTimePicker).Dispose();
                    oEndDataTimePicker = null;
                }

                axisLine = null;
                cursorLine = null;
                engine = null;
                propertyComparer = null;
                yAxis = null;
            }
            disposed = true;
        }

        private bool IsInsideDataArea(Point point)
        {
            // This is the layout of the most recent frame; a pointer test made before the next
            // render uses the previous data area.
            ScottPlot.RenderDetails lastRender = Trend.Plot.LastRender;
            if (Trend.DisplayScale != 1.0)
            {
                // DataRect from the last render is in scaled pixels, while the pointer position
                // arrives in unscaled units, so it is multiplied first. With DisplayScale 1.5,
                // (100, 40) is tested as (150, 60). Point is a struct, so the caller's value is
                // unchanged.
                point.X *= Trend.DisplayScale;
                point.Y *= Trend.DisplayScale;
            }
            return lastRender.DataRect.Contains((float)point.X, (float)point.Y);
        }
    }
}
