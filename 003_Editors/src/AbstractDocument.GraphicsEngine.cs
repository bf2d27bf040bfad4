namespace Editors
{
    public abstract partial class AbstractDocument
    {
        /// <summary>
        /// Subscribes the document to the engine (020 GViewer: after Subscribe(eng, false) drops the
        /// subscription, Subscribe(eng) makes it again).
        /// </summary>
        public void Subscribe(Kernel.Engine.IEngine eng)
        {
            Subscribe(eng, true);
        }
    }
}
