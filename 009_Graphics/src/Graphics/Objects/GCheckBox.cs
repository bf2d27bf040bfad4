using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using GraphicsCheckBoxes;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    ///     CheckBox - Przycisk typu Toggle posiadający stan true/false
    /// </summary>
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        #region Properites & Variables

#if false // repeat of GCheckBox.8.cs
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        [OrderCategory(5)]
        [AttributeDescription("Description_Esign")]
        public GEsignConfig Esign
        {
            get => esignConfig;
            set => esignConfig = value;
        }


        [AttributeCategory("Category_Configuration")]
        [OrderCategory(9)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get => numberOfDecimals;
            set => numberOfDecimals = value;
        }
#endif

        #endregion

 

#if false // repeat of GCheckBox.8.cs
        /// <summary>
        /// zwraca Domyslny rozmiar obiektu
        /// </summary>
        public override Size getDefaultSize() => new Size(85, 20);


        public override Type getScriptWrapper()
        {
            return typeof(ICheckBox);
        }


        public override IAbstractGObject getScriptWrapperObject()
        {
            return new CheckBoxScriptObject(this);
        }

        protected void UpdateText()
        {
            string parsedText = null;
            // A bound, non-language text is taken from the expression, and this path returns
            // before the font is reloaded.
            if (IsSubscribed && !textExpression.IsLanguage)
            {
                // In three-state mode an indeterminate (null) state is kept; otherwise the check
                // state follows the tag's boolean value.
                if (!checkBox.IsThreeState || checkBox.IsChecked != null)
                    checkBox.IsChecked = expressionTag.ExpressionBool;

                checkBox.Content = ConvertGExprToText(textExpression);
                return;
            }

            if (LanguageHelper.IsLanguageEnabled)
                parsedText = LanguageHelper.GetLanguageValue(textExpression.Expression);
            else if (textExpression.IsDecimal)
                parsedText = ParseText(textExpression.Expression);
            else
                parsedText = textExpression.Expression;

            // WPF treats a single underscore in string content as an access-key marker, so each
            // one is doubled to show it literally.
            checkBox.Content = parsedText.Replace("_", "__");

            formatFont.Load(checkBox);
        }

        /// <summary>
        ///     aktualizuje stan na podstawie tagów
        /// </summary>
        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            // Text is refreshed only for a script variable expression that contains both '+' and
            // '#'.
            if (textExpression.ExpressionGeneric is ScriptVar)
                if (textExpression.Expr.Contains("+"))
                    if (textExpression.Expr.Contains('#'.ToString()))
                        UpdateText();

        }

        public override void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                if (textExpression.LogicalExpr == null && !string.IsNullOrEmpty(textExpression.Expression))
                    textExpression.UpdateLanguageExpression(textExpression.Expression);

                textExpression.UpdateLanguageDictionary();
            }
            else if (textExpression.LogicalExpr != null
                     && !textExpression.Expr.Contains('@'.ToString())
                     && !textExpression.Expr.Contains('#'.ToString()))
            {
                RemoveExpr(textExpression.LogicalExpr);
                textExpression.UpdateLanguageExpression(null);
            }

            base.UpdateLanguageExpression();
        }

        //jezeli obiekt wczytany z przeładowanego języka, ustaw tekst zgodny z językiem wczytywanym
        public override void UpdateLanguageChanged()
        {
            if (!LanguageHelper.IsLanguageEnabled)
                return;
            if (!textExpression.IsLanguage)
            {
                base.UpdateLanguageChanged();
                return;
            }
            // Language text gets the same underscore doubling as the non-language path.
            checkBox.Content = (LanguageHelper.GetLanguageValue(textExpression.Expr)).Replace("_", "__");
            base.UpdateLanguageChanged();
        }
#endif

        /// <summary>
        /// DataContract deserialization runs no constructors or field initializers, so members
        /// missing from a saved screen arrive null and get their defaults here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedDefaults(StreamingContext context)
        {
            if (textExpression != null)
            {
                textExpression.IsEnabled = true;
                textExpression.PropertyName = "Text";
                textExpression.AcceptDoubleTagIdentifier = true;
                // Language flags are set only in the designer, never at runtime.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    textExpression.HasLanguage = true;
                    if (textExpression.LogicalExpr != null) textExpression.LogicalExpr.HasLanguage = true;
                }
            }

            if (threeStateFlag == null)
                threeStateFlag = new GPropBool();
            if (Esign == null)
            {
                Esign = new GEsignConfig();
                Esign.HasEsign = false;
            }

            if (foregroundBrush == null)
            {
                foregroundBrush = new GPropBrush();
                if (checkBox != null)
                    foregroundBrush.SelectedBrush = checkBox.Foreground;
                else
                    foregroundBrush.SelectedBrush = Brushes.Black;
            }
            else if (foregroundBrush.SelectedBrush is ImageBrush)
                foregroundBrush.SelectedBrush = Brushes.Black;
            // The image choice is always hidden for the foreground brush.
            foregroundBrush.ShowImage = Visibility.Collapsed;

            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush();
                if (checkBox != null)
                    backgroundBrush.SelectedBrush = mainGrid.Background;
                else
                    backgroundBrush.SelectedBrush = Brushes.Transparent;
            }
            if (selectionBorderBrush == null)
            {
                selectionBorderBrush = new GPropBrush();
                if (checkBox != null)
                    selectionBorderBrush.SelectedBrush = checkBox.Background;
                else
                    selectionBorderBrush.SelectedBrush = Brushes.Transparent;
            }

            if (NumberOfDecimals == null)
            {
                NumberOfDecimals = new GNumberOfDecimals();
                // A newly created decimals setting falls back to the default.
                NumberOfDecimals.UseDefault = true;
            }
        }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // In the designer, changes are handled synchronously on the calling thread.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                HandlePropertyChanged(obj, e);
                return;
            }

            var dispatcher = DispatcherObject;
            // With no dispatcher at runtime, the change is dropped.
            if (dispatcher == null)
                return;

            // At runtime, handling is queued asynchronously on the element's dispatcher, so it
            // runs on that thread after this call returns.
            dispatcher.BeginInvoke(new Action(() => HandlePropertyChanged(obj, e)));
        }
    }
}
