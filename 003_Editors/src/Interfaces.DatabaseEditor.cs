using System.Collections.Generic;
using System.Windows;

namespace Editors
{
    // Members that the database editor (001) calls through these interfaces; AbstractDocument,
    // AbstractEditor and the studio's window (and its docking manager) hold them.
    public partial interface IDocument
    {
        void Save();

        void SaveAs();

        string BrowseItem(Window parent, string item);
    }

    public partial interface IEditor
    {
        string DocDirectory { get; }

        string Server { get; }

        IDocument CreateDocument(string path);
    }

    public partial interface IViewContainer
    {
        List<IView> GetChannelDriversOpened(string channel);
    }
}
