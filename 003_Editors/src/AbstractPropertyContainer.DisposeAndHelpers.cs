/*
 * Provides disposal, a dispatcher hook, error logging and decimal-separator normalization for the
 * property container. Dispose(bool) runs its cleanup once, guarded by _disposed. When disposing is
 * true, it detaches the change-event handlers and disposes and releases the help indexes, logical
 * units and logical expressions. The constructor marks resources as initialized, and
 * DispatcherObject returns null here unless a subclass overrides it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

using Kernel;
using Kernel.Helpers;
using Kernel.Logic;

using WPFHelpers.Guide;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using WPFHelpers;

namespace Editors
{
    public partial class AbstractPropertyContainer : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IGuide
    {
        #region IDisposable Support

        //Destruct and free all child objects
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, and _disposed is set even when disposing is false, so a
            // later call with true skips the managed cleanup.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Nulling the handler fields drops every subscriber, so the container stops
                    // referencing them.
                    _propertyChanged = null;
                    _propertyChanging = null;

                    if (_helpIndexes != null)
                    {
                        foreach (var obj in _helpIndexes)
                        {
                            // Only entries that implement IDisposable are disposed; the others are
                            // just dropped when the list is cleared.
                            if (obj is IDisposable d)
                                d.Dispose();
                        }

                        _helpIndexes.Clear();
                        _helpIndexes = null;
                    }

                    // Destruct the logicalunits
                    if (_logicalUnits != null)
                    {
                        for (int i = 0; i < _logicalUnits.Count; i++)
                        {
                            // Each unit is disposed and its slot nulled before Clear, so the list
                            // keeps no reference to a disposed unit.
                            _logicalUnits[i].Dispose();
                            _logicalUnits[i] = null;
                        }
                        _logicalUnits.Clear();
                        _logicalUnits = null;
                    }

                    // Destruct the logicalexprs
                    if (_logicalExprs != null)
                    {
                        for (int i = 0; i < _logicalExprs.Count; i++)
                        {
                            _logicalExprs[i].Dispose();
                            _logicalExprs[i] = null;
                        }

                        _logicalExprs.Clear();
                        _logicalExprs = null;
                    }
                }
                _disposed = true;
            }
        }

        #endregion

        #region IDispatcher implementation

        /// <summary>
        /// In case there are no resources, do not try to access the dispatcher
        /// </summary>
        [Browsable(false)]
        public virtual Dispatcher DispatcherObject { get { return null; } }

        #endregion

        #region Logging and exception-handling functions

        public static void GenerateLogMessageOnSaveHTML(Exception e, IDocument document)
        {
            string message = string.Format(StringTable.ErrorHTMLProcess, e.Message);
            // When document is null, the name falls back to an empty string and the path to null.
            MessageData messageData = new MessageData(message, document != null ? document.Name : "", null, document?.Path);
            messageData.m_sExceptionMessage = e.Message;
            messageData.m_sExceptionStackTrace = e.StackTrace;
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, messageData);
        }

        #endregion

        #region Conversion functions

        protected string FixStringFloatDecimal(string sValue)
        {
            // The separator is rewritten to the current culture's, e.g. "1,5" becomes "1.5" under
            // a "." culture and "1.5" becomes "1,5" under a "," culture. Every occurrence is
            // replaced, so "1,234.5" becomes "1.234.5". Cultures using any other separator get the
            // string back unchanged.
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (sValue.Contains(","))
                {
                    sValue = sValue.Replace(",", ".");
                }
            }
            else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," && sValue.Contains("."))
            {
                sValue = sValue.Replace(".", ",");
            }
            return sValue;
        }

        #endregion

        #region Constructor and Destructor

        public AbstractPropertyContainer()
        {
            _resourcesInitialized = true;
        }

        #endregion

    }
}
