using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// The members of the runtime window the graphics engine (020 GEngine, GraphicsManager) uses and
    /// none declares, written from those callers.
    /// </summary>
    public partial class GRuntimeView
    {
        /// <summary>
        /// The group screens of the window in which a screen was opened, the last opened last.
        /// </summary>
        public List<GGroupScreen> lOpenedScreens;

        private bool hasAccessTaskBar = true;

        /// <summary>
        /// True once the window has accepted to close (no Closing handler cancelled it).
        /// </summary>
        public bool IsClosing { get; private set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            IsClosing = !e.Cancel;
        }

        /// <summary>
        /// The view of the selected page of the window's first tab object, or null.
        /// </summary>
        public GTabRuntimeView SelectedTab
        {
            get
            {
                GTab tab = (Document as GDocument)?.Items.OfType<GTab>().FirstOrDefault();
                return ((tab?.m_oTab?.SelectedItem as TabItem)?.Content as ScrollViewer)?.Content as GTabRuntimeView;
            }
        }

        /// <summary>
        /// Whether the user may reach the taskbar (SecurityHandler.CanAccessTaskbar): without it the
        /// window stays above every other, the taskbar included.
        /// </summary>
        public bool HasAccessTaskBar
        {
            get { return hasAccessTaskBar; }
            set
            {
                hasAccessTaskBar = value;
                Topmost = !value;
            }
        }
    }
}
