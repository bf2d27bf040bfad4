/*
 * Locates a recipe line in the editor's document by checking up to three anchor texts at fixed
 * line offsets from a candidate paragraph, then reads values from that line into runtime tags or
 * writes tag values back into its text. GetAnchorLine only reports the matching line index.
 * SetTagIntoAnchor resolves the tag, tries the item's stored line first and otherwise scans every
 * block, handing each candidate to SetTAnchorv2. SetTAnchorv2 repeats the anchor check, flattens
 * the tag into a list of scalar tags by TypeIndex, and walks tokens and lines to match each one.
 * All three methods index the shared _blocks list, which is filled from the document once and then
 * reused, so every line number here is an index into that cached list.
 */
using System.Collections.Generic;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using ConfigSuite.Internationalization;
using RecipeEditor.Objects.Properties;
using System.Text;
using System.Threading;
using System;
using WPFHelpers.Converters;

namespace RecipeEditor
{
    /// <summary>
    /// The RecipeDocument class is derived from the AbstractDocument.
    /// </summary>
    public partial class RecipeDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Gets the index of the anchor line.
        /// </summary>
        /// <param name="oEditor">The o editor.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public int GetAnchorLine(RichTextBox oEditor, SmartItem item)
        {
            // Exactly three anchors are required; any other count yields -1 before _blocks is
            // touched.
            if (item.Anchors.Count != 3) return -1;

            #region --- Anchor Check ---
            // Each anchor carries an expected text, a line offset relative to the item line being
            // searched for, and a token index within that anchor line.
            string sLineAnchor1 = item.Anchors[0].Anchor;
            string sLineAnchor2 = item.Anchors[1].Anchor;
            string sLineAnchor3 = item.Anchors[2].Anchor;

            int nAnchor1Line = item.Anchors[0].Line;
            int nAnchor2Line = item.Anchors[1].Line;
            int nAnchor3Line = item.Anchors[2].Line;

            int nAnchor1Token = item.Anchors[0].Token;
            int nAnchor2Token = item.Anchors[1].Token;
            int nAnchor3Token = item.Anchors[2].Token;

            //Get only blocks once to the movement in the document
            if (_blocks == null || ProjectSettingsHandler.IsUnitTest)
                _blocks = oEditor.Document.Blocks.ToList();

            int nMaxBlocks = _blocks.Count;

            for (int i = 0; i < nMaxBlocks; i++)
            {
                Block line = _blocks[i];

                // Only a paragraph can stand as the first anchor's line; tables, lists and other
                // blocks are skipped even when the first anchor text is empty.
                if (!(line is Paragraph))
                    continue;

                int nLimit = (_blocks.IndexOf(line) - nAnchor1Line);

                Block possibleLine = null;

                // An empty anchor text disables that check. An anchor line that falls outside the
                // block list is also left unchecked and counts as a match.
                if (!String.IsNullOrEmpty(sLineAnchor1))
                {
                    possibleLine = ((nLimit + nAnchor1Line) >= 0) && ((nLimit + nAnchor1Line) < nMaxBlocks) ? _blocks[(nLimit + nAnchor1Line)] : null;

                    //Check if the anchor line is correct
                    if (possibleLine != null && GetElementAt(possibleLine, nAnchor1Token, false).ToString() != sLineAnchor1)
                        continue;
                }
                possibleLine = null;

                if (!String.IsNullOrEmpty(sLineAnchor2))
                {
                    // Any mismatch abandons this candidate and moves on to the next paragraph.
                    possibleLine = ((nLimit + nAnchor2Line) >= 0) && ((nLimit + nAnchor2Line) < nMaxBlocks) ? _blocks[(nLimit + nAnchor2Line)] : null;

                    //Check if the anchor line is correct
                    if (possibleLine != null && GetElementAt(possibleLine, nAnchor2Token, false).ToString() != sLineAnchor2)
                        continue;
                }
                possibleLine = null;

                if (!String.IsNullOrEmpty(sLineAnchor3))
                {
                    possibleLine = ((nLimit + nAnchor3Line) >= 0) && ((nLimit + nAnchor3Line) < nMaxBlocks) ? _blocks[(nLimit + nAnchor3Line)] : null;

                    //Check if the anchor line is correct
                    if (possibleLine != null && GetElementAt(possibleLine, nAnchor3Token, false).ToString() != sLineAnchor3)
                        continue;
                }
                possibleLine = null;

                // The candidate is returned only if it lies inside the block list itself; it need
                // not be a paragraph. Otherwise scanning goes on, and the first candidate in block
                // order wins.
                Block foundLine = nLimit >= 0 && nLimit < nMaxBlocks ? _blocks[nLimit] : null;

                if (foundLine != null)
                    return nLimit;
            }
            #endregion

            // -1 means no paragraph satisfied all anchors with an in-range candidate line.
            return -1;
        }

