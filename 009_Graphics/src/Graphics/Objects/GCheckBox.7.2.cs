using ConfigSuite;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Graphics.Objects
{
	public partial class GCheckBox : AbstractGObjectWithActionRotatable,ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
	{
		#region Audit


#if false // repeat of GCheckBox.7.cs
		/**************************************************************************
		** Returns a string description of the e-signature configuration of
		** this graphic element. Such message is stored as an event in the
		** audit logger.
		**************************************************************************/
		public override string GetAuditMessage()
		{
			// With no signature setting, the audit message is an empty string rather than null.
			if (esignConfig == null)
			{
				return ""; 
			}
			return esignConfig.GetMessage(); 
		}
#endif


		#endregion

		#region IDisposable

#if false // repeat of GCheckBox.7.cs
		protected override void Dispose(bool disposing)
		{
			// Makes disposal repeatable: after the first full run, later calls return here and
			// never reach the base class a second time.
			if (disposed)
				return;

			if (disposing)
			{
				if (foregroundBrush != null)
				{
					// Handlers are removed before each member is disposed, so a released member
					// cannot call back into this element. Each field is then set to null so the
					// checks on a later call skip it.
					foregroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					foregroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					if (foregroundBrush.Expression != null)
					{
						// The brush's expression holds its own handler registrations. It is
						// detached and disposed before the brush that owns it.
						foregroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
						foregroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
						foregroundBrush.Expression.Dispose();
						foregroundBrush.Expression = null;
					}
					foregroundBrush.Dispose();
					foregroundBrush = null;
				}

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

				if (fontFormat != null)
				{
					fontFormat.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					fontFormat.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					fontFormat.Dispose();
					fontFormat = null;
				}

				if (expressionTag != null)
				{
					expressionTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					expressionTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					// The expression tag also holds a screen-tag callback, which must be removed
					// along with the property handlers.
					expressionTag.UnregisterScreenTag(GetScreenTags);
					expressionTag.Dispose();
					expressionTag = null;
				}

				if (ThreeState != null)
				{
					ThreeState.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					ThreeState.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					ThreeState.Dispose();
					ThreeState = null;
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
					// The text expression keeps an extra callback for accepted values, and it must
					// also be removed here.
					textExpression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
					textExpression.Dispose();
					textExpression = null;
				}

				if (NumberOfDecimals2 != null)
				{
					NumberOfDecimals2.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					NumberOfDecimals2.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					NumberOfDecimals2.Dispose();
					NumberOfDecimals2 = null;
				}

				if (HostGrid is not null)
				{
					HostGrid = null;
				}

				if (CheckBoxControl is not null)
				{
					// One handler serves all three state events, so it is detached from each of
					// them.
					CheckBoxControl.Checked -= Changed;
					CheckBoxControl.Unchecked -= Changed;
					CheckBoxControl.Indeterminate -= Changed;
					CheckBoxControl.PreviewMouseLeftButtonDown -= CheckBox_PreviewMouseLeftButtonDown; 
					CheckBoxControl = null;
				}

				if(CaptionLabel is not null)
				{
					CaptionLabel = null; 
				}
			}

			// The base class is released only after this element has detached from and released
			// its own members. The flag is set afterwards, so if the base call throws, the element
			// still counts as not disposed.
			base.Dispose(disposing);
			disposed = true;
		}
#endif

        #endregion

#if false // repeat of GCheckBox.cs
        /// <summary>
        /// Every property change from a sub-object arrives here and is applied through
        /// DispatchIfNecessary.
        /// </summary>
        void ProcessPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			((Action)(() => ApplyPropertyChange(sender, args))).DispatchIfNecessary();
		}
#endif

		void ApplyContentGifBackground()
		{
			// The cast through object compiles for any type, but it throws InvalidCastException at
			// run time if the component is not a Grid. Calling this after disposal fails because
			// backgroundBrush is null by then.
			backgroundBrush.CreateGifBackground((Grid)(object)ContentControlComponent);
		}

		void ApplyContentGifBackgroundLoop()
		{
			backgroundBrush.CreateGifBackground((Grid)(object)ContentControlComponent);
		}

		void ApplyComponentGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)(object)Component);	
		}

		void ApplyContentGifBackgroundAlt()
		{
			backgroundBrush.CreateGifBackground((Grid)(object)ContentControlComponent);
		}

		void ApplyGifBackground()
		{
			backgroundBrush.CreateGifBackground((Grid)(object)Component);
		}

		void ApplyComponentGifBackgroundAlt()
		{
			backgroundBrush.CreateGifBackground((Grid)(object)Component);
		}

#if false // repeat of GCheckBox.7.cs
		void CaptureCheckedState()
		{
			// IsChecked is a nullable bool, so a three-state box stores null here when it is
			// indeterminate.
			CheckedState = CheckBoxControl.IsChecked;
		}
#endif
	}
}
