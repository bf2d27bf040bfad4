using System.Collections.Generic;
using System.Windows;

namespace Editors
{
    // Members that the database editor (001) calls through these interfaces besides those of the
    // other Interfaces.*.cs; AbstractDocument, AbstractEditor and the studio's window (with its
    // docking manager) hold them.
    public partial interface IDocument
    {
        string BrowseItem(Window parent, string item);
    }

    public partial interface IEditor
    {
        string Server { get; }

        IDocument CreateDocument(string path);
    }

    public partial interface IViewContainer
    {
        List<IView> GetChannelDriversOpened(string channel);
    }
}
