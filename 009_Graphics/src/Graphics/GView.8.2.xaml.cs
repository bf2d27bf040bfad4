/*
 * Clears selection markers in the view by deselecting selected controls on the top canvas, then
 * telling each grouping in the graphics array to hide its own markers.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Editors;
using Graphics.Objects;
using Point = System.Windows.Point;
using Visibility = System.Windows.Visibility;

namespace Graphics
{
    public partial class GView
    {
        private void HideMarkers()
        {
            foreach (object oChild in topCanvas.Children)
            {
                // Children that are not Controls are skipped.
                if (oChild is Control && Selector.GetIsSelected(oChild as Control))
                    Selector.SetIsSelected(oChild as Control, false);
            }

            foreach (object oGraph in this.m_oGraphicsArray)
            {
                // Other entries in m_oGraphicsArray are left alone.
                if (oGraph is GGrouping)
                    ((GGrouping) oGraph).HideMarkers();
            }
        }
    }
}
