using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Graphics.Objects.Adorners
{
    /// <summary>
    /// A content control that shows a second element (AdornerContent) in the adorner layer over its
    /// content while IsAdornerVisible: declared nowhere in the first commit, written from its callers
    /// (the multi-tag viewer shows a "loading" element over its grid while its rows load; the dashboard
    /// wraps each of its user objects in one and shows the resize frame over the one chosen).
    /// </summary>
    public class AdornedControl : ContentControl, IDisposable
    {
        private FrameworkElement adornerContent;
        private FrameworkElementAdorner adorner;
        private bool isAdornerVisible;
        private bool disposed;

        public AdornedControl()
        {
            Loaded += (s, e) => UpdateAdorner();
            Unloaded += (s, e) => RemoveAdorner();
        }

        /// <summary>
        /// The element shown over the content.
        /// </summary>
        public FrameworkElement AdornerContent
        {
            get { return adornerContent; }
            set
            {
                if (adornerContent == value)
                    return;
                RemoveAdorner();
                adornerContent = value;
                UpdateAdorner();
            }
        }

        public bool IsAdornerVisible
        {
            get { return isAdornerVisible; }
            set
            {
                if (isAdornerVisible == value)
                    return;
                isAdornerVisible = value;
                UpdateAdorner();
            }
        }

        private void UpdateAdorner()
        {
            if (disposed)
                return;
            if (!isAdornerVisible || adornerContent == null)
            {
                RemoveAdorner();
                return;
            }
            if (adorner != null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;
            adorner = new FrameworkElementAdorner(adornerContent, this);
            layer.Add(adorner);
        }

        private void RemoveAdorner()
        {
            if (adorner == null)
                return;
            AdornerLayer.GetAdornerLayer(this)?.Remove(adorner);
            adorner.DisconnectChild();
            adorner = null;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            RemoveAdorner();
            disposed = true;
            adornerContent = null;
            Content = null;
            GC.SuppressFinalize(this);
        }
    }
}
