using System;
using System.Linq;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Logic;
using Kernel.Tag;

using ReportEditor.Objects;
using WPFHelpers.Collections;
using WPFHelpers.MockHelper;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using System.Windows.Xps.Packaging;
using System.Printing;
using System.Windows.Markup;
using System.Security.AccessControl;
using System.Windows.Threading;

namespace ReportEditor
{
    #region ReportDocument

    /// <summary>
    /// Represents a report document containing text, images, charts, and data grids with support for location and state management.
    /// </summary>
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        #region Methods

        /// <summary>
        /// Opens a report document from the specified path, loading all settings and content.
        /// </summary>
        /// <param name="path">Path to the report file.</param>
        /// <returns>The loaded <see cref="IDocument"/> instance, or null on failure.</returns>
        public override IDocument Open(string path)
        {
            try
            {
                // A failed or mistyped load makes the cast yield null; the first member access
                // then throws into the catch below, which logs the error and returns null.
                ReportDocument _current = base.Open(path) as ReportDocument;

                Action = _current.Action;
                Path = _current.Path;
                Editor = _current.Editor;
                HasFile = _current._hasFile;
                EngineeringPassword = _current.EngineeringPassword;
                EPHC = _current.EPHC;
                Trigger = _current.Trigger;
                Output = _current.Output;
                FileName = _current.FileName;
                Enable = _current.Enable;
                enableExpr = _current.EnableLogic;
                Orientation = _current.Orientation;
                PageSize = _current.PageSize;
                FDocument = _current.FDocument;

                Images = _current.Images;
                DataGrids = _current.DataGrids;
                // Older files may carry no printer settings, so a default instance is created to
                // keep RPrinterSettings non-null for later use.
                if(_current.RPrinterSettings == null)
                {
                    RPrinterSettings = new ReportPrinterSettings();
                }
                else
                {
                    RPrinterSettings = _current.RPrinterSettings;
                }

                Charts = _current.Charts;
                if (_current.Charts != null)
                {
                    // Each loaded chart's title, size, height and width are marked as sharing a
                    // common value. Charts is assigned before the null check, so a null list
                    // passes through unchanged.
                    foreach (RChart c in Charts)
                    {
                        c.Title.IsCommonPropertyEqual = true;
                        c.Size.IsCommonPropertyEqual = true;
                        c.Size._HeightTag.IsCommonPropertyEqual = true;
                        c.Size._WidthTag.IsCommonPropertyEqual = true;
                    }
                }

                IsRelativePath = _current.IsRelativePath;
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(e, Name));
                return null;
            }
            // On success the method returns this instance, filled from the loaded copy, and not
            // the copy itself.
            return this;
        }
        #endregion

        #region Docs
        /// <summary>
        /// Searches for the first occurrence of a specific word starting from a given pointer position.
        /// </summary>
        /// <param name="position">The starting text pointer.</param>
        /// <param name="word">The word to search for.</param>
        /// <returns>A <see cref="TextRange"/> representing the found word, or null if not found.</returns>
        public TextRange FindWordFromPosition(TextPointer position, string word)
        {
            while (position != null)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    // The match is found only within the current text run, so a word split across
                    // formatting runs is never found. IndexOf with no comparison argument is
                    // culture-sensitive.
                    int index = position.GetTextInRun(LogicalDirection.Forward).IndexOf(word);
                    if (index >= 0)
                    {
                        TextPointer start = position.GetPositionAtOffset(index);
                        TextPointer end = start.GetPositionAtOffset(word.Length);
                        return new TextRange(start, end);
                    }
                }
                // Moving by context position skips element boundaries, so inline and block
                // elements between runs are passed over rather than searched.
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }

            return null;
        }

        /// <summary>
        /// Gets text from the current position up to the first occurrence of the specified string.
        /// </summary>
        /// <param name="position">The starting text pointer.</param>
        /// <param name="word">The string to search for.</param>
        /// <returns>A <see cref="TextRange"/> containing the text up to the found string, or null if not found.</returns>
        public TextRange GetTextUntilString(TextPointer position, string word)
        {
            while (position != null)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    int index = position.GetTextInRun(LogicalDirection.Forward).IndexOf(word);
                    if (index >= 0)
                    {
                        // The range starts at the given position and ends just after the match, so
                        // the returned text includes the searched string itself.
                        TextPointer end = position.GetPositionAtOffset(index).GetPositionAtOffset(word.Length);
                        return new TextRange(position, end);
                    }
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }

            return null;
        }

        /// <summary>
        /// Replaces controls within the document with their references
        /// and removes the images that are no longer referenced.
        /// </summary>
        /// <param name="document">The document to process; the text box's document when null.</param>
        public void ReplaceControlsWithReferences(FlowDocument document = null)
        {
            try
            {
                if (document == null)
                {
                    document = DocumentTextBox.Document;
                }

                // The set is rebuilt from scratch on every call, so an image survives only if the
                // current text still references it; stale names from an earlier pass would keep
                // deleted images alive.
                retainedImageNames.Clear();

                Block b = document.Blocks.FirstBlock;
                // The walk fills retainedImageNames and must finish before the pruning loop,
                // because any name it has not yet reached would be treated as unreferenced. An
                // empty document has a null first block.
                SearchInBlocks(b);

                int i = 0;

                // Removing at i and then decrementing leaves i unchanged after the increment, so
                // the item that shifted into slot i is checked next. With three images where only
                // the middle one is unreferenced, i stays at 1 after the removal and the former
                // third image is tested at index 1.
                while (i < Images.Count)
                {
                    if (!retainedImageNames.Contains(Images[i].Name))
                    {
                        Images.RemoveAt(i);
                        i--;
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                // Any failure is shown to the user through the save alert rather than rethrown, so
                // the caller cannot tell whether the images list was fully pruned.
                MockHelper.Mock.notification.Show(string.Format(StringTable.AbstractDocument_Save_Exception_Alert, e.ToString()));
            }
        }

        #endregion
    }
    #endregion
}
