/*
 * Keeps one shared PropertyPanel, returned by Default, and a static timestamp that
 * updateTargetEvent resets to the current local time.
 */
using System;

namespace ConfigSuite.Configuration.Environment
{
    public class PropertyPanel
    {
        private static DateTime _targetRefreshDateTime = DateTime.Now;

        /// <summary>
        /// One second: the arguments are hours, minutes, seconds.
        /// </summary>
        private static TimeSpan _ItemRefreshTimeOut = new TimeSpan(0, 0, 1);

        /// <summary>
        /// The public constructor still allows instances other than Default.
        /// </summary>
        private static PropertyPanel instance = new PropertyPanel();

        public static PropertyPanel Default
        {
            get
            {
                return instance;
            }
        }

        public void OnConfirmButtonsChange()
        {
        }

        public static void updateTargetEvent()
        {
            _targetRefreshDateTime = DateTime.Now;
        }

        public PropertyPanel()
        {
        }
    }
}
