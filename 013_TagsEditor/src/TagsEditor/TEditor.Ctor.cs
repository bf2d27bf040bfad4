using DockViewFactories;
using DocumentFactories;

namespace TagsEditor
{
    public partial class TEditor
    {
        /// <summary>
        /// The tags editor: documents are TDocument (TagsDocumentFactory), views TDock
        /// (DockViewFactory, whose ViewType is the dock the container shows).
        /// </summary>
        public TEditor() : this(false)
        {
        }

        /// <summary>
        /// With isDte true the editor serves the user data types ("dt" documents in their folder)
        /// instead of the tag lists, as the studio registers it a second time.
        /// </summary>
        public TEditor(bool isDte) : base(new TagsDocumentFactory(), new DockViewFactory())
        {
            g_bIsDTE = isDte;
        }
    }
}
