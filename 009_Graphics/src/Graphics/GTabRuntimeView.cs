using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.ScriptObjects;
using Graphics.Resources;
using Kernel.Tag;

namespace Graphics
{
    /// <summary>
    /// The runtime view of a screen shown inside a tab of a GTab (the content of the tab's ScrollViewer):
    /// declared nowhere in the first commit, written from its callers (the graphics engine's
    /// GraphicsManager.LoadGTabItems creates it with the screen, the tab control and whether its page is
    /// the selected one, and sets TabItem; the script wrappers ScriptGTabWindow and ScriptAbstracGObject,
    /// GTab's Dispose and the engine read it). It is the screen's window (GDocument.Window) while the
    /// screen is in the tab: the screen's objects stand on a canvas of the screen's size and background,
    /// under a "loading" element shown while the engine opens the screen (IsAdornerVisible). What a
    /// window does to itself (maximize, close, its title) a tab does to the window holding the tab and
    /// to its own page.
    /// </summary>
    public partial class GTabRuntimeView : UserControl, IGWindow, IRuntimeView, IDisposable
    {
        private bool disposed;
        private readonly AdornedControl adorner = new AdornedControl();
        private Canvas presentationCanvas;

        /// <summary>
        /// The tab control holding the view's page.
        /// </summary>
        public TabControlSV m_oTab;

        public GTabRuntimeView()
        {
            adorner.AdornerContent = new LoadingWait();
            Content = adorner;
        }

        public GTabRuntimeView(GDocument document, TabControl tab, bool isSelected)
            : this()
        {
            m_oTab = tab as TabControlSV;
            IsSelectedOnOpen = isSelected;
            Document = document;

            GDocument screen = document;
            if (screen == null)
                return;

            screen.Window = this;
            presentationCanvas = new Canvas
            {
                Width = screen.WindowSize != null ? screen.WindowSize._Width : double.NaN,
                Height = screen.WindowSize != null ? screen.WindowSize._Height : double.NaN,
                Background = screen.Background,
                ClipToBounds = true
            };
            foreach (IGraphicObject graphicObject in screen.Items)
            {
                if (graphicObject is GViewElement)
                    continue;
                FrameworkElement component = graphicObject.Component;
                if (component == null || component.Parent != null)
                    continue;
                if (graphicObject.Location != null)
                {
                    Canvas.SetLeft(component, graphicObject.Location._Left);
                    Canvas.SetTop(component, graphicObject.Location._Top);
                }
                presentationCanvas.Children.Add(component);
            }
            adorner.Content = presentationCanvas;
        }

        /// <summary>
        /// The screen shown in the tab.
        /// </summary>
        public GDocument Document { get; set; }

        /// <summary>
        /// The tab page holding the view.
        /// </summary>
        public TabItem TabItem { get; set; }

        /// <summary>
        /// True when the view's page was the selected one when the view was made.
        /// </summary>
        public bool IsSelectedOnOpen { get; private set; }

        /// <summary>
        /// The canvas the screen's objects stand on (its dispatcher runs the screen's scripts).
        /// </summary>
        public FrameworkElement Container
        {
            get { return presentationCanvas; }
        }

        public bool KeepOwnerNull { get; set; }

        /// <summary>
        /// True while the view is kept, not shown, by the screen cache.
        /// </summary>
        public bool IsCached { get; set; }

        /// <summary>
        /// The "loading" element over the screen.
        /// </summary>
        public bool IsAdornerVisible
        {
            get { return adorner.IsAdornerVisible; }
            set { adorner.IsAdornerVisible = value; }
        }

        /// <summary>
        /// The value, as text, of a screen tag (or screen tag expression) of the screen shown.
        /// </summary>
        public string this[string sVar]
        {
            get { return Convert.ToString(Document?.DocLogic?.getScreenTagValue(sVar)); }
        }

        /// <summary>
        /// The screen window holding the tab.
        /// </summary>
        public IGWindow Owner
        {
            get { return Window.GetWindow(this) as IGWindow; }
        }

