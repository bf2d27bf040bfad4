using System.Linq;
using System.Windows;
using Editors;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using MibBrowser.Dialogs;

namespace DriverEditor
{
    public partial class DriverView
    {
        /// <summary>
        /// The tag integration of an SNMP driver (TagIntegration sends "Snmp" documents here): 037's dialog walks the
        /// device's MIB from the document's connection (its Ip, Port, AuthPassword and PrivPassword properties, the
        /// names the older SNMP documents are converted to, else the document's own fields) and the tags chosen there
        /// become rows of the grid, as TagIntegration makes those of the other drivers.
        /// </summary>
        private void SnmpTagIntegration()
        {
            int port;
            if (!int.TryParse(GetPropertyValue("Port"), out port))
                port = m_oDocument.Port;

            var dlg = new SnmpTagIntegrationDlg(GetPropertyValue("Ip") ?? m_oDocument.IP, port,
                GetPropertyValue("AuthPassword") ?? m_oDocument.AuthPassword, GetPropertyValue("PrivPassword") ?? m_oDocument.PrivPassword,
                Items.ToList());

            if (dlg.ShowDialog() != true)
                return;

            undoHistory.BeginCompoundDo();

            foreach (TagIntegrationSnmpItem tag in dlg.Tags)
            {
                ITagComm itag = TagManager.GetRuntimeTagFromTagName(tag.TagName) as ITagComm;

                if (itag == null || TagManager.IsDummyTag(itag as ITag))
                    itag = ResolveTagComm(tag, dlg.TagDocument);

                AddTagIntegrationItemToTheDriver(itag, tag);
            }

            (Application.Current?.MainWindow as IViewContainer)?.UpdateNumberOfTags();

            RemoveEmptyItems();

            AppendNewItem(true);

            undoHistory.EndCompoundDo();
        }

        private string GetPropertyValue(string name)
        {
            return m_oDocument.PropsDocument.FirstOrDefault(property => property.Name == name)?.Value;
        }
    }
}
