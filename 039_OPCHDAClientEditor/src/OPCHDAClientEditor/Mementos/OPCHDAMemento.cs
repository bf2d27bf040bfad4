namespace OPCHDAClientEditor.Mementos
{
    using System.Collections;

    using Memento;

    /// <summary>
    /// A class creates generic mementos for OPC HDAs.
    /// </summary>
    public abstract class OPCHDAMemento : IMemento<ArrayList>
    {
        /// <summary>
        /// Restores this instance.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// a value indicating if the restore execution was success
        /// </returns>
        public abstract IMemento<ArrayList> Restore(ArrayList target);
    }
}
