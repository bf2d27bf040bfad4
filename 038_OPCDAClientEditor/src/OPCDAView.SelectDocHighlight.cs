using Editors;
using Kernel.Messages;

namespace OPCDAClientEditor
{
    /// <summary>
    /// Members of the view that its file uses or its interface asks for and that no file declared.
    /// </summary>
    public partial class OPCDAView
    {
        public delegate void SelectDocPropertiesHandler();

        /// <summary>The reference to highlight once the view is shown (IView).</summary>
        public EditorReference LateHighlight { get; set; }
    }
}
