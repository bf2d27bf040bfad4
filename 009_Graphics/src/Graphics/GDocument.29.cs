/*
 * Rewrites the JavaScript side of a CsToJsStructure so that object properties are read through
 * getter calls and integers are parsed with parseInt. Both public methods return an empty
 * structure untouched; otherwise they run it through ConvertObjectCsToJs with a four-tab argument
 * and then edit each entry's JsCode in place by plain substring replacement.
 * ConvertAndReplaceObjectsProperties maps a fixed list of member names, such as .Width to
 * .get_Width(). ConvertAndReplaceInt only swaps System.Int32.Parse for parseInt. The replacements
 * run in a fixed order on the same string, so earlier rewrites decide what later checks can still
 * match.
 */
using Graphics.Objects;
using Kernel;
using Kernel.Logic;
using Editors;
using ConfigSuite.Security;
using Graphics.Objects.ChartObjects;
using Kernel.Tag;
using SYROZA.SymbolFactory.API;
using System.Collections.Concurrent;
using Graphics.Dialogs.Controls;
using Graphics.Objects.ScriptObjects;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Converts the structure, then turns each listed property access into a call on its
        /// getter. For example, "var w = rect.Width + 2;" becomes "var w = rect.get_Width() + 2;".
        /// The same structure instance that conversion returned is modified and returned.
        /// </summary>
        public WPFHelpers.Compilers.CsToJsStructure ConvertAndReplaceObjectsProperties(WPFHelpers.Compilers.CsToJsStructure csToJsStructure)
        {
            // An empty structure skips conversion entirely and comes back as the same object.
            if (csToJsStructure.Count == 0)
            {
                return csToJsStructure;
            }

            // The variable is reassigned, so every replacement below works on the converted result
            // rather than on the argument.
            csToJsStructure = ConvertObjectCsToJs(csToJsStructure, "\t\t\t\t");

            // Entries are visited by index because each JsCode string is replaced through the
            // indexer.
            for (var i = 0; i < csToJsStructure.Count; i++)
            {
                // Entries whose JsCode is null or empty have nothing to rewrite and are left as
                // they are.
                if (string.IsNullOrEmpty(csToJsStructure[i].JsCode))
                {
                    continue;
                }

                // Each Contains check only guards the Replace that follows; Replace rewrites every
                // occurrence in the string, not just the first.
                if (csToJsStructure[i].JsCode.Contains(".Source"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Source", ".get_Source()");

                }
                // This must stay ahead of the .IsChecked rule. After it runs, the text reads
                // ".get_IsCheckedInt()", which no longer contains ".IsChecked" because an
                // underscore, not a dot, now precedes the name. In the other order,
                // ".IsCheckedInt" would become ".get_IsChecked()Int".
                if (csToJsStructure[i].JsCode.Contains(".IsCheckedInt"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsCheckedInt", ".get_IsCheckedInt()");
                }
                // Matching is by raw substring with no word boundary, so any member whose name
                // starts with IsChecked and is still preceded by a dot is caught here.
                if (csToJsStructure[i].JsCode.Contains(".IsChecked"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsChecked", ".get_IsChecked()");

                }
                if (csToJsStructure[i].JsCode.Contains(".IsVisible"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsVisible", ".get_IsVisible()");

                }
                if (csToJsStructure[i].JsCode.Contains(".PlotAreaColor"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".PlotAreaColor", ".get_PlotAreaColor()");

                }
                if (csToJsStructure[i].JsCode.Contains(".ShowGridBorder"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".ShowGridBorder", ".get_ShowGridBorder()");
                }
                if (csToJsStructure[i].JsCode.Contains(".ShowVerticalLines"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".ShowVerticalLines", ".get_ShowVerticalLines()");
                }
                if (csToJsStructure[i].JsCode.Contains(".ShowHorizontalLines"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".ShowHorizontalLines", ".get_ShowHorizontalLines()");
                }
                // After ".Width" becomes ".get_Width()", the inserted name sits after an
                // underscore. Later rules therefore cannot match it a second time.
                if (csToJsStructure[i].JsCode.Contains(".Width"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Width", ".get_Width()");
                }
                if (csToJsStructure[i].JsCode.Contains(".Height"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Height", ".get_Height()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Children"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Children", ".get_Children()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Screen"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Screen", ".get_Screen()");
                }

                if (csToJsStructure[i].JsCode.Contains(".DepthIndex"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".DepthIndex", ".get_DepthIndex()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Items"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Items", ".get_Items()");
                }

                if (csToJsStructure[i].JsCode.Contains(".SelectedIndex"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedIndex", ".get_SelectedIndex()");
                }

                if (csToJsStructure[i].JsCode.Contains(".SelectedArrayIndex"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedArrayIndex", ".get_SelectedArrayIndex()");
                }

                // The leading underscore is part of the matched name, so the result has a double
                // underscore: "._Points" becomes ".get__Points()".
                if (csToJsStructure[i].JsCode.Contains("._Points"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace("._Points", ".get__Points()");
                }

                // Running .Text before .SelectedText does no harm. In ".SelectedText" the word
                // Text follows a letter rather than a dot, so this rule leaves it for the
                // SelectedText rule below.
                if (csToJsStructure[i].JsCode.Contains(".Text"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Text", ".get_Text()");
                }

                if (csToJsStructure[i].JsCode.Contains(".SelectedText"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedText", ".get_SelectedText()");
                }

                if (csToJsStructure[i].JsCode.Contains(".SelectedLine"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedLine", ".get_SelectedLine()");
                }

                // This must run before the .Title rule, for the same prefix reason as
                // IsCheckedInt. Otherwise ".TitleHorizontalAlignment" would turn into
                // ".get_Title()HorizontalAlignment".
                if (csToJsStructure[i].JsCode.Contains(".TitleHorizontalAlignment"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".TitleHorizontalAlignment", ".get_TitleHorizontalAlignment()");
                }

                // When adding a new name here, place any longer name that starts with an existing
                // shorter one above that shorter rule.
                if (csToJsStructure[i].JsCode.Contains(".Title"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Title", ".get_Title()");
                }

                if (csToJsStructure[i].JsCode.Contains(".ShowVerticalLines"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".ShowVerticalLines", ".get_ShowVerticalLines()");
                }

                if (csToJsStructure[i].JsCode.Contains(".IsEnabled"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsEnabled", ".get_IsEnabled()");
                }

                if (csToJsStructure[i].JsCode.Contains(".FontColor"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".FontColor", ".get_FontColor()");
                }

                if (csToJsStructure[i].JsCode.Contains(".ColumnIndex"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".ColumnIndex", ".get_ColumnIndex()");
                }

                if (csToJsStructure[i].JsCode.Contains(".RowIndex"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".RowIndex", ".get_RowIndex()");
                }

                if (csToJsStructure[i].JsCode.Contains(".SelectedGridIndex"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedGridIndex", ".get_SelectedGridIndex()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Angle"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Angle", ".get_Angle()");
                }

                // ".Left" and ".Top" are matched as prefixes, like the other rules, so any longer
                // member starting with them after a dot is rewritten too.
                if (csToJsStructure[i].JsCode.Contains(".Left"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Left", ".get_Left()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Top"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Top", ".get_Top()");
                }

                if (csToJsStructure[i].JsCode.Contains(".BackgroundColor"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".BackgroundColor", ".get_BackgroundColor()");
                }

                // The X1, X2, Y1 and Y2 rules are independent of one another, since none is a
                // prefix of another.
                if (csToJsStructure[i].JsCode.Contains(".X1"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".X1", ".get_X1()");
                }

                if (csToJsStructure[i].JsCode.Contains(".X2"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".X2", ".get_X2()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Y1"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Y1", ".get_Y1()");
                }

                if (csToJsStructure[i].JsCode.Contains(".Y2"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Y2", ".get_Y2()");
                }
            }

            // The returned reference is the converted structure, with all getter rewrites applied
            // to its entries.
            return csToJsStructure;
        }

        /// <summary>
        /// Converts the structure, then replaces each System.Int32.Parse with the JavaScript
        /// parseInt. For example, "n = System.Int32.Parse(s);" becomes "n = parseInt(s);".
        /// </summary>
        public WPFHelpers.Compilers.CsToJsStructure ConvertAndReplaceInt(WPFHelpers.Compilers.CsToJsStructure csToJsStructure)
        {
            // As in the property method, an empty structure is returned unchanged without
            // conversion.
            if (csToJsStructure.Count == 0)
            {
                return csToJsStructure;
            }

            // Uses the same four-tab argument as ConvertAndReplaceObjectsProperties, so both
            // methods produce the same converted code before their own replacements.
            csToJsStructure = ConvertObjectCsToJs(csToJsStructure, "\t\t\t\t");

            for (var i = 0; i < csToJsStructure.Count; i++)
            {
                // Only the fully qualified form is matched, so a bare "Int32.Parse" or "int.Parse"
                // is left unchanged.
                if (csToJsStructure[i].JsCode.Contains("System.Int32.Parse"))
                {
                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace("System.Int32.Parse", "parseInt");
                }
            }

            return csToJsStructure;
        }
    }
}
