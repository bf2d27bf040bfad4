/*
 * Builds the client-side JavaScript and CSS that makes this slider work as an HTML range input. It
 * starts from the base class's script and adds the background and foreground dynamic expressions.
 * Next comes a jQuery script that moves the slider one step per click, repeats while the button is
 * held and repaints the filled part of the track. Value, Step, Minimum and Maximum are then
 * handled in turn: each expression is parsed, may get a write-back function, and gets an update
 * function registered with AddExpressionToList when it references tags. The style-creating code
 * and the collected dynamic functions go into a `$(document).ready` block, and the local
 * `readyAdded` flag tracks whether one has been emitted yet.
 */
using ConfigSuite;

using Graphics.GraphicElemets;
using Graphics.Graphics_Elements;

using Kernel.Graph;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Tag.TagTypes;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

using ConfigSuite.BaseTypes;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;

using static Graphics.Helpers.HelperFunctions;
using Kernel.Helpers;
using Kernel.Initializer;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
    {
        /// <summary>
        /// Gets the expressions in HTML format.
        /// </summary>
        /// <value>A string that contains all the expressions in HTML format.</value>
        public override string HTMLExpressions
        {
            // The returned text is built in a fixed order: base script, colour expressions, slider
            // behaviour, then the Value, Step, Minimum and Maximum sections, and last the tooltip
            // or ready block. Minimum and Maximum call Expr_<name>_Value, which is always defined
            // by the Value section before them.
            get
            {
                string exprTags;
                List<string> scripts;
                // Filled through the `ref` parameter of GetHTMLDynamicExpressions with names of
                // generated functions. Each name is later emitted as a call inside the
                // `$(document).ready` block.
                List<string> dynamicFunctions = new List<string>();
                // Shared with the local function AppendDocumentReady, which sets it. The final
                // check near the end emits the ready block only when this is still false, so at
                // least one ready block is always produced.
                bool readyAdded = false;

                // Seeded with the base class's script so the slider code is appended after it.
                StringBuilder screenScriptText = new StringBuilder(base.HTMLExpressions);
                // The background expression is given two element ids as targets: the slider's own
                // name and the same name prefixed with "div".
                screenScriptText.Append(Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref dynamicFunctions, new List<string>() { Name.Text, string.Concat("div", Name.Text) }, false, "", "", "", ""));
                screenScriptText.Append(Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref dynamicFunctions, null, false, "", "", "", ""));

                #region Slider HTML Code

                // The two colours used for the filled part of the track, from the minimum up to
                // the current value.
                string trackStartColor = null;
                string trackEndColor = null;
                GradientBrush gradient = foregroundBrush.SelectedBrush as GradientBrush;
                // A gradient needs at least two stops to supply both colours. Only the first two
                // stops are used, and alpha is dropped. For example, a stop with R=255, G=128, B=0
                // becomes "#FF8000".
                if (gradient != null && gradient.GradientStops.Count > 1)
                {
                    Color startColor = gradient.GradientStops[0].Color;
                    Color endColor = gradient.GradientStops[1].Color;
                    trackStartColor = $"#{startColor.R:X2}{startColor.G:X2}{startColor.B:X2}";
                    trackEndColor = $"#{endColor.R:X2}{endColor.G:X2}{endColor.B:X2}";
                }
                else
                {
                    // With a plain brush, or a gradient of fewer than two stops, the fill is a
                    // single solid colour used at both ends.
                    trackStartColor = foregroundBrush.GetSelectedColorHexaWithoutOpacity();
                    trackEndColor = trackStartColor;
                }

                // Behaviour script for the range input. A click on the track does not jump to that
                // point: the 'input' handler restores oldValue, or moves it one data-step toward
                // the click, clamped to min..max. For example, oldValue 10 with data-step "0,5"
                // gives 10.5. After 200 ms of holding, an interval every 50 ms (1000/20) keeps
                // stepping while the target lies ahead and the mouse is inside. The 'change'
                // handler repaints the fill: min 0, max 200, value 50 gives 25%. It retries once
                // after 30 ms when min or max is not yet a number.
                screenScriptText.Append($@"
            function clamp(value, min, max) {{
                return Math.min(Math.max(value, min), max);
            }};

            $(document).ready(() => {{
                let $slider = $('#{Name.Text}');
            
                $slider.ready(() => {{
                    let slider = $('#{Name.Text}')[0];
                    slider.waitMinMaxLoad = true;
                    let value = parseFloat(slider.value);
                    if (isNaN(value)) return;

                    slider.oldValue = value;
                    let min = slider.min ? parseFloat(slider.min) : 0.0;
                    let max = slider.max ? parseFloat(slider.max) : 100.0;
                    
                    value = (value - min) / (max - min) * 100;
                    $('[id=""style_{Name.Text}""]').text('#{Name.Text}::-webkit-slider-runnable-track {{ background:linear-gradient(to right, {trackStartColor} 0%, {trackEndColor} ' + value + '%, #E7EAEA ' + value + '%, #E7EAEA 100%) }}');
                }});

                $slider.mousedown(() => {{ 
                    let slider = $('#{Name.Text}')[0];
                    slider.hasMouseMoved = false;
                    slider.isMouseDown = true;
                }});

                $slider.mousemove(() => {{
                    let slider = $('#{Name.Text}')[0];
                    slider.hasMouseMoved = true;
                }});

                $slider.mouseup(() => {{ 
                    let slider = $('#{Name.Text}')[0];
                    clearTimeout(slider.longPressTimer);
                    slider.longPressTimer = null;
                    clearInterval(slider.repeatPress);
                    slider.repeatPress = null;

                    slider.isMouseDown = false;
                    slider.hasMouseMoved = false;
                    slider.hasValueChanged = false;
                    //slider.oldValue = parseFloat(slider.value);
                }});

                $slider.mouseenter(() => {{
                    let slider = $('#{Name.Text}')[0];
                    slider.isMouseInside = true;
                }});

                $slider.mouseleave(() => {{
                    let slider = $('#{Name.Text}')[0];
                    slider.isMouseInside = false;
                }});

                $slider.on('input', (ev) => {{
                    let slider = $('#{Name.Text}')[0];

                    // If the mouse button is not pressed don't do anything (fix for Firefox)
                    if (!slider.isMouseDown) {{
                        slider.value = slider.oldValue;
                        return;
                    }}

                    let value = parseFloat(slider.value);
                    if (slider.hasValueChanged) {{
                        // Set new long press target if the mouse / target has moved
                        slider.longPressTarget = value;
    
                        // Stop the slider from moving and changing values when the mouse is moving
                        slider.value = slider.oldValue;
                        return;
                    }}

                    // Don't do anything if the user is holding the thumb of the slider
                    if (value === slider.oldValue || slider.hasMouseMoved || slider.repeatPress) return;
                    slider.hasValueChanged = true;
                     
                    // Calculate min, max and step values
                    let min = slider.min ? parseFloat(slider.min) : 0.0;
                    if (isNaN(min)) min = 0.0;
                    let max = slider.max ? parseFloat(slider.max) : 100.0;
                    if (isNaN(max)) max = 100.0;
                    let step = slider.getAttribute('data-step');
                    step = step && step != 'any' ? parseFloat(step.replace(',', '.')) : 1.0;
                    if (value < slider.oldValue) {{
                        step = -step;
                    }}

                    // Calculate new slider value and save the previous one
                    slider.longPressTarget = value;
                    value = clamp(slider.oldValue + step, min, max);
                    slider.oldValue = value;
                    {Name.Text}.set_Value(value);

                    // Set a timer for repeated motion if the mouse button is hold
                    slider.longPressTimer = window.setTimeout(() => {{ 
                        // Repeatedly move the thumb / slider value towards the target
                        slider.repeatPress = window.setInterval(() => {{ 
                                let value = parseFloat(slider.value);
                                let willReachTarget = Math.sign(slider.longPressTarget - slider.oldValue) == Math.sign(step);
                                if (willReachTarget && slider.isMouseInside) {{
                                    value += step;
                                    {Name.Text}.set_Value(value);
                                    slider.oldValue = value;
                                }}
                        }}, 1000.0 / 20.0);
                    }}, 200);
                }});

                // Change the slider fill / track
                $slider.on('change', () => {{
                    let slider = $('#{Name.Text}')[0];
                    let value = parseFloat(slider.value); 
                    if (isNaN(value)) return;

                    // It's neccessary to update the old value here in case it was changed externally
                    slider.oldValue = value;
            
                    let min = slider.min ? parseFloat(slider.min) : 0.0;
                    let max = slider.max ? parseFloat(slider.max) : 100.0;

                    // If min or max is not loaded we wait for a few milliseconds
                    if (isNaN(max) || isNaN(min)) {{
                        if (slider.waitMinMaxLoad) {{
                            // Only wait once in the case they are not valid
                            slider.waitMinMaxLoad = false;
                            setTimeout(() => {{ $slider.change(); }}, 30);
                            return;
                        }}

                        // If still there is an error use the default min and max
                        min = 0.0; max = 100.0;
                    }}

                    value = (value - min) / (max - min) * 100;
                    $('[id=""style_{Name.Text}""]').text('#{Name.Text}::-webkit-slider-runnable-track {{ background:linear-gradient(to right, {trackStartColor} 0%, {trackEndColor} ' + value + '%, #E7EAEA ' + value + '%, #E7EAEA 100%) }}');
                }});
            }});

");

                // Script text that creates two style elements in the page head, kept for the ready
                // block. All sizes derive from Thickness. For example, Thickness 2 gives an 8px
                // track, a 22px-high input and thumb, and a 13px-wide thumb.
                string _scriptHTMLCode = "";
                _scriptHTMLCode += "\t\t\t\tconst style = document.createElement('style');\n";
                _scriptHTMLCode += "\t\t\t\tconst head = document.head || document.getElementsByTagName('head')[0];\n";
                _scriptHTMLCode += "\t\t\t\tstyle.type = 'text/css';\n";
                _scriptHTMLCode += "\t\t\t\thead.appendChild(style);\n";

                _scriptHTMLCode += "\t\t\t\tvar cssText = \".slidecontainer { width:100%; }\";\n";
                // The width is rounded to whole pixels because it is written as a CSS px value.
                _scriptHTMLCode += $"\t\t\t\tcssText += \"#[SLIDERID] {{ -webkit-appearance:none; width:{Math.Round(Size._Width)}px; height:{4 * Thickness.Thickness + 14}px; background:transparent; border:none; outline:none; overflow:hidden; }}\";\n";
                _scriptHTMLCode += $"\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-runnable-track {{ width:{Math.Round(Size._Width)}px; height:{4 * Thickness.Thickness}px; border:none; }}\";\n";
                _scriptHTMLCode += $"\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-thumb {{ -webkit-appearance:none; appearance:none; width:{2 * Thickness.Thickness + 9}px; height:{4 * Thickness.Thickness + 14}px; background:#D3D3D3; border:1px solid #B2B2B2; margin-top:-7px; }}\";\n";
                _scriptHTMLCode += $"\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-thumb {{ width:{2 * Thickness.Thickness + 9}px; height:{4 * Thickness.Thickness + 14}px; background:#D3D3D3; border:1px solid #B2B2B2; margin-top:-10px; border-radius:0px; }}\";\n";
                _scriptHTMLCode += "\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-thumb:hover { }\";\n";
                _scriptHTMLCode += "\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-thumb:hover { }\";\n";
                _scriptHTMLCode += $"\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-progress {{ background-color:#000000; height:{4 * Thickness.Thickness}px }}\";\n";
                _scriptHTMLCode += $"\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-track {{ background-color:#E7EAEA; height:{4 * Thickness.Thickness}px; }}\";\n";
                _scriptHTMLCode += "\t\t\t\tcssText += \"#[SLIDERID]::-ms-fill-upper { background-color:#E7EAEA; }\";\n";

                // This second style element's id is "style_<name>". The 'change' handler and the
                // line below find it by that id and replace its text with the current fill
                // gradient.
                _scriptHTMLCode += "\t\t\t\tconst style1 = document.createElement('style');\n";
                _scriptHTMLCode += "\t\t\t\tstyle1.type = 'text/css';\n";
                _scriptHTMLCode += "\t\t\t\tstyle1.id = 'style_[SLIDERID]';\n";
                _scriptHTMLCode += "\t\t\t\thead.appendChild(style1);\n";

                // Starting track rule with a zero-width black fill. It goes into the first style
                // element; the style_ element set just below then carries the real fill.
                _scriptHTMLCode += "\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-runnable-track { background:linear-gradient(to right, #000000 0%, #000000 0%, #E7EAEA 0%, #E7EAEA 100%) }\";\n";
                // Fill percentage computed from the input's current val and its min and max
                // attributes, the same formula the 'change' handler uses.
                _scriptHTMLCode += "\t\t\t\tvar value = ($('#[SLIDERID]').val() - $('#[SLIDERID]').attr('min')) / ($('#[SLIDERID]').attr('max') - $('#[SLIDERID]').attr('min')) * 100;\n";
                _scriptHTMLCode += $"\t\t\t\t$('[id=\"style_[SLIDERID]\"]').text('#[SLIDERID]::-webkit-slider-runnable-track {{ background:linear-gradient(to right, {trackStartColor} 0%, {trackEndColor} ' + value + '%, #E7EAEA ' + value + '%, #E7EAEA 100%) }}');\n";
                // The accumulated CSS rules are added to the first style element only after all of
                // them have been concatenated.
                _scriptHTMLCode += "\t\t\t\tstyle.appendChild(document.createTextNode(cssText));\n";

                // The placeholder is replaced in both the style code and everything appended to
                // the builder so far, including the base script and the behaviour script.
                _scriptHTMLCode = _scriptHTMLCode.Replace("[SLIDERID]", Name.Text);
                screenScriptText.Replace("[SLIDERID]", Name.Text);

                _scriptHTMLCode = _scriptHTMLCode.Replace("[SLIDER_LINE_COLOR]", (Foreground.IsTransparentBrush ? "#D3D3D3; border:1px solid #B2B2B2" : Foreground.GetSelectedColorHexaWithOpacity()));

                #endregion

                #region Value

                // The expression is wrapped as an assignment so ParseWithScreenTagCalls can parse
                // it. The call also returns the referenced tags as a '$'-separated string and a
                // list of screen-tag scripts; both are reused below.
                string expression = string.Concat("var a = ", Value.Expression, ";");
                expression = ParentDocument.ParseWithScreenTagCalls(expression, out exprTags, out scripts, false, false, true).TrimEnd('\n');

                // Chooses how a value typed on the slider is written back. If
                // AssignValueToFirstTag is false, only that flag is emitted. A screen tag
                // expression ('#' prefix) gets a WriteScreenTag function. Otherwise the last tag
                // in exprTags gets a WriteTag function, but only if that tag exists and is not a
                // Date tag.
                if (valueExpr.LogicalExpr != null)
                {
                    if (!Value.AssignValueToFirstTag)
                    {
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n");
                    }
                    else if (Value.Expression.StartsWith("#"))
                    {
                        // Substring(1) drops the leading '#' before the screen tag is formatted.
                        string screenTag = FormatScreenTag(Value.Expression.Substring(1));
                        // Emits the ready block with the slider styles at this point if none has
                        // been emitted yet, so the ready block precedes the write-back function.
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteScreenTag(GetTagFromScreenTag('{screenTag}'), GetScreenTagPropertyInfo('{screenTag}'), '{Name.Text}', 'Value');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                    else if (exprTags != string.Empty && TryGetWritableTag(exprTags, out string tagName, out int tagIndex))
                    {
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteTag(\"{tagName}\", {tagIndex}, '{Name.Text}', 'Value');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                }

                if (Value.LogicalExpr == null)
                    Value.Container = this;

                // An update function is generated only when the expression references tags and has
                // a logical expression. Otherwise the empty stub in the else branch still defines
                // Expr_<name>_Value, which the Minimum and Maximum functions call.
                if (exprTags != string.Empty && Value.LogicalExpr != null)
                {
                    string valueScript = base.HTMLExpressions;
                    // Keeps only the right-hand side of the parsed assignment. For example, "var a
                    // = T1 + 2;" becomes "T1 + 2", because the first '=' is the one after "var a".
                    expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string valueFunction = string.Concat("Expr_", Name.Text, "_Value");
                    valueScript += "\t\t\tfunction " + valueFunction + "()\n\t\t\t{\n";
                    // Screen-tag checks from the parser open the function body, before the slider
                    // code.
                    valueScript += ParentDocument.VerifyHTMLScreenTags(scripts.ToArray(), "\t\t\t\t");

                    string _slider_Source = expression;
                    // Float tags are formatted with the project's Decimals setting and Integer
                    // tags with ParseTagIntHtml. Other tag types keep the raw expression.
                    if (GetTagType(Value.Expression) == "Float")
                        _slider_Source = ParseTagFloatHtml(_slider_Source, ProjectSettingsHandler.Decimals);
                    else if (GetTagType(Value.Expression) == "Integer")
                        _slider_Source = ParseTagIntHtml(_slider_Source);

                    // Key of the source tag without any '#'. In the generated code it is combined
                    // with ";0" and looked up in ScriptTagValues when the source value is not a
                    // number.
                    string sourceKey = FormatScreenTag(Value.Expression.Substring(1)).Replace("#", "");

                    // The generated body does nothing while a long-press repeat interval is
                    // running, or while min or max is not a number. Otherwise it sets isChanging
                    // around the update and assigns the value, triggers change to repaint the fill
                    // and assigns the value again. If the source is NaN, this is done only when
                    // the ScriptTagValues entry equals false.
                    valueScript += "\r\n            {\r\n" +
                        $"                let $slider = $('#{Name.Text}');\r\n" +
                        "                let slider = $slider[0];\r\n" +
                        "                if (!$slider || !slider) return;\r\n" +
                        "\r\n" +
                        "                // Only update if the mouse is released to allow for fast changes in value without overwritting \r\n" +
                        "                if (!slider.repeatPress) {\r\n" +
                        "                    if(isNaN(slider.min) || isNaN(slider.max)) \r\n" +
                        "\t\t\t\t\t\treturn;\r\n" +
                        $"                    {Name.Text}.isChanging = true;\r\n" +
                        $"                    if (!isNaN({_slider_Source})) {{\r\n" +
                        $"                        slider.value = {_slider_Source};\r\n" +
                        "                        $slider.change();\r\n" +
                        $"                        slider.value = {_slider_Source};\r\n" +
                        $"                    }} else if (ScriptTagValues[GetKey(\"{sourceKey};0\")] == false) {{\r\n" +
                        $"                        slider.value = {_slider_Source};\r\n" +
                        "                        $slider.change();\r\n" +
                        $"                        slider.value = {_slider_Source};\r\n" +
                        "                    }\r\n" +
                        $"                    {Name.Text}.isChanging = false;\r\n" +
                        "                }\r\n" +
                        "            }\r\n";

                    // Registers the function name joined by '$' to its tag list, after
                    // ParseAddExpressionTags has processed that string.
                    valueScript += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(string.Concat(valueFunction, "$", exprTags)) + "');\n";
                    screenScriptText.Append(valueScript);
                }
                else
                {
                    // Empty stub so the calls to Expr_<name>_Value emitted by the Minimum and
                    // Maximum sections always resolve.
                    screenScriptText.Append("\t\t\tfunction " + string.Concat("Expr_", Name.Text, "_Value") + "() { }\n");
                }

                // Slider_OnChange's script follows the value update code.
                screenScriptText.Append("\n" + Slider_OnChange());

                #endregion

                #region Step

                // Same parse step as for Value, now for the step expression. exprTags and scripts
                // are overwritten with this expression's results.
                expression = string.Concat("var a = ", StepFrequency.Expression, ";");
                expression = ParentDocument.ParseWithScreenTagCalls(expression, out exprTags, out scripts, false, false, true).TrimEnd('\n');

                // Same three-way choice as for Value. The write-back function here is named
                // writeScriptTagStepExpr and writes the 'Step' property.
                if (stepFrequency.LogicalExpr != null)
                {
                    if (!StepFrequency.AssignValueToFirstTag)
                    {
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n");
                    }
                    else if (StepFrequency.Expression.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(StepFrequency.Expression.Substring(1));
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagStepExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteScreenTag(GetTagFromScreenTag('{screenTag}'), GetScreenTagPropertyInfo('{screenTag}'), '{Name.Text}', 'Step');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                    else if (exprTags != string.Empty && TryGetWritableTag(exprTags, out string tagName, out int tagIndex))
                    {
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagStepExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteTag(\"{tagName}\", {tagIndex}, '{Name.Text}', 'Step');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                }

                if (StepFrequency.LogicalExpr == null)
                    StepFrequency.Container = this;

                // With no tag-driven step no function is emitted. The 'input' handler then finds
                // no data-step and uses 1 as the step.
                if (exprTags != string.Empty && StepFrequency.LogicalExpr != null)
                {
                    string stepScript = base.HTMLExpressions;
                    string stepIndent = "";
                    // Strips the "var a =" prefix and trailing ';' as in the Value section.
                    expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string stepFunction = string.Concat("Expr_", Name.Text, "_Step");
                    stepScript += "\t\t\tfunction " + stepFunction + "()\n\t\t\t{\n";
                    stepScript += ParentDocument.VerifyHTMLScreenTags(scripts.ToArray(), "\t\t\t\t");
                    // Adds one more tab to the setter lines when screen-tag checks were emitted;
                    // this affects indentation only.
                    if (scripts.Count > 0)
                        stepIndent = "\t";

                    string _slider_StepFrequency = expression;
                    // Same Float and Integer formatting as for the value expression.
                    if (GetTagType(StepFrequency.Expression) == "Float")
                        _slider_StepFrequency = ParseTagFloatHtml(_slider_StepFrequency, ProjectSettingsHandler.Decimals);
                    else if (GetTagType(StepFrequency.Expression) == "Integer")
                        _slider_StepFrequency = ParseTagIntHtml(_slider_StepFrequency);

                    // The native step attribute and the data-step attribute read by the 'input'
                    // handler are both set here; in data-step a ',' decimal separator is replaced
                    // by '.' and "any" or a missing value counts as 1.
                    stepScript += $"{stepIndent}\t\t\t\tdocument.getElementById('{Name.Text}').step = {_slider_StepFrequency};\n";
                    stepScript += $"{stepIndent}\t\t\t\tdocument.getElementById('{Name.Text}').setAttribute('data-step', {_slider_StepFrequency});\n";
                    // Closes Expr_<name>_Step and registers it with its tags in the same '$'
                    // format.
                    stepScript += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(string.Concat(stepFunction, "$", exprTags)) + "');\n";
                    screenScriptText.Append(stepScript);
                }

                #endregion

                #region Minimum

                // Parse step for the minimum expression, again overwriting exprTags and scripts.
                expression = string.Concat("var a = ", Minimum.Expression, ";");
                expression = ParentDocument.ParseWithScreenTagCalls(expression, out exprTags, out scripts, false, false, true).TrimEnd('\n');

                // Write-back setup for the minimum, through writeScriptTagMinExpr and the 'Min'
                // property.
                if (minimum.LogicalExpr != null)
                {
                    if (!Minimum.AssignValueToFirstTag)
                    {
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n");
                    }
                    else if (Minimum.Expression.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(Minimum.Expression.Substring(1));
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagMinExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteScreenTag(GetTagFromScreenTag('{screenTag}'), GetScreenTagPropertyInfo('{screenTag}'), '{Name.Text}', 'Min');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                    else if (exprTags != string.Empty && TryGetWritableTag(exprTags, out string tagName, out int tagIndex))
                    {
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagMinExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteTag(\"{tagName}\", {tagIndex}, '{Name.Text}', 'Min');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                }

                if (Minimum.LogicalExpr == null)
                    Minimum.Container = this;

                // Generates Expr_<name>_Min only when the minimum depends on tags.
                if (exprTags != string.Empty && Minimum.LogicalExpr != null)
                {
                    string minimumScript = base.HTMLExpressions;
                    string minimumIndent = "";
                    // Keeps only the right-hand side of "var a = ...;".
                    expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string minimumFunction = string.Concat("Expr_", Name.Text, "_Min");
                    minimumScript += "\t\t\tfunction " + minimumFunction + "()\n\t\t\t{\n";
                    minimumScript += ParentDocument.VerifyHTMLScreenTags(scripts.ToArray(), "\t\t\t\t");
                    if (scripts.Count > 0)
                        minimumIndent = "\t";

                    string _slider_Min = expression;
                    // Float and Integer tags are formatted the same way as the value.
                    if (GetTagType(Minimum.Expression) == "Float")
                        _slider_Min = ParseTagFloatHtml(_slider_Min, ProjectSettingsHandler.Decimals);
                    else if (GetTagType(Minimum.Expression) == "Integer")
                        _slider_Min = ParseTagIntHtml(_slider_Min);

                    minimumScript += "\t\t\t\t{\n";
                    // After the new min is set, Expr_<name>_Value is re-run so the value is
                    // assigned again against the changed range.
                    minimumScript += $"{minimumIndent}\t\t\t\tdocument.getElementById('{Name.Text}').min = {_slider_Min};\n";
                    minimumScript += $"{minimumIndent}\t\t\t\tExpr_{Name.Text}_Value();\n";
                    minimumScript += "\t\t\t\t}\n";
                    // Registers the minimum function with its tags.
                    minimumScript += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(string.Concat(minimumFunction, "$", exprTags)) + "');\n";
                    screenScriptText.Append(minimumScript);
                }

                #endregion

                #region Maximum

                // Parse step for the maximum expression.
                expression = string.Concat("var a = ", Maximum.Expression, ";");
                expression = ParentDocument.ParseWithScreenTagCalls(expression, out exprTags, out scripts, false, false, true).TrimEnd('\n');

                // Write-back setup for the maximum, through writeScriptTagMaxExpr and the 'Max'
                // property.
                if (maximum.LogicalExpr != null)
                {
                    if (!Maximum.AssignValueToFirstTag)
                    {
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n");
                    }
                    else if (Maximum.Expression.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(Maximum.Expression.Substring(1));
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagMaxExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteScreenTag(GetTagFromScreenTag('{screenTag}'), GetScreenTagPropertyInfo('{screenTag}'), '{Name.Text}', 'Max');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                    else if (exprTags != string.Empty && TryGetWritableTag(exprTags, out string tagName, out int tagIndex))
                    {
                        if (!readyAdded)
                            AppendDocumentReady();
                        screenScriptText.Append($"\n\t\t\t{Name.Text}.writeScriptTagMaxExpr = function() {{\n");
                        screenScriptText.Append($"\t\t\t\tWriteTag(\"{tagName}\", {tagIndex}, '{Name.Text}', 'Max');\n");
                        screenScriptText.Append("\t\t\t}\n");
                    }
                }

                if (Maximum.LogicalExpr == null)
                    Maximum.Container = this;

                // Generates Expr_<name>_Max only when the maximum depends on tags.
                if (exprTags != string.Empty && Maximum.LogicalExpr != null)
                {
                    string maximumScript = base.HTMLExpressions;
                    string maximumIndent = "";
                    // Keeps only the right-hand side of "var a = ...;".
                    expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string maximumFunction = string.Concat("Expr_", Name.Text, "_Max");
                    maximumScript += "\t\t\tfunction " + maximumFunction + "()\n\t\t\t{\n";
                    maximumScript += ParentDocument.VerifyHTMLScreenTags(scripts.ToArray(), "\t\t\t\t");
                    if (scripts.Count > 0)
                        maximumIndent = "\t";

                    string _slider_Max = expression;
                    // Float and Integer tags are formatted the same way as the value.
                    if (GetTagType(Maximum.Expression) == "Float")
                        _slider_Max = ParseTagFloatHtml(_slider_Max, ProjectSettingsHandler.Decimals);
                    else if (GetTagType(Maximum.Expression) == "Integer")
                        _slider_Max = ParseTagIntHtml(_slider_Max);

                    maximumScript += "\t\t\t\t{\n";
                    // As with the minimum, the value update runs again once the new max is set.
                    maximumScript += $"{maximumIndent}\t\t\t\tdocument.getElementById('{Name.Text}').max = {_slider_Max};\n";
                    maximumScript += $"{maximumIndent}\t\t\t\tExpr_{Name.Text}_Value();\n";
                    maximumScript += "\t\t\t\t}\n";
                    // Registers the maximum function with its tags.
                    maximumScript += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(string.Concat(maximumFunction, "$", exprTags)) + "');\n";
                    screenScriptText.Append(maximumScript);
                }

                #endregion

                // Tooltip handling applies only with language support enabled and a non-empty
                // tooltip expression. The language expression is built first if it has not been
                // parsed yet.
                if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    if (Tooltip.LogicalExpr == null)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                    if (Tooltip.LogicalExpr != null)
                    {
                        // A tag-driven tooltip appends HTMLToolTipCode and does not set
                        // readyAdded. A tooltip without tags, but with language code, gets a ready
                        // block containing the styles, the language code and the dynamic function
                        // calls.
                        if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                        {
                            screenScriptText.Append(HTMLToolTipCode);
                        }
                        else if (!string.IsNullOrEmpty(HTMLLanguageCode))
                        {
                            screenScriptText.Append("\n\t\t\t$(document).ready(function() {\n");
                            screenScriptText.Append(_scriptHTMLCode);
                            screenScriptText.Append(HTMLLanguageCode);
                            foreach (string function in dynamicFunctions)
                                screenScriptText.Append("\t\t\t" + function + "();\n");
                            screenScriptText.Append("\t\t\t});\n");
                            readyAdded = true;
                        }
                    }

                    // Within the language branch, a ready block is still emitted when dynamic
                    // functions exist and none has been added.
                    if (!readyAdded && dynamicFunctions.Count > 0)
                    {
                        screenScriptText.Append("\n\t\t\t$(document).ready(function() {\n");
                        screenScriptText.Append(_scriptHTMLCode);
                        foreach (string function in dynamicFunctions)
                            screenScriptText.Append("\t\t\t" + function + "();\n");
                        screenScriptText.Append("\t\t\t});\n");
                        readyAdded = true;
                    }
                }

                // Final fallback: when no earlier step emitted a ready block, this one emits the
                // slider styles and dynamic function calls.
                if (!readyAdded)
                {
                    screenScriptText.Append("\n\t\t\t$(document).ready(function() {\n");
                    screenScriptText.Append(_scriptHTMLCode);
                    foreach (string function in dynamicFunctions)
                        screenScriptText.Append("\t\t\t" + function + "();\n");
                    screenScriptText.Append("});\n");
                }

                // The local functions below are reachable from the code above, and they share
                // screenScriptText, readyAdded and dynamicFunctions with it.
                return screenScriptText.ToString();

                // opens a "$(document).ready" scope with the slider styles and the dynamic expression calls
                void AppendDocumentReady()
                {
                    screenScriptText.Append("\n\t\t\t$(document).ready(function() {\n");
                    screenScriptText.Append(_scriptHTMLCode);
                    foreach (string function in dynamicFunctions)
                        screenScriptText.Append("\t\t\t" + function + "();\n");
                    screenScriptText.Append("\t\t\t});\n");
                    // Because this local function captures readyAdded, later checks in the getter
                    // see the change.
                    readyAdded = true;
                }

                // Reads the last entry of a '$'-separated tag list whose entries end in ";index".
                // For example, "Folder/Motor;3$" gives index 3 and tagName "Folder/Motor", and the
                // lookup uses only "Motor". It returns true only when the tag exists and is not a
                // Date tag. int.Parse throws if the text after the last ';' is not an integer.
                static bool TryGetWritableTag(string tags, out string tagName, out int tagIndex)
                {
                    string[] tagList = tags.TrimEnd('$').Split('$');
                    tagName = tagList[tagList.Length - 1];
                    tagIndex = int.Parse(tagName.Substring(tagName.LastIndexOf(";") + 1));
                    tagName = tagName.Substring(0, tagName.LastIndexOf(";"));
                    ITag tag = TagManager.GetITag(tagName.Substring(tagName.LastIndexOf("/") + 1));
                    return tag != null && tag.Type != EnumTagType.Date;
                }
            }
        }
    }
}
