/*
 * Clears the container reference of the window position, title and window size tags, then passes
 * the same cleanup to the view element when one is set.
 */
using Editors;
using ConfigSuite.Security;
using Kernel.Tag;

#pragma warning disable

namespace Graphics
{
    public partial class GDocument : AbstractDocument, Objects.ScriptObjects.IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        public void CleanContainer()
        {
            windowLocation._TopTag.Container = null;
            windowLocation._LeftTag.Container = null;
            titleExpr.Container = null;
            windowSize._WidthTag.Container = null;
            windowSize._HeightTag.Container = null;
            // Only the view element is null-checked; the fields above must already be set.
            if(viewElement != null)
            {
                this.viewElement.CleanContainer();
            }
        }
    }
}
