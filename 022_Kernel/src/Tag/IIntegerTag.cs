namespace Kernel.Tag
{
    /// <summary>
    /// Mark of the integer tags (TagInteger): SetParams of TagNumeric reads their limits as
    /// whole numbers.
    /// </summary>
    internal interface IIntegerTag
    {
    }
}
