/*
 * Builds the HTML fragment and inline JavaScript for a symbol object whose fill or background
 * color changes at run time with a bound value. For each dynamic color entry it writes one
 * key/color pair into a per-object lookup table in the script. It also calls TryGenerateSymbol for
 * each fill and background color combination the page may show, passing webPath as the output
 * location. The generated change functions normalize an incoming value the same way the C# side
 * normalized the table keys, so both sides agree on keys such as "5", "1" and "0".
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    [DataContract(Name = "GSymbol", Namespace = "Graphics.Objects")]
    [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GSymbol")]
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {

        #region Export HTML

        /// <summary>
        /// Returns HTMLHeadDyn, plus a script block only when at least one of the two colors is
        /// dynamic. Both branches use Name.Text in the JavaScript variable and function names, so
        /// each symbol on a page gets its own table and functions.
        /// </summary>
        public string GetHTMLDyn(string webPath)
        {
            string result = HTMLHeadDyn;
            string tabs = "\t\t";
            // With neither color dynamic, the result is just HTMLHeadDyn and no symbol images are
            // generated here.
            if (FillColor.IsDynamic == true || BackgroundColor.IsDynamic == true)
            {
                result += "\n" + tabs + "<script>\n";

                if (FillColor.IsDynamic == true)
                {
                    // Declares the fill lookup table as a plain JavaScript object, so the later
                    // `in` checks work on its string keys.
                    result += "\t\t\tvar FillColors" + Name.Text + " = new Object();\n";
                    foreach (DynamicColorColumns fillColors in FillColor.DynamicColors)
                    {
                        String value = fillColors.Value;
                        Double num = 0.0;

                        // A value such as "5,00" in a comma culture becomes "5", because the
                        // page's parseFloat turns a numeric input into 5 and looks up the key "5".
                        // A value with a nonzero fraction is written as parseFloat prints it, such
                        // as "5.5". The check only runs when the text parses as a number in the
                        // current culture.
                        if (value.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) && Double.TryParse(fillColors.Value, out num))
                        {
                            string[] sa = value.Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
                            int decimals = -1;
                            // Only the first character of the culture's decimal separator is used
                            // for Split. When the part after it parses to an integer that is not
                            // zero, such as "50" in "5,50", the invariant round-trip form is used
                            // instead.
                            if (int.TryParse(sa[1], out decimals) && decimals == 0)
                                value = sa[0];
                            else
                                value = num.ToString("R", CultureInfo.InvariantCulture);
                        }

                        // TRUE and FALSE in any letter case become "1" and "0", because the
                        // script's true and false fallbacks look up numeric keys 1 and 0.
                        if (value.ToUpper() == "TRUE")
                        {
                            value = "1";
                        }
                        else if (value.ToUpper() == "FALSE")
                        {
                            value = "0";
                        }

                        // The value and color are put into the script as they are, inside quote
                        // characters, with no escaping.
                        result += String.Format("\t\t\tFillColors" + Name.Text + "['{0}'] = \"{1}\";\n", value, fillColors.Color);
                        // Generates the image for this fill color on the currently selected
                        // background. The loop below then generates it on each dynamic background
                        // too. With 3 fill entries and 2 background entries this makes 3 × (1 + 2)
                        // = 9 calls.
                        TryGenerateSymbol(
                                Config.SelectedSymbolTitle,
                                Config.SelectedSymbolCategory + "\\" + System.IO.Path.GetFileName(Config.SelectedSymbolPath),
                                fillColors.Color.ToString(), BackgroundColor.SelectedBrush.ToString(),
                                colorMode.SelectedIndex, flipCombo.SelectedIndex, stretchSymbolCombo.SelectedIndex, webPath);
                        foreach (DynamicColorColumns bgColors in BackgroundColor.DynamicColors)
                        {
                            TryGenerateSymbol(
                                    Config.SelectedSymbolTitle,
                                    Config.SelectedSymbolCategory + "\\" + System.IO.Path.GetFileName(Config.SelectedSymbolPath),
                                    fillColors.Color.ToString(), bgColors.Color.ToString(),
                                    colorMode.SelectedIndex, flipCombo.SelectedIndex, stretchSymbolCombo.SelectedIndex, webPath);
                        }
                    }

                    // Writes the fill change function, which a caller invokes with the new bound
                    // value.
                    result += tabs + "\tfunction changeSymbolFillcolor" + Name.Text + "(value){\n";
                    // The script path uses a forward slash, while TryGenerateSymbol above is given
                    // a backslash.
                    string pp = Config.SelectedSymbolCategory + "/" + System.IO.Path.GetFileName(Config.SelectedSymbolPath);

                    result += tabs + "\t\tif(value == undefined || value == null)\n";
                    result += tabs + "\t\t\tvalue = \"_default_\";\n";
                    // Numeric values other than booleans go through parseFloat, so "5.0" and 5
                    // both look up key "5", matching the keys written above.
                    result += tabs + "\t\telse if(!isNaN(value) && value != true && value != false)\n";
                    result += tabs + "\t\t\tvalue = parseFloat(value);\n";
                    result += tabs + "\t\telse if(String(value).toLowerCase() === 'true')\n";
                    result += tabs + "\t\t\tvalue = 'true';\n";
                    result += tabs + "\t\telse if(String(value).toLowerCase() === 'false')\n";
                    result += tabs + "\t\t\tvalue = 'false';\n";
                    result += tabs + "\t\tvar newColor = undefined;\n";
                    // An exact key match wins. Otherwise 'true' and 'false' fall back to keys 1
                    // and 0, and anything left over falls back to '_default_'.
                    result += tabs + "\t\tif (value in FillColors" + Name.Text + ")\n";
                    result += tabs + "\t\t\tnewColor = FillColors" + Name.Text + "[value]\n";
                    result += tabs + "\t\telse {\n";
                    result += tabs + "\t\t\tvar found = false;\n";
                    result += tabs + "\t\t\tif(value == 'true') {\n";
                    result += tabs + "\t\t\t\tif(1 in FillColors" + Name.Text + ") {\n";
                    result += tabs + "\t\t\t\t\tnewColor = FillColors" + Name.Text + "[1];\n";
                    result += tabs + "\t\t\t\t\tfound = true;\n";
                    result += tabs + "\t\t\t\t}\n";
                    result += tabs + "\t\t\t} else if(value == 'false') { \n";
                    result += tabs + "\t\t\t\tif(0 in FillColors" + Name.Text + ") {\n";
                    result += tabs + "\t\t\t\t\tnewColor = FillColors" + Name.Text + "[0];\n";
                    result += tabs + "\t\t\t\t\tfound = true;\n";
                    result += tabs + "\t\t\t\t}\n";
                    result += tabs + "\t\t\t}\n";
                    // The '_default_' lookup gives undefined when no entry in the table was stored
                    // under that value.
                    result += tabs + "\t\t\tif(!found)\n";
                    result += tabs + "\t\t\t\tnewColor = FillColors" + Name.Text + "['_default_'];\n";
                    result += tabs + "\t\t}\n";

                    // Calls updateLayout only when a color was found, so an unmatched value with
                    // no default entry leaves the symbol as it is. The current background is read
                    // from the object's own background property.
                    result += tabs + "\t\tif(newColor !== undefined)\n";

                    result += tabs + "\t\t\t" + Name.Text + ".updateLayout(\"" + Config.SelectedSymbolTitle + "\", \"" + pp + "\", newColor, " + Name.Text + ".background, " + colorMode.SelectedIndex + ", " + flipCombo.SelectedIndex + ", " + Stretch.SelectedIndex + ");\n";
                    result += tabs + "}\n";
                }

                // The background table and its function mirror the fill ones. The keys are
                // normalized the same way, and each background color is generated against the
                // selected fill and every dynamic fill.
                if (BackgroundColor.IsDynamic == true)
                {
                    result += "\t\t\tvar BackgroundColors" + Name.Text + " = new Object();\n";
                    foreach (DynamicColorColumns bgColors in BackgroundColor.DynamicColors)
                    {
                        String value = bgColors.Value;
                        Double num = 0.0;

                        if (value.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) && Double.TryParse(bgColors.Value, out num))
                        {
                            string[] sa = value.Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
                            int decimals = -1;
                            if (int.TryParse(sa[1], out decimals) && decimals == 0)
                                value = sa[0];
                            else
                                value = num.ToString("R", CultureInfo.InvariantCulture);
                        }

                        if (value.ToUpper() == "TRUE")
                        {
                            value = "1";
                        }
                        else if (value.ToUpper() == "FALSE")
                        {
                            value = "0";
                        }

                        result += String.Format("\t\t\tBackgroundColors" + Name.Text + "['{0}'] = \"{1}\";\n", value, bgColors.Color);
                        // Uses the fill's selected brush as the fill for this background variant.
                        // The nested loop below covers each dynamic fill.
                        TryGenerateSymbol(
                                Config.SelectedSymbolTitle,
                                Config.SelectedSymbolCategory + "\\" + System.IO.Path.GetFileName(Config.SelectedSymbolPath),
                                FillColor.SelectedBrush.ToString(), bgColors.Color.ToString(),
                                colorMode.SelectedIndex, flipCombo.SelectedIndex, stretchSymbolCombo.SelectedIndex, webPath);
                        foreach (DynamicColorColumns fillColors in FillColor.DynamicColors)
                        {
                            TryGenerateSymbol(
                                    Config.SelectedSymbolTitle,
                                    Config.SelectedSymbolCategory + "\\" + System.IO.Path.GetFileName(Config.SelectedSymbolPath),
                                    fillColors.Color.ToString(), bgColors.Color.ToString(),
                                    colorMode.SelectedIndex, flipCombo.SelectedIndex, stretchSymbolCombo.SelectedIndex, webPath);
                        }
                    }

                    result += tabs + "\tfunction changeSymbolBackgroundColor" + Name.Text + "(value){\n";
                    result += tabs + "\t\tif(value == undefined || value == null)\n";
                    result += tabs + "\t\t\tvalue = \"_default_\";\n";
                    // Unlike the fill function, this one turns 'true' and 'false' straight into 1
                    // and 0 and looks them up directly, with no separate fallback step.
                    result += tabs + "\t\telse if(!isNaN(value) && value != true && value != false)\n";
                    result += tabs + "\t\t\tvalue = parseFloat(value);\n";
                    result += tabs + "\t\telse if(String(value).toLowerCase() === 'true')\n";
                    result += tabs + "\t\t\tvalue = 1;\n";
                    result += tabs + "\t\telse if(String(value).toLowerCase() === 'false')\n";
                    result += tabs + "\t\t\tvalue = 0;\n";
                    // When the value is missing from the table, newColor comes from '_default_'
                    // and may be undefined. Either way, updateLayout below is always called.
                    result += tabs + "\t\tif (value in BackgroundColors" + Name.Text + ")\n";
                    result += tabs + "\t\t\tvar newColor = BackgroundColors" + Name.Text + "[value]\n";
                    result += tabs + "\t\telse\n";
                    result += tabs + "\t\t\tvar newColor = BackgroundColors" + Name.Text + "['_default_'];\n";
                    string pp = Config.SelectedSymbolCategory + "/" + System.IO.Path.GetFileName(Config.SelectedSymbolPath);
                    // Keeps the symbol's current fill color and replaces only the background with
                    // newColor.
                    result += tabs + "\t\t" + Name.Text + ".updateLayout(\"" + Config.SelectedSymbolTitle + "\", \"" + pp + "\", " + Name.Text + ".fillColor, newColor," + colorMode.SelectedIndex + ", " + flipCombo.SelectedIndex + ", " + Stretch.SelectedIndex + ");\n";
                    result += tabs + "\t}\n";
                }

                // Closes the single script block that holds whichever of the two tables and
                // functions were written.
                result += tabs + "</script>\n";
            }

            return result;
        }

        #endregion
    }
}
