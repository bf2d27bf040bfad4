/*
 * Holds the settings of a screen label and turns them into a read-only WPF text box. The settings
 * are made and given defaults by the constructor, or filled in after loading by
 * InitializeSettings. CreateComponent builds the element once, and LoadComponentData then pushes
 * brushes, font, text and style onto it. At run time, changes from tags reach
 * ProcessPropertyChanged and are moved to the element's dispatcher before HandlePropertyChanged
 * updates only the affected part. Handlers are registered in SetNotificationChange and removed in
 * Dispose over the same ObservedProperties list, and Clone deep-copies every setting while leaving
 * the element to be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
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
    /// The label (a text, or a tag's value, shown on the screen): declared by no piece but in part (the
    /// pieces hold its web export), written from its callers: the saved settings the web export,
    /// GUserObject and ScriptLabel read, its element (a grid holding a read-only, borderless TextBox, as
    /// ScriptLabel finds it), the text shown from the expression (updated when a tag of it changes), and
    /// what every object overrides (script wrapper, clone, validation). A label with a Url opens it when
    /// clicked (AbstractGObjectWithAction).
    /// </summary>
    [DataContract(Name = "GLabel", Namespace = "Graphics.Objects")]
    public partial class GLabel
    {
        /// <summary>
        /// The text or tag expression whose value is shown; when language is enabled it may instead
        /// be a key for a language text (see UpdateText).
        /// </summary>
        [DataMember(Name = "Expression")]
        private GExpr expression;

        [DataMember(Name = "Format")]
        private GFont formatFont;

        /// <summary>
        /// May be absent from a saved screen; InitializeSettings then creates an empty brush, the
        /// same for the other members marked IsRequired = false.
        /// </summary>
        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foreground;

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush background;

        [DataMember(Name = "CornerRadius", IsRequired = false)]
        private GCornerRadius cornerRadius;

        [DataMember(Name = "TextAlign")]
        private GPropCombo textAlign;

        [DataMember(Name = "TextVerticalAlign", IsRequired = false)]
        private GPropCombo textVerticalAlign;

        [DataMember(Name = "TextWrapping")]
        private GPropCombo textWrapping;

        /// <summary>
        /// Count of decimals for numeric values; UseDefault is true when InitializeSettings has to
        /// create it.
        /// </summary>
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;

        /// <summary>
        /// Built lazily by CreateComponent and not serialized; Clone and Dispose set both element
        /// fields back to null so they are rebuilt or released.
        /// </summary>
        private Grid layoutGrid;
        private TextBox textElement;
        /// <summary>
        /// Created on first read of _Brushes, bound to this label.
        /// </summary>
        private GBrushes brushes;

        /// <summary>
        /// InitializeSettings must run first so every field exists before the defaults are set: the
        /// text "Label", black on transparent, left aligned, vertically centered (index 1), no
        /// wrapping.
        /// </summary>
        public GLabel()
        {
            InitializeSettings();
            expression.Expression = "Label";
            foreground.SelectedBrush = Brushes.Black;
            background.SelectedBrush = Brushes.Transparent;
            textAlign.SelectedIndex = 0;
            textVerticalAlign.SelectedIndex = 1;
            // Assigns the cast enum value, which is 1 for NoWrap, the middle entry of the options
            // list.
            textWrapping.SelectedIndex = (int)System.Windows.TextWrapping.NoWrap;
        }

        /// <summary>
        /// Settings read from the file are kept, since InitializeSettings only fills fields left
        /// null; a screen saved without TextVerticalAlign gets index 1, centered.
        /// </summary>
        [OnDeserialized]
        private void OnLabelDeserialized(StreamingContext context)
        {
            InitializeSettings();
        }

        /// <summary>
        /// Makes the settings a saved screen lacks (the serializer runs no constructor) and gives the
        /// choices their options.
        /// </summary>
        private void InitializeSettings()
        {
            expression ??= new GExpr();
            formatFont ??= new GFont();
            foreground ??= new GPropBrush();
            background ??= new GPropBrush();
            cornerRadius ??= new GCornerRadius();
            textAlign ??= new GPropCombo();
            // Matches the constructor's default so a loaded label lacking this setting shows the
            // same as a new one.
            textVerticalAlign ??= new GPropCombo { SelectedIndex = 1 };
            textWrapping ??= new GPropCombo { SelectedIndex = (int)System.Windows.TextWrapping.NoWrap };
            numberOfDecimals ??= new GNumberOfDecimals() { UseDefault = true };

            // Marks the main expression as one that may carry a language key and double tag
            // identifiers.
            expression.PropertyName = "Expression";
            expression.HasLanguage = true;
            expression.AcceptDoubleTagIdentifier = true;
            foreground.ShowImage = Visibility.Collapsed;
            // The web export reads the horizontal alignment by these values.
            textAlign.Options = new List<string> { "Left", "Center", "Right", "Justify" };
            textVerticalAlign.Options = new List<string> { StringTable.TextAlignTop, StringTable.TextAlignCenter, StringTable.TextAlignBottom };
            // In the order of the WPF enum the index is cast to.
            textWrapping.Options = new List<string> { StringTable.TextWrappingWrapWithOverflow, StringTable.TextWrappingNoWrap, StringTable.TextWrappingWrap };
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_Text")]
        [AttributeDescription("Description_Text")]
        [AttributeTooltip("PropertyGrid_Config_Text")]
        public GExpr Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return formatFont; }
            set { formatFont = value; }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get { return foreground; }
            // Raises change notifications around the assignment, unlike the plain setters of the
            // other settings.
            set { SetChanging("LForeground"); foreground = value; SetChanged("Foreground"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return background; }
            set { SetChanging("LBackground"); background = value; SetChanged("Background"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            // Returns null once the label is disposed; otherwise creates the wrapper on first read
            // and reuses it.
            get
            {
                if (disposed)
                    return null;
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

        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            // True when the expression starts with '@' or '#'; a null expression counts as empty
            // and gives false, as does "Label".
            get
            {
                string expr = expression.Expr ?? "";
                return expr.StartsWith('@') || expr.StartsWith('#');
            }
        }

        #endregion

        #region Component

        /// <summary>
        /// Returns null after disposal; otherwise the grid is built only on the first call and the
        /// same instance is returned each time.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            if (layoutGrid == null)
            {
                layoutGrid = new Grid();
                // Read-only, non-focusable and borderless so the text box acts as a plain label,
                // with an arrow cursor instead of the text caret.
                textElement = new TextBox
                {
                    IsReadOnly = true,
                    IsTabStop = false,
                    Focusable = false,
                    BorderThickness = new Thickness(0),
                    Cursor = System.Windows.Input.Cursors.Arrow
                };
                layoutGrid.Children.Add(textElement);
            }
            return layoutGrid;
        }

        /// <summary>
        /// Stops early if CheckViability fails or no text box exists yet; otherwise the text and
        /// style are applied after the base load and the brushes.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();

            TextBox box = ShownTextBox();
            if (box == null)
                return;
            // A brush already set from a dynamic expression (DynamicChanged) is not overwritten by
            // the static selection.
            if (!foreground.DynamicChanged)
                box.Foreground = foreground.SelectedBrush;
            if (!background.DynamicChanged)
                box.Background = background.SelectedBrush;
            // The family is set before formatFont.Load applies the rest of the font to the same
            // box.
            box.FontFamily = formatFont.GetFontFamily();
            formatFont.Load(box);
            UpdateText();
            UpdateStyle();
        }

        /// <summary>
        /// The text box shown: in the designer the one inside its wrapper.
        /// </summary>
        private TextBox ShownTextBox()
        {
            // Uses the first child of the wrapping panel when it is a TextBox; otherwise falls
            // back to the text box this label built.
            if (ContentControlComponent is Panel panel && panel.Children.Count > 0 && panel.Children[0] is TextBox shown)
                return shown;
            return textElement;
        }

        public TextBox GetPreviewObject()
        {
            // Component is read only for what reading it does; the value is discarded before the
            // shown text box is looked up.
            _ = Component;
            return ShownTextBox();
        }

        /// <summary>
        /// Shows the expression's value, or its language text where it is one.
        /// </summary>
        private void UpdateText()
        {
            TextBox box = ShownTextBox();
            if (box == null)
                return;
            string text;
            // The language text is used when language is enabled and either the label is not
            // subscribed to the engine or the expression is a language one; otherwise the value is
            // converted from the expression.
            if (LanguageHelper.IsLanguageEnabled && (!IsSubscribed || expression.IsLanguage))
                text = LanguageHelper.GetLanguageValue(expression.Expr);
            else
                text = ConvertGExprToText(expression);
            // Assigning only on a difference avoids a needless Text change and TextChanged event
            // on every refresh.
            if (box.Text != text)
                box.Text = text;
        }

        /// <summary>
        /// Alignment, wrapping and the rounded corners of the label's box.
        /// </summary>
        private void UpdateStyle()
        {
            TextBox box = ShownTextBox();
            if (box == null)
                return;

            // Matched against the option strings set in InitializeSettings; any other value, null
            // included, gives Left.
            switch (textAlign.SelectedValue)
            {
                case "Center": box.TextAlignment = TextAlignment.Center; break;
                case "Right": box.TextAlignment = TextAlignment.Right; break;
                case "Justify": box.TextAlignment = TextAlignment.Justify; break;
                default: box.TextAlignment = TextAlignment.Left; break;
            }
            // Index 0 gives Top and 2 gives Bottom; 1 or anything else, such as -1 when nothing is
            // selected, gives Center.
            box.VerticalContentAlignment = textVerticalAlign.SelectedIndex == 0 ? VerticalAlignment.Top
                : textVerticalAlign.SelectedIndex == 2 ? VerticalAlignment.Bottom : VerticalAlignment.Center;
            // An index outside the enum, such as 3 or -1, falls back to NoWrap; index 2 gives
            // Wrap.
            box.TextWrapping = Enum.IsDefined(typeof(System.Windows.TextWrapping), textWrapping.SelectedIndex)
                ? (System.Windows.TextWrapping)textWrapping.SelectedIndex : System.Windows.TextWrapping.NoWrap;

            // A new style based on the current one, whose resources hold an implicit Border style,
            // so the Border inside the text box's template takes the corner radius.
            Style style = new Style(typeof(TextBox), box.Style);
            Style borderStyle = new Style(typeof(Border));
            borderStyle.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(cornerRadius.CornerRadius)));
            style.Resources.Add(typeof(Border), borderStyle);
            box.Style = style;
        }

        #endregion

        #region Run time

        /// <summary>
        /// Change handlers are attached unless the application is being validated; the brush
        /// expressions are attached separately because ObservedProperties yields only the brushes
        /// themselves. Always returns true.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in ObservedProperties())
                    property.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            foreground.SetNotificationChanges(IsSubscribed);
            background.SetNotificationChanges(IsSubscribed);

            // Subscribed or at run time, expression values are no longer accepted from the editor;
            // only in the designer are changing handlers and the accept handler attached.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in ObservedProperties())
                    property.RegisterOnPropertyChanging(ProcessPropertyChanging);
                expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            return true;
        }

        /// <summary>
        /// The single list of settings used both to register handlers and to remove them in
        /// Dispose, so the two stay paired.
        /// </summary>
        private IEnumerable<ICommonProperty> ObservedProperties()
        {
            yield return expression;
            yield return formatFont;
            yield return foreground;
            yield return background;
            yield return cornerRadius;
            yield return textAlign;
            yield return textVerticalAlign;
            yield return textWrapping;
            yield return numberOfDecimals;
            yield return Url;
        }

        /// <summary>
        /// At run time the settings change on the engine's thread (a tag's new value): the element is
        /// updated on its own thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // In the designer the change is handled at once on the calling thread.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                HandlePropertyChanged(sender, e);
                return;
            }
            // Queued without waiting; if there is no dispatcher the change is dropped.
            DispatcherObject?.BeginInvoke(new Action(() => HandlePropertyChanged(sender, e)));
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nothing to update until the element exists; IsCommonPropertyEqual notifications
            // never change what is shown.
            if (_component == null || e.PropertyName == "IsCommonPropertyEqual")
                return;

            TextBox box = ShownTextBox();
            if (sender == expression || sender == numberOfDecimals)
            {
                // These two notifications of the expression do not alter its value, so the text is
                // not refreshed.
                if (e.PropertyName == "AcceptReservedWords" || e.PropertyName == "Error")
                    return;
                UpdateText();
                SetChanged(sender == expression ? "Expression" : "NumberOfDecimals");
            }
            else if (sender == formatFont)
            {
                if (box != null)
                {
                    box.FontFamily = formatFont.GetFontFamily();
                    formatFont.Load(box);
                }
                SetChanged("Format");
            }
            else if (sender == foreground || sender == foreground.Expression)
            {
                // When the brush itself changed, its selection is used; when its expression
                // changed, a brush is made only if the brush is dynamic, otherwise null leaves the
                // box as it is.
                Brush brush = sender == foreground ? foreground.SelectedBrush : (foreground.IsDynamic ? foreground.ConvertToBrush(true) : null);
                if (box != null && brush != null)
                {
                    box.Foreground = brush;
                    if (sender != foreground)
                        foreground.DynamicChanged = true;
                }
                SetChanged(sender == foreground ? "Foreground" : "Foreground.Expression");
            }
            else if (sender == background || sender == background.Expression)
            {
                Brush brush = sender == background ? background.SelectedBrush : (background.IsDynamic ? background.ConvertToBrush(true) : null);
                if (box != null && brush != null)
                {
                    box.Background = brush;
                    if (sender != background)
                        background.DynamicChanged = true;
                }
                SetChanged(sender == background ? "Background" : "Background.Expression");
            }
            else if (sender == cornerRadius || sender == textAlign || sender == textVerticalAlign || sender == textWrapping)
            {
                UpdateStyle();
                SetChanged(sender == cornerRadius ? "CornerRadius" : sender == textAlign ? "TextAlign"
                    : sender == textVerticalAlign ? "TextVerticalAlign" : "TextWrapping");
            }
            else if (sender == Url)
            {
                SetChanged("Url");
            }
            else
            {
                // Changes from any other sender go to the base handler.
                base.ProcessPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Points each expression at this label as its container; CleanContainer undoes the same
        /// four in the same way.
        /// </summary>
        public override void LoadContainer()
        {
            base.LoadContainer();
            expression.Container = this;
            foreground.Expression.Container = this;
            background.Expression.Container = this;
            Url.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            expression.Container = null;
            foreground.Expression.Container = null;
            background.Expression.Container = null;
            Url.Container = null;
        }

        /// <summary>
        /// After the base subscription, the font and the expression's qualities and dynamic size
        /// are subscribed; the text is refreshed only on activation once the element exists.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            base.Subscribe(eng, activate);
            formatFont.Subscribe(eng, activate);
            expression.SubscribeQualities(eng, activate);
            expression.SubscribeDynamicSize(eng, this, activate);
            if (activate && _component != null)
                UpdateText();
        }

        /// <summary>
        /// A tag of the expression changed size (a dynamic vector): the expression is subscribed again
        /// and its value shown.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            // Unsubscribing and then subscribing again picks up the tag's new size; an empty
            // expression skips this, but the text is refreshed in every case.
            if (!string.IsNullOrEmpty(expression.Expr))
            {
                base.Subscribe(_engine, false);
                base.Subscribe(_engine, true);
            }
            UpdateText();
        }

        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            // Only expressions containing '#' are refreshed, which covers screen tag references; a
            // null expression is skipped.
            if (expression.Expr != null && expression.Expr.Contains('#'))
                UpdateText();
        }

        public override void UpdateLanguageChanged()
        {
            // Only a language expression depends on the current language, so other labels keep
            // their text.
            if (LanguageHelper.IsLanguageEnabled && expression.IsLanguage)
                UpdateText();
            base.UpdateLanguageChanged();
        }

        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            // An expression that is not a tag expression, or has no compiled form, is reset to its
            // initial value; tag expressions keep theirs.
            if (expression.LogicalExpr == null || !expression.LogicalExpr.HasTagExpression)
                expression.Expression = expression.InitialValue;
        }

        #endregion

        #region Object

        /// <summary>
        /// Paired with getScriptWrapperObject, which wraps this label in a ScriptLabel for scripts.
        /// </summary>
        public override Type getScriptWrapper()
        {
            return typeof(ILabel);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::LabelScripts.ScriptLabel(this);
        }

        /// <summary>
        /// Size given to a newly placed label: 100 wide, 25 high.
        /// </summary>
        public override Size getDefaultSize()
        {
            return new Size(100, 25);
        }

        public override string getIndex()
        {
            return "label";
        }

        /// <summary>
        /// True if the base or any of the three expression-bearing settings reports an error.
        /// </summary>
        public override bool HasError
        {
            get { return base.HasError || expression.HasError || foreground.HasError || background.HasError; }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // The non-short-circuit & runs every check, so each part adds its messages to errors
            // even after an earlier one has failed.
            return base.Validate(ref errors, fileName, filePath) &
                expression.Validate(expression.Expression, ref errors, "Expression", Name.Text, fileName) &
                foreground.Validate("", ref errors, "Foreground", Name.Text, fileName) &
                background.Validate("", ref errors, "Background", Name.Text, fileName);
        }

        /// <summary>
        /// Each setting is cloned so edits to the copy do not reach the original; the element
        /// fields are cleared so the copy builds its own grid and text box, and its brush wrapper
        /// is recreated bound to the copy.
        /// </summary>
        public override object Clone()
        {
            GLabel clone = (GLabel)base.Clone();
            clone.expression = expression.Clone() as GExpr;
            clone.formatFont = formatFont.Clone() as GFont;
            clone.foreground = foreground.Clone() as GPropBrush;
            clone.background = background.Clone() as GPropBrush;
            clone.cornerRadius = cornerRadius.Clone() as GCornerRadius;
            clone.textAlign = textAlign.Clone() as GPropCombo;
            clone.textVerticalAlign = textVerticalAlign.Clone() as GPropCombo;
            clone.textWrapping = textWrapping.Clone() as GPropCombo;
            clone.numberOfDecimals = numberOfDecimals.Clone() as GNumberOfDecimals;
            clone.Url = Url.Clone() as GExpr;
            clone.layoutGrid = null;
            clone.textElement = null;
            clone.brushes = null;
            return clone;
        }

        protected override void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (disposed)
                return;
            if (disposing)
            {
                // Removes both the changed and the changing handler from each setting, whichever
                // of them SetNotificationChange attached.
                foreach (ICommonProperty property in ObservedProperties())
                {
                    property.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    property.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                }
                foreground.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                background.Expression?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                // Detaches the text box from the grid before both references are dropped.
                layoutGrid?.Children.Clear();
                layoutGrid = null;
                textElement = null;
                brushes = null;
            }
            base.Dispose(disposing);
            // Set after the base disposal, so the base still sees the label as not disposed while
            // it runs.
            disposed = true;
        }

        #endregion
    }
}
