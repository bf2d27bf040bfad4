using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

namespace Graphics
{
    /// <summary>
    /// The runtime window of a screen: its constructor, which the graphics engine calls
    /// (020 GraphicsManager.OpenGraphicView, GViewer: new GRuntimeView(document)), and the fields and
    /// members its pieces use and none declares, written from those pieces. The window
    /// shows the screen's objects on a canvas over its background, inside a scroll viewer; when it has
    /// loaded it connects the objects to the screen's compiled logic (OnOpen).
    /// </summary>
    public partial class GRuntimeView
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_RESTORE = 0xF120;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool DrawMenuBar(IntPtr hWnd);

        // The screen shown (GRuntimeView.cs names it so).
        private GDocument gDocument;

        private PropertyChangedEventHandler propertyChanged;

        // The objects under the mouse that have an action, the hot keys of the screen's objects and
        // the keys held down (GRuntimeView.2.xaml.cs).
        private List<AbstractGObjectWithAction> hitActionObjects = new List<AbstractGObjectWithAction>();
        private Dictionary<GHotKeys, List<IGraphicObject>> hotKeyObjects = new Dictionary<GHotKeys, List<IGraphicObject>>();
        private List<Key> pressedKeys = new List<Key>();

        // Values kept for the window's objects by name, restored into them when the window has loaded
        // (nothing in the sources keeps any yet).
        private Dictionary<string, object> windowData;

        private HwndSource mainHwndSource;
        private HwndSourceHook windowProcHook;
        private HwndSource secondHwndSource;
        private HwndSourceHook sysCommandHook;

        // When set, the window keeps its system menu and only records minimize, maximize and restore
        // as user activity (nothing in the sources sets it).
        private bool isSuppressed;

        // The place the screen was saved with (the window's start in Manual placement).
        private double savedTop;
        private double savedLeft;

        private ScrollViewer oScrollViewer;

        // The objects whose screen tag delegates are registered with the screen's logic.
        private readonly List<AbstractGObject> screenTagObjects = new List<AbstractGObject>();
        private IDocumentLogic registeredLogic;
        private bool disposed;

        public GRuntimeView(GDocument document)
        {
            Document = document;
            gDocument = document;
            document.Window = this;

            Title = document.Title?.Expression;
            ShowInTaskbar = document.ShowInTaskBar;
            WindowStyle = ToWindowStyle(document.WindowStyle);
            ResizeMode = ToResizeMode(document.ResizeMode);
            WindowStartupLocation = ToStartupLocation(document.WindowLocationSetting);
            if (document.FullScreen)
            {
                WindowStyle = WindowStyle.None;
                WindowState = WindowState.Maximized;
            }

            if (document.WindowLocation != null)
            {
                savedTop = document.WindowLocation._Top;
                savedLeft = document.WindowLocation._Left;
            }

            backgroundCanvas = new Canvas { Background = document.Background };
            presentationCanvas = new Canvas { Background = System.Windows.Media.Brushes.Transparent };
            foreach (IGraphicObject graphicObject in document.Items)
            {
                if (graphicObject is GViewElement || graphicObject.Component == null)
                    continue;
                presentationCanvas.Children.Add(graphicObject.Component);
            }

            var layers = new Grid();
            layers.Children.Add(backgroundCanvas);
            layers.Children.Add(presentationCanvas);
            oScrollViewer = new ScrollViewer
            {
                HorizontalScrollBarVisibility = document.HorizontalScroll ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = document.VerticalScroll ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden,
                Content = layers
            };
            Content = oScrollViewer;

            if (document.WindowSize != null)
                ApplyScaling(document.WindowSize._Width, document.WindowSize._Height);

            document.GetRegisteredHotKeys(hotKeyObjects);

            Loaded += OnLoaded;
            Closing += HandleClosing;
            PreviewMouseDown += OnViewerMouseDown;
            MouseMove += OnMouseMoveHitTest;
            PreviewKeyDown += OnKeyDownHandled;
            PreviewKeyUp += OnKeyUpHandled;
            Deactivated += OnDeactivatedClearKeys;
            LocationChanged += SaveWindowLocation;
            SizeChanged += OnWindowSizeChanged;
        }

        private static WindowStyle ToWindowStyle(GraphicsDocProperty.GraphicWindowStyle style)
        {
            switch (style)
            {
                case GraphicsDocProperty.GraphicWindowStyle.None: return WindowStyle.None;
                case GraphicsDocProperty.GraphicWindowStyle.ToolWindow: return WindowStyle.ToolWindow;
                case GraphicsDocProperty.GraphicWindowStyle.SingleBorderWindow: return WindowStyle.SingleBorderWindow;
                default: return WindowStyle.ThreeDBorderWindow;
            }
        }

        private static ResizeMode ToResizeMode(GraphicsDocProperty.GraphicResizeMode mode)
        {
            switch (mode)
            {
                case GraphicsDocProperty.GraphicResizeMode.NoResize: return ResizeMode.NoResize;
                case GraphicsDocProperty.GraphicResizeMode.CanMinimize: return ResizeMode.CanMinimize;
                default: return ResizeMode.CanResize;
            }
        }

