/*
 * Resets pen ranges and the shared axis limits from each pen's initial range. It also runs a
 * repeating timer that either moves the cursor (when paused) or updates the traces, and copies the
 * current axis limits back into the pens. State is shared through fields: pens, isMultiScale,
 * yAxis, isPaused, limitBottom/limitTop and fakePointTimer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using ScottPlot;
using ScottPlot.WPF;

namespace Graphics.Objects.Trend
{
    /// <summary>
    ///     Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Сброс минимумов и максимумов пенов к начальным значениям
        /// и расчёт границ оси по начальным значениям пенов
        /// </summary>
        public void InitMinMaxPen()
        {
            // min and max stay null in multi-scale mode or with no pens, so limitBottom and
            // limitTop keep their previous values. For example, pens with initial ranges -5..10
            // and 0..50 give limits -5 and 50.
            double? min = null;
            double? max = null;

            if (!isMultiScale)
            {
                foreach (Pena pena in Pens)
                {
                    if (!min.HasValue || min.Value > pena.InitialMin)
                    {
                        min = pena.InitialMin;
                    }

                    if (!max.HasValue || max.Value < pena.InitialMax)
                    {
                        max = pena.InitialMax;
                    }
                }
            }

            // Every pen is reset to its own initial range in both scale modes; only the shared
            // axis limits depend on isMultiScale.
            foreach (Pena pena in Pens)
            {
                pena.Min = pena.InitialMin;
                pena.Max = pena.InitialMax;
            }

            if (min.HasValue)
            {
                limitBottom = min.Value;
            }

            if (max.HasValue)
            {
                limitTop = max.Value;
            }
        }

        /// <summary>
        /// Запуск таймера для добавления точек для предотвращения автовыключения графиков,
        /// при долгом отсутствии новых данных для отображения на графике
        /// </summary>
        /// <param name="interval">интервал в мс</param>
        public void InitTimerAddFakePoints(int interval)
        {
            // Intervals under 200 ms still drive the timer but leave ScrollStepMs unchanged.
            if (interval >= 200)
            {
                ScrollStepMs = interval;
            }
            // The timer first fires after one interval and then repeats every interval, calling
            // OnFakePointTimerTick on a thread-pool thread; FinalizeTimerAddFakePoints stops it.
            fakePointTimer = new Timer(OnFakePointTimerTick, null, interval, interval);
        }
        public void FinalizeTimerAddFakePoints()
        {
            if (fakePointTimer != null)
            {
                fakePointTimer.Dispose();
                // Clearing the field makes a second call a no-op.
                fakePointTimer = null;
            }
        }
        private void OnFakePointTimerTick(object state)
        {
            // While paused, MoveCursor(0.0) runs instead of UpdateTraces on every tick.
            if (isPaused)
            {
                MoveCursor(0.0);
            }
            else
            {
                UpdateTraces();
            }
        }

        private void ApplyAxisLimitsToPens()
        {
            if (pens == null)
            {
                return;
            }

            if (isMultiScale)
            {
                // Left-edge axes are matched to pens by position: axis i supplies pen i's range,
                // and surplus axes or pens are skipped.
                List<IAxis> list = Trend.Plot.Axes.GetAxes(ScottPlot.Edge.Left).ToList();

                // With a yAxis set, only the pen at that axis's index is updated. If yAxis is not
                // a left axis, nothing changes.
                if (yAxis != null)
                {
                    int index = list.IndexOf(yAxis);
                    if (index >= 0 && pens.Count > index)
                    {
                        pens[index].Min = yAxis.Min;
                        pens[index].Max = yAxis.Max;
                    }
                    return;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    if (pens.Count > i)
                    {
                        pens[i].Min = list[i].Min;
                        pens[i].Max = list[i].Max;
                    }
                }
                return;
            }

            // In single-scale mode one range, taken from yAxis or else from the first left axis,
            // is copied to all pens. With neither present, the pens keep their values.
            double? a = default;
            double? b = default;
            if (yAxis != null)
            {
                a = yAxis.Min;
                b = yAxis.Max;
            }
            else
            {
                List<IAxis> list = Trend.Plot.Axes.GetAxes(ScottPlot.Edge.Left).ToList();
                if (list.Count > 0)
                {
                    a = list[0].Min;
                    b = list[0].Max;
                }
            }

            foreach (Pena pen in pens)
            {
                if (a.HasValue)
                {
                    pen.Min = a;
                }

                if (b.HasValue)
                {
                    pen.Max = b;
                }
            }
        }
    }
}
