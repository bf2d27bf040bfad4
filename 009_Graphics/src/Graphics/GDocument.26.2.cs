/*
 * Rewrites the JavaScript text held in a CsToJsStructure after ConvertObjectCsToJs has produced
 * it. It either turns property reads into getter calls, or swaps one C# parse call for its
 * JavaScript counterpart. Both public methods pass the structure through ConvertObjectCsToJs with
 * the same four-tab argument. They then walk each entry and apply plain ordinal string
 * replacements to its JsCode in place. An empty structure is returned as is, and entries whose
 * JsCode is null or empty are skipped. The rewriting is purely textual, so the order of the
 * replacements decides which name wins when one name begins with another.
 */
using System;
using System.Linq;
using System.Windows;
using Graphics.Objects;
using Graphics.Enums;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using Kernel;
using Editors;
using WPFHelpers.Compilers;
using Kernel.Logic;
using ConfigSuite.Security;
using ICSharpCode.AvalonEdit.Highlighting;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.CSharp;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using Kernel.Tag;
using Messages.Admin;
using Color = System.Windows.Media.Color;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, Graphics.Objects.ScriptObjects.IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Turns each listed property access into a getter call on every entry's JsCode, replacing
        /// all occurrences of each name. Example: "btn.Left + btn.Width" becomes "btn.get_Left() +
        /// btn.get_Width()". Entries are changed in place, and the structure returned by
        /// ConvertObjectCsToJs is handed back, so callers should use the return value rather than
        /// their own reference.
        /// </summary>
        public CsToJsStructure ConvertAndReplaceObjectsProperties(CsToJsStructure csToJsStructure)
        {
            // A null argument throws here on the Count read. An empty one skips the conversion
            // call entirely and comes back unchanged.
            if (csToJsStructure.Count > 0)
            {
                // The converted structure replaces the argument, so the loop below rewrites what
                // ConvertObjectCsToJs returned, not the input.
                csToJsStructure = ConvertObjectCsToJs(csToJsStructure, "\t\t\t\t");

                for (int i = 0; i < csToJsStructure.Count; i++)
                {
                    // Null or empty JsCode is left as is; calling Contains or Replace on a null
                    // string would throw.
                    if (!string.IsNullOrEmpty(csToJsStructure[i].JsCode))
                    {
                        // Each rewritten form starts with ".get_", so a later check for the same
                        // name no longer matches it. Running this pass twice does not wrap a
                        // getter a second time.
                        // ".TitleHorizontalAlignment" has to be replaced before ".Title". Otherwise it
                        // would become ".get_Title()HorizontalAlignment".
                        if (csToJsStructure[i].JsCode.Contains(".TitleHorizontalAlignment"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".TitleHorizontalAlignment", ".get_TitleHorizontalAlignment()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".Title"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Title", ".get_Title()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".BackgroundColor"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".BackgroundColor", ".get_BackgroundColor()");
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
                        // ".IsCheckedInt" is rewritten here, well before the ".IsChecked" step
                        // further down. ".get_IsCheckedInt()" no longer holds ".IsChecked" after a
                        // dot, so it is not turned into ".get_IsChecked()Int".
                        if (csToJsStructure[i].JsCode.Contains(".IsCheckedInt"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsCheckedInt", ".get_IsCheckedInt()");
                        }
                        // A match needs the dot right before the name, so ".SelectedText" does not
                        // hit this check: its "Text" follows a "d". It is rewritten by its own
                        // step below.
                        if (csToJsStructure[i].JsCode.Contains(".Text"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Text", ".get_Text()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".FontColor"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".FontColor", ".get_FontColor()");
                        }
                        // The outer test only groups the two names. Each inner test decides its
                        // own replacement, so a line holding only ".Top" gets just that one
                        // rewritten.
                        if (csToJsStructure[i].JsCode.Contains(".Left") || csToJsStructure[i].JsCode.Contains(".Top"))
                        {
                            if (csToJsStructure[i].JsCode.Contains(".Left"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Left", ".get_Left()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".Top"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Top", ".get_Top()");
                            }
                        }
                        if (csToJsStructure[i].JsCode.Contains(".Width") || csToJsStructure[i].JsCode.Contains(".Height"))
                        {
                            if (csToJsStructure[i].JsCode.Contains(".Width"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Width", ".get_Width()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".Height"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Height", ".get_Height()");
                            }
                        }
                        if (csToJsStructure[i].JsCode.Contains(".Source"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Source", ".get_Source()");
                        }

                        // Within this group ".Screen" is rewritten first. The three names share no
                        // leading part, so their order here does not change the result.
                        if (csToJsStructure[i].JsCode.Contains(".IsEnabled") || csToJsStructure[i].JsCode.Contains(".IsVisible") || csToJsStructure[i].JsCode.Contains(".Screen"))
                        {
                            if (csToJsStructure[i].JsCode.Contains(".Screen"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Screen", ".get_Screen()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".IsEnabled"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsEnabled", ".get_IsEnabled()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".IsVisible"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsVisible", ".get_IsVisible()");
                            }
                        }

                        // Example: "cb.IsChecked" becomes "cb.get_IsChecked()". Text already
                        // rewritten as ".get_IsCheckedInt()" is left alone, since it has no
                        // ".IsChecked" directly after a dot.
                        if (csToJsStructure[i].JsCode.Contains(".IsChecked"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".IsChecked", ".get_IsChecked()");
                        }

                        if (csToJsStructure[i].JsCode.Contains(".SelectedText"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedText", ".get_SelectedText()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".SelectedLine"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedLine", ".get_SelectedLine()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".SelectedIndex"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedIndex", ".get_SelectedIndex()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".SelectedNotationIndex"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedNotationIndex", ".get_SelectedNotationIndex()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".SelectedGridIndex"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedGridIndex", ".get_SelectedGridIndex()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".SelectedArrayIndex"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".SelectedArrayIndex", ".get_SelectedArrayIndex()");
                        }
                        // "._Points" keeps its underscore, so the getter name comes out with two
                        // underscores: ".get__Points()".
                        if (csToJsStructure[i].JsCode.Contains("._Points"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace("._Points", ".get__Points()");
                        }
                        // The single | operator evaluates both sides but gives the same truth
                        // value as ||. The block is therefore entered when any of the seven names
                        // appears, and each name is then replaced only if its own check below
                        // succeeds.
                        if (csToJsStructure[i].JsCode.Contains(".X1") | csToJsStructure[i].JsCode.Contains(".Y1") ||
                            csToJsStructure[i].JsCode.Contains(".X2") | csToJsStructure[i].JsCode.Contains(".Y2") ||
                            csToJsStructure[i].JsCode.Contains(".DepthIndex") || csToJsStructure[i].JsCode.Contains(".ColumnIndex")
                            || csToJsStructure[i].JsCode.Contains(".RowIndex"))
                        {
                            if (csToJsStructure[i].JsCode.Contains(".X1"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".X1", ".get_X1()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".Y1"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Y1", ".get_Y1()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".X2"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".X2", ".get_X2()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".Y2"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Y2", ".get_Y2()");
                            }
                            if (csToJsStructure[i].JsCode.Contains(".DepthIndex"))
                            {
                                csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".DepthIndex", ".get_DepthIndex()");
                            }
                            // This nested test repeats the grouping. ".ColumnIndex" and
                            // ".RowIndex" are independent, and each is rewritten when present.
                            if (csToJsStructure[i].JsCode.Contains(".RowIndex") || csToJsStructure[i].JsCode.Contains(".ColumnIndex"))
                            {
                                if (csToJsStructure[i].JsCode.Contains(".ColumnIndex"))
                                {
                                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".ColumnIndex", ".get_ColumnIndex()");
                                }
                                if (csToJsStructure[i].JsCode.Contains(".RowIndex"))
                                {
                                    csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".RowIndex", ".get_RowIndex()");
                                }
                            }

                        }
                        // These last three steps run after all the others. Every earlier output
                        // has the form ".get_Name()", so none of them places ".Items", ".Angle" or
                        // ".Children" after a dot. These steps see only names from the original
                        // text.
                        if (csToJsStructure[i].JsCode.Contains(".Items"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Items", ".get_Items()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".Angle"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Angle", ".get_Angle()");
                        }
                        if (csToJsStructure[i].JsCode.Contains(".Children"))
                        {
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace(".Children", ".get_Children()");
                        }
                    }
                }
            }
            // Returns the converted structure even when no entry matched any name.
            return csToJsStructure;
        }

        /// <summary>
        /// Replaces the fully qualified call System.Int32.Parse with JavaScript's parseInt in each
        /// entry's JsCode, after running ConvertObjectCsToJs. Example: "var n =
        /// System.Int32.Parse(s);" becomes "var n = parseInt(s);". Shorter spellings such as
        /// Int32.Parse or int.Parse do not match this text and stay as they are.
        /// </summary>
        public CsToJsStructure ConvertAndReplaceInt(CsToJsStructure csToJsStructure)
        {
            // As in ConvertAndReplaceObjectsProperties, an empty structure skips the conversion
            // and a null one throws on Count.
            if (csToJsStructure.Count > 0)
            {
                // This calls ConvertObjectCsToJs on its own. A structure passed through both
                // public methods goes through that conversion once per call.
                csToJsStructure = ConvertObjectCsToJs(csToJsStructure, "\t\t\t\t");
                for (int i = 0; i < csToJsStructure.Count; i++)
                {
                    if (!string.IsNullOrEmpty(csToJsStructure[i].JsCode))
                    {
                        if (csToJsStructure[i].JsCode.Contains("System.Int32.Parse"))
                        {
                            // Replace swaps every occurrence in the entry at once, so several
                            // parse calls in one entry all change.
                            csToJsStructure[i].JsCode = csToJsStructure[i].JsCode.Replace("System.Int32.Parse", "parseInt");
                        }
                    }
                }
            }
            return csToJsStructure;
        }
    }
}