        /// <summary>
        /// The position of the view in the window holding it (a tab page does not move on its own).
        /// </summary>
        public double Left
        {
            get { return PositionInWindow().X; }
            set { }
        }

        public double Top
        {
            get { return PositionInWindow().Y; }
            set { }
        }

        /// <summary>
        /// The header of the view's tab.
        /// </summary>
        public string Title
        {
            get { return TabItem?.Header is TextBlock text ? text.Text : Convert.ToString(TabItem?.Header); }
            set
            {
                if (TabItem == null)
                    return;
                if (TabItem.Header is TextBlock text)
                    text.Text = value;
                else
                    TabItem.Header = value;
            }
        }

        private Point PositionInWindow()
        {
            Window window = Window.GetWindow(this);
            return window == null ? new Point() : TranslatePoint(new Point(), window);
        }

        /// <summary>
        /// Runs the screen's OnOpen script once the engine has opened it, and drops the "loading" element.
        /// </summary>
        public void OnOpen()
        {
            Document?.OnOpenGraphic();
            IsAdornerVisible = false;
        }

        public void ShowWindow()
        {
            if (TabItem != null)
                TabItem.IsSelected = true;
        }

        public void Maximize()
        {
            Window window = Window.GetWindow(this);
            if (window != null) window.WindowState = WindowState.Maximized;
        }

        public void Minimize()
        {
            Window window = Window.GetWindow(this);
            if (window != null) window.WindowState = WindowState.Minimized;
        }

        public void Restore()
        {
            Window window = Window.GetWindow(this);
            if (window != null) window.WindowState = WindowState.Normal;
        }

        public void Close()
        {
            Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// Prints the screen shown, after the print dialog.
        /// </summary>
        public void Print(string title)
        {
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
                dialog.PrintVisual(presentationCanvas ?? (Visual)this, title ?? Title ?? "");
        }

        /// <summary>
        /// Prints the screen shown on the printer named.
        /// </summary>
        public void PrintTo(string printerName)
        {
            PrintDialog dialog = new PrintDialog();
            if (!string.IsNullOrEmpty(printerName))
                dialog.PrintQueue = new LocalPrintServer().GetPrintQueue(printerName);
            dialog.PrintVisual(presentationCanvas ?? (Visual)this, Title ?? "");
        }

        public void OpenGraphic(string graphic)
        {
            OpenGraphic(graphic, (Dictionary<string, string>)null);
        }

        /// <summary>
        /// Opens a screen with one tag, given to its first screen tag.
        /// </summary>
        public void OpenGraphic(string graphic, string tag)
        {
            OpenGraphic(graphic, new Dictionary<string, string> { { "_default_", tag } });
        }

        public void OpenGraphic(string graphic, ScriptTagWrapper tag)
        {
            OpenGraphic(graphic, tag?._Name);
        }

        public void OpenGraphic(string graphic, Dictionary<string, ScriptTagWrapper> tags)
        {
            Dictionary<string, string> names = null;
            if (tags != null)
            {
                names = new Dictionary<string, string>();
                foreach (KeyValuePair<string, ScriptTagWrapper> tag in tags)
                    names[tag.Key] = tag.Value?._Name;
            }
            OpenGraphic(graphic, names);
        }

        /// <summary>
        /// Opens a screen through the graphics engine (screen tag name to tag name), owned by the window
        /// holding the tab unless KeepOwnerNull is set.
        /// </summary>
        public void OpenGraphic(string graphic, Dictionary<string, string> tags)
        {
            Window window = WPFHelpers.Controls.GraphicsHelper.GetScreen(graphic, tags);
            if (window == null)
                return;

            Window owner = Window.GetWindow(this);
            if (!KeepOwnerNull && owner != null && window != owner)
                window.Owner = owner;
            if (!window.IsVisible)
                window.Show();
            window.Activate();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (Document != null && Document.Window == this)
                Document.Window = null;
            presentationCanvas?.Children.Clear();
            adorner.Dispose();
            Content = null;
            Document = null;
            TabItem = null;
            GC.SuppressFinalize(this);
        }
    }
}
