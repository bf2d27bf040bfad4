using System.Collections.Generic;
using System.Windows;

namespace Editors
{
    // Members that the OPC DA and OPC UA client editors (038, 041) call through these interfaces;
    // AbstractDocument, AbstractEditor and the studio's docking manager hold them.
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
