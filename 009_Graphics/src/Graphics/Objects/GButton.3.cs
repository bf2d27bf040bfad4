using System;
using System.Collections.Generic;
using System.IO;

using ConfigSuite;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;

namespace Graphics.Objects {
	/// <summary>
	/// A button.
	/// </summary>
	public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, Graphics.Objects.Properties.IScriptSetText {

		#region Protected methods

		/// <summary>
		/// Loads component data (creates control and subscribes on events).
		/// </summary>
		protected override void LoadComponentData() {
			if (!this.CheckViability()) return;

			// Mouse events are set only before subscription. Button type index 0 enables all of
			// them, and any other type disables all of them.
			if (!this.IsSubscribed) {
				if (this.buttonAction.ButtonType.SelectedIndex == 0) {
					this.MouseDown.IsEnabled = true;
					this.MouseUp.IsEnabled = true;
					this.MouseWhile.IsEnabled = true;
					this.MouseRightDown.IsEnabled = true;
					this.MouseRightUp.IsEnabled = true;
					this.MouseDoubleClick.IsEnabled = true;
				} else {
					this.MouseDown.IsEnabled = false;
					this.MouseUp.IsEnabled = false;
					this.MouseWhile.IsEnabled = false;
					this.MouseRightDown.IsEnabled = false;
					this.MouseRightUp.IsEnabled = false;
					this.MouseDoubleClick.IsEnabled = false;
				}
			}

			// Expression.
			this.Expression.AcceptReservedWords = true;

			base.LoadComponentData();

			// Brushes driven dynamically are left alone so a static value does not overwrite them.
			if (!foreground.DynamicChanged) {
				((System.Windows.Controls.Primitives.ButtonBase)this.buttonElement).Foreground = foreground.SelectedBrush;
			}

			if (!borderBrush.DynamicChanged) {
				((System.Windows.Controls.Primitives.ButtonBase)this.buttonElement).BorderBrush = borderBrush.SelectedBrush;
			}

			// At runtime the background is applied only once subscribed. The GIF background is
			// queued on the dispatcher to run after this load, and is skipped when there is no
			// dispatcher.
			if (!backgroundBrush.DynamicChanged && (this.IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)) {
				((System.Windows.Controls.Primitives.ButtonBase)this.buttonElement).Background = backgroundBrush.SelectedBrush;
				System.Windows.Threading.Dispatcher d = this.DispatcherObject;
				if (d != null) {
					d.InvokeAsync(new Action(this.ApplyBackgroundBrushGif));
				}
			}

			this.UpdateText();

			if (this.IsSubscribed) {
				// The on-open expression is applied once and then cleared, so a later load keeps
				// the current expression.
				if (this.Expression.OnOpenValue != null) {
					this.Expression.Expression = this.Expression.OnOpenValue;
					this.Expression.OnOpenValue = null;
				}
			}

			// If button style is not set.
			if (this.buttonContentStyle.ContentStyle.SelectedIndex < 0) {
				this.buttonContentStyle.ContentStyle.SelectedIndex = 0;
			}

			this.Background.UpdateImageSource();
			this.Foreground.UpdateImageSource();
			this.BorderBrush.UpdateImageSource();
			this.MouseOverBrush.UpdateImageSource();
			this.PressedBrush.UpdateImageSource();

			// Set text wrapping.
			if (this.textWrapping.SelectedIndex < 0) {
				this.textWrapping.SelectedIndex = 0;
			}

			if (this.IsSubscribed) {
				this.RefreshScriptBinding(true);
			}

			// The element type is chosen only on first creation. Changing ToggleButton later does
			// not replace an existing element.
			if (this.buttonElement == null) {
				if (this.ButtonToggleButton.ToggleButton.Value) {
					this.buttonElement = new System.Windows.Controls.Primitives.ToggleButton();
				} else {
					this.buttonElement = new System.Windows.Controls.Button();
				}
			}

			// The file check runs only for an Action button with an enabled, non-blank target on a
			// named parent. Any other button returns silently here.
			if (string.IsNullOrWhiteSpace(ParentName)) return;
			if (ButtonAction == null) return;
			if (ButtonAction.ButtonType.SelectedValue != "Action") return;
			if (!ButtonAction.ActionTarget.IsEnabledChecked) return;
			if (string.IsNullOrWhiteSpace(ButtonAction.ActionTarget.SelectedValue)) return;

			// Target paths are relative to Paths.GraphicsPath, and the extension is optional. A
			// target "Main" is found as either "Main" or "Main.gra" there. Only if neither exists
			// is the warning logged.
			string targetFile = Path.Combine(Paths.GraphicsPath, ButtonAction.ActionTarget.SelectedValue);
			if (File.Exists(targetFile)) return;
			if (File.Exists(targetFile + ".gra")) return;

			string log = String.Format(StringTable.GButton_TargetNotFound, ButtonAction.ActionTarget.SelectedValue, this.Name.Text);
			Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, log);
		}
		#endregion Protected methods

