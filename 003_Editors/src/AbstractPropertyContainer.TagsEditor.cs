namespace Editors
{
    public partial class AbstractPropertyContainer
    {
        /// <summary>
        /// The name of the page property this object edits (the tags editor gives each of its
        /// property objects the name it reports changes under).
        /// </summary>
        public string PropertyName { get; set; }
    }
}
