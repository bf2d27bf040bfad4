using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using RecipeEditor.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using static ConfigSuite.Internationalization.StringTable;
using WPFHelpers;
using WPFHelpers.Collections;
using ConfigSuite.ProjectSettings;

namespace RecipeEditor
{
    public partial class RecipeDocument : AbstractDocument, IReferencedObject
    {
        #region Public methods and properties

        /// <summary>
        /// Counts paragraphs whose anchors all match and sets item.IsUnique; returns false as soon
        /// as a second match is found. A null editor or an item with no anchored value counts as
        /// unique.
        /// </summary>
        public bool IsAnchorsUnique(SmartItem item, RichTextBox oEditor, bool toLog = true)
        {
            if (string.IsNullOrEmpty(item.ValueAnchored))
            {
                return true;
            }
            if (oEditor == null)
            {
                return true;
            }
            var SmartAnchors = item.Anchors;
            // The block list is cached in _blocks and only rebuilt when it is null or under
            // unit test, so edits made after the first call are not seen until the cache is
            // cleared.
            if (_blocks == null || ProjectSettingsHandler.IsUnitTest)
            {
                _blocks = oEditor.Document.Blocks.ToList();
            }
            int NumParagraphs = _blocks.Count;
            int i = 0;
            // Check forward anchor
            for (int j = 0; j < NumParagraphs; j++)
            {
                Block ActualBlock = _blocks[j];
                Paragraph ActualParagraph = ActualBlock as Paragraph;
                if (ActualParagraph == null || ActualParagraph.Inlines.Count == 0)
                {
                    continue;
                }
                // Anchors are read by fixed index: 0 is the anchor itself, 1 the one before, 2 the
                // one after. The item must always carry at least three anchors or this throws.
                AnchorItem AnchorActual = SmartAnchors[0];
                AnchorItem AnchorBefore = SmartAnchors[1];
                AnchorItem AnchorAfter = SmartAnchors[2];
                string TokenValue = GetElementAt(ActualBlock, AnchorActual.Token, false).ToString();
                if (TokenValue != AnchorActual.Anchor)
                {
                    continue; // Not found
                }
                // Check if it is catched by a legend, check one paragraph before and one paragraph after the match
                int InternalPosAnchorActual = _blocks.IndexOf(ActualBlock) - AnchorActual.Line;

                Block BlockCheck;
                if (AnchorBefore.IsEmpty())
                {
                    // No anchor to be checked, go to next step
                }
                else
                {
                    int SearchBlock = InternalPosAnchorActual + AnchorBefore.Line;
                    // A neighbour that falls outside the document is treated as matching, so a
                    // match at the first or last paragraph is not rejected for lacking it.
                    if (SearchBlock >= 0)
                    {
                        if (SearchBlock < NumParagraphs)
                        {
                            BlockCheck = _blocks[SearchBlock];
                        }
                        else
                        {
                            BlockCheck = null;
                        }
                    }
                    else
                    {
                        BlockCheck = null;
                    }

                    if (BlockCheck != null)
                    {
                        if (GetElementAt(BlockCheck, AnchorBefore.Token, false).ToString() != AnchorBefore.Anchor)
                        {
                            continue; // Not found
                        }
                    }
                }

                if (AnchorAfter.IsEmpty())
                {
                    // No anchor to be checked, go to next step
                }
                else
                {
                    int SearchBlock = InternalPosAnchorActual + AnchorAfter.Line;
                    if (SearchBlock >= 0)
                    {
                        if (SearchBlock < NumParagraphs)
                        {
                            BlockCheck = _blocks[SearchBlock];
                        }
                        else
                        {
                            BlockCheck = null;
                        }
                    }
                    else
                    {
                        BlockCheck = null;
                    }

                    if (BlockCheck != null)
                    {
                        if (GetElementAt(BlockCheck, AnchorAfter.Token, false).ToString() != AnchorAfter.Anchor)
                        {
                            continue; // Not found
                        }
                    }
                }

                // An empty token value still passes the anchor checks but is never counted as a
                // match.
                if (TokenValue != "")
                {
                    i++;
                }
                // Stops at the second match, so i never goes above 2 and later paragraphs are not
                // scanned.
                if (i > 1)
                {
                    // Under unit test no warning is logged, but IsUnique and the result are still
                    // set.
                    if (toLog && !ProjectSettingsHandler.IsUnitTest)
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(AnchorNotUnique, this.FullNameDocument, GetEditorReference()));
                    }
                    item.IsUnique = false;
                    return false; // Duplicate!
                }
            }
            item.IsUnique = true;
            return true;
        }


        /// <summary>
        /// Returns false if an anchor of another smart item lies on the same line as the given anchor of the smart item, otherwise true.
        /// <paramref name="item"/> The <see cref="RecipeEditor.Objects.Properties.SmartItem"/> that owns the anchor.<br></br>
        /// <paramref name="anchor"/> The <see cref="RecipeEditor.Objects.Properties.AnchorItem"/> to compare with the anchors of the other smart items.<br></br>
        /// </summary>
        /// <returns></returns>
        bool CatchedByParent(SmartItem item, AnchorItem anchor)
        {
            foreach (SmartItem What in SmartConfig.SmartItems)
            {
                if (What == item) // Do not check with the itself
                {
                    continue;
                }
                // Select only SmartItems that have anchors
                List<AnchorItem> MatchAnchors = What.Anchors.Where(x => x.IsEmpty() == false).ToList();
                if (MatchAnchors.Count <= 0)
                {
                    continue;
                }

                foreach (AnchorItem TheAnchor in MatchAnchors)
                {
                    // Lines are compared as item start plus anchor offset: item at 5 with offset 1
                    // collides with another item at 4 with offset 2. Only non-empty anchors of the
                    // other items take part, while the given anchor is compared even if it is
                    // empty.
                    if (What.Line + TheAnchor.Line != item.Line + anchor.Line)
                    {
                        continue;
                    }

                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
