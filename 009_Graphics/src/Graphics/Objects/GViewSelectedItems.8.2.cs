/*
 * Validation callbacks for the selected item's property editors: text input goes to the underlying
 * graphics object's expression check, and integer input must be at least 200.
 */
using System;
using System.ComponentModel;
using ConfigSuite.Internationalization;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        private bool ValidateText(GExpr context, string propertyname, string input, ref string errorMessage, bool reportErrors = true)
        {
            var graphicsItem = CommonObject as AbstractGObject;
            // When the common object is null or not an AbstractGObject, text is rejected and
            // errorMessage is left unchanged.
            if (graphicsItem == null)
                return false;
            return graphicsItem.AcceptExpression(context, propertyname, input, ref errorMessage, reportErrors);
        }

        private bool ValidateInt(ValidatedPropEditInt sender, int value, ref string message)
        {
            // For example, 200 passes, while 199 fails and returns the refresh-time limit message.
            if (value >= 200)
                return true;
            message = StringTable.Trend_RefreshTime_limit_message;
            return false;
        }
    }
}
