/*
 * Keeps the current ProjectSettings in static state and moves it to and from an XML file at
 * _ProjectSettingsPath using DataContractSerializer. Loading or creating sets
 * CurrentProjectSetting and the path, then the save path stamps the version, refreshes the hash,
 * writes the file and clears Changed. After a write it calls the registered redundancy and started
 * callbacks. Load and save catch and discard every exception. ID helpers derive the next free User
 * and Profile ID, and small helpers rewrite one XML tag and format a hash as hex.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// Replaces the first "&lt;tag xmlns…&gt;…&lt;/tag&gt;" element in txtData with separate
        /// Height and Width elements, taken from the values of its first and last child elements.
        /// For example, "&lt;Size
        /// xmlns=…&gt;&lt;a&gt;10&lt;/a&gt;&lt;b&gt;20&lt;/b&gt;&lt;/Size&gt;" becomes
        /// "&lt;SizeHeight&gt;10&lt;/SizeHeight&gt;&lt;SizeWidth&gt;20&lt;/SizeWidth&gt;". It
        /// returns true only when it made that rewrite, and a parse error returns false.
        /// </summary>
        private static bool RecFindTag(object tag, ref string txtData)
        {
            int num1 = txtData.IndexOf("<" + tag + " xmlns");
            if (num1 >= 0)
            {
                // num2 is the index just past the closing tag, so the substring below spans the
                // whole element.
                int num2 = txtData.IndexOf("</" + tag + ">") + ("</" + tag + ">").Length;
                if (num2 >= 0)
                {
                    string str1 = "";
                    string str2 = "";
                    bool flag = false;
                    try
                    {
                        XElement xelement = XElement.Parse(txtData.Substring(num1, num2 - num1));
                        str1 = "";
                        str2 = "";
                        if (xelement.FirstNode is XElement firstNode)
                            str1 = firstNode.Value;
                        XElement lastNode = xelement.LastNode as XElement;
                        if (lastNode != null)
                            str2 = lastNode.Value;
                        // Both child values must be non-empty; otherwise txtData stays unchanged.
                        if (!string.IsNullOrEmpty(str1))
                        {
                            if (!string.IsNullOrEmpty(str2))
                            {
                                string str3 = txtData.Substring(0, num1);
                                string str4 = txtData.Substring(num2);
                                txtData = string.Format("{0}<{1}Height>{2}</{1}Height><{1}Width>{3}</{1}Width>{4}", str3, tag, str1, str2, str4);
                                flag = true;
                            }
                        }
                    }
                    catch
                    {
                    }
                    return flag;
                }
            }
            return false;
        }

        /// <summary>
        /// Path and callback are set only after ReadObject succeeds, so a failed read leaves the
        /// previous path in place. On success the stream is closed here and the caller must not
        /// reuse it.
        /// </summary>
        public static void initProjectSettings(string sProjectFile, Stream file)
        {
            try
            {
                XmlDictionaryReader nodeReader = XmlDictionaryReader.CreateTextReader(file, new XmlDictionaryReaderQuotas());
                ProjectSettingsHandler.CurrentProjectSetting = (ProjectSettings)new DataContractSerializer(typeof(ProjectSettings)).ReadObject(nodeReader);
                nodeReader.Close();
                nodeReader = null;
                file.Close();
                file.Dispose();
                file = null;
                ProjectSettingsHandler._ProjectSettingsPath = sProjectFile;
                ProjectSettingsHandler.pProjectSettingsStarted?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        public static void newProjectSettings(string sProjectFile)
        {
            ProjectSettingsHandler.CurrentProjectSetting = new ProjectSettings();
            ProjectSettingsHandler._ProjectSettingsPath = sProjectFile;
            // The started callback is cleared before saving, so the reload inside the save below
            // invokes nothing.
            ProjectSettingsHandler.pProjectSettingsStarted = null;
            // Clearing VersionError lets the save stamp the current version into the new settings.
            ConfigSuite.Configuration.Version.VersionError = false;
            ProjectSettingsHandler.saveProjectSettings();
        }

        /// <summary>
        /// Does nothing while SaveProjectDisabled is set, and otherwise saves with reload.
        /// </summary>
        public static void saveProjectSettings()
        {
            if (!ProjectSettingsHandler.SaveProjectDisabled)
                ProjectSettingsHandler.saveProjectSettings(true);
        }

        public static void saveProjectSettings(bool reload)
        {
            try
            {
                // The file is written only when Checklargerversion returns false.
                if (!ConfigSuite.Configuration.Version.Checklargerversion(ProjectSettingsHandler.JalleTixVersion))
                {
                    ProjectSettingsHandler.SameProcessSaving = true;
                    if (!ConfigSuite.Configuration.Version.VersionError)
                        ProjectSettingsHandler.CurrentProjectSetting.UpdateVersion(ConfigSuite.Configuration.Version.JalleTixVersion);
                    // The hash is regenerated only when the stored one still validates.
                    if (ProjectSettingsHandler.ValidateHashCode())
                        ProjectSettingsHandler.RegenerateHashCode();
                    // FileMode.Create truncates any existing file before writing.
                    FileStream fileStream = new FileStream(ProjectSettingsHandler._ProjectSettingsPath, FileMode.Create);
                    XmlDictionaryWriter nodeWriter = XmlDictionaryWriter.CreateTextWriter(fileStream);
                    new DataContractSerializer(typeof(ProjectSettings)).WriteObject(nodeWriter, ProjectSettingsHandler.CurrentProjectSetting);
                    nodeWriter.Close();
                    nodeWriter = null;
                    fileStream.Close();
                    fileStream.Dispose();
                    // Changed is cleared only after the write completes, so it stays set if the
                    // write throws.
                    ProjectSettingsHandler.CurrentProjectSetting.Changed = false;
                    if (ProjectSettingsHandler.CurrentProjectSetting != null && ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                    {
                        ProjectSettingsHandler.SendToRedundantHandler toRedundantHandlerFunc = ProjectSettingsHandler.pSendToRedundant;
                        if (toRedundantHandlerFunc != null)
                            toRedundantHandlerFunc();
                    }
                    // With reload, listeners are told the settings were (re)started after each
                    // save.
                    if (reload)
                        ProjectSettingsHandler.pProjectSettingsStarted?.Invoke();
                }
            }
            catch (Exception)
            {
            }
            // This runs outside the try, so SameProcessSaving is reset even when the save throws.
            ProjectSettingsHandler.SameProcessSaving = false;
        }

        /// <summary>
        /// Returns the highest User Id plus one, or 0 when there are no settings or no users. For
        /// example, Ids 3 and 7 give 8. Because the maximum starts at 0, lists with only negative
        /// Ids give 1.
        /// </summary>
        internal static long GetNextUserId()
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null || ProjectSettingsHandler.CurrentProjectSetting.Users.Count <= 0)
                return 0;
            long num = 0;
            using (IEnumerator<User> enumerator = ProjectSettingsHandler.CurrentProjectSetting.Users.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    User current = enumerator.Current;
                    if (current.Id > num)
                        num = current.Id;
                }
            }
            return num + 1L;
        }

        /// <summary>
        /// Works the same way as GetNextUserId, over UserProfiles.
        /// </summary>
        internal static long GetNextProfileId()
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null || ProjectSettingsHandler.CurrentProjectSetting.UserProfiles.Count <= 0)
                return 0;
            long num = 0;
            using (IEnumerator<Profile> enumerator = ProjectSettingsHandler.CurrentProjectSetting.UserProfiles.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Profile current = enumerator.Current;
                    if (current.Id > num)
                        num = current.Id;
                }
            }
            return num + 1L;
        }

        public static void CloseProjectSettings(bool saveProject)
        {
            // The callback is cleared first, so the save below does not fire it.
            ProjectSettingsHandler.pProjectSettingsStarted = null;
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;
            // This save still honours SaveProjectDisabled.
            if (saveProject)
                ProjectSettingsHandler.saveProjectSettings();
            ProjectSettingsHandler.CurrentProjectSetting = null;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of val and returns two lowercase hex digits per hash byte, so a
        /// 32-byte SHA-256 digest gives 64 characters. Arguments of other types fail at the casts.
        /// </summary>
        private static string getBytesToStringHEX(object hashAlgorithm, object val)
        {
            byte[] hash = ((HashAlgorithm)hashAlgorithm).ComputeHash(Encoding.UTF8.GetBytes((string)val));
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = 0; index < hash.Length; ++index)
                stringBuilder.Append(hash[index].ToString("x2"));
            return stringBuilder.ToString();
        }
    }
}
