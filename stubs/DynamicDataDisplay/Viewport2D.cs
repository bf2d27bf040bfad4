// Stands in for DynamicDataDisplay (the vendor's fork): the visible part of a trend plotter, a time window
// (its end and length) and the way pens share the vertical scale.
using System;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Viewport2D
    {
        private DateTime endDate = DateTime.Now;
        private TimeSpan duration = TimeSpan.FromMinutes(1);
        private bool showMultipleScales;

        /// <summary>
        /// True while the window stays where it is instead of following the present.
        /// </summary>
        public bool IsPaused { get; set; }

        /// <summary>
        /// True once the window was placed by a date of the settings, not by the present.
        /// </summary>
        public bool AxisChanged { get; set; }

        /// <summary>
        /// True while the user moves the window or the scales with the mouse.
        /// </summary>
        public bool IsChangingScale { get; set; }

        /// <summary>
        /// The length the window returns to when the trend is reset.
        /// </summary>
        public TimeSpan InitialDuration { get; set; }

        public TimeSpan Duration
        {
            get { return duration; }
            set
            {
                if (value <= TimeSpan.Zero || value == duration)
                    return;
                duration = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Each pen with its own vertical scale, or all pens on one.
        /// </summary>
        public bool ShowMultipleScales
        {
            get { return showMultipleScales; }
            set
            {
                if (value == showMultipleScales)
                    return;
                showMultipleScales = value;
                OnChanged();
            }
        }

        internal DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (value == endDate)
                    return;
                endDate = value;
                OnChanged();
            }
        }

        internal DateTime InitialDate
        {
            get { return endDate - duration; }
        }

        /// <summary>
        /// Raised when the window or the scales change.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// Draws the scales again (after pens changed their ranges).
        /// </summary>
        public void UpdateMultipleScales()
        {
            OnChanged();
        }

        /// <summary>
        /// The window's start and end on the time axis (seconds since DateTime.MinValue).
        /// </summary>
        internal double Left => TimeSpan.FromTicks(InitialDate.Ticks).TotalSeconds;

        internal double Right => TimeSpan.FromTicks(endDate.Ticks).TotalSeconds;

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
