/*
 * Makes the static tag-expression parser callable as an instance method on the document.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        public string ParseAddExpressionTags(string tags)
        {
            // Uses no document state, so every instance returns the static method's result for the
            // same input.
            return ParseAddExpressionTagsStatic(tags);
        }
    }
}
