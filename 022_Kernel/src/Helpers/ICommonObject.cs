namespace Kernel.Helpers
{
    /// <summary>
    /// An object edited through common properties, whose changes can be grouped into one undo
    /// step.
    /// </summary>
    public interface ICommonObject
    {
        void BeginCompoundDo();

        void EndCompoundDo();
    }
}
