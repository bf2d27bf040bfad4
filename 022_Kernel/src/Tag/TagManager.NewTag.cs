using ConfigSuite.Internationalization;

namespace Kernel.Tag
{
    /// <summary>
    /// The save of the new-tag dialogs (003 NewTag, the driver editor's tag creation): one tag, a
    /// vector of 1 to 3 dimensions (the sizes of the dimensions in use) or a dynamic vector, of a
    /// type name, in a tags document.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// Creates the tag and saves its document. False, with the reason in error, when the name
        /// is not a tag name or is taken; false with error left empty when the document or the
        /// type is unknown.
        /// </summary>
        public static bool SaveNewTag(string tagName, string type, string tagDocument, int dimension, int size1, int size2, int size3, bool isDynamic, ref string error)
        {
            string name = StripAt(tagName);
            if (string.IsNullOrEmpty(name) || !ValidSintax.IsMatch(name))
            {
                error = string.Format(StringTable.InvalidTagName, tagName);
                return false;
            }
            if (GetTypeString(name) != null)
            {
                error = string.Format(StringTable.NewTag_NameAlreadyExist, name);
                return false;
            }
            if (isDynamic)
                return CreateDynamicTag(tagDocument, name, type);
            if (dimension <= 0)
                return CreateTag(tagDocument, name, type);
            return CreateArray(tagDocument, name, type, size1, dimension > 1 ? size2 : 0, dimension > 2 ? size3 : 0);
        }
    }
}
