using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// Decides when the inline tag pickers of the property grid's configuration controls close
    /// as the keyboard focus leaves them.
    /// </summary>
    public static class RibbonInteractionHelper
    {
        /// <summary>
        /// True when the pickers should close: the mouse is not over the general tag picker and
        /// the focus did not go to the ribbon or to a popup (a picker's drop-down). When the focus
        /// went nowhere (newFocus null), the element the change came from decides, if the caller
        /// allows it (allowOriginalSourceFallback); otherwise they close.
        /// </summary>
        public static bool ShouldCloseInlinePicker(IInputElement newFocus, object originalSource, bool isMouseOverPicker, bool allowOriginalSourceFallback)
        {
            if (isMouseOverPicker)
                return false;
            DependencyObject target = newFocus as DependencyObject;
            if (target == null && allowOriginalSourceFallback)
                target = originalSource as DependencyObject;
            if (target == null)
                return true;
            return !IsInRibbonOrPopup(target);
        }

        private static bool IsInRibbonOrPopup(DependencyObject element)
        {
            if (element is Ribbon || element is Popup)
                return true;
            if (UIHelper.FindVisualAncestorByType<Ribbon>(element) != null)
                return true;
            return UIHelper.FindVisualAncestorByType<Popup>(element) != null;
        }
    }
}
