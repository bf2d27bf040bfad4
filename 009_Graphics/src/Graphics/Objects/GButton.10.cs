using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel.Design;
using System.Windows;
using Graphics.Dialogs;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using System.Windows.Controls;
using Kernel.Attributes;
using Kernel.Helpers;
using ConfigSuite.AttributeHelper;
using System.Runtime.CompilerServices;
using Graphics.Items;
using Graphics.Styles;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using TagsGroupEditor.Models;


namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, Kernel.Helpers.IExpandProperty, INumberOfDecimals, Kernel.Tag.IEventHandler, IScriptSetText
    {

#if false // repeat of GButton.9.2.cs
        public override void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                if (expression.LogicalExpr == null && !string.IsNullOrEmpty(expression.Expression))
                {
                    expression.UpdateLanguageExpression(expression.Expression);
                }
                expression.UpdateLanguageDictionary();
            }
            else if (expression.LogicalExpr != null)
            {
                // With multi-language support off, the binding is dropped only when Expr contains
                // neither '@' nor '#'. Otherwise the logical expression is kept.
                if (!expression.Expr.Contains('@') && !expression.Expr.Contains('#'))
                {
                    // Removes the current LogicalExpr before UpdateLanguageExpression(null) is
                    // called.
                    RemoveExpr(expression.LogicalExpr);
                    expression.UpdateLanguageExpression(null);
                }
            }
            base.UpdateLanguageExpression();
        }
#endif


        public override void UpdateLanguageChanged()
        {
            // When support is off, neither the button content nor the base handler is refreshed.
            if (LanguageHelper.IsLanguageEnabled)
            {
                UpdateButtonContent2();
                base.UpdateLanguageChanged();
            }
        }

        public override void PreSerialization()
        {
            if(buttonAction != null)
            {
                if (buttonAction.ToogleTag.IsEnabledChecked)
                {
                    if (string.IsNullOrEmpty(buttonAction.ToogleTag.Expression))
                    {
                        return;
                    }
                    // Expressions starting with '#' are saved unchanged.
                    if (buttonAction.ToogleTag.Expr.StartsWith('#'))
                    { return; }
                    // Any other non-empty toggle expression gets an '@' prefix, so "Tank1" is
                    // saved as "@Tank1". One already starting with '@' is left as is.
                    if (!buttonAction.ToogleTag.Expr.StartsWith('@'))
                    {
                        buttonAction.ToogleTag.Expression = "@" + buttonAction.ToogleTag.Expr;
                    }
                }

            }
            
        }

    }
}
