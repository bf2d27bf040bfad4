// Stands in for AvalonDock 1.x (AvalonDock35): the control that lays out the panes and shows the
// dockable contents and documents in them. 026_AvalonDock holds the program's own pieces of this
// class (the close and select events, SelectDocument, ActiveContentChanged, DockableContents,
// Documents, DocumentsSource, isOpened, ...); this piece declares none of them. The partial methods
// below (…Hook) are how the stand-in reaches those pieces; With026/DockingManager.With026.cs gives
// them their bodies where 026 is compiled in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace AvalonDock
{
    public partial class DockingManager : ContentControl, IDockHost, IDisposable, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ActiveContentProperty =
            DependencyProperty.Register("ActiveContent", typeof(ManagedContent), typeof(DockingManager),
                new FrameworkPropertyMetadata(null, (d, e) => ((DockingManager)d).ActiveContentChangedHook(e)));

        public static readonly DependencyProperty ActiveDocumentProperty =
            DependencyProperty.Register("ActiveDocument", typeof(ManagedContent), typeof(DockingManager),
                new FrameworkPropertyMetadata(null, (d, e) => ((DockingManager)d).OnActiveDocumentPropertyChanged(e)));

        public static readonly DependencyProperty DocumentsSourceProperty =
            DependencyProperty.Register("DocumentsSource", typeof(IEnumerable), typeof(DockingManager),
                new FrameworkPropertyMetadata(null, (d, e) => ((DockingManager)d).ShowDocumentsSource((IEnumerable)e.NewValue)));

        private static readonly DependencyPropertyKey DockableContentsPropertyKey =
            DependencyProperty.RegisterReadOnly("DockableContents", typeof(ManagedContentCollection<DockableContent>), typeof(DockingManager),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty DockableContentsProperty = DockableContentsPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey DocumentsPropertyKey =
            DependencyProperty.RegisterReadOnly("Documents", typeof(ManagedContentCollection<DocumentContent>), typeof(DockingManager),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty DocumentsProperty = DocumentsPropertyKey.DependencyProperty;

        private EventHandler<CancelEventArgs> documentClosing;
        private EventHandler documentClosed;
        private EventHandler documentSelected;
        private EventHandler activeContentChangedHandler;

        private readonly List<FloatingWindow> floatingWindows = new List<FloatingWindow>();
        private readonly List<Pane> panes = new List<Pane>();
        private DocumentPane mainDocumentPane;
        private FlyoutPaneWindow flyout;

        /// <summary>
        /// Set by the owner around the restore of the default layout (a layout reset). The
        /// stand-in restores a layout the same way either way.
        /// </summary>
        public bool resetLayout_Click;

        public DockingManager()
        {
            SetValue(DockableContentsPropertyKey, new ManagedContentCollection<DockableContent>());
            SetValue(DocumentsPropertyKey, new ManagedContentCollection<DocumentContent>());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the document as sender when a document is selected.
        /// </summary>
        public event EventHandler OnDocumentSelected
        {
            add { documentSelected += value; }
            remove { documentSelected -= value; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The content that has the focus: a document, or a docked, floating or auto-hidden content.
        /// </summary>
        public ManagedContent ActiveContent
        {
            get { return (ManagedContent)GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        /// <summary>
        /// The content of the document pane last made active.
        /// </summary>
        public ManagedContent ActiveDocument
        {
            get { return (ManagedContent)GetValue(ActiveDocumentProperty); }
            set { SetValue(ActiveDocumentProperty, value); }
        }

        public FloatingWindow[] FloatingWindows
        {
            get { return floatingWindows.ToArray(); }
        }

        /// <summary>
        /// The pane where documents are shown.
        /// </summary>
        public DocumentPane MainDocumentPane
        {
            get
            {
                EnsureLayout();
                return mainDocumentPane;
            }
        }

        private ManagedContentCollection<DockableContent> DockableList
        {
            get { return (ManagedContentCollection<DockableContent>)GetValue(DockableContentsProperty); }
        }

        private ManagedContentCollection<DocumentContent> DocumentList
        {
            get { return (ManagedContentCollection<DocumentContent>)GetValue(DocumentsProperty); }
        }

        partial void ActiveContentChangedHook(DependencyPropertyChangedEventArgs e);

        partial void ActiveDocumentClosingHook(CancelEventArgs e);

        partial void ActiveDocumentClosedHook();

        partial void TabSelectedHook(ManagedContent content, ref bool handled);

        partial void FloatingWindowCreatedHook(FloatingWindow window);

        private void OnActiveDocumentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ManagedContent oldDocument)
                oldDocument.IsActiveDocument = false;
            if (e.NewValue is ManagedContent newDocument)
                newDocument.IsActiveDocument = true;
            RaisePropertyChanged("ActiveDocument");
        }

        /// <summary>
        /// Shows the items of DocumentsSource as documents; an item that is no DocumentContent is
        /// put in a new one.
        /// </summary>
        private void ShowDocumentsSource(IEnumerable source)
        {
            if (source == null)
                return;
            foreach (object item in source)
            {
                DocumentContent document = item as DocumentContent ?? new DocumentContent { Content = item };
                ShowAsDocument(document);
            }
        }

        #region Layout

        /// <summary>
        /// Finds the panes of the layout. With no Content the manager builds its own: a pane on each
        /// side around the main document pane.
        /// </summary>
        private void EnsureLayout()
        {
            if (mainDocumentPane != null)
                return;
            if (Content == null)
            {
                DockPanel layout = new DockPanel { LastChildFill = true };
                AddSidePane(layout, AnchorStyle.Left, Dock.Left, 200);
                AddSidePane(layout, AnchorStyle.Right, Dock.Right, 300);
                AddSidePane(layout, AnchorStyle.Top, Dock.Top, 150);
                AddSidePane(layout, AnchorStyle.Bottom, Dock.Bottom, 200);
                mainDocumentPane = new DocumentPane { IsMain = true, manager = this };
                panes.Add(mainDocumentPane);
                layout.Children.Add(mainDocumentPane);
                Content = layout;
                return;
            }
            CollectPanes(Content as DependencyObject);
            mainDocumentPane = panes.OfType<DocumentPane>().FirstOrDefault(p => p.IsMain) ?? panes.OfType<DocumentPane>().FirstOrDefault();
            if (mainDocumentPane == null)
                throw new InvalidOperationException("The DockingManager's content holds no DocumentPane.");
        }

        private void AddSidePane(DockPanel layout, AnchorStyle anchor, Dock side, double size)
        {
            DockablePane pane = new DockablePane { Anchor = anchor, manager = this };
            if (side == Dock.Left || side == Dock.Right)
                pane.Width = size;
            else
                pane.Height = size;
            DockPanel.SetDock(pane, side);
            panes.Add(pane);
            layout.Children.Add(pane);
        }

        private void CollectPanes(DependencyObject element)
        {
            if (element == null)
                return;
            if (element is Pane pane)
            {
                pane.manager = this;
                panes.Add(pane);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
                CollectPanes(child as DependencyObject);
        }

        /// <summary>
        /// The side pane anchored where asked (a content with no anchor goes right); the main
        /// document pane when the layout has no such pane.
        /// </summary>
        private Pane GetDockablePane(AnchorStyle anchor)
        {
            EnsureLayout();
            if (anchor == AnchorStyle.None)
                anchor = AnchorStyle.Right;
            return (Pane)panes.OfType<DockablePane>().FirstOrDefault(p => p.Anchor == anchor) ?? mainDocumentPane;
        }

        /// <summary>
        /// Puts in the main document pane every document that is in no pane.
        /// </summary>
        private void UpdateDocumentPaneArea()
        {
            foreach (DocumentContent document in DocumentList.Where(d => d.ContainerPane == null).ToList())
                MainDocumentPane.Attach(document);
        }

        #endregion

        #region Showing and hiding contents

        /// <summary>
        /// Shows the content where it was last placed: docked on its side, as a document, floating or
        /// auto-hidden. A content shown for the first time goes to the main document pane.
        /// </summary>
        internal void Show(DockableContent content)
        {
            Take(content);
            switch (content.State)
            {
                case DockableContentState.Docked:
                case DockableContentState.AutoHide:
                    DockContent(content, content.LastAnchor);
                    break;
                case DockableContentState.DockableWindow:
                case DockableContentState.FloatingWindow:
                    if (content.ContainerPane == null)
                        Float(content);
                    break;
                case DockableContentState.Hidden:
                    if (content.LastAnchor != AnchorStyle.None)
                        DockContent(content, content.LastAnchor);
                    else
                        ShowAsDocument(content);
                    break;
                default:
                    ShowAsDocument(content);
                    break;
            }
            content.ContainerPane?.Select(content);
        }

        internal void Show(DockableContent content, AnchorStyle anchor)
        {
            Take(content);
            DockContent(content, anchor);
        }

        internal void ShowAsDocument(ManagedContent content)
        {
            Take(content);
            MainDocumentPane.Attach(content);
            if (content is DockableContent dockable)
                dockable.State = DockableContentState.Document;
            CloseEmptyFloatingWindows();
        }

        /// <summary>
        /// Hides the content; it stays in DockableContents.
        /// </summary>
        public void Hide(DockableContent content)
        {
            CloseFlyout();
            if (content.ContainerPane != null)
            {
                if (content.ContainerPane is DockablePane pane && !(pane is FloatingDockablePane) && pane.Anchor != AnchorStyle.None)
                    content.LastAnchor = pane.Anchor;
                content.ContainerPane.Detach(content);
            }
            content.State = DockableContentState.Hidden;
            if (ActiveContent == content)
                ActiveContent = null;
            CloseEmptyFloatingWindows();
        }

        /// <summary>
        /// Shows an auto-hidden content in a flyout window until it loses activation.
        /// </summary>
        internal void ShowFlyout(DockableContent content)
        {
            CloseFlyout();
            flyout = new FlyoutPaneWindow(this, content);
            flyout.Closed += (s, e) => flyout = null;
            flyout.Show();
        }

        private void CloseFlyout()
        {
            if (flyout != null)
                flyout.Close();
        }

        private void Take(ManagedContent content)
        {
            if (content.Manager != null && content.Manager != this)
                content.Detach();
            content.Manager = this;
            if (content is DockableContent dockable)
                DockableList.Add(dockable);
            else if (content is DocumentContent document)
                DocumentList.Add(document);
        }

        private void DockContent(DockableContent content, AnchorStyle anchor)
        {
            CloseFlyout();
            Pane pane = GetDockablePane(anchor);
            pane.Attach(content);
            content.LastAnchor = anchor == AnchorStyle.None ? AnchorStyle.Right : anchor;
            content.State = pane is DocumentPane ? DockableContentState.Document : DockableContentState.Docked;
            CloseEmptyFloatingWindows();
        }

        private void AutoHide(DockableContent content, AnchorStyle anchor)
        {
            if (content.ContainerPane != null)
                content.ContainerPane.Detach(content);
            content.LastAnchor = anchor;
            content.State = DockableContentState.AutoHide;
            CloseEmptyFloatingWindows();
        }

        private void Float(DockableContent content)
        {
            DockableFloatingWindow window = new DockableFloatingWindow(this);
            floatingWindows.Add(window);
            FloatingWindowCreatedHook(window);
            window.HostedPane.Attach(content);
            content.State = DockableContentState.DockableWindow;
            window.Show();
        }

        private void CloseEmptyFloatingWindows()
        {
            foreach (FloatingWindow window in floatingWindows.Where(w => w.HostedPane.Items.Count == 0).ToList())
                window.Close();
        }

        internal void OnFloatingWindowClosed(FloatingWindow window)
        {
            floatingWindows.Remove(window);
        }

        /// <summary>
        /// Drops a closed content from the lists and from the active ones.
        /// </summary>
        internal void Forget(ManagedContent content)
        {
            if (content is DockableContent dockable)
                DockableList.Remove(dockable);
            else if (content is DocumentContent document)
                DocumentList.Remove(document);
            if (ActiveContent == content)
                ActiveContent = null;
            if (ActiveDocument == content)
                ActiveDocument = null;
            CloseEmptyFloatingWindows();
        }

        /// <summary>
        /// A tab was selected by the user.
        /// </summary>
        internal void OnTabSelected(ManagedContent content)
        {
            bool handled = false;
            TabSelectedHook(content, ref handled);
            if (!handled)
                ActiveContent = content;
        }

        internal void OnActiveDocumentClosing(CancelEventArgs e)
        {
            ActiveDocumentClosingHook(e);
        }

        internal void OnActiveDocumentClosed()
        {
            ActiveDocumentClosedHook();
        }

        #endregion

        #region Layout files

        /// <summary>
        /// Writes where each named dockable content is: in the side panes (by anchor), in the
        /// document pane, hidden, or in floating windows.
        /// </summary>
        public void SaveLayout(string path)
        {
            EnsureLayout();
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("DockingManager");
            root.SetAttribute("version", "1.3.0");
            xml.AppendChild(root);

            // Only each named content's place, anchor and state, and each side pane's selected
            // tab, are written here; pane sizes and the nesting of resizing panels are not,
            // whereas AvalonDock's own SaveLayout records them as well.
            foreach (DockablePane pane in panes.OfType<DockablePane>().Where(p => p.Items.Count > 0))
            {
                XmlElement paneElement = AppendElement(root, "DockablePane");
                paneElement.SetAttribute("Anchor", pane.Anchor.ToString());
                paneElement.SetAttribute("SelectedIndex", pane.SelectedIndex.ToString(CultureInfo.InvariantCulture));
                paneElement.SetAttribute("IsAutoHidden", "false");
                AppendContents(paneElement, pane.Items.OfType<DockableContent>());
            }
            foreach (IGrouping<AnchorStyle, DockableContent> group in ContentsIn(DockableContentState.AutoHide).GroupBy(c => c.LastAnchor))
            {
                XmlElement paneElement = AppendElement(root, "DockablePane");
                paneElement.SetAttribute("Anchor", group.Key.ToString());
                paneElement.SetAttribute("IsAutoHidden", "true");
                AppendContents(paneElement, group);
            }
            XmlElement documentPane = AppendElement(root, "DocumentPane");
            documentPane.SetAttribute("IsMain", "true");
            AppendContents(documentPane, mainDocumentPane.Items.OfType<DockableContent>());
            AppendContents(AppendElement(root, "Hidden"), ContentsIn(DockableContentState.Hidden));
            XmlElement windows = AppendElement(root, "Windows");
            foreach (FloatingWindow window in floatingWindows)
                AppendContents(AppendElement(windows, "DockableFloatingWindow"), window.HostedPane.Items.OfType<DockableContent>());

            xml.Save(path);
        }

        private IEnumerable<DockableContent> ContentsIn(DockableContentState state)
        {
            return DockableList.Where(c => c.State == state);
        }

        private static XmlElement AppendElement(XmlElement parent, string name)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            return element;
        }

        private static void AppendContents(XmlElement parent, IEnumerable<DockableContent> contents)
        {
            foreach (DockableContent content in contents.Where(c => !string.IsNullOrEmpty(c.Name)))
            {
                XmlElement element = AppendElement(parent, "DockableContent");
                element.SetAttribute("Name", content.Name);
                element.SetAttribute("Anchor", content.LastAnchor.ToString());
                element.SetAttribute("State", content.State.ToString());
            }
        }

        /// <summary>
        /// Places the dockable contents a layout file names, found by their Name among the contents
        /// this manager holds; a content the file does not name stays where it is. Returns false
        /// when the file cannot be read as a layout.
        /// </summary>
        public bool RestoreLayout(string path)
        {
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.Load(path);
            }
            catch (Exception e) when (e is XmlException || e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            if (xml.DocumentElement == null || xml.DocumentElement.Name != "DockingManager")
                return false;

            EnsureLayout();
            foreach (XmlElement element in xml.DocumentElement.GetElementsByTagName("DockableContent").OfType<XmlElement>().ToList())
            {
                DockableContent content = DockableList.FirstOrDefault(c => c.Name == element.GetAttribute("Name"));
                if (content == null)
                    continue;
                XmlElement place = element.ParentNode as XmlElement;
                while (place != null && place.Name != "DockablePane" && place.Name != "DocumentPane" && place.Name != "Hidden" && place.Name != "Windows")
                    place = place.ParentNode as XmlElement;
                switch (place?.Name)
                {
                    case "DockablePane":
                        AnchorStyle anchor = ReadAnchor(place);
                        if (place.GetAttribute("IsAutoHidden") == "true")
                            AutoHide(content, anchor);
                        else
                            DockContent(content, anchor);
                        break;
                    case "DocumentPane":
                        ShowAsDocument(content);
                        break;
                    case "Hidden":
                        Hide(content);
                        break;
                    case "Windows":
                        if (content.ContainerPane != null)
                            content.ContainerPane.Detach(content);
                        Float(content);
                        break;
                }
            }
            foreach (XmlElement paneElement in xml.DocumentElement.GetElementsByTagName("DockablePane").OfType<XmlElement>())
            {
                Pane pane = GetDockablePane(ReadAnchor(paneElement));
                if (int.TryParse(paneElement.GetAttribute("SelectedIndex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int index)
                    && index >= 0 && index < pane.Items.Count)
                    pane.Select((ManagedContent)pane.Items[index]);
            }
            return true;
        }

        private static AnchorStyle ReadAnchor(XmlElement paneElement)
        {
            AnchorStyle anchor;
            return Enum.TryParse(paneElement.GetAttribute("Anchor"), out anchor) ? anchor : AnchorStyle.Right;
        }

        #endregion

        /// <summary>
        /// Closes the floating windows and lets go of every content.
        /// </summary>
        public void Dispose()
        {
            CloseFlyout();
            foreach (FloatingWindow window in floatingWindows.ToList())
                window.Close();
            foreach (ManagedContent content in DockableList.Cast<ManagedContent>().Concat(DocumentList).ToList())
            {
                content.ContainerPane?.Detach(content);
                Forget(content);
            }
        }
    }
}
