/*
 * Post-processes C#-to-JavaScript entries: after object and int conversion passes, each entry's
 * JavaScript has placeholder tokens rewritten so index markers resolve to a row index and value
 * reads go through a keyed lookup.
 */
using WPFHelpers.Compilers;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, Graphics.Objects.ScriptObjects.IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        public CsToJsStructure ConvertAndReplaceToken(CsToJsStructure csToJsStructure)
        {
            // Empty input is returned as is, skipping both conversion passes.
            if (csToJsStructure.Count == 0)
            {
                return csToJsStructure;
            }

            // The object pass, using a four-tab indent, runs before the int pass, and the token
            // rewrites below see the output of both.
            csToJsStructure = ConvertObjectCsToJs(csToJsStructure, "\t\t\t\t");
            csToJsStructure = ConvertAndReplaceInt(csToJsStructure);

            for (int index = 0; index < csToJsStructure.Count; index++)
            {
                if (csToJsStructure[index].JsCode.Contains("\"{=INDEX=}\""))
                {
                    // The quoted "{=INDEX=}" placeholder becomes the parent element's rowIndex
                    // when defined, else a rowIndex variable, and a jQuery $this wrapper is
                    // prepended.
                    csToJsStructure[index].JsCode = "var $this = jQuery(this);\n" + csToJsStructure[index].JsCode;
                    csToJsStructure[index].JsCode = csToJsStructure[index].JsCode.Replace("\"{=INDEX=}\"", "this.parentNode != undefined && this.parentNode.rowIndex != undefined ? this.parentNode.rowIndex : rowIndex");
                }

                if (csToJsStructure[index].JsCode.Contains("val.Value"))
                {
                    // Each "val.Value" is rewritten as ScriptTagValues[GetKey(val)].
                    csToJsStructure[index].JsCode = csToJsStructure[index].JsCode.Replace("val.Value", "ScriptTagValues[GetKey(val)]");
                }

                if (csToJsStructure[index].JsCode.Contains("GetKey(\"val\")"))
                {
                    // GetKey("val") is changed to GetKey(val), so the variable val is passed
                    // instead of the string "val".
                    csToJsStructure[index].JsCode = csToJsStructure[index].JsCode.Replace("GetKey(\"val\")", "GetKey(val)");
                }
            }

            return csToJsStructure;
        }
    }
}
