using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Engine;

namespace Graphics
{
    /// <summary>
    /// GDocument members the core slice calls (the document's property sheets GraphicsDocProperty and
    /// UserObjectDocProperty, the mementos, AbstractGObject) and no piece declares, written from those
    /// callers. The window settings are saved with the screen under their property names; the
    /// fields carry the names GDocument.cs's ResetWindowDefaults gives them.
    /// </summary>
    public partial class GDocument
    {
        [DataMember(Name = "StartMaximized")]
        private bool startMaximized;
        [DataMember(Name = "Dialog")]
        private bool isDialog;
        [DataMember(Name = "SingleWindow")]
        private bool singleWindow;
        [DataMember(Name = "ShowInTaskBar")]
        private bool showInTaskBar;
        [DataMember(Name = "ShowHeaderButtons")]
        private bool showHeaderButtons;
        [DataMember(Name = "FullScreen")]
        private bool fullScreen;
        [DataMember(Name = "Move")]
        private bool canMove;
        [DataMember(Name = "HorizontalScroll")]
        private bool horizontalScroll;
        [DataMember(Name = "VerticalScroll")]
        private bool verticalScroll;
        [DataMember(Name = "Background")]
        private Brush background;
        [DataMember(Name = "BackgroundPictureUri")]
        private string backgroundPictureUri;
        [DataMember(Name = "WindowLocationSetting")]
        private GraphicsDocProperty.GraphicWindowStartupLocation windowLocationSetting;
        [DataMember(Name = "WindowStyle")]
        private GraphicsDocProperty.GraphicWindowStyle windowStyle;
        [DataMember(Name = "ResizeMode")]
        private GraphicsDocProperty.GraphicResizeMode resizeMode;
        [DataMember(Name = "WindowType")]
        private WindowType windowType;
        [DataMember(Name = "CanResize")]
        private bool canResize;
        [DataMember(Name = "IncludeBackground")]
        private bool includeBackground;
        [DataMember(Name = "BlockInDashboards")]
        private bool blockInDashboards;

        public bool StartMaximized { get { return startMaximized; } set { startMaximized = value; } }
        public bool Dialog { get { return isDialog; } set { isDialog = value; } }
        public bool SingleWindow { get { return singleWindow; } set { singleWindow = value; } }
        public bool ShowInTaskBar { get { return showInTaskBar; } set { showInTaskBar = value; } }
        public bool ShowHeaderButtons { get { return showHeaderButtons; } set { showHeaderButtons = value; } }
        public bool FullScreen { get { return fullScreen; } set { fullScreen = value; } }
        public bool Move { get { return canMove; } set { canMove = value; } }
        public bool HorizontalScroll { get { return horizontalScroll; } set { horizontalScroll = value; } }
        public bool VerticalScroll { get { return verticalScroll; } set { verticalScroll = value; } }
        public Brush Background { get { return background; } set { background = value; } }
        public string BackgroundPictureUri { get { return backgroundPictureUri; } set { backgroundPictureUri = value; } }

        public GraphicsDocProperty.GraphicWindowStartupLocation WindowLocationSetting
        {
            get { return windowLocationSetting; }
            set { windowLocationSetting = value; }
        }

        public GraphicsDocProperty.GraphicWindowStyle WindowStyle { get { return windowStyle; } set { windowStyle = value; } }
        public GraphicsDocProperty.GraphicResizeMode ResizeMode { get { return resizeMode; } set { resizeMode = value; } }
        public WindowType WindowType { get { return windowType; } set { windowType = value; } }

        // A user object's own settings (UserObjectDocProperty).
        public bool CanResize { get { return canResize; } set { canResize = value; } }
        public bool IncludeBackground { get { return includeBackground; } set { includeBackground = value; } }
        public bool BlockInDashboards { get { return blockInDashboards; } set { blockInDashboards = value; } }

        /// <summary>
        /// The screen's variables (screen tags), saved with it.
        /// </summary>
        public DictionaryOfScreenTags ScreenTags
        {
            get { return screenTags; }
        }

        /// <summary>
        /// The window object of the screen (its OnOpen/OnWhile/OnClose scripts), found when the document
        /// subscribes.
        /// </summary>
        public GViewElement ViewElement
        {
            get { return viewElement; }
        }

