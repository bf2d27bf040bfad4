/*
 * Builds the JavaScript and CSS text for the HTML version of the slider, which is a range input.
 * The text is assembled from the base output, the dynamic background and foreground expressions,
 * and a fixed jQuery block that turns each click into a single step with a long-press repeat and
 * paints the track fill as a gradient. It then adds one refresh function per bound property
 * (Value, StepFrequency, Minimum, Maximum), each registered through AddExpressionToList. The local
 * functions share validTags and the documentReadyWritten flag. That flag records whether a
 * document-ready block carrying the injected styles has already been emitted, so the final step
 * adds one only when it is still unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

using ConfigSuite.AttributeHelper;
using Kernel;
using Kernel.Tag;
using Kernel.Logic;
using Kernel.Helpers;
using System.Windows.Media.Media3D;
using System.ComponentModel.Design;

namespace Graphics.Objects
{
    public partial class GSlider : AbstractGObjectWithActionRotatable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Returns the whole script as one string; nothing is cached, so every read rebuilds it and
        /// re-runs the Container assignments further down.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // Both out values are overwritten by each ParseWithScreenTagCalls call, so each
                // property section reads only what its own parse produced.
                string screenTagCalls;
                List<string> jsEvents;
                // Filled by reference from GetHTMLDynamicExpressions with names of functions to
                // run; DocumentReady later emits a call to each one inside the ready handler.
                List<string> validTags = new List<string>();
                var js = base.HTMLExpressions;
                // The background expression is applied to the control name and to "div" plus the
                // name, while the foreground call below passes null for that list and targets the
                // "color" style.
                js += Background.GetHTMLDynamicExpressions(ParentDocument,
                    Name.Text, "background", ref validTags, new List<string>() { Name.Text, "div" + Name.Text },
                    false, "", "", "", "");
                js += Foreground.GetHTMLDynamicExpressions(ParentDocument,
                    Name.Text, "color", ref validTags, null,
                    false, "", "", "", "");

                // These two colours are baked into both the runtime fill script and the initial
                // style, forming the left part of the track gradient up to the current value.
                string leftSliderColor, rightSliderColor;
                // Only the first two stops are used and their alpha is dropped; for example, a
                // stop of R=255, G=128, B=0 becomes "#FF8000".
                if (foregroundBrush.SelectedBrush is GradientBrush gradientBrush && gradientBrush.GradientStops.Count > 1)
                {
                    Color gradientColor = gradientBrush.GradientStops[0].Color;
                    leftSliderColor = $"#{gradientColor.R:X2}{gradientColor.G:X2}{gradientColor.B:X2}";
                    gradientColor = gradientBrush.GradientStops[1].Color;
                    rightSliderColor = $"#{gradientColor.R:X2}{gradientColor.G:X2}{gradientColor.B:X2}";
                }
                else
                {
                    // Without a gradient of at least two stops, both ends get the same colour, so
                    // the filled part of the track is flat.
                    leftSliderColor = foregroundBrush.GetSelectedColorHexaWithoutOpacity();
                    rightSliderColor = leftSliderColor;
                }

                // On ready and on every change, the fill percentage is (value - min) / (max - min)
                // * 100, so value 30 with min 0 and max 200 gives 15%; the style element is then
                // rewritten so the gradient runs to 15% and #E7EAEA fills the rest. The change
                // handler retries once after 30 ms if min or max are not numbers yet, then falls
                // back to 0 and 100. The input handler moves only one step from oldValue toward
                // the click, clamped to the bounds, and stores the click as longPressTarget. After
                // 200 ms it keeps stepping every 50 ms while the sign of target minus oldValue
                // matches the step's sign and the pointer stays inside.
                js += $"\r\n            function clamp(value, min, max) {{\r\n                return Math.min(Math.max(value, min), max);\r\n            }};\r\n\r\n            $(document).ready(() => {{\r\n                let $slider = $('#{Name.Text}');\r\n            \r\n                $slider.ready(() => {{\r\n                    let slider = $('#{Name.Text}')[0];\r\n                    slider.waitMinMaxLoad = true;\r\n                    let value = parseFloat(slider.value);\r\n                    if (isNaN(value)) return;\r\n\r\n                    slider.oldValue = value;\r\n                    let min = slider.min ? parseFloat(slider.min) : 0.0;\r\n                    let max = slider.max ? parseFloat(slider.max) : 100.0;\r\n                    \r\n                    value = (value - min) / (max - min) * 100;\r\n                    $('[id=\"style_{Name.Text}\"]').text('#{Name.Text}::-webkit-slider-runnable-track {{ background:linear-gradient(to right, {leftSliderColor} 0%, {rightSliderColor} ' + value + '%, #E7EAEA ' + value + '%, #E7EAEA 100%) }}');\r\n                }});\r\n\r\n                $slider.mousedown(() => {{ \r\n                    let slider = $('#{Name.Text}')[0];\r\n                    slider.hasMouseMoved = false;\r\n                    slider.isMouseDown = true;\r\n                }});\r\n\r\n                $slider.mousemove(() => {{\r\n                    let slider = $('#{Name.Text}')[0];\r\n                    slider.hasMouseMoved = true;\r\n                }});\r\n\r\n                $slider.mouseup(() => {{ \r\n                    let slider = $('#{Name.Text}')[0];\r\n                    clearTimeout(slider.longPressTimer);\r\n                    slider.longPressTimer = null;\r\n                    clearInterval(slider.repeatPress);\r\n                    slider.repeatPress = null;\r\n\r\n                    slider.isMouseDown = false;\r\n                    slider.hasMouseMoved = false;\r\n                    slider.hasValueChanged = false;\r\n                    //slider.oldValue = parseFloat(slider.value);\r\n                }});\r\n\r\n                $slider.mouseenter(() => {{\r\n                    let slider = $('#{Name.Text}')[0];\r\n                    slider.isMouseInside = true;\r\n                }});\r\n\r\n                $slider.mouseleave(() => {{\r\n                    let slider = $('#{Name.Text}')[0];\r\n                    slider.isMouseInside = false;\r\n                }});\r\n\r\n                $slider.on('input', (ev) => {{\r\n                    let slider = $('#{Name.Text}')[0];\r\n\r\n                    // If the mouse button is not pressed don't do anything (fix for Firefox)\r\n                    if (!slider.isMouseDown) {{\r\n                        slider.value = slider.oldValue;\r\n                        return;\r\n                    }}\r\n\r\n                    let value = parseFloat(slider.value);\r\n                    if (slider.hasValueChanged) {{\r\n                        // Set new long press target if the mouse / target has moved\r\n                        slider.longPressTarget = value;\r\n    \r\n                        // Stop the slider from moving and changing values when the mouse is moving\r\n                        slider.value = slider.oldValue;\r\n                        return;\r\n                    }}\r\n\r\n                    // Don't do anything if the user is holding the thumb of the slider\r\n                    if (value === slider.oldValue || slider.hasMouseMoved || slider.repeatPress) return;\r\n                    slider.hasValueChanged = true;\r\n                     \r\n                    // Calculate min, max and step values\r\n                    let min = slider.min ? parseFloat(slider.min) : 0.0;\r\n                    if (isNaN(min)) min = 0.0;\r\n                    let max = slider.max ? parseFloat(slider.max) : 100.0;\r\n                    if (isNaN(max)) max = 100.0;\r\n                    let step = slider.getAttribute('data-step');\r\n                    step = step && step != 'any' ? parseFloat(step.replace(',', '.')) : 1.0;\r\n                    if (value < slider.oldValue) {{\r\n                        step = -step;\r\n                    }}\r\n\r\n                    // Calculate new slider value and save the previous one\r\n                    slider.longPressTarget = value;\r\n                    value = clamp(slider.oldValue + step, min, max);\r\n                    slider.oldValue = value;\r\n                    {Name.Text}.set_Value(value);\r\n\r\n                    // Set a timer for repeated motion if the mouse button is hold\r\n                    slider.longPressTimer = window.setTimeout(() => {{ \r\n                        // Repeatedly move the thumb / slider value towards the target\r\n                        slider.repeatPress = window.setInterval(() => {{ \r\n                                let value = parseFloat(slider.value);\r\n                                let willReachTarget = Math.sign(slider.longPressTarget - slider.oldValue) == Math.sign(step);\r\n                                if (willReachTarget && slider.isMouseInside) {{\r\n                                    value += step;\r\n                                    {Name.Text}.set_Value(value);\r\n                                    slider.oldValue = value;\r\n                                }}\r\n                        }}, 1000.0 / 20.0);\r\n                    }}, 200);\r\n                }});\r\n\r\n                // Change the slider fill / track\r\n                $slider.on('change', () => {{\r\n                    let slider = $('#{Name.Text}')[0];\r\n                    let value = parseFloat(slider.value); \r\n                    if (isNaN(value)) return;\r\n\r\n                    // It's neccessary to update the old value here in case it was changed externally\r\n                    slider.oldValue = value;\r\n            \r\n                    let min = slider.min ? parseFloat(slider.min) : 0.0;\r\n                    let max = slider.max ? parseFloat(slider.max) : 100.0;\r\n\r\n                    // If min or max is not loaded we wait for a few milliseconds\r\n                    if (isNaN(max) || isNaN(min)) {{\r\n                        if (slider.waitMinMaxLoad) {{\r\n                            // Only wait once in the case they are not valid\r\n                            slider.waitMinMaxLoad = false;\r\n                            setTimeout(() => {{ $slider.change(); }}, 30);\r\n                            return;\r\n                        }}\r\n\r\n                        // If still there is an error use the default min and max\r\n                        min = 0.0; max = 100.0;\r\n                    }}\r\n\r\n                    value = (value - min) / (max - min) * 100;\r\n                    $('[id=\"style_{Name.Text}\"]').text('#{Name.Text}::-webkit-slider-runnable-track {{ background:linear-gradient(to right, {leftSliderColor} 0%, {rightSliderColor} ' + value + '%, #E7EAEA ' + value + '%, #E7EAEA 100%) }}');\r\n                }});\r\n            }});\r\n\r\n";

                // Slider CSS styles, written inside the document ready blocks
                string topElementStyles = "";
                // The first style element holds the static rules; its text is built up in cssText
                // and attached only at the end, after every rule has been appended.
                topElementStyles += "\t\t\t\tconst style = document.createElement('style');\n";
                topElementStyles += "\t\t\t\tconst head = document.head || document.getElementsByTagName('head')[0];\n";
                topElementStyles += "\t\t\t\tstyle.type = 'text/css';\n";
                topElementStyles += "\t\t\t\thead.appendChild(style);\n";
                topElementStyles += "\t\t\t\tvar cssText = \".slidecontainer { width:100%; }\";\n";
                // The sizes derive from Thickness and the width; for example, Thickness 2 gives an
                // input 22 px high, a track 8 px high and a thumb 13 px wide.
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID] { -webkit-appearance:none; width:" + Math.Round(Size._Width) + "px; height:" + (Thickness.Thickness * 4d + 14d) + "px; background:transparent; border:none; outline:none; overflow:hidden; }\";\n";
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-runnable-track { width:" + Math.Round(Size._Width) + "px; height:" + (Thickness.Thickness * 4d) + "px; border:none; }\";\n";
                // The negative top margin lifts the taller thumb so it sits centred over the
                // thinner track in WebKit.
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-thumb { -webkit-appearance:none; appearance:none; width:" + (Thickness.Thickness * 2d + 9d) + "px; height:" + (Thickness.Thickness * 4d + 14d) + "px; background:#D3D3D3; border:1px solid #B2B2B2; margin-top:-7px; }\";\n";
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-thumb { width:" + (Thickness.Thickness * 2d + 9d) + "px; height:" + (Thickness.Thickness * 4d + 14d) + "px; background:#D3D3D3; border:1px solid #B2B2B2; margin-top:-10px; border-radius:0px; }\";\n";
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-thumb:hover { }\";\n";
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-thumb:hover { }\";\n";
                // Firefox draws the filled part through ::-moz-range-progress, so the gradient
                // rewritten at runtime only affects WebKit's runnable-track.
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-progress { background-color:#000000; height:" + (Thickness.Thickness * 4d) + "px }\";\n";
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-moz-range-track { background-color:#E7EAEA; height:" + (Thickness.Thickness * 4d) + "px; }\";\n";
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-ms-fill-upper { background-color:#E7EAEA; }\";\n";
                // The second style element has id style_ plus the name, which the runtime script
                // targets with $('[id="style_..."]'). Keeping it separate means replacing its text
                // leaves the static rules untouched.
                topElementStyles += "\t\t\t\tconst style1 = document.createElement('style');\n";
                topElementStyles += "\t\t\t\tstyle1.type = 'text/css';\n";
                topElementStyles += "\t\t\t\tstyle1.id = 'style_[SLIDERID]';\n";
                topElementStyles += "\t\t\t\thead.appendChild(style1);\n";
                // The static 0% gradient is a starting state; style1 is appended to head after
                // style, so its rule of equal specificity takes precedence once filled.
                topElementStyles += "\t\t\t\tcssText += \"#[SLIDERID]::-webkit-slider-runnable-track { background:linear-gradient(to right, #000000 0%, #000000 0%, #E7EAEA 0%, #E7EAEA 100%) }\";\n";
                // The attribute strings are coerced to numbers by JavaScript subtraction; if max
                // equals min, the division gives a non-finite percentage.
                topElementStyles += "\t\t\t\tvar value = ($('#[SLIDERID]').val() - $('#[SLIDERID]').attr('min')) / ($('#[SLIDERID]').attr('max') - $('#[SLIDERID]').attr('min')) * 100;\n";
                topElementStyles += "\t\t\t\t$('[id=\"style_[SLIDERID]\"]').text('#[SLIDERID]::-webkit-slider-runnable-track { background:linear-gradient(to right, " + leftSliderColor + " 0%, " + rightSliderColor + " ' + value + '%, #E7EAEA ' + value + '%, #E7EAEA 100%) }');\n";
                topElementStyles += "\t\t\t\tstyle.appendChild(document.createTextNode(cssText));\n";
                // The [SLIDERID] placeholder is resolved to the control name so every selector and
                // id matches the generated input.
                topElementStyles = topElementStyles.Replace("[SLIDERID]", Name.Text);
                // This makes any [SLIDERID] placeholder already in the accumulated script resolve
                // to the same name.
                js = js.Replace("[SLIDERID]", Name.Text);
                // A transparent foreground maps [SLIDER_LINE_COLOR] to a grey colour plus a border
                // declaration; otherwise it maps to the colour with opacity.
                if (Foreground.IsTransparentBrush)
                    topElementStyles = topElementStyles.Replace("[SLIDER_LINE_COLOR]", "#D3D3D3; border:1px solid #B2B2B2");
                else
                    topElementStyles = topElementStyles.Replace("[SLIDER_LINE_COLOR]", Foreground.GetSelectedColorHexaWithOpacity(null, null, null));

                // Captured by DocumentReady's callers and by WriteScriptTag, so the first write
                // function emitted also emits the ready block before itself.
                bool documentReadyWritten = false;

                // Set value
                string valueExpression = "var a = " + Value.Expression + ";";
                // The expression is wrapped as "var a = ...;" so the parser receives a statement;
                // it returns the rewritten text plus the tag calls and events it found, with
                // trailing newlines removed.
                valueExpression = ParentDocument.ParseWithScreenTagCalls(valueExpression, out screenTagCalls, out jsEvents, false, false, true).TrimEnd('\n');
                // The value field is checked here, while the Value property is used below. A
                // write-back function is emitted only when a logical expression exists.
                if (value.LogicalExpr != null)
                {
                    // When AssignValueToFirstTag is on, a function is generated that writes the
                    // slider's value back to the bound tag; when it is off, a flag on the client
                    // object is set to false instead.
                    if (Value.AssignValueToFirstTag)
                        js += WriteScriptTag(Value.Expression, screenTagCalls, "writeScriptTagExpr", "Value");
                    else js += $"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n";
                }

                // Without a logical expression, the property is attached to this slider as its
                // container.
                if (Value.LogicalExpr == null) Value.Container = this;
                // The refresh function is generated only when the expression referenced screen
                // tags and parsed. Otherwise an empty Expr_name_Value stub is emitted, so the call
                // to it from the min and max functions still resolves.
                if (screenTagCalls != string.Empty && Value.LogicalExpr != null)
                {
                    string valueJs = base.HTMLExpressions;
                    // Strips everything up to the first '=', which removes the "var a" prefix; for
                    // example, "var a = X;" becomes "X".
                    valueExpression = valueExpression.Substring(valueExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string valueVar = $"Expr_{Name.Text}_Value";
                    valueJs += $"\t\t\tfunction {valueVar}()\n\t\t\t{{\n";
                    // Verify html logic
                    valueJs += ParentDocument.VerifyHTMLScreenTags(jsEvents.ToArray(), "\t\t\t\t");
                    string valueResult = valueExpression;
                    // Float results are formatted with the project's decimal count and Integer
                    // results with ParseTagIntHtml; any other type is used as the raw expression
                    // text.
                    if (GetTagType(Value.Expression) == "Float")
                        valueResult = ParseTagFloatHtml(valueResult, ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals);
                    else if (GetTagType(Value.Expression) == "Integer")
                        valueResult = ParseTagIntHtml(valueResult);
                    // The tag key drops the first character of the expression and any '#'; the
                    // generated code checks it as "tag;0" in ScriptTagValues when the result is
                    // not a number.
                    string valueTag = FormatScreenTag(Value.Expression.Substring(1)).Replace("#", "");
                    // The generated body skips updates while a long-press repeat is running, so
                    // tag refreshes do not fight the user's drag. It also returns while min or max
                    // are not numbers. isChanging is set around the assignment, and triggering
                    // change repaints the fill and resynchronises oldValue.
                    valueJs += $"\r\n            {{\r\n                let $slider = $('#{Name.Text}');\r\n                let slider = $slider[0];\r\n                if (!$slider || !slider) return;\r\n\r\n                // Only update if the mouse is released to allow for fast changes in value without overwritting \r\n                if (!slider.repeatPress) {{\r\n                    if(isNaN(slider.min) || isNaN(slider.max)) \r\n\t\t\t\t\t\treturn;\r\n                    {Name.Text}.isChanging = true;\r\n                    if (!isNaN({valueResult})) {{\r\n                        slider.value = {valueResult};\r\n                        $slider.change();\r\n                        slider.value = {valueResult};\r\n                    }} else if (ScriptTagValues[GetKey(\"{valueTag};0\")] == false) {{\r\n                        slider.value = {valueResult};\r\n                        $slider.change();\r\n                        slider.value = {valueResult};\r\n                    }}\r\n                    {Name.Text}.isChanging = false;\r\n                }}\r\n            }}\r\n";
                    // Registers the function by name together with its tag calls, joined by '$',
                    // so it runs when those tags update.
                    valueJs += $"\t\t\t}}\n\t\t\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(valueVar + "$" + screenTagCalls)}');\n";
                    js += valueJs;
                }
                else js += $"\t\t\tfunction Expr_{Name.Text}_Value() {{ }}\n";

                // The change handler from Slider_OnChange follows the value section, before the
                // step, min and max sections.
                js += "\n" + Slider_OnChange();

                // Set step frequency
                string stepExpression = "var a = " + StepFrequency.Expression + ";";
                // The step expression goes through the same wrapping, parsing and prefix-stripping
                // pattern as the value expression.
                stepExpression = ParentDocument.ParseWithScreenTagCalls(stepExpression, out screenTagCalls, out jsEvents, false, false, true).TrimEnd('\n');
                if (stepFrequency.LogicalExpr != null)
                {
                    if (StepFrequency.AssignValueToFirstTag)
                        js += WriteScriptTag(StepFrequency.Expression, screenTagCalls, "writeScriptTagStepExpr", "Step");
                    else js += $"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n";
                }

                // Same rule as for Value: a step without a logical expression gets this slider as
                // its container.
                if (StepFrequency.LogicalExpr == null) StepFrequency.Container = this;
                if (screenTagCalls != string.Empty && StepFrequency.LogicalExpr != null)
                {
                    string stepJs = base.HTMLExpressions;
                    string indent = "";
                    stepExpression = stepExpression.Substring(stepExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string valueVarStep = $"Expr_{Name.Text}_Step";
                    stepJs += $"\t\t\tfunction {valueVarStep}()\n\t\t\t{{\n";
                    // Verify html logic
                    stepJs += ParentDocument.VerifyHTMLScreenTags(jsEvents.ToArray(), "\t\t\t\t");
                    // The extra tab lines up the assignments with the block that
                    // VerifyHTMLScreenTags emits when events were found.
                    if (jsEvents.Count > 0) indent = "\t";
                    string stepValue = stepExpression;
                    if (GetTagType(StepFrequency.Expression) == "Float")
                        stepValue = ParseTagFloatHtml(stepValue, ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals);
                    else if (GetTagType(StepFrequency.Expression) == "Integer")
                        stepValue = ParseTagIntHtml(stepValue);
                    // Sets both the native step and data-step, because the input handler reads
                    // data-step (with a comma treated as a decimal point) to size each click's
                    // jump.
                    stepJs += $"{indent}\t\t\t\tdocument.getElementById('{Name.Text}').step = {stepValue};\n";
                    stepJs += $"{indent}\t\t\t\tdocument.getElementById('{Name.Text}').setAttribute('data-step', {stepValue});\n";
                    stepJs += $"\t\t\t}}\n\t\t\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(valueVarStep + "$" + screenTagCalls)}');\n";
                    js += stepJs;
                }

                // Set minimum
                string minExpression = "var a = " + Minimum.Expression + ";";
                minExpression = ParentDocument.ParseWithScreenTagCalls(minExpression, out screenTagCalls, out jsEvents, false, false, true).TrimEnd('\n');
                if (minimum.LogicalExpr != null)
                {
                    if (Minimum.AssignValueToFirstTag)
                        js += WriteScriptTag(Minimum.Expression, screenTagCalls, "writeScriptTagMinExpr", "Min");
                    else js += $"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n";
                }

                // Same container rule for the minimum.
                if (Minimum.LogicalExpr == null) Minimum.Container = this;
                if (screenTagCalls != string.Empty && Minimum.LogicalExpr != null)
                {
                    string minJs = base.HTMLExpressions;
                    string indent = "";
                    minExpression = minExpression.Substring(minExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string valueVarMin = $"Expr_{Name.Text}_Min";
                    minJs += $"\t\t\tfunction {valueVarMin}()\n\t\t\t{{\n";
                    // Verify html logic
                    minJs += ParentDocument.VerifyHTMLScreenTags(jsEvents.ToArray(), "\t\t\t\t");
                    // Adds indentation only when event checks were emitted above.
                    if (jsEvents.Count > 0) indent = "\t";
                    string minValue = minExpression;
                    if (GetTagType(Minimum.Expression) == "Float")
                        minValue = ParseTagFloatHtml(minValue, ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals);
                    else if (GetTagType(Minimum.Expression) == "Integer")
                        minValue = ParseTagIntHtml(minValue);
                    // After changing min, the generated code calls Expr_name_Value so the current
                    // value is applied again within the new bounds and the fill is recomputed.
                    minJs += "\t\t\t\t{\n";
                    minJs += $"{indent}\t\t\t\tdocument.getElementById('{Name.Text}').min = {minValue};\n";
                    minJs += $"{indent}\t\t\t\tExpr_{Name.Text}_Value();\n";
                    minJs += "\t\t\t\t}\n";
                    minJs += $"\t\t\t}}\n\t\t\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(valueVarMin + "$" + screenTagCalls)}');\n";
                    js += minJs;
                }

                // Set maximum
                string maxExpression = "var a = " + Maximum.Expression + ";";
                maxExpression = ParentDocument.ParseWithScreenTagCalls(maxExpression, out screenTagCalls, out jsEvents, false, false, true).TrimEnd('\n');
                if (maximum.LogicalExpr != null)
                {
                    if (Maximum.AssignValueToFirstTag)
                        js += WriteScriptTag(Maximum.Expression, screenTagCalls, "writeScriptTagMaxExpr", "Max");
                    else js += $"\n\t\t\t{Name.Text}.AssignValueToFirstTag = false;\n";
                }

                // Same container rule for the maximum.
                if (Maximum.LogicalExpr == null) Maximum.Container = this;
                if (screenTagCalls != string.Empty && Maximum.LogicalExpr != null)
                {
                    string maxJs = base.HTMLExpressions;
                    string indent = "";
                    maxExpression = maxExpression.Substring(maxExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    string valueVarMax = $"Expr_{Name.Text}_Max";
                    maxJs += $"\t\t\tfunction {valueVarMax}()\n\t\t\t{{\n";
                    // Verify html logic
                    maxJs += ParentDocument.VerifyHTMLScreenTags(jsEvents.ToArray(), "\t\t\t\t");
                    if (jsEvents.Count > 0) indent = "\t";
                    string maxValue = maxExpression;
                    if (GetTagType(Maximum.Expression) == "Float")
                        maxValue = ParseTagFloatHtml(maxValue, ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals);
                    else if (GetTagType(Maximum.Expression) == "Integer")
                        maxValue = ParseTagIntHtml(maxValue);
                    maxJs += "\t\t\t\t{\n";
                    // As with min, setting max re-runs the value function so the slider and its
                    // fill follow the new range.
                    maxJs += $"{indent}\t\t\t\tdocument.getElementById('{Name.Text}').max = {maxValue};\n";
                    maxJs += $"{indent}\t\t\t\tExpr_{Name.Text}_Value();\n";
                    maxJs += "\t\t\t\t}\n";
                    maxJs += $"\t\t\t}}\n\t\t\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(valueVarMax + "$" + screenTagCalls)}');\n";
                    js += maxJs;
                }

                // Set javascript code for the tooltip and the localization tags
                if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // A tooltip with no parsed expression yet is given one from its text before it
                    // is inspected.
                    if (Tooltip.LogicalExpr == null)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                    if (Tooltip.LogicalExpr != null)
                    {
                        // A tooltip bound to tags gets its own code. A language-only tooltip puts
                        // its code inside the ready block, which marks that block as written.
                        if (Tooltip.LogicalExpr.HasTagExpression)
                            js += HTMLToolTipCode;
                        else if (!string.IsNullOrEmpty(HTMLLanguageCode))
                        {
                            js += DocumentReady(HTMLLanguageCode);
                            documentReadyWritten = true;
                        }
                    }

                    // Emits a ready block here when dynamic tag functions still need calling and
                    // no ready block was written by this branch.
                    if (!documentReadyWritten && validTags.Count > 0)
                        js += DocumentReady("");
                }

                // Final guarantee: without an earlier ready block, one is added here so the styles
                // are injected and the validTags functions run.
                if (!documentReadyWritten)
                    js += DocumentReady("");

                return js;

                // Wraps the injected styles, the given code and a call to every collected tag
                // function in one jQuery ready handler; empty code still yields the styles and
                // calls.
                string DocumentReady(string code)
                {
                    string ready = "\n\t\t\t$(document).ready(function() {\n" + topElementStyles + code;
                    foreach (string validTag in validTags)
                        ready += $"\t\t\t{validTag}();\n";
                    return ready + "\t\t\t});\n";
                }

                // Reads the last '$'-separated call; for example, "A;0$Dir/B;3$" gives index 3 and
                // name "Dir/B", and looks up "B". A non-numeric suffix after ';' makes int.Parse
                // throw.
                ITag GetLastTag(string tagCalls, out string tagName, out int tagIndex)
                {
                    string[] calls = tagCalls.TrimEnd('$').Split('$');
                    tagName = calls[calls.Length - 1];
                    tagIndex = int.Parse(tagName.Substring(tagName.LastIndexOf(";") + 1));
                    tagName = tagName.Substring(0, tagName.LastIndexOf(";"));
                    // Look for a slash (convert from GetProperty). Otherwise return the same string
                    return Kernel.Tag.TagManager.GetITag(tagName.Substring(tagName.LastIndexOf("/") + 1));
                }

                // Returns an empty string when the expression neither starts with '#' nor yields a
                // known tag, so no write-back function is attached in that case.
                string WriteScriptTag(string expression, string tagCalls, string functionName, string property)
                {
                    string code = "";
                    // A '#' expression is a screen tag, resolved on the client through
                    // GetTagFromScreenTag and GetScreenTagPropertyInfo.
                    if (expression.StartsWith("#"))
                    {
                        // Discard sharp from text
                        string screenTag = FormatScreenTag(expression.Substring(1));
                        if (!documentReadyWritten)
                        {
                            code += DocumentReady("");
                            documentReadyWritten = true;
                        }
                        code += $"\n\t\t\t{Name.Text}.{functionName} = function() {{\n";
                        code += $"\t\t\t\tWriteScreenTag(GetTagFromScreenTag('{screenTag}'), GetScreenTagPropertyInfo('{screenTag}'), '{Name.Text}', '{property}');\n";
                        code += "\t\t\t}\n";
                    }
                    else if (tagCalls != string.Empty)
                    {
                        // Otherwise the last tag referenced by the expression receives the written
                        // value; a lookup that returns null produces no code.
                        ITag tag = GetLastTag(tagCalls, out string tagName, out int tagIndex);
                        if (tag != null)
                        {
                            if (!documentReadyWritten)
                            {
                                code += DocumentReady("");
                                documentReadyWritten = true;
                            }
                            code += $"\n\t\t\t{Name.Text}.{functionName} = function() {{\n";
                            // The full tag name, including any path before '/', and its index are
                            // passed to WriteTag along with the control and property names.
                            code += $"\t\t\t\tWriteTag(\"{tagName}\", {tagIndex}, '{Name.Text}', '{property}');\n";
                            code += "\t\t\t}\n";
                        }
                    }
                    return code;
                }
            }
        }
    }
}
