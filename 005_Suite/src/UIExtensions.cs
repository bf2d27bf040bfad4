/*
 * Lets callers flush an element's pending rendering synchronously.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Suite
{
    public static class UIExtensions
    {
        public static void Refresh(this UIElement uiElement)
        {
            // Blocking on an empty delegate at Render priority first runs any work already queued
            // at that priority or higher.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }
    }
}
