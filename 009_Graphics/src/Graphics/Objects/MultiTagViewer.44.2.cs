/*
 * Releases a multi-tag viewer's property objects when the viewer is disposed. The number of
 * decimals, the three line styles, the background, the header and border brushes and the
 * e-signature configuration each have this viewer's ProcessPropertyChanged and
 * ProcessPropertyChanging handlers removed before they are disposed and their fields cleared. The
 * brush and style objects also have their Expression detached and disposed. After that the base
 * Dispose(true) runs and finalization is suppressed. Any exception ends the sequence and is logged
 * only when the program runs in runtime mode.
 */
using ConfigSuite;
using Graphics.Graph;
using Graphics.Graph.ViewModel;
using Graphics.Objects.Interfaces;
using Graphics.Objects.Properties;
using Graphics.Objects.Strategy;
using Graphics.Renderer.Drawing;
using Graphics.Renderer.Models.Business;
using Graphics.Renderer.Models.Structures;
using Graphics.Renderer.Strategy;
using HMIEnums;
using HMIEnums.Types.Attributes;
using Kernel;
using Kernel.Graph;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using static HMIEnums.Types;

namespace Graphics.Objects
{
    /// <summary>
    /// Classe que define o objeto de projeto visualizador de múltiplas tags.
    /// </summary>
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Métodos

        /// <summary>
        /// Libera da memória os objetos (tags) que estavam contidas na lista de tags monitoradas. 
        /// </summary>
        public override void Dispose()
        {
            // One try covers every step, so an exception from any release skips all later fields,
            // Dispose(true) and GC.SuppressFinalize.
            try
            {
                {
                    // Each field is reached through ?. because it may be null. Because each field
                    // is set to null after release, a second call to Dispose skips these objects.
                    numberOfDecimals?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals?.Dispose();
                    numberOfDecimals = null;
                    // Handlers come off the style and its Expression before anything is disposed
                    // or detached, so notifications raised by the later steps no longer reach
                    // ProcessPropertyChanged or ProcessPropertyChanging on this viewer.
                    lineStyle?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    lineStyle?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    lineStyle?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    lineStyle?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // The expression is disposed while still attached, and only then cleared from
                    // the style. The order matters because clearing the reference first would
                    // leave nothing here to dispose.
                    lineStyle?.Expression?.Dispose();
                    // This check is false both when lineStyle is null and when it has no
                    // expression, so the assignment below runs only on a live style that still
                    // holds an expression.
                    if (lineStyle?.Expression != null)
                        lineStyle.Expression = null;
                    lineStyle?.Dispose();
                    lineStyle = null;
                    // The alternated line style is released in the same order: handlers, then the
                    // expression's handlers, the expression's disposal and detachment, then the
                    // style itself.
                    alternatedLineStyle?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    alternatedLineStyle?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    alternatedLineStyle?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    alternatedLineStyle?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    alternatedLineStyle?.Expression?.Dispose();
                    if (alternatedLineStyle?.Expression != null)
                        alternatedLineStyle.Expression = null;
                    alternatedLineStyle?.Dispose();
                    alternatedLineStyle = null;
                    // The selected line style is released in the same order as the other line
                    // styles.
                    selectedLineStyle?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedLineStyle?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedLineStyle?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedLineStyle?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedLineStyle?.Expression?.Dispose();
                    if (selectedLineStyle?.Expression != null)
                        selectedLineStyle.Expression = null;
                    selectedLineStyle?.Dispose();
                    selectedLineStyle = null;
                    // The background brush follows the same pattern as the line styles.
                    background?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    background?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    background?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    background?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    background?.Expression?.Dispose();
                    if (background?.Expression != null)
                        background.Expression = null;
                    background?.Dispose();
                    background = null;
                    // The header background brush is handled like the other brushes.
                    headerBackgroundBrush?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerBackgroundBrush?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackgroundBrush?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerBackgroundBrush?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackgroundBrush?.Expression?.Dispose();
                    if (headerBackgroundBrush?.Expression != null)
                        headerBackgroundBrush.Expression = null;
                    headerBackgroundBrush?.Dispose();
                    headerBackgroundBrush = null;
                    // The header foreground brush is handled like the other brushes.
                    headerForegroundBrush?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerForegroundBrush?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerForegroundBrush?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush?.Expression?.Dispose();
                    if (headerForegroundBrush?.Expression != null)
                        headerForegroundBrush.Expression = null;
                    headerForegroundBrush?.Dispose();
                    headerForegroundBrush = null;
                    // The border brush is the last object in the viewer with an Expression to
                    // detach.
                    borderColorBrush?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    borderColorBrush?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    borderColorBrush?.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    borderColorBrush?.Expression?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    borderColorBrush?.Expression?.Dispose();
                    if (borderColorBrush?.Expression != null)
                        borderColorBrush.Expression = null;
                    borderColorBrush?.Dispose();
                    borderColorBrush = null;
                    // Like numberOfDecimals, the e-signature configuration has no expression. Only
                    // its handlers are removed before it is disposed and cleared.
                    esignConfig?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    esignConfig?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    esignConfig?.Dispose();
                    esignConfig = null;
                }
                // The base disposal runs only after every field above is released.
                // SuppressFinalize then stops a finalizer from repeating the cleanup.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception exception)
            {
                // Outside runtime mode the exception is neither logged nor rethrown, so the caller
                // sees Dispose return normally.
                if (RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.GRAPHICS, exception);
            }
        }

        #endregion
    }
}
