/*
 * Turns the menu's item tree into the script text of its generated HTML page. Click and hotkey
 * handlers are matched to items by the '_' plus item hash-code ids and names, and the same ids are
 * used again when the language text is set. The brush and tooltip expressions are joined into one
 * document-ready block. Errors come from the control, its item config and its brushes.
 */
namespace Graphics.Objects
{
	using System;
	using System.Collections.Generic;
	using Graphics.Objects.Properties;
	using Kernel.Helpers;
	using Kernel.Logic;
	using Kernel.Messages;

	public partial class GMenu : AbstractObjectWithItems, ICloneable
	{
		public override string HTMLLogics
		{
			get
			{
				string indent = "\t\t\t";
				string jsCode = "";

				// Only leaf items get a handler, and only when the leaf or its direct parent has
				// logic code. Items with children are always skipped.
				foreach(GTreeItem item in menuConfig.AllGTreeItems)
				{
					bool hasOwnCode = !string.IsNullOrEmpty(item.Logic.Code) && item.Items.Count == 0;

					if(!hasOwnCode && (string.IsNullOrEmpty(item.Parent.Logic.Code) || item.Items.Count != 0))
						continue;

					// The hash code must match the id the menu markup gives the item, or the
					// handler binds to nothing.
					jsCode += "\n" + indent + "$('#_" + item.GetHashCode() + "').click(function(e)\n" + indent + "{\n";

					string body = "";
					bool hasHotKey = !string.IsNullOrEmpty(item.HotKey.HKKey);

					if(hasHotKey)
					{
						string code = "";
						string plus_code = "";

						body += "\n" + indent + "$(document).ready(function()\n";
						body += indent + "{\n";
						body += indent + "\t$(document).keydown(function(e)\n";
						body += indent + "\t{\n";
						body += indent + "\t\tvar k = String.fromCharCode(e.keyCode);\n";

						if(item.HotKey.HasCtrlMod)
							code += "e.ctrlKey == true && ";

						if(item.HotKey.HasShiftMod)
							plus_code += "e.shiftKey == true && ";

						if(item.HotKey.HasAltMod)
							plus_code += "e.altKey == true && ";

						// The pressed key is turned into a character and compared with the
						// upper-cased key. For example, Ctrl+S gives "e.ctrlKey == true && k ==
						// "S"".
						body += indent + "\t\tif (" + code + plus_code + "k == \"" + item.HotKey.HKKey.ToUpper() + "\")\n";
						body += indent + "\t\t{\n";
					}

					// Walks from the item up through its ancestors and adds each one's function
					// code in turn, so a leaf runs its own code first and then the code of each
					// parent.
					GTreeItem manager = item;

					while(manager != null)
					{
						string code_item = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(manager.Logic.FunctionName), false);
						code_item = RemovePHIFunctionPolymorphism(code_item);
						code_item = FixObjectCalls(code_item, ParentDocument.RegexObjects);

						if(code_item != string.Empty)
						{
							jsCode += ParentDocument.MakeLeftIdentation(code_item.TrimStart(), indent + "\t");

							// The same code goes into the keydown body, indented one level deeper.
							// That body is added after the click handler closes, as a separate
							// document-ready block.
							if(hasHotKey)
								body += ParentDocument.MakeLeftIdentation(code_item.TrimStart(), indent + "\t\t\t");
						}

						manager = manager.Parent;
					}

					jsCode += indent + "})\n";

					if(hasHotKey)
					{
						body += indent + "\t\t}\n";
						body += indent + "\t})\n";
						body += indent + "})\n";
						jsCode += body;
					}
				}

				return jsCode;
			}
		}

		public override string HTMLExpressions
		{
			get
			{
				string code = base.HTMLExpressions;
				string exp = "";

				// A tooltip with a tag expression is scripted here. A plain translated tooltip is
				// set in HTMLLanguageCode instead.
				if(Tooltip.LogicalExpr != null)
				{
					if(((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
						exp += HTMLToolTipCode;
				}

				List<string> nonRecursiveExpresionsNames = new();

				// The background also targets the sub-menu selector, so nested lists share the
				// menu colour. The pressed brush is applied twice: once to hover on top-level
				// items and once to hover on sub-menu items.
				exp += Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref nonRecursiveExpresionsNames, new List<string>() { Name.Text +".sub-menu" });
				exp += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text +".menu a", "color", ref nonRecursiveExpresionsNames);
				exp += PressedBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text + ".menu > li:hover", "background", ref nonRecursiveExpresionsNames);
				exp += PressedBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text + ".sub-menu li:hover", "background", ref nonRecursiveExpresionsNames);

				string languageCode = HTMLLanguageCode;

				// Functions that are not recursive, and the language text, run once inside a
				// single ready handler. Nothing is emitted when neither is present.
				if(nonRecursiveExpresionsNames.Count > 0 || !string.IsNullOrEmpty(languageCode))
				{
					exp += "\n\t\t\t$(document).ready(function() {\n";

					if(!string.IsNullOrEmpty(languageCode))
						exp += languageCode;

					foreach(string functionName in nonRecursiveExpresionsNames)
						exp += "\t\t\t" + functionName + "();\n";

					exp += "\t\t\t});\n";
				}

				return exp + code;
			}
		}

		public override string HTMLLanguageCode
		{
			get
			{
				string name = Name.Text;
				string ready = "";

				if(!LanguageHelper.IsLanguageEnabled)
					return ready;

				foreach(GTreeItem item in menuConfig.AllGTreeItems)
				{
					if(item.Value != null && !string.IsNullOrEmpty(item.Value.ToString()))
						ready += "\t\t\t\tdocument.getElementsByName('_" + item.GetHashCode() + "')[0].textContent = " + LanguageHelper.GetHtmlLanguegeValue(item.Value.ToString(), true);
				}

				if(!string.IsNullOrEmpty(Tooltip.Expression))
				{
					// Builds the logical expression lazily the first time, since the check below
					// needs it.
					if(Tooltip.LogicalExpr == null)
						Tooltip.UpdateLanguageExpression(Tooltip.Expression);

					if(!((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
						ready += "\t\t\t\tdocument.getElementById('" + name + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
				}

				return ready;
			}
		}

		public override bool HasError
		{
			get
			{
				// Stops at the first failing part, in this order: base, config, background,
				// foreground.
				if(base.HasError)
					return true;

				if(menuConfig.HasError)
					return true;

				if(backgroundBrush.HasError)
					return true;

				return foregroundBrush.HasError;
			}
		}

		public override bool Validate(ref List<MessageData> errors,string fileName="", string filePath="")
		{
			// The single '&' runs every validator even after one fails, so each one's messages get
			// into errors.
			return base.Validate(ref errors, fileName) &
			menuConfig.Validate("", ref errors, "Menu Config", Name.Text, fileName) &
			backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName) &
			foregroundBrush.Validate("", ref errors, "Foreground", Name.Text, fileName) &
			pressedBrush.Validate("", ref errors, "PressedBrush", Name.Text, fileName);
		}
	}
}
