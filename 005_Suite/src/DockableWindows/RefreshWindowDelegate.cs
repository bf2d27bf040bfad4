/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace Suite.DockableWindows
{
    public delegate void RefreshWindowDelegate();
}
