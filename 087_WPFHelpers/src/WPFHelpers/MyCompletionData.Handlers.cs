namespace WPFHelpers
{
    public partial class MyCompletionData
    {
        /// <summary>
        /// Told the whole document text after a completion was inserted.
        /// </summary>
        public delegate void CompleteMyCompletionDataHandler(string text);
    }
}
