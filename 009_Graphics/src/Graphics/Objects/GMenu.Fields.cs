using Graphics.Objects.Properties;
using Kernel.Engine;

namespace Graphics.Objects
{
    /// <summary>
    /// The names GMenu's pieces give the fields of GMenu.12.cs (whose constructor the callers use), and
    /// the engine the entries' scripts are subscribed with when they run.
    /// </summary>
    public partial class GMenu
    {
        // The pressed (selected entry) colour.
        private ref GPropBrush pressedBrush => ref m_oPressedBrush;
        private ref GPropBrush selectionColor => ref m_oPressedBrush;

        // The widest and tallest entry measured while the menu is built (FromGTree), which the web
        // export sizes its entries with.
        private ref int cachedWidth => ref layoutPass;
        private ref int cachedHeight => ref maxItemHeight;

        private IEngine _engine;

        public override void Subscribe(IEngine e, bool activate)
        {
            _engine = e;
            base.Subscribe(e, activate);
            backgroundBrush?.Subscribe(e, activate);
            foregroundBrush?.Subscribe(e, activate);
            m_oPressedBrush?.Subscribe(e, activate);
            font?.Subscribe(e, activate);
        }
    }
}
