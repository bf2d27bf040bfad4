/*
 * Passes property-change notifications from a source object to HandleSourcePropertyChanged:
 * directly when not in runtime mode, and through the DispatcherObject at runtime.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Design;
using System.IO;
using SYROZA.SymbolFactory.API;
using Path = System.Windows.Shapes.Path;
using Kernel;
using Kernel.Tag;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System.Windows.Threading;
using Newtonsoft.Json.Serialization;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        #region IObjectWithEditableTag
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Outside runtime, the handler runs synchronously on the calling thread.
            if(!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                HandleSourcePropertyChanged(obj, e);
                return;
            }
            var dispatcher1 = DispatcherObject;
            // At runtime, if DispatcherObject is null, the notification is dropped.
            if (dispatcher1 is null) return;
            // BeginInvoke queues the handler asynchronously, so the caller returns before the
            // handler runs.
            dispatcher1.BeginInvoke(new Action(() => HandleSourcePropertyChanged(obj, e)));
        }
        #endregion
    }
}
