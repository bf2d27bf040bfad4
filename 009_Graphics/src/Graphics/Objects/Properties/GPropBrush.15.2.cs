/*
 * Starts a background animation on a supported element at runtime, using a flag so overlapping
 * calls are skipped and return false.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        private  async Task<bool> LoadExternalFile(FrameworkElement element)
        {
            // Skips while an earlier call is still awaiting its animation.
            if (isAnimationActive) return false;

            // Outside runtime, and for other element kinds, this returns false.
            if (Program.IsRuntime && (element is Control || element is Panel || element is Shape)) {

                isAnimationActive = true;
                try
                {
                    var res = await StartBackgroundAnimation(element);
                    return res;
                }
                finally
                {
                    // Cleared in finally so a thrown animation does not block later calls.
                    isAnimationActive = false;
                }
            }

            return false;
        }

        private enum Orientation2
        {
            Vertical = 0,
            Horizontal = 1
        }
    }
}
