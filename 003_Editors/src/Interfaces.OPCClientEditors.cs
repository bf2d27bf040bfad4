using System.Collections.Generic;
using System.Windows;

namespace Editors
{
    // Members that the OPC DA and OPC UA client editors (038, 041) call through these interfaces
    // besides those of the other Interfaces.*.cs (OPCDAView's browse button, the documents' tag
    // search on their editor's server, the device documents' update of the open client views);
    // AbstractDocument, AbstractEditor and the studio's docking manager hold them.
    public partial interface IDocument
    {
        string BrowseItem(Window parent, string item);
    }

    public partial interface IEditor
    {
        string Server { get; }
    }

    public partial interface IViewContainer
    {
        List<IView> GetChannelDriversOpened(string channel);
    }
}
