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
using Kernel.Engine;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// The check box: the members its pieces use and none declares, written from its pieces and callers:
    /// its saved settings (the caption's expression, the tag the check state reads and writes,
    /// font, brushes, three-state, e-signature, decimals), its element (a grid holding the CheckBox, as
    /// GetPreviewObject and the wrapper find it), the writing of the check state to the tag when the
    /// operator clicks it (with the e-signature where asked for), and the subscription of its settings.
    /// The pieces name some fields in two ways: GCheckBox.cs's and GCheckBox.2.cs's names are the fields,
    /// GCheckBox.8.cs's and GCheckBox.3.2.cs's are ref properties over them.
    /// </summary>
    [DataContract(Name = "GCheckBox", Namespace = "Graphics.Objects")]
    public partial class GCheckBox
    {
        [DataMember(Name = "Text")]
        private GExpr textExpression;

        [DataMember(Name = "Tag")]
        private GPropEditTag expressionTag;

        [DataMember(Name = "Format")]
        private GFont formatFont;

        [DataMember(Name = "IsThreeState")]
        private GPropBool threeStateFlag;

        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig;

        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;

        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foregroundBrush;

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush;

        [DataMember(Name = "SelectionBorder", IsRequired = false)]
        private GPropBrush selectionBorderBrush;

        private Grid mainGrid;
        private CheckBox checkBox;
        private Label captionLabel;
        private bool? checkedState;
        private GBrushes brushes;

        // The other pieces' names of the fields above.
        private ref CheckBox CheckBoxControl => ref checkBox;
        private ref Grid HostGrid => ref mainGrid;
        private ref GFont fontFormat => ref formatFont;
        private ref GPropBool ThreeState => ref threeStateFlag;
        private ref GNumberOfDecimals NumberOfDecimals2 => ref numberOfDecimals;
        private ref GPropEditTag checkBoxGOStateTag => ref expressionTag;
        private ref GPropEditTag GO_StateTag => ref expressionTag;
        private string objectName => Name.Text;

        /// <summary>
        /// Style declarations the web export adds to the check box's text (GetStyleText); the check box
        /// adds none of its own.
        /// </summary>
        private string TemplateHTMLModifier => string.Empty;

        public GCheckBox()
        {
            textExpression = new GExpr { Expression = "CheckBox" };
            expressionTag = new GPropEditTag();
            formatFont = new GFont();
            threeStateFlag = new GPropBool();
            esignConfig = new GEsignConfig { HasEsign = false };
            numberOfDecimals = new GNumberOfDecimals { UseDefault = true };
            foregroundBrush = new GPropBrush { SelectedBrush = Brushes.Black };
            backgroundBrush = new GPropBrush { SelectedBrush = Brushes.Transparent };
            selectionBorderBrush = new GPropBrush { SelectedBrush = Brushes.White };
            foregroundBrush.ShowImage = Visibility.Collapsed;
            textExpression.PropertyName = "Text";
            textExpression.AcceptDoubleTagIdentifier = true;
            textExpression.HasLanguage = true;
            expressionTag.PropertyName = "Tag";
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Tag")]
        [AttributeDescription("Description_Tag")]
        [AttributeTooltip("PropertyGrid_Config_ToggleButton_Tag")]
        public GPropEditTag Tag
        {
            get { return expressionTag; }
            set { expressionTag = value; }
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
            get { return foregroundBrush; }
            set { SetChanging("CBForeground"); foregroundBrush = value; SetChanged("Foreground"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return backgroundBrush; }
            set { SetChanging("CBBackground"); backgroundBrush = value; SetChanged("Background"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Selected")]
        [AttributeDisplayName("DisplayName_SelectedBrush")]
        [AttributeDescription("Description_SelectedBrush")]
        [Browsable(false)]
        public GPropBrush SelectionBorder
        {
            get { return selectionBorderBrush; }
            set { SetChanging("CBSelectionBorder"); selectionBorderBrush = value; SetChanged("SelectionBorder"); }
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
                return brushes ??= new GBrushes(this);
            }
        }

        #endregion

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            if (mainGrid == null)
            {
                mainGrid = new Grid();
                checkBox = new CheckBox { VerticalContentAlignment = VerticalAlignment.Center };
                mainGrid.Children.Add(checkBox);
                checkBox.Checked += Changed;
                checkBox.Unchecked += Changed;
                checkBox.Indeterminate += Changed;
                checkBox.PreviewMouseLeftButtonDown += CheckBox_PreviewMouseLeftButtonDown;
            }
            return mainGrid;
        }

        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();

            CheckBox box = GetPreviewObject();
            if (box == null)
                return;
            box.IsThreeState = threeStateFlag.Value;
            if (!foregroundBrush.DynamicChanged)
                box.Foreground = foregroundBrush.SelectedBrush;
            if (!selectionBorderBrush.DynamicChanged)
                box.Background = selectionBorderBrush.SelectedBrush;
            if (!backgroundBrush.DynamicChanged && box.Parent is Panel host)
                host.Background = backgroundBrush.SelectedBrush;
            box.FontFamily = formatFont.GetFontFamily();
            UpdateText();
        }

        /// <summary>
        /// A caption holding a number is shown with the check box's decimals.
        /// </summary>
        private string ParseText(string text)
        {
            if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value))
                return value.ToString("F" + numberOfDecimals.Value, CultureInfo.CurrentCulture);
            return text ?? string.Empty;
        }

        #endregion

        #region Input

        /// <summary>
        /// At run time a click changes the state only with the right to act and, where the check box
        /// asks for one, an e-signature.
        /// </summary>
        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsSubscribed)
                return;
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                e.Handled = true;
                return;
            }
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled && HasEsign() && !EsignHelper.ShowEsignWindow(this, ""))
                e.Handled = true;
        }

        /// <summary>
        /// The operator changed the state: it is written to the tag ("1", "0", and "-1" for the third
        /// state). A state that came from the tag itself is not written back.
        /// </summary>
        private void Changed(object sender, RoutedEventArgs e)
        {
            CaptureCheckedState();
            if (!IsSubscribed || string.IsNullOrEmpty(expressionTag.Expr))
                return;

            string value = checkedState == null ? "-1" : checkedState == true ? "1" : "0";
            bool? tagState = threeStateFlag.Value && IsThirdState(expressionTag.Expression) ? null : expressionTag.ExpressionBool;
            if (tagState == checkedState)
                return;
            expressionTag.Expression = value;
        }

        private static bool IsThirdState(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return value.Split(separator, StringSplitOptions.None)[0] == "-1";
        }

        #endregion

        #region Run time

        public override void LoadContainer()
        {
            base.LoadContainer();
            textExpression.Container = this;
            expressionTag.Container = this;
            foregroundBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
            selectionBorderBrush.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            textExpression.Container = null;
            expressionTag.Container = null;
            foregroundBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
            selectionBorderBrush.Expression.Container = null;
        }

        public override void Subscribe(IEngine eng, bool activate)
        {
            base.Subscribe(eng, activate);
            formatFont.Subscribe(eng, activate);
            textExpression.SubscribeQualities(eng, activate);
            expressionTag.SubscribeQualities(eng, activate);
            if (activate && _component != null)
                UpdateText();
        }

        /// <summary>
        /// A tag of the expressions changed size (a dynamic vector): they are subscribed again and the
        /// caption and state shown.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            base.Subscribe(_engine, false);
            base.Subscribe(_engine, true);
            UpdateText();
        }

        #endregion
    }
}
