/*
 * Holds the group box object: its saved settings and defaults, a WPF GroupBox as its element, and
 * the handlers that keep that element in step in the designer and at run time. The constructor and
 * OnGroupboxDeserialized both end in InitializeSettings, so fields missing from a saved screen are
 * rebuilt before the expression's flags are set. LoadComponentData paints the brushes and font,
 * then UpdateText writes the title from the expression. UpdateBorders then applies the thickness,
 * the border brush and a style carrying the corner radius. SetNotificationChange sends setting
 * changes to ProcessPropertyChanged, which switches to the dispatcher at run time; Subscribe and
 * ProcessEvent redraw the title as tags arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using GroupBox = System.Windows.Controls.GroupBox;

namespace Graphics.Objects
{
    /// <summary>
    /// The group box (a framed, titled area of the screen): the members its pieces use and none declares,
    /// written from its pieces and callers: its saved settings (the title's expression, font,
    /// corner radius, brushes; the border thickness is GObjects.Core.cs's), its element (a WPF GroupBox),
    /// the title following its expression, the borders GView refreshes (UpdateBorders), and what every
    /// object overrides. GGroupbox.cs names the settings by their handler names (_expression,
    /// FontSettings, ForegroundBrush, BackgroundBrush): ref properties over the fields.
    /// </summary>
    [DataContract(Name = "GGroupbox", Namespace = "Graphics.Objects")]
    public partial class GGroupbox
    {
        [DataMember(Name = "Expression")]
        private GExpr expression;

        [DataMember(Name = "Format")]
        private GFont format;

        /// <summary>
        /// IsRequired false lets a screen saved without this member still load;
        /// OnGroupboxDeserialized then creates a default.
        /// </summary>
        [DataMember(Name = "CornerRadius", IsRequired = false)]
        private GCornerRadius cornerRadius;

        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;

        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foreground;

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush background;

        [DataMember(Name = "BorderBrush", IsRequired = false)]
        private GPropBrush borderBrush;

        /// <summary>
        /// The element built by CreateComponent and cleared in clones; GroupboxContentComponent
        /// uses the designer's wrapped box in preference to it.
        /// </summary>
        private GroupBox groupBox;
        private GBrushes brushes;

        // GGroupbox.cs's names of the fields above.
        private ref GExpr _expression => ref expression;
        private ref GFont FontSettings => ref format;
        private ref GPropBrush ForegroundBrush => ref foreground;
        private ref GPropBrush BackgroundBrush => ref background;

        /// <summary>
        /// The serializer skips constructors, so the brush defaults are repeated in
        /// OnGroupboxDeserialized. The title text GroupBox and the border thickness 1 apply only to
        /// newly created boxes.
        /// </summary>
        public GGroupbox()
        {
            expression = new GExpr { Expression = "GroupBox" };
            format = new GFont();
            cornerRadius = new GCornerRadius();
            numberOfDecimals = new GNumberOfDecimals { UseDefault = true };
            foreground = new GPropBrush { SelectedBrush = Brushes.Black, ShowImage = Visibility.Collapsed };
            background = new GPropBrush { SelectedBrush = Brushes.Transparent };
            borderBrush = new GPropBrush { SelectedBrush = Brushes.Gray };
            Thickness.Thickness = 1;
            InitializeSettings();
        }

        [OnDeserialized]
        private void OnGroupboxDeserialized(StreamingContext context)
        {
            // Only members absent from the saved data are still null here; members that were saved
            // keep their values. A rebuilt expression gets no default text, unlike one made by the
            // constructor.
            expression ??= new GExpr();
            format ??= new GFont();
            cornerRadius ??= new GCornerRadius();
            numberOfDecimals ??= new GNumberOfDecimals { UseDefault = true };
            foreground ??= new GPropBrush { SelectedBrush = Brushes.Black };
            background ??= new GPropBrush { SelectedBrush = Brushes.Transparent };
            borderBrush ??= new GPropBrush { SelectedBrush = Brushes.Gray };
            InitializeSettings();
        }

        /// <summary>
        /// The expression's flags and the hidden image choice for the text brush are applied after
        /// every load, not taken from saved data.
        /// </summary>
        private void InitializeSettings()
        {
            expression.PropertyName = "Expression";
            expression.HasLanguage = true;
            expression.AcceptDoubleTagIdentifier = true;
            foreground.ShowImage = Visibility.Collapsed;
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
            get { return format; }
            set { format = value; }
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
            // SetChanging receives the key GBForeground, while SetChanged receives Foreground; the
            // pair brackets the replacement of the whole brush object.
            set { SetChanging("GBForeground"); foreground = value; SetChanged("Foreground"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return background; }
            set { SetChanging("GBBackground"); background = value; SetChanged("Background"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Border")]
        [AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeDescription("Description_BorderColor")]
        [Browsable(false)]
        public GPropBrush BorderBrush
        {
            get { return borderBrush; }
            set { SetChanging("GBBorderBrush"); borderBrush = value; SetChanged("BorderBrush"); }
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
                if (disposed)
                    return null;
                // Built on the first read and reused after that; once the box is disposed, the
                // getter returns null.
                return brushes ??= new GBrushes(this);
            }
        }

        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            get
            {
                // True only when the expression text starts with @ or #. For example, @Tank1 gives
                // true and Level gives false; a null expression counts as empty and gives false.
                string expr = expression.Expr ?? "";
                return expr.StartsWith('@') || expr.StartsWith('#');
            }
        }

        /// <summary>
        /// The group box shown: in the designer the one inside its wrapper.
        /// </summary>
        [Browsable(false)]
        public GroupBox GroupboxContentComponent
        {
            get { return (ContentControlComponent as GroupBox) ?? groupBox; }
        }

        #endregion

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            // Built once and returned on every later call.
            groupBox ??= new GroupBox();
            return groupBox;
        }

        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();

            // The shown box is painted: in the designer that is the wrapped one, not the groupBox
            // field.
            GroupBox box = GroupboxContentComponent;
            if (box == null)
                return;
            // A brush painted from its expression (DynamicChanged) is left as it is.
            if (!foreground.DynamicChanged)
                box.Foreground = foreground.SelectedBrush;
            if (!background.DynamicChanged)
                box.Background = background.SelectedBrush;
            box.FontFamily = format.GetFontFamily();
            UpdateText();
            UpdateBorders();
        }

        public GroupBox GetPreviewObject()
        {
            // Component is read only for its effect, before the shown box is looked up and
            // returned.
            _ = Component;
            return GroupboxContentComponent;
        }

        /// <summary>
        /// The title: the expression's value, or its language text where it is one, in the box's font.
        /// </summary>
        private void UpdateText()
        {
            GroupBox box = GroupboxContentComponent;
            if (box == null)
                return;
            string text;
            // With languages enabled, the designer (unsubscribed) always shows the language text;
            // a subscribed box does so only for a language expression. In every other case the
            // expression is converted to text.
            if (LanguageHelper.IsLanguageEnabled && (!IsSubscribed || expression.IsLanguage))
                text = LanguageHelper.GetLanguageValue(expression.Expr);
            else
                text = ConvertGExprToText(expression);
            box.Header = text;
            format.Load(box);
        }

        /// <summary>
        /// The border's thickness and colour, and the style that rounds its corners.
        /// </summary>
        public void UpdateBorders()
        {
            GroupBox box = GroupboxContentComponent;
            if (box == null)
                return;
            // The same width is used on all four sides; for example, 2 gives Thickness(2, 2, 2,
            // 2).
            box.BorderThickness = new System.Windows.Thickness(Thickness.Thickness);
            if (!borderBrush.DynamicChanged)
                box.BorderBrush = borderBrush.SelectedBrush;
            // The style is rebuilt and replaced on every call, so a corner radius change takes
            // effect here.
            box.Style = GetGroupBoxStyle();
        }

        /// <summary>
        /// The screen's group box style with the corner radius of the border.
        /// </summary>
        private Style GetGroupBoxStyle()
        {
            // Each call builds a new style based on the screen's GroupBoxStyle. A Border style
            // keyed by the Border type in its resources works as an implicit style, so the borders
            // in the box's template take the corner radius.
            Style style = new Style(typeof(GroupBox), GetObjectStyle("GroupBoxStyle"));
            Style borderStyle = new Style(typeof(Border));
            borderStyle.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(cornerRadius.CornerRadius)));
            style.Resources.Add(typeof(Border), borderStyle);
            return style;
        }

        // The background's animated image is put on the box once the new background is in place.
        private void RefreshComponentBackground() { background.CreateGifBackground(Component); }
        private void RefreshContentBackground() { background.CreateGifBackground(ContentControlComponent); }
        private void RefreshComponentBackgroundExpression() { background.CreateGifBackground(Component); }
        private void RefreshContentBackgroundExpression() { background.CreateGifBackground(ContentControlComponent); }

        #endregion

        #region Run time

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // The same array feeds both the changed and the changing registrations below.
            ICommonProperty[] observed = { expression, format, Thickness, cornerRadius, numberOfDecimals, foreground, background, borderBrush };

            if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in observed)
                    property.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // The brush expressions send their own change notifications, so they are
                // registered in addition to the brushes themselves.
                foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                borderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }
            // Runs during validation too; each brush is told whether this box is subscribed.
            foreground.SetNotificationChanges(IsSubscribed);
            background.SetNotificationChanges(IsSubscribed);
            borderBrush.SetNotificationChanges(IsSubscribed);

            // When subscribed or at run time, the title stops accepting expression values and no
            // changing handlers are added. Only an unsubscribed box in the designer gets them,
            // together with the AcceptExpression hook.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else if (!LogicalCompiler.ValidatingApplication)
            {
                foreach (ICommonProperty property in observed)
                    property.RegisterOnPropertyChanging(ProcessPropertyChanging);
                foreground.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                background.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                borderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            return true;
        }

        /// <summary>
        /// At run time the settings change on the engine's thread (a tag's new value): the element is
        /// updated on its own thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                HandlePropertyChanged(sender, e);
                return;
            }
            // If DispatcherObject is null, the change is dropped at run time.
            DispatcherObject?.BeginInvoke(new Action(() => HandlePropertyChanged(sender, e)));
        }

        /// <summary>
        /// Makes this box the container of the title expression and of all three brush expressions;
        /// CleanContainer undoes each of these assignments.
        /// </summary>
        public override void LoadContainer()
        {
            base.LoadContainer();
            expression.Container = this;
            foreground.Expression.Container = this;
            background.Expression.Container = this;
            borderBrush.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            expression.Container = null;
            foreground.Expression.Container = null;
            background.Expression.Container = null;
            borderBrush.Expression.Container = null;
        }

        /// <summary>
        /// The font and the title's qualities follow the same activation as the base. On
        /// activation, if an element exists, the title is redrawn at once rather than waiting for a
        /// change.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            base.Subscribe(eng, activate);
            format.Subscribe(eng, activate);
            expression.SubscribeQualities(eng, activate);
            if (activate && _component != null)
                UpdateText();
        }

        /// <summary>
        /// A tag of the title changed size (a dynamic vector): it is subscribed again and shown.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            // Unsubscribes and then subscribes again, in that order, through the base method only,
            // so the font and quality subscriptions made in Subscribe stay as they are.
            base.Subscribe(_engine, false);
            base.Subscribe(_engine, true);
            UpdateText();
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(IGroupbox);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::GroupboxScripts.GroupboxScript(this);
        }

        /// <summary>
        /// A newly placed group box is 200 wide and 150 high.
        /// </summary>
        public override Size getDefaultSize()
        {
            return new Size(200, 150);
        }

        public override string getIndex()
        {
            return "groupbox";
        }

        public override object Clone()
        {
            // Every setting is cloned, including Thickness. The element and the brushes panel are
            // cleared, so the copy builds its own element and a panel made for the copy.
            GGroupbox clone = (GGroupbox)base.Clone();
            clone.expression = expression.Clone() as GExpr;
            clone.format = format.Clone() as GFont;
            clone.Thickness = Thickness.Clone() as GThickness;
            clone.cornerRadius = cornerRadius.Clone() as GCornerRadius;
            clone.numberOfDecimals = numberOfDecimals.Clone() as GNumberOfDecimals;
            clone.foreground = foreground.Clone() as GPropBrush;
            clone.background = background.Clone() as GPropBrush;
            clone.borderBrush = borderBrush.Clone() as GPropBrush;
            clone.groupBox = null;
            clone.brushes = null;
            return clone;
        }

        #endregion
    }
}
