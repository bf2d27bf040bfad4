/*
 * Rewrites script source text with plain string scanning and returns the changed text or
 * structure. ParseSplit turns each Split$$ call into a lower-case split call that keeps only its
 * first argument. parseOperationsEqualCsToJs expands compound assignments on
 * ScriptTagValues[GetKey(...)] entries into plain assignments. parseGraphicsFunctions renames
 * SVGraphics open and close calls. The three methods share no state and each works only on what it
 * is given; ParseSplit and the assignment rewrite skip characters inside double-quoted literals,
 * treating a quote after a backslash as escaped.
 */
#region Uses

using ConfigSuite;
using ConfigSuite.Security;
using DynamicExpresso;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Security.Policy;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using ContentControl = System.Windows.Controls.ContentControl;
using Image = System.Windows.Controls.Image;
using Panel = System.Windows.Controls.Panel;
using Timer = System.Windows.Forms.Timer;
#endregion

using Microsoft.Web.WebView2.Wpf;
using ScottPlot;
using System.CodeDom.Compiler;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography;
using WPFHelpers.Compilers;
#pragma warning disable IDE1006

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {

        /// <summary>
        /// Rewrites each Split$$ occurrence in turn, always the first one left in the text, until
        /// none remain or one cannot be matched to its parentheses.
        /// </summary>
        public string ParseSplit(string code)
        {
            if (code.Contains("Split$$"))
            {
                try
                {
                    int inicio, posinicpar, posfinpar, poscoma, posicion;
                    int cantparentesis;
                    char letra;
                    bool flag;

                    // Each pass removes at least the matched Split$$ token, so the loop ends; a
                    // break leaves that occurrence and any later ones unchanged.
                    while (code.Contains("Split$$"))
                    {
                        inicio = code.IndexOf("Split$$");
                        posinicpar = code.IndexOf("(", inicio);

                        // With no '(' after the token there is nothing to rewrite, and looping
                        // again would find the same occurrence forever.
                        if (posinicpar < 0)
                        {
                            break;
                        }

                        poscoma = -1;
                        flag = false;
                        cantparentesis = 0;
                        // The scan starts on the opening parenthesis itself, so the depth becomes
                        // 1 on the first character.
                        posicion = posinicpar;

                        while (posicion < code.Length)
                        {
                            letra = code[posicion];

                            // Quotes toggle the in-string flag so parentheses and commas inside
                            // literals do not count.
                            if ((letra == '"') && ((posicion == 0) || (code[posicion - 1] != '\\')))
                            {
                                flag = !(flag);
                            }
                            else if (!flag)
                            {
                                if (letra == '(')
                                {
                                    cantparentesis = cantparentesis + 1;
                                }
                                else if (letra == ')')
                                {
                                    cantparentesis = cantparentesis - 1;

                                    if (cantparentesis == 0)
                                    {
                                        break;
                                    }
                                }
                                else if ((letra == ',') && (cantparentesis == 1) && (poscoma < 0))
                                {
                                    // Only the first comma at depth 1 is kept; commas in nested
                                    // calls are at a deeper depth and are ignored.
                                    poscoma = posicion;
                                }
                            }

                            posicion = posicion + 1;
                        }

                        // This is the ')' that closes the opening parenthesis, found by the scan
                        // above, which also supplies the first comma position.
                        posfinpar = (posicion < code.Length) ? posicion : -1;

                        // Example: Split$$(a, ",") gives "(a" from the '(' to just before the
                        // comma, plus the text from ')' on, so it becomes split(a).
                        if ((poscoma >= 0) && (posfinpar > poscoma))
                        {
                            code = code.Substring(0, inicio) + "split" + code.Substring(posinicpar, poscoma - posinicpar) + code.Substring(posfinpar);
                        }
                        else if (posfinpar >= 0)
                        {
                            // With no top-level comma the whole parenthesized argument list,
                            // closing ')' included, is kept after the new name.
                            code = code.Substring(0, inicio) + "split" + code.Substring(posinicpar, posfinpar - posinicpar + 1) + code.Substring(posfinpar + 1);
                        }
                        else
                        {
                            // An unbalanced '(' leaves this occurrence as it is and stops all
                            // further rewriting.
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // If an exception occurs, the text rewritten up to that point is returned, because
            // code is reassigned on each pass.
            return code;


        }
        /// <summary>
        /// Rewrites every item's CsCode in place and returns the same structure that was passed in.
        /// </summary>
        public CsToJsStructure parseOperationsEqualCsToJs(CsToJsStructure csToJsObjects)
        {

            for (int i = 0; i < csToJsObjects.Count; i++)
            {
                CsToJsObject item;
                item = csToJsObjects[i];
                string senal = item.CsCode.Replace(" ", "");
                // The match is tested with spaces removed, but positions come from the unstripped
                // text, so a reference written with inner spaces gives -1 and no rewrite.
                if (senal.Contains("ScriptTagValues[GetKey("))
                {
                    try
                    {
                        // Occurrences are handled from last to first: each rewrite only changes
                        // text at or after inicio, so earlier positions stay valid.
                        int inicio = item.CsCode.LastIndexOf("ScriptTagValues[GetKey(");

                        while (inicio >= 0)
                        {
                            // Starting 20 characters in skips the '[' of ScriptTagValues[ and
                            // finds a '[' nested inside the GetKey arguments.
                            int fin = item.CsCode.IndexOf("[", (inicio + 20));
                            int posfin = item.CsCode.IndexOf("]", inicio);
                            int posigual = -1;
                            string operacion = "";

                            if ((fin > 0) && (fin < posfin))
                            {
                                // A nested '[' before the first ']' means that ']' closes the
                                // inner index, so the next ']' is taken as the end of the
                                // reference; only one nesting level is handled this way.
                                posfin = item.CsCode.IndexOf("]", (posfin + 1));
                            }

                            if (posfin >= 0)
                            {
                                int y = posfin + 1;
                                char j;

                                // After the reference, spaces are skipped, one of + - * / % must
                                // come first, then '=' after optional spaces; anything else, such
                                // as ++ or ==, leaves posigual at -1 and the text unchanged.
                                while (y < item.CsCode.Length)
                                {
                                    j = item.CsCode[y];

                                    if (string.IsNullOrEmpty(operacion))
                                    {
                                        if ((j == '+') || (j == '-') || (j == '*') || (j == '/') || (j == '%'))
                                        {
                                            operacion = j.ToString();
                                        }
                                        else if (j.ToString() != " ")
                                        {
                                            break;
                                        }
                                    }
                                    else if (j == '=')
                                    {
                                        posigual = y;
                                        break;
                                    }
                                    else if (j.ToString() != " ")
                                    {
                                        break;
                                    }
                                    y = y + 1;
                                }
                            }

                            // Example: ScriptTagValues[GetKey("a")] += 5; becomes
                            // ScriptTagValues[GetKey("a")] = ScriptTagValues[GetKey("a")] + (5);
                            if ((posigual > inicio) && (posigual < item.CsCode.Length))
                            {
                                string variable = item.CsCode.Substring(inicio, posfin + 1 - inicio);
                                // The right-hand side ends at the first ';' outside a string
                                // literal, or at the end of the text.
                                int posfinexpr = posigual + 1;
                                bool entexto = false;
                                while ((posfinexpr < item.CsCode.Length) && (entexto || (item.CsCode[posfinexpr] != ';')))
                                {
                                    if ((item.CsCode[posfinexpr] == '"') && (item.CsCode[posfinexpr - 1] != '\\'))
                                    {
                                        entexto = !(entexto);
                                    }
                                    posfinexpr = posfinexpr + 1;
                                }
                                // The ')' goes in first because it lies after inicio, so inserting
                                // it does not move inicio or posigual.
                                item.CsCode = item.CsCode.Insert(posfinexpr, ")");
                                // Removes from the tag reference through the '=' and rebuilds it.
                                // The right-hand side after '=' is kept, wrapped in parentheses.
                                item.CsCode = item.CsCode.Remove(inicio, ((posigual + 1) - inicio));
                                item.CsCode = item.CsCode.Insert(inicio, variable + " = " + variable + " " + operacion + " (");
                            }

                            // Searches backward from the current position for the next earlier
                            // reference.
                            inicio = item.CsCode.LastIndexOf("ScriptTagValues[GetKey(", inicio);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is logged and stops work on this item; changes already made
                        // to its CsCode stay, and the outer loop moves on to the next item.
                        Logger.Log(LogLevel.MessageSeverity.Error, ex);
                    }
                }

            }
            return csToJsObjects;
        }

        /// <summary>
        /// Renames each OpenGraphic form to Open and its matching CloseGraphic form to Close, but a
        /// close call is renamed only when the matching open call is also present in the text.
        /// </summary>
        public string parseGraphicsFunctions(string code)
        {

            if (code.Contains("SVGraphics.OpenGraphic1("))
            {
                code = code.Replace("SVGraphics.OpenGraphic1(", "SVGraphics.Open1(");
                if (code.Contains("SVGraphics.CloseGraphic1("))
                {
                    code = code.Replace("SVGraphics.CloseGraphic1(", "SVGraphics.Close1(");
                }

            }
            // The search text ends with "(", so OpenGraphic1( and OpenGraphic2( do not match here.
            if (code.Contains("SVGraphics.OpenGraphic("))
            {
                code = code.Replace("SVGraphics.OpenGraphic(", "SVGraphics.Open(");
                if (code.Contains("SVGraphics.CloseGraphic("))
                {
                    code = code.Replace("SVGraphics.CloseGraphic(", "SVGraphics.Close(");
                }
            }
            if (code.Contains("SVGraphics.OpenGraphic2("))
            {
                code = code.Replace("SVGraphics.OpenGraphic2(", "SVGraphics.Open2(");
                // OpenGraphic2 is paired with the unnumbered CloseGraphic, so the Close rename
                // here is the same one done for the unnumbered open call.
                if (code.Contains("SVGraphics.CloseGraphic("))
                {
                    code = code.Replace("SVGraphics.CloseGraphic(", "SVGraphics.Close(");
                }
            }

            return code;
        }
    }
}
