/*
 * Builds browser script and resolves tag types for a graphic object. BuildSizeScript emits a
 * JavaScript function that applies a parsed size expression to the object. For grid-style viewers
 * it also resizes the table and its inner containers, then registers the function through
 * AddExpressionToList. GetTagType returns a type name for a tag reference. Screen tags (leading
 * '#') are checked against the parent document's screen tag dictionary; other tags go through
 * VectorTagEnumerator. Both paths use an empty dictionary when there is no parent document.
 */
#region Imports

using ConfigSuite.Security;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Graphics.Objects.Properties;

#endregion Imports

namespace Graphics.Objects;

public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject
{
    #region Methods

    private string BuildSizeScript(string propName, string json)
    {
        // Dashboards get no size script, so callers receive an empty string.
        if (this is GDashboard)
        {
            return "";
        }

        var tagName = Name.Text;
        // For tag "Grid1" and property "Width" the function is named Expr_Grid1_Width.
        var fname = $"Expr_{tagName}_{propName}";
        var propertyGrid = "";
        propertyGrid += $"			function {fname}()\n			{{\n";

        var parsed = ParentDocument.Parse(json, out var expression, false, false).TrimEnd('\n');
        // The registered name is the function name, then '$', then the expression text that Parse
        // returned through its out parameter.
        var name = $"{fname}${expression}";
        propertyGrid += $"				{tagName}.set_{propName}({parsed});\n";

        if (this is MultiTagViewer || this is GMatrixGrid || this is GAlarm)
        {
            string functName = null;
            string value = null;
            // The other dimension is read from the container div: for Width it is the div height
            // minus 25, for Height it is the div width. Any other property leaves functName null,
            // so no grid code is emitted.
            if (propName.Equals("Width"))
            {
                functName = "height";
                value = $"func('#div{Name.Text}').height() - 25";
            }
            else if (propName.Equals("Height"))
            {
                functName = "width";
                value = $"func('#div{Name.Text}').width()";
            }

            if (functName != null && value != null)
            {
                // Height loses 25 and Width loses nothing, so a parsed height of 300 gives a
                // flexigrid height of 275.
                var offset = propName.Equals("Width") ? "0" : "25";
                propertyGrid +=
                    $"				func('#tbl{Name.Text}').flexigrid({{{propName.ToLower()}:({parsed}) - {offset}, {functName}:{value}}});\n";
                propertyGrid += $"				var element = document.getElementById('div{Name.Text}');\n";
                // Lookup falls back to the element's name attribute when no element has the id.
                propertyGrid += $"				if (element == undefined || element == null)\n";
                propertyGrid += $"					element = document.getElementsByName('div{Name.Text}')[0];\n";
                propertyGrid += $"				if (element != undefined && element != null && element.children != undefined && element.children != null && element.children.length > 1)\n";
                propertyGrid += $"				{{\n";
                // The second child is treated as the grid, which is why the guard above requires
                // more than one child.
                propertyGrid += $"					var flexGrid = element.children[1];\n";
                propertyGrid += $"					flexGrid.style.{propName.ToLower()} = ({parsed}- 10) + \"px\";\n";

                if (propName.Equals("Height"))
                {
                    // On Height, each bDiv is shrunk by 40 pixels for a matrix grid and by 30 for
                    // the other two viewer types.
                    var margin = this is GMatrixGrid ? "40" : "30";
                    propertyGrid += "					var bDivs = flexGrid.getElementsByClassName('bDiv')\n";
                    propertyGrid += $"					for(var i = 0; i < bDivs.length; i++) {{\n";
                    propertyGrid += $"						bDivs[i].style.height = ({parsed}- {margin}) + \"px\";\n";
                    propertyGrid += $"					}}\n";
                }

                propertyGrid += $"				}}\n";
            }
        }

        propertyGrid += $"			}}\n";

        propertyGrid += $"			AddExpressionToList('{ParentDocument.ParseAddExpressionTags(name)}');\n";

        return propertyGrid;
    }

    public string GetTagType(string tagName)
    {
        var ret = "";

        if (tagName.StartsWith('#'))
        {
            var tName = tagName;
            var screenName = tName;

            if (!screenName.StartsWith('#'))
            {
                screenName = "#" + screenName;
            }

            var docSC = new ScreenTagEnumerator(screenName);
            if (docSC.MoveNext())
            {
                var dic = ParentDocument != null ? ParentDocument.ScreenTags.Dic : new Dictionary<string, string>();

                if (docSC.Current.IsValid(dic))
                {
                    if (tName.StartsWith('#'))
                    {
                        tName = tName.Substring(1);
                    }

                    // The name is cut at the first terminator character, so only the dotted member
                    // path is looked up.
                    var pos = tName.IndexOfAny(Constants.TagTerminators);
                    if (pos >= 0)
                    {
                        tName = tName.Substring(0, pos);
                    }

                    ITypeString s = ScreenTagEnumerator.GetMember(tName, dic);
                    var ttags = tName.Split(".");

                    if (s != null && ttags.Length > 0)
                    {
                        var last = ttags.Last();
                        // The member's own type is used for a single-segment path, when the last
                        // segment is the member's atomic name, or for MaxValue, MinValue and
                        // InitialValue. Other last segments map through TagManager.PropertiesType,
                        // and anything unknown yields an empty string.
                        if (ttags.Length == 1 || s.AtomicName == last || last == "MaxValue" || last == "MinValue" || last == "InitialValue")
                        {
                            ret = s.StringType;
                        }
                        else if (TagManager.PropertiesType.ContainsKey(last))
                        {
                            ret = TagManager.PropertiesType[last];
                        }
                        else
                        {
                            ret = string.Empty;
                        }
                    }
                }
            }

            // Disposed on every screen-tag path, including when MoveNext or validation fails.
            docSC.Dispose();
            return ret;
        }
        else
        {
            var tag = new VectorTagEnumerator(tagName, ParentDocument != null ? ParentDocument.ScreenTags.Dic : new Dictionary<string, string>());
            tag.AllowTagInIndex = true;
            // Each match overwrites ret, so the last item with a property decides the result. With
            // no match the result is empty.
            while (tag.MoveNext())
            {
                var item = tag.Current;
                // Descends the Member chain to the first item that carries a Prop.
                while (item.Prop == null && item.Member != null)
                {
                    item = item.Member;
                }

                if (item != null && item.Prop != null)
                {
                    EnumTagType type = item.Prop.Type;
                    ret = type.ToString();
                }
            }

            return ret;
        }
    }
    #endregion Methods
}
