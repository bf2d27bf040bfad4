/*
 * Defines a data-contract tag container holding a data-source name and a column count for a set of
 * tag properties.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.Serialization;

namespace MultiTags
{
    [DataContract(Name = "MultiTag")]
    class MultiTag : Editors.AbstractPropertyContainer
    {
        [DataMember(Name = "DataSource")]
        private string dataSourceName;
        public string DataSource => dataSourceName;

        [DataMember(Name = "ColumnsCount")]
        private int columns;
        public int GetColumnsCount()
        {
            return columns;
        }

        /// <summary>
        /// Carries no DataMember attribute, so this list is left out of serialization.
        /// </summary>
        private List<Kernel.Tag.ITagProperty> items;

        public MultiTag()
        {
            // Starts the name empty rather than null.
            dataSourceName = "";
            items = new List<Kernel.Tag.ITagProperty>();
        }
    }
}
