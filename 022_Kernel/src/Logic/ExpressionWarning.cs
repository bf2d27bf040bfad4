namespace Kernel.Logic
{
    /// <summary>
    /// A warning found while a logical unit is parsed: the line of the unit's source and the text
    /// shown to the user.
    /// </summary>
    public class ExpressionWarning
    {
        public int Line { get; set; }

        public string Message { get; set; }
    }
}
