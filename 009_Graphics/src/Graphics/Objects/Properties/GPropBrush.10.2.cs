/*
 * Supports a brush property in two ways: it loads the picture for an image brush, and it generates
 * JavaScript for colour expressions in HTML output. UpdateImageSource clones a frozen image brush
 * when needed and hands the image load to LoadPictureImage, which picks the first source that
 * exists. GetHTMLDynamicExpressions builds a unique function name through GetHTMLExpressionName
 * and records it in the shared htmlExprNames list. It converts the C# expression into script that
 * sets a variable e, then passes that script to HTMLExpressions. HTMLExpressions wraps it in a
 * function that maps e to one of the DynamicColors entries and registers the function with
 * AddExpressionToList.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Kernel;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.ScreenOptions.Graphics;
using Kernel.ScreenOptions.TriggerClasses;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Newtonsoft.Json;
using SYROZA.SymbolFactory.API;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Compilers;
using WPFHelpers.Controllers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using WPFHelpers.Dialogs.ExceptionDialog;
using WPFHelpers.Objects.ScreenOptions.Graph_Classes;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Propriedade de brush. Utilizado pela maior parte das propriedades relacionadas a cores.
    /// </summary>
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Métodos auxiliares gerais

        /// <summary>
        /// Atualiza a fonte da imagem
        /// </summary>
        public void UpdateImageSource()
        {
            BitmapImage oBitmapImage;
            try
            {
                if (SelectedBrush is ImageBrush oImageBrush)
                {
                    // A frozen brush cannot be modified, so a clone receives the image; a clone of
                    // the stored brush replaces it.
                    if (oImageBrush.IsFrozen)
                    {
                        // The reference check must run before Clone, because after reassignment
                        // the local would no longer match m_Brush.
                        bool stored = ReferenceEquals(oImageBrush, m_Brush);
                        oImageBrush = oImageBrush.Clone();
                        if (stored) m_Brush = oImageBrush;
                    }

                    // The new bitmap is assigned only here, so a brush of any other type is left
                    // untouched.
                    if (oImageBrush != null)
                        oImageBrush.ImageSource = oBitmapImage = LoadPictureImage();
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged and swallowed, so the brush keeps whatever
                // image it had before.
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
            }
        }

        private BitmapImage LoadPictureImage()
        {
            // Every source property is set between BeginInit and EndInit, and EndInit then
            // performs the load with that source.
            BitmapImage oBitmapImage = new BitmapImage();

            oBitmapImage.BeginInit();
            if (m_sUriToPicture == null)
            {
                // A missing path is replaced by the placeholder, so it takes the packed-resource
                // branch below.
                m_sUriToPicture = "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png";
            }

            // Lookup order for a user picture: PathPicture on disk, then the stored path as a
            // file, then its file name under Paths.ImagesPath, then the same name through
            // AppClient.RStream, then the placeholder.
            if (m_sUriToPicture != StringTable.ImagePicker_DefaultImage && m_sUriToPicture != "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png")
            {
                if (File.Exists(PathPicture))
                {   //Caso seja um bitmap e venha do template la fora
                    oBitmapImage.UriSource = new Uri(PathPicture);
                }
                else if (File.Exists(m_sUriToPicture))
                {
                    oBitmapImage.UriSource = new Uri(m_sUriToPicture);
                }
                else if (File.Exists(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture)))
                {
                    oBitmapImage.UriSource = new Uri(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture));
                }
                else if (m_sUriToPicture.Contains(".") && AppClient.RStream.FileExists(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture), null)) // Se tiver um "." Quer dizer que e uma extensao de ficheiro, portanto temos que ter em conta a localizacao 
                {
                    // Only names containing a dot reach the stream lookup; others fall through to
                    // the placeholder.
                    oBitmapImage.StreamSource = new AppClient.RStream(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture), null, false);
                }
                else
                {
                    oBitmapImage.UriSource = Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics");
                    // The error is logged only when PathPicture does not already name the
                    // placeholder, so an intentionally empty picture stays silent.
                    if (!PathPicture.Contains("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png"))
                    {
                        Logger.Log(LogLevel.MessageSeverity.Error, string.Format(StringTable.ImageError, m_sUriToPicture));
                    }
                }
            }
            else
            {
                // Both the default image and the placeholder are loaded as packed resources rather
                // than from disk.
                oBitmapImage.UriSource = Res.GetBmpPackedImageUri(m_sUriToPicture, "Graphics");
            }
            oBitmapImage.EndInit();
            return oBitmapImage;
        }

        #endregion

        #region HTML Functions

        public string GetHTMLDynamicExpressions(GDocument parentDocument, string name, string property, ref List<string> htmlExprNames, List<string> items = null, bool isSvgDraw = false, string svgOptionName = "", string objectType = "", string colorVariable = "", string customJsCallback = "")
        {
            // Output is produced only for a dynamic brush with a non-empty expression and at least
            // one colour column; otherwise the caller receives an empty string.
            if (_isDynamic && !string.IsNullOrEmpty(_expression.Expression) && dynamicColorColumns != null && dynamicColorColumns.Count > 0)
            {
                string HtmlExpr = GetHTMLExpressionName(name, property);

                string tmpName = HtmlExpr;
                // The suffix is added to the base name, not stacked: if "Expr_A_fill" is taken,
                // this tries "Expr_A_fill2", then "Expr_A_fill3".
                for (int i = 2; htmlExprNames.Contains(tmpName); i++)
                    tmpName = HtmlExpr + i.ToString();

                // Recording the name in the caller's list keeps later brushes in the same page
                // from reusing it.
                htmlExprNames.Add(tmpName);

                string tmpExpr = (string.IsNullOrEmpty(_expression.Expression) ? "\"_default_\"" : _expression.Expression).Trim();
                // C# casts are stripped so the expression can run as JavaScript.
                tmpExpr = CsToJsObject.RemoveCSharpCast(tmpExpr);
                tmpExpr = "var e = " + tmpExpr + ";\n";
                // Tag references are rewritten for the page; the tags string returned here is
                // passed on and later registered along with the function.
                tmpExpr = parentDocument.ParseWithScreenTagCalls(tmpExpr, out string tags, out List<string> ScrTagArray, false, false, true);

                // Tratar do caso retorno ser "undefined" e nao "_default_"
                tmpExpr += "\t\t\t\tif (e == \"undefined\" || e == undefined || e == \"null\" || e == null) return;\n";

                // Tradução tag simples
                if (ScrTagArray is not null && ScrTagArray.Count > 0 && string.IsNullOrWhiteSpace(Enumerable.First<string>(ScrTagArray)))
                {
                    string scrTag = Enumerable.First<string>(ScrTagArray).Replace("ScriptTagValues[GetKey('", "").Replace("#')]", "");
                    tmpExpr += $"\t\t\t\tlet configuredValue = GetTagFromScreenTag('{scrTag}');\n" +
                        $"\t\t\t\tif (!configuredValue.startsWith('\\'')) e = GetTagFromScreenTag(GetKey(GetTagFromScreenTag('{scrTag}') +  ';0'));\n";
                }
                // The trailing newline is trimmed so the ZeroOnLowQuality call follows directly,
                // and e passes through it before any matching.
                tmpExpr = tmpExpr.TrimEnd('\n');
                tmpExpr += "\n\t\t\t\te = ZeroOnLowQuality(e);";

                // The placeholder is filled in only here, so SVG colour references end up as name
                // plus svgOptionName plus "Option" and the index.
                return HTMLExpressions(name, _expression, tmpExpr, tags, property, tmpName, items, isSvgDraw, objectType, colorVariable, customJsCallback).Replace("{REPLACEHERE}", name + svgOptionName);
            }
            else
            {
                return "";
            }
        }

        public string HTMLExpressions(string name, GExpr expression, string jsCode, string tags, string property, string htmlExprName = null, List<string> items = null, bool isSvgDraw = false, string objectType = "", string colorVariable = "", string customJsCallback = "")
        {
            string javaFunc = $"\t\t\tfunction {htmlExprName}()\n\t\t\t{{\n";

            // Names containing "_indicator" are selected by CSS class; all other names are
            // selected by element id.
            string objClass = name.Contains("_indicator") ? "." : "#";

            // The converted expression declares e, which the matching code appended below reads.
            javaFunc += "\t\t\t\t" + jsCode + "\n";

            // cria o array v[name]
            javaFunc += "\t\t\t\tvar v = new Array();\n";
            for (int i = 0; i < DynamicColors.Count; i++)
            {
                // Quotes are escaped so each value stays inside a JavaScript string literal.
                javaFunc += "\t\t\t\tv[" + i.ToString() + "] =\"" + DynamicColors[i].Value.Replace("\"", "\\\"") + "\";\n";
            }

            // cria o array c[name] (brush)
            javaFunc += "\t\t\t\tvar c = new Array();\n";

            string borderOption = string.Empty;
            if (property.ToLower().Equals("outline"))
            {
                // For outlines, every colour is prefixed with a width and a style so that it forms
                // a complete border value.
                borderOption = "1px ridge "; // '1px ridge ' - esta por causa de os HTML string to color necessitar de inteiro antes da propriedade, que neste caso eh '1px ridge '
            }

            for (int i = 0; i < DynamicColors.Count; i++)
            {
                javaFunc += "\t\t\t\tc[" + i.ToString() + "] = \"";

                if (isSvgDraw)
                {
                    javaFunc += "url(#{REPLACEHERE}Option" + i.ToString() + ")";
                }
                else
                {
                    javaFunc += borderOption;
                    if (DynamicColors[i].Color is ImageBrush)
                    {
                        // Backslashes in the images folder are turned into forward slashes so the
                        // prefix matches, leaving a path relative to that folder, e.g.
                        // "sub/pic.png".
                        string tmpPthPicture = DynamicColors[i].PathPicture.Replace(Paths.ImagesPath.Replace('\\', '/'), "");
                        string tmpPthPictureFile = Path.GetFileName(tmpPthPicture);
                        string tmpPthPictureFileValid = WPFHelper.RemoveInvalidCharacters(tmpPthPictureFile, true);
                        // Only the file-name part is cleaned of invalid characters; any subfolder
                        // part is kept as it was.
                        tmpPthPicture = tmpPthPicture.Replace(tmpPthPictureFile, tmpPthPictureFileValid);

                        javaFunc += "url('" + "Images/" + tmpPthPicture + "')";
                    }
                    else
                    {
                        // Plain colours are written as hex text that includes their opacity,
                        // computed by GetSelectedColorHexaWithOpacity.
                        javaFunc += GetSelectedColorHexaWithOpacity(DynamicColors[i].Color, DynamicColors[i].PathPicture);
                    }
                }

                javaFunc += "\";\n";

            }

            if (string.IsNullOrEmpty(customJsCallback))
            {
                // Without a custom callback, setColor applies c[i] to the element's CSS property
                // through jQuery.
                javaFunc += "\t\t\t\tlet setColor = (i) => {\n";
                javaFunc += "\t\t\t\t\t\t$('" + objClass + name + "')" + (string.IsNullOrEmpty(objectType) ? "" : ".find(\"" + objectType + "\")") + ".css(\"" + property + "\", c[i] );\n";

                if (items != null && items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        // The loop index only chooses each element; the emitted c[i] refers to
                        // setColor's parameter, so every listed item receives the same colour as
                        // the main element.
                        javaFunc += "\t\t\t\t\t$('#" + items[i] + "')" + (string.IsNullOrEmpty(objectType) ? "" : ".find(\"" + objectType + "\")") + ".css(\"" + property + "\", c[i] );\n";
                    }
                }


                if (property.ToLower() == "background")
                {
                    // Background images are stretched to fill the element.
                    javaFunc += "\t\t\t\t\t\t$('#" + name + "')" + (string.IsNullOrEmpty(objectType) ? "" : ".find(\"" + objectType + "\")") + ".css(\"background-size\", \"100% 100%\");\n";
                }

                if (colorVariable != "")
                {
                    // The chosen colour is also stored in the named script variable for other code
                    // to read.
                    javaFunc += "\t\t\t\t\t\t" + colorVariable + " = c[i];\n";
                }

                javaFunc += "\t\t\t\t};\n";
            }
            else
            {
                javaFunc += "\t\t\t\tlet colorCallback = " + customJsCallback + ";\n";
                // With a custom callback, setColor simply forwards the chosen colour to it.
                javaFunc += "\t\t\t\tlet setColor = (i) => { colorCallback(c[i]); };\n";
            }

            // For "plot" the function returns the colour instead of applying it. A boolean e
            // matches the first value that is "TRUE" (any case) or "1" for true, or "FALSE" or "0"
            // for false. Any other e matches the first value equal to e.toString(). When nothing
            // matches, index 0 is used.
            string returnCmd = property.ToLower() == "plot" ? "return c[i];" : "setColor(i); return;";
            string returnCmdDef = property.ToLower() == "plot" ? "return c[0];" : "setColor(0); return;";

            // Caso a expressão retorne um booleano, para fazer com que seja selecionado o primeiro valor true ou false caso esteja definido mais que uma vez na cor dinâmica
            javaFunc += $@"
            if (typeof(e) === 'boolean') {{
                if (e) {{
                    for (i = 0; i < {DynamicColors.Count}; i++) {{
                        if (v[i].toUpperCase() === 'TRUE' || v[i] === '1') {{
                            {returnCmd}
                        }}
                    }}
                }} else {{
                    for (i = 0; i < {DynamicColors.Count}; i++) {{
                        if (v[i].toUpperCase() === 'FALSE' || v[i] === '0') {{
                            {returnCmd}
                        }}
                    }}
                }}
            }} else {{
                for (i = 0; i < {DynamicColors.Count}; i++) {{
                    if (v[i] === e.toString()) {{
                        {returnCmd}
                    }}
                }}
            }}

            {returnCmdDef}
";

            // Agora devia detetar as tags no expression e adicioná-las ao array 'expressions'
            string parsedTags = htmlExprName + (property.ToLower() == "plot" ? "Area" : "") + "$" + tags;
            // The function is closed and then registered under its name joined by "$" to its tags,
            // with "Area" added to the name for plots.
            return javaFunc + "\t\t\t}\n\n\t\t\tAddExpressionToList('" + GDocument.ParseAddExpressionTagsStatic(parsedTags) + "');\n\n";
        }


        public static string GetHTMLExpressionName(string name, string property)
        {
            // The name is cut at its first dot, or failing that at its first space, and hyphens in
            // the property become underscores, e.g. ("Rect1.Fill", "border-color") gives
            // "Expr_Rect1_border_color".
            if (name.Contains('.'))
                return "Expr_" + name.Substring(0, name.IndexOf('.')) + "_" + property.Replace("-", "_").Trim();
            else if (name.Contains(" "))                                          // Caso seja nome de grafico em polar, tem varios graficos dentro, varios geometrycontrol's
                return "Expr_" + name.Substring(0, name.IndexOf(" ")) + "_" + property.Replace("-", "_").Trim();
            else
                return "Expr_" + name + "_" + property.Replace("-", "_").Trim();
        }

        #endregion
    }
}
