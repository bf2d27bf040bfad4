using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using AlarmsEditor.Util;
using Editors;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Tag;

namespace AlarmsEditor
{
    /// <summary>
    /// Alarms Editor.
    /// </summary>
    public partial class AEditor : AbstractEditor
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        static AEditor _instance;

        /// <summary>
        /// Gets the document icon.
        /// </summary>
        /// <value>The document icon.</value>
        public override BitmapImage DocumentIcon
        {
            // Document and editor icons load the same packed resource, and the two URI properties
            // point to it as well.
            get { return WPFHelpers.Res.LoadBmpPackedImage(@"\Icons\Alarm.ico", "AlarmsEditor"); }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get { return ConfigSuite.Internationalization.StringTable.AEditor_Name; }
        }

        /// <summary>
        /// Gets the extention.
        /// </summary>
        /// <value>The extention.</value>
        public override string Extention
        {
            get { return "alm"; }
        }

        /// <summary>
        /// Gets the editor icon.
        /// </summary>
        /// <value>The editor icon.</value>
        public override BitmapImage EditorIcon
        {
            get { return WPFHelpers.Res.LoadBmpPackedImage(@"\Icons\Alarm.ico", "AlarmsEditor"); }
        }

        /// <summary>
        /// Gets the doc directory.
        /// </summary>
        /// <value>The doc directory.</value>
        public override string DocDirectory
        {
            get { return "Alarms"; }
        }

        /// <summary>
        /// Gets a value indicating whether [include in logical tree].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [include in logical tree]; otherwise, <c>false</c>.
        /// </value>
        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether [include docs in logical tree].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [include docs in logical tree]; otherwise, <c>false</c>.
        /// </value>
        public override bool IncludeDocsInLogicalTree
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the URI of the document icon.
        /// </summary>
        /// <value>The icon URI.</value>
        public override Uri DocumentIconUri
        {
            get { return WPFHelpers.Res.GetBmpPackedImageUri(@"\Icons\Alarm.ico", "AlarmsEditor"); }
        }

        /// <summary>
        /// Gets the URI of the editor icon.
        /// </summary>
        /// <value>The editor icon URI.</value>
        public override Uri EditorIconUri
        {
            get { return WPFHelpers.Res.GetBmpPackedImageUri(@"\Icons\Alarm.ico", "AlarmsEditor"); }
        }

        /// <summary>
        /// Checks if the corresponding editor project file version is compatible with the editor version.
        /// </summary>
        /// <returns></returns>
        public override bool CheckVersion()
        {
            // Returns true when the project's configuration version is lower than this assembly's
            // file version, so an upgrade is needed; equal or newer versions return false.
            return (ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0);
        }

