namespace Kernel.Tag
{
    /// <summary>
    /// Result of parsing a tag reference ("@Name[1].Member.Prop"); NoError for a valid one.
    /// </summary>
    public enum EnumTagStringErrors
    {
        NoError = 0,
        InvalidTag,
        InvalidIndex,
        InvalidMember,
        InvalidProperty,
        InvalidDynamicVector,
        MissingMember,
        // The reference's evaluation failed with an exception (Graphics' GExpr reports it apart).
        Exception,
        // The name the chart service (033 TagsService.NameResolution.cs) uses.
        NONE = NoError,
    }
}
