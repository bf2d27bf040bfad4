/*
 * Builds the HTML and script that show a template page inside a scaled iframe on a generated web
 * page. HTMLBodyCode emits a positioned div with an iframe named after the object, and
 * HTMLHeadCode emits the script that later loads the template into that iframe and passes it the
 * screen tags. The iframe is scaled by the ratio of the object's displayed Size to the template's
 * own size, which is cached in the size field. When CanOpenTemplate is false, the head code is
 * empty and the body is a label with a no-permission message.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        [BrowsableAttribute(false)]
        public override string HTMLHeadCode
        {
            get
            {
                if (!CanOpenTemplate())
                    return string.Empty;
                // The queue name is prefixed with ParentName so that each document gets its own
                // global array. The array holds template windows still waiting to receive their
                // screen tags.
                string initArrayName = ParentName + "_Templates";
                // Doubled braces in this interpolated string become literal script braces. If a
                // window does not yet define SetInitialScreenTags2, it is queued and
                // SetTemplateScreenTags retries every 200 ms. Each retry takes the window out of
                // the queue by name and requeues it until templateLoaded is set and the setter
                // exists. Then the tags are passed, and RunInitOnTagChanged runs if the frame's
                // runscriptsonopen attribute is 'true'.
                return $@"
                <script>
                    var {initArrayName}= [];
                    function InitTemplate(obj, href, screenTags)
			        {{
                        $('#' + obj +'Frame').show();
                        $('#' + obj +'Frame').attr('src', href);
                        let oWindow = $('#' + obj +'Frame')[0].contentWindow;
                        LoadScreenTags(oWindow, screenTags);
                    }}
                    function LoadScreenTags(window, screenTags)
                    {{
                        if (window !== null) {{
                            if (window['SetInitialScreenTags2'] == undefined || window['SetInitialScreenTags2'] == null) {{ 
                                {initArrayName}.push(window); 
                                setTimeout(() => {{ SetTemplateScreenTags(window.name, screenTags); }}, 200);
                                return;
                            }}
							window['SetInitialScreenTags2'](screenTags, true);
						}}
                    }}
                    function SetTemplateScreenTags(name, screenTags) {{
                        let templateWindow = null;
						for (var i = 0; i < {initArrayName}.length; i++) {{
							if ({initArrayName}[i].name === name)
							{{	
								templateWindow = {initArrayName}[i];
								{initArrayName}.splice(i, 1);
								break;
							}}
						}}
						if (templateWindow !== null) {{
                            if (!templateWindow.templateLoaded || templateWindow['SetInitialScreenTags2'] == undefined || templateWindow['SetInitialScreenTags2'] == null) {{
                                {initArrayName}.push(templateWindow); 
                                setTimeout(() => {{ SetTemplateScreenTags(templateWindow.name, screenTags); }}, 200);
                                return;
                            }}
                            templateWindow.docNameId = templateWindow.docName + '_' + name;
                            templateWindow['SetInitialScreenTags2'](screenTags, true);
                            if ($('#'+templateWindow.name).attr('runscriptsonopen') === 'true' && 
                                typeof(templateWindow['RunInitOnTagChanged']) === 'function') {{
                                templateWindow.screenTagsLoaded = true;
                                templateWindow['RunInitOnTagChanged']();
                            }}
                        }}
                    }}
                </script>";
            }
        }

        [BrowsableAttribute(false)]
        public override string GetStyle
        {
            get
            {
                string style = "width: " + string.Format("{0:0}", Math.Round(Size._Width)) + "px; ";
                style += "height: " + string.Format("{0:0}", Math.Round(Size._Height)) + "px; ";
                style += "left: " + string.Format("{0:0}", Location._Left) + "px; ";
                style += "top: " + string.Format("{0:0}", Location._Top) + "px; ";
                // Background.GetHTML receives the object's size and the document's web path, which
                // is null when there is no ParentDocument.
                style += Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) + ";";
                style += "position: absolute; ";
                style += "z-index: " + ZIndex + ";";

                return style;
            }
        }

        [BrowsableAttribute(false)]
        public override string HTMLBodyCode
        {
            get
            {
                if (CanOpenTemplate())
                {
                    // The template's native size is computed once through GetSize and reused on
                    // later renders.
                    if (size == null)
                        size = GetSize();
                }
                else
                {
                    // The label reuses GetStyle, so the permission message fills the area the
                    // template would have used.
                    return $"<label style=\"{GetStyle}\"> " + string.Format(StringTable.TemplateSecurity_WithoutPermission, Name) + "</label>";
                }

                // The scale is the displayed size divided by the template size, rounded to two
                // decimals. For example, a 300px box showing a 600px template gives 0.5.
                double scaleX = Math.Round(Size._Width / size._Width, 2);
                double scaleY = Math.Round(Size._Height / size._Height, 2);
                // The flag is written into the iframe's runscriptsonopen attribute, which the head
                // script reads.
                var scripts = RunOnTagChangedScriptOnBeggining.Value ? "true" : "false";
                string strRes = "\t\t\t<div id='{4}' name='{4}' style=\"position:absolute; top:{0}px; left:{1}px; width:{2}px; height:{3}px; z-index:{5}; border:0px; " + Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) + ";\">\n";
                // The iframe keeps the template's own size plus 22px and is scaled from its
                // top-left corner. For example, a 600x400 template becomes a 622x422 frame scaled
                // to fit. Its id is the object name plus "Frame", which is the id InitTemplate
                // looks up.
                strRes += "\t\t\t\t<iframe id='{4}Frame' name='{4}Frame' width='{6}px' runscriptsonopen='" + scripts + "' height='{7}px' scrolling='yes' frameborder='0' style=\"position:absolute; transform-origin: 0% 0%; -webkit-transform:scale({8}, {9}); -moz-transform-scale({8}, {9});\"></iframe>\n\t\t\t</div>\n";
                // User objects are shifted 20px up and left. The scale factors use the invariant
                // culture, so CSS always gets a dot as the decimal separator.
                return string.Format(strRes,
                    ((int)Location._Top - (IsUserObject ? 20 : 0)).ToString(),
                    ((int)Location._Left - (IsUserObject ? 20 : 0)).ToString(),
                    ((int)Math.Round(Size._Width)).ToString(),
                    ((int)Math.Round(Size._Height)).ToString(),
                    Name.Text, ZIndex,
                    (Math.Ceiling(size._Width + 22)).ToString(),
                    (Math.Ceiling(size._Height + 22)).ToString(),
                    (scaleX).ToString("0.##", CultureInfo.InvariantCulture),
                    (scaleY).ToString("0.##", CultureInfo.InvariantCulture));
            }
        }
    }
}
