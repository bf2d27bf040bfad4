/*
 * Post-processes a structure of C#-to-JavaScript script entries by running the object and integer
 * conversions, then rewriting tokens in each entry's JsCode so the scripts resolve a row index and
 * tag values at run time.
 */
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Editors;
using Kernel;
using System.Windows;
using Kernel.Tag;
using WPFHelpers.Compilers;
using ConfigSuite.Security;
using WPFHelpers;
using Kernel.Logic;

namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {

		public CsToJsStructure ConvertAndReplaceToken(CsToJsStructure csToJsStructure)
		{

			// An empty structure is returned unchanged, with neither conversion run.
			if (csToJsStructure.Count > 0)
			{
				// Object conversion runs before integer conversion, and each returned structure
				// replaces the one held.
				csToJsStructure = ConvertObjectCsToJs(csToJsStructure, "				");
				csToJsStructure = ConvertAndReplaceInt(csToJsStructure);
				for (int i = 0; i < csToJsStructure.Count; i++)
				{
					if (csToJsStructure[i].JsCode.Contains(@"""{=INDEX=}"""))
					{
						csToJsStructure[i].JsCode = "var $this = jQuery(this);\n" + csToJsStructure[i].JsCode;
						// The quoted token becomes the parent node's rowIndex when it is defined,
						// or else a rowIndex variable from the surrounding script.
						csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(@"""{=INDEX=}""", @"this.parentNode != undefined && this.parentNode.rowIndex != undefined ? this.parentNode.rowIndex : rowIndex");
					}
                    
                            if (csToJsStructure[i].JsCode.Contains(@"val.Value"))
                            {
                                // Every val.Value is read from ScriptTagValues, keyed by
                                // GetKey(val).
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(@"val.Value", @"ScriptTagValues[GetKey(val)]");
                            }

                        if (csToJsStructure[i].JsCode.Contains(@"GetKey(""val"")"))
                        {
                            // The quotes are removed so that GetKey receives the val variable and
                            // not the literal string.
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace("GetKey(\"val\")", "GetKey(val)");                      
                        }
				}

			}
			return csToJsStructure;
        }
	}
}