        /// <summary>
        /// Reads or writes the tag value at the line found through the anchors.
        /// </summary>
        /// <param name="oEditor">The o editor.</param>
        /// <param name="item">The name.</param>
        /// <param name="m_list">The m_list.</param>
        /// <param name="m_bDeserialize">if set to <c>true</c> [m_b deserialize].</param>
        private void SetTagIntoAnchor(RichTextBox oEditor, SmartItem item, List<AnchorItem> m_list, bool m_bDeserialize)
        {
            String sTag = item.Tag;
            bool keepIndentation = item.KeepIndentation;


            // Tag names are looked up with a leading '@'; the prefix is added when the item stores
            // the bare name.
            if (!sTag.StartsWith('@'.ToString()))
                sTag = "@" + sTag;

            // When no runtime tag matches the name, the method returns without logging anything.
            ITypeString runtimeTag = TagManager.GetRuntimeTagFromTagName(sTag);

            if (runtimeTag != null)
            {
                bool fAnyChanges = false;

                // The anchor list must hold exactly three entries because SetTAnchorv2 reads
                // indices 0 to 2. Other counts are logged as an invalid tag, with the '@' removed
                // from the name.
                if (m_list.Count == 3)
                {
                    //Get only blocks once to the movement in the document
                    if (_blocks == null || ProjectSettingsHandler.IsUnitTest)
                        _blocks = oEditor.Document.Blocks.ToList();

                    int nMaxBlocks = _blocks.Count;


                    // The item's stored line is tried first as the candidate, provided it lies
                    // inside the cached blocks; a hit there avoids the full scan.
                    if (item.Line >= 0 && item.Line < nMaxBlocks)
                    {
                        SetTAnchorv2(oEditor, item, runtimeTag, _blocks[item.Line], item.Line, m_list, m_bDeserialize, ref fAnyChanges);
                    }



                    if (!fAnyChanges)
                    {
                        // Otherwise every block is offered in order as the candidate item line,
                        // stopping at the first one SetTAnchorv2 reports as used. Non-paragraph
                        // blocks are rejected inside that method.
                        for (int i = 0; i < nMaxBlocks; i++)
                        {
                            var line = _blocks[i];
                            SetTAnchorv2(oEditor, item, runtimeTag, line, i, m_list, m_bDeserialize, ref fAnyChanges);

                            if (fAnyChanges) break;
                        }
                    }

                    // If fAnyChanges is still false, no candidate passed the anchors and reached a
                    // value. The warning names the direction as Write when m_bDeserialize is true,
                    // because that path writes tag values into the text, and as Read otherwise.
                    if (!fAnyChanges)
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.WARN, RuntimeSource.CADRuntime, string.Format(StringTable.SmartRecipe_AnchorNotFound, m_bDeserialize ? StringTable.SmartRecipe_Write : StringTable.SmartRecipe_Read, sTag, FullNameDocument));
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.WARN, RuntimeSource.CADRuntime, String.Format(StringTable.SmartRecipe_InvalidTag, sTag.StartsWith('@'.ToString()) ? sTag.Substring(1) : sTag));
                }
            }
            sTag = null;
        }

        /// <summary>
        /// Settag with anchor in a safe way, no <see cref="List{T}"/> deep copy.
        /// </summary>
        /// <param name="oEditor"></param>
        /// <param name="item"></param>
        /// <param name="runtimeTag"></param>
        /// <param name="foundLine"></param>
        /// <param name="i"></param>
        /// <param name="m_list"></param>
        /// <param name="m_bDeserialize"></param>
        /// <param name="fAnyChanges"></param>
        private void SetTAnchorv2(RichTextBox oEditor, SmartItem item, ITypeString runtimeTag, Block foundLine, int i, List<AnchorItem> m_list, bool m_bDeserialize, ref bool fAnyChanges)
        {
            // hasFound makes sure that only the first changed value in this call is stored in
            // item.ValueAnchored.
            bool hasFound = false;
            // Unlike GetAnchorLine, the anchors come from m_list and i is the candidate item line
            // directly, so anchor n is checked at i plus its line offset.
            string sLineAnchor1 = m_list[0].Anchor;
            string sLineAnchor2 = m_list[1].Anchor;
            string sLineAnchor3 = m_list[2].Anchor;

            int nAnchor1Line = m_list[0].Line;
            int nAnchor2Line = m_list[1].Line;
            int nAnchor3Line = m_list[2].Line;
            int nAnchor1Token = m_list[0].Token;
            int nAnchor2Token = m_list[1].Token;
            int nAnchor3Token = m_list[2].Token;

            int nMaxBlocks = _blocks.Count;


            var line = foundLine;
            // Only a paragraph is accepted as the item line. Any other block leaves fAnyChanges
            // untouched, so the caller's scan moves on.
            if (line is Paragraph)
            {
                int posline = i;

                Block possibleLine = null;

                if (!String.IsNullOrEmpty(sLineAnchor1))
                {
                    int lim1 = posline + nAnchor1Line; ;

                    possibleLine = lim1 >= 0 && lim1 < nMaxBlocks ? _blocks[lim1] : null;
                    //Check if the anchor line is correct
                    if (possibleLine != null)
                    {
                        if (GetElementAt(possibleLine, nAnchor1Token, false).ToString() != sLineAnchor1)
                        {

                            // A mismatch returns early without setting fAnyChanges, which tells
                            // SetTagIntoAnchor to try the next block.
                            return;
                        }
                    }
                    possibleLine = null;
                }
                possibleLine = null;

                if (!String.IsNullOrEmpty(sLineAnchor2))
                {
                    int lim2 = posline + nAnchor2Line;

                    possibleLine = lim2 >= 0 && lim2 < nMaxBlocks ? _blocks[lim2] : null;

                    //Check if the anchor line is correct
                    if (possibleLine != null)
                    {
                        if (GetElementAt(possibleLine, nAnchor2Token, false).ToString() != sLineAnchor2)
                        {

                            return;
                        }
                    }
                    possibleLine = null;
                }
                possibleLine = null;

                if (!String.IsNullOrEmpty(sLineAnchor3))
                {
                    int lim3 = posline + nAnchor3Line;

                    possibleLine = lim3 >= 0 && lim3 < nMaxBlocks ? _blocks[lim3] : null;

                    //Check if the anchor line is correct
                    if (possibleLine != null)
                    {
                        if (GetElementAt(possibleLine, nAnchor3Token, false).ToString() != sLineAnchor3)
                        {

                            return;
                        }
                    }
                    possibleLine = null;
                }
                possibleLine = null;

                // Quant1 is the count per line and Quant2 the number of lines used for tables.
                // UntilEnd1 and UntilEnd2 replace them with counts measured in the editor.
                int nQuant1 = item.Quant1;
                int nQuant2 = item.Quant2;

                foundLine = posline >= 0 && posline < nMaxBlocks ? _blocks[posline] : null;

                if (foundLine != null)
                {

                    List<ITag> ltag = new List<ITag>();
                    // TypeIndex picks the shape: 0 is one value, 1 and 2 are arrays of nQuant1
                    // elements, and 3 is a table. Each shape is flattened into ltag in the same
                    // order the values are matched below.
                    if (item.TypeIndex == 0)
                    {
                        // A scalar that is not an ITag leaves ltag empty, so nothing is read or
                        // written and fAnyChanges stays false.
                        if (runtimeTag is ITag _tag)
                            ltag.Add(_tag);
                    }
                    else if (item.TypeIndex == 1)
                    {
                        if (item.UntilEnd1)
                            nQuant1 = GetNumberOfColumnsTokens(item.Line, item.Token, oEditor);

                        GenerateArray(runtimeTag, nQuant1, ltag); // we're adding all the elements in array as a tag in the list
                    }
                    else if (item.TypeIndex == 2)
                    {
                        if (item.UntilEnd1)
                            nQuant1 = GetNumberOfColumnsTokens(item.Line, item.Token, oEditor);

                        GenerateArray(runtimeTag, nQuant1, ltag); // we're adding all the elements in array as a tag in the list
                    }
                    else if (item.TypeIndex == 3)
                    {
                        if (item.UntilEnd1)
                            nQuant1 = GetNumberOfColumnsTokens(item.Line, item.Token, oEditor);

                        if (item.UntilEnd2)
                            nQuant2 = GetNumberOfLineTokens(item.Line, item.Token, oEditor);

                        // A two-dimensional vector is taken row by row, and indices beyond its
                        // actual lengths are skipped. As a result, ltag may be shorter than
                        // nQuant1 times nQuant2.
                        if (runtimeTag is Vector2Dim _v2d)
                        {
                            for (int L = 0; L < nQuant2; L++)
                            {
                                for (int C = 0; C < nQuant1; C++)
                                {
                                    if (_v2d.GetLength(0) > L && _v2d.GetLength(1) > C)
                                    {
                                        List<ITag> ltag2 = new List<ITag>();

                                        GenerateArray(_v2d[L, C], 1, ltag2);

                                        ltag.AddRange(ltag2);
                                    }
                                }
                            }
                        }
                        else
                            GenerateArray(runtimeTag, item.Quant1 * item.Quant2, ltag); // we're adding all the elements in array as a tag in the list
                    }

                    // nOffsetLine counts tokens along the line for type 1 and lines down from the
                    // item line for type 2. For type 3 it counts the column within the current
                    // row, while nOffsetLine2 counts rows.
                    int nOffsetLine = 0;
                    int nOffsetLine2 = 0;

                    foreach (ITag tag in ltag)
                    {
                        object oValue = null;
                        if (item.TypeIndex == 0)
                        {
                            oValue = GetElementAt(foundLine, item.Token, m_bDeserialize);
                        }
                        else if (item.TypeIndex == 1)
                        {
                            // Type 1 reads consecutive tokens on one line: with item.Token 2, the
                            // elements map to tokens 2, 3, 4 and so on.
                            oValue = GetElementAt(foundLine, item.Token + nOffsetLine, m_bDeserialize);
                            nOffsetLine++;
                        }
                        else if (item.TypeIndex == 2)
                        {
                            // Type 2 reads the same token on consecutive lines, starting with the
                            // item line itself. When a line falls past the document end, that tag
                            // is skipped and nOffsetLine does not advance, so every later element
                            // is skipped as well.
                            if (nOffsetLine != 0)
                            {
                                foundLine = posline + nOffsetLine >= 0 && posline + nOffsetLine < nMaxBlocks ? _blocks[posline + nOffsetLine] : null;
                                if (foundLine == null)
                                    continue;
                            }
                            oValue = GetElementAt(foundLine, item.Token, m_bDeserialize);
                            nOffsetLine++;
                        }
                        else if (item.TypeIndex == 3)
                        {
                            // Once a table row has used nQuant1 columns, the position wraps to
                            // token 0 of the next line. With nQuant1 = 3, the fourth tag reads
                            // line +1 at item.Token. Rows past the document end are skipped: a tag
                            // after a skipped one wraps again, onto a line that is past the end too.
                            if (nOffsetLine > (nQuant1 - 1) || foundLine == null)
                            {
                                nOffsetLine = 0;
                                nOffsetLine2++;
                                foundLine = posline + nOffsetLine2 >= 0 && posline + nOffsetLine2 < nMaxBlocks ? _blocks[posline + nOffsetLine2] : null;
                                if (foundLine == null)
                                    continue;
                            }

                            oValue = GetElementAt(foundLine, item.Token + nOffsetLine, m_bDeserialize);
                            nOffsetLine++;
                        }

                        // With m_bDeserialize false, the value read from the line is stored in the
                        // tag, and that assignment marks the line as used.
                        if (!m_bDeserialize)
                        {
                            tag.Value.Value = oValue;
                            fAnyChanges = true;
                        }
                        else
                        {
                            String strVal = tag.Value.ValueString;
                            // For float tags, the text is produced from ValueReal by
                            // ExponentialToDoubleConverter under the current thread culture,
                            // replacing ValueString.
                            if (tag.Type == EnumTagType.Float)
                            {
                                ExponentialToDoubleConverter exponentialToDoubleConverter = new ExponentialToDoubleConverter();
                                strVal = exponentialToDoubleConverter.Convert(tag.Value.ValueReal, typeof(int), null, Thread.CurrentThread.CurrentCulture).ToString();
                            }


                            StringBuilder sb = new StringBuilder(strVal);
                            strVal = "";
                            // The value text is cut at the first character found in _nullChars,
                            // so that characters in that set cannot enter the written text.
                            for (int ni = 0; ni < sb.Length; ni++)
                            {
                                if (_nullChars.Contains(sb[ni])) break;
                                else strVal += sb[ni].ToString();
                            }
                            sb = null;

                            // When writing, GetElementAt yields the field's place as three
                            // integers: start within the run, width, and the inline's index in the
                            // paragraph. Any other result, or any negative entry, writes nothing.
                            if (oValue is int[] arrayValues && arrayValues.Length == 3)
                            {
                                int aPosition = arrayValues[0];
                                int aQuant = arrayValues[1];
                                int aColumnPos = arrayValues[2];

                                if (aPosition >= 0 && aQuant >= 0 && aColumnPos >= 0)
                                {
                                    var paragraph = foundLine as Paragraph;

                                    if (paragraph != null)
                                    {

                                        var oInlines = paragraph.Inlines.ElementAt(aColumnPos);

                                        // Only a Run can be edited; any other inline at that index
                                        // leaves both the text and fAnyChanges unchanged.
                                        var oRun = oInlines as Run;
                                        bool isError = false;

                                        if (oRun != null)
                                        {
                                            // A value emptied by the _nullChars cut is reported
                                            // and not written, though the line still counts as
                                            // used.
                                            if (String.IsNullOrEmpty(strVal))
                                                RuntimeLogger.Log(LogLevel.MessageSeverity.WARN, RuntimeSource.CADRuntime, StringTable.SmartRecipe_InvalidValue);
                                            else
                                            {
                                                // KeepIndentation pads a short value with spaces to
                                                // the original width. A longer value may only grow
                                                // while the character after the field is in
                                                // _nullChars or the run ends there. Otherwise it is
                                                // reported as exceeding the digits.
                                                if (item.KeepIndentation)
                                                {
                                                    if (strVal.Length != aQuant)
                                                    {

                                                        // Example: with width 3, value 7 becomes '7  '. For
                                                        // value 12.5 at position 4, the character at index 8
                                                        // is tested. If the run ends there or that character
                                                        // is in _nullChars, the width grows to 4 and the
                                                        // loop stops.
                                                        if (strVal.Length < aQuant)
                                                            while (strVal.Length < aQuant)
                                                                strVal += " ";
                                                        else
                                                            while (strVal.Length > aQuant)
                                                            {
                                                                if (oRun.Text.Length <= aPosition + aQuant + 1 || _nullChars.Contains(oRun.Text[aPosition + aQuant + 1]))
                                                                    aQuant++;
                                                                else
                                                                { isError = true; break; }
                                                            }
                                                    }
                                                }

                                                if (isError)
                                                    RuntimeLogger.Log(LogLevel.MessageSeverity.WARN, RuntimeSource.CADRuntime, String.Format(StringTable.SmartRecipeError, strVal, tag.Name.ValueString, this.FullNameDocument, StringTable.SmartRecipeError_ExceededDigits));
                                                else
                                                {


                                                    // The old field text is clipped at the run's end
                                                    // when position plus width goes past it.
                                                    String textOld = (aPosition + aQuant) > oRun.Text.Length ? oRun.Text.Substring(aPosition) : oRun.Text.Substring(aPosition, aQuant);

                                                    // The run is rewritten only when the trimmed old
                                                    // text differs from the new value. Exactly aQuant
                                                    // characters at aPosition are replaced, and the rest
                                                    // of the run is kept.
                                                    if (!textOld.Trim().Equals(strVal))
                                                    {
                                                        if (!hasFound)
                                                        {
                                                            item.ValueAnchored = strVal;
                                                            hasFound = true;
                                                        }
                                                        oRun.Text = oRun.Text.Substring(0, aPosition) + strVal + (oRun.Text.Length > (aPosition + aQuant) ? oRun.Text.Substring(aPosition + aQuant) : "");

                                                    }
                                                }
                                            }
                                            // Any Run found marks the line as used, even when the
                                            // value was empty, too long or unchanged, so the
                                            // caller stops scanning.
                                            fAnyChanges = true;
                                        }
                                        oRun = null;
                                    }
                                    paragraph = null;
                                }
                            }
                        }

                        oValue = null;

                    }

                    ltag.Clear();
                    ltag = null;
                }
                foundLine = null;
            }
        }
    }
}
