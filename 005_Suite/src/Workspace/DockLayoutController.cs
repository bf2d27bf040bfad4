/*
 * Wraps an AvalonDock DockingManager behind IDockWorkspace, passing event subscriptions, queries
 * for open views and documents, and layout save and restore calls through to the manager given at
 * construction. Views that come in are split by runtime type into dockable or document content.
 * Each branch then either shows, focuses and activates the content, or binds its title, icon and
 * tooltip before showing it. Anchoring searches the docked contents for a visible pane with the
 * wanted anchor. Every instance member works on the single manager field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EditorDocking;
using Editors;

namespace Workspace
{
    internal sealed class DockLayoutController : IDockWorkspace
    {
        private readonly AvalonDock.DockingManager dockManager;

        /// <summary>
        /// Rejects null here so every later member can use dockManager without its own check.
        /// </summary>
        public DockLayoutController(AvalonDock.DockingManager dockManager) => this.dockManager = dockManager ?? throw new System.ArgumentNullException("dockManager");

        public void AttachLayoutChanged(System.EventHandler handler) => dockManager.ActiveContentChanged += handler;

        public void DetachLayoutChanged(System.EventHandler handler) => dockManager.ActiveContentChanged -= handler;

        public AvalonDock.ManagedContent ActiveContent() => dockManager.ActiveContent;

        /// <summary>
        /// Gives an empty array instead of null when the manager has no dockable collection, so
        /// SetContentAnchor can loop over the result without a null check.
        /// </summary>
        public AvalonDock.DockableContent[] DockedContents() => 
            dockManager.DockableContents?.ToArray() ?? System.Array.Empty<AvalonDock.DockableContent>();

        /// <summary>
        /// Counts the manager's floating windows, not its docked or document contents.
        /// </summary>
        public int ContentCount() => dockManager.FloatingWindows.Count();

        public List<IView> GetChannelDriversOpened(string a) => dockManager.GetChannelDriversOpened(a);

        public List<IDocument> GetOpenDocuments(string a) => dockManager.GetDocumentsOpened(a);

        public IView IsViewOpened(string a) => dockManager.isOpened(a);

        /// <summary>
        /// Views that are neither DockableContent nor DocumentContent fall through both branches
        /// and are ignored.
        /// </summary>
        public void SubscribeViewEvent(IView view, RoutedEventHandler loadedHandler)
        {
            if (view is AvalonDock.DockableContent)
            {
                var dockableContent = (AvalonDock.DockableContent)view;
                // Only dockable content backed by an AbstractDocument receives the Loaded handler
                // and is activated. Other dockable content is shown and its pane focused, with no
                // handler and no activation.
                if (view.Document is AbstractDocument)
                {
                    dockableContent.Loaded += loadedHandler;
                    // Content that is already the active document only needs activating. Anything
                    // else is first shown in the manager and its container pane focused, then
                    // activated.
                    if (dockableContent.Equals(dockManager.ActiveDocument))
                    {
                        dockableContent.Activate();
                    }
                    else
                    {
                        dockableContent.Show(dockManager);
                        dockableContent.ContainerPane.Focus();
                        dockableContent.Activate();
                    }
                }
                else
                {
                    dockableContent.Show(dockManager);
                    dockableContent.ContainerPane.Focus();
                }
            }
            else if (view is AvalonDock.DocumentContent)
            {
                var documentContent = (AvalonDock.DocumentContent)view;
                documentContent.Loaded += loadedHandler;
                // Document content always gets the Loaded handler, but it is shown, focused and
                // activated only when it is not already the manager's active content.
                if (!documentContent.Equals(dockManager.ActiveContent))
                {
                    documentContent.Show(dockManager);
                    documentContent.ContainerPane.Focus();
                    documentContent.Activate();
                }
            }
        }

        /// <summary>
        /// Closes the given content; a null argument does nothing.
        /// </summary>
        public void ShowContent(AvalonDock.DockableContent content)
        {
            if (content != null)
                content.Close();
        }

        /// <summary>
        /// Both events are static, so the subscription is held per content type across all
        /// instances rather than on dockManager.
        /// </summary>
        public void AttachContentActivated(System.EventHandler handler)
        {
            AvalonDock.DocumentContent.OnCloseDocument += handler;
            AvalonDock.DockableContent.OnCloseDocument += handler;
        }

        public void NotifyDockStateChanged(AvalonDock.DockableContent.DockStateChanged handler) => 
            AvalonDock.DockableContent.DockStateChangedEvent += handler;

        /// <summary>
        /// Passes the handler to the manager's document-selected registration; nothing is
        /// unsubscribed here.
        /// </summary>
        public void DetachContentActivated(System.EventHandler handler) => dockManager.RegisterOnDocumentSelected(handler);

        public void BindViewProperty(IView view, System.Windows.Data.BindingBase binding)
        {
            var document = view.Document;
            if (view is AvalonDock.DockableContent)
            {
                var dockableContent = (AvalonDock.DockableContent)view;
                dockableContent.SetBinding(AvalonDock.ManagedContent.TitleProperty, binding);

                if (view.Document is Editors.AbstractDocument)
                {
                    var abstractDocument = (Editors.AbstractDocument)view.Document;
                    var rbsDocument = abstractDocument as RuleBasedSystemEditor.RBSDocument;
                    if (rbsDocument != null)
                    {
                        // Uses the document captured from view.Document above. The icon is updated
                        // only when the document is an RBSDocument and its editor is an RBSEditor,
                        // with the document's Type cast to RbsTypes.
                        var rbsEditor = document.Editor as RuleBasedSystemEditor.RBSEditor;
                        if (rbsEditor != null)
                            rbsEditor.UpdateEditorIcon((Kernel.Helpers.RbsTypes)rbsDocument.Type);
                    }
                    // Icon and tooltip are set before Show so the content appears already
                    // decorated.
                    dockableContent.EditorIcon = document.Editor.EditorIconUri;
                    AssignTooltip(dockableContent, document);
                    dockableContent.Show(dockManager);
                }
                else
                {
                    // Dockable content without an AbstractDocument is shown as a document and gets
                    // no icon or tooltip.
                    dockableContent.ShowAsDocument(dockManager);
                }
            }
            else if (view is AvalonDock.DocumentContent)
            {
                var documentContent = (AvalonDock.DocumentContent)view;
                documentContent.SetBinding(AvalonDock.ManagedContent.TitleProperty, binding);
                documentContent.EditorIcon = document.Editor.EditorIconUri;
                AssignTooltip(documentContent, document);
                documentContent.Show(dockManager);
            }
        }

        /// <summary>
        /// Turns backslashes into forward slashes, so a path such as dir\sub\file.txt becomes
        /// dir/sub/file.txt.
        /// </summary>
        internal static string BuildDocumentTooltip(Editors.IDocument document) => document.Path.Replace("\\", "/");

        private static void AssignTooltip(AvalonDock.ManagedContent content, Editors.IDocument document)
        {
            if (content == null) return;
            
            // A literal tooltip is written only when Tooltip has no binding, so an existing
            // binding is not replaced by a local value.
            var bindingExpression = content.GetBindingExpression(AvalonDock.ManagedContent.TooltipProperty);
            if (bindingExpression == null)
                content.Tooltip = BuildDocumentTooltip(document);
        }

        /// <summary>
        /// Hides each floating window whose ContentTitle text matches title exactly, using
        /// case-sensitive ordinal comparison. Every match is hidden, not just the first. A window
        /// with a null title never matches, and a null or empty title returns at once.
        /// </summary>
        public void CloseDocument(string title)
        {
            if (string.IsNullOrEmpty(title)) return;

            var array = dockManager.FloatingWindows;
            for (int i = 0; i < array.Length; i++)
            {
                var floatingWindow = array[i];
                if (string.Equals(floatingWindow.ContentTitle?.ToString(), title, System.StringComparison.Ordinal))
                {
                    floatingWindow.Hide();
                }
            }
        }

        /// <summary>
        /// Returns whatever the manager's RestoreLayout reports for the given layout.
        /// </summary>
        public bool CanCloseDocument(string layout) => dockManager.RestoreLayout(layout);

        public void ActivateDocument(string layout)
        {
            // Saves the manager's current layout to the given layout argument.
            dockManager.SaveLayout(layout);
        }

        public void SetAutoHide(bool value)
        {
            // Stores the flag in the manager's resetLayout_Click member.
            dockManager.resetLayout_Click = value;
        }

        /// <summary>
        /// Takes the first docked content whose container is a DockablePane with the same anchor,
        /// not in DockableWindow state and not hidden, and shows content at that pane's anchor. The
        /// break ensures Show runs only once. With no such pane, content is shown at the requested
        /// anchor anyway.
        /// </summary>
        public void SetContentAnchor(AvalonDock.DockableContent content, AvalonDock.AnchorStyle anchor)
        {
            var result = false;
            var dockableContents = DockedContents();
            for (int i = 0; i < dockableContents.Length; i++)
            {
                var other = dockableContents[i];
                if (other.ContainerPane is AvalonDock.DockablePane dockablePane)
                {
                    if (dockablePane.Anchor == anchor)
                    {
                        if (other.State != AvalonDock.DockableContentState.DockableWindow)
                        {
                            if (!other.ContainerPane.IsHidden)
                            {
                                content.Show(dockablePane.Anchor);
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (!result)
                content.Show(anchor);
        }

        public void DockContent(AvalonDock.DockableContent content)
        {
            if (content != null)
                content.Show(dockManager);
        }

        /// <summary>
        /// Null content is ignored; otherwise the content is shown in this manager at the given
        /// anchor.
        /// </summary>
        public void DockContent(AvalonDock.DockableContent content, AvalonDock.AnchorStyle anchor)
        {
            if (content != null)
                content.Show(dockManager, anchor);
        }
    }
}
