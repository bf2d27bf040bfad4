using System.Threading;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// GButton members its pieces call and none declares (issue 24): the pieces name the vertical text
    /// alignment and the hold timer under other names, and ask whether the button works as a momentary one.
    /// </summary>
    public partial class GButton
    {
        // Second names of fields of GButton.23.cs and GButton.Generated.cs.
        private ref GPropCombo MxYx4RSESP => ref textVerticalAlign;
        private ref Timer TmpU4wMQRR => ref holdTimer;
        private ref Timer refreshTimer => ref holdTimer;
        private ref Timer tempResource => ref holdTimer;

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