		/// <summary>
		/// Helper method to apply vertical aligment rules.
		/// </summary>
		void ApplyVerticalContentAlignment() {
			if (this.textVerticalAlign == null) return;

			if (this.buttonElement is System.Windows.Controls.Button) {
				// Indexes 0, 1 and 2 map to Top, Center and Bottom, in the order filled by
				// PopulateAlignmentOptions. Any other index leaves the alignment unchanged.
				switch (this.textVerticalAlign.SelectedIndex) {
					case 0:
						((System.Windows.Controls.Button)this.buttonElement).VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
						break;

					case 1:
						((System.Windows.Controls.Button)this.buttonElement).VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
						break;

					case 2:
						((System.Windows.Controls.Button)this.buttonElement).VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
						break;
				}
			}

			if (this.buttonElement is System.Windows.Controls.Primitives.ToggleButton) {
				switch (this.textVerticalAlign.SelectedIndex) {
					case 0:
						((System.Windows.Controls.Primitives.ToggleButton)this.buttonElement).VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
						break;

					case 1:
						((System.Windows.Controls.Primitives.ToggleButton)this.buttonElement).VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
						break;

					case 2:
						((System.Windows.Controls.Primitives.ToggleButton)this.buttonElement).VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
						break;
				}
			}
		}
		/// <summary>
		/// Helper method to apply align rules.
		/// </summary>
		void ApplyHorizontalContentAlignment() {
			if (this.textHorizontalAlign == null) return;

			if (this.buttonElement is System.Windows.Controls.Button) {
				// Indexes 0, 1 and 2 map to Left, Center and Right, in the order filled by
				// PopulateAlignmentOptions. Any other index leaves the alignment unchanged.
				switch (this.textHorizontalAlign.SelectedIndex) {
					case 0:
						((System.Windows.Controls.Button)this.buttonElement).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
						break;

					case 1:
						((System.Windows.Controls.Button)this.buttonElement).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
						break;

					case 2:
						((System.Windows.Controls.Button)this.buttonElement).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
						break;
				}
			}

			if (this.buttonElement is System.Windows.Controls.Primitives.ToggleButton) {
				switch (this.textHorizontalAlign.SelectedIndex) {
					case 0:
						((System.Windows.Controls.Primitives.ToggleButton)this.buttonElement).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
						break;

					case 1:
						((System.Windows.Controls.Primitives.ToggleButton)this.buttonElement).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
						break;

					case 2:
						((System.Windows.Controls.Primitives.ToggleButton)this.buttonElement).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
						break;
				}
			}
		}
#if false // repeat of GButton.4.2.cs
		/// <summary>
		/// Method fills the options for text wrapping.
		/// </summary>
		void PopulateTextWrappingOptions() {
			// Option order matters because selection is stored by index. Index 0 is the default
			// applied in LoadComponentData.
			List<String> options = new List<string>();
			options.Add(ConfigSuite.Internationalization.StringTable.TextWrappingNoWrap);
			options.Add(ConfigSuite.Internationalization.StringTable.TextWrappingWrap);
			options.Add(ConfigSuite.Internationalization.StringTable.TextWrappingWrapWithOverflow);
			this.textWrapping.Options = options;
		}
#endif
		/// <summary>
		/// Method fills the Options for vertical and horizontal text align.
		/// </summary>
		void PopulateAlignmentOptions() {
			var options = new List<string>() { ConfigSuite.Internationalization.StringTable.TextAlignLeft, ConfigSuite.Internationalization.StringTable.TextAlignCenter, ConfigSuite.Internationalization.StringTable.TextAlignRight };
			this.textHorizontalAlign.Options = options;
			// A new list is created so the two properties do not share one instance.
			options = new List<string>() { ConfigSuite.Internationalization.StringTable.TextAlignTop, ConfigSuite.Internationalization.StringTable.TextAlignCenter, ConfigSuite.Internationalization.StringTable.TextAlignBottom };
			this.textVerticalAlign.Options = options;
		}

	}
}
