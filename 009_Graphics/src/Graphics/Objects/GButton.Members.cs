using System.Threading;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// GButton members its pieces call and none declares: the pieces name the vertical text
    /// alignment and the hold timer under other names, and ask whether the button works as a momentary one.
    /// </summary>
    public partial class GButton
    {
        // Second names of GButton.23.cs's fields.
        private ref Timer refreshTimer => ref _timer;
        private ref Timer tempResource => ref _timer;

        // GButton.Generated.cs's names of GButton.23.cs's fields.
        private ref GBrowser sourceBrowser => ref srcFileBrowser;
        private ref GPropCombo contentStyle => ref contentStyleCombo;
        private ref GPropBool toggleButtonSetting => ref toggleButtonFlag;
        private ref GPropBrush foreground => ref foregroundBrush;
        private ref GPropCombo textVertcialAlign => ref textVerticalAlign;
        private ref bool isPressed => ref isKeyHeld;
        private ref bool isSuppressed => ref isHoldActive;
        private ref Timer holdTimer => ref _timer;

        /// <summary>
        /// True when the button is a momentary one with its tag and its pressed and released values set,
        /// so pressing and releasing it writes them to the tag.
        /// </summary>
        private bool IsMomentaryPressed()
        {
            return momentaryButton != null
                && momentaryButton.MomentaryButton != null && momentaryButton.MomentaryButton.Value
                && momentaryButton.Tag != null && momentaryButton.Pressed != null && momentaryButton.NotPressed != null;
        }
    }
}
