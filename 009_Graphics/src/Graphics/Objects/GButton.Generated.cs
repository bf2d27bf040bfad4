using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects
{
	/// <summary>
	/// Represent a Button on a mimic
	/// </summary>
	public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
	{
#if false // repeat of GButton.23.cs (the same field under another name)
		/// <summary>
		/// Each DataMember name is the key stored in saved screens, so it can differ from the field
		/// name. Changing a name loses that value when existing screens are loaded.
		/// </summary>
		[DataMember(Name = "SrcFile")]
		GBrowser sourceBrowser = new GBrowser();
#endif

#if false // repeat of GButton.23.cs (the same field under another name)
		[DataMember(Name = "ContentStyle")]
		GPropCombo contentStyle = new GPropCombo();
#endif

#if false // repeat of GButton.23.cs (the same field under another name)
		[DataMember(Name = "ToggleButton", IsRequired=false)]
		GPropBool toggleButtonSetting = new GPropBool();
#endif

#if false // repeat of GButton.23.cs
		[DataMember(Name = "Tag", IsRequired=false)]
		GPropEditTag tagEditor = new GPropEditTag();

		[DataMember(Name = "Format")]
		GFont fontFormat = new GFont();

		[DataMember(Name = "Expression")]
		GExpr expression = new GExpr();

		[DataMember(Name = "ButtonContentStyle")]
		GButtonContentStyle buttonContentStyle = new GButtonContentStyle();

		[DataMember(Name = "ButtonAction")]
		GButtonAction buttonAction = new GButtonAction();

		[DataMember(Name = "ButtonToggleButton")]
		GButtonToggleButton toggleButton = new GButtonToggleButton();

		[DataMember(Name = "ButtonMomentaryButton")]
		GButtonMomentaryButton momentaryButton = new GButtonMomentaryButton();

		[DataMember(Name = "BorderThickness")]
		GButtonThickness borderThickness = new GButtonThickness(false);

		[DataMember(Name = "PressedBorderThickness")]
		GButtonThickness pressedBorderThickness = new GButtonThickness(true);

		[DataMember(Name = "CornerRadius")]
		GCornerRadius cornerRadius = new GCornerRadius();

		[DataMember(Name = "Background", IsRequired=false)]
		GPropBrush backgroundBrush = new GPropBrush();
#endif

#if false // repeat of GButton.23.cs (the same field under another name)
		[DataMember(Name = "Foreground", IsRequired=false)]
		GPropBrush foreground = new GPropBrush();
#endif

#if false // repeat of GButton.23.cs
		[DataMember(Name = "BorderBrush", IsRequired=false)]
		GPropBrush borderBrush = new GPropBrush();

		[DataMember(Name = "MouseOverBrush", IsRequired=false)]
		GPropBrush mouseOverBrush = new GPropBrush();

		[DataMember(Name = "PressedBrush", IsRequired=false)]
		GPropBrush pressedBrush = new GPropBrush();

		[DataMember(Name = "TextWrapping")]
		GPropCombo textWrapping = new GPropCombo();

		[DataMember(Name = "NumberOfDecimals")]
		GNumberOfDecimals numberOfDecimals = new GNumberOfDecimals { UseDefault = true };

		[DataMember(Name = "SetTags")]
		GSetTags setTags = new GSetTags();

		[DataMember(Name = "Esign")]
		GEsignConfig esignConfig = new GEsignConfig();

		[DataMember(Name = "ButtonType")]
		GPropCombo buttonType = new GPropCombo();
#endif

#if false // repeat of GButton.23.cs (the same field under another name)
		/// <summary>
		/// The serialized name keeps this spelling. Correcting it would drop the value from screens
		/// already saved.
		/// </summary>
		[DataMember(Name = "TextVertcialAlign", IsRequired=false)]
		GPropCombo textVertcialAlign = new GPropCombo();
#endif

#if false // repeat of GButton.23.cs
		[DataMember(Name = "TextHorizontalAlign", IsRequired=false)]
		GPropCombo textHorizontalAlign = new GPropCombo();

		UniformGrid layoutGrid = null;
		FrameworkElement buttonElement = null;
#endif
#if false // repeat of GButton.23.cs (the same field under another name)
		bool isPressed;
#endif
#if false // repeat of GButton.23.cs (the same field under another name)
		bool isSuppressed;
#endif
#if false // repeat of GButton.23.cs (the same field under another name)
		Timer holdTimer;
#endif
#if false // repeat of GButton.23.cs
		GBrushes brushes;

		public GButton()
		{
			PopulateAlignmentOptions();
			textVertcialAlign.SelectedIndex = 1;
			textHorizontalAlign.SelectedIndex = 1;
			expression.Expression = "Button";
			expression.AcceptDoubleTagIdentifier = true;
			expression.HasLanguage = true;
			borderThickness = new GButtonThickness(false);
			// The defaults make the right and bottom edges 2 and the left and top edges 1, while
			// the pressed state uses 1 on every side. Each tag expression repeats its numeric
			// value.
			borderThickness._Left = 1;
			borderThickness._Right = 2;
			borderThickness._Top = 1;
			borderThickness._Bottom = 2;
			borderThickness._LeftTag.Expression = "1";
			borderThickness._RightTag.Expression = "2";
			borderThickness._TopTag.Expression = "1";
			borderThickness._BottomTag.Expression = "2";
			pressedBorderThickness = new GButtonThickness(true);
			pressedBorderThickness._Left = 1;
			pressedBorderThickness._Right = 1;
			pressedBorderThickness._Top = 1;
			pressedBorderThickness._Bottom = 1;
			pressedBorderThickness._LeftTag.Expression = "1";
			pressedBorderThickness._RightTag.Expression = "1";
			pressedBorderThickness._TopTag.Expression = "1";
			pressedBorderThickness._BottomTag.Expression = "1";
			cornerRadius.CornerRadius = 0;
			backgroundBrush.SelectedBrush = Brushes.White;
			foreground.SelectedBrush = Brushes.Black;
			foreground.ShowImage = Visibility.Collapsed;
			borderBrush.SelectedBrush = Brushes.Black;
			mouseOverBrush.SelectedBrush = Brushes.Transparent;
			pressedBrush.SelectedBrush = Brushes.Transparent;
			esignConfig.HasEsign = false;
			PopulateTextWrappingOptions();
			List<string> list = new List<string>() { "Momentary", "Standard", "Toggle" };
			buttonType.Options = list;
			// Index 1 is "Standard" in the list above, so reordering the list changes this
			// default.
			buttonType.SelectedIndex = 1;
			setTags = new GSetTags();
			// The source-file picker starts disabled when the content is text only.
			if (buttonContentStyle.ContentStyle.SelectedValue == StringTable.ContentStyleOnlyText)
			{
				buttonContentStyle.SrcFile.SrcEnabled = false;
			}
		}

		[Browsable(false)]
		public override string NamePrefix
		{
			get { return StringTable.GButton_NamePrefix; }
		}

		protected override FrameworkElement CreateComponent()
		{
			// Callers receive null once the object is disposed.
			if (disposed)
			{
				return null;
			}

			BrushConverter converter = new BrushConverter();

			// A toggle changes state on press instead of release. buttonElement is kept across
			// calls and is replaced only when toggle mode needs a toggle button.
			if (ButtonToggleButton.ToggleButton.Value)
			{
				if (!(buttonElement is ToggleButton))
				{
					if (layoutGrid != null && buttonElement != null)
					{
						layoutGrid.Children.Remove(buttonElement);
					}
					buttonElement = new ToggleButton();
					if (layoutGrid != null)
					{
						layoutGrid.Children.Add(buttonElement);
					}
				}
				((ToggleButton)buttonElement).ClickMode = ClickMode.Press;
			}
			else if (buttonElement == null)
			{
				buttonElement = new Button();
			}

			// Thickness takes left, top, right, bottom, which is not the order in which the fields
			// were set above.
			buttonElement.Style = BuildButtonStyle(
				new Thickness(borderThickness._Left, borderThickness._Top, borderThickness._Right, borderThickness._Bottom),
				new Thickness(pressedBorderThickness._Left, pressedBorderThickness._Top, pressedBorderThickness._Right, pressedBorderThickness._Bottom),
				new CornerRadius(cornerRadius.CornerRadius),
				borderBrush.SelectedBrush);
			(buttonElement as ButtonBase).FontFamily = fontFormat.GetFontFamily();
			fontFormat.Load(buttonElement as ButtonBase);
			// The toggle tag editor is enabled only in toggle mode.
			ButtonToggleButton.Tag.IsEnabled = ButtonToggleButton.ToggleButton.Value;
			ButtonAction.ScreenTagsPicker.Target = ButtonAction.ActionTarget.SelectedValue;

			// These checks are needed because DataContract deserialization runs neither the
			// constructor nor the field initializers. A brush that is absent from a loaded screen
			// can therefore be null here.
			if (Background != null)
			{
				((ButtonBase)buttonElement).Background = Background.SelectedBrush;
			}
			if (Foreground != null)
			{
				((ButtonBase)buttonElement).Foreground = Foreground.SelectedBrush;
			}
			if (BorderBrush != null)
			{
				((ButtonBase)buttonElement).BorderBrush = BorderBrush.SelectedBrush;
			}

			buttonElement.MouseEnter -= OnMouseEnter;
			buttonElement.MouseLeave -= OnMouseMove;
			buttonElement.PreviewMouseDown -= OnMouseLeftButtonDown;
			buttonElement.PreviewMouseUp -= OnMouseButtonUp;
			buttonElement.PreviewTouchUp -= OnTouchUp;
			buttonElement.LostTouchCapture -= OnTouchLeave;
			buttonElement.LostMouseCapture -= OnMouseLeave;
			buttonElement.MouseEnter += OnMouseEnter;
			buttonElement.MouseLeave += OnMouseMove;
			buttonElement.PreviewMouseDown += OnMouseLeftButtonDown;
			buttonElement.PreviewMouseUp += OnMouseButtonUp;
			buttonElement.PreviewTouchUp += OnTouchUp;
			buttonElement.LostTouchCapture += OnTouchLeave;
			buttonElement.LostMouseCapture += OnMouseLeave;
			DisableStylusFeedback();

			// The grid is built only once, and the button is added to it then. Later calls restyle
			// the same button and return the same grid. Size tracking is hooked only outside
			// runtime and only when not already subscribed.
			if (layoutGrid == null)
			{
				layoutGrid = new UniformGrid();
				// An alpha of 01 out of FF keeps the grid practically invisible. Unlike a null
				// background, it still takes hit tests over the whole area.
				layoutGrid.Background = (Brush)converter.ConvertFromString("#01FFFFFF");
				layoutGrid.Children.Add(buttonElement);
				if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
				{
					layoutGrid.SizeChanged += OnElementSizeChanged;
				}
				layoutGrid.LayoutUpdated += HandleWrapUpdate;
			}

			return layoutGrid;
		}

		/// <summary>
		/// A null argument keeps the current value, which is read back from the style an earlier
		/// call built. Before any argument is null, buttonElement must already carry such a style
		/// with a BasedOn.
		/// </summary>
		private Style BuildButtonStyle(Thickness? newBorderThickness, Thickness? overriddenPressedBorderThickness, CornerRadius? overriddenCornerRadius, Brush overriddenBorderBrush)
		{
			Style style = buttonElement.Style;

			// Gets existing setter values if needed.
			if (!newBorderThickness.HasValue || !overriddenCornerRadius.HasValue)
			{
				// The earlier overrides were added to BasedOn, not to the outer style, so they are
				// read from there.
				foreach (Setter existingSetter in style.BasedOn.Setters)
				{
					if (existingSetter.Property.Name == "BorderThickness" && !newBorderThickness.HasValue)
					{
						newBorderThickness = (Thickness)existingSetter.Value;
					}
					else if (existingSetter.Property.Name == "CornerRadius" && !overriddenCornerRadius.HasValue)
					{
						overriddenCornerRadius = (CornerRadius)existingSetter.Value;
					}
				}
			}

			// Gets existing setter values if needed.
			if (!overriddenPressedBorderThickness.HasValue)
			{
				foreach (Trigger existingTrigger in style.BasedOn.Triggers)
				{
					// Only IsPressed triggers are read. The IsChecked trigger added for toggles
					// never supplies the pressed thickness.
					if (existingTrigger.Property.Name == "IsPressed" && !overriddenPressedBorderThickness.HasValue)
					{
						foreach (Setter existingTriggerSetter in existingTrigger.Setters)
						{
							if (existingTriggerSetter.Property.Name == "BorderThickness")
							{
								overriddenPressedBorderThickness = (Thickness)existingTriggerSetter.Value;
							}
						}
					}
				}
			}

			// Building a style based on the default control's style with default triggers.
			Style basedStyle = new Style(typeof(ButtonBase), GetObjectStyle("ButtonStyle"));

			// Building the new style.
			style = new Style(typeof(ButtonBase), basedStyle);
			// BasedOn is rebuilt from "ButtonStyle" on every call, so earlier overrides are
			// replaced rather than stacked.
			Setter cornerRadiusSetter = new Setter(Border.CornerRadiusProperty, overriddenCornerRadius);
			Setter borderThicknessSetter = new Setter(Border.BorderThicknessProperty, newBorderThickness);
			Setter borderThicknessPressed = new Setter(Border.BorderThicknessProperty, overriddenPressedBorderThickness);
			Trigger pressTrigger = new Trigger();
			pressTrigger.Value = true;
			pressTrigger.Property = ButtonBase.IsPressedProperty;
			pressTrigger.Setters.Add(borderThicknessPressed);

			// Setting the unique overridden setter.
			style.BasedOn.Setters.Add(cornerRadiusSetter);
			style.BasedOn.Setters.Add(borderThicknessSetter);
			style.BasedOn.Triggers.Add(pressTrigger);

			//Add toogle button config
			if (ButtonToggleButton.ToggleButton.Value)
			{
				Trigger toggleTrigger = new Trigger();
				toggleTrigger.Value = true;
				toggleTrigger.Property = ToggleButton.IsCheckedProperty;
				// The pressed setter is reused here, so a checked toggle shows the same border as
				// a pressed button.
				toggleTrigger.Setters.Add(borderThicknessPressed);
				style.BasedOn.Triggers.Add(toggleTrigger);
			}

			return style;
		}

		/// <summary>
		/// Change the style of the button
		/// </summary>
		/// <param name="left">Left pressed border thickness</param>
		/// <param name="top">Top pressed border thickness</param>
		/// <param name="right">Right pressed border thickness</param>
		/// <param name="bottom">Bottom pressed border thickness</param>
		public void ChangeBorderThicknessPressed(int left, int top, int right, int bottom)
		{
			// CreateComponent must have run first. The current border thickness and corner radius
			// are kept, and only the pressed thickness changes.
			buttonElement.Style = BuildButtonStyle(null, new Thickness(left, top, right, bottom), null, null);
		}
#endif
	}
}
