namespace WPFHelpers.Controls
{
    public partial class DynamicImagesColumns
    {
        /// <summary>
        /// Asked before a value is taken: false makes the value invalid.
        /// </summary>
        public delegate bool CanAddValueHandler(DynamicImagesColumns sender);
    }
}
