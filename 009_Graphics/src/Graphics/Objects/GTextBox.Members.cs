/*
 * Holds the saved settings of a text box object, builds its WPF input control, keeps that control
 * in step with the settings and the expression's value, and passes typed input back through the
 * expression. The constructor and deserialization both run InitializeSettings, so each serialized
 * setting field declared here is non-null before other members read it. CreateComponent builds the
 * grid and input control once, and LoadComponentData pushes the brushes, font, text, style and
 * alignment onto the shown control. At run time SetNotificationChange hooks ProcessPropertyChanged
 * onto the observed settings, Subscribe refreshes the text once it is activated, and
 * PreviewKeyDown handles Enter and Escape. Clone copies each setting and drops the WPF elements,
 * so a copy builds its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// The text box: declared by no piece but in part (the pieces hold its web export, its property
    /// handler and its Dispose), written from its callers: the saved settings the pieces and
    /// TextBoxScript read, the WPF element (a grid holding a TextBox, or a PasswordBox in password mode),
    /// the writing of the typed value to the expression's tag (Enter; with the value limits and the
    /// e-signature), and what every object overrides (script wrapper, clone, validation).
    /// The pieces name the same fields in two ways: GTextBox.6.cs's names are the fields, GTextBox.5.cs's
    /// (its Dispose) and the script piece's are ref properties over them.
    /// </summary>
    [DataContract(Name = "GTextBox", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GTextBox")]
    public partial class GTextBox
    {
        /// <summary>
        /// The DataMember names are the keys in saved screens: a field can be renamed freely, but
        /// changing a Name stops older screens from loading into that field.
        /// </summary>
        [DataMember(Name = "Expression")]
        private GExpr expressionValue;

        [DataMember(Name = "Format")]
        private GFont format;

        /// <summary>
        /// IsRequired = false lets screens saved without this member still load; the field then
        /// stays null until InitializeSettings fills it in.
        /// </summary>
        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foreground;

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush background;

        [DataMember(Name = "BorderBrush", IsRequired = false)]
        private GPropBrush borderBrush;

        [DataMember(Name = "CornerRadius")]
        private GCornerRadius cornerRadius;

        [DataMember(Name = "TextAlign")]
        private GPropCombo textAlign;

        [DataMember(Name = "TextVerticalAlign", IsRequired = false)]
        private GPropCombo textVerticalAlign;

        [DataMember(Name = "TextWrapping")]
        private GPropCombo textWrapping;

        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;

        [DataMember(Name = "Password")]
        private GPropBool password;

        [DataMember(Name = "ValueLimits", IsRequired = false)]
        private GValueLimits valueLimits;

        [DataMember(Name = "Esign")]
        private GEsignConfig esign;

        // The grid of the component and the input control in it (a TextBox, or a PasswordBox).
        private Panel ContentPanel;
        /// <summary>
        /// Typed as Control because it holds either a TextBox or a PasswordBox, chosen from
        /// password.Value only when CreateComponent first builds the grid.
        /// </summary>
        private Control InputControl;
        /// <summary>
        /// Created lazily by _Brushes and cleared in Clone, so each object gets its own.
        /// </summary>
        private GBrushes brushes;
        /// <summary>
        /// Not a data member, so a deserialized object does not get this initializer;
        /// OnTextBoxDeserialized sets it back to true.
        /// </summary>
        private bool limitStatus = true;

        // GTextBox.5.cs's and GTextBox.4.cs's names of the fields above.
        private ref GExpr expressionHolder => ref expressionValue;
        private ref GPropBrush firstExpressionProperty => ref foreground;
        private ref GPropBrush secondExpressionProperty => ref background;
        private ref GPropBrush thirdExpressionProperty => ref borderBrush;
        private ref GCornerRadius firstObservedProperty => ref cornerRadius;
        private ref GPropCombo secondObservedProperty => ref textAlign;
        private ref GPropCombo thirdObservedProperty => ref textWrapping;
        private ref GNumberOfDecimals fourthObservedProperty => ref numberOfDecimals;
        private ref GFont fifthObservedProperty => ref format;
        private ref GPropBool sixthObservedProperty => ref password;
        private ref GPropBool seventhObservedProperty => ref selectAllText;
        private ref GPropCombo eighthObservedProperty => ref textVerticalAlign;
        private ref GEsignConfig ninthObservedProperty => ref esign;
        private ref GValueLimits rangeProperty => ref valueLimits;
        private ref Panel hostPanel => ref ContentPanel;
        /// <summary>
        /// Not a ref: the getter yields null when the input control is a PasswordBox, and the
        /// setter replaces InputControl outright.
        /// </summary>
        private TextBox textBox { get { return InputControl as TextBox; } set { InputControl = value; } }
        private ref GBrushes pendingReference => ref brushes;

        public GTextBox()
        {
            // Must run first, because the assignments below write into the objects it creates.
            InitializeSettings();
            expressionValue.Expression = "";
            foreground.SelectedBrush = Brushes.Black;
            background.SelectedBrush = Brushes.White;
            borderBrush.SelectedBrush = Brushes.Gray;
            textAlign.SelectedIndex = 0;
            // Index 1 is Center in the Top/Center/Bottom options; ApplyTextAlignment also treats
            // every index other than 0 and 2 as Center.
            textVerticalAlign.SelectedIndex = 1;
            // WPF numbers TextWrapping as WrapWithOverflow = 0, NoWrap = 1, Wrap = 2, so this
            // stores 1, the second entry of the options list.
            textWrapping.SelectedIndex = (int)System.Windows.TextWrapping.NoWrap;
        }

        /// <summary>
        /// DataContractSerializer runs neither constructors nor field initializers, so this hook is
        /// the only place where a loaded object gets its defaults and options.
        /// </summary>
        [OnDeserialized]
        private void OnTextBoxDeserialized(StreamingContext context)
        {
            InitializeSettings();
            // limitStatus is not serialized and comes back false after loading, so it is reset to
            // the constructor's value.
            limitStatus = true;
        }

        /// <summary>
        /// Makes the settings a saved screen lacks (the serializer runs no constructor) and gives the
        /// choices their options.
        /// </summary>
        private void InitializeSettings()
        {
            // Each ??= keeps a loaded value and creates only what is missing, so the method is
            // safe to run both after construction and after loading.
            expressionValue ??= new GExpr();
            format ??= new GFont();
            foreground ??= new GPropBrush();
            background ??= new GPropBrush();
            borderBrush ??= new GPropBrush();
            cornerRadius ??= new GCornerRadius();
            textAlign ??= new GPropCombo();
            // The defaults given to a missing member match the constructor's choices (Center,
            // NoWrap), so an older screen lacking them looks like a new box.
            textVerticalAlign ??= new GPropCombo { SelectedIndex = 1 };
            textWrapping ??= new GPropCombo { SelectedIndex = (int)System.Windows.TextWrapping.NoWrap };
            numberOfDecimals ??= new GNumberOfDecimals() { UseDefault = true };
            password ??= new GPropBool();
            valueLimits ??= new GValueLimits();
            esign ??= new GEsignConfig();

            // Set unconditionally, so these flags hold whether the expression was loaded or newly
            // made.
            expressionValue.PropertyName = "Expression";
            expressionValue.HasLanguage = true;
            foreground.ShowImage = Visibility.Collapsed;
            // The options in the order of the WPF enums the indexes are cast to.
            textAlign.Options = new List<string> { "Left", "Right", "Center", "Justify" };
            // Unlike the other two lists, this one is not cast to an enum: ApplyTextAlignment maps
            // 0 to Top, 2 to Bottom and everything else to Center.
            textVerticalAlign.Options = new List<string> { StringTable.TextAlignTop, StringTable.TextAlignCenter, StringTable.TextAlignBottom };
            // The order must match the TextWrapping values 0, 1 and 2, because UpdateTextBoxStyle
            // casts the selected index directly.
            textWrapping.Options = new List<string> { StringTable.TextWrappingWrapWithOverflow, StringTable.TextWrappingNoWrap, StringTable.TextWrappingWrap };
            // Value limits cannot be set in password mode; LoadComponentData applies the same rule
            // again whenever the component is loaded.
            valueLimits.IsPropEnabled = !password.Value;
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_Expression")]
        [AttributeDescription("Description_Expression")]
        [AttributeTooltip("PropertyGrid_Config_Text")]
        public GExpr Expression
        {
            get { return expressionValue; }
            set { expressionValue = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return format; }
            set { format = value; }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get { return foreground; }
            // Only the three brush setters raise changing and changed notifications; the other
            // setting setters assign the field without any notification.
            set { SetChanging("TBForeground"); foreground = value; SetChanged("Foreground"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return background; }
            set { SetChanging("TBBackground"); background = value; SetChanged("Background"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Border")]
        [AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeDescription("Description_BorderColor")]
        [Browsable(false)]
        public GPropBrush BorderBrush
        {
            get { return borderBrush; }
            set { SetChanging("TBBorderBrush"); borderBrush = value; SetChanged("BorderBrush"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal this returns null and does not recreate the brushes object.
                if (disposed)
                    return null;
                // Built on the first read and reused on every read after that.
                return brushes ??= new GBrushes(this);
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)6)]
        [AttributeDisplayName("DisplayName_ButtonCornerRadius")]
        [AttributeDescription("Description_ButtonCornerRadius")]
        [AttributeTooltip("PropertyGrid_Config_CornerRadius")]
        public GCornerRadius CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_HorizontalAlignment")]
        [AttributeDescription("Description_HorizontallAlignment")]
        public GPropCombo TextAlign
        {
            get { return textAlign; }
            set { textAlign = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_VerticalAlignment")]
        [AttributeDescription("Description_VerticalAlignment")]
        public GPropCombo TextVerticalAlign
        {
            get { return textVerticalAlign; }
            set { textVerticalAlign = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_TextWrapping")]
        [AttributeDescription("Description_TextWrapping")]
        [AttributeTooltip("PropertyGrid_Config_TextWrapping")]
        public GPropCombo TextWrapping
        {
            get { return textWrapping; }
            set { textWrapping = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)9)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get { return numberOfDecimals; }
            set { numberOfDecimals = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)7)]
        [AttributeDisplayName("DisplayName_Password")]
        public GPropBool Password
        {
            get { return password; }
            set { password = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)8)]
        [AttributeDisplayName("DisplayName_Limit")]
        [AttributeDescription("Description_Limit")]
        public GValueLimits ValueLimits
        {
            get { return valueLimits; }
            set { valueLimits = value; }
        }

        /// <summary>
        /// The value limits as the web export's script reads them (GTextBox.4.cs).
        /// </summary>
        [Browsable(false)]
        public GValueLimits ScriptValueLimits
        {
            // The same GValueLimits object as ValueLimits, exposed read-only and hidden from the
            // property grid.
            get { return valueLimits; }
        }

        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        [OrderCategory((short)5)]
        [AttributeDescription("Description_Esign")]
        public GEsignConfig Esign
        {
            get { return esign; }
            set { esign = value; }
        }

        /// <summary>
        /// True while the value shown lies within the value limits (UpdateLimitStatus).
        /// </summary>
        [Browsable(false)]
        public bool LimitStatus
        {
            // Written by PreviewKeyDown on each checked Enter and reset to true after
            // deserialization.
            get { return limitStatus; }
            set { limitStatus = value; }
        }

        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            get
            {
                // Only expressions reading a tag ('@') or a screen tag ('#') are numbers to format.
                string expr = expressionValue.Expr ?? "";
                // For example "@Tank1" and "#Speed" give true, while "Hello" or a null Expr
                // (treated as "") give false.
                return expr.StartsWith('@') || expr.StartsWith('#');
            }
        }

        /// <summary>
        /// The value limits as the web export's text box takes them: enabled, and the limits when they
        /// are numbers (the expressions' handlers set them otherwise).
        /// </summary>
        [Browsable(false)]
        public string HTMLValueLimits
        {
            get
            {
                // The invariant culture keeps '.' as the decimal separator, so 2.5 becomes "2.5"
                // even under a comma culture, and a limit without a parsed value becomes the
                // literal null.
                string min = valueLimits.ParsedMin.HasValue ? valueLimits.ParsedMin.Value.ToString(CultureInfo.InvariantCulture) : "null";
                string max = valueLimits.ParsedMax.HasValue ? valueLimits.ParsedMax.Value.ToString(CultureInfo.InvariantCulture) : "null";
                // For example, enabled limits of 0 to 100 give "{ enabled: true, min: 0, max: 100
                // }"; in password mode enabled is false even when the limits are on.
                return "{ enabled: " + (valueLimits.Enabled && !password.Value ? "true" : "false") + ", min: " + min + ", max: " + max + " }";
            }
        }

        #endregion

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            // After disposal no element is built and null is returned.
            if (disposed)
                return null;

            // The grid and control are built only once; later calls return the same grid, so
            // changing Password later does not swap a TextBox for a PasswordBox here.
            if (ContentPanel == null)
            {
                ContentPanel = new Grid();
                InputControl = password.Value ? new PasswordBox() : new TextBox();
                ContentPanel.Children.Add(InputControl);
                // The handlers stay attached to this control for its whole life; none of these
                // members detach them.
                InputControl.PreviewMouseLeftButtonDown += TextBox_PreviewMouseLeftButtonDown;
                InputControl.GotKeyboardFocus += TextBox_GotKeyboardFocus;
                InputControl.PreviewKeyDown += PreviewKeyDown;
            }
            return ContentPanel;
        }

        protected override void LoadComponentData()
        {
            // If CheckViability fails, neither the base data nor any setting is loaded.
            if (!CheckViability())
                return;
            base.LoadComponentData();

            // This may be the control inside the designer's wrapper rather than InputControl, so
            // all setting work goes through UpdateControl.
            Control control = UpdateControl();
            if (control == null)
                return;
            // A brush marked DynamicChanged is skipped so that the colour set by its expression is
            // not overwritten with the static choice.
            if (!foreground.DynamicChanged)
                control.Foreground = foreground.SelectedBrush;
            if (!background.DynamicChanged)
                control.Background = background.SelectedBrush;
            if (!borderBrush.DynamicChanged)
                control.BorderBrush = borderBrush.SelectedBrush;
            control.FontFamily = format.GetFontFamily();
            format.Load(control);
            valueLimits.IsPropEnabled = !password.Value;
            // The read-only state is applied only while subscribed, that is at run time.
            if (IsSubscribed)
                UpdateReadOnlyState();

            UpdateText();
            UpdateTextBoxStyle();
            ApplyTextAlignment();
        }

        /// <summary>
        /// The input control shown: in the designer the one inside its wrapper.
        /// </summary>
        private Control UpdateControl()
        {
            // Only the wrapper's first child is tested; if it is missing or is not a Control, the
            // method falls back to InputControl, which is null before CreateComponent runs.
            if (ContentControlComponent is Panel panel && panel.Children.Count > 0 && panel.Children[0] is Control shown)
                return shown;
            return InputControl;
        }

        public Control GetPreviewObject()
        {
            // The value of Component is discarded; it is read only for what its getter does before
            // the control is picked.
            _ = Component;
            return UpdateControl();
        }

        /// <summary>
        /// Shows the expression's value (a language text where the expression is one) in the input
        /// control.
        /// </summary>
        private void UpdateText()
        {
            Control control = UpdateControl();
            if (control == null)
                return;

            string text;
            // Language text is used at design time, or at run time when the expression is marked
            // as language; otherwise the expression is converted to text.
            if (LanguageHelper.IsLanguageEnabled && (!IsSubscribed || expressionValue.IsLanguage))
                text = LanguageHelper.GetLanguageValue(expressionValue.Expr);
            else
                text = ConvertGExprToText(expressionValue);

            if (control is TextBox box)
            {
                // The text is assigned only when it differs, so an unchanged value raises no
                // TextChanged and leaves the caret and selection where they are.
                if (box.Text != text)
                    box.Text = text;
            }
            else if (control is PasswordBox passwordBox && passwordBox.Password != text)
            {
                passwordBox.Password = text;
            }
        }

        /// <summary>
        /// The text box's style: the screen's text box style with the corner radius of its border and
        /// the wrapping chosen (a text that wraps also takes line breaks).
        /// </summary>
        private void UpdateTextBoxStyle()
        {
            Control control = UpdateControl();
            if (control == null)
                return;

            // A new style is built on every call, based on the screen's TextBoxStyle or
            // PasswordBoxStyle, and replaces whatever style the control had.
            Style style = new Style(control.GetType(), GetObjectStyle(control is PasswordBox ? "PasswordBoxStyle" : "TextBoxStyle"));
            Style borderStyle = new Style(typeof(Border));
            // A Border style placed in the style's resources applies implicitly to the Border
            // inside the control template, which gives it the chosen corner radius.
            borderStyle.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(cornerRadius.CornerRadius)));
            style.Resources.Add(typeof(Border), borderStyle);
            if (control is TextBox)
            {
                // An index outside 0..2, such as -1 when nothing is selected, falls back to
                // NoWrap.
                System.Windows.TextWrapping wrapping = Enum.IsDefined(typeof(System.Windows.TextWrapping), textWrapping.SelectedIndex)
                    ? (System.Windows.TextWrapping)textWrapping.SelectedIndex : System.Windows.TextWrapping.NoWrap;
                style.Setters.Add(new Setter(TextBox.TextWrappingProperty, wrapping));
                // Example: index 2 gives Wrap and AcceptsReturn true, so Shift+Enter inserts a
                // line break (PreviewKeyDown lets it through), while a plain Enter still commits
                // the value.
                style.Setters.Add(new Setter(TextBox.AcceptsReturnProperty, wrapping != System.Windows.TextWrapping.NoWrap));
            }
            control.Style = style;
        }

        /// <summary>
        /// Horizontal (Left, Right, Center, Justify) and vertical (Top, Center, Bottom) alignment of the text.
        /// </summary>
        private void ApplyTextAlignment()
        {
            Control control = UpdateControl();
            if (control == null)
                return;

            // A negative index counts as 0. TextAlignment numbers Left, Right, Center, Justify as
            // 0..3, matching the options, so index 2 gives Center.
            int horizontal = textAlign.SelectedIndex < 0 ? 0 : textAlign.SelectedIndex;
            // A PasswordBox, or a TextBox with an index above 3, goes to the else branch, where 1
            // is Right, 2 is Center and anything else, Justify included, is Left.
            if (control is TextBox box && Enum.IsDefined(typeof(TextAlignment), horizontal))
                box.TextAlignment = (TextAlignment)horizontal;
            else
                control.HorizontalContentAlignment = horizontal == 1 ? HorizontalAlignment.Right : horizontal == 2 ? HorizontalAlignment.Center : HorizontalAlignment.Left;

            // Example: 0 gives Top, 2 gives Bottom, and 1 or -1 give Center.
            control.VerticalContentAlignment = textVerticalAlign.SelectedIndex == 0 ? VerticalAlignment.Top
                : textVerticalAlign.SelectedIndex == 2 ? VerticalAlignment.Bottom : VerticalAlignment.Center;
        }

        #endregion

        #region Input

        // A click in the box selects its whole text when the box is set to do so (at run time).
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click on an unfocused box only focuses it and is marked handled, so no
            // caret is placed and the selection made in GotKeyboardFocus is kept.
            if (!IsSubscribed || !SelectAllText.Value || !(sender is Control control) || control.IsKeyboardFocusWithin)
                return;
            control.Focus();
            e.Handled = true;
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selection on focus happens only at run time and only when SelectAllText is on, for
            // both kinds of control.
            if (!IsSubscribed || !SelectAllText.Value)
                return;
            if (sender is TextBox box)
                box.SelectAll();
            else if (sender is PasswordBox passwordBox)
                passwordBox.SelectAll();
        }

        /// <summary>
        /// Enter writes the typed value to the expression (its first tag) when it lies within the value
        /// limits and the e-signature, where asked for, is given; Escape shows the expression's value again.
        /// </summary>
        private void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // At design time keys pass through untouched.
            if (!IsSubscribed)
                return;

            // Escape throws away what was typed by showing the expression's value again.
            if (e.Key == Key.Escape)
            {
                UpdateText();
                return;
            }
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;
            // In a box that accepts returns, Shift+Enter is left to the TextBox so that it inserts
            // a new line.
            if (sender is TextBox multiLine && multiLine.AcceptsReturn && Keyboard.Modifiers == ModifierKeys.Shift)
                return;

            // typed is null when the sender is neither a PasswordBox nor a TextBox; then, as when
            // the user lacks edit rights, nothing is written.
            string typed = sender is PasswordBox passwordBox ? passwordBox.Password : (sender as TextBox)?.Text;
            if (typed == null || !Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;

            if (valueLimits.Enabled && !password.Value)
            {
                // Parsing uses the current culture, so under a comma culture "12,5" reads as 12.5;
                // text that does not parse, such as "abc", counts as out of limits whatever
                // InRange would say.
                bool inRange = double.TryParse(typed, NumberStyles.Float, CultureInfo.CurrentCulture, out double number) && valueLimits.InRange(number);
                LimitStatus = inRange;
                if (!inRange)
                {
                    // An out-of-limits value is logged with the object's name, the shown text is
                    // reset, and the key is marked handled.
                    Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Warning, string.Format("{0}: {1}", Name.Text, StringTable.GTextBox_OutOfLimits));
                    UpdateText();
                    e.Handled = true;
                    return;
                }
            }

            // The e-signature is asked for only when auditing is enabled and the box has one
            // configured; a refused signature reverts the text, and nothing is assigned.
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled && HasEsign() && !EsignHelper.ShowEsignWindow(this, ""))
            {
                UpdateText();
                e.Handled = true;
                return;
            }

            // The typed text is assigned only after every check has passed; marking Enter handled
            // in the preview stops the control from also acting on the key.
            expressionValue.Expression = typed;
            e.Handled = true;
        }

        #endregion

        #region Run time

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // During application validation no change handlers are registered, but the brushes
            // below are still told whether the object is subscribed.
            if (!LogicalCompiler.ValidatingApplication)
            {
                // Brush and limit expressions are registered separately, on top of the observed
                // properties, so changes to their expressions also reach ProcessPropertyChanged.
                foreach (ICommonProperty property in ObservedProperties())
                    property.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                valueLimits.MinExpr.RegisterOnPropertyChanged(ProcessPropertyChanged);
                valueLimits.MaxExpr.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            foreground.SetNotificationChanges(IsSubscribed);
            background.SetNotificationChanges(IsSubscribed);
            borderBrush.SetNotificationChanges(IsSubscribed);

            // At run time, or once subscribed, the accept handler is removed; at design time it is
            // registered together with the changing handlers.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                expressionValue.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in ObservedProperties())
                    property.RegisterOnPropertyChanging(ProcessPropertyChanging);
                expressionValue.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            return true;
        }

        /// <summary>
        /// The settings whose changes the text box follows (GTextBox.6.cs's handler).
        /// </summary>
        private IEnumerable<ICommonProperty> ObservedProperties()
        {
            // Every setting whose change should redraw the box must be listed here, because
            // SetNotificationChange registers handlers only on this sequence.
            yield return expressionValue;
            yield return format;
            yield return foreground;
            yield return background;
            yield return borderBrush;
            yield return cornerRadius;
            yield return textAlign;
            yield return textVerticalAlign;
            yield return textWrapping;
            yield return numberOfDecimals;
            yield return password;
            yield return SelectAllText;
            yield return valueLimits;
            yield return esign;
        }

        /// <summary>
        /// At run time the settings change on the engine's thread (a tag's new value): the element is
        /// updated on its own thread, as GButton does.
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // In the designer the change is handled at once on the caller's thread.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                OnSourcePropertyChanged(sender, e);
                return;
            }
            // At run time the change is queued onto the element's dispatcher; if DispatcherObject
            // is null, the change is not applied.
            DispatcherObject?.BeginInvoke(new Action(() => OnSourcePropertyChanged(sender, e)));
        }

        public override void LoadContainer()
        {
            base.LoadContainer();
            // The same five expressions are detached in CleanContainer, so the two lists must stay
            // in step.
            expressionValue.Container = this;
            foreground.Expression.Container = this;
            background.Expression.Container = this;
            borderBrush.Expression.Container = this;
            valueLimits.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            expressionValue.Container = null;
            foreground.Expression.Container = null;
            background.Expression.Container = null;
            borderBrush.Expression.Container = null;
            valueLimits.Container = null;
        }

        public override void Subscribe(IEngine eng, bool activate)
        {
            // The base subscription comes first; the font, qualities and dynamic size of the
            // expression are subscribed after it.
            base.Subscribe(eng, activate);
            format.Subscribe(eng, activate);
            expressionValue.SubscribeQualities(eng, activate);
            expressionValue.SubscribeDynamicSize(eng, this, activate);
            // The display is refreshed only when activating an already built component, and the
            // limit status is refreshed only when limits are enabled.
            if (activate && _component != null)
            {
                UpdateReadOnlyState();
                UpdateText();
                if (valueLimits.Enabled)
                    UpdateLimitStatus();
            }
        }

        /// <summary>
        /// A tag of the expression changed size (a dynamic vector): the expression is subscribed again
        /// and its value shown.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            // An empty expression is not resubscribed. Only base.Subscribe is called, so the font,
            // qualities and dynamic-size subscriptions made by the override are not redone.
            if (!string.IsNullOrEmpty(expressionValue.Expr))
            {
                base.Subscribe(_engine, false);
                base.Subscribe(_engine, true);
            }
            UpdateText();
        }

        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            // Only expressions containing '#', which read screen tags, are refreshed when a screen
            // tag changes.
            if (expressionValue.Expr != null && expressionValue.Expr.Contains('#'))
                UpdateText();
        }

        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            // The initial value is shown only when the expression has no compiled logic or that
            // logic reads no tag.
            if (expressionValue.LogicalExpr == null || !expressionValue.LogicalExpr.HasTagExpression)
                expressionValue.Expression = expressionValue.InitialValue;
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(ITextBox);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::TextBoxScripts.TextBoxScript(this);
        }

        public override Size getDefaultSize()
        {
            // A new text box is 100 by 25 units.
            return new Size(100, 25);
        }

        public override string getIndex()
        {
            return "textbox";
        }

        public bool HasEsign()
        {
            // Null-safe: a box without an e-signature setting counts as having none.
            return esign != null && esign.HasEsign;
        }

        public override string GetAuditMessage()
        {
            // Empty text when there is no e-signature setting.
            return esign == null ? "" : esign.GetMessage();
        }

        public override bool HasError
        {
            get
            {
                // Only the expression and the three brushes add to the base error state; the other
                // settings are not checked here.
                return base.HasError || expressionValue.HasError || foreground.HasError || background.HasError || borderBrush.HasError;
            }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // The non-short-circuit & runs every validator, so every error is added to the list
            // even after one check has failed.
            return base.Validate(ref errors, fileName, filePath) &
                expressionValue.Validate(expressionValue.Expression, ref errors, "Expression", Name.Text, fileName) &
                foreground.Validate("", ref errors, "Foreground", Name.Text, fileName) &
                background.Validate("", ref errors, "Background", Name.Text, fileName) &
                borderBrush.Validate("", ref errors, "BorderBrush", Name.Text, fileName);
        }

        public override object Clone()
        {
            // Each setting is replaced with its own Clone below, so the copy does not hold the
            // same setting objects as the original.
            GTextBox clone = (GTextBox)base.Clone();
            clone.expressionValue = expressionValue.Clone() as GExpr;
            clone.format = format.Clone() as GFont;
            clone.foreground = foreground.Clone() as GPropBrush;
            clone.background = background.Clone() as GPropBrush;
            clone.borderBrush = borderBrush.Clone() as GPropBrush;
            clone.cornerRadius = cornerRadius.Clone() as GCornerRadius;
            clone.textAlign = textAlign.Clone() as GPropCombo;
            clone.textVerticalAlign = textVerticalAlign.Clone() as GPropCombo;
            clone.textWrapping = textWrapping.Clone() as GPropCombo;
            clone.numberOfDecimals = numberOfDecimals.Clone() as GNumberOfDecimals;
            clone.password = password.Clone() as GPropBool;
            clone.SelectAllText = SelectAllText.Clone() as GPropBool;
            clone.valueLimits = valueLimits.Clone() as GValueLimits;
            clone.esign = esign.Clone() as GEsignConfig;
            // The WPF elements and the brushes object are cleared so that the copy builds its own
            // on first use; a WPF element can have only one parent.
            clone.ContentPanel = null;
            clone.InputControl = null;
            clone.brushes = null;
            return clone;
        }

        #endregion
    }
}
