/*
 * Starts an animated background for a WPF element, one start at a time: onInitialized returns
 * false while a start is already pending, outside runtime, or for elements other than Control,
 * Panel or Shape; otherwise it awaits CreateAnimatedBackground and returns its result.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CS1591  // Missing Comments

using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel;
using Kernel.Helpers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Graphics.Objects.Properties {
    public partial class GPropBrush : AbstractPropertyContainer, IGraphicProperty, System.ICloneable, System.IComparable {
        enum Orientation2 {
            Vertical = 0,
            Horizontal
        }

        private async Task<bool> onInitialized(FrameworkElement element) {
            if (isBackgroundAnimated) {
                return false;
            }
            if (!Program.IsRuntime) {
                return false;
            }
            if (element is Control || element is Panel || element is Shape) {
                // The flag blocks re-entry while the await is pending, and the finally clears it
                // even when CreateAnimatedBackground throws, so later calls can start again.
                isBackgroundAnimated = true;
                try {
                    var ret = await CreateAnimatedBackground(element);
                    return ret;
                } finally {
                    isBackgroundAnimated = false;
                }
            }
            return false;
        }
    }

}
