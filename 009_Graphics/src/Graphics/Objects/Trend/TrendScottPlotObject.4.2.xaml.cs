using Editors;
using ScottPlot;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace



namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl
    {
        #region Методы

#if false // repeat of TrendScottPlotObject.5.xaml.cs
        /// <summary>
        /// Прокидывает начальные минимумы/максимумы по Y в текущие минимумы/максимумы
        /// и в границы шкалы
        /// </summary>
        public void InitMinMaxPen()
        {
            double? minValue = null;
            double? maxValue = null;

            // With scaling on, each pen keeps its own axis, so no shared range is computed and
            // axisMin and axisMax stay as they were.
            if (!IsScaleEnabled)
            {
                foreach (Pena pena in Pens)
                {
                    // The null check lets the first pen seed the range; afterwards the widest
                    // limits win, e.g. pens 0..50 and -10..20 give -10..50.
                    if (minValue == null || minValue > pena.InitialMin)
                    {
                        minValue = pena.InitialMin;
                    }

                    if (maxValue == null || maxValue < pena.InitialMax)
                    {
                        maxValue = pena.InitialMax;
                    }
                }
            }

            foreach (Pena pena in Pens)
            {
                pena.Min = pena.InitialMin;
                pena.Max = pena.InitialMax;
            }

            // With no pens, or with scaling on, the values stay null and the current axis limits
            // are kept.
            if (minValue != null)
            {
                axisMin = (double)minValue;
            }

            if (maxValue != null)
            {
                axisMax = (double)maxValue;
            }
        }
#endif

        /// <summary>
        /// Запоминает текущие значения шкал в минимумах/максимумах перьев
        /// </summary>
        private void SyncPenLimitsToAxes()
        {
            if (pens is null)
            {
                return;
            }

            if (IsScaleEnabled)
            {
                List<IAxis> yAxes = Trend.Plot.Axes.GetAxes(Edge.Left).ToList();

                int indexOfCurrentAxis;

                if (yAxis is null)
                {
                    // Left axes pair with pens by position; extra axes without a pen are skipped
                    // by the break below.
                    for (int yAxesIndex = 0; yAxesIndex < yAxes.Count; yAxesIndex++)
                    {
                        if (pens.Count <= yAxesIndex)
                        {
                            break;
                        }

                        pens[yAxesIndex].Min = yAxes[yAxesIndex].Min;
                        pens[yAxesIndex].Max = yAxes[yAxesIndex].Max;
                    }

                    return;
                }

                indexOfCurrentAxis = yAxes.IndexOf(yAxis);

                // An axis not found among the left axes, or with no matching pen, leaves every pen
                // unchanged.
                if (indexOfCurrentAxis < 0 || pens.Count <= indexOfCurrentAxis)
                {
                    return;
                }

                pens[indexOfCurrentAxis].Min = yAxis.Min;
                pens[indexOfCurrentAxis].Max = yAxis.Max;
                return;
            }

            double? min = null;
            double? max = null;

            // With scaling off all pens share one range, so the selected axis, or else the first
            // left axis, supplies it to every pen.
            if (yAxis is not null)
            {
                min = yAxis.Min;
                max = yAxis.Max;
            }
            else
            {
                List<IAxis> yAxes = Trend.Plot.Axes.GetAxes(Edge.Left).ToList();

                if (yAxes.Count > 0)
                {
                    min = yAxes[0].Min;
                    max = yAxes[0].Max;
                }
            }

            foreach (Pena pen in pens)
            {
                if (min != null)
                {
                    pen.Min = min;
                }

                if (max != null)
                {
                    pen.Max = max;
                }
            }
        }

#if false // repeat of TrendScottPlotObject.5.xaml.cs
        /// <summary>
        /// Инициализирует таймер добавления фейк-координат для сглаживания графика.
        /// Интервалы меньше 200 мс не запускают таймер
        /// </summary>
        /// <param name="interval"> Временной промежуток в миллисекундах, 
        /// через который будет добавляться фейк-метка времени</param>
        public void InitTimerAddFakePoints(int interval)
        {
            // Intervals under 200 ms leave the timer unset and ScrollStepMs unchanged.
            if (interval < 200)
            {
                return;
            }

            ScrollStepMs = interval;
            // The callback runs on a thread-pool thread, not the UI thread, first after one
            // interval and then repeatedly.
            fakePointTimer = new System.Threading.Timer(OnFakePointTimer, null,
                interval, interval);
        }

        /// <summary>
        /// Отключает таймер добавления фейк точек
        /// </summary>
        public void FinalizeTimerAddFakePoints()
        {
            if (fakePointTimer is null)
            {
                return;
            }

            // A callback already queued may still run once after Dispose.
            fakePointTimer.Dispose();
            fakePointTimer = null;
        }
#endif

        /// <summary>
        /// Сдвигает тренд по таймеру; на паузе только обновляет курсор
        /// </summary>
        /// <param name="state"> Входной объект, который никак не используется</param>
        private void OnFakePointTimer(object state)
        {
            // While paused, the chart does not scroll, but the cursor is still refreshed.
            if (isPaused)
            {
                MoveCursor(0);
                return;
            }

            ScrollTrend();
        }

        #endregion
    }
}