        /// <summary>
        /// Upgrades the corresponding editor project file version to the editor version.
        /// </summary>
        public override void UpgradeVersion()
        {
            // The base upgrade runs first, before any alarm-specific step.
            base.UpgradeVersion();

            if (System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.Equals("4.0.0.0"))
            {
                WriteAlarmItemOnDisk();
            }

            #region Update Alarm from 4.0.2.100

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("4.0.2.100") < 0)
                {
                    IList<IDocument> documents = this.LoadAllDocuments();

                    if (documents != null)
                    {
                        for (int i = 0; i < documents.Count; i++)
                        {
                            ADocument myAlr = documents[i] as ADocument;

                            if (myAlr != null)
                            {
                                OnUpdateMigratingDocument(myAlr.FullNameDocument);

                                AlarmsUtil.CreateStringColumnAlarm(ref myAlr, "tagValue");

                                myAlr.Save();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions propagate to the caller here, unlike the final migration step, which
                // logs and continues.
                throw;
            }

            #endregion Update Alarm from 4.0.2.100

            #region Update Alarm from 4.0.4.0

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("4.0.4.0") < 0)
                {
                    IList<IDocument> documents = this.LoadAllDocuments();

                    if (documents != null)
                    {
                        for (int i = 0; i < documents.Count; i++)
                        {
                            ADocument myAlr = documents[i] as ADocument;

                            if (myAlr != null)
                            {
                                OnUpdateMigratingDocument(myAlr.FullNameDocument);

                                AlarmsUtil.CreateStringColumnAlarm(ref myAlr, "commentary");

                                myAlr.Save();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            #endregion Update Alarm from 4.0.4.0

            // Runs last, after both columns exist, and performs its own check against 4.0.4.0.
            MigrateFromOldDatabase();
        }

		
		/// <summary>
		/// Clears the connection of any document whose connection name is no longer a key in the
		/// project's database connections, saving only those documents; documents with no
		/// connection are left alone.
		/// </summary>
		public void UpdateConnectionItems()
        {
            foreach (ADocument doc in this.LoadAllDocuments())
            {
                bool changed = false;

                if (!String.IsNullOrEmpty(doc.DatabaseConnection))
                    if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections.Keys.Contains(doc.DatabaseConnection))
                    {
                        doc.DatabaseConnection = "";
                        changed = true;
                    }

                if (changed)
                    doc.Save();
            }
        }
        
		public void RenameConnectionItem(string oldItemName, string newItemName)
        {
            // Does nothing unless the new name already exists in project settings; otherwise
            // documents using the old name, matched case-sensitively, are repointed and saved.
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections.Keys.Contains(newItemName))
                return;

            foreach (ADocument doc in this.LoadAllDocuments())
            {
                bool changed = false;

                if (!string.IsNullOrEmpty(doc.DatabaseConnection))
                    if (doc.DatabaseConnection.Equals(oldItemName))
                    {
                        doc.DatabaseConnection = newItemName;
                        changed = true;
                    }

                if (changed)
                    doc.Save();
            }
        }

        /// <summary>
        /// Merges the alarm files that belong to no alarm document into per tag alarm files.
        /// </summary>
        private static void WriteAlarmItemOnDisk()
        {
            // Any error is logged as critical and stops the merge, leaving files processed up to
            // that point already merged and deleted.
            try
            {
                string folder = Paths.AppendProjectPath("Alarms");
                List<string> documents = new List<string>();
                Dictionary<string, string> alarmsByTag = new Dictionary<string, string>();

                Paths.GetDocuments(Paths.AlarmsPath, documents, "*.alm");

                // Upper-casing makes the later containment check ignore case.
                for (int i = 0; i < documents.Count; i++)
                    documents[i] = documents[i].ToUpper();

                string[] files = Directory.GetFiles(folder, "*.alr");
                List<string> orphanFiles = new List<string>();
                string str;
                for (int i = 0; i < files.Length; i++)
                {
                    // Takes the file name's part before the first underscore: "Pumps_001.alr"
                    // gives "PUMPS"; a file is orphaned when that prefix is not among the
                    // collected document entries.
                    str = files[i].Replace(@"\", @"/").Split('/').Last().Split('_')[0].ToUpper();

                    if (!documents.Contains(str))
                        orphanFiles.Add(files[i]);
                }

                foreach (string fileName in orphanFiles)
                {
                    using (FileStream fileStream1 = new FileStream(fileName, FileMode.Open))
                    {
                        // The whole file is read as one string, and its seventh '|'-separated
                        // field, trimmed and upper-cased, is taken as the tag.
                        string alarms = new StreamReader(fileStream1).ReadToEnd();
                        string tag = alarms.Split('|')[6].Trim().ToUpper();

                        if (alarmsByTag.ContainsKey(tag))
                            alarmsByTag[tag] = alarmsByTag[tag] + "\n" + alarms;
                        else
                            alarmsByTag.Add(tag, alarms);
                    }

                    for (int i = 0; i < alarmsByTag.Keys.Count; i++)
                    {
                        string shortName = fileName.Replace(@"\", @"/").Split('/').Last();
                        string tag = alarmsByTag.Keys.ToArray()[i];
                        // The target joins the tag with the orphan's segment after its first
                        // underscore: tag "TANK1" and "Pumps_001.alr" give "TANK1_001.alr"; Append
                        // mode adds to an existing file instead of replacing it.
                        string alarmFileName = string.Format("{0}_{1}", tag, shortName.Split('_')[1]);

                        using (FileStream fileStream = new FileStream(folder + @"\" + alarmFileName, FileMode.Append))
                        {
                            StreamWriter sw = new StreamWriter(fileStream);
                            sw.Write(alarmsByTag[tag]);
                            sw.Flush();
                            // Written entries are removed from the dictionary so they are not
                            // written again for a later orphan.
                            alarmsByTag.Remove(tag);
                        }
                    }

                    // Deletion comes after the read stream has been closed by its using block.
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, Kernel.Messages.RuntimeSource.Editors, "WriteAlarmItemOnDisk -- ", ex);
            }
        }
    }
}
