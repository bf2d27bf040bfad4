namespace Kernel.Helpers
{
    /// <summary>
    /// Texts written for the project's languages (009 GTrendScottPlot's pen descriptions).
    /// </summary>
    public static class LanguageExpressions
    {
        /// <summary>
        /// The text as shown with languages off: without the '@' and '#' that mark it for translation.
        /// </summary>
        public static string RemoveLanguageEncapsuluation2(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Replace("@", "").Replace("#", "");
        }
    }
}
