/*
 * Builds the dynamic part of a symbol's HTML export: the head markup, plus, when the fill or
 * background color is dynamic, a script block with a lookup table from data values to colors and a
 * JavaScript function that applies the matching color to the symbol element. While building each
 * table it calls TryGenerateSymbol for the colors the page can switch to, so the images can be
 * produced under webPath ahead of time. Table keys are normalized on the C# side and lookup values
 * on the JavaScript side, so that both reduce numbers and booleans to the same keys.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Media;

using Graphics.Pages;
using ConfigSuite;
using Graphics.Displayers.Symbols;

namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        /// <summary>
        /// Returns HTMLHeadDyn followed by the script, if any; generating the images is a side
        /// effect of the same call.
        /// </summary>
        public string GetHTMLDyn(string webPath)
        {
            var ret = HTMLHeadDyn;
            var tabs = "\t\t";

            // With neither color dynamic, the head is returned alone and no script tag is written.
            if (!FillColor.IsDynamic && !BackgroundColor.IsDynamic)
                return ret;

            ret += "\n" + tabs + "<script>\n";

            // Only the first character of this separator is used for the split below. In a culture
            // with "," as separator and "." for thousands, "1.234,5" parses to 1234.5 and splits
            // into "1.234" and "5"; the fraction is not zero, so the key becomes "1234.5".
            var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (FillColor.IsDynamic)
            {
                ret += "\t\t\tvar FillColors" + Name.Text + " = new Object();\n";

                foreach (var dynamicColorColumns in FillColor.DynamicColors)
                {
                    var wdValue = dynamicColorColumns.Value;

                    // Trims a zero fraction so the key matches the number JavaScript produces,
                    // e.g. "5.0" becomes "5", matching parseFloat("5") printed as a key. "5,25" is
                    // written as parseFloat prints it, "5.25".
                    if (wdValue.Contains(decimalSeparator) && double.TryParse(dynamicColorColumns.Value, out double num))
                    {
                        var herz = wdValue.Split(decimalSeparator[0]);
                        // int.TryParse fails when the fraction overflows int, so a long run of
                        // zeros is written as the number too.
                        if (int.TryParse(herz[1], out int in2) && in2 == 0)
                            wdValue = herz[0];
                        else
                            wdValue = num.ToString("R", CultureInfo.InvariantCulture);
                    }

                    // This runs after the number step, so boolean values end up as the keys "1"
                    // and "0", which the script's true/false fallback looks up.
                    if (wdValue.ToUpper() == "TRUE")
                        wdValue = "1";
                    else if (wdValue.ToUpper() == "FALSE")
                        wdValue = "0";

                    // The key is written inside single quotes, and Name.Text makes the table's
                    // variable name unique to this symbol.
                    ret += string.Format("\t\t\tFillColors" + Name.Text + "['{0}'] = \"{1}\";\n", wdValue, dynamicColorColumns.Color);

                    // Generates the image for this fill color over the current static background
                    // brush.
                    TryGenerateSymbol(Config.SelectedSymbolTitle, Config.SelectedSymbolCategory + "\\" + Path.GetFileName(Config.SelectedSymbolPath), dynamicColorColumns.Color.ToString(), BackgroundColor.SelectedBrush.ToString(), colorModeCombo.SelectedIndex, flipCombo.SelectedIndex, stretchCombo.SelectedIndex, webPath);

                    // Also generates every fill × dynamic background pair, so either function can
                    // produce a combination whose image already exists.
                    foreach (var backgroundColumns in BackgroundColor.DynamicColors)
                    {
                        TryGenerateSymbol(Config.SelectedSymbolTitle, Config.SelectedSymbolCategory + "\\" + Path.GetFileName(Config.SelectedSymbolPath), dynamicColorColumns.Color.ToString(), backgroundColumns.Color.ToString(), colorModeCombo.SelectedIndex, flipCombo.SelectedIndex, stretchCombo.SelectedIndex, webPath);
                    }
                }

                ret += tabs + "\tfunction changeSymbolFillcolor" + Name.Text + "(value){\n";

                ret += tabs + "\t\tif(value == undefined || value == null)\n";
                ret += tabs + "\t\t\tvalue = \"_default_\";\n";
                // isNaN(true) is false because true converts to 1, so booleans are excluded here
                // to reach the true/false branches. Numeric strings become numbers, so "5" and 5
                // both look up key "5"; an empty string gives NaN and falls back to '_default_'.
                ret += tabs + "\t\telse if(!isNaN(value) && value != true && value != false)\n";
                ret += tabs + "\t\t\tvalue = parseFloat(value);\n";
                // The value is converted to a string before comparison, so booleans and other
                // non-strings are handled as well.
                ret += tabs + "\t\telse if(String(value).toLowerCase() === 'true')\n";
                ret += tabs + "\t\t\tvalue = 'true';\n";
                ret += tabs + "\t\telse if(String(value).toLowerCase() === 'false')\n";
                ret += tabs + "\t\t\tvalue = 'false';\n";

                // Lookup order: the exact key, then for 'true'/'false' the keys 1/0, then
                // '_default_'.
                ret += tabs + "\t\tvar newColor = undefined;\n";

                ret += tabs + "\t\tif (value in FillColors" + Name.Text + ")\n";
                ret += tabs + "\t\t\tnewColor = FillColors" + Name.Text + "[value]\n";
                ret += tabs + "\t\telse {\n";
                ret += tabs + "\t\t\tvar found = false;\n";
                ret += tabs + "\t\t\tif(value == 'true') {\n";
                ret += tabs + "\t\t\t\tif(1 in FillColors" + Name.Text + ") {\n";
                ret += tabs + "\t\t\t\t\tnewColor = FillColors" + Name.Text + "[1];\n";
                ret += tabs + "\t\t\t\t\tfound = true;\n";
                ret += tabs + "\t\t\t\t}\n";
                ret += tabs + "\t\t\t} else if(value == 'false') { \n";
                ret += tabs + "\t\t\t\tif(0 in FillColors" + Name.Text + ") {\n";
                ret += tabs + "\t\t\t\t\tnewColor = FillColors" + Name.Text + "[0];\n";
                ret += tabs + "\t\t\t\t\tfound = true;\n";
                ret += tabs + "\t\t\t\t}\n";
                ret += tabs + "\t\t\t}\n";
                ret += tabs + "\t\t\tif(!found)\n";
                ret += tabs + "\t\t\t\tnewColor = FillColors" + Name.Text + "['_default_'];\n";
                ret += tabs + "\t\t}\n";

                // The fill function calls updateLayout only when one of these lookups gave a
                // color.
                ret += tabs + "\t\tif(newColor !== undefined)\n";

                // Uses forward slashes for the web path, unlike the backslash path passed to
                // TryGenerateSymbol.
                var imgPath = Config.SelectedSymbolCategory + "/" + Path.GetFileName(Config.SelectedSymbolPath);

                // Keeps the element's current background and writes the color mode, flip and
                // stretch indices into the script as literals taken when the HTML is generated.
                ret += tabs + "\t\t\t" + Name.Text + ".updateLayout(\"" + Config.SelectedSymbolTitle + "\", \"" + imgPath + "\", newColor, " + Name.Text + ".background, " + colorModeCombo.SelectedIndex + ", " + flipCombo.SelectedIndex + ", " + Stretch.SelectedIndex + ");\n";

                ret += tabs + "}\n";
            }

            // Mirrors the fill block with the roles of the two colors swapped.
            if (BackgroundColor.IsDynamic)
            {
                ret += "\t\t\tvar BackgroundColors" + Name.Text + " = new Object();\n";

                foreach (var dynamicColorColumns in BackgroundColor.DynamicColors)
                {
                    var wdValue = dynamicColorColumns.Value;

                    if (wdValue.Contains(decimalSeparator) && double.TryParse(dynamicColorColumns.Value, out double num))
                    {
                        var herz = wdValue.Split(decimalSeparator[0]);
                        if (int.TryParse(herz[1], out int in2) && in2 == 0)
                            wdValue = herz[0];
                        else
                            wdValue = num.ToString("R", CultureInfo.InvariantCulture);
                    }

                    if (wdValue.ToUpper() == "TRUE")
                        wdValue = "1";
                    else if (wdValue.ToUpper() == "FALSE")
                        wdValue = "0";

                    ret += string.Format("\t\t\tBackgroundColors" + Name.Text + "['{0}'] = \"{1}\";\n", wdValue, dynamicColorColumns.Color);

                    // Pairs this background color with the static fill brush, then with each
                    // dynamic fill color below.
                    TryGenerateSymbol(Config.SelectedSymbolTitle, Config.SelectedSymbolCategory + "\\" + Path.GetFileName(Config.SelectedSymbolPath), FillColor.SelectedBrush.ToString(), dynamicColorColumns.Color.ToString(), colorModeCombo.SelectedIndex, flipCombo.SelectedIndex, stretchCombo.SelectedIndex, webPath);

                    foreach (var fillColumns in FillColor.DynamicColors)
                    {
                        TryGenerateSymbol(Config.SelectedSymbolTitle, Config.SelectedSymbolCategory + "\\" + Path.GetFileName(Config.SelectedSymbolPath), fillColumns.Color.ToString(), dynamicColorColumns.Color.ToString(), colorModeCombo.SelectedIndex, flipCombo.SelectedIndex, stretchCombo.SelectedIndex, webPath);
                    }
                }

                ret += tabs + "\tfunction changeSymbolBackgroundColor" + Name.Text + "(value){\n";

                ret += tabs + "\t\tif(value == undefined || value == null)\n";
                ret += tabs + "\t\t\tvalue = \"_default_\";\n";
                ret += tabs + "\t\telse if(!isNaN(value) && value != true && value != false)\n";
                ret += tabs + "\t\t\tvalue = parseFloat(value);\n";
                // Unlike the fill function, booleans map straight to numeric keys 1/0, matching
                // the "1"/"0" keys that come from TRUE/FALSE values.
                ret += tabs + "\t\telse if(String(value).toLowerCase() === 'true')\n";
                ret += tabs + "\t\t\tvalue = 1;\n";
                ret += tabs + "\t\telse if(String(value).toLowerCase() === 'false')\n";
                ret += tabs + "\t\t\tvalue = 0;\n";

                // There is no true/false fallback step here; a missing key goes straight to
                // '_default_'.
                ret += tabs + "\t\tif (value in BackgroundColors" + Name.Text + ")\n";
                ret += tabs + "\t\t\tvar newColor = BackgroundColors" + Name.Text + "[value]\n";
                ret += tabs + "\t\telse\n";
                ret += tabs + "\t\t\tvar newColor = BackgroundColors" + Name.Text + "['_default_'];\n";

                var imgPath = Config.SelectedSymbolCategory + "/" + Path.GetFileName(Config.SelectedSymbolPath);

                // Passes the element's current fillColor, so a fill color set earlier by the fill
                // function is kept.
                ret += tabs + "\t\t" + Name.Text + ".updateLayout(\"" + Config.SelectedSymbolTitle + "\", \"" + imgPath + "\", " + Name.Text + ".fillColor, newColor," + colorModeCombo.SelectedIndex + ", " + flipCombo.SelectedIndex + ", " + Stretch.SelectedIndex + ");\n";

                ret += tabs + "\t}\n";
            }

            // The script tag is closed here whether one or both functions were written.
            ret += tabs + "</script>\n";

            return ret;
        }
    }
}
