using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using Editors;
using WPFHelpers.Dialogs;
using WPFHelpers.DataVirtualization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Diagnostics;
using Memento;
using Kernel.Tag;
using Kernel.Helpers.Drivers;
using ConfigurationErrors;

namespace TagsEditor
{
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        void SyncDriverStructureConfig()
        {
            if (document == null)
                return;
            List<string> serializedDriverNames = ProjectSettingsHandler.DriverStructureConfig;
            // Iterates a copy because entries of the original list are replaced inside the loop.
            foreach (string serializedDriverName in serializedDriverNames.ToList())//Foreach serialized driver
            {
                DriverStructure deserializedDriver = DriverStructure.Deserialize(serializedDriverName);//Deserialize to get structure
                if (deserializedDriver.DataType != document.Name)
                    continue;
                HashSet<string> driverMembers = deserializedDriver.Items.Select(item => item.Member).ToHashSet();
                // OfType filters out equipments, so only plain tags become driver members.
                HashSet<string> allChildTagsHash = document.Manager.Tags.OfType<AbstractTypeString>()//Must be tags only, not equipments.
                                   .Select(tag => tag.AtomicName).ToHashSet();
                foreach (AbstractTypeString tag in document.Manager.Tags.OfType<AbstractTypeString>())
                {
                    if (!driverMembers.Contains(tag.AtomicName))
                        deserializedDriver.Items.Add(new DriverStructureItem { Member = tag.AtomicName, Type = tag.StringType });
                }
                // Runs after the additions so members whose tags were renamed or deleted are
                // dropped, while the new names just added are kept.
                deserializedDriver.Items.RemoveAll(item => !allChildTagsHash.Contains(item.Member));//If it does not exist in TagsEditor, remove
                // Looked up again instead of using a loop counter because the list is replaced
                // entry by entry; if two entries hold identical text, IndexOf always finds the
                // first.
                int driverConfigIndex = serializedDriverNames.IndexOf(serializedDriverName);
                if (driverConfigIndex >= 0)
                {
                    serializedDriverNames[driverConfigIndex] = deserializedDriver.Serialize();//Serialize back into xml.
                    // Assigned back after each change so the settings store receives the updated
                    // list, not just the in-place edit.
                    ProjectSettingsHandler.DriverStructureConfig = serializedDriverNames;
                }
            }
        }
    }
}
