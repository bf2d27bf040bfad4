/*
 * After the base edit refresh runs, queues a callback on the dispatcher of the wrapped TabControl.
 */
namespace Graphics.Objects
{
    using System;
    using System.Windows.Controls;

    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        public override void UpdateEditDoActionComponents()
        {
            base.UpdateEditDoActionComponents();
            // Nothing is dispatched when _component is null or is not a TabControl.
            if ((_component as TabControl) is var component && component is not null)
            {
                component.Dispatcher.BeginInvoke(new Action(() =>
                {
                }));
            }
        }
    }
}
