namespace Kernel.Helpers
{
    public partial class HdaURI
    {
        /// <summary>
        /// Separates the request fields inside the item, as in the other driver addresses (0xa8).
        /// </summary>
        private const char CHAR_PROPERTIES_SEPARATION = (char)0xa8;
    }
}
