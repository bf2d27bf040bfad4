using System.Collections.Generic;
using System.Linq;

namespace Memento
{
    /// <summary>
    /// Several steps recorded as one. Restore applies them last added first and returns a compound
    /// holding their reverse steps, so restoring that one replays them in the original order.
    /// </summary>
    /// <typeparam name="T">Type of the target the steps are applied to.</typeparam>
    public class CompoundMemento<T> : IMemento<T>
    {
        /// <summary>
        /// The steps; the top of the stack is the last one added.
        /// </summary>
        protected Stack<IMemento<T>> mementos = new Stack<IMemento<T>>();

        /// <summary>
        /// Number of steps held.
        /// </summary>
        public int Size
        {
            get { return mementos.Count; }
        }

        public void Add(IMemento<T> memento)
        {
            mementos.Push(memento);
        }

        /// <summary>
        /// The step at the given position counted from the last one added (0 is the last one).
        /// </summary>
        public IMemento<T> PeekAt(int index)
        {
            return mementos.ElementAt(index);
        }

        /// <summary>
        /// Restores every step, emptying this compound, and returns the compound of reverse steps.
        /// </summary>
        public virtual CompoundMemento<T> Restore(T target)
        {
            CompoundMemento<T> inverse = new CompoundMemento<T>();
            while (mementos.Count > 0)
            {
                inverse.Add(mementos.Pop().Restore(target));
            }
            return inverse;
        }

        IMemento<T> IMemento<T>.Restore(T target)
        {
            return Restore(target);
        }
    }
}
