using GraphicsCheckBoxes;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects {
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText {
        #region Properties
        [AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory(2)]
        [AttributeDisplayName("DisplayName_Expression")]
        [AttributeTooltip("PropertyGrid_Config_Text")]
        [AttributeDescription("Description_Expression")]
        public GExpr Expression {
            get => this.textExpression;
            set {
                this.textExpression = value;
            }
        }

        [AttributeDisplayName("DisplayName_IsThreeState")]
        [AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory(4)]
        [AttributeDescription("Description_IsThreeState")]
        [AttributeTooltip("PropertyGrid_Config_ThreeStates")]
        public GPropBool IsThreeState {
            get => this.ThreeState;
            set {
                this.ThreeState = value;
            }
        }

        [ConfigSuite.AttributeHelper.OrderCategory(5)]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        public GEsignConfig Esign {
            get => this.esignConfig;
            set {
                this.esignConfig = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [ConfigSuite.AttributeHelper.OrderCategory(9)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals {
            get => this.NumberOfDecimals2;
            set {
                this.NumberOfDecimals2 = value;
            }
        }
        #endregion

        #region Methods

        public override Size getDefaultSize() {
            return new Size(85, 20);
        }

        public override Type getScriptWrapper() {
            return typeof(ICheckBox);
        }

        public override IAbstractGObject getScriptWrapperObject() {
            return new CheckBoxScriptObject(this);
        }

        protected void UpdateText() {
            // A subscribed, non-language expression takes both the checked state and the caption
            // from the bound tag; the return skips the static caption path below.
            if(this.IsSubscribed && !this.textExpression.IsLanguage) {
                // A three-state box that currently shows the indeterminate state (IsChecked null)
                // keeps it; the tag value only overwrites a definite checked or unchecked state.
                if(!this.CheckBoxControl.IsThreeState || this.CheckBoxControl.IsChecked.HasValue) {
                    this.CheckBoxControl.IsChecked = this.expressionTag.ExpressionBool;
                }
                this.CheckBoxControl.Content = this.ConvertGExprToText(this.textExpression);
                return;
            }

            String text;
            // Translation takes precedence over decimal parsing; the raw text is used only when
            // neither applies.
            if(LanguageHelper.IsLanguageEnabled) {
                text = LanguageHelper.GetLanguageValue(this.textExpression.Expression);
            } else if(this.textExpression.IsDecimal) {
                text = this.ParseText(this.textExpression.Expression);
            } else {
                text = this.textExpression.Expression;
            }
            // WPF treats a single underscore in content as an access-key marker and hides it, so
            // each one is doubled to show it literally, e.g. "Pump_1" becomes "Pump__1".
            this.CheckBoxControl.Content = text.Replace("_", "__");

            // Font settings are applied only on the static caption path, after the content is set.
            this.fontFormat.Load(this.CheckBoxControl);
        }

        public override void CompiledObject_ScreenTagChangedDelegate(String screenTagName) {
            // Only a script-variable expression that concatenates with "+" and references "#" can
            // change with a screen tag, so other expressions skip the text refresh.
            if(this.textExpression.ExpressionGeneric is ScriptVar && this.textExpression.Expr.Contains("+") && this.textExpression.Expr.Contains('#')) {
                this.UpdateText();
            }
        }

        public override void UpdateLanguageExpression() {
            if(LanguageHelper.IsLanguageEnabled) {
                // A logical expression is built from the plain text only when none exists yet and
                // the text is not empty.
                if(this.Expression.LogicalExpr is null && !string.IsNullOrEmpty(this.Expression.Expression)) {
                    this.Expression.UpdateLanguageExpression(this.Expression.Expression);
                }
                this.Expression.UpdateLanguageDictionary();
            } else if(this.Expression.LogicalExpr is not null && !this.Expression.Expr.Contains('@') && !this.Expression.Expr.Contains('#')) {
                this.RemoveExpr(this.Expression.LogicalExpr);
                this.Expression.UpdateLanguageExpression(null);
            }

            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged() {
            if(this.Expression.IsLanguage && LanguageHelper.IsLanguageEnabled) {
                // Only language expressions are re-translated when the language changes, with the
                // same underscore doubling as the static caption.
                this.CheckBoxControl.Content = LanguageHelper.GetLanguageValue(this.Expression.Expr).Replace("_", "__");
            }
            base.UpdateLanguageChanged();
        }
        #endregion

        #region Serialization Methods

#if false // repeat of GCheckBox.cs (its OnDeserializedDefaults; a class takes one OnDeserialized callback)
        /// <summary>
        /// Fills in defaults for members absent from an older saved screen so later code can use
        /// them without null checks.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedInit(StreamingContext c) {
            if(this.Expression != null) {
                this.Expression.IsEnabled = true;
                this.Expression.PropertyName = "Text";
                this.Expression.AcceptDoubleTagIdentifier = true;

                // Language editing flags are set only outside runtime, where the expression is
                // edited.
                if(!RuntimeConfiguration.Program.IsRuntime) {
                    this.Expression.HasLanguage = true;

                    if(this.Expression.LogicalExpr is not null) {
                        this.Expression.LogicalExpr.HasLanguage = true;
                    }
                }
            }

            if(this.IsThreeState == null) {
                this.IsThreeState = new GPropBool();
            }

            // A screen saved without signature settings loads with signing turned off.
            if(this.esignConfig == null) {
                this.esignConfig = new();
                this.esignConfig.HasEsign = false;
            }

            if(this.foregroundBrush == null) {
                this.foregroundBrush = new GPropBrush();
                // The live control's current colours are reused when it already exists; otherwise
                // fixed defaults are used.
                if(this.CheckBoxControl != null) {
                    this.foregroundBrush.SelectedBrush = this.CheckBoxControl.Foreground;
                } else {
                    this.foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
                }
            } else if(this.foregroundBrush.SelectedBrush is ImageBrush) {
                this.foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            this.foregroundBrush.ShowImage = System.Windows.Visibility.Collapsed;

            if(this.backgroundBrush == null) {
                this.backgroundBrush = new GPropBrush();
                if(this.CheckBoxControl != null) {
                    this.backgroundBrush.SelectedBrush = this.HostGrid.Background;
                } else {
                    this.backgroundBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;
                }
            }

            if(this.selectionBorderBrush == null) {
                this.selectionBorderBrush = new GPropBrush();
                if(this.CheckBoxControl != null) {
                    this.selectionBorderBrush.SelectedBrush = this.CheckBoxControl.Background;
                } else {
                    this.selectionBorderBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;
                }
            }

            // A missing decimals setting falls back to the default number of decimals.
            if(this.NumberOfDecimals == null) {
                this.NumberOfDecimals = new GNumberOfDecimals();
                this.NumberOfDecimals.UseDefault = true;
            }
        }
#endif
        #endregion
    }
}
