/*
 * Double-valued location editor whose Dispose override forwards to the base class on the first
 * call only, ignoring any later calls on the same instance.
 */
using System.Windows;
using system = System;
using FormatConfigGroup;
using Kernel.Helpers;
using Kernel.Messages;
using Editors;

namespace Graphics.Objects.Properties
{
    public class GValidatedPropEditLocationDouble : GValidatedPropEditDouble
    {
        bool bIsDisposed = false;
        protected override void Dispose(bool disposing)
        {
            if (!bIsDisposed)
            {
                base.Dispose(disposing);
                bIsDisposed = true;
            }
        }
    }
}
