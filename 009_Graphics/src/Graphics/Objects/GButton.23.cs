/*
 * Defines a configurable button graphic: the fields marked as data members are its saved settings
 * (text expression, idle and pressed borders, corner radius, brushes, alignment, button type, tag
 * setting, esign), and the constructor seeds their defaults. CreateComponent turns those settings
 * into a WPF Button or ToggleButton, styles it through BuildButtonStyle, copies font and brushes
 * onto it, and hosts it in a UniformGrid that is built once and returned on every call.
 * ChangeBorderThickness and ChangeBorderThicknessPressed rebuild the style with one thickness
 * replaced, and BuildButtonStyle reads the other values back from the element's current style.
 * Both therefore need CreateComponent to have created and styled the element first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics;
using Graphics.Objects.Properties;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Kernel.Helpers;

namespace Graphics.Objects
{
    [DataContract(Name = "GButton", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GButton")]
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        public GButton()
            : base()
        {
            // The combos are filled first so that index 1 refers to an existing entry, the second
            // option of each list.
            PopulateTextAlignOptions();
            textVerticalAlign.SelectedIndex = 1;
            textHorizontalAlign.SelectedIndex = 1;

            // The default caption is the literal expression "Button".
            expression.Expression = "Button";
            expression.AcceptDoubleTagIdentifier = true;

            expression.HasLanguage = true;

            // Each side is stored twice: the tag expression holds the editable text, and the
            // numeric field is what CreateComponent reads when it builds the style. The idle
            // default of 1,1,2,2 makes the right and bottom edges heavier than the top and left.
            borderThickness = new GButtonThickness(false);
            borderThickness._TopTag.Expression = "1";
            borderThickness._LeftTag.Expression = "1";
            borderThickness._RightTag.Expression = "2";
            borderThickness._BottomTag.Expression = "2";
            borderThickness._Left = 1;
            borderThickness._Top = 1;
            borderThickness._Right = 2;
            borderThickness._Bottom = 2;

            // The pressed default is 1 on every side, so on press the right and bottom edges
            // shrink from 2 to 1.
            pressedBorderThickness = new GButtonThickness(true);
            pressedBorderThickness._TopTag.Expression = "1";
            pressedBorderThickness._LeftTag.Expression = "1";
            pressedBorderThickness._RightTag.Expression = "1";
            pressedBorderThickness._BottomTag.Expression = "1";
            pressedBorderThickness._Left = 1;
            pressedBorderThickness._Top = 1;
            pressedBorderThickness._Right = 1;
            pressedBorderThickness._Bottom = 1;

            cornerRadius.CornerRadius = 0;

            backgroundBrush.SelectedBrush = Brushes.White;
            foregroundBrush.SelectedBrush = Brushes.Black;
            foregroundBrush.ShowImage = Visibility.Collapsed;
            borderBrush.SelectedBrush = Brushes.Black;
            mouseOverBrush.SelectedBrush = Brushes.Transparent;
            pressedBrush.SelectedBrush = Brushes.Transparent;

            esignConfig.HasEsign = false;

            PopulateTextWrappingOptions();

            // Index 1 selects "Standard" from this three-entry list.
            buttonType.Options = new List<string>() { "Momentary", "Standard", "Toggle" };
            buttonType.SelectedIndex = 1;

            setTags = new GSetTags();

            // A text-only content style has no use for a source file, so the file browser starts
            // disabled.
            if (buttonContentStyle.ContentStyle.SelectedValue == StringTable.ContentStyleOnlyText)
            {
                buttonContentStyle.SrcFile.SrcEnabled = false;
            }
        }

        /// <summary>
        /// The serializer matches each member by its Name, not by the field name, so a Name must
        /// stay unchanged for stored objects to load.
        /// </summary>
        [DataMember(Name = "SrcFile")]
        private GBrowser srcFileBrowser = new GBrowser();

        [DataMember(Name = "ContentStyle")]
        private GPropCombo contentStyleCombo = new GPropCombo();

        /// <summary>
        /// IsRequired = false lets data that lacks this member still deserialize, leaving the field
        /// at its initializer.
        /// </summary>
        [DataMember(Name = "ToggleButton", IsRequired = false)]
        private GPropBool toggleButtonFlag = new GPropBool();

        [DataMember(Name = "Tag", IsRequired = false)]
        private GPropEditTag tagEditor = new GPropEditTag();

        [DataMember(Name = "Format")]
        private GFont fontFormat = new GFont();

        [DataMember(Name = "Expression")]
        private GExpr expression = new GExpr();

        [DataMember(Name = "ButtonContentStyle")]
        private GButtonContentStyle buttonContentStyle = new GButtonContentStyle();

        [DataMember(Name = "ButtonAction")]
        private GButtonAction buttonAction = new GButtonAction();

        [DataMember(Name = "ButtonToggleButton")]
        private GButtonToggleButton toggleButton = new GButtonToggleButton();

        [DataMember(Name = "ButtonMomentaryButton")]
        private GButtonMomentaryButton momentaryButton = new GButtonMomentaryButton();

        [DataMember(Name = "BorderThickness")]
        private GButtonThickness borderThickness = new GButtonThickness(false);

        [DataMember(Name = "PressedBorderThickness")]
        private GButtonThickness pressedBorderThickness = new GButtonThickness(true);

        [DataMember(Name = "CornerRadius")]
        private GCornerRadius cornerRadius = new GCornerRadius();

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush = new GPropBrush();

        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foregroundBrush = new GPropBrush();

        [DataMember(Name = "BorderBrush", IsRequired = false)]
        private GPropBrush borderBrush = new GPropBrush();

        [DataMember(Name = "MouseOverBrush", IsRequired = false)]
        private GPropBrush mouseOverBrush = new GPropBrush();

        [DataMember(Name = "PressedBrush", IsRequired = false)]
        private GPropBrush pressedBrush = new GPropBrush();

        [DataMember(Name = "TextWrapping")]
        private GPropCombo textWrapping = new GPropCombo();

        /// <summary>
        /// The object starts on the default decimal setting rather than on a count of its own.
        /// </summary>
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };

        [DataMember(Name = "SetTags")]
        private GSetTags setTags = new GSetTags();

        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig = new GEsignConfig();

        [DataMember(Name = "ButtonType")]
        private GPropCombo buttonType = new GPropCombo();

        [DataMember(Name = "TextVertcialAlign", IsRequired = false)]
        private GPropCombo textVerticalAlign = new GPropCombo();

        [DataMember(Name = "TextHorizontalAlign", IsRequired = false)]
        private GPropCombo textHorizontalAlign = new GPropCombo();
        
        /// <summary>
        /// Created once in CreateComponent and returned as the visual component on every later
        /// call.
        /// </summary>
        private UniformGrid layoutGrid;

        /// <summary>
        /// Either a Button or a ToggleButton, created lazily. BuildButtonStyle dereferences it and
        /// its Style, so the Change methods fail if they run before CreateComponent.
        /// </summary>
        private FrameworkElement buttonElement;

        private bool isKeyHeld = false;
        private bool isHoldActive = false;
        private System.Threading.Timer _timer;

        private GBrushes brushes;

        [Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                return StringTable.GButton_NamePrefix;
            }
        }

        /// <summary>
        /// Returns null once the object is disposed. Otherwise it reuses any existing element and
        /// grid, so repeated calls restyle the same controls.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            BrushConverter conv = new BrushConverter();

            // The toggle flag chooses the control type only while no element exists. An element
            // that was already created as a Button stays a Button, and the ClickMode line is
            // skipped for it.
            if (ButtonToggleButton.ToggleButton.Value)
            {
                if (buttonElement == null)
                {
                    buttonElement = new ToggleButton();
                }
                // ClickMode.Press makes the toggle switch state on mouse down rather than on
                // release.
                if (buttonElement is ToggleButton)
                    ((ToggleButton)buttonElement).ClickMode = ClickMode.Press;
            }
            else if (buttonElement == null)
            {
                buttonElement = new Button();
            }

            // Every argument has a value here, so BuildButtonStyle never falls back to reading the
            // previous style on this path.
            buttonElement.Style = BuildButtonStyle(new Thickness(borderThickness._Left, borderThickness._Top, borderThickness._Right, borderThickness._Bottom),
                                                   new Thickness(pressedBorderThickness._Left, pressedBorderThickness._Top, pressedBorderThickness._Right, pressedBorderThickness._Bottom),
                                                   new CornerRadius(cornerRadius.CornerRadius),
                                                   borderBrush.SelectedBrush);

            ((ButtonBase)buttonElement).FontFamily = fontFormat.GetFontFamily();
            fontFormat.Load((ButtonBase)buttonElement);

            // The tag editor is enabled only for toggle buttons, and the action's tag picker
            // follows the currently selected action target.
            ButtonToggleButton.Tag.IsEnabled = ButtonToggleButton.ToggleButton.Value;
            ButtonAction.ScreenTagsPicker.Target = ButtonAction.ActionTarget.SelectedValue;

            // Each brush is copied onto the control only when its property returns a value, so a
            // missing brush leaves the style's own value in place.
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

            buttonElement.MouseEnter += new MouseEventHandler(HandleMouseOverUpdate);

            buttonElement.MouseLeave += new MouseEventHandler(HandleMouseLeaveUpdate);

            // Preview events tunnel, so these handlers run before the button processes the click.
            buttonElement.PreviewMouseDown += new MouseButtonEventHandler(ApplyPressedVisual);

            buttonElement.PreviewMouseUp += new MouseButtonEventHandler(UpdateHoverVisual);

            if (layoutGrid == null)
            {
                // A background with alpha 1 of 255 is practically invisible but, unlike a null
                // background, makes the whole grid area hit-testable.
                layoutGrid = new UniformGrid { Background = (Brush)conv.ConvertFromString("#01FFFFFF") };

                layoutGrid.Children.Add(buttonElement);

                // The size handler is attached only outside runtime and only when the object is
                // not subscribed.
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    layoutGrid.SizeChanged += new SizeChangedEventHandler(OnButtonSizeChanged);
                }

                // LayoutUpdated fires after every layout pass, so the wrap refresh runs often.
                layoutGrid.LayoutUpdated += new EventHandler(OnWrapRefresh);
            }

            return layoutGrid;
        }

        /// <summary>
        /// A null argument means "keep the current value". The value is then read from the BasedOn
        /// level of the element's existing style, where earlier calls stored it. For example,
        /// ChangeBorderThickness(3,3,3,3) passes only the idle thickness, so the corner radius
        /// comes from the CornerRadius setter and the pressed thickness from the IsPressed trigger.
        /// </summary>
        private Style BuildButtonStyle(Thickness? orginalBorderThickness, Thickness? triggerBorderThickness, CornerRadius? cornerRadius, Brush standardBrush)
        {
            Style style = buttonElement.Style;

            // The setters are scanned only when the idle thickness or the corner radius is
            // missing. Each of these values is taken from the first setter that matches its
            // property name.
            if (!orginalBorderThickness.HasValue || !cornerRadius.HasValue)
            {
                foreach (Setter s in style.BasedOn.Setters)
                {
                    if (s.Property.Name == "BorderThickness" && !orginalBorderThickness.HasValue)
                        orginalBorderThickness = (Thickness)s.Value;
                    else if (s.Property.Name == "CornerRadius" && !cornerRadius.HasValue)
                        cornerRadius = (CornerRadius)s.Value;
                }
            }
            if (!triggerBorderThickness.HasValue)
            {
                // Only the IsPressed trigger is used, and within it the last BorderThickness
                // setter wins.
                foreach (Trigger t in style.BasedOn.Triggers)
                {
                    if (t.Property.Name == "IsPressed" && !triggerBorderThickness.HasValue)
                    {
                        foreach (Setter s in t.Setters)
                        {
                            if (s.Property.Name == "BorderThickness")
                            {
                                triggerBorderThickness = (Thickness)s.Value;
                            }
                        }
                    }
                }
            }

            // The style has two levels: bStyle derives from the shared "ButtonStyle", and the
            // returned style derives from bStyle. New setters go into bStyle (style.BasedOn),
            // which is exactly where the scan above looks on the next call.
            Style bStyle = new Style(typeof(ButtonBase), GetObjectStyle("ButtonStyle"));
            style = new Style(typeof(ButtonBase), bStyle);

            Setter scr = new Setter(Border.CornerRadiusProperty, cornerRadius);
            Setter sob = new Setter(Border.BorderThicknessProperty, orginalBorderThickness);
            Setter stb = new Setter(Border.BorderThicknessProperty, triggerBorderThickness);

            Trigger trb = new Trigger();
            trb.Value = true;
            trb.Property = ButtonBase.IsPressedProperty;
            trb.Setters.Add(stb);

            style.BasedOn.Setters.Add(scr);
            style.BasedOn.Setters.Add(sob);
            style.BasedOn.Triggers.Add(trb);

            // The checked state reuses the pressed thickness, so a latched toggle keeps looking
            // pressed.
            if (ButtonToggleButton.ToggleButton.Value)
            {
                Trigger trtb = new Trigger();
                trtb.Value = true;
                trtb.Property = ToggleButton.IsCheckedProperty;
                trtb.Setters.Add(stb);
                style.BasedOn.Triggers.Add(trtb);
            }

            return style;
        }

        /// <summary>
        /// Replaces only the pressed thickness. The idle thickness and the corner radius are
        /// recovered from the current style.
        /// </summary>
        public void ChangeBorderThicknessPressed(int left, int top, int right, int bottom)
        {
            buttonElement.Style = BuildButtonStyle(null, new Thickness(left, top, right, bottom), null, null);
        }

        public void ChangeBorderThickness(int left, int top, int right, int bottom)
        {
            Thickness t = new Thickness(left, top, right, bottom);
            // Any local BorderThickness is cleared, because a local value would take precedence
            // over the style's idle setter and its pressed and checked triggers.
            buttonElement.Style = BuildButtonStyle(t, null, null, null);
            // The as-cast yields null for a non-ButtonBase element, and the clear is then skipped.
            ButtonBase b = buttonElement as ButtonBase;
            if (b != null)
            {
                b.ClearValue(Control.BorderThicknessProperty);
            }
        }
    }
}
