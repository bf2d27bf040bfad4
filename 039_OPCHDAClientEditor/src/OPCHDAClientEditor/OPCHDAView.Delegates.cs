using Kernel.Tag;

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView
    {
        /// <summary>
        /// The views are to reload their items (RefreshGrid).
        /// </summary>
        public delegate void Refresh();

        /// <summary>
        /// A tag changed; oldGroup is the group it was in (OnUpdateView).
        /// </summary>
        public delegate void UpdateView(ITag tag, string oldGroup);

        /// <summary>
        /// The document's properties are to be shown (the dock selects itself).
        /// </summary>
        public delegate void SelectDocPropertiesHandler();
    }
}
