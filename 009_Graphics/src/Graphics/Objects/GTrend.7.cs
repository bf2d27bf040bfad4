/*
 * Keeps this trend's change listeners in step with its subscription state and routes settings
 * changes to OnSettingsPropertyChanged. SetNotificationChange first calls the base version, then
 * reads IsSubscribed. It attaches or detaches expression-value handlers on the background and
 * plot-area brushes, and hooks property-changing and property-changed listeners when not
 * subscribed. ProcessPropertyChanged receives those events and, at runtime, queues the work onto
 * the object's dispatcher.
 */
using Graphics.Objects.Properties;
using Graphics.Properties;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Converters;
using Kernel;
using Kernel.Interfaces;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;

namespace Graphics.Objects
{
    // Patternshape trend
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region INotifyChange

        public override bool SetNotificationChange() 
        {
            // IsSubscribed is read only after this call, so every branch below follows the state
            // the base call leaves.
            base.SetNotificationChange();
            
            if (IsSubscribed) backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            if (IsSubscribed) plotAreaBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);

            if (!IsSubscribed)
            {
                if (RuntimeConfiguration.Program.IsRuntime)
                {
                    backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    plotAreaBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                }
            }

            if (!IsSubscribed)
            {
                if (LogicalCompiler.ValidatingApplication) return true;
                
                // Trend definitions get listeners in design mode too, unlike the runtime-only
                // sources below.
                trendDefinitions.RegisterOnPropertyChanging(ProcessPropertyChanging);
                trendDefinitions.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // Only at runtime are the brushes and their expressions, decimals, shown settings
                // and suiteTrend.trendObject watched.
                if (RuntimeConfiguration.Program.IsRuntime)
                {
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    plotAreaBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    plotAreaBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    trendShownSettings.RegisterOnPropertyChanging(ProcessPropertyChanging);

                    suiteTrend.trendObject.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    plotAreaBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    plotAreaBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    trendShownSettings.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }
            }

            // Brush notifications follow IsSubscribed, while shown settings are switched on in
            // every call that reaches here.
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            plotAreaBrush.SetNotificationChanges(IsSubscribed);
            trendShownSettings.SetNotificationChanges(true);

            return true;
        }

        #endregion INotifyChange

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                // With no dispatcher, the change is dropped without being handled.
                if (DispatcherObject is null)
                {
                    return;
                }
                // BeginInvoke queues the handler without waiting, so it runs later on the
                // dispatcher's thread.
                DispatcherObject.BeginInvoke(new Action(() => 
                    {
                        OnSettingsPropertyChanged(obj, e);
                    }), System.Array.Empty<object>());
            }
            else
            {
                // Outside runtime the change is handled synchronously on the calling thread.
                OnSettingsPropertyChanged(obj, e);
            }
        }
    }
}
