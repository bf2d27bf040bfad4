using DocumentFactories;
using ViewFactories;

namespace DriverEditor
{
    public partial class DriverEditor
    {
        /// <summary>
        /// The driver editor with its own factories: documents are DriverDocument, views DriverDock.
        /// </summary>
        public DriverEditor() : base(new DriverDocumentFactory(), new DriverViewFactory())
        {
        }
    }
}
