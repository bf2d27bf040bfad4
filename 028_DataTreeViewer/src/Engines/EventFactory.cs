/*
 * Engine registered under the fixed name "DataWatcher". It keeps a reference to its DataWatcher
 * owner, and its start and stop steps only run the base engine behaviour.
 */
using System;
using Kernel.Engine;
namespace DataTreeViewer.Engines
{
    [Serializable]
    internal class EventFactory : AbstractEngine
    {
        private object owner;

        public EventFactory(DataWatcher owner)
        {
            this.owner = owner;
        }

        protected override void Starting()
        {
            base.Starting();
        }

        protected override void Stopping()
        {
            base.Stopping();
        }

        public override string EngineName
        {
            get { return "DataWatcher"; }
        }
    }
}
