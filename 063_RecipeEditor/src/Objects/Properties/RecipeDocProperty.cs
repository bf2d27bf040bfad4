/*
 * Exposes a RecipeDocument through GenericDocProperty unchanged; it differs from the base class
 * only by its display-name attribute.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using AvalonDock;
using ConfigSuite.AttributeHelper;
using Editors;
using Editors.Properties;
using Kernel;

namespace RecipeEditor.Objects.Properties
{
    [AttributeDisplayName("DisplayName_RecipeDocument")]
    public class RecipeDocProperty : GenericDocProperty
    {
        /// <summary>
        /// Properly Create
        /// </summary>
        /// <param name="doc"></param>
        public RecipeDocProperty(RecipeDocument doc)
            : base(doc)
        {
            // The base constructor does all the setup with the document, so this body adds
            // nothing.
            return;
        }
    }
}
