/*
 * Refreshes one row of the data tree by working out which tag its node stands for and reading the
 * current value from ViewerTagManager. The RowStruct stored in the node's Tag decides the path:
 * static nodes refresh their value, timestamp or quality; dynamic vector nodes show their size and
 * type and may resync their children; process-value nodes rewrite the property name before the
 * lookup; script nodes put tag values into an expression and evaluate it. Lookup failures are
 * logged as warnings or ignored, so the row keeps whatever it showed before.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Controls;

using Aga.Controls.Tree;

using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

using ServiceCommonTypes.Tags;

using WPFHelpers.Converters;

using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, IEventHandler
    {
        /// <summary>
        /// For static nodes, t picks the field to refresh: 0 sets the value, 3 the timestamp and 4
        /// the quality, and any other number changes nothing. isNew only matters for dynamic vector
        /// nodes.
        /// </summary>
        private void UpdateNodeValue(TreeNode o, int t = 0, bool isNew = true)
        {
            // Any exception not handled by an inner block ends the update with no log, including
            // an InvalidCastException when the node's Tag is not a RowStruct.
            try
            {
                var newRowStruct = (RowStruct)o.Tag;
                // A row whose tag name matches a viewer system tag gets an empty value and no
                // lookup. The comparison ignores case and every '@' in the name, so "@Foo" matches
                // "FOO".
                if (((RowStruct)o.Tag).tagName != null)
                {
                    foreach (var systemTag in TagManager.ViewerSystemTags)
                    {
                        if (systemTag.ToLower().Equals(((RowStruct)o.Tag).tagName.Replace("@", "").ToLower()))
                        {
                            newRowStruct.value = "";
                            return;
                        }
                    }
                }

                tagFullName = "";
                string fullName = BuildTagFullName(o);
                // valueExpression keeps the leading '@' because script matching runs on the full
                // text, while fullName loses it for the lookup, so "@A.B" becomes "A.B".
                string valueExpression = fullName;
                if (fullName.StartsWith("@"))
                {
                    fullName = fullName.Substring(1);
                }
                string tagName = TagKey.FormatTagName(fullName);

                ITagProperty tagProperty;
                EnumTagType tagType;

                if (newRowStruct.rowType == RowStructType.StaticNode)
                {
                    switch (t)
                    {
                        case 0:
                            try
                            {
                                // The selector t is passed through to GetTagProperty unchanged, so
                                // case 0 asks for property 0.
                                tagProperty = ViewerTagManager.GetTagProperty(tagName, 0, false);
                                tagType = tagProperty.Type;

                                if (tagType.Equals(EnumTagType.Float))
                                {
                                    // Float values go through ExponentialToDoubleConverter with
                                    // the current thread's culture instead of using the raw
                                    // string.
                                    newRowStruct.value = new ExponentialToDoubleConverter().Convert(tagProperty.ValueReal, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                                }
                                else
                                {
                                    newRowStruct.value = tagProperty.ValueString;
                                }
                            }
                            catch (Exception ex)
                            {
                                RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.worker, "Data Watcher (TextBox) Update Value (0)-- ", ex);
                            }
                            break;
                        case 3:
                            try
                            {
                                tagProperty = ViewerTagManager.GetTagProperty(tagName, 3, false);
                                newRowStruct.timeStamp = tagProperty.ValueString;
                            }
                            catch (Exception ex)
                            {
                                RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.worker, "Data Watcher (TextBox) Update Value (3)-- ", ex);
                            }
                            break;
                        case 4:
                            try
                            {
                                tagProperty = ViewerTagManager.GetTagProperty(tagName, 4, false);
                                newRowStruct.quality = tagProperty.ValueString;
                            }
                            catch (Exception ex)
                            {
                                RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.worker, "Data Watcher (TextBox) Update Value (4)-- ", ex);
                            }
                            break;
                    }
                }
                else if (newRowStruct.rowType == RowStructType.DynamicVectorNode)
                {
                    // When the size lookup returns null the displayed value is left unchanged, but
                    // the children are still synced below if isNew is set.
                    tagProperty = ViewerTagManager.GetDynamicVectorSize(tagName);
                    if (tagProperty != null)
                    {
                        string vectorType = ViewerTagManager.GetTagType(fullName);
                        _ = tagProperty.ValueInt;
                        // With a size string of "5" and a type string T, the row shows "{ [5], T
                        // }".
                        newRowStruct.value = "{ [" + tagProperty.ValueString + "], " + vectorType + " }";
                    }

                    if (isNew)
                    {
                        SyncChildNodes(o);
                    }
                }
                else if (newRowStruct.rowType == RowStructType.ProcessValue)
                {
                    // A name that has no ';' is first mapped through GetPropertyFromName. A name
                    // that already has one is used as it is.
                    if (!tagName.Contains(";"))
                    {
                        tagName = ViewerTagManager.GetPropertyFromName(tagName);
                    }

                    // Text before the first ';' is mapped again. If the result differs, the last
                    // '.' segment is dropped and the part from the last ';' onward is put back.
                    // For example, "A.B;X" becomes "A;X".
                    if (tagName.Contains('.'))
                    {
                        var ot = ViewerTagManager.GetPropertyFromName(tagName.Split(";")[0]).Split(";")[0];
                        if (ot != tagName.Split(";")[0])
                        {
                            string at = tagName.Substring(tagName.LastIndexOf(';'));
                            int au = tagName.LastIndexOf('.');
                            tagName = tagName.Substring(0, au);
                            tagName = tagName + at;
                        }
                    }

                    try
                    {
                        tagProperty = ViewerTagManager.GetTagProperty(tagName, false);
                        if (tagProperty != null)
                        {
                            tagType = tagProperty.Type;
                            if (tagType.Equals(EnumTagType.Float))
                            {
                                newRowStruct.value = new ExponentialToDoubleConverter().Convert(tagProperty.ValueReal, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                            }
                            else
                            {
                                // Values that are not floats are taken from ValueScript and cast
                                // to string.
                                newRowStruct.value = (string)tagProperty.ValueScript;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.worker, "Data Watcher (TextBox) Update Value Property-- ", ex);
                    }
                }
                else if (newRowStruct.rowType == RowStructType.ScriptNode)
                {
                    try
                    {
                        // The row is only evaluated when its full name, '@' included, matches
                        // ScriptTagSintax. Otherwise the row keeps its previous value.
                        if (Kernel.Helpers.RegularExpressions.ScriptTagSintax.IsMatch(valueExpression))
                        {
                            string expression = valueExpression;
                            MatchCollection matches = Kernel.Helpers.RegularExpressions.ScriptTagSintax.Matches(valueExpression);
                            foreach (Match match in matches)
                            {
                                var tagName1 = match.Value;
                                try
                                {
                                    // Each token loses its first character and is upper-cased
                                    // before the lookup. A failed lookup leaves that token in the
                                    // expression and logs a warning.
                                    var tagValue = ViewerTagManager.GetTagProperty(tagName1.Substring(1).ToUpper(), false).ValueString;
                                    // Every occurrence equal to this token is replaced by the
                                    // tag's string value, so a tag used twice is read once.
                                    expression = Kernel.Helpers.RegularExpressions.ScriptTagSintax.Replace(expression, m => m.Value == tagName1 ? tagValue : m.Value);
                                }
                                catch (Exception ex)
                                {
                                    RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.worker, "Data Watcher (TextBox) Update Value Expression-- ", ex);
                                }
                            }

                            // DataTable.Compute evaluates the substituted text as a column
                            // expression, so "3+4" gives 7. Tokens that were not replaced, or bad
                            // syntax, throw here and are logged by the outer catch of this branch.
                            var result = new DataTable().Compute(expression, string.Empty);
                            if (result != null)
                            {
                                newRowStruct.value = result.ToString();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.worker, "Data Watcher (TextBox) Update Value Expression Final-- ", ex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
