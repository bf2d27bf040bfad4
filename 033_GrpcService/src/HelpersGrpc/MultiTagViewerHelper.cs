/*
 * Builds and pages the per-row column layout of a multi-tag viewer from runtime tags.
 * GenerateMTVRows turns the data source and column paths into a cache key and, under a lock,
 * either rebuilds the rows or reuses the cached list. It then returns the slice that starts at
 * lastIndex. Rows are built by resolving the data source tag and walking each column path through
 * it with GetTagsProperties. GenerateRowsConfiguration then lines the columns up by entry
 * position. The page size is scaled so that the serialized page stays near MaxConfigBytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System.IO;

namespace GrpcService.HelpersGrpc
{
    public class MultiTagViewerHelper
    {
        /// <summary>
        /// Byte budget for one returned page, measured against the protobuf-serialized size of the
        /// whole cached row list.
        /// </summary>
        private const long MaxConfigBytes = 1500000;

        /// <summary>
        /// Keyed by an order-sensitive hash of the data source and column paths, so different keys can
        /// collide; every access is done under a lock on this dictionary.
        /// </summary>
        private static Dictionary<int, List<MultiTagViewerRowConfig>> lastMemoryTagViewerConfig = new Dictionary<int, List<MultiTagViewerRowConfig>>();

        /// <summary>
        /// Generates the MTV config
        /// </summary>
        public static MultiTagViewerConfig GenerateMTVRows(string dataSource, string[] columnPaths, int lastIndex)
        {
            // Column order changes this key, because each string hash is mixed in by position.
            int idDataSource = GetHashCode(dataSource, columnPaths);
            List<MultiTagViewerItem> columnsPath = new List<MultiTagViewerItem>();
            foreach (string columnPath in columnPaths)
            {
                columnsPath.Add(new MultiTagViewerItem() { Path = columnPath });
            }
            List<MultiTagViewerRowConfig> mtvRows = null;
            lock (lastMemoryTagViewerConfig)
            {
                try
                {
                    // A request from index 0 always rebuilds the rows; the cached list is replaced
                    // with them, so later pages index into the same list as page 0.
                    if (lastIndex == 0)
                    {
                        mtvRows = GenerateMTVRowsConfig(dataSource, columnsPath);
                        if (!lastMemoryTagViewerConfig.ContainsKey(idDataSource))
                            lastMemoryTagViewerConfig.Add(idDataSource, mtvRows);
                        else
                            lastMemoryTagViewerConfig[idDataSource] = mtvRows;
                    }
                    else if (lastMemoryTagViewerConfig.ContainsKey(idDataSource))
                    {
                        mtvRows = lastMemoryTagViewerConfig[idDataSource];
                    }
                    else
                    {
                        mtvRows = GenerateMTVRowsConfig(dataSource, columnsPath);
                        lastMemoryTagViewerConfig.Add(idDataSource, mtvRows);
                    }
                }
                catch (Exception)
                {
                    // If building fails, the previous list for this key is served; with no cached
                    // list mtvRows stays null and the method returns null.
                    if (lastMemoryTagViewerConfig.ContainsKey(idDataSource))
                        mtvRows = lastMemoryTagViewerConfig[idDataSource];
                }
            }
            if (mtvRows == null)
            {
                return null;
            }
            // The whole list is serialized here on every call, not just the page.
            long configBytes = GetByteSize(mtvRows);
            int maxNumberTagsConfig = mtvRows.Count;
            // Row sizes are treated as uniform: 1000 rows serializing to 3,000,000 bytes give
            // round(1000 * 1500000 / 3000000) = 500 rows per page.
            if (configBytes > MaxConfigBytes)
                maxNumberTagsConfig = (int)Math.Round(mtvRows.Count * (double)MaxConfigBytes / configBytes);
            // Clamps the page to the rows that remain, so with 1000 rows, lastIndex 800 and a page
            // of 500, only 200 rows are returned.
            if (mtvRows.Count - lastIndex <= maxNumberTagsConfig)
                maxNumberTagsConfig = mtvRows.Count - lastIndex;

            // Checked after the clamp, which went negative when lastIndex passes the end;
            // lastIndex equal to Count still yields an empty page.
            if (mtvRows.Count < lastIndex)
            {
                return null;
            }
            MultiTagViewerConfig config = new MultiTagViewerConfig(mtvRows.Count, maxNumberTagsConfig);
            int auxId = 0;
            for (int j = lastIndex; j < maxNumberTagsConfig + lastIndex; j++)
            {
                config.RowsConfig[auxId] = mtvRows[j];
                auxId++;
            }
            // The caller passes this back as lastIndex to get the next page; it equals the total
            // row count once every row has been sent.
            config.LastIndex = lastIndex + auxId;
            return config;
        }

        /// <summary>
        /// Gets all the GRPC configured RealTimeGrid fields
        /// </summary>
        public static List<string> GetMTVColumnsFields(string dataSource, string[] columnsPaths)
        {
            // Keeps, in the given order, only the columns for which "dataSource.column" names an
            // existing runtime tag.
            List<string> foundColumnsTagPath = new List<string>();
            foreach (string column in columnsPaths)
            {
                string tagName = dataSource + "." + column;
                ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
                if (tag != null)
                {
                    foundColumnsTagPath.Add(column);
                }
            }
            return foundColumnsTagPath;
        }

        /// <summary>
        /// Wrapping arithmetic, so overflow cannot throw. Per-process string hashes make the key
        /// valid only within the running process.
        /// </summary>
        private static int GetHashCode(object dataSource, object i_Columns)
        {
            // Example key for two columns: (h(ds) * 31 + h(c1)) * 31 + h(c2). The data source and
            // every column must be non-null.
            int hashCode = dataSource.GetHashCode();
            string[] tags = (string[])i_Columns;
            foreach (string tag in tags)
            {
                hashCode = unchecked(hashCode * 31 + tag.GetHashCode());
            }
            return hashCode;
        }

        /// <summary>
        /// Gets the serialized size in bytes
        /// </summary>
        public static long GetByteSize(object config)
        {
            // Serializes with protobuf-net into memory and reports the stream length, so the
            // argument must be a type protobuf-net can serialize.
            using (var memoreStream = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(memoreStream, config);
                var size = memoreStream.Length;
                return size;
            }
        }

        private static List<MultiTagViewerRowConfig> GenerateMTVRowsConfig(object dataSource, List<MultiTagViewerItem> columnsPath)
        {
            // If the data source name resolves to no tag, every column yields nothing and an empty
            // row list is built and cached.
            ITypeString tag = TagManager.GetRuntimeTagFromTagName((string)dataSource);
            return GenerateRowsConfiguration(dataSource, columnsPath, tag);
        }


        /// <summary>
        /// Produces one row per entry of the first resolved column; each later column is read at
        /// the same index, so it needs at least that many entries.
        /// </summary>
        private static List<MultiTagViewerRowConfig> GenerateRowsConfiguration(object dataSource, List<MultiTagViewerItem> columnsPath, object tagResource)
        {
            List<MultiTagViewerRowConfig> finalConfig = new List<MultiTagViewerRowConfig>();
            List<List<ITagProperty>> tagsColumns = new List<List<ITagProperty>>();
            List<int> columnIndexes = new List<int>();

            for (int c = 0; c < columnsPath.Count; c++)
            {
                List<ITagProperty> tagsPropertiesByPath = GetTagsProperties(dataSource, columnsPath[c].Path, tagResource);
                // Columns that resolve to nothing are dropped here, while columnIndexes keeps each
                // kept column's original position so it fills the right slot.
                if (tagsPropertiesByPath != null && tagsPropertiesByPath.Count > 0)
                {
                    tagsColumns.Add(new List<ITagProperty>(tagsPropertiesByPath));
                    columnIndexes.Add(c);
                }
            }

            if (tagsColumns.Count > 0)
            {
                for (int k = 0; k < tagsColumns[0].Count; k++)
                {
                    // Slots are sized by every requested column; a column that resolved nothing
                    // leaves its own slot empty.
                    finalConfig.Add(new MultiTagViewerRowConfig(k, columnsPath.Count));

                    for (int j = 0; j < tagsColumns.Count; j++)
                    {
                        List<ITagProperty> auxTagsColumn = tagsColumns[j];
                        // Reduces the tag name to its last segment after normalizing backslashes
                        // to slashes, then stores "segment;index", e.g. "Area\Pump1" with index 3
                        // gives "Pump1;3".
                        string tagPath = (string)((ITag)auxTagsColumn[k].Tag).Name.Value;
                        tagPath = tagPath.Replace("\\",'/'.ToString());
                        if (tagPath.Contains('/'))
                        {
                            tagPath = tagPath.Split('/')[(tagPath.Split('/').Length-1)];
                        }
                        finalConfig[k].ColumnsTagPath[columnIndexes[j]] = tagPath + ";" + auxTagsColumn[k].Index;
                        tagPath = null;
                    }
                }
            }
            return finalConfig;
        }

        /// <summary>
        /// Walks a dotted column path down from tagResource and collects the properties it reaches.
        /// A TagManager consumes one segment and recurses into the named child. A vector leaves the
        /// path unchanged for each element, so a vector yields one property per element. An ITag
        /// returns the single property named by the current segment. For "Motor.Speed" with Motor a
        /// vector, every element gets "Speed", giving one row per element. Any other resource type
        /// yields an empty list.
        /// </summary>
        private static List<ITagProperty> GetTagsProperties(object dataSource, object columnPath, object tagResource)
        {
            List<ITagProperty> tags = new List<ITagProperty>();
            if (tagResource == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty((string)columnPath))
            {
                return null;
            }
            int indexPoint = ((string)columnPath).IndexOf('.');
            string currentTagPath = "";
            string nextTagPath = "";

            if (indexPoint < 0)
            {
                // A vector does not consume a path segment; the full path goes on to each of its
                // elements.
                if (tagResource is Kernel.Tag.AbstractVector)
                {
                    nextTagPath = (string)columnPath;
                }
                else
                {
                    currentTagPath = (string)columnPath;
                    nextTagPath = string.Empty;
                }
            }
            else
            {
                currentTagPath = ((string)columnPath).Substring(0, indexPoint);

                if (tagResource is Kernel.Tag.AbstractVector)
                {
                    nextTagPath = (string)columnPath;
                }
                else
                {
                    nextTagPath = ((string)columnPath).Substring(indexPoint + 1);
                    dataSource = string.Format("{0}.{1}", dataSource, currentTagPath);
                }
            }

            if (tagResource is ITag)
            {
                // Only the current segment is looked up on an ITag; any further path after it is
                // not followed.
                tags.Add(((ITag)tagResource).GetProperty(((ITag)tagResource).GetPropertyIndex(currentTagPath)));
            }
            else if (tagResource is TagManager)
            {
                TagManager localManager = (TagManager)tagResource;
                ITypeString val = localManager.Get(currentTagPath) as ITypeString;
                // A null result from the child, such as a missing child or an empty remaining
                // path, is treated as no properties.
                tags.AddRange(GetTagsProperties(dataSource, nextTagPath, val) ?? new List<ITagProperty>());
            }
            else if (tagResource is Kernel.Tag.AbstractVector)
            {
                ((Kernel.Tag.AbstractVector)tagResource).Reset();
                while (((Kernel.Tag.AbstractVector)tagResource).MoveNext())
                {
                    Kernel.Tag.ITypeString val = ((Kernel.Tag.AbstractVector)tagResource).Current;
                    tags.AddRange(GetTagsProperties(dataSource, nextTagPath, val));
                }
            }
            currentTagPath = null;
            nextTagPath = null;
            return tags;
        }
    }
}
