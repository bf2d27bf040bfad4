namespace Graphics.Objects {
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Newtonsoft.Json;
	using DynamicExpresso;
	using FontStretch = System.Windows.FontStretch;
	using FontStyle = System.Windows.FontStyle;
	using FontStyles = System.Windows.FontStyles;
	using FontWeight = System.Windows.FontWeight;
	using ConfigSuite;
	using Graphics.Objects.Properties;
	using Point = System.Windows.Point;

	/// <summary>
	/// GTab class
	/// </summary>
	public partial class GTab : AbstractGObjectWithoutAction, ICloneable {

		#region Properties

		/// <summary>
		/// Set the styles of the object
		/// </summary>
		/// <param name="extend">Indicate if the container should extend the styles</param>
		/// <returns>The new style</returns>
		private Style CreateTabStyle(bool extend) {
			Style s;

			// Choose the root style from the orientation
			string sRootStyle;
			// Any index above zero selects the left-side styles; zero or a negative index falls
			// back to the top styles.
			if (Orientation.SelectedIndex > 0)
				sRootStyle = "LeftStyle";
			else
				sRootStyle = "TopStyle";
			var sNameStyle = sRootStyle;
			// When extending, only the TabControl style is returned and the header brush is not
			// applied.
			if (extend) {
				sNameStyle = "TabControl" + sNameStyle;
				s = new Style(typeof(TabControl), GetObjectStyle(sNameStyle));
				return s;
			}

			Brush sBrush;

			if (backgroundHeaderBrush.IsDynamic == false) {
				sBrush = backgroundHeaderBrush.SelectedBrush;
			}
			else {
				sBrush = backgroundHeaderBrush.ConvertToBrush(true);
			}

			// Set the brush of the items and headers
			sNameStyle = "TabItem" + sRootStyle;

			s = new Style(typeof(TabItem), GetObjectStyle(sNameStyle));

			// Set the brush in the style of the tabs if exist
			for (int i = 0; i < s.Setters.Count; i++) {
				// Skipped when there is no brush or its string form starts with "#00", meaning a
				// fully transparent ARGB color, so the style keeps its own header background.
				if (sBrush == null || sBrush.ToString().StartsWith("#00")) continue;
				if (((Setter) s.Setters[i]).Property.Name != "Template") continue;
				// Assumes the template's first trigger is a style trigger; the brush is added to
				// it, targeting the element named "Border".
				if (((Setter) s.Setters[i]).Value is ControlTemplate)
					((Trigger) ((ControlTemplate) ((Setter) s.Setters[i]).Value).Triggers[0]).Setters.Add(new Setter(Control.BackgroundProperty, sBrush, "Border"));
			}

			return s;
		}

		#endregion

		#region AbsGraphObject

#if false // repeat of GTab.5.cs
		protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e) {

			if (RuntimeConfiguration.Program.IsRuntime == false) {
				HandlePropertyChanged(obj, e);
				return;
			}

			// At runtime the change is posted asynchronously; with no dispatcher it is dropped.
			var context = DispatcherObject;
			if (context == null) return;

			// Execute in the main thread
			context.BeginInvoke(new Action(() => { HandlePropertyChanged(obj, e); }), System.Array.Empty<object>());
		}
#endif

		#endregion
	}
}
