using System.Collections.Generic;

namespace WebAppServerApi.Models
{
    /// <summary>
    /// Class TrendExportToCsvModel.
    /// </summary>
    public class TrendExportToCsvModel
    {
        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; set; }
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public List<List<object>> Data { get; set; }
    }

}
