/*
 * Translates a change notification about one of the viewer's own property-holder objects into a
 * named change for the viewer by calling SetChanging with a fixed name. Anything it does not
 * recognise is passed on to the base class.
 */
using System;
using System.ComponentModel;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Each test compares obj against a field with reference equality, because obj is typed as
        /// object. The first branch that matches wins, so at most one SetChanging call is made per
        /// notification.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // Brush and line-style properties match either the holder itself or its Expression, so
            // a change to either one reports the same property name.
            if (obj == background || obj == background.Expression)
            {
                SetChanging("MTVBackground");
            }
            else if (obj == headerForegroundBrush || obj == headerForegroundBrush.Expression)
            {
                SetChanging("MTVHeaderForeground");
            }
            else if (obj == headerBackgroundBrush || obj == headerBackgroundBrush.Expression)
            {
                SetChanging("MTVHeaderBackground");
            }
            else if (obj == lineStyle || obj == lineStyle.Expression)
            {
                SetChanging("MTVLineStyle");
            }
            else if (obj == alternatedLineStyle || obj == alternatedLineStyle.Expression)
            {
                SetChanging("MTVAlternatedLineStyle");
            }
            else if (obj == selectedLineStyle || obj == selectedLineStyle.Expression)
            {
                SetChanging("MTVSelectedLineStyle");
            }
            else if (obj == borderColorBrush || obj == borderColorBrush.Expression)
            {
                SetChanging("MTVBorderColor");
            }
            else if (obj == config)
            {
                SetChanging("MTVConfig");
            }
            else if (obj == selectedArrayIndex)
            {
                // The selected array index and the selected grid index both report the same
                // combined name, so listeners cannot tell which of the two changed.
                SetChanging("MTVSelectedGridArrayIndex");
            }
            else if (obj == selectedGridIndex)
            {
                SetChanging("MTVSelectedGridArrayIndex");
            }
            else if (obj == showGridLines)
            {
                SetChanging("MTVShowGridLines");
            }
            else if (obj == showHeader)
            {
                SetChanging("MTVShowHeader");
            }
            else if (obj == font)
            {
                SetChanging("MTVFont");
            }
            else if (obj == rowHeight)
            {
                SetChanging("MTVRowHeight");
            }
            else if (obj == spaceBetweenCells)
            {
                SetChanging("MTVSpaceBetweenCells");
            }
            else if (obj == numberOfDecimals)
            {
                // This name is the interface name rather than one with the MTV prefix, keeping the
                // decimals setting under the name shared through INumberOfDecimals.
                SetChanging("INumberOfDecimals");
            }
            else if (obj == esignConfig)
            {
                SetChanging("MTVEsign");
            }
            else
            {
                // Unmatched objects, such as properties inherited from the base object, are left
                // for the base implementation to name.
                base.ProcessPropertyChanging(obj, e);
            }
        }
    }
}
