/*
 * Connects the alarm grid object's property objects to change notification, deep-copies them when
 * the object is cloned, and starts or stops two background tasks: one runs RefreshAlarmState (the
 * blink refresh) and one runs StartAlarmsAsync (the periodic receive). SetNotificationChange
 * registers changed handlers whenever the application is not being validated, and registers
 * changing handlers only while the object is neither subscribed nor running. Each background task
 * is controlled by its own cancellation source field, blinkTokenSource or cancelSource. A new
 * source replaces the old one on every start, so the fields always hold the latest run's source.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Property
        /// <summary>
        /// Passes IsSubscribed to each notifying property, then registers handlers according to the
        /// current mode. The shown code returns false on every path.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            backgroundBrush.SetNotificationChanges(IsSubscribed);
            headerBackgroundBrush.SetNotificationChanges(IsSubscribed);
            headerForegroundBrush.SetNotificationChanges(IsSubscribed);
            lineStyleBrush.SetNotificationChanges(IsSubscribed);
            alternatedLineStyleBrush.SetNotificationChanges(IsSubscribed);
            selectedLineStyleBrush.SetNotificationChanges(IsSubscribed);
            headerForegroundBrush.SetNotificationChanges(IsSubscribed);
            activeAckBrush.SetNotificationChanges(IsSubscribed);
            activeUnackBrush.SetNotificationChanges(IsSubscribed);
            returnedUnackBrush.SetNotificationChanges(IsSubscribed);
            alarmConfiguration.SetNotificationChanges(IsSubscribed);

            // Changed handlers are not registered at all while LogicalCompiler is validating the
            // application.
            if (!LogicalCompiler.ValidatingApplication)
            {
                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                headerBackgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                headerForegroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                headerForegroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                lineStyleBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                alternatedLineStyleBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                selectedLineStyleBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                headerForegroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                activeAckBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                activeUnackBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                returnedUnackBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
                alarmConfiguration.RegisterOnPropertyChanged(ProcessPropertyChanged);
                selectedGridIndexExpr.RegisterOnPropertyChanged(ProcessPropertyChanged);
                showGridLinesProp.RegisterOnPropertyChanged(ProcessPropertyChanged);
                font.RegisterOnPropertyChanged(ProcessPropertyChanged);
                orderCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
                autoScrollProp.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            // When subscribed or at runtime, the selected-index expression stops routing accepted
            // values to AcceptExpression. Otherwise, in editing mode, changing handlers, the
            // column collection handler and the accept handler are attached.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                selectedGridIndexExpr.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    lineStyleBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    alternatedLineStyleBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedLineStyleBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    activeAckBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    activeUnackBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    returnedUnackBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    alarmConfiguration.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedGridIndexExpr.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    showGridLinesProp.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    font.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    orderCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    autoScrollProp.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
                // Adding or removing grid column fields is reported to OnTagsCollectionChanged.
                alarmConfiguration.GridConfig.ColumnsFields.RegisterOnCollectionChanged(OnTagsCollectionChanged);
                selectedGridIndexExpr.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            // This runs in every mode, so the tag configuration can always resolve screen tags
            // through GetScreenTags.
            alarmConfiguration.TagConfig.RegisterOnGetScreenTag(GetScreenTags);
            return false;
        }

        /// <summary>
        /// Reads the parent document's tag dictionary each time it is called, so ParentDocument
        /// must be set by the time the tag configuration asks for it.
        /// </summary>
        private DictionaryOfScreenTags GetScreenTags()
        {
            return ParentDocument.ScreenTags;
        }

        /// <summary>
        /// After the base clone, each property object is replaced with its own clone, so the copy
        /// and the original do not share brush, font, expression or configuration instances.
        /// alarmConfiguration is written directly to the field, while the rest go through their
        /// property setters. Each "as" cast yields null if a clone is not of the expected type.
        /// </summary>
        public override object Clone()
        {
            var obj = (GAlarm)base.Clone();
            obj.alarmConfiguration = alarmConfiguration.Clone() as GAlarmPropertiesConfiguration;
            obj.Background = Background.Clone() as GPropBrush;
            obj.HeaderBackground = HeaderBackground.Clone() as GPropBrush;
            obj.HeaderForeground = HeaderForeground.Clone() as GPropBrush;
            obj.LineStyle = LineStyle.Clone() as GPropBrush;
            obj.AlternatedLineStyle = AlternatedLineStyle.Clone() as GPropBrush;
            obj.SelectedLineStyle = SelectedLineStyle.Clone() as GPropBrush;
            obj.SelectedGridIndex = SelectedGridIndex.Clone() as GExpr;
            obj.ReturnedUnackBrush = ReturnedUnackBrush.Clone() as GPropBrush;
            obj.ActiveAckBrush = ActiveAckBrush.Clone() as GPropBrush;
            obj.ActiveUnackBrush = ActiveUnackBrush.Clone() as GPropBrush;
            obj.EventBrush = EventBrush.Clone() as GPropBrush;
            obj.ShowGridLines = ShowGridLines.Clone() as GPropBool;
            obj.Font = Font.Clone() as GFont;
            obj.Esign = Esign.Clone() as GEsignConfig;
            obj.Order = Order.Clone() as GPropCombo;
            obj.AutoScroll = AutoScroll.Clone() as GPropBool;
            return obj;
        }

        /// <summary>
        /// The blink task is restarted when subscribing and cancelled when unsubscribing, before
        /// any alarm item changes state. Each item then subscribes or unsubscribes against the
        /// engine, and is told whether the grid has a group column.
        /// </summary>
        private void SubscribeAlarmItems(IEngine engine, bool subscribe)
        {
            RestartBlink(subscribe);
            foreach (var alarm in alarmConfiguration.TagConfig.Items)
                alarm.Subscribe(this, engine, subscribe, HasGroupColumn());
        }
        #endregion

        #region Alarm

        private void RestartBlink(bool execute)
        {
            // EXECUTE
            if (execute)
            {
                // The previous run is cancelled before a new one starts. WaitOne on the old
                // token's wait handle returns once that token is cancelled, which the preceding
                // Cancel has already ensured.
                if (blinkTokenSource != null)
                {
                    blinkTokenSource.Cancel();
                    alarmCancelToken.WaitHandle.WaitOne();
                    blinkTokenSource = null;
                }

                blinkTokenSource = new CancellationTokenSource();
                alarmCancelToken = blinkTokenSource.Token;

                // Task.Run uses the token only to skip starting the task if the token is already
                // cancelled. Ending a RefreshAlarmState run that has already started depends on
                // that method observing alarmCancelToken.
                Task.Run(() => RefreshAlarmState(), alarmCancelToken);
            }
            else if (blinkTokenSource != null)
            {
                // On stop, the source is cancelled but left in the field. A later start cancels it
                // again and then replaces it.
                blinkTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Any running receive task is cancelled first, whether starting or stopping. On a stop,
        /// the cancelled source stays in cancelSource and is only replaced by the next start.
        /// </summary>
        private void StartPeriodicReceive(bool execute)
        {
            if (cancelSource != null)
            {
                cancelSource.Cancel();
            }

            // EXECUTE
            if (execute)
            {
                cancelSource = new CancellationTokenSource();
                cancellationToken = cancelSource.Token;

                // As with the blink task, the token passed here only stops StartAlarmsAsync from
                // starting if it is already cancelled. A running StartAlarmsAsync must watch
                // cancellationToken itself to stop.
                Task.Run(() => StartAlarmsAsync(), cancellationToken);
            }
        }

        #endregion
    }
}
