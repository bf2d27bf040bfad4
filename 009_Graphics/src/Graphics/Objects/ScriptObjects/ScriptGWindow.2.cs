/*
 * Adapts a GRuntimeView to the IGWindow interface so scripts can move, size, print, close and open
 * graphics in a window. Nearly every member forwards to the one wrapped view. A few also touch the
 * view's GDocument: closing shows its header buttons, printing uses the panel container, and
 * moving keeps the document's window location tags in step with the position set from script.
 * Dispose releases the view and clears the reference, after which Container returns null.
 */
using Graphics;
using Kernel;
using Kernel.Tag;
using RuntimeShapes;
using System.Collections.Generic;
using System.Windows;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGWindow : IGWindow
    {
        /// <summary>
        /// The wrapped view that every member reads or drives; Dispose sets it to null.
        /// </summary>
        private GRuntimeView _view;
        private bool disposed;

        public ScriptGWindow(GRuntimeView view)
        {
            _view = view;
        }

        /// <summary>
        /// Looks up the named variable through the view's own indexer and returns what it gives.
        /// </summary>
        public string this[string sVar]
        {
            get { return _view[sVar]; }
        }

        public IGWindow Owner
        {
            get
            {
                // Reads the owner through the view's explicit IGWindow implementation, so the cast
                // requires GRuntimeView to implement that interface.
                return ((IGWindow)_view).Owner;
            }
        }

        public FrameworkElement Container
        {
            get
            {
                // The view is null after Dispose, so this getter returns null in that case instead
                // of dereferencing it.
                if (_view != null)
                {
                    return _view.Container;
                }
                else
                {
                    return null;
                }
            }
        }

        void IGWindow.ShowWindow()
        {
        }

        void IGWindow.Maximize()
        {
            // Content-driven sizing is switched to Manual first, so the window's size is no longer
            // tied to its content once it is maximized; the check skips the assignment when it is
            // already Manual.
            if (_view.SizeToContent != System.Windows.SizeToContent.Manual)
                ((GRuntimeView)_view).SizeToContent = System.Windows.SizeToContent.Manual;
            _view.Maximize();
        }

        void IGWindow.Minimize()
        {
            _view.Minimize();
        }

        void IGWindow.Restore()
        {
            _view.Restore();
        }

        void IGWindow.Close()
        {
            ((GDocument)_view.Document).ShowHeaderButtons = true;
            // Runs only after the document's header buttons have been switched back on.
            _view.Close();
        }

        double IGWindow.Width
        {
            // Reads the WPF Width property, which is NaN when no explicit width has been set;
            // writes go through SetWidth rather than this property.
            get { return ((FrameworkElement)_view).Width; }
            set
            {
                _view.SetWidth(value);
            }
        }

        void IGWindow.Print(string title)
        {
            ((GDocument)_view.Document).Print(_view.PanelContainer, title);
        }

        void IGWindow.PrintTo(string printerName)
        {
            ((GDocument)_view.Document).PrintTo(_view.PanelContainer, printerName);
        }

        double IGWindow.Height
        {
            get { return ((FrameworkElement)_view).Height; }
            set
            {
                _view.SetHeight(value);
            }
        }

        public double Top
        {
            get { return _view.Top; }
            set
            {
                _view.Top = value;
                // When the document's top location tag is bound to a logical expression, that
                // expression is replaced by the new value as text, so the tag follows the position
                // set from script; for example, Top = 120 stores "120".
                if (((GDocument)_view.Document).WindowLocation._TopTag.LogicalExpr != null) ((GDocument)_view.Document).WindowLocation._TopTag.Expression = value.ToString();
            }
        }

        public double Left
        {
            get { return _view.Left; }
            set
            {
                _view.Left = value;
                // Same tag update as Top, applied to the left location tag.
                if (((GDocument)_view.Document).WindowLocation._LeftTag.LogicalExpr != null) ((GDocument)_view.Document).WindowLocation._LeftTag.Expression = value.ToString();
            }
        }

        public string Title
        {
            get { return _view.Title; }
            set
            {
                _view.Title = value;
            }
        }

        public void OpenGraphic(string graphic)
        {
            _view.OpenGraphic(graphic);
        }

        public void OpenGraphic(string graphic, string tag)
        {
            _view.OpenGraphic(graphic, tag);
        }

        public void OpenGraphic(string graphic, Dictionary<string, string> tags)
        {
            _view.OpenGraphic(graphic, tags);
        }

        public void OpenGraphic(string graphic, ScriptTagWrapper tag)
        {
            _view.OpenGraphic(graphic, tag);
        }

        public void OpenGraphic(string graphic, Dictionary<string, ScriptTagWrapper> tags)
        {
            _view.OpenGraphic(graphic, tags);
        }

        public bool KeepOwnerNull
        {
            get { return _view.KeepOwnerNull; }
            set
            {
                _view.KeepOwnerNull = value;
            }
        }

        public bool IsCached
        {
            get { return _view.IsCached; }
        }

        public virtual void Dispose()
        {
            if (_view != null)
            {
                // The flag is set before the view's Dispose runs, so a nested call made during
                // that Dispose skips it.
                if (!disposed)
                {
                    disposed = true;

                    _view.Dispose();
                }
                // The reference is cleared so that any later Dispose call finds no view and does
                // nothing; this is also why the flag can be reset.
                _view = null;
                disposed = false;
            }
        }
    }
}
