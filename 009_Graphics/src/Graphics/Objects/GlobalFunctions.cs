namespace Graphics.Objects
{
    /// <summary>
    /// Small text helpers the objects' web export calls (GLabel) and no file declares.
    /// </summary>
    internal static class GlobalFunctions
    {
        /// <summary>
        /// True for a hexadecimal digit (0-9, a-f, A-F).
        /// </summary>
        public static bool IsHexaChar(char c)
        {
            return System.Uri.IsHexDigit(c);
        }
    }
}
