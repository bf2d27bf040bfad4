/*
 * Validation helpers for the selected-items view. One passes an expression check on to the common
 * object when it is an AbstractGObject. The other rejects refresh times that are too small and
 * reports a localized message through the error reference.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Editors;
using Editors.PropertyObjects;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        private bool AcceptCommonExpression(GExpr exprObj, string propName, string propCapabilityName, ref string error, bool mandatory = true)
        {
            var parentObj = CommonObject as AbstractGObject;
            if (parentObj != null)
                return parentObj.AcceptExpression(exprObj, propName, propCapabilityName, ref error, mandatory);
            // If CommonObject is null or not an AbstractGObject, the expression is rejected and
            // error is left unchanged.
            return false;
        }

        private bool ValidateRefreshTimeLimit(Editors.PropertyObjects.ValidatedPropEditInt prop, int inputVal, ref string error)
        {
            // The lower bound is inclusive: 199 fails, while 200 passes.
            if (inputVal < 200)
            {
                error = StringTable.Trend_RefreshTime_limit_message;
                return false;
            }
            return true;
        }
    }
}
