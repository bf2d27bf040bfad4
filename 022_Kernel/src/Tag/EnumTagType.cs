namespace Kernel.Tag
{
    /// <summary>
    /// Value type of a tag or of a tag property. None is the type of no basic tag (a structure
    /// or an unknown type name).
    /// </summary>
    public enum EnumTagType
    {
        None = -1,
        Integer = 0,
        Float = 1,
        Boolean = 2,
        DateTime = 3,
        String = 4,
    }
}