        /// <summary>
        /// The engine the document is subscribed to; null before the first Subscribe.
        /// </summary>
        public IEngine Engine
        {
            get { return engine; }
        }

        /// <summary>
        /// Raised while an undo or redo step writes the document's settings back, so the handlers that
        /// record steps let those writes pass.
        /// </summary>
        public bool InUndoRedo { get; set; }

        /// <summary>
        /// Moves an object of the screen by offset places in its list (negative: towards the front of the
        /// list); the place is kept inside the list.
        /// </summary>
        public void MoveItemBy(IGraphicObject item, int offset)
        {
            int index = graphicObjects.IndexOf(item);
            if (index < 0 || offset == 0)
                return;

            int target = System.Math.Max(0, System.Math.Min(graphicObjects.Count - 1, index + offset));
            graphicObjects.RemoveAt(index);
            graphicObjects.Insert(target, item);
        }

        /// <summary>
        /// Prints a window's canvas (IGWindow.Print): the print dialog, then the canvas under the title.
        /// </summary>
        public void Print(System.Windows.FrameworkElement panel, string title)
        {
            if (panel == null)
                return;
            System.Windows.Controls.PrintDialog dialog = new System.Windows.Controls.PrintDialog();
            if (dialog.ShowDialog() == true)
                dialog.PrintVisual(panel, title ?? Name);
        }

        /// <summary>
        /// Prints a window's canvas on the named printer of this machine, without a dialog
        /// (IGWindow.PrintTo).
        /// </summary>
        public void PrintTo(System.Windows.FrameworkElement panel, string printerName)
        {
            if (panel == null)
                return;
            System.Windows.Controls.PrintDialog dialog = new System.Windows.Controls.PrintDialog();
            if (!string.IsNullOrEmpty(printerName))
                dialog.PrintQueue = new System.Printing.LocalPrintServer().GetPrintQueue(printerName);
            dialog.PrintVisual(panel, Name);
        }

        /// <summary>
        /// For the HTML export's rewriting of translated calls (AbstractPropertyContainer.FixObjectCalls):
        /// each script interface an object of the screen offers (its script wrapper's interfaces, e.g.
        /// "IGroupScreen", "IMultitagViewer", "IGrouping") to a regular-expression alternation of those
        /// objects' names ("gs1|gs2"). Objects inside groupings count; read anew at each call.
        /// </summary>
        public Dictionary<string, string> RegexObjects
        {
            get
            {
                var namesByInterface = new Dictionary<string, List<string>>();
                var pending = new Stack<IGraphicObject>(Items ?? Enumerable.Empty<IGraphicObject>());
                while (pending.Count > 0)
                {
                    IGraphicObject graphicObject = pending.Pop();
                    if (graphicObject == null)
                        continue;
                    if (graphicObject is GGrouping grouping && grouping.Children != null)
                        foreach (IGraphicObject child in grouping.Children)
                            pending.Push(child);
                    string name = graphicObject.Name?.Text;
                    Type wrapper = graphicObject.getScriptWrapper();
                    if (string.IsNullOrEmpty(name) || wrapper == null)
                        continue;
                    foreach (Type scriptInterface in wrapper.GetInterfaces())
                    {
                        if (!namesByInterface.TryGetValue(scriptInterface.Name, out List<string> names))
                            namesByInterface[scriptInterface.Name] = names = new List<string>();
                        names.Add(Regex.Escape(name));
                    }
                }
                return namesByInterface.ToDictionary(entry => entry.Key, entry => string.Join("|", entry.Value));
            }
        }

        /// <summary>
        /// Set by the HTML export when an object's expression or script could not be turned into the
        /// page's script (the export logs it); the export reports it and clears it at its end.
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// The way from the screen's exported page back to the web folder's root, the prefix of the
        /// pages' links to the web API, images and other screens: "./" for a screen at the top,
        /// "../" for each folder of its full name (FullNameDocument "Main\\Overview" gives "../").
        /// </summary>
        public string WebRelativePath
        {
            get
            {
                string fullName = FullNameDocument ?? "";
                int depth = fullName.Trim('\\', '/').Count(c => c == '\\' || c == '/');
                return depth == 0 ? "./" : string.Concat(Enumerable.Repeat("../", depth));
            }
        }
    }
}
