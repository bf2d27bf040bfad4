/*
 * Copies this driver document's property values into other driver documents: those loaded from
 * each .drv file under the folder, and the open documents of drivers on the same channel. Loaded
 * copies are saved at once, while open documents only change in memory and keep their earlier
 * clean state.
 */
namespace DriverEditor
{
    using Editors;
    using Kernel.Helpers;
    using Objects.Properties;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        public void SendDeviceValue()
        {
            // The search covers subfolders too.
            string[] drvFiles = Directory.GetFiles(Folder!, "*.drv", SearchOption.AllDirectories);

            foreach (string df in drvFiles)
            {
                DriverDocument? referring = Editor?.CreateDocument(df) as DriverDocument;
                if (referring is null)
                {
                    continue;
                }

                SyncPropertiesTo(referring, true);
            }

            // Past this point, the .drv files have already been updated even when no container or
            // channel drivers are found.
            if (Editor?.Container is null)
            {
                return;
            }

            string channelName = GetChannelName(true);
            List<IView>? drivers = Editor?.Container?.GetChannelDriversOpened(channelName);
            if (drivers is null)
            {
                return;
            }

            foreach (IView viewReferring in drivers)
            {
                DriverDocument? referring = viewReferring?.Document as DriverDocument;

                SyncPropertiesTo(referring, false);
            }
        }

        private void SyncPropertiesTo(DriverDocument? requireChanging, bool onlyClean)
        {
            if (requireChanging is null)
            {
                return;
            }

            if (requireChanging.PropsDocument is null)
            {
                requireChanging.PropsDocument = new List<DriverDocumentProperty>();
            }

            // Lists holding equal items in the same order leave the target untouched, with no copy
            // and no save.
            bool isEqual = PropsDocument.SequenceEqual(requireChanging.PropsDocument);
            if (isEqual)
            {
                return;
            }

            // Read before copying so that an open document that was clean can be marked clean
            // again after the copy.
            bool wasDirty = requireChanging.IsDirty;

            for (int i = 0; i < requireChanging.PropsDocument.Count; i++)
            {
                DriverDocumentProperty current = requireChanging.PropsDocument[i];

                // Worksheet properties are not propagated
                if (WorksheetProps.Contains(current.Name))
                {
                    continue;
                }

                // Properties are matched by name, and the first match wins if a name repeats;
                // names this document lacks keep their old value.
                DriverDocumentProperty? referred = PropsDocument.FirstOrDefault(x => x.Name == current.Name);
                if (referred is null)
                {
                    continue;
                }

                current.Copy(referred);
            }

            if (onlyClean)
            {
                // The flag stays raised only while Save runs for this file-based copy.
                requireChanging.IsUpdatingDeviceInfo = true;
                requireChanging.Save();
                requireChanging.IsUpdatingDeviceInfo = false;
                return;
            }

            if (wasDirty)
            {
                return;
            }

            requireChanging.IsDirty = false;
        }
    }
}
