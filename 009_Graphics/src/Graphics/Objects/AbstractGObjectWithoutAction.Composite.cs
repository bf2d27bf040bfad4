using Kernel.Engine;

namespace Graphics.Objects
{
    /// <summary>
    /// The engine an object without actions is subscribed to, kept as AbstractGObjectWithAction keeps its
    /// own: the multi-tag viewer and the video player create their tag events on it.
    /// </summary>
    public abstract partial class AbstractGObjectWithoutAction
    {
        protected IEngine _engine;

        public override void Subscribe(IEngine e, bool activate)
        {
            _engine = e;
            base.Subscribe(e, activate);
        }
    }
}
