/*
 * Supports a grid viewer that lists tags by row: it maps tag names to tag properties by position,
 * resolves one expression to a runtime value and its type descriptor, selects the grid row under a
 * mouse press, and clears the grid's preview content. ResolveTagValue first tries a tag enumerator
 * over the screen's tag dictionary and falls back to ResolveTag, then visits the result and keeps
 * it in dynamicTags. ClearPreview takes the rows lock, removes each row cell's handlers and then
 * empties the rows, all between BeginInit and EndInit.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// The result has the same length and order as tagNames; a name not in dic leaves a null
        /// slot, so ["A","X","B"] with X absent gives [a, null, b].
        /// </summary>
        private ITagProperty[] ResolveTags(Dictionary<TagKey, ITagProperty> dic, string[] tagNames)
        {
            ITagProperty[] ret = new ITagProperty[tagNames.Length];
            int col = 0;
            foreach (var tagName in tagNames)
            {
                var tagKey = new TagKey(tagName);
                if (dic.ContainsKey(tagKey))
                {
                    ret[col] = dic[tagKey];
                }
                // col advances for every name, found or not, so each slot stays aligned with its
                // name.
                col++;
            }
            return ret;
        }

        private void ResolveTagValue(string expr, ref object expressionResult, ref ITypeString itps)
        {
            if (!string.IsNullOrEmpty(expr))
            {
                try
                {
                    string tagExpression;
                    // "@" is added only when missing, so "Tank1" and "@Tank1" build the same
                    // expression.
                    if (expr.StartsWith('@'.ToString()))
                        tagExpression = expr;
                    else
                        tagExpression = "@" + expr;

                    GeneralTagEnumerator tenumerator = new GeneralTagEnumerator(tagExpression, ParentDocument.ScreenTags.Dic);
                    if (tenumerator.MoveNext())
                    {
                        KeyValuePair<EnumTagStringErrors, string> error = tenumerator.Current.ErrorCode;
                        if (error.Key == EnumTagStringErrors.NoError)
                        {
                            // The value comes from TagManager.TagsMap keyed by the upper-cased
                            // main tag; any exception here is swallowed, and the fallback below
                            // then runs if either output is still null.
                            expressionResult = TagManager.TagsMap[tenumerator.Current.MainTag.ToUpper()];
                            itps = tenumerator.FindTag(tenumerator.Current);
                        }
                    }
                    tenumerator.Dispose();
                }
                catch
                { }

                // Either output still being null triggers the fallback, which resolves the trimmed
                // expression instead.
                if (expressionResult == null || itps == null)
                {
                    try
                    {
                        itps = ResolveTag(expr.Trim(), ref expressionResult);
                    }
                    catch (Exception)
                    { }
                }
            }

            // This runs even when expr is null or empty, using whatever itps the caller passed in.
            bool hasLock = false;
            VisitTags(itps, itps, ref hasLock);
            // dynamicTags becomes null whenever itps is not a DynamicVector.
            dynamicTags = itps as DynamicVector;
        }

        private void SelectRowOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses are ignored until the viewer is subscribed.
            if (!IsSubscribed)
                return;
            // Walks up from the pressed visual to its cell; presses outside any cell return here.
            DataGridCell dataGridCell = WPFHelper.GetVisualParent<DataGridCell>(e.OriginalSource as Visual);
            if (dataGridCell == null)
                return;
            ContentPresenter cp = dataGridCell.Content as ContentPresenter;
            if (cp == null)
            {
                return;
            }
            if (cp.Content is MultiTagViewerRow)
            {
                lock (rows)
                {
                    // The lookup runs under the same rows lock that ClearPreview holds; a row no
                    // longer in the list gives -1, which leaves no row selected.
                    dataGrid.SelectedIndex = rows.IndexOf((MultiTagViewerRow)cp.Content);
                }
            }
        }

        public void ClearPreview()
        {
            try
            {
                // Nothing is cleared while the application is being validated or compiled.
                if (LogicalCompiler.ValidatingApplication || LogicalCompiler.CompilingApplication)
                    return;

                dataGrid.BeginInit();

                dataGrid.Columns.Clear();
                dataGrid.Resources.Clear();

                if (rows != null)
                {
                    lock (rows)
                    {
                        int countAtStart = rows.Count;
                        for (int i = 0; i < countAtStart; i++)
                        {
                            MultiTagViewerRow v = rows[i];
                            v.Reset();
                            // Reset rewinds the row's cell enumeration so every cell is visited,
                            // even if the row was enumerated before.
                            while (v.MoveNext())
                            {
                                var n = v.Current;
                                n.Value.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                                n = v.Current;
                                n.Value.UnregisterOnGetGridCellEvent(FindRowCell);
                                n = v.Current;
                                n.Value.UnregisterOnUpdateTextBoxEvent(OnUpdateTextBox);
                                n = v.Current;
                                n.Value.unhookOnPropertyChanged();
                            }
                        }
                        // Rows are cleared only after every cell's handlers have been removed.
                        rows.UnhookAndClear();
                    }
                }

                dataGrid.EndInit();
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged only at runtime; elsewhere they are swallowed.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsObjectsNamespace, ex);
                }
            }
        }
    }
}