        private static WindowStartupLocation ToStartupLocation(GraphicsDocProperty.GraphicWindowStartupLocation location)
        {
            switch (location)
            {
                case GraphicsDocProperty.GraphicWindowStartupLocation.CenterOwner: return WindowStartupLocation.CenterOwner;
                case GraphicsDocProperty.GraphicWindowStartupLocation.Manual: return WindowStartupLocation.Manual;
                default: return WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// When the window has loaded: the screen's objects are connected to its compiled logic, and
        /// the user objects' on-tag-changed scripts run once the screen has drawn.
        /// </summary>
        private void InitializeAsync()
        {
            OnOpen();
            Dispatcher.BeginInvoke(new Action(ExecuteTemplatesWhenDocumentReady), DispatcherPriority.Background);
        }

        /// <summary>
        /// Registers each object of the screen (and of its groupings) with the screen's compiled logic
        /// (the document's DocLogic, there once the document has subscribed): an object hears through
        /// CompiledObject_ScreenTagChanging/ChangedDelegate when a screen tag is about to be bound to
        /// another tag and when it has been.
        /// </summary>
        public void OnOpen()
        {
            IDocumentLogic logic = gDocument?.DocLogic;
            if (logic == null || logic == registeredLogic)
                return;

            UnregisterScreenTagObjects();
            registeredLogic = logic;
            foreach (IGraphicObject graphicObject in gDocument.Items)
                RegisterScreenTagObject(graphicObject);
        }

        private void RegisterScreenTagObject(IGraphicObject graphicObject)
        {
            if (graphicObject is AbstractGObject gObject)
            {
                registeredLogic.RegisterOnScreenTagChanging(gObject.CompiledObject_ScreenTagChangingDelegate);
                registeredLogic.RegisterOnScreenTagChanged(gObject.CompiledObject_ScreenTagChangedDelegate);
                screenTagObjects.Add(gObject);
            }
            if (graphicObject is GGrouping grouping && grouping.Children != null)
                foreach (IGraphicObject child in grouping.Children)
                    RegisterScreenTagObject(child);
        }

        private void UnregisterScreenTagObjects()
        {
            if (registeredLogic != null)
            {
                foreach (AbstractGObject gObject in screenTagObjects)
                {
                    registeredLogic.UnregisterOnScreenTagChanging(gObject.CompiledObject_ScreenTagChangingDelegate);
                    registeredLogic.UnregisterOnScreenTagChanged(gObject.CompiledObject_ScreenTagChangedDelegate);
                }
            }
            screenTagObjects.Clear();
            registeredLogic = null;
        }

        /// <summary>
        /// Restores a value kept for the window's object of that name: the XAML of the content of its
        /// content control.
        /// </summary>
        private void DeserializeWPFObjectContainer(string objectName, object value)
        {
            IGraphicObject graphicObject = gDocument?.Items == null ? null : FindObject(objectName);
            if (graphicObject?.ContentControlComponent is ContentControl host && value is string xaml && !string.IsNullOrEmpty(xaml))
                host.Content = XamlReader.Parse(xaml);
        }

        private IGraphicObject FindObject(string objectName)
        {
            foreach (IGraphicObject graphicObject in gDocument.Items)
                if (graphicObject.Name?.Text == objectName)
                    return graphicObject;
            return null;
        }

        // The scaling modifier of the screen the window is on: its height and its width.
        private double GetPrimaryScreenHeight()
        {
            return SystemParameters.PrimaryScreenHeight;
        }

        private double GetPrimaryScreenWidth()
        {
            return SystemParameters.PrimaryScreenWidth;
        }

        // Brings the canvas to the screen's size, scaled, before the window is fitted around it.
        private void ScaleToWindowSize()
        {
            if (gDocument?.WindowSize != null)
                ApplyScaling(gDocument.WindowSize._Width, gDocument.WindowSize._Height);
        }

        #region IGWindow, IRuntimeView

        IGWindow IGWindow.Owner
        {
            get { return Owner as IGWindow; }
        }

        /// <summary>
        /// Shows the window, as a dialog when the screen is one.
        /// </summary>
        public void ShowWindow()
        {
            if (IsVisible)
            {
                Activate();
                return;
            }
            if (gDocument != null && gDocument.Dialog)
                ShowDialog();
            else
                Show();
        }

        public void Print(string title)
        {
            gDocument?.Print(PanelContainer, title);
        }

        public void PrintTo(string printerName)
        {
            gDocument?.PrintTo(PanelContainer, printerName);
        }

        public bool IsAdornerVisible { get; set; }

        #endregion

        /// <summary>
        /// Releases the window: its objects leave the screen's logic, its hooks and hot keys are
        /// removed and the screen no longer names it as its window.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            disposed = true;
            if (!disposing)
                return;

            UnregisterScreenTagObjects();
            if (mainHwndSource != null && windowProcHook != null)
                mainHwndSource.RemoveHook(windowProcHook);
            if (secondHwndSource != null && sysCommandHook != null)
                secondHwndSource.RemoveHook(sysCommandHook);
            if (gDocument != null)
            {
                gDocument.RemoveRegisteredHotKeys(hotKeyObjects);
                if (gDocument.Window == this)
                    gDocument.Window = null;
            }
            hotKeyObjects.Clear();
            hitActionObjects.Clear();
            pressedKeys.Clear();
            presentationCanvas?.Children.Clear();
        }
    }
}
