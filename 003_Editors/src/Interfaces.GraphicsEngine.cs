using Kernel.Engine;

namespace Editors
{
    // Members of IDocument the graphics engine (020 GraphicsManager.Reload, GViewer) calls through it on the
    // documents of its views; AbstractDocument holds them.

    public partial interface IDocument
    {
        void Subscribe(IEngine eng, bool activate);

        void Subscribe(IEngine eng);
    }
}
