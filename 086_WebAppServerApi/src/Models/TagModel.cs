namespace WebAppServerApi.Models
{
    /// <summary>
    /// Class TagModel.
    /// </summary>
    public class TagModel
    {
        /// <summary>
        /// Gets or sets the name of the tag.
        /// </summary>
        /// <value>The name of the tag.</value>
        public  string tagName     { get; set; }
        /// <summary>
        /// Gets or sets the member.
        /// </summary>
        /// <value>The member.</value>
        public  string member      { get; set; }
        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public  string properties  { get; set; }
        /// <summary>
        /// Gets or sets the property.
        /// </summary>
        /// <value>The property.</value>
        public  string property    { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public  string value       { get; set; }
        /// <summary>
        /// Gets or sets the index of the property.
        /// </summary>
        /// <value>The index of the property.</value>
        public  byte PropertyIndex { get; set; }
        /// <summary>
        /// Gets or sets the tags name.
        /// </summary>
        /// <value>The tags name.</value>
        public  string[] tagsName  { get; set; }
        /// <summary>
        /// Gets or sets the properties array.
        /// </summary>
        /// <value>The properties array.</value>
        public  string[] propertiesArray { get; set; }
        /// <summary>
        /// Gets or sets the keys.
        /// </summary>
        /// <value>The keys.</value>
        public  string[] keys      { get; set; }
        /// <summary>
        /// Gets or sets the page unique identifier.
        /// </summary>
        /// <value>The page unique identifier.</value>
        public  string pageGuid    { get; set; }
        /// <summary>
        /// Name of the document
        /// </summary>
        public string docName { get; set; }
        /// <summary>
        /// Gets or sets the screen path.
        /// </summary>
        /// <value>The screen path.</value>
        public string screenPath    { get; set; }
    }
}
