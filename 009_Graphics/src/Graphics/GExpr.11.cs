using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.XPath;
using static Kernel.Engine.EngineInfo;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, Graphics.Objects.Properties.IGraphicProperty, Kernel.Helpers.ICommonProperty, IDataErrorInfo, IDisposable, Kernel.Tag.IEventHandler
    {
        /// <summary> Logical factory
        /// </summary>
        protected static Kernel.Logic.LogicalFactory _fact = new Kernel.Logic.LogicalFactory();
        /// <summary>
        /// Default constructor
        /// </summary>
        public GExpr()
        {
            _expr = "";
            _isLoading = true;
            errorMessage = "";
            allowEdit = true;
            isEnabled = true;
            acceptStringConstants = true;
            acceptNumericConstants = true;
            propertyName = "";
            isCommonPropertyEqual = true;
            refreshEnabled = true;
            addressesITag = true;
            // Both maps start empty and are never null after construction.
            subscriptionCounts = new Dictionary<Kernel.Tag.ITagProperty, int>();
            propertyEvents = new Dictionary<Kernel.Tag.ITagProperty, Kernel.Tag.IEvent>();
        }
#if false // repeat of GExpr_117.cs
        /// <summary>
        /// Updates language dictionary with expression text
        /// </summary>
        public virtual void UpdateLanguageDictionary()
        {
            if (!LanguageHelper.IsLanguageEnabled)
                return;
            if (string.IsNullOrEmpty(Expr))
                return;
            // Only plain expressions are recorded; any '@' or '#' keeps the text out of the
            // dictionary.
            if (Expr.Contains('@') || Expr.Contains('#'))
                return;
            LanguageHelper.UpdateLanguageDictionary(Expr);
        }
#endif
        /// <summary>
        /// Default dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Once the flag below is set, every later call returns here, so the release steps run
            // at most once.
            if (this.compilerCreated)
                return;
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
                    LogicalUnit oLogicalUnit = _lexpr as LogicalUnit;
                    if (oLogicalUnit != null)
                    {
                        // A new delegate over the same method and the same instance compares equal
                        // to the one registered earlier, so it can be used to unregister.
                        oLogicalUnit.UnregisterScreenTagExprCall(new LogicalUnit.ScreenTagExprCallHandler(this.GetScreenTagEnumerators));
                        oLogicalUnit.UnregisterIsScreenTagExprCall(new LogicalUnit.IsScreenTagExprCallHandler(this.MatchesScreenTag));
                    }
                    // Callbacks into this object are removed before the expression is disposed and
                    // its reference dropped.
                    _lexpr.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    _lexpr.Dispose();
                    _lexpr = null;
                }
                _id = null;
                _expr = null;
                _container = null;
            }
            // Set also when disposing is false, so a later Dispose(true) releases nothing.
            this.compilerCreated = true;
        }
#if false // repeat of GExpr_117.cs
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endif
        /// <summary>
        /// Subscribes to tag property with given ID
        /// </summary>
        private void ProcessTag(string ID)
        {
            // When no property is found for the ID, nothing is subscribed and no error is raised.
            ITagProperty oScreenTagProperty = ViewerTagManager.GetTagProperty(ID, 4, true);
            if (oScreenTagProperty is null)
                return;
            SubscribeTagProperty(oScreenTagProperty);
        }
    }
}
