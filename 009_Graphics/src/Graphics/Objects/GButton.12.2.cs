/*
 * Routes the button's property-change notifications to HandlePropertyChanged, queued through the
 * dispatcher at runtime and called directly otherwise.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;

namespace Graphics.Objects
{
    #region GButton

    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (DispatcherObject != null)
                {
                    // BeginInvoke queues the handler and returns at once, so it runs later on the
                    // dispatcher's thread.
                    DispatcherObject.BeginInvoke(new Action(delegate
                    {
                        HandlePropertyChanged(obj, e);
                    }));
                }
                else
                {
                    // At runtime without a dispatcher, the notification is dropped.
                    return;
                }
            }
            else
            {
                // Outside runtime, the handler runs synchronously on the caller's thread.
                HandlePropertyChanged(obj, e);
            }
        }
    }

    #endregion
}
