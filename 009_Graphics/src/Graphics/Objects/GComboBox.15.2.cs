/*
 * Routes combo box property-change notifications to HandlePropertyChanged, queuing them on the
 * dispatcher at runtime and handling them at once otherwise.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Pages;
using Graphics.Windows;
using Kernel;
using Kernel.Application;
using Kernel.Extensions;
using Kernel.Logging;
using Kernel.Tag;
using ConfigSuite.Config;
using Ext.Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.SymbolFactory.Factories;
using ConfigSuite.Widgets.PropertyGridUC;
using Graphics.Objects.Trigger;
using System.ComponentModel;
using Automation;
using Graphics.Converter;
using Graphics.Windows.EditingWindows;


namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler,INumberOfDecimals 
    {
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (Program.IsRuntime)
            {
                // BeginInvoke queues the handler and returns without waiting, so at runtime the
                // change is handled later on the dispatcher's thread.
                DispatcherObject?.BeginInvoke(new Action(() => HandlePropertyChanged(obj, e)));
                // Returning here keeps the change from also being handled synchronously below,
                // which would handle it twice.
                return;
            }

            // Outside runtime the change is handled synchronously on the caller's thread.
            HandlePropertyChanged(obj, e);
        }
    }
}
