/*
 * Exposes the grid view's pasting state as a read-write property tagged with
 * HidePropertyAttribute.
 */
using Editors;
using System.Windows.Controls;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        [HidePropertyAttribute]

        public bool IsPasting
        {
            // Reads and writes the pasting field directly, with no checks or change notification.
            get => pasting;
            set => pasting = value;
        }
    }
}
