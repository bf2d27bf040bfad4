/*
 * Rewrites calls written as SmartView.<namespace>.<function>(args) in a script into
 * ExecuteUserFunction("namespace", "function", [args]) calls, one '\n'-separated line at a time.
 * Before each call is parsed, every ScriptTagValues[GetKey(...)] expression up to the next call is
 * swapped for a paramN placeholder, so its dots and brackets do not disturb the split, and is put
 * back afterwards. When a tag expression on the left of '=' receives the call's result, the line
 * becomes a var declaration followed by a line that writes the value back to the tag.
 */
using Graphics.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ConfigSuite.Security;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics
{
	// These KnownType entries let DataContractSerializer recognise these runtime types when a
	// GDocument member holds them through a base or object type.
	[KnownType(typeof(GMatrixGrid))]
	[KnownType(typeof(GLabel))]
	[KnownType(typeof(GGroupbox))]
	[KnownType(typeof(GGrouping))]
	[KnownType(typeof(GNetControl))]
	[KnownType(typeof(EventsConfiguration))]
	[KnownType(typeof(PropertiesConfiguration))]
	[KnownType(typeof(MethodsConfiguration))]
	[KnownType(typeof(GTab))]
	[KnownType(typeof(GGroupScreen))]
	[KnownType(typeof(GMenu))]
	[KnownType(typeof(GTrend))]
	[KnownType(typeof(GUserObject))]
	[KnownType(typeof(object[]))]
	// Logic controls
	[KnownType(typeof(GLogicalUnit))]
	[KnownType(typeof(GLogicalUnitItem))]
	[KnownType(typeof(GLogicalExpr))]
	[KnownType(typeof(GLogicalExprItem))]
	[KnownType(typeof(GSymbol))]
	[KnownType(typeof(GPolygon))]
	[KnownType(typeof(GSmartMessage))]
	[KnownType(typeof(GDataGrid))]
	[KnownType(typeof(GDashboard))]
	[KnownType(typeof(GListBox))]
	[KnownType(typeof(GDateTimePicker))]
	[KnownType(typeof(GTrendScottPlot))]
	[KnownType(typeof(GPolyLine))]
	[KnownType(typeof(MultiTagViewer))]
	[KnownType(typeof(GRectangle))]
	[KnownType(typeof(GBarGraph))]
	[KnownType(typeof(GScatterGraph))]
	[KnownType(typeof(GPieGraph))]
	[KnownType(typeof(GButton))]
	[KnownType(typeof(GSlider))]
	[KnownType(typeof(GVideoPlayer))]
	[KnownType(typeof(GEllipse))]
	[KnownType(typeof(GCheckBox))]
	[KnownType(typeof(GTextBox))]
	[KnownType(typeof(GLocation))]
	[KnownType(typeof(GSize))]
	[KnownType(typeof(GBrowserCtrl))]
	[KnownType(typeof(GComboBox))]
	[KnownType(typeof(GViewElement))]
	[KnownType(typeof(GAlarm))]
	[KnownType(typeof(GRadioButton))]
	[KnownType(typeof(BitmapImage))]
	[KnownType(typeof(MatrixTransform))]
	[KnownType(typeof(GLine))]
	[KnownType(typeof(LinearGradientBrush))]
	[KnownType(typeof(ImageBrush))]
	[KnownType(typeof(SolidColorBrush))]
	[KnownType(typeof(GBitmap))]
	[KnownType(typeof(RadialGradientBrush))]
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
	{
		// Each rewritten line goes back through script.Replace on its original text, so identical
		// lines elsewhere in the script change too.
		public string ParseUserFunctionLibraryScript(string script)
		{
			var lines = script.Split('\n');

			for (int i = 0; i < lines.Length; i++)
			{
				var userFunctionLine = lines[i];
				if (!string.IsNullOrWhiteSpace(userFunctionLine))
				{
					var temp = userFunctionLine;

					// The loop ends once no "SmartView." remains in temp or no call can follow, so each
					// pass has to rewrite that call, cut temp down past the marker it found, or leave the loop.
					while (temp.Contains("SmartView."))
					{
						// followingIndex bounds the tag search below, so one pass only swaps the
						// tags that come before the next call.
						var nextIndex = temp.IndexOf("SmartView.");
						var followingIndex = temp.IndexOf("SmartView.", nextIndex + 1);

						// Normal şekilde bir fonksiyon ise
						if (!temp.Contains(")"))
						{
							// With no ')' on the line no call can close, so the rest of the line
							// is left as it is.
							break;
						}

						// Keys run from 0 upward in insertion order, and the placeholder for key k
						// is "param" + k.
						var keptParameters = new Dictionary<int, string>();

						if (temp.Contains("ScriptTagValues[GetKey("))
						{
							var searchIndex = 0;
							var searchEnd = followingIndex < 0 ? temp.Length : followingIndex;

							while (searchIndex < temp.Length)
							{
								var tagStart = temp.IndexOf("ScriptTagValues[GetKey(", searchIndex);
								if (tagStart == -1 || tagStart > searchEnd)
									break;

								// If ")]" is missing, IndexOf returns -1 and tagEnd becomes 1, so
								// the check below stops the search.
								var tagEnd = temp.IndexOf(")]", tagStart) + 2;
								if (tagStart >= tagEnd)
									break;

								var key = "param" + keptParameters.Count;
								keptParameters.Add(keptParameters.Count, temp.Substring(tagStart, tagEnd - tagStart));
								temp = temp.Substring(0, tagStart) + key + temp.Substring(tagEnd);
								// The search resumes after the inserted placeholder so the same
								// text is not scanned again.
								searchIndex = temp.IndexOf(key, tagStart) + key.Length;

								if (followingIndex < 0)
								{
									searchEnd = temp.Length;
								}
								else
								{
									// The substitution changed the line's length, so the next call
									// is located again.
									followingIndex = temp.IndexOf("SmartView.", nextIndex + 1);
									searchEnd = followingIndex;
								}
							}
						}

						nextIndex = temp.IndexOf("SmartView.");
						var functionStart = temp.IndexOf("(", nextIndex);
						var functionEnd = StringExtension.GetClosingCharIndex(temp, functionStart, '(', ')');
						if (functionEnd == -1)
						{
							// Restoring in descending order puts back "param10" before "param1"
							// can match its prefix.
							for (int k = keptParameters.Count - 1; k >= 0; k--)
								temp = temp.Replace("param" + k, keptParameters[k]);
							break;
						}

						var userFunctionPart = temp.Substring(nextIndex, functionEnd - nextIndex + 1);

						// Okunabilir şekilde fonksiyon adını ve parçalarını alıyoruz
						var namespaceAndFunctionName = userFunctionPart.Split('.');

						// Fewer than three dot parts means there is no namespace and function
						// name. temp is cut to the text after this marker so the loop moves on.
						if (namespaceAndFunctionName.Length < 3)
						{
							temp = temp.Substring(nextIndex + "SmartView.".Length);
							continue;
						}

						// Dots inside the arguments give extra parts. For example,
						// "SmartView.ns.fn(a.b)" splits into four, so part 2 is rebuilt from its
						// position to the end as "fn(a.b)".
						if (namespaceAndFunctionName.Length > 3)
						{
							namespaceAndFunctionName[2] = userFunctionPart.Substring(userFunctionPart.IndexOf(namespaceAndFunctionName[2]));
						}

						var namespaceName = namespaceAndFunctionName[1];

						// For "SmartView.ns(a.b)", part 2 is "b)", which has no '(' and so cannot
						// be a function call.
						if (namespaceAndFunctionName[2].IndexOf('(') == -1)
						{
							temp = temp.Substring(nextIndex + "SmartView.".Length);
							continue;
						}

						var functionPart = namespaceAndFunctionName[2].Substring(0, namespaceAndFunctionName[2].IndexOf('(')).Trim();

						functionStart = namespaceAndFunctionName[2].IndexOf("(");
						functionEnd = StringExtension.GetClosingCharIndex(namespaceAndFunctionName[2], functionStart, '(', ')');
						var namespaceAndFunctionParamterName = namespaceAndFunctionName[2].Substring(functionStart + 1, functionEnd - functionStart - 1);

						// The arguments get the original tag text back, so ExecuteUserFunction
						// receives the actual tag reads.
						for (int k = 0; k < keptParameters.Count; k++)
						{
							if (keptParameters.ContainsKey(k))
							{
								namespaceAndFunctionParamterName = namespaceAndFunctionParamterName.Replace("param" + k, keptParameters[k]);
							}
						}

						// Splitting on commas also cuts arguments that contain commas of their
						// own; the loop below joins those pieces back together.
						var userFunctionParamsGraphic = namespaceAndFunctionParamterName.Split(',');

						var userFunctionParamsGraphicResult = "[";

						if (!string.IsNullOrEmpty(namespaceAndFunctionParamterName))
						{
							// insideCall stays true from a piece with more opening than closing
							// brackets until a piece with more closing ones. For pieces "a", "
							// F(b" and " c)", where '(' and ')' are the brackets, the result is
							// "[a, F(b,c).toString()".
							var insideCall = false;

							for (int k = 0; k < userFunctionParamsGraphic.Length; k++)
							{
								var closingCount = userFunctionParamsGraphic[k].Count(DelegateCache.CharTests.IsClosingBracket);
								var openingCount = userFunctionParamsGraphic[k].Count(DelegateCache.CharTests.IsOpeningBracket);

								if (insideCall)
								{
									if (closingCount > openingCount)
									{
										userFunctionParamsGraphicResult += "," + userFunctionParamsGraphic[k].Trim() + ".toString()";
										insideCall = false;
									}
									else
									{
										userFunctionParamsGraphicResult += "," + userFunctionParamsGraphic[k].Trim();
									}
								}
								else if (openingCount > closingCount)
								{
									userFunctionParamsGraphicResult += (k != 0 ? ", " : "") + userFunctionParamsGraphic[k].Trim();
									insideCall = true;
								}
								else
								{
									// Balanced pieces keep their leading spaces, while grouped
									// pieces are trimmed.
									userFunctionParamsGraphicResult += (k != 0 ? ", " : "") + userFunctionParamsGraphic[k];
								}
							}
						}

						userFunctionParamsGraphicResult += "]";
						// temp still holds the placeholders, so it matches userFunctionPart, and
						// Replace swaps every copy of that call.
						temp = temp.Replace(userFunctionPart, $"ExecuteUserFunction(\"{namespaceName}\", \"{functionPart}\", {userFunctionParamsGraphicResult})");

						// Only the first '=' matters; a placeholder to its left is an assignment
						// target.
						var assignmentIndex = temp.IndexOf("=");

						for (int k = 0; k < keptParameters.Count; k++)
						{
							if (!keptParameters.ContainsKey(k))
								continue;

							var key = "param" + k;

							if (!temp.Contains(key))
								continue;

							// A placeholder on the value side, or on a line with no '=' past index
							// 0, gets its tag text back.
							if (assignmentIndex <= 0 || temp.IndexOf(key) >= assignmentIndex)
							{
								temp = temp.Replace(key, keptParameters[k]);
								continue;
							}

							// Once the line starts with "var ", any further target placeholder on
							// it gets neither a declaration nor a write-back.
							if (temp.TrimStart().StartsWith("var "))
								continue;

							// 'ScriptTagValues[GetKey("T")] = SmartView.ns.f(1)' becomes 'var
							// param0 = ExecuteUserFunction("ns", "f", [1])' plus a line
							// 'ScriptTagValues[GetKey("T")] = param0;'. Here tagName is '"T"', the
							// text between the first '(' and the last ')'.
							temp = "var " + temp;

							var tagStart = keptParameters[k].IndexOf("(");
							var tagEnd = keptParameters[k].LastIndexOf(")");
							var tagName = keptParameters[k].Substring(tagStart + 1, tagEnd - tagStart - 1);

							temp = temp + "\nScriptTagValues[GetKey(" + tagName + ")] = param" + k + ";";
						}
					}

					script = script.Replace(userFunctionLine, temp);
				}
			}

			return script;
		}

		// Exposes the static parser through the instance.
		public string ParseAddExpressionTags(string tags)
		{
			return ParseAddExpressionTagsStatic(tags);
		}
	}
}
