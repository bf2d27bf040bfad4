using Kernel.Engine;

namespace Graphics
{
    /// <summary>
    /// The members of the screen document the graphics engine (020 GViewer, GraphicsManager) calls and
    /// none declares, written from those callers.
    /// </summary>
    public partial class GDocument
    {
        /// <summary>
        /// Subscribes the screen's objects to the engine (GViewer's one-argument form).
        /// </summary>
        public void SubscribeObjects(IEngine eng)
        {
            SubscribeObjects(eng, true);
        }

        /// <summary>
        /// When set, a screen shown again from the cache runs its entry (OnWhile) logic only while the
        /// engine's active window shows a tab in the foreground. No screen property holds it, so it
        /// is never set.
        /// </summary>
        public bool ExecuteEntryOnlyOnForeground { get; set; }
    }
}
