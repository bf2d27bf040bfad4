namespace Kernel.Tag
{
    // The kind of a row in the data watcher's tag tree (DataWatcherItem.RowType); it travels over
    // gRPC as its int value (DataWatcherItemProto.row_type).
    public enum RowStructType
    {
        NotDefined,
        None,
        tagDefault,
        Tag,
        Scalar,
        Property,
        Properties,
        Command,
        Expression,
        Struct,
        Vector,
        VectorItem,
        Matrix,
        Matrix3D,
        Array,
        arrayType,
        DynamicVector,
        DynamicVectorNode,
        TAGDYNAMICVECTOR,
        NumericElement,
        ProcessValue,
        TagTypeValue,
        ScriptNode,
        StaticNode,
        Column,
        DataHead,
        DataLine
    }
}
