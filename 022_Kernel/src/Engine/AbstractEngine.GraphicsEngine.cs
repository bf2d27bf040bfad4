using System;
using System.Threading;

namespace Kernel.Engine
{
    public abstract partial class AbstractEngine
    {
        /// <summary>
        /// Runs an action on the thread of a synchronization context (020 GEngine: a screen view's
        /// dispatcher): waited for when wait is set, else queued behind the work already there. The
        /// action is told whether the context was missing, in which case it runs on the calling
        /// thread.
        /// </summary>
        public static void ExecuteAction(Action<bool> action, SynchronizationContext context, bool wait)
        {
            if (action == null)
                return;
            if (context == null)
            {
                action(true);
                return;
            }
            if (wait)
                context.Send(_ => action(false), null);
            else
                context.Post(_ => action(false), null);
        }
    }
}
