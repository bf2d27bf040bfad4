namespace WPFHelpers
{
    /// <summary>
    /// An editor whose code completion MyCompletionData serves (MyCompletionData.ObjectInstance).
    /// </summary>
    public interface ITextEditor
    {
    }
}
