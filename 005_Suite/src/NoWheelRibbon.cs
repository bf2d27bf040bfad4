/*
 * Ribbon subclass that can ignore mouse-wheel input while its flag is set.
 */
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace Suite
{
    public class NoWheelRibbon : Ribbon
    {
        public bool DisableMouseWheel { get { return disableMouseWheel; } set { disableMouseWheel = value; } }
        private bool disableMouseWheel;

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Returning before the base call skips the base class's own wheel handling.
            if (DisableMouseWheel)
                return;
            base.OnPreviewMouseWheel(e);
        }
    }
}
