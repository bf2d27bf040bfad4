namespace Kernel.Tag
{
    /// <summary>
    /// The range of the tag's own type (TagNumeric: the float range for TagFloat, the int range
    /// otherwise), the outer bounds the tag editor checks MaxValue and MinValue against.
    /// </summary>
    public partial interface ITagNumeric
    {
        ScriptVar MAX_VALUE { get; }

        ScriptVar MIN_VALUE { get; }
    }
}
