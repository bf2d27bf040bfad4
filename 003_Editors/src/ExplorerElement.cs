namespace Editors
{
    /// <summary>
    /// An element of the studio's explorer.
    /// </summary>
    public partial class ExplorerElement
    {
        /// <summary>
        /// The kind of an element, also the id its document's logic subscribes with (the
        /// communication documents, OPCUADocument and OPCUAGroup, subscribe their EnableLogic
        /// with 2).
        /// </summary>
        public enum TypeIcon
        {
            Comm = 2
        }
    }
}
