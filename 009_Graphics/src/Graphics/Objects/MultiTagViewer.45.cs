using ConfigSuite.AttributeHelper;
using System;
using System.Printing;
using System.Windows.Markup;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel;
using System.Windows;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region Properties
#if false // repeat of MultiTagViewer.43.2.cs
        public override string GetAuditMessage()
        {
            // Without signature settings the audit text is an empty string, never null.
            if (esign is null)
                return "";

            return esign.GetMessage(); 
        }
#endif
        #endregion

        public override void Dispose()
        {
            try
            {
                if (numberOfDecimals != null)
                {
                    // Handlers are removed before disposal so this viewer stops reacting to
                    // changes in the decimal settings.
                    numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.Dispose();
                    // Each field is set to null after release, so a second Dispose call skips the
                    // parts already released.
                    numberOfDecimals = null;
                }
                if (background != null)
                {
                    ReleasePropBrush(background);
                    background = null;
                }
                if (borderColor != null)
                {
                    ReleasePropBrush(borderColor);
                    borderColor = null;
                }
                if (headerBackground != null)
                {
                    ReleasePropBrush(headerBackground);
                    headerBackground = null;
                }
                if (headerForeground != null)
                {
                    ReleasePropBrush(headerForeground);
                    headerForeground = null;
                }
                if (lineStyle != null)
                {
                    ReleasePropBrush(lineStyle);
                    lineStyle = null;
                }
                if (selectedLineStyle != null)
                {
                    ReleasePropBrush(selectedLineStyle);
                    selectedLineStyle = null;
                }
                if (alternatedLineStyle != null)
                {
                    ReleasePropBrush(alternatedLineStyle);
                    alternatedLineStyle = null;
                }
                if (esign != null)
                {
                    esign.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    esign.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    esign.Dispose();
                    esign = null;
                }
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                // Failures are logged only when running live; in the designer they are swallowed
                // without any trace.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.EVA_RUNTIME, ex);
            }
        }

        /// <summary>
        /// The brush must not be null. This viewer's handlers are removed from the brush and its
        /// expression before either is disposed, so neither raises change events into this viewer
        /// afterwards.
        /// </summary>
        private void ReleasePropBrush(GPropBrush brush)
        {
            brush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            brush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            if (brush.Expression != null)
            {
                brush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                brush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                brush.Expression.Dispose();
                // Clearing the expression keeps no disposed expression attached to the brush.
                brush.Expression = null;
            }
            brush.Dispose();
        }
    }
}
