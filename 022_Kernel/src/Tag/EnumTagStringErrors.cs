namespace Kernel.Tag
{
    /// <summary>
    /// Result of parsing a tag reference ("@Name[1].Member.Prop"). NoError is the value of a
    /// valid reference; the code also names it Valid, OK, Ok and None.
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

        Valid = NoError,
        OK = NoError,
        Ok = NoError,
        None = NoError,
    }
}
