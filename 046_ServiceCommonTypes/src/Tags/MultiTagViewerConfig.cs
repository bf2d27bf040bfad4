/*
 * Describes a multi-tag viewer layout as a serializable data contract. The outer config holds a
 * row count and an array of row configs, and each row holds an index and one tag path string per
 * column. Both constructors size their arrays from the counts passed in and leave every slot null
 * for callers to fill. Disposing the outer config disposes each non-null row and clears its slot,
 * and each row clears its own path strings. Both then drop their array reference and set a flag,
 * so repeated calls return at once.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [Serializable]
    [DataContract(Name = "MultiTagViewerRowConfig", Namespace = "ServiceCommonTypes.Tags")]
    public class MultiTagViewerRowConfig : IDisposable
    {
        [DataMember(Name = "Index", Order = 1)]
        public int Index;

        [DataMember(Name = "ColumnsTagPath", Order = 2)]
        public string[] ColumnsTagPath;

        /// <summary>
        /// Flag: Has Dispose already been called? 
        /// </summary>
        private bool disposed = false;

        public MultiTagViewerRowConfig(int index, int columnsCount)
        {
            this.Index = index;
            // Every slot starts null, and a columnsCount of 0 gives an empty array.
            this.ColumnsTagPath = new string[columnsCount];
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementation of Dispose pattern.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // The flag makes a second call return early.
            if (disposed)
                return;

            if (disposing)
            {
                if (ColumnsTagPath != null)
                {
                    for (int i = 0; i < ColumnsTagPath.Length; i++)
                    {
                        if (ColumnsTagPath[i] != null)
                            ColumnsTagPath[i] = null;
                    }

                    // After disposal the field is null, so readers must null-check it before
                    // indexing.
                    ColumnsTagPath = null;
                }
            }

            disposed = true;
        }
    }

    [Serializable]
    [DataContract(Name = "MultiTagViewerConfig", Namespace = "ServiceCommonTypes.Tags")]
    public class MultiTagViewerConfig
    {
        [DataMember(Name = "TotalRows", Order = 0)]
        public int TotalRows;

        [DataMember(Name = "LastIndex", Order = 1)]
        public int LastIndex;

        /// <summary>
        /// The member is serialized under the contract name "ColumnsTagPath", not "RowsConfig";
        /// changing that name changes the wire format.
        /// </summary>
        [DataMember(Name = "ColumnsTagPath", Order = 2)]
        public MultiTagViewerRowConfig[] RowsConfig;

        /// <summary>
        /// Flag: Has Dispose already been called? 
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// TotalRows only records totalRows, while rowCount sizes RowsConfig. For example, (100,
        /// 10) gives TotalRows 100 and ten null row slots. LastIndex stays 0 unless it is set
        /// later.
        /// </summary>
        public MultiTagViewerConfig(int totalRows, int rowCount)
        {
            this.TotalRows = totalRows;
            RowsConfig = new MultiTagViewerRowConfig[rowCount];
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementation of Dispose pattern.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (RowsConfig != null)
                {
                    for (int i = 0; i < RowsConfig.Length; i++)
                    {
                        if (RowsConfig[i] != null)
                        {
                            // The row is disposed before its slot is nulled, so its path array is
                            // cleared too.
                            RowsConfig[i].Dispose();
                            RowsConfig[i] = null;
                        }
                    }
                    RowsConfig = null;
                }
            }

            // The flag is also set when disposing is false, so later calls return early.
            disposed = true;
        }
    }
}
