/*
 * Serves a multi-tag viewer in pages: the data-source tag is walked along each column path to
 * produce rows of "name;index" cells, and batches of those rows are returned whose serialized size
 * stays near a 1.5 MB limit. GenerateMTVRows builds the column list, reads or reuses the row list
 * in a static cache keyed by a hash of the source and paths, then copies one page starting at
 * lastIndex. The caller passes the returned LastIndex back to fetch the next page, and a lastIndex
 * of 0 rereads the tags. GetTagValues resolves dotted paths recursively through tag managers,
 * vectors and tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Tag;
using ProtoBuf;
using ServiceCommonTypes.Tags;

namespace WebAppServerApi.Helpers
{
    public class MultiTagViewerHelper
    {
        #region Properties

        #endregion

        #region Methods

        /// <summary>
        /// Row lists shared by every caller in the process, keyed by Get32BitHashFromStrings. Every
        /// access in GenerateMTVRows happens inside lock(dicImport), and nothing in this class
        /// removes an entry.
        /// </summary>
        private static Dictionary<int, List<MultiTagViewerRowConfig>> dicImport = new Dictionary<int, List<MultiTagViewerRowConfig>>();
        public static MultiTagViewerConfig GenerateMTVRows(string dataSource, string[] columnPaths, int lastIndex,
            bool configUseCount, int configStartIndex, int configCount)
        {
            // The cache key mixes the data-source hash and each column-path hash by position, so the
            // same paths in a different order give another key. string.GetHashCode is randomized
            // per process in .NET 6, so keys are only stable while the process is running.
            int indxhas = Get32BitHashFromStrings(dataSource, columnPaths);

            List<MultiTagViewerItem> lstMTVItems = new List<MultiTagViewerItem>();
            foreach (var itemPath in columnPaths)
            {
                lstMTVItems.Add(new MultiTagViewerItem()
                {
                    Path = itemPath
                });
            }

            List<MultiTagViewerRowConfig> rowsToAdd = null;
            lock (dicImport)
            {
                try
                {
                    // A lastIndex of 0 marks the first page, so the rows are always reread. Later
                    // pages reuse the cached list, and they read the tags only when no entry
                    // exists for this key.
                    if (lastIndex == 0)
                    {
                        rowsToAdd = GetTagValues(dataSource, lstMTVItems, configUseCount,
                            configStartIndex, configCount);
                        if (dicImport.ContainsKey(indxhas) == false)
                        {
                            dicImport[indxhas] = rowsToAdd;
                        }
                        else
                        {
                            // The cached list is replaced by the freshly read rows, so the later
                            // pages come from the same list as this first one.
                            dicImport[indxhas] = rowsToAdd;
                        }
                    }
                    else
                    {
                        if (dicImport.ContainsKey(indxhas) == false)
                        {
                            rowsToAdd = GetTagValues(dataSource, lstMTVItems, configUseCount,
                                configStartIndex, configCount);
                            dicImport.Add(indxhas, rowsToAdd);
                        }
                        else
                        {
                            rowsToAdd = dicImport[indxhas];
                        }
                    }
                }
                catch (Exception)
                {
                    // If reading fails, the last cached list for this key is used. With no cached
                    // list, rowsToAdd stays null and the method returns null.
                    if (dicImport.ContainsKey(indxhas))
                    {
                        rowsToAdd = dicImport[indxhas];
                    }
                }
            }

            int CurrentCount = 0;
            if (rowsToAdd != null)
            {
                long data = GetByteSize(rowsToAdd);
                CurrentCount = rowsToAdd.Count;
                // This limits the page by size and assumes rows are about the same size. Example:
                // 1000 rows serialize to 3,000,000 bytes, so 1000 * 1.5e6 / 3e6 gives a page of
                // 500 rows.
                if (data > 1500000)
                {
                    CurrentCount = (int)Math.Round(rowsToAdd.Count * 1.5e6 / data);
                }
            }

            if (rowsToAdd != null)
            {
                // This clamps the page to the rows left after lastIndex. Example: 1200 rows,
                // lastIndex 1000 and a page of 500 leave 200. If lastIndex is past the end, the
                // count goes negative and the check below returns null.
                if (rowsToAdd.Count - lastIndex <= CurrentCount)
                {
                    CurrentCount = rowsToAdd.Count - lastIndex;
                }
            }

            int maxInPack = CurrentCount;

            if (rowsToAdd == null) return null;
            if (rowsToAdd.Count < lastIndex)
            {
                return null;
            }

            var cfg = new MultiTagViewerConfig(rowsToAdd.Count, maxInPack);


            int indxLocal = 0;
            // Copies the page from the absolute position lastIndex into RowsConfig from slot 0.
            // The bound check stops early if fewer rows remain.
            for (int i = lastIndex; i < lastIndex + maxInPack; ++i)
            {
                if (i < rowsToAdd.Count)
                {
                    cfg.RowsConfig[indxLocal] = rowsToAdd[i];
                    indxLocal++;
                }
                else
                {
                    break;
                }
            }

            // This is where the next call should start. It equals rowsToAdd.Count once the last
            // page has been sent.
            cfg.LastIndex = lastIndex + indxLocal;

            return cfg;
        }

        private static List<MultiTagViewerRowConfig> GetTagValues(string dataSource, List<MultiTagViewerItem> list,
            bool configUseCount, int configStartIndex, int configCount)
        {
            // The resolved runtime tag becomes the root container for every column's path walk.
            var dataSourceTag = TagManager.GetRuntimeTagFromTagName(dataSource);
            return GetTagValues(dataSource, list, dataSourceTag, configUseCount, configStartIndex, configCount);
        }

        private static List<MultiTagViewerRowConfig> GetTagValues(string dataSource, List<MultiTagViewerItem> list,
            object dataSourceTag,
            bool configUseCount, int configStartIndex, int configCount)
        {
            List<MultiTagViewerRowConfig> mtvRows = new List<MultiTagViewerRowConfig>();

            List<List<ITagProperty>> tagValues = new List<List<ITagProperty>>();
            List<int> columnIndexes = new List<int>();

            // Columns that return no values are skipped. columnIndexes keeps each kept column's
            // original position, so cells still land in the matching ColumnsTagPath slot.
            for (int c = 0; c < list.Count; c++)
            {
                var tv = GetTagValues(dataSource, list[c].Path, dataSourceTag);
                if (tv.Count > 0)
                {
                    tagValues.Add(new List<ITagProperty>(tv));
                    columnIndexes.Add(c);
                }
            }

            if (tagValues.Count > 0)
            {
                int startIndx = configStartIndex;
                // The first kept column sets the row count, so every other kept column must have
                // at least that many values for item[i] to be valid.
                int countRows = tagValues[0].Count;
                if (configUseCount)
                {
                    // Example: a column has 100 values, the start is 10 and the count is 20. The
                    // loop runs over rows 10 to 29, giving 20 rows. Without configUseCount it runs
                    // from the start to the end.
                    countRows = Math.Min(countRows, startIndx + configCount);
                }

                for (int i = startIndx; i < countRows; i++)
                {
                    // Each row carries its absolute index i, but it is stored at i - startIndx, so
                    // mtvRows begins at 0.
                    mtvRows.Add(new MultiTagViewerRowConfig(i, list.Count));
                    for (int j = 0; j < tagValues.Count; j++)
                    {
                        var item = tagValues[j];
                        // The name and the index are both read from item[i].
                        var str = (string)((ITag)item[i].Tag).Name.Value;
                        str = str.Replace('\\', '/');
                        if (str.Contains('/'))
                        {
                            str = str.Split('/')[str.Split('/').Length - 1];
                        }

                        if (str.IndexOf(" ") >= 0)
                        {
                            str = str.Replace(" ", "");
                        }

                        mtvRows[i - startIndx].ColumnsTagPath[columnIndexes[j]] = str + ";" + item[i].Index.ToString();
                        str = null;
                    }
                }
            }

            return mtvRows;
        }

        /// <summary>
        /// Splits path at its first dot into a head (path1) and the rest (path2). A TagManager
        /// looks up the head and recurses on the rest. A vector applies the whole path to each
        /// element. A tag returns its property named by the head. A null container or empty path
        /// gives null, not an empty list.
        /// </summary>
        private static List<ITagProperty> GetTagValues(object containerTagName, object path, object container)
        {

            List<ITagProperty> tagProps = new List<ITagProperty>();

            if (container == null) return null;
            if (string.IsNullOrEmpty((string)path)) return null;
            int indx = ((string)path).IndexOf('.');

            string path1 = "";
            string path2 = "";
            if (indx < 0)
            {
                // A vector consumes no segment itself. The full path is passed unchanged to each
                // element, and each element then splits it.
                if (container is AbstractVector)
                {
                    path2 = (string)path;
                }
                else
                {
                    path1 = (string)path;
                    path2 = string.Empty;
                }
            }
            else
            {
                path1 = ((string)path).Substring(0, indx);

                if (container is AbstractVector)
                {
                    path2 = (string)path;
                }
                else
                {
                    path2 = ((string)path).Substring(indx + 1);
                    // The container name is extended with the head and passed down with each
                    // recursion.
                    containerTagName = string.Format("{0}.{1}", containerTagName, path1);
                }
            }

            if (container is ITag)
            {
                tagProps.Add(((ITag)container).GetProperty(((ITag)container).GetPropertyIndex(path1)));
            }
            else if (container is TagManager)
            {
                var tm = (TagManager)container;

                var tag = tm.Get(path1) as ITypeString;
                tagProps.AddRange(GetTagValues(containerTagName, path2, tag));
            }
            else if (container is AbstractVector)
            {
                ((AbstractVector)container).Reset();
                while (((AbstractVector)container).MoveNext())
                {
                    var tag1 = ((AbstractVector)container).Current as ITypeString;
                    tagProps.AddRange(GetTagValues(containerTagName, path2, tag1));
                }
            }

            path1 = null;
            path2 = null;

            return tagProps;
        }

        /// <summary>
        /// Measures the object's protobuf serialized length in memory. GenerateMTVRows uses it to
        /// size pages, so the object's type must be serializable by protobuf-net.
        /// </summary>
        public static long GetByteSize(object config)
        {
            long byteSize = 0;
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, config);
                byteSize = stream.Length;
                stream.Close();
                stream.Dispose();
            }

            return byteSize;
        }

        static int Get32BitHashFromStrings(object dataSource, object columnPaths)
        {
            int num = dataSource.GetHashCode();
            foreach (var str in (string[])columnPaths)
            {
                // This is a multiply-by-31 combination in which position changes the result.
                // unchecked lets overflow wrap instead of throwing.
                num = unchecked(num * 31 + str.GetHashCode());
            }
            return num;
        }

        #endregion
    }

    /// <summary>
    /// Describes one viewer column, and GenerateMTVRows reads only Path from it.
    /// </summary>
    public class MultiTagViewerItem
    {
        private string _path;

        public string Path
        {
            get => _path;
            set
            {
                if (_path == value) return;
                _path = value;
            }
        }

        private Kernel.Logic.EnumLogicalExprItemReferenceType LogicalType { get; set; }
    }
}
