namespace Kernel.Tag
{
    /// <summary>
    /// Value type of a tag or of a tag property. None is the type of no basic tag (a structure
    /// or an unknown type name). The numbers are those a property's type travels under between the
    /// tags service and its clients (ChangedItemWithTypeServer.Type, read by
    /// ProtobufConverter.CovertToChangedItemWithTypeServer: 1 an int, 2 a string, 3 a double, 4 a
    /// bool, 5 a date).
    /// </summary>
    public enum EnumTagType
    {
        None = -1,
        Integer = 1,
        String = 2,
        Float = 3,
        Boolean = 4,
        DateTime = 5,
        // The names the gRPC services (033) use for the same types.
        _Double = Float,
        TIMESTAMP = DateTime,
        TagTypeDateTime = DateTime,
        // The name 061, 009, 045 and 005 give Float (Float stays its name).
        Real = Float,
        // The scrambled names 005's trend configuration gives DateTime and String (the pen's refused types).
        UnsignedByteTrioInt64 = DateTime,
        LiteralFormatedReference = String,
    }
}
