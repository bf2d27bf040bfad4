using System;
using System.Collections.Generic;
using System.ComponentModel;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
#if false // repeat of GExpr.11.cs
        protected static LogicalFactory _fact = new LogicalFactory();
#endif
        #region Dispose Pattern
#if false // repeat of GExpr.11.cs
        /// <summary>
        /// Runs once: the isDisposed flag makes repeat calls return at once, and managed members
        /// are released only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;
            if (disposing)
            {
                if (engineInfo != null)
                {
                    engineInfo.Dispose();
                    engineInfo = null;
                }
                if (s_oLogicalCompiler != null)
                {
                    s_oLogicalCompiler.Clear();
                    s_oLogicalCompiler = null;
                }
                if (_lexpr != null)
                {
                    // Only a LogicalUnit carries the screen-tag callbacks, so other expression
                    // types skip straight to the change handler removal.
                    LogicalUnit oLogicalUnit = _lexpr as LogicalUnit;
                    if (oLogicalUnit != null)
                    {
                        oLogicalUnit.UnregisterScreenTagExprCall(ParseScreenTags);
                        oLogicalUnit.UnregisterIsScreenTagExprCall(EvaluateScreenTagCondition);
                    }
                    // Handlers are removed before the expression is disposed, so it no longer
                    // calls back into this object.
                    _lexpr.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _lexpr.Dispose();
                    _lexpr = null;
                }
                _id = null;
                _expr = null;
                _container = null;
            }
            isDisposed = true;
        }
#endif
        #endregion
        #region Constructors
#if false // repeat of GExpr.11.cs
        public GExpr()
        {
            _expr = "";
            // Starts in loading state with compile, validate, evaluate and serialize all enabled
            // and an empty expression.
            _isLoading = true;
            errorMessage = "";
            canCompile = true;
            canValidate = true;
            acceptStringConstants = true;
            acceptNumericConstants = true;
            cachedExpression = "";
            canSerialize = true;
            canEvaluate = true;
            addressesTag = true;
            subscriptionCounts = new Dictionary<ITagProperty, int>();
            subscribedEvents = new Dictionary<ITagProperty, IEvent>();
        }
#endif
        #endregion
        #region Private Methods

        private void ResolveTagProperty(string sPropertyName)
        {
            // A null result means the tag was not found, and nothing is subscribed.
            ITagProperty oProperty = ViewerTagManager.GetTagProperty(sPropertyName, 4, true);
            if (oProperty == null) return;
            SubscribeTag(oProperty);
        }

        #endregion
    }
}
