/*
 * Backs a radio button screen object with a Grid that holds one WPF RadioButton, and ties it to a
 * tag. The button shows as chosen while the tag holds the configured value, and choosing it writes
 * that value to the tag. Settings are serialized fields. Their defaults come from the constructor
 * or, after loading, from the deserialization hook, and both end by calling InitializeSettings.
 * CreateComponent builds the element once, LoadComponentData applies the brushes and then
 * UpdateRadioButton, and SetNotificationChange routes the settings' change events into
 * ProcessPropertyChanged. Subscribe and ProcessEvent refresh the choice from the engine, while the
 * mouse handler checks permission and e-signature before OnChecked writes the tag.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using RadioButton = System.Windows.Controls.RadioButton;

namespace Graphics.Objects
{
    /// <summary>
    /// The radio button: declared by no piece but in part (the pieces hold its web export and its property
    /// handler), written from its pieces and callers: its saved settings (the caption, the tag
    /// it reads and writes, the value it writes when chosen, font, brushes, e-signature, decimals), its
    /// element (a grid holding the RadioButton, as RadioButtonScript finds it), chosen while its tag holds
    /// its value, the value written to the tag when the operator chooses it, and what every object
    /// overrides. GRadioButton.3.cs's field names are the fields; GRadioButton.2.cs's names are ref
    /// properties over them.
    /// </summary>
    [DataContract(Name = "GRadioButton", Namespace = "Graphics.Objects")]
    public partial class GRadioButton
    {
        /// <summary>
        /// Caption expression. UpdateRadioButton shows its text or its language value, and
        /// NeedCheckDecimals looks at its first character.
        /// </summary>
        [DataMember(Name = "Text")]
        private GExpr textField;

        /// <summary>
        /// Tag the button reads and writes. Its Expression is compared with the chosen value and
        /// overwritten by it, and a non-empty Expr also names the button's group.
        /// </summary>
        [DataMember(Name = "Tag")]
        private GPropEditTag tagField;

        /// <summary>
        /// Value written to the tag when the button is chosen. IsTagOnValue compares it with the
        /// tag's value both as text and as a number.
        /// </summary>
        [DataMember(Name = "ValueIfSelected")]
        private GExpr valueField;

        /// <summary>
        /// Font of the caption. UpdateRadioButton takes its family and then calls Load on the
        /// button, and Subscribe subscribes it along with the object.
        /// </summary>
        [DataMember(Name = "Format")]
        private GFont format;

        /// <summary>
        /// E-signature settings. A click waits for the signature window only when HasEsign is set
        /// and auditing is enabled in the project settings.
        /// </summary>
        [DataMember(Name = "Esign")]
        private GEsignConfig esign;

        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;

        /// <summary>
        /// Brush for the button's text. LoadComponentData applies SelectedBrush only while
        /// DynamicChanged is unset. Because it is not required, older data without it still loads,
        /// and the deserialization hook fills in black.
        /// </summary>
        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foreground;

        /// <summary>
        /// Brush painted on the panel that hosts the button, not on the button itself.
        /// </summary>
        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush background;

        /// <summary>
        /// Brush set as the RadioButton's own Background.
        /// </summary>
        [DataMember(Name = "SelectionBorder", IsRequired = false)]
        private GPropBrush selectionBorder;

        /// <summary>
        /// Element fields. CreateComponent creates the grid and button together, _Brushes creates
        /// brushes lazily, and Clone clears all three so a copy never shares them.
        /// </summary>
        private Grid layoutGrid;
        private RadioButton radioButton;
        private GBrushes brushes;

        // GRadioButton.2.cs's names of the fields above.
        private ref GExpr _iDynamicText => ref textField;
        /// <summary>
        /// These return by ref, so assigning through one of these names replaces the field itself.
        /// </summary>
        private ref GFont FontFamily => ref format;
        private ref RadioButton ContentControl => ref radioButton;
        private ref GNumberOfDecimals cNumberOfDecimals => ref numberOfDecimals;

        /// <summary>
        /// Defaults for a new button: caption "RadioButton", value "1", no e-signature, default
        /// decimals, black text, a transparent grid and a white button background.
        /// </summary>
        public GRadioButton()
        {
            textField = new GExpr { Expression = "RadioButton" };
            tagField = new GPropEditTag();
            valueField = new GExpr { Expression = "1" };
            format = new GFont();
            esign = new GEsignConfig { HasEsign = false };
            numberOfDecimals = new GNumberOfDecimals { UseDefault = true };
            foreground = new GPropBrush { SelectedBrush = Brushes.Black };
            background = new GPropBrush { SelectedBrush = Brushes.Transparent };
            selectionBorder = new GPropBrush { SelectedBrush = Brushes.White };
            InitializeSettings();
        }

        /// <summary>
        /// DataContractSerializer creates objects without running the constructor, so any setting
        /// missing from the saved data is null here and is replaced. Note that the caption and
        /// value get empty expressions rather than the constructor's "RadioButton" and "1", while
        /// the brushes get the same defaults as a new button.
        /// </summary>
        [OnDeserialized]
        private void OnRadioButtonDeserialized(StreamingContext context)
        {
            textField ??= new GExpr();
            tagField ??= new GPropEditTag();
            valueField ??= new GExpr();
            format ??= new GFont();
            esign ??= new GEsignConfig();
            numberOfDecimals ??= new GNumberOfDecimals { UseDefault = true };
            foreground ??= new GPropBrush { SelectedBrush = Brushes.Black };
            background ??= new GPropBrush { SelectedBrush = Brushes.Transparent };
            selectionBorder ??= new GPropBrush { SelectedBrush = Brushes.White };
            InitializeSettings();
        }

        /// <summary>
        /// Dereferences every field it touches, so both callers run it only after all fields are
        /// assigned. A loaded button thus ends up with the same property names and flags as a new
        /// one.
        /// </summary>
        private void InitializeSettings()
        {
            textField.PropertyName = "Text";
            textField.HasLanguage = true;
            textField.AcceptDoubleTagIdentifier = true;
            tagField.PropertyName = "Tag";
            valueField.PropertyName = "ValueIfSelected";
            foreground.ShowImage = Visibility.Collapsed;
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_Text")]
        [AttributeDescription("Description_Text")]
        [AttributeTooltip("PropertyGrid_Config_Text")]
        public GExpr Text
        {
            get { return textField; }
            set { textField = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Tag")]
        [AttributeDescription("Description_Tag")]
        [AttributeTooltip("PropertyGrid_Config_ToggleButton_Tag")]
        public GPropEditTag Tag
        {
            get { return tagField; }
            set { tagField = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_SelectedValue")]
        [AttributeDescription("Description_SelectedValue")]
        [AttributeTooltip("PropertyGrid_Config_SelectedValue")]
        public GExpr ValueIfSelected
        {
            get { return valueField; }
            set { valueField = value; }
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

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        public GEsignConfig Esign
        {
            get { return esign; }
            set { esign = value; }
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

        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get { return foreground; }
            // The brush setters are wrapped in SetChanging and SetChanged, unlike the
            // configuration properties above, whose setters only assign.
            set { SetChanging("RBForeground"); foreground = value; SetChanged("Foreground"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return background; }
            set { SetChanging("RBBackground"); background = value; SetChanged("Background"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Selected")]
        [AttributeDisplayName("DisplayName_SelectedBrush")]
        [AttributeDescription("Description_SelectedBrush")]
        [Browsable(false)]
        public GPropBrush SelectionBorder
        {
            get { return selectionBorder; }
            set { SetChanging("RBSelectionBorder"); selectionBorder = value; SetChanged("SelectionBorder"); }
        }

        /// <summary>
        /// Returns null once the object is disposed. Otherwise one GBrushes is created on the first
        /// read and reused afterwards.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                if (disposed)
                    return null;
                return brushes ??= new GBrushes(this);
            }
        }

        /// <summary>
        /// True only when the caption expression begins with '@' or '#'. A null Expr counts as
        /// empty and gives false.
        /// </summary>
        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            get
            {
                string expr = textField.Expr ?? "";
                return expr.StartsWith('@') || expr.StartsWith('#');
            }
        }

        #endregion

        #region Component

        /// <summary>
        /// The grid, the button and their handlers are created on the first call only, so handlers
        /// are never hooked twice. Later calls return the same grid, and a disposed object gets
        /// null.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            if (layoutGrid == null)
            {
                layoutGrid = new Grid();
                radioButton = new RadioButton { VerticalContentAlignment = VerticalAlignment.Center };
                layoutGrid.Children.Add(radioButton);
                // Checked fires both for an operator's click and for IsChecked set in code;
                // OnChecked separates the two through IsTagOnValue.
                radioButton.Checked += OnChecked;
                radioButton.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            }
            return layoutGrid;
        }

        /// <summary>
        /// Returns early when CheckViability fails. A brush whose DynamicChanged is set keeps the
        /// colour its expression gave it instead of being reset to SelectedBrush.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();

            RadioButton button = GetPreviewObject();
            if (button == null)
                return;
            if (!foreground.DynamicChanged)
                button.Foreground = foreground.SelectedBrush;
            if (!selectionBorder.DynamicChanged)
                button.Background = selectionBorder.SelectedBrush;
            // The background goes to the panel hosting the button, so the whole box is painted. It
            // is skipped when the button has no Panel parent.
            if (!background.DynamicChanged && button.Parent is Panel host)
                host.Background = background.SelectedBrush;
            UpdateRadioButton();
        }

        /// <summary>
        /// Component is read first and its value discarded. Then the first child of
        /// ContentControlComponent is preferred when it is a RadioButton. Otherwise the radioButton
        /// field is returned, which stays null until CreateComponent runs.
        /// </summary>
        public RadioButton GetPreviewObject()
        {
            _ = Component;
            if (ContentControlComponent is Panel panel && panel.Children.Count > 0 && panel.Children[0] is RadioButton shown)
                return shown;
            return radioButton;
        }

        /// <summary>
        /// Shows the caption (a language text where it is one) in the screen's font, and the choice: the
        /// button is chosen while its tag holds its value. Buttons of one tag form one group.
        /// </summary>
        private void UpdateRadioButton()
        {
            RadioButton button = GetPreviewObject();
            if (button == null)
                return;

            string text;
            // The language lookup is used when languages are enabled and either the object is not
            // subscribed or the caption is marked as a language text. Otherwise the expression is
            // converted to its current text.
            if (LanguageHelper.IsLanguageEnabled && (!IsSubscribed || textField.IsLanguage))
                text = LanguageHelper.GetLanguageValue(textField.Expr);
            else
                text = ConvertGExprToText(textField);
            // WPF treats a single underscore in button content as an access-key marker, so each
            // underscore is doubled. For example, "Pump_1" becomes "Pump__1" and displays as
            // "Pump_1"; null text shows as empty.
            button.Content = (text ?? string.Empty).Replace("_", "__");
            button.FontFamily = format.GetFontFamily();
            format.Load(button);
            // WPF radio buttons sharing a GroupName uncheck one another. Buttons bound to the same
            // tag therefore form one group, and a button with no tag is grouped by its own name.
            button.GroupName = string.IsNullOrEmpty(tagField.Expr) ? Name?.Text : tagField.Expr;

            // IsChecked is driven only while subscribed. Setting it to true raises Checked, which
            // OnChecked ignores because the tag already holds the value, and setting it to false
            // clears the mark when the tag moves to another value.
            if (IsSubscribed)
                button.IsChecked = IsTagOnValue();
        }

        /// <summary>
        /// The tag holds the button's value (as text, or as the same number).
        /// </summary>
        private bool IsTagOnValue()
        {
            // Uses the two expressions' current Expression text. Null on either side means the
            // button is not chosen.
            string tagValue = tagField.Expression;
            string value = valueField.Expression;
            if (tagValue == null || value == null)
                return false;
            // The text comparison ignores case and surrounding spaces, so tag " ON " matches value
            // "on".
            if (string.Equals(tagValue.Trim(), value.Trim(), StringComparison.OrdinalIgnoreCase))
                return true;
            // Falls back to a numeric comparison in the current culture. With tag "1.0" and value
            // "1", the texts differ, but both parse to 1 and the button counts as chosen.
            return double.TryParse(tagValue, NumberStyles.Float, CultureInfo.CurrentCulture, out double a)
                && double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double b) && a == b;
        }

        #endregion

        #region Input

        /// <summary>
        /// Acts only while subscribed. Setting Handled on the preview event stops the click before
        /// the button is checked, so nothing reaches OnChecked or the tag.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsSubscribed)
                return;
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                e.Handled = true;
                return;
            }
            // The signature window is shown only when auditing is enabled and this button requires
            // an e-signature. A declined signature cancels the click the same way a missing
            // permission does.
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled && HasEsign() && !EsignHelper.ShowEsignWindow(this, ""))
                e.Handled = true;
        }

        /// <summary>
        /// Chosen (by the operator or a script): the button's value is written to its tag, unless the tag
        /// holds it already.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Returns when not subscribed, when no tag is configured, or when the tag already
            // holds the value. The last case covers IsChecked set by UpdateRadioButton and keeps
            // the tag from being written back.
            if (!IsSubscribed || string.IsNullOrEmpty(tagField.Expr) || IsTagOnValue())
                return;
            tagField.Expression = valueField.Expression;
        }

        // The background's animated image is put on the grid once the new background is in place.
        private void RefreshContentBackground() { background.CreateGifBackground(ContentControlComponent as Grid); }
        private void RefreshComponentBackground() { background.CreateGifBackground(Component as Grid); }
        private void RefreshContentDynamicBackground() { background.CreateGifBackground(ContentControlComponent as Grid); }
        private void RefreshComponentDynamicBackground() { background.CreateGifBackground(Component as Grid); }

        #endregion

        #region Run time

        /// <summary>
        /// Registers the change handlers unless the application is being validated. In the designer
        /// (not subscribed, not run time, not validating) it also registers the changing handlers
        /// and the caption's AcceptExpression. Always returns true.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // One array feeds both the changed and the changing registrations, so both always
            // cover the same settings.
            ICommonProperty[] observed = { textField, tagField, valueField, format, esign, numberOfDecimals, foreground, background, selectionBorder };

            if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in observed)
                    property.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // The brushes' expressions are separate objects from the brushes, so they are
                // registered on their own.
                foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                selectionBorder.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }
            // These run even while validating, unlike the registrations above.
            foreground.SetNotificationChanges(IsSubscribed);
            background.SetNotificationChanges(IsSubscribed);
            selectionBorder.SetNotificationChanges(IsSubscribed);

            // When subscribed or at run time, AcceptExpression is taken off the caption. Only the
            // designer branch hooks it.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                textField.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in observed)
                    property.RegisterOnPropertyChanging(ProcessPropertyChanging);
                textField.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            return true;
        }

        /// <summary>
        /// At run time the settings change on the engine's thread (a tag's new value): the element is
        /// updated on its own thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Outside run time the change is handled at once on the caller's thread. At run time
            // it is queued with BeginInvoke and runs later on the element's dispatcher, and
            // nothing runs when DispatcherObject is null.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                HandlePropertyChanged(sender, e);
                return;
            }
            DispatcherObject?.BeginInvoke(new Action(() => HandlePropertyChanged(sender, e)));
        }

        /// <summary>
        /// Points each expression the button evaluates at this object. CleanContainer clears
        /// exactly the same set, so an expression added here must be added there as well.
        /// </summary>
        public override void LoadContainer()
        {
            base.LoadContainer();
            textField.Container = this;
            tagField.Container = this;
            valueField.Container = this;
            foreground.Expression.Container = this;
            background.Expression.Container = this;
            selectionBorder.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            textField.Container = null;
            tagField.Container = null;
            valueField.Container = null;
            foreground.Expression.Container = null;
            background.Expression.Container = null;
            selectionBorder.Expression.Container = null;
        }

        /// <summary>
        /// The base subscribes first, then the font and the caption's and tag's qualities with the
        /// same flag. The element is refreshed only when activating and already created, so the
        /// mark matches the tag at once.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            base.Subscribe(eng, activate);
            format.Subscribe(eng, activate);
            textField.SubscribeQualities(eng, activate);
            tagField.SubscribeQualities(eng, activate);
            if (activate && _component != null)
                UpdateRadioButton();
        }

        /// <summary>
        /// A tag of the expressions changed size (a dynamic vector): they are subscribed again and the
        /// button shown.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            // Calls the base directly, so the font and quality subscriptions made by Subscribe are
            // not repeated. The unsubscribe comes first, so the expressions are subscribed afresh
            // before the button is refreshed.
            base.Subscribe(_engine, false);
            base.Subscribe(_engine, true);
            UpdateRadioButton();
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(IRadioButton);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::RadioButtonScripts.RadioButtonScript(this);
        }

        public override Size getDefaultSize()
        {
            // Size given to a new button: 100 wide and 20 high.
            return new Size(100, 20);
        }

        public override string getIndex()
        {
            return "radiobutton";
        }

        public bool HasEsign()
        {
            // False when no e-signature settings exist.
            return esign != null && esign.HasEsign;
        }

        public override string GetAuditMessage()
        {
            // Empty message when no e-signature settings exist.
            return esign == null ? "" : esign.GetMessage();
        }

        /// <summary>
        /// Copies every setting through its own Clone and clears the element and GBrushes fields,
        /// so the copy builds its own grid and button on its first CreateComponent.
        /// </summary>
        public override object Clone()
        {
            GRadioButton clone = (GRadioButton)base.Clone();
            clone.textField = textField.Clone() as GExpr;
            clone.tagField = tagField.Clone() as GPropEditTag;
            clone.valueField = valueField.Clone() as GExpr;
            clone.format = format.Clone() as GFont;
            clone.esign = esign.Clone() as GEsignConfig;
            clone.numberOfDecimals = numberOfDecimals.Clone() as GNumberOfDecimals;
            clone.foreground = foreground.Clone() as GPropBrush;
            clone.background = background.Clone() as GPropBrush;
            clone.selectionBorder = selectionBorder.Clone() as GPropBrush;
            clone.layoutGrid = null;
            clone.radioButton = null;
            clone.brushes = null;
            return clone;
        }

        #endregion
    }
}
