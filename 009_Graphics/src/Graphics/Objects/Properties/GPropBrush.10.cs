/*
 * Loads the picture for an image brush and turns the brush's dynamic color settings into generated
 * JavaScript for HTML output. UpdateImageSource asks LoadPictureImage for a bitmap and puts it on
 * the selected image brush. GetHTMLDynamicExpressions turns the dynamic expression into a uniquely
 * named JavaScript function. HTMLExpressions wraps that code with value and color tables and a
 * matching loop, then registers the function. The caller's htmlExprNames list is shared across
 * calls and grows by one name for each function generated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Compilers;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty,ITooltip
    {
        #region Properties

        /// <summary>
        /// Reloads the image source of the selected image brush from the picture path.
        /// </summary>
        public void UpdateImageSource()
        {
            // A failure while loading is logged rather than thrown, and it leaves the brush's
            // current image in place.
            try
            {
                // The cast gives null for any brush that is not an ImageBrush, so other brushes
                // are left alone.
                ImageBrush imageBrush = SelectedBrush as ImageBrush;

                if (imageBrush != null)
                {
                    var img = LoadPictureImage();

                    // A frozen brush cannot be modified, so a clone receives the image; a clone of
                    // the stored brush replaces it.
                    if (imageBrush.IsFrozen)
                    {
                        // The identity check has to come before Clone, because after that line
                        // imageBrush no longer refers to the stored field.
                        bool stored = ReferenceEquals(imageBrush, m_Brush);
                        imageBrush = imageBrush.Clone();
                        if (stored)
                            m_Brush = imageBrush;
                    }
                    imageBrush.ImageSource = img;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
            }
        }

        /// <summary>
        /// Tries picture sources in order and uses the first match: the string-table default image,
        /// the built-in no-image resource, PathPicture on disk, m_sUriToPicture as a file path,
        /// that file name under Paths.ImagesPath, an RStream under the same path, and finally the
        /// no-image resource. For example, if "D:\x\logo.png" is missing but Paths.ImagesPath plus
        /// "logo.png" exists, the fifth branch loads it.
        /// </summary>
        private BitmapImage LoadPictureImage()
        {
            BitmapImage _bmp = new BitmapImage();
            // BitmapImage needs its source properties set between BeginInit and EndInit.
            _bmp.BeginInit();
            // A null path is written back into the field, so later calls treat it as the no-image
            // path instead of hitting null.
            if (m_sUriToPicture == null)
                m_sUriToPicture = "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png";

            if (m_sUriToPicture == StringTable.ImagePicker_DefaultImage)
                _bmp.UriSource = Res.GetBmpPackedImageUri(m_sUriToPicture, "Graphics");
            else if (m_sUriToPicture == "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png")
                _bmp.UriSource = Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics");
            else if (System.IO.File.Exists(PathPicture))
                _bmp.UriSource = new Uri(PathPicture);
            else if (System.IO.File.Exists(m_sUriToPicture))
                _bmp.UriSource = new Uri(m_sUriToPicture);
            else if (System.IO.File.Exists(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture)))
                _bmp.UriSource = new Uri(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture));
            else if (m_sUriToPicture.Contains(".") && RStream.FileExists(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture)))
                _bmp.StreamSource = new RStream(Paths.ImagesPath + Path.GetFileName(m_sUriToPicture));
            else
            {
                // Fallback to default image
                _bmp.UriSource = Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics");
                // The error is only logged when PathPicture does not already point at the no-image
                // resource, so falling back to the default image is not reported as a missing
                // file.
                if (!PathPicture.Contains("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png"))
                    Logger.Log(LogLevel.MessageSeverity.Error, string.Format(StringTable.ImageError, m_sUriToPicture));
            }

            _bmp.EndInit();

            return _bmp;
        }

        /// <summary>
        /// Returns an empty string unless the brush is dynamic, has a non-empty expression and has
        /// at least one dynamic color column. When it does produce output, the {REPLACEHERE}
        /// placeholders that HTMLExpressions writes for SVG drawing are replaced with name plus
        /// svgOptionName.
        /// </summary>
        public string GetHTMLDynamicExpressions(GDocument parentDocument, string name, string property, ref List<string> htmlExprNames,
            List<string> items = null, bool isSvgDraw = false, string svgOptionName = "", string objectType = "", string colorVariable = "", string customJsCallback = "")
        {
            if (_isDynamic && (!string.IsNullOrEmpty(_expression.Expression)) && dynamicColorColumns != null && dynamicColorColumns.Count > 0)
            {
                // Avoid to set two expressions with the same name
                var htmlExprName = GetHTMLExpressionName(name, property);
                var origName = htmlExprName;
                int count = 2;
                // If "Expr_Rect1_fill" is already taken, the loop tries "Expr_Rect1_fill2", then
                // "Expr_Rect1_fill3". The suffix is always added to the original name, so suffixes
                // do not pile up.
                while (htmlExprNames.Contains(htmlExprName))
                {
                    htmlExprName = origName + count;
                    count++;
                }
                htmlExprNames.Add(htmlExprName);

                string jsCode = (string.IsNullOrEmpty(_expression.Expression) ? "\"_default_\"" : _expression.Expression).Trim();
                jsCode = CsToJsObject.RemoveCSharpCast(jsCode);
                // The expression becomes the value of e, and the generated matching code later
                // tests e.
                jsCode = "var e = " + jsCode + ";\n";

                // The tags found here come back in scriptTags and later become part of the name
                // registered with AddExpressionToList.
                jsCode = parentDocument.ParseWithScreenTagCalls(jsCode, out string scriptTags, out List<string> scriptTagsNoParsed, false, false, true);

                // The generated function returns before any color is chosen when the result is
                // undefined or null, whether as a value or as a string.
                jsCode += "\t\t\t\tif (e == \"undefined\" || e == undefined || e == \"null\" || e == null) return;\n";

                if (scriptTagsNoParsed != null && scriptTagsNoParsed.Count > 0 && string.IsNullOrWhiteSpace(scriptTagsNoParsed.First()))
                {
                    var tagToParse = scriptTagsNoParsed.First().Replace("ScriptTagValues[GetKey('", "").Replace("#')]", "");
                    jsCode += $"\t\t\t\tlet configuredValue = GetTagFromScreenTag('{tagToParse}');\n" +
                              $"\t\t\t\tif (!configuredValue.startsWith('\\'')) e = GetTagFromScreenTag(GetKey(GetTagFromScreenTag('{tagToParse}') +  ';0'));\n";
                }

                // Trailing newlines are removed so the ZeroOnLowQuality line follows after exactly
                // one newline.
                jsCode = jsCode.TrimEnd('\n');
                jsCode += "\n\t\t\t\te = ZeroOnLowQuality(e);";

                return HTMLExpressions(name, _expression, jsCode, scriptTags, property, htmlExprName, items, isSvgDraw, objectType, colorVariable, customJsCallback)
                    .Replace("{REPLACEHERE}", name+svgOptionName);
            }

            return "";
        }

        public string HTMLExpressions(string name, GExpr expression, string jsCode, string tags, string property, string htmlExprName = null
            , List<string> items = null, bool isSvgDraw = false, string objectType = "", string colorVariable = "", string customJsCallback = "")
        {
            // Names containing "_indicator" are selected by CSS class, and all other names by
            // element id.
            string typeId = name.Contains("_indicator") ? "." : "#";

            string script = "\t\t\tfunction " + htmlExprName + "()\n" +
                "\t\t\t{\n";

            script += "\t\t\t\t" + jsCode + "\n";

            script += "\t\t\t\tvar v = new Array();\n";
            for (int i = 0; i < DynamicColors.Count; i++)
            {
                // Double quotes are escaped so each value fits inside a JavaScript string literal.
                // v[i] pairs with the color c[i] built below.
                script += "\t\t\t\tv[" + i + "] =\"" + DynamicColors[i].Value.Replace("\"", "\\\"") + "\";\n";
            }

            script += "\t\t\t\tvar c = new Array();\n";
            string outlineColor = string.Empty;
            if (property.ToLower().Equals("outline"))
                outlineColor = "1px ridge ";

            for (int i = 0; i < DynamicColors.Count; i++)
            {
                script += "\t\t\t\tc[" + i + "] = \"";
                if (isSvgDraw)
                {
                    // Each option gets a url reference whose id starts with the {REPLACEHERE}
                    // placeholder followed by Option and the index.
                    script += "url(#{REPLACEHERE}Option" + i +")";
                }
                else
                {
                    script += outlineColor;
                    if (DynamicColors[i].Color is ImageBrush)
                    {
                        // Removes the images folder, with backslashes turned to slashes, and
                        // cleans only the file name. A picture in a subfolder of that folder keeps
                        // its subfolder under 'Images/'.
                        string pathPicture = DynamicColors[i].PathPicture.Replace(Paths.ImagesPath.Replace('\\', '/'), "");
                        string nameFile = Path.GetFileName(pathPicture);
                        string nameNoInvalidChars = WPFHelper.RemoveInvalidCharacters(nameFile, true);
                        pathPicture = pathPicture.Replace(nameFile, nameNoInvalidChars);

                        script += "url('Images/" + pathPicture + "')";
                    }
                    else
                    {
                        script += GetSelectedColorHexaWithOpacity(DynamicColors[i].Color, DynamicColors[i].PathPicture);
                    }
                }
                script += "\";\n";
            }

            if (string.IsNullOrEmpty(customJsCallback))
            {
                script += "\t\t\t\tlet setColor = (i) => {\n";
                // The main element and every extra item receive the same color c[i].
                script += "\t\t\t\t\t\t$('" + typeId + name + "')" + (string.IsNullOrEmpty(objectType) ? "" : ".find(\"" + objectType + "\")") + ".css(\"" + property + "\", c[i] );\n";
                if (items != null && items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                        script += "\t\t\t\t\t$('#" + items[i] + "')" + (string.IsNullOrEmpty(objectType) ? "" : ".find(\"" + objectType + "\")") + ".css(\"" + property + "\", c[i] );\n";
                }
                if (property.ToLower() == "background")
                {
                    script += "\t\t\t\t\t\t$('#" + name + "')" + (string.IsNullOrEmpty(objectType) ? "" : ".find(\"" + objectType + "\")") + ".css(\"background-size\", \"100% 100%\");\n";
                }
                if (colorVariable != "")
                {
                    script += "\t\t\t\t\t\t" + colorVariable + " = c[i];\n";
                }
                script += "\t\t\t\t};\n";
            }
            else
            {
                // With a callback, the chosen color string is handed to the caller's JavaScript
                // instead of being set as CSS.
                script += "\t\t\t\tlet colorCallback = " + customJsCallback + ";\n";
                script += "\t\t\t\tlet setColor = (i) => { colorCallback(c[i]); };\n";
            }

            // For "plot" the function returns the chosen color instead of applying it, and the
            // registered name gets an "Area" suffix.
            string doResponse = property.ToLower() == "plot" ? "return c[i];" : "setColor(i); return;";
            string doRespFinal = property.ToLower() == "plot" ? "return c[0];" : "setColor(0); return;";

            // A boolean e picks the first entry whose value is TRUE or 1, or FALSE or 0. Any other
            // e is compared to the values by its string form. For example, with e equal to 3 and v
            // equal to ["1","3"], c[1] is used. If nothing matches, index 0 is used.
            string endScriptBase = $@"
            if (typeof(e) === 'boolean') {{
                if (e) {{
                    for (i = 0; i < {DynamicColors.Count}; i++) {{
                        if (v[i].toUpperCase() === 'TRUE' || v[i] === '1') {{
                            {doResponse}
                        }}
                    }}
                }} else {{
                    for (i = 0; i < {DynamicColors.Count}; i++) {{
                        if (v[i].toUpperCase() === 'FALSE' || v[i] === '0') {{
                            {doResponse}
                        }}
                    }}
                }}
            }} else {{
                for (i = 0; i < {DynamicColors.Count}; i++) {{
                    if (v[i] === e.toString()) {{
                        {doResponse}
                    }}
                }}
            }}

            {doRespFinal}
";

            script = script + endScriptBase + "\t\t\t}\n";

            // The registered entry is the function name, then "$", then the tags collected from
            // the expression.
            string resName = htmlExprName + (property.ToLower() == "plot" ? "Area" : "") + "$" + tags;
            script += "\n\t\t\tAddExpressionToList('" + GDocument.ParseAddExpressionTagsStatic(resName) + "');\n\n";

            return script;
        }

        /// <summary>
        /// Cuts the name at its first dot, or failing that at its first space, and turns hyphens in
        /// the property into underscores. For example, "My Rect.x" with "background-color" gives
        /// "Expr_My Rect_background_color", because the dot is checked first.
        /// </summary>
        public static string GetHTMLExpressionName(string name, string property)
        {
            if (name.Contains('.'))
            {
                return "Expr_" + name.Substring(0, name.IndexOf('.')) + "_" + property.Replace("-", "_").Trim();
            }

            if (name.Contains(" "))
            {
                return "Expr_" + name.Substring(0, name.IndexOf(" ")) + "_" + property.Replace("-", "_").Trim();
            }

            return "Expr_" + name + "_" + property.Replace("-", "_").Trim();
        }

        #endregion
    }
}
