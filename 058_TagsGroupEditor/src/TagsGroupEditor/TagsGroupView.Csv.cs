using ConfigSuite.ProjectSettings;

namespace TagsGroupEditor
{
    public partial class TagsGroupView
    {
        /// <summary>
        /// The header line of the alarm notification block of the CSV file, as Export writes it:
        /// the thirteen column names joined by the project's export separator. Import accepts the
        /// block only under this line.
        /// </summary>
        string NotificationHeader
        {
            get
            {
                return string.Join(ProjectSettingsHandler.ExportSeparator, "Alias", "IsEnabled", "LoLo", "Lo", "Hi", "HiHi",
                    "Deviation", "Freeze", "WatchDog", "WatchDog", "True", "False", "Email/WhatsApp");
            }
        }
    }
}
