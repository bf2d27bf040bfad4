/*
 * Holds a tag model serialized as a data contract, with a data source name and a column count that
 * are both exposed read-only. The constructor starts with an empty source and an empty
 * tag-property list.
 */
using System.Runtime.Serialization;
using Kernel.Tag;

namespace TagModels
{
    [DataContract(Name = "MultiTag")]
    class MultiTag: Editors.AbstractPropertyContainer 
    {
        [DataMember(Name = "DataSource")]
        string dataSource;
        [DataMember(Name = "ColumnsCount")]
        int columnsCount;

        public string DataSource
        {
            get { return dataSource; }
        }

        public int GetColumnsCount()
        {
            return columnsCount;
        }

        /// <summary>
        /// This list has no DataMember attribute, so it is left out of serialization.
        /// </summary>
        System.Collections.Generic.List<ITagProperty> tagProperties;

        public MultiTag() 
        {
            dataSource = "";
            tagProperties = new System.Collections.Generic.List<ITagProperty>();
        }
    }
}
