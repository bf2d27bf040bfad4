/*
 * Blocks until the dispatcher has run everything queued at Render priority or higher.
 */
using System;
using System.Windows.Threading;

namespace Suite
{
    public static class UIExtensions
    {
        public static void Refresh(this System.Windows.UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }
    }
}
