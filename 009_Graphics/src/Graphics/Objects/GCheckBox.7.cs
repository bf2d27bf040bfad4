/*
 * Holds the check box's electronic-signature queries, its teardown on disposal, and helpers that
 * rebuild a GIF background. Dispose goes through each owned sub-object in turn. It detaches this
 * object's change handlers from the sub-object, disposes it and nulls the field. After that it
 * unhooks the WPF CheckBox events and hands off to the base class. The GIF helpers come in pairs:
 * one kind targets the outer Component grid and the other the ContentControlComponent grid. They
 * need backgroundBrush to still exist, so they must not run after Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

using Kernel.Tag;

namespace Graphics.Objects
{
	using Properties;

	public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
	{
		#region Реализация интерфейса IHasEsign

		/// <summary>
		/// Returns false when no signature configuration is attached; otherwise the configuration's
		/// own flag decides.
		/// </summary>
		public bool HasEsign()
		{
			if (esignConfig == null)
				return false;
			else
				return esignConfig.HasEsign;
		}

		/// <summary>
		/// Gives an empty string rather than null when no signature configuration exists.
		/// </summary>
		public override string GetAuditMessage()
		{
			if (esignConfig == null)
				return "";
			else
				return esignConfig.GetMessage();
		}

		#endregion Реализация интерфейса IHasEsign

      protected override void Dispose(bool disposing)
      {
         // The disposed flag makes repeated calls do nothing, so base.Dispose runs only once.
         if (!disposed)
         {
            // Sub-objects are released only on an explicit dispose (disposing true); with false,
            // only the base class cleanup runs.
            if (disposing)
            {
               if (foregroundBrush != null)
               {
                  // Handlers are removed before Dispose so the brush stops holding and calling
                  // this object's methods.
                  foregroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  foregroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  // The brush's Expression has its own subscriptions, so it is unhooked, disposed
                  // and cleared before the brush itself is disposed.
                  if (foregroundBrush.Expression != null)
                  {
                     foregroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                     foregroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                     foregroundBrush.Expression.Dispose();
                     foregroundBrush.Expression = null;
                  }
                  foregroundBrush.Dispose();
                  foregroundBrush = null;
               }
               // Same unhook-then-dispose sequence as the foreground brush, including its
               // Expression.
               if (backgroundBrush != null)
               {
                  backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  if (backgroundBrush.Expression != null)
                  {
                     backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                     backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                     backgroundBrush.Expression.Dispose();
                     backgroundBrush.Expression = null;
                  }
                  backgroundBrush.Dispose();
                  backgroundBrush = null;
               }
               // Same sequence again for the selection border brush.
               if (selectionBorderBrush != null)
               {
                  selectionBorderBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  selectionBorderBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  if (selectionBorderBrush.Expression != null)
                  {
                     selectionBorderBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                     selectionBorderBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                     selectionBorderBrush.Expression.Dispose();
                     selectionBorderBrush.Expression = null;
                  }
                  selectionBorderBrush.Dispose();
                  selectionBorderBrush = null;
               }
               if (formatFont != null)
               {
                  formatFont.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  formatFont.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  formatFont.Dispose();
                  formatFont = null;
               }
               if (expressionTag != null)
               {
                  expressionTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  expressionTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  // Besides the change handlers, the expression tag was given GetScreenTags, which
                  // must be removed too.
                  expressionTag.UnregisterScreenTag(GetScreenTags);
                  expressionTag.Dispose();
                  expressionTag = null;
               }
               if (threeStateFlag != null)
               {
                  threeStateFlag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  threeStateFlag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  threeStateFlag.Dispose();
                  threeStateFlag = null;
               }
               if (esignConfig != null)
               {
                  esignConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  esignConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  esignConfig.Dispose();
                  esignConfig = null;
               }
               if (textExpression != null)
               {
                  textExpression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  textExpression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  // The text expression also pushes values into AcceptExpression, so that
                  // subscription is dropped along with the others.
                  textExpression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                  textExpression.Dispose();
                  textExpression = null;
               }
               if (numberOfDecimals != null)
               {
                  numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                  numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                  numberOfDecimals.Dispose();
                  numberOfDecimals = null;
               }
               // The grid and caption label are only dereferenced; no handlers are detached from
               // them and nothing is disposed.
               if (mainGrid != null)
               {
	               mainGrid = null;
               }
               if (checkBox != null)
               {
                  // Checked, Unchecked and Indeterminate all route to Changed. They are removed
                  // together with the preview mouse handler so the WPF control no longer calls
                  // into this object.
                  checkBox.Checked -= Changed;
                  checkBox.Unchecked -= Changed;
                  checkBox.Indeterminate -= Changed;
                  checkBox.PreviewMouseLeftButtonDown -= CheckBox_PreviewMouseLeftButtonDown;
                  checkBox = null;
               }
               if (captionLabel != null)
               {
                  captionLabel = null;
               }
            }
            // base.Dispose runs before disposed is set, for both values of disposing.
            base.Dispose(disposing);
            disposed = true;
         }
      }

		/// <summary>
		/// IsChecked is nullable, so the stored state can be true, false, or null for the
		/// indeterminate state.
		/// </summary>
		private void CaptureCheckedState()
		{
			checkedState = checkBox.IsChecked;
		}

      /// <summary>
      /// The Reset, Reapply and Render content variants have the same body. Each casts
      /// ContentControlComponent to Grid, and that cast throws InvalidCastException if it is
      /// anything else.
      /// </summary>
      private void ResetContentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)ContentControlComponent);
		}

		private void ReapplyContentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)ContentControlComponent);
		}

      /// <summary>
      /// The Reset, Reapply and Render component variants likewise share one body, which targets
      /// the outer Component grid instead.
      /// </summary>
      private void ResetComponentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)Component);
		}

		private void ReapplyComponentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)Component);
		}

		private void RenderComponentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)Component);
		}

		private void RenderContentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)ContentControlComponent);
		}

		private sealed partial class PropertyChangeContext
		{
			/// <summary>
			/// Carries the owning check box, the event sender and the change arguments together as
			/// one object.
			/// </summary>
			public GCheckBox Owner;
			public object Sender;
			public PropertyChangedEventArgs ChangedArgs;
		}
	}
}
