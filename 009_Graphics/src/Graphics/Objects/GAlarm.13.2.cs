#region using directives

using Graphics.Objects.Properties;
using Kernel;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using System.Windows;
using Kernel.Logic;
using ConfigSuite;

#endregion

namespace Graphics.Objects
{
	#region GAlarm  - Classe

	public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
	{
#if false // repeat of GAlarm.14.cs
		/// <summary>
		/// It passes the subscription state to every property, then registers the handlers that
		/// apply to the current mode: design, runtime or validation.
		/// </summary>
		public override bool SetNotificationChange()
		{
			base.SetNotificationChange();

			background.SetNotificationChanges(IsSubscribed);
			headerBackground.SetNotificationChanges(IsSubscribed);
			headerForeground.SetNotificationChanges(IsSubscribed);
			lineStyle.SetNotificationChanges(IsSubscribed);
			alternatedLineStyle.SetNotificationChanges(IsSubscribed);
			selectedLineStyle.SetNotificationChanges(IsSubscribed);
			eventBrush.SetNotificationChanges(IsSubscribed);
			activeAckBrush.SetNotificationChanges(IsSubscribed);
			activeUnackBrush.SetNotificationChanges(IsSubscribed);
			returnedUnackBrush.SetNotificationChanges(IsSubscribed);
			selectedGridIndex.SetNotificationChanges(IsSubscribed);
			showGridLines.SetNotificationChanges(IsSubscribed);
			font.SetNotificationChanges(IsSubscribed);
			esignConfig.SetNotificationChanges(IsSubscribed);
			order.SetNotificationChanges(IsSubscribed);
			autoScroll.SetNotificationChanges(IsSubscribed);
			alarmConfiguration.SetNotificationChanges(IsSubscribed);

			// Property-change handlers are skipped while the application is being validated.
			if (!LogicalCompiler.ValidatingApplication)
			{
				background.RegisterOnPropertyChanged(ProcessPropertyChanged);
				headerBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);
				headerForeground.RegisterOnPropertyChanged(ProcessPropertyChanged);
				lineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
				alternatedLineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
				selectedLineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
				eventBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				activeAckBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				activeUnackBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				returnedUnackBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
				alarmConfiguration.RegisterOnPropertyChanged(ProcessPropertyChanged);
				selectedGridIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
				showGridLines.RegisterOnPropertyChanged(ProcessPropertyChanged);
				font.RegisterOnPropertyChanged(ProcessPropertyChanged);
				order.RegisterOnPropertyChanged(ProcessPropertyChanged);
				autoScroll.RegisterOnPropertyChanged(ProcessPropertyChanged);
			}

			// Subscribed or runtime objects detach AcceptExpression from the grid index. Only the
			// editable design-time case hooks PropertyChanging, the column collection and
			// expression acceptance.
			if (IsSubscribed || RuntimeConfiguration.Program.IsRuntime)
			{
				selectedGridIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
			}
			else
			{
				if (!LogicalCompiler.ValidatingApplication)
				{
					background.RegisterOnPropertyChanging(ProcessPropertyChanging);
					headerBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);
					headerForeground.RegisterOnPropertyChanging(ProcessPropertyChanging);
					lineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
					alternatedLineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
					selectedLineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
					eventBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					activeAckBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					activeUnackBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					returnedUnackBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
					alarmConfiguration.RegisterOnPropertyChanging(ProcessPropertyChanging);
					selectedGridIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
					showGridLines.RegisterOnPropertyChanging(ProcessPropertyChanging);
					font.RegisterOnPropertyChanging(ProcessPropertyChanging);
					order.RegisterOnPropertyChanging(ProcessPropertyChanging);
					autoScroll.RegisterOnPropertyChanging(ProcessPropertyChanging);
				}

				alarmConfiguration.GridConfig.ColumnsFields.RegisterOnCollectionChanged(OnAlarmsChanged);
				selectedGridIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
			}

