using System.Windows.Input;
using Editors;
using Kernel.Messages;

namespace LanguageEditor.DockableWindows
{
    /// <summary>
    /// The language document's pane in the studio, holding its LanguageView.
    /// </summary>
    public partial class LanguageDock : AvalonDock.DockableContent, IView, ISelectable
    {
        private LanguageView view;

        /// <summary>The studio's selection handler (Main.Add); the language table selects nothing for the property grid.</summary>
        public event MouseButtonEventHandler Selected;

        public LanguageDock()
        {
            InitializeComponent();
        }

        public IView CreateView(LanguageDocument document)
        {
            view = new LanguageView(document);
            gridLanguage.Children.Add(view);
            return this;
        }

        /// <summary>The document's file changed outside the studio: the dock shows it read again.</summary>
        public void ReloadDocument(LanguageDocument document)
        {
            view.Document = document;
        }

        /// <summary>A text of the project became translatable (its key is in the file already).</summary>
        public void UpdateLanguageDictionary(string key)
        {
            view.AddKey(key);
        }

        #region IView Members

        public IDocument Document
        {
            get { return view == null ? null : view.Document; }
        }

        public EditorReference LateHighlight { get; set; }

        public void MenuCommand(string command)
        {
            view.MenuCommand(command);
        }

        #endregion
    }
}
