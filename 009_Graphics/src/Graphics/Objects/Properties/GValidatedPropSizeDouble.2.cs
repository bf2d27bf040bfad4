/*
 * Double-valued size editor that guards Dispose with a flag, so the base Dispose runs at most once
 * for each instance.
 */
using System.Windows;

using Kernel;
using Kernel.Messages;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    public class GValidatedPropSizeDouble : GValidatedPropEditDouble
    {
        bool bIsDisposed = false;
        protected override void Dispose(bool disposing)
        {
            if (!this.bIsDisposed)
            {
                base.Dispose(disposing);
                this.bIsDisposed = true;
            }

        }
    }
}
