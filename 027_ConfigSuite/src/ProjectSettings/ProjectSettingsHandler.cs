/*
 * Loads a project settings file into a static, shared settings object and keeps two static events
 * whose handlers are added without duplicates. initProjectSettings first normalizes the file text,
 * applies XmlUpdate and tests whether it parses as XML. If it does not parse, the text is
 * decrypted and written back to disk. The file is then deserialized with DataContractSerializer,
 * the path is stored, and the started event is raised after Prepare. Each Register method calls
 * its Unregister method before adding, so re-registering the same handler replaces it instead of
 * stacking it.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ConfigSuite.Configuration;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        public static bool IsUnitTest = false;

        // Declare the event.
        private static event ProjectSettingsStartedHandler pProjectSettingsStarted;

        public static void RegisterProjectSettingsStarted(ProjectSettingsStartedHandler handler)
        {
            // Make sure we don`t insert a method multipletimes, not production relevant, demanded by unittest
            if (pProjectSettingsStarted != null)
                UnregisterProjectSettingsStarted(handler);

            pProjectSettingsStarted += handler;
        }

        public static void UnregisterProjectSettingsStarted(ProjectSettingsStartedHandler handler)
        {
            try
            {
                if(pProjectSettingsStarted == null)
                    return;

                //Remove event only if already registered, not production relevant, demanded by unittest
                foreach (Delegate tempDeler in pProjectSettingsStarted.GetInvocationList())
                {
                    // GetInvocationList returns a snapshot array, so removing from the event
                    // inside the loop is allowed. Each entry with the same Method triggers one
                    // removal of handler, which only matches a delegate with the same target as
                    // well. The empty catch discards any error.
                    if (tempDeler.Method == handler.Method)
                        pProjectSettingsStarted -= handler;
                }
            }
            catch
            {
            }
        }

        private static event SendToRedundantHandler pSendToRedundant;

        public static void RegisterSendToRedundant(ProjectSettingsHandler.SendToRedundantHandler handler)
        {
            // Make sure we don`t insert a method multipletimes
            if (pSendToRedundant != null)
                UnregisterSendToRedundant(handler);

            pSendToRedundant += handler;
        }

        public static void UnregisterSendToRedundant(SendToRedundantHandler handler)
        {
            try
            {
                if(pSendToRedundant == null)
                    return;
                //Remove event only if already registered
                foreach (Delegate tempDeler in pSendToRedundant.GetInvocationList())
                {
                    // Same removal rule as for the started event: a match on Method alone triggers
                    // one removal of handler.
                    if (tempDeler.Method == handler.Method)
                        pSendToRedundant -= handler;
                }
            }
            catch { }
        }

        private static ProjectSettings _currentProjectSetting;
        /// <summary>
        /// Only initProjectSettings assigns this, through the private setter. It keeps the previous
        /// value if a later load fails before the assignment.
        /// </summary>
        public static ProjectSettings CurrentProjectSetting
        {
            get { return _currentProjectSetting; }
            private set { _currentProjectSetting = value; }
        }


        private static string _ProjectSettingsPath;
        public static string ProjectSettingsPath
        {
            get { return _ProjectSettingsPath; }
        }

        public static bool SaveProjectDisabled = false;
        public static bool SameProcessSaving = false;

        private static double _minScale = 0;
        private static double _maxScale = float.MaxValue;

        public static bool initProjectSettings(string sProjectFile)
        {
            try
            {
                if (!string.IsNullOrEmpty(sProjectFile))
                {
                    if (File.Exists(sProjectFile))
                    {
                        bool isPlainXml = false;
                        string sContent = File.ReadAllText(sProjectFile, Encoding.UTF8);
                        // The quote replacement only reaches the disk when the text is written
                        // back. Otherwise the deserializer below reads the file with its original
                        // quotes.
                        sContent = sContent.Replace("\"", "'");

                        try
                        {
                            // Any exception from XmlUpdate or Parse sends the text down the
                            // decryption path. This also happens when XmlUpdate has already
                            // changed it.
                            bool updated = XmlUpdate(ref sContent);
                            XElement.Parse(sContent);
                            if (updated)
                                File.WriteAllText(sProjectFile, sContent);
                            isPlainXml = true;
                        }
                        catch
                        {
                            isPlainXml = false;
                        }

                        if (!isPlainXml)
                        {
                            // A null result leaves the file untouched, and the deserializer then
                            // reads the original unreadable file.
                            string sDecryptedContent = ConfigSuite.Security.PermissionConfig._crypt.Decrypt(sContent);

                            if (sDecryptedContent != null)
                            {
                                XmlUpdate(ref sDecryptedContent);
                                // The decrypted content is written back, so after the first
                                // load the file is stored in readable form.
                                File.WriteAllText(sProjectFile, sDecryptedContent);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                // Deserialization reads the file from disk, not sContent. It therefore sees only
                // the changes that were written back above.
                FileStream s = new FileStream(sProjectFile, FileMode.Open, FileAccess.Read);

                XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
                // Limits: string content 10 × 1024 × 1024 = 10485760 characters, depth 1024,
                // arrays 4 × 1024 × 1024 = 4194304 elements.
                quotas.MaxStringContentLength = 1024 * 1024 * 10;
                quotas.MaxDepth = 1024 * 1;
                quotas.MaxArrayLength = 1024 * 1024 * 4;
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(s, quotas);

                DataContractSerializer dcs = new DataContractSerializer(typeof(ProjectSettings));
                CurrentProjectSetting = (ProjectSettings)dcs.ReadObject(reader);
                reader.Close();
                reader = null;
                s.Close();
                s.Dispose();

                _ProjectSettingsPath = sProjectFile;

                // Prepare(null) runs only when at least one handler is registered, and it always
                // runs before the handlers are invoked.
                if (pProjectSettingsStarted != null)
                {
                    CurrentProjectSetting.Prepare(null);
                    pProjectSettingsStarted();
                }

                if (CurrentProjectSetting != null)
                {
                    Configuration.Version.JalleTixOldVersion = CurrentProjectSetting.GetJalleTixOldVersion();
                    CurrentProjectSetting.LocalTimeZone = TimeZoneInfo.Local;

                    // Port is nullable here. The gRPC server port is changed only when Port has a
                    // value.
                    if (Port.HasValue)
                        SmartViewPorts.GrpcServerPort = Port.Value;
                }
            }
            catch (Exception ex)
            {
                // False is returned only for a SerializationException when no settings object
                // exists. If an earlier load set CurrentProjectSetting, or if the exception is of
                // another type, the method still returns true.
                if (ex is SerializationException && CurrentProjectSetting == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the Resolution check fails, and then the ScalingModifier check is
        /// skipped. When it returns true, both checks have run and may have rewritten c through
        /// ref.
        /// </summary>
        private static bool XmlUpdate(ref string c)
        {
            if (!ElementExist("Resolution", ref c))
                return false;

            ElementExist("ScalingModifier", ref c);

            return true;
        }
    }
}
