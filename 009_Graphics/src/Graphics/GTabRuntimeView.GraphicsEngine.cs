using System.Windows;
using System.Windows.Media;

namespace Graphics
{
    /// <summary>
    /// The members of the tab (and group screen) view the graphics engine (020 GEngine.OpenScreen,
    /// GraphicsManager.OpenTabView, gd_OnDocumentTagChanged) uses and none declares, written from
    /// those callers.
    /// </summary>
    public partial class GTabRuntimeView
    {
        private bool openPending;

        /// <summary>
        /// True while the view's page is the selected one and its window the active one.
        /// </summary>
        public bool IsForegroundedView
        {
            get
            {
                Window window = Window.GetWindow(this);
                return window != null && window.IsActive && (TabItem == null || TabItem.IsSelected);
            }
        }

        /// <summary>
        /// Puts the view in the cache: it stays built, hidden under its "loading" element, and the
        /// engine drops the events of its objects.
        /// </summary>
        public void SetCacheMode()
        {
            IsCached = true;
            IsAdornerVisible = true;
        }

        /// <summary>
        /// Takes the view out of the cache; the "loading" element stays while showAdorner is set.
        /// </summary>
        public void RemoveCacheMode(bool showAdorner)
        {
            IsCached = false;
            IsAdornerVisible = showAdorner;
        }

        /// <summary>
        /// Runs the on-tag-changed scripts of the user objects of the screen shown.
        /// </summary>
        public void ExecuteTemplatesTagChanged()
        {
            Document?.ExecuteTemplatesAllOnTagChanged();
        }

        /// <summary>
        /// The runtime view (window or tab view) that holds this view, or null while it is not shown.
        /// </summary>
        public IRuntimeView GetParent()
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                if (parent is IRuntimeView view)
                    return view;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// Opens the screen (OnOpen) when the view is first shown.
        /// </summary>
        public void SetOpenPending()
        {
            if (openPending)
                return;
            openPending = true;
            Loaded += OnPendingLoaded;
        }

        private void OnPendingLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnPendingLoaded;
            openPending = false;
            OnOpen();
        }
    }
}
