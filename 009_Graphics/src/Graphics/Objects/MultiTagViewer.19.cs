/*
 * RefreshPreview rebuilds the grid preview of a multi-tag viewer from its configured data source.
 * It does nothing while the application is validating or compiling, or when no columns are
 * configured. Otherwise it prepares the grid and resolves the data source to a tag, first through
 * the tag-string enumerator over the screen's tag dictionary and then, if that finds nothing,
 * through ResolveTag in legacy mode. VisitTags walks the resolved tag to fill arrayTypes, and each
 * arrayTypes entry is then added to rows under a lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

using ConfigSuite.AttributeHelper;

using Kernel.Logic;
using Kernel.Tag;
using System.Windows.Input;
using Graphics;
using Kernel.Alarm;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Public Methods

        public void RefreshPreview()
        {

            string strTag = string.Empty;
            object searchingTag = null;
            ITypeString tmptstr = null;
            string modStr;
            KeyValuePair<EnumTagStringErrors, string> ee = new KeyValuePair<EnumTagStringErrors, string>();
            bool foundmatch = false;
            bool fromStack = false;
            string[] arraySub = null;

            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (Kernel.Logic.LogicalCompiler.CompilingApplication)
                return;
            if (Config.ColumnsFields.Count == 0)
                return;

            // Cleared so that only the entries VisitTags collects during this refresh are added to
            // rows below.
            arrayTypes.Clear();

            // From here on, each early return calls EndInit so the grid is not left in
            // initialization.
            dataGrid.BeginInit();
            dataGrid.AutoGenerateColumns = false;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            dataGrid.AlternationCount = 2;
            if (showHeader.Value)
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            else
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;

            // Rows are created once from the column fields and reused on later refreshes.
            if (rows == null)
                rows = new Containers.TagViewerRowList(config.ColumnsFields);

            strTag = config.DataSource;
            searchingTag = null;
            tmptstr = null;
            LoadColumns();
            dataGrid.RowHeight = RowHeight.Value;
            ApplyColumnStyles();

            if (!string.IsNullOrEmpty(strTag))
            {
                try
                {
                    // A source without an @ or # prefix gets @ prepended, e.g. "Motor1" becomes
                    // "@Motor1", while "#Speed" is kept unchanged.
                    if (strTag.StartsWith("@") || strTag.StartsWith("#"))
                        modStr = strTag;
                    else
                        modStr = "@" + strTag;

                    GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator(modStr, ParentDocument.ScreenTags.Dic);
                    // Only the first enumerated entry is used; the main tag is looked up
                    // upper-cased in TagsMap, and FindTag resolves the full tag string.
                    if (tagEnumerator.MoveNext())
                    {
                        ee = tagEnumerator.Current.ErrorCode;
                        if (ee.Key == EnumTagStringErrors.NoError)
                        {
                            searchingTag = TagManager.TagsMap[tagEnumerator.Current.MainTag.ToUpper()];
                            tmptstr = tagEnumerator.FindTag(tagEnumerator.Current);
                        }
                    }
                    tagEnumerator.Dispose();
                }
                catch
                {
                    // Any failure during enumerator resolution abandons the refresh.
                    dataGrid.EndInit();
                    return;
                }

                if (searchingTag != null && tmptstr != null)
                {
                    // Both lookups succeeded, so the enumerator result is used in non-legacy mode.
                    isLegacyMode = false;
                }
                else
                {
                    try
                    {
                        // Fallback: resolve the trimmed source by name and mark legacy mode.
                        ResolveTag(strTag.Trim(), ref searchingTag);
                        // find tag with the string name "searchingTag"
                        if (searchingTag != null)
                        {
                            tmptstr = searchingTag as ITypeString;
                            isLegacyMode = true;
                            // The dot-separated parts of the source are the member path passed to
                            // ResolveMember.
                            arraySub = config.DataSource.Trim().Split('.');
                            //If is Array, just take the correct position
                            if (tmptstr is AbstractVector)
                                tmptstr = (tmptstr as AbstractVector).getSample();
                            // A vector has already been replaced by its sample element, so a
                            // member path is resolved against one element, not the whole array.
                            if (tmptstr is TagManager)
                                tmptstr = ResolveMember(tmptstr, arraySub);
                        }
                    }
                    catch (Exception) // Para que no pete el compilador si no encuentra el Tag
                    {
                        dataGrid.EndInit();
                        return;
                    }
                }
            }

            fromStack = false;
            // A tag counts as valid only if both lookups produced values and the resolved tag has
            // an atomic name.
            bool validTag = searchingTag != null && tmptstr != null && tmptstr.AtomicName != null;

            if (validTag)
            {
                if (tmptstr is ITag)
                {
                    // The tag is walked up to its topmost parent, which VisitTags receives as its
                    // second argument.
                    ITypeString root = tmptstr;
                    if (root != null)
                    {
                        while (root.GetParent() != null)
                            root = root.GetParent();
                    }
                    VisitTags(tmptstr, root, ref fromStack);
                }
                else if (tmptstr is AbstractVector)
                {
                    // An empty dynamic vector is visited through its sample element, so its
                    // structure is still available for the rows.
                    if (tmptstr is DynamicVector && (tmptstr as DynamicVector).Count == 0)
                        VisitTags((tmptstr as AbstractVector).getSample(), tmptstr, ref fromStack);
                    else
                        VisitTags(tmptstr, tmptstr, ref fromStack);
                }
                else if (tmptstr is TagManager)
                {
                    VisitTags(tmptstr, tmptstr, ref fromStack);
                }

                // If VisitTags collected nothing, the searched tag itself becomes the single row
                // source, with no index array.
                if (arrayTypes.Count == 0 && searchingTag is ITag)
                    arrayTypes.Add(searchingTag.GetHashCode(), new KeyValuePair<ITypeString, int[]>(searchingTag as ITag, null));
                if (arrayTypes.Count == 0 && searchingTag is TagManager)
                    arrayTypes.Add(searchingTag.GetHashCode(), new KeyValuePair<ITypeString, int[]>(searchingTag as TagManager, null));
            }
            else if (tmptstr != null && tmptstr.AtomicName == null)
            {
                foundmatch = false;
                // A leading # is stripped before the dictionary lookup, so "#Speed" is matched
                // against the key "Speed".
                string dataSource = config.DataSource.StartsWith("#") ? config.DataSource.Substring(1) : config.DataSource;

                foreach (KeyValuePair<string, string> tt in ParentDocument.ScreenTags.Dic)
                {
                    if (tt.Key == dataSource)
                        foundmatch = true;
                    if (foundmatch)
                        break;
                }

                if (dataGrid.Columns.Count > 0 && foundmatch)
                {
                    // The shared screen dummy tag is renamed to the data source and visited in
                    // place of a real tag.
                    ITag itt = TagManager.ScreenTagDummy;
                    itt.SetName(null, strTag.Trim());
                    VisitTags(itt, itt, ref fromStack);
                }
            }
            else if (dataGrid.Columns.Count > 0)
            {
                // With no resolved tag but existing columns, the dummy is named after the trimmed
                // source, or an empty name when the source is null.
                ITag modt = TagManager.ScreenTagDummy;
                modt.SetName(null, (strTag ?? string.Empty).Trim());
                VisitTags(modt, modt, ref fromStack);
            }

            lock (rows)
            {
                // Entries that have an index array are added with those indices, and the others
                // with the tag alone; both use the configured start index.
                foreach (KeyValuePair<ITypeString, int[]> x in arrayTypes.Values)
                {
                    if (x.Value != null)
                        rows.Add(x.Key, x.Value, Config.StartIndex);
                    else
                        rows.Add(x.Key, Config.StartIndex);
                }
            }

            // Styles are refreshed only when a real tag was resolved, not for the dummy tag paths.
            if (validTag)
                RefreshStyles();

            //We can end the initialization of the DataGrid
            dataGrid.EndInit();
        }



        #endregion Public Methods

    }
}
