/*
 * Keeps the date-time picker's element in step with its TimePicker and TextAlign settings.
 * SetNotificationChange registers ProcessPropertyChanged on both settings, and
 * ProcessPropertyChanging as well when the picker is unsubscribed outside run time. A change from
 * either setting reloads the element's data and reports the setting by name. Changes from any
 * other sender go to the base handler.
 */
using System;
using System.ComponentModel;
using Kernel.Logic;

namespace Graphics.Objects
{
    /// <summary>
    /// What GDateTimePicker needs to follow the property grid: a change of its time choice or
    /// alignment is applied to the picker.
    /// </summary>
    public partial class GDateTimePicker
    {
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // While the application is validated, these two settings get no handlers at all,
            // though the base registration above has still run.
            if (!LogicalCompiler.ValidatingApplication)
            {
                TimePicker.RegisterOnPropertyChanged(ProcessPropertyChanged);
                TextAlign.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // Changing handlers are added only for an unsubscribed picker outside run time, so
                // at run time only changed notifications arrive.
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    TimePicker.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    TextAlign.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }
            return true;
        }

        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An IsCommonPropertyEqual notification, or one that arrives before the element
            // exists, fails this test and goes to the base handler instead of reloading the
            // picker.
            if (_component != null && e.PropertyName != "IsCommonPropertyEqual" && (sender == TimePicker || sender == TextAlign))
            {
                LoadComponentData();
                SetChanged(sender == TimePicker ? "TimePicker" : "TextAlign");
                return;
            }
            base.ProcessPropertyChanged(sender, e);
        }
    }
}
