#nullable enable
using System;
using System.Windows;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Helpers;

namespace Graphics.Objects
{
	public partial class GButton : AbstractGObjectWithActionRotatable,
		Properties.INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
	{
#if false // repeat of GButton.5.2.cs
		public override void Subscribe(IEngine eng, bool activate)
		{
			// The flag is true only while the base subscription runs.
			ButtonMomentaryButton.UpdatingTag = true;

			base.Subscribe(eng, activate);

			ButtonMomentaryButton.UpdatingTag = false;

			if (activate)
			{
				buttonElement.PreviewKeyDown += HandleKeyDown;
				buttonElement.PreviewKeyUp += HandleKeyUp;
			}
			else
			{
				buttonElement.PreviewKeyDown -= HandleKeyDown;
				buttonElement.PreviewKeyUp -= HandleKeyUp;
			}

			if (ButtonToggleButton.ToggleButton.Value)
			{
				// This cast throws unless buttonElement really is a ToggleButton whenever the
				// toggle option is on.
				var btn = (System.Windows.Controls.Primitives.ToggleButton)buttonElement;

				if (activate)
				{
					btn.Checked += OnToggleChanged;
					btn.Unchecked += OnToggleChanged;

					bool? state = btn.IsChecked;
					// A null IsChecked (third state) makes .Value throw.
					ApplyVisualState(state.Value);
				}
				else
				{
					btn.Checked -= OnToggleChanged;
					btn.Unchecked -= OnToggleChanged;
				}
			}

			if (ButtonAction != null)
			{
				if (ButtonAction.ScreenTagsPicker != null)
					ButtonAction.ScreenTagsPicker.SetNotificationChanges(IsSubscribed);
			}

			if (SetTags != null)
			{
				foreach (TagToSet t in SetTags.TagsAndValues)
				{
					if(t.Logic != null)
					{
						if (!string.IsNullOrEmpty(t.Tag))
						{
							// Only entries with both a logic unit and a tag name are subscribed.
							t.Logic.LogicalUnit.Subscribe(eng, this, 0, activate);
						}
					}
				}
			}

			if (fontFormat != null)
				fontFormat.Subscribe(eng, activate);

			if (expression != null)
				expression.SubscribeQualities(eng, activate);

			if (expression != null)
				expression.SubscribeDynamicSize(eng, this, activate);

			if (buttonAction != null)
			{
				var toggleTag = buttonAction.ToogleTag;
				if (toggleTag != null)
					toggleTag.SubscribeQualities(eng, activate);
			}
		}

		public void ProcessEvent(IEvent ev)
		{
			if (!string.IsNullOrEmpty(expression.Expr))
			{
				// Unsubscribing and then resubscribing rebinds the tags the text expression reads,
				// so UpdateText sees current values.
				base.Subscribe(_engine, false);
				base.Subscribe(_engine, true);

				UpdateText();
			}
		}
#endif

		private void OnToggleChanged(object a, System.Windows.RoutedEventArgs b)
		{
			// A null IsChecked is written as "0".
			if (toggleButton.Tag != null)
				toggleButton.Tag.Expression = ((System.Windows.Controls.Primitives.ToggleButton)buttonElement).IsChecked.GetValueOrDefault() ? "1" : "0";
			ApplyVisualState(((System.Windows.Controls.Primitives.ToggleButton)buttonElement)!.IsChecked!.Value);
		}

		private void ApplyVisualState(bool a)
		{
			// Hover wins over the pressed and normal looks, and returning here leaves the border
			// thickness as it was.
			if (buttonElement.IsMouseOver && MouseOverBrush != null)
			{
				string mouseOverBrush = MouseOverBrush.SelectedBrush.ToString();
				// A brush whose text starts "#00" (for example "#00FF0000", alpha 0) or ends in ",
				// 0)" counts as see-through and is skipped.
				if (!mouseOverBrush.Contains("#00") && !mouseOverBrush.EndsWith(", 0)"))
				{
					((System.Windows.Controls.Control)buttonElement!).Background = MouseOverBrush.SelectedBrush;
					// The GIF refresh is queued on the dispatcher, so it runs after this call
					// returns.
					if (DispatcherObject != null)
						DispatcherObject.InvokeAsync(ApplyMouseOverGifLoop);
					return;
				}
			}

			if (a)
			{
				if (PressedBrush != null)
				{
					string pressedBrush = PressedBrush.SelectedBrush.ToString();
					if (!pressedBrush.Contains("#00") && !pressedBrush.EndsWith(", 0)"))
					{
						((System.Windows.Controls.Control)buttonElement!).Background = PressedBrush.SelectedBrush;
						if (DispatcherObject != null)
							DispatcherObject.InvokeAsync(RefreshPressedGif);
					}
				}

				if (PressedBorderThickness == null)
				{
					((System.Windows.Controls.Control)buttonElement!).BorderThickness = GetBorderThickness(true);
					return;
				}

				Thickness pressedThickness = GetBorderThickness(true);
				if (pressedThickness != PressedBorderThickness.Thickness)
					((System.Windows.Controls.Control)buttonElement!).BorderThickness = pressedThickness;
				else
					((System.Windows.Controls.Control)buttonElement!).BorderThickness = PressedBorderThickness.Thickness;
				return;
			}

			if (ButtonMomentaryButton.MomentaryButton.Value && !string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expr))
			{
				// While a momentary button's tag still equals its Pressed value, the pressed look
				// is kept.
				if (momentaryButton.Tag.Expression == momentaryButton.Pressed.Expression)
					return;
			}

			if (Background != null)
			{
				string background = Background.SelectedBrush.ToString();
				if (!background.Contains("#00") && !background.EndsWith(", 0)"))
				{
					((System.Windows.Controls.Control)buttonElement!).Background = Background.SelectedBrush;
					if (DispatcherObject != null)
						DispatcherObject.InvokeAsync(RefreshBackgroundGif);
				}
			}

			if (BorderThickness == null)
			{
				((System.Windows.Controls.Control)buttonElement!).BorderThickness = GetBorderThickness(false);
				return;
			}

			Thickness normalThickness = GetBorderThickness(false);
			if (normalThickness != BorderThickness.Thickness)
				((System.Windows.Controls.Control)buttonElement!).BorderThickness = normalThickness;
			else
				((System.Windows.Controls.Control)buttonElement!).BorderThickness = BorderThickness.Thickness;
		}

		public override Type getScriptWrapper()
		{
			return typeof(IButton);
		}

		public override IAbstractGObject getScriptWrapperObject()
		{
			return new GButtonBindings.ButtonScriptObject(this);
		}
	}
}
