namespace Memento
{
    /// <summary>
    /// One undo or redo step over a target of type T. Restore applies the step to the target and
    /// returns the step that reverses it, so undo and redo hand the same kind of object back and
    /// forth.
    /// </summary>
    /// <typeparam name="T">Type of the target the step is applied to.</typeparam>
    public interface IMemento<T>
    {
        IMemento<T> Restore(T target);
    }
}
