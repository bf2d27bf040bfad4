/*
 * Keeps a button's displayed text in step with the active language, and before serialization adds
 * a leading "@" to the expression of an enabled toggle tag. Both run as overrides of base-class
 * hooks.
 */
#region using directives

using Graphics.Objects.Enums;
using Graphics.Objects.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.Scripting;
using ImagesEditor.Images.Ctrls;
using Kernel.Helpers;
using Kernel.Ros;
using Kernel.Tag;
using Microsoft.Web.WebView2.Core;
using SYROZA.SymbolFactory.API;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using System.Security;
using System.Windows;
using System.Windows.Media;
using Application = System.Windows.Application;
using Bitmap = System.Drawing.Bitmap;
using CheckBox = System.Windows.Controls.CheckBox;
using DrawingImage = System.Windows.Media.DrawingImage;
using IDataErrorInfo = System.ComponentModel.IDataErrorInfo;
using Image = System.Drawing.Image;

#endregion

namespace Graphics.Objects;

public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty,
   IScriptSetText
{
   public override void UpdateLanguageChanged()
   {
      // When language support is off, neither the content refresh nor the base update runs.
      if (!LanguageHelper.IsLanguageEnabled) return;

      // The button content is rebuilt before the base class handles the language change.
      UpdateButtonContent();

      base.UpdateLanguageChanged();
   }

   public override void PreSerialization()
   {
      // Without a button action there is no toggle tag to adjust.
      if (buttonAction == null)
         return;

      // The expression of an unchecked toggle tag is left as it is.
      if (!buttonAction.ToogleTag.IsEnabledChecked)
         return;

      //Verify if string is empty this will cabe changed when GUI loaded
      if (!string.IsNullOrEmpty(buttonAction.ToogleTag.Expression))
      {
         //Add @ if is an expression for all expert users
         if (buttonAction.ToogleTag.Expr.StartsWith('#'))
            return;
         // For example, an Expr of "a+b" becomes an Expression of "@a+b", while "#x" and "@x" stay
         // unchanged.
         if (!buttonAction.ToogleTag.Expr.StartsWith('@'))
            buttonAction.ToogleTag.Expression = "@" + buttonAction.ToogleTag.Expr;
         return;
      }
   }
}