			// Tag configuration resolves screen tags lazily through the parent document. This hook
			// is set in every mode, so ParentDocument must be assigned before the tags are
			// queried.
			alarmConfiguration.TagConfig.RegisterOnGetScreenTag(GetScreenTags);
			// This method always returns false.
			return false;
		}

		private DictionaryOfScreenTags GetScreenTags()
		{
			return ParentDocument.ScreenTags;
		}
		public override object Clone()
		{
			// Each property object is cloned, so the copy does not share brushes, fonts or
			// configuration with the original and edits to one leave the other unchanged.
			var clone = (GAlarm)base.Clone();
			clone.alarmConfiguration = alarmConfiguration.Clone() as GAlarmPropertiesConfiguration;
			clone.Background = Background.Clone() as GPropBrush;
			clone.HeaderBackground = HeaderBackground.Clone() as GPropBrush;
			clone.HeaderForeground = HeaderForeground.Clone() as GPropBrush;
			clone.LineStyle = LineStyle.Clone() as GPropBrush;
			clone.AlternatedLineStyle = AlternatedLineStyle.Clone() as GPropBrush;
			clone.SelectedLineStyle = SelectedLineStyle.Clone() as GPropBrush;
			clone.SelectedGridIndex = SelectedGridIndex.Clone() as GExpr;
			clone.ReturnedUnackBrush = ReturnedUnackBrush.Clone() as GPropBrush;
			clone.ActiveAckBrush = ActiveAckBrush.Clone() as GPropBrush;
			clone.ActiveUnackBrush = ActiveUnackBrush.Clone() as GPropBrush;
			clone.EventBrush = EventBrush.Clone() as GPropBrush;
			clone.ShowGridLines = ShowGridLines.Clone() as GPropBool;
			clone.Font = Font.Clone() as GFont;
			clone.Esign = Esign.Clone() as GEsignConfig;
			clone.Order = Order.Clone() as GPropCombo;
			clone.AutoScroll = AutoScroll.Clone() as GPropBool;
			return clone;
		}
#endif
#if false // repeat of GAlarm.14.cs's SubscribeAlarmItems, which the callers use
		private void SubscribeItems(Kernel.Engine.IEngine engine, bool offset)
		{
			// Polling is restarted before the items subscribe, so when offset is true a fresh
			// ReloadAlarms task is already running as the tags attach. When offset is false, the
			// current polling source is cancelled and the items still get Subscribe with false.
			RestartPolling(offset);

			foreach (var item in (System.Collections.ObjectModel.Collection<Graphics.Objects.Properties.GAlarmItem>)alarmConfiguration.TagConfig.Items)
				item.Subscribe(this, engine, offset, ParentDocument.ScreenTags);
		}
#endif
		/// <summary>
		/// When enable is true, any running reload is cancelled and a new ReloadAlarms task is
		/// started with a fresh token. When it is false, the current token is only cancelled.
		/// </summary>
		private void RestartPolling(bool enable)
		{
			if (enable)
			{
				if (ackCancelSource != null)
				{
					ackCancelSource.Cancel();
					// Cancel only signals the token, and WaitOne returns at once because the
					// token's wait handle is set by Cancel. The previous ReloadAlarms task may
					// still be running when the new source is created.
					ackCancelToken.WaitHandle.WaitOne();
					ackCancelSource = null;
				}

				ackCancelSource = new CancellationTokenSource();
				ackCancelToken = ackCancelSource.Token;
				// Passing the token to Task.Run only stops the task from starting if the token is
				// already cancelled. After it starts, ReloadAlarms must check ackCancelToken
				// itself.
				Task.Run(ReloadAlarms, ackCancelToken);
			}
			else
			{
				if (ackCancelSource != null)
					ackCancelSource.Cancel();
			}
		}
		private void RestartRefresh(bool enable)
		{
			if (enable)
			{
				if (refreshCancelSource != null)
				{
					// The old source is cancelled but not awaited or disposed. The earlier
					// ProcessAlarmsAsync task may overlap the new one until it notices its token.
					refreshCancelSource.Cancel();
				}
				refreshCancelSource = new CancellationTokenSource();
				eventCancelToken = refreshCancelSource.Token;
				// The token for this loop is stored in eventCancelToken, so both RestartRefresh
				// and the ProcessAlarmsAsync task work from that field.
				Task.Run(ProcessAlarmsAsync, eventCancelToken);
			}
			else
			{
				if (refreshCancelSource != null)
					refreshCancelSource.Cancel();
			}
		}

	}
	#endregion
}
