namespace Kernel.Tag
{
    // The kind of a row in the data watcher's tag tree (DataWatcherItem.RowType); it travels over
    // gRPC as its int value (DataWatcherItemProto.row_type). The values are those the tags service
    // gives (033 TagsService.GetRowStructTypeFromTagName: 0 a tag, 1 to 3 a vector of one to three
    // dimensions, 4 a dynamic vector, 5 a structure, 7 a tag's property, 8 an expression, -1 none);
    // the DataWatcher's pieces name some of them under other names, which stand as aliases where the
    // rows they handle are plainly those (a tag's value, timestamp and quality; a dynamic vector's
    // size; a property; an expression).
    public enum RowStructType
    {
        NotDefined = -1,
        Scalar = 0,
        Tag = Scalar,
        tagDefault = Scalar,
        StaticNode = Scalar,
        NumericElement = Scalar,
        DataLine = Scalar,
        Vector = 1,
        Matrix = 2,
        Matrix3D = 3,
        DynamicVector = 4,
        DynamicVectorNode = DynamicVector,
        VectorItem = DynamicVector,
        Array = DynamicVector,
        arrayType = DynamicVector,
        TAGDYNAMICVECTOR = DynamicVector,
        Struct = 5,
        Property = 7,
        Properties = Property,
        ProcessValue = Property,
        Command = Property,
        Expression = 8,
        ScriptNode = Expression,
        None = 9,
        TagTypeValue = 10,
        Column = 11,
        DataHead = 12
    }
}
