/*
 * Builds the JavaScript that a GTextBox adds to its document's HTML export. The HTMLExpressions
 * getter starts from the base class output and adds dynamic-brush code for background, text colour
 * and border. Depending on the bound Expression, it then emits a write-back function, a refresh
 * function for the displayed value, tooltip and language startup code, and refresh functions for
 * the min and max limits. The brush functions gathered in valueList are called from a
 * $(document).ready block. The valuesCalled flag stops later branches from emitting those calls a
 * second time.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Exceptions;
using Graphics.Objects.Enums;
using Graphics.Objects.Interfaces;
using Graphics.Objects.Properties;
using Graphics.Objects.States;
using Graphics.Resources.Controls;
using Graphics.Utils;
using Kernel;
using Kernel.Logic;
using Kernel.Resources.Properties;
using Kernel.Tag;
using Kernel.Tag.TagEventHandleProvider;
using Kernel.Utils;
using Kernel.Utils.Extension;
using Kernel.Utils.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Document = Graphics.Document;

namespace Graphics.Objects
{
  [DataContract(Name = "GTextBox", Namespace = "Graphics.Objects")]
  [AttributeDisplayName("DisplayName_GTextBox")]
  public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
  {
    public override string HTMLExpressions
    {
      get
      {
        string result = base.HTMLExpressions;

        // The returned text is discarded. The call is made only for its out values: tagName and
        // screenTagPathList decide which later branches run.
        ParentDocument.ParseWithScreenTagCalls("var a = " + Expression.Expression + ";", out var tagName, out var screenTagPathList, false, false, true).TrimEnd('\n');

        // Computed once from the main expression and reused for the limit expressions, so the
        // limits are formatted the same way as the displayed value.
        var exprTagType = GetTagType(Expression.Expression);

        // Each GetHTMLDynamicExpressions call appends, through the ref list, names of generated
        // functions. The ready blocks below call each of them as name().
        List<string> valueList = new List<string>();
        result += Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref valueList, null, false, "", "", "", "");
        result += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref valueList, null, false, "", "", "", "");
        result += BorderBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "border-color", ref valueList, null, false, "", "", "", "");

        bool valuesCalled = false;

        // Write-back code is emitted only when expressionValue holds a parsed logical expression.
        if (expressionValue.LogicalExpr != null)
        {
          if (Expression.AssignValueToFirstTag)
          {
            // A leading '#' marks a screen tag. The '#' is removed before formatting, and the
            // write-back goes through WriteScreenTag instead of WriteTag.
            if (Expression.Expression.StartsWith("#"))
            {
              var exprScreenTag = FormatScreenTag(Expression.Expression.Substring(1));

              if (exprScreenTag != null)
              {
                exprScreenTag = exprScreenTag.Trim();
              }

              result += "\n\t\t\t$(document).ready(function() {\n";

              foreach (var value in valueList)
              {
                result += "\t\t\t" + value + "();\n";
              }

              result += "\t\t\t});\n";
              result += "\n\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
              result += "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + exprScreenTag + "'), GetScreenTagPropertyInfo('" + exprScreenTag + "'), '" + Name.Text + "', 'Value');\n";
              result += "\t\t\t}\n";

              valuesCalled = true;
            }
            else if (tagName != string.Empty)
            {
              // Example: tagName "a;0$Folder/Tank1;3$" is trimmed and split on '$', and the last
              // part is "Folder/Tank1;3". That gives arrangedIndex 3 and arrangedTag
              // "Folder/Tank1", and the lookup uses "Tank1". int.Parse throws if the text after
              // the last ';' is not an integer.
              string[] splitedTag = tagName.TrimEnd('$').Split('$');
              string arrangedTag = splitedTag[splitedTag.Length - 1];
              int arrangedIndex = int.Parse(arrangedTag.Substring(arrangedTag.LastIndexOf(";") + 1));
              arrangedTag = arrangedTag.Substring(0, arrangedTag.LastIndexOf(";"));

              var tag = TagManager.GetITag(arrangedTag.Substring(arrangedTag.LastIndexOf("/") + 1));

              // If no tag is found, nothing is emitted and valuesCalled stays false, so the brush
              // calls come out in a later branch.
              if (tag != null)
              {
                result += "\n\t\t\t$(document).ready(function() {\n";

                // Maps the tag's kind to a JavaScript type name. Analog and Enum both become
                // "number", and any other kind becomes "object".
                string tagType;
                if (tag.Type == EnumTagType.Analog)
                {
                  tagType = "number";
                }
                else if (tag.Type == EnumTagType.Digital)
                {
                  tagType = "boolean";
                }
                else if (tag.Type == EnumTagType.String)
                {
                  tagType = "string";
                }
                else if (tag.Type == EnumTagType.Enum)
                {
                  tagType = "number";
                }
                else
                {
                  tagType = "object";
                }

                result += "\t\t\t\t" + Name.Text + ".tagType = \"" + tagType + "\";\n";

                foreach (var value in valueList)
                {
                  result += "\t\t\t" + value + "();\n";
                }

                result += "\t\t\t});\n";
                result += "\n\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
                result += "\t\t\t\tWriteTag(\"" + arrangedTag + "\", " + arrangedIndex.ToString() + ", '" + Name.Text + "', 'Value');\n";
                result += "\t\t\t}\n";

                valuesCalled = true;
              }
            }
          }
          else
          {
            // When the value is not written back, the client object's flag is set to false
            // explicitly.
            result += "\n\t\t\t" + Name.Text + ".AssignValueToFirstTag = false;\n";
          }
        }

        if (Expression.LogicalExpr == null)
        {
          Expression.Container = this;
        }

        if (tagName != string.Empty && Expression.LogicalExpr != null)
        {
          var js = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(((ILogicalUnit)Expression.LogicalExpr).FunctionName), false, null);

          // Keeps only the right-hand side of the generated assignment. For example, "var x = A +
          // B;" becomes "A + B".
          js = js.Substring(js.IndexOf('=') + 1).Trim().TrimEnd(';');

          string functionName = "Expr_" + Name.Text + "_Text";
          string function = "\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
          string indent = "";

          function += ParentDocument.VerifyHTMLScreenTags(screenTagPathList.ToArray(), "\t\t\t\t");

          // With screen tag paths, the body sits one tab deeper inside the text from
          // VerifyHTMLScreenTags. The closing string adds the brace that matches the one opened by
          // the builder.
          if (screenTagPathList.Count > 0)
          {
            indent = "\t";
          }

          var builder = new StringBuilder();
          builder.AppendLine($"{indent}\t\t\t{{");
          // Stores the raw expression result as previousValue before the display value is
          // formatted.
          builder.AppendLine($"{indent}\t\t\t\t{Name.Text}.previousValue = {js};");

          string closing = "\n" + indent + "\t\t}";

          function += builder.ToString();

          // Float tags are rounded to NumberOfDecimals, Integer tags pass through ParseTagIntHtml,
          // and other types are shown unchanged.
          string displayValue = $"ValueWithLowQuality({js}, '{tagName}')";

          if (exprTagType == "Float")
          {
            displayValue = ParseTagFloatHtml(displayValue, NumberOfDecimals.Value);
          }
          else if (exprTagType == "Integer")
          {
            displayValue = ParseTagIntHtml(displayValue);
          }

          function += indent + "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + displayValue + ";\n";
          // Registers the refresh function under "functionName$tagName", after
          // ParseAddExpressionTags has rewritten it.
          function += indent + "\t\t\t}" + closing + "\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + tagName) + "');\n";

          result += function;
        }

        if (Tooltip.LogicalExpr != null)
        {
          // Tooltip script is added only when the tooltip expression refers to a tag.
          if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
          {
            result += HTMLToolTipCode;
          }

          string languageCode = HTMLLanguageCode;

          // A ready block is opened if there are brush functions or language code. It holds the
          // brush calls only if no earlier branch emitted them, so it can contain just the
          // language code.
          if (valueList.Count > 0 || !string.IsNullOrEmpty(languageCode))
          {
            result += "\n\t\t\t$(document).ready(function() {\n";

            if (!string.IsNullOrEmpty(languageCode))
            {
              result += languageCode;
            }

            if (!valuesCalled)
            {
              foreach (var value in valueList)
              {
                result += "\t\t\t" + value + "();\n";
              }
            }

            result += "\t\t\t});\n";
          }
        }
        else if (!valuesCalled && valueList.Count > 0)
        {
          result += "\n\t\t\t$(document).ready(function() {\n";

          foreach (var value in valueList)
          {
            result += "\t\t\t" + value + "();\n";
          }

          result += "\t\t\t});\n";
        }

        if (Limits.Enabled)
        {
          if (Limits.MinExpr.LogicalExpr != null)
          {
            // Reparsing overwrites tagName and screenTagPathList. The main expression's values are
            // no longer needed at this point.
            ParentDocument.ParseWithScreenTagCalls("var a = " + Limits.MinExpr.Expression + ";", out tagName, out screenTagPathList, false, false, true).TrimEnd('\n');

            var js = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Limits.MinExpr.FunctionName), false, null);

            js = js.Substring(js.IndexOf('=') + 1).Trim().TrimEnd(';');

            // Uses the main expression's type, not the limit's own. Untyped results are wrapped in
            // parentheses so they stay one operand when inserted.
            if (exprTagType == "Float")
            {
              js = ParseTagFloatHtml(js, NumberOfDecimals.Value);
            }
            else if (exprTagType == "Integer")
            {
              js = ParseTagIntHtml(js);
            }
            else
            {
              js = "(" + js + ")";
            }

            string functionName = "Expr_" + Name.Text + "_LimitMinExpr";
            string function = "\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
            string indent = "";

            function += ParentDocument.VerifyHTMLScreenTags(screenTagPathList.ToArray(), "\t\t\t\t");

            if (screenTagPathList.Count > 0)
            {
              indent = "\t";
            }

            // Sets the client-side minimum and then calls updateLimitStatus, so the limit state is
            // recomputed every time the minimum changes.
            function += indent + "\t\t\t\t" + Name.Text + ".valueLimits.min = " + js + ";\n";
            function += indent + "\t\t\t\t" + Name.Text + ".updateLimitStatus();\n";
            function += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + tagName) + "');\n";

            result += function;
          }

          if (Limits.MaxExpr.LogicalExpr != null)
          {
            // Same steps as the minimum, writing valueLimits.max under a function name ending in
            // "_LimitMaxExpr".
            ParentDocument.ParseWithScreenTagCalls("var a = " + Limits.MaxExpr.Expression + ";", out tagName, out screenTagPathList, false, false, true).TrimEnd('\n');

            var js = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Limits.MaxExpr.FunctionName), false, null);

            js = js.Substring(js.IndexOf('=') + 1).Trim().TrimEnd(';');

            if (exprTagType == "Float")
            {
              js = ParseTagFloatHtml(js, NumberOfDecimals.Value);
            }
            else if (exprTagType == "Integer")
            {
              js = ParseTagIntHtml(js);
            }
            else
            {
              js = "(" + js + ")";
            }

            string functionName = "Expr_" + Name.Text + "_LimitMaxExpr";
            string function = "\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
            string indent = "";

            function += ParentDocument.VerifyHTMLScreenTags(screenTagPathList.ToArray(), "\t\t\t\t");

            if (screenTagPathList.Count > 0)
            {
              indent = "\t";
            }

            function += indent + "\t\t\t\t" + Name.Text + ".valueLimits.max = " + js + ";\n";
            function += indent + "\t\t\t\t" + Name.Text + ".updateLimitStatus();\n";
            function += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + tagName) + "');\n";

            result += function;
          }
        }

        // Sections are concatenated in a fixed order: base output, brush code, write-back, value
        // refresh, tooltip and startup code, then the limits.
        return result;
      }
    }
  }
}
