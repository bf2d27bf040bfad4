using System;
using System.Collections.Generic;
using System.Windows;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// Where the graphics engine hands in the method that gives the window of a screen (a screen
    /// file and its extra parameters). GEngine registers its method when it is created and
    /// unregisters it when it is released.
    /// </summary>
    public static class GraphicsHelper
    {
        private static Func<string, Dictionary<string, string>, Window> getScreen;

        /// <summary>
        /// Registers the method that gives the window of a screen; a method registered again
        /// replaces its earlier registration.
        /// </summary>
        public static void RegisterGetScreen(Func<string, Dictionary<string, string>, Window> handler)
        {
            getScreen -= handler;
            getScreen += handler;
        }

        /// <summary>
        /// Removes the registration of the method (the same method of the same object).
        /// </summary>
        public static void UnregisterGetScreen(Func<string, Dictionary<string, string>, Window> handler)
        {
            getScreen -= handler;
        }

        /// <summary>
        /// The window of a screen from the registered method (a screen a script opens from its window);
        /// null when no engine has registered one.
        /// </summary>
        public static Window GetScreen(string file, Dictionary<string, string> extra)
        {
            return getScreen?.Invoke(file, extra);
        }
    }
}
