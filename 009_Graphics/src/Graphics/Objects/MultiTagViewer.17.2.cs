/*
 * Rebuilds the data grid preview of the viewer from its configured data source. It does nothing
 * while the application is being validated or compiled, or when no column fields are configured.
 * Otherwise it sets up the grid inside a BeginInit/EndInit block and resolves the data source to a
 * tag and its type string. It then walks that structure with WalkTags to fill tagPaths. The
 * collected paths are added to the rows list, and grid colours are applied only when the source
 * fully resolved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Logging;


using Kernel.Tag;
using Kernel.Tag.Gateway;
using Kernel;
using Kernel.Logic;

using TagViewerBinding;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {

#region methods
        #region Public

        /// <summary>
        /// Refreshes the content of the preview control to update it with new data
        /// </summary>
        public void RefreshPreview()
        {
            string tagname;
            object tag;
            ITypeString tagstr;
            bool compiledFlag = false;
            string[] fields = null;
            bool found = false;
            bool resolved;

            // These early returns happen before BeginInit, so no EndInit is needed for them.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (LogicalCompiler.CompilingApplication)
                return;

            if ( (Config.ColumnsFields.Count == 0) )
                return;

            // Cleared so that this walk collects only its own paths, not those from earlier
            // refreshes.
            tagPaths.Clear();

            // Every return after this point calls EndInit first, so the init block is always
            // closed.
            dataGrid.BeginInit();
            dataGrid.AutoGenerateColumns = false;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            dataGrid.AlternationCount = 2;

            if (showHeader.Value)
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            else
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;

            // The row list is created once from the column fields and reused by later refreshes.
            if (rows == null)
                rows = new TagViewerRowList(config.ColumnsFields);

            tagname = config.DataSource;
            tag = null;
            tagstr = null;

            // Columns are loaded before the walk because the screen branches below check
            // dataGrid.Columns.Count.
            LoadColumnItems();
            dataGrid.RowHeight = RowHeight.Value;
            BuildColumnStyles();

            if (!string.IsNullOrEmpty(tagname))
            {
                try
                {
                    GeneralTagEnumerator generalTagEnumerator;
                    KeyValuePair<EnumTagStringErrors, string> error;
                    string tname;

                    // A bare name gets the "@" prefix, so "Pump1" becomes "@Pump1", while "#Main"
                    // and "@Pump1" stay as they are.
                    if (tagname.StartsWith("@") || tagname.StartsWith("#"))
                        tname = tagname;
                    else
                        tname = "@" + tagname;

                    generalTagEnumerator = new GeneralTagEnumerator(tname, ParentDocument.ScreenTags.Dic);

                    // Only the first parsed entry is examined, and only an entry with no error
                    // code sets tag and tagstr.
                    if (generalTagEnumerator.MoveNext())
                    {
                        error = generalTagEnumerator.Current.ErrorCode;
                        if (error.Key == EnumTagStringErrors.NONE)
                        {
                            tag = TagManager.TagsMap[generalTagEnumerator.Current.MainTag.ToUpper()];
                            tagstr = generalTagEnumerator.FindTag(generalTagEnumerator.Current);
                        }
                    }

                    generalTagEnumerator.Dispose();
                }
                catch
                {
                    // Any exception during parsing or lookup ends the refresh with the grid init
                    // block closed and no rows added.
                    dataGrid.EndInit();
                    return;
                }

                // Fallback when the enumerator did not give both values. isDirty is set true on
                // this path and false when direct resolution succeeded.
                if (tag == null || tagstr == null)
                {
                    try
                    {
                        ResolveTagReference(tagname.Trim(), ref tag);

                        if (tag != null)
                        {
                            tagstr = tag as ITypeString;
                            isDirty = true;
                            // For example, "Plant.Pump.Speed" gives ["Plant", "Pump", "Speed"],
                            // which ResolveTypeString uses to descend from a TagManager.
                            fields = config.DataSource.Trim().Split('.');

                            // A vector is replaced by its sample element, so later steps see the
                            // structure of one element.
                            if (tagstr is AbstractVector)
                                tagstr = ((AbstractVector)tagstr).getSample();

                            if (tagstr is TagManager)
                                tagstr = ResolveTypeString(tagstr, fields);
                        }
                    }
                    catch (Exception)
                    {
                        dataGrid.EndInit();
                        return;
                    }
                }
                else
                    isDirty = false;
            }

            compiledFlag = false;

            // A type string with a null AtomicName is not counted as resolved and is handled as a
            // screen reference below.
            resolved = tag != null && tagstr != null && tagstr.AtomicName != null;

            if (resolved)
            {
                if (tagstr is ITag)
                {
                    // Climbs GetParent until it returns null; a tag with no parent is its own
                    // root.
                    ITypeString root = tagstr;
                    if (root != null)
                    {
                        while (root.GetParent() != null)
                            root = root.GetParent();
                    }
                    // WalkTags gets both the tag itself and the top of its parent chain.
                    WalkTags(tagstr, root, ref compiledFlag);
                }
                else if (tagstr is AbstractVector)
                {
                    // An empty dynamic vector has no elements to walk, so its sample is walked
                    // with the vector as root.
                    if (tagstr is DynamicVector && ((AbstractVector)tagstr).Count == 0)
                        WalkTags(((AbstractVector)tagstr).getSample(), tagstr, ref compiledFlag);
                    else
                        WalkTags(tagstr, tagstr, ref compiledFlag);
                }
                else if (tagstr is TagManager)
                {
                    WalkTags(tagstr, tagstr, ref compiledFlag);
                }

                // If the walk found nothing, the tag itself becomes the only entry, keyed by its
                // hash code with a null index path.
                if (tagPaths.Count == 0 && tag is ITag)
                    tagPaths.Add(tag.GetHashCode(), new KeyValuePair<ITypeString, int[]>((ITypeString)(tag as ITag), null));

                if (tagPaths.Count == 0 && tag is TagManager)
                    tagPaths.Add(tag.GetHashCode(), new KeyValuePair<ITypeString, int[]>(tag as TagManager, null));
            }
            else if (tagstr != null && tagstr.AtomicName == null)
            {
                string screenName;
                // "#Main" is compared as "Main" against the keys of the screen tag dictionary.
                if (config.DataSource.StartsWith("#"))
                    screenName = config.DataSource.Substring(1);
                else
                    screenName = config.DataSource;

                found = false;
                // Linear search with exact, case-sensitive key equality.
                foreach (var entry in ParentDocument.ScreenTags.Dic)
                {
                    if (entry.Key == screenName)
                    {
                        found = true;
                        break;
                    }
                }

                if (dataGrid.Columns.Count > 0 && found)
                {
                    // The shared dummy screen tag is renamed to the data source and walked, but
                    // only if the screen exists and columns are loaded.
                    ITag screen = TagManager.ScreenTagDummy;
                    ((ITypeString)screen).SetName((TagManager)null, tagname.Trim());
                    WalkTags(screen, screen, ref compiledFlag);
                }
            }
            else if (dataGrid.Columns.Count > 0)
            {
                // Reached when no type string was found, including an empty data source, which
                // names the dummy with an empty string.
                ITag screen = TagManager.ScreenTagDummy;
                ((ITypeString)screen).SetName((TagManager)null, (tagname ?? string.Empty).Trim());
                WalkTags(screen, screen, ref compiledFlag);
            }

            lock (rows)
            {
                foreach (var path in tagPaths.Values)
                {
                    // Paths that have an index array use the indexed overload, and both overloads
                    // start at Config.StartIndex.
                    if (path.Value != null)
                        rows.Add(path.Key, path.Value, Config.StartIndex);
                    else
                        rows.Add(path.Key, Config.StartIndex);
                }
            }

            // Colours are skipped for the screen-dummy cases.
            if (resolved)
                ApplyGridColors();

            dataGrid.EndInit();
        }
        #endregion
#endregion
    }
}
