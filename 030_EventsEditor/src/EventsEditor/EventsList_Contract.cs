/*
 * Persists a list of events together with header settings and an engineering-password hash as XML
 * through DataContractSerializer, and releases them when done. Save keeps a ".bak" copy of any
 * existing file while writing and puts it back if the write fails. After a failed write it shows a
 * notification on a dispatcher; other exceptions in the save are logged against the attached
 * Document. ValidateEPHC and UpdateEPHC share the stored MD5 hex hash: UpdateEPHC sets it from
 * EngineeringPassword and ValidateEPHC checks a candidate against it. Dispose releases the header
 * and every event and detaches the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using ConfigSuite;
using EventsEditor.EventKernel;
using Kernel;
using Kernel.Helpers;
using System.Xml;
using System.Threading;
using System.Windows.Threading;

namespace EventsEditor
{
    /// <summary>
    /// Every concrete event, condition and logic type that may appear in the IEvent list is
    /// declared here, so the serializer can write and read them through the interface-typed list.
    /// </summary>
    [DataContract(Namespace = "EventsEditor", Name = "EventsList_Contract")]
    [KnownType(typeof(EventInterval))]
    [KnownType(typeof(EventMonthlyCalendar))]
    [KnownType(typeof(EventMonthlyDaysCalendar))]
    [KnownType(typeof(EventMonthlyOnCalendar))]
    [KnownType(typeof(EventWeeklyCalendar))]
    [KnownType(typeof(EventDailyCalendar))]
    [KnownType(typeof(EventCalendar))]
    [KnownType(typeof(EventInterval))]
    [KnownType(typeof(EventTagTrigger))]
    [KnownType(typeof(EventCondition))]
    [KnownType(typeof(Kernel.Logic.LogicalExpr))]
    [KnownType(typeof(Kernel.Logic.LogicalUnit))]
    [KnownType(typeof(IEvent))]
    public class EventsList_Contract : IDisposable
    {

        bool disposed = false;
        [DataMember(Name = "EventsList")]
        public List<IEvent> _eventsSerialization;

        [DataMember(Name = "EventsHeader")]
        private EventsHeaderProperties _eventsHeader;

        [DataMember(Name = "EngineeringPassword")]
        private string _engineeringPassword;

        [DataMember(Name = "EPHC")]
        private string _epHc;

        /// <summary>
        /// Not a data member, so it is never written and stays null after deserialization until
        /// assigned; Save's error logging reads its name and editor reference.
        /// </summary>
        private EventsDocument _document;

        public EventsDocument Document
        {
            get { return this._document; }
            set { this._document = value; }
        }


        public EventsList_Contract()
        {
            _eventsSerialization = new List<IEvent>();
            _eventsHeader = new EventsHeaderProperties();
        }

        public void Save(string path)
        {
            Save(path, this);
        }

        /// <summary>
        /// Saves a events List Contract to XML
        /// </summary>
        /// <param name="path"></param>
        /// <param name="ev"></param>
        private static void Save(string path, EventsList_Contract ev)
        {
            XmlDictionaryWriter fs = null;
            FileStream stream = null;
            Exception versionException = null;
            bool threadAborted = false;
            Dispatcher auxDispatch = null;
            try
            {
                Directory.CreateDirectory(Kernel.Helpers.Paths.GetFolderFromPath(path));
                string backupname = string.Format("{0}.bak", path);
                if (File.Exists(path))
                {
                    if (File.Exists(backupname))
                        File.Delete(backupname);
                    File.Copy(path, backupname);
                }

                try
                {
                    // Truncating first matters because FileMode.OpenOrCreate does not shorten an
                    // existing file, so a shorter new XML would otherwise leave trailing bytes
                    // from the old content.
                    File.WriteAllText(path, string.Empty);
                    stream = new FileStream(path, FileMode.OpenOrCreate);
                    fs = XmlDictionaryWriter.CreateTextWriter(stream);
                    new DataContractSerializer(ev.GetType()).WriteObject(fs, ev);
                }
                catch (ThreadAbortException)
                {
                    // Any failure in the write sets threadAborted, which later selects restoring
                    // the backup instead of deleting it.
                    threadAborted = true;
                }
                catch (Exception ex)
                {
                    versionException = ex;
                    threadAborted = true;
                    if (auxDispatch == null)
                        auxDispatch = WPFHelpers.Utils.UIHelper.AuxDispatcher ?? Dispatcher.CurrentDispatcher;

                    // In runtime mode no owner window is passed to the notification.
                    var activeWindow = ConfigSuite.RuntimeConfiguration.Program.IsRuntime ? null : System.Windows.Application.Current.MainWindow;
                    auxDispatch.Invoke(new Action(() =>
                    {
                        WPFHelpers.MockHelper.Mock.notification.Show(activeWindow,
                            string.Format(ConfigSuite.Internationalization.StringTable.AbstractDocument_Save_Exception_Alert,
                                versionException.ToString()));
                    }));
                }
                finally
                {
                    // The XML writer is closed before the stream so its buffered output is flushed
                    // into the stream first.
                    if (fs != null)
                    {
                        fs.Close();
                        fs = null;
                    }
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                    }
                }
                // On success the backup is removed; on failure the partial file is replaced by the
                // backup, if one was made, so the previous content survives.
                if (!threadAborted)
                {
                    if (File.Exists(backupname))
                        File.Delete(backupname);
                }
                else if (File.Exists(backupname))
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    File.Copy(backupname, path);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner write, such as directory creation or the backup copy,
                // end up here and are logged against ev.Document.
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Exception, new Kernel.Messages.MessageData(ex, ev.Document.FullNameDocument, ev.Document.GetEditorReference()));
            }
        }


        /// <summary>
        /// Hashes the UTF-8 bytes of message and renders each byte as two lowercase hex digits, so
        /// byte 0x0A becomes "0a" and a 16-byte MD5 digest becomes a 32-character string.
        /// </summary>
        private static string ByteArrayToString(System.Security.Cryptography.HashAlgorithm algo, string message)
        {
            byte[] result = algo.ComputeHash(System.Text.Encoding.UTF8.GetBytes(message));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < result.Length; i++)
            {
                sb.Append(result[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Verifies if the EPHC and the compare variables have the same hash. This is a security mechanism
        /// </summary>
        /// <returns></returns>
        public bool ValidateEPHC(string compare = null)
        {
            // With no stored hash there is nothing to check against, so any input is accepted.
            if (EPHC == null) return true;

            // A stored non-empty hash with neither a password nor a candidate cannot match, so it
            // fails without hashing.
            if (EngineeringPassword == null && EPHC != "" && string.IsNullOrEmpty(compare)) return false;

            // An explicit candidate takes precedence over the stored password, and the lowercase
            // hex digest is compared to EPHC with case-sensitive equality.
            string result = ByteArrayToString(System.Security.Cryptography.MD5.Create(), compare ?? EngineeringPassword);

            if (EPHC.Equals(result)) return true;

            return false;
        }

        /// <summary>
        /// Updates the EPHC with current engineering password
        /// </summary>
        public void UpdateEPHC()
        {
            // Overwrites the stored hash, so it must run after EngineeringPassword changes or
            // ValidateEPHC will keep matching the old password.
            string result = ByteArrayToString(System.Security.Cryptography.MD5.Create(), EngineeringPassword);
            EPHC = result;
        }

        public List<IEvent> EventsSerialization
        {
            get { return _eventsSerialization; }
        }

        public EventsHeaderProperties EventsHeader
        {
            get { return _eventsHeader; }
        }

        public string EngineeringPassword
        {
            get { return _engineeringPassword; }
            set { _engineeringPassword = value; }
        }

        public string EPHC
        {
            get { return _epHc; }
            set { _epHc = value; }
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so a file without an EventsHeader
        /// element would leave the header null; it is recreated here so callers of EventsHeader
        /// always get an object.
        /// </summary>
        [OnDeserialized]
        private void SetValuesOnDeserialized(StreamingContext context)
        {
            if (_eventsHeader == null)
            {
                _eventsHeader = new EventsHeaderProperties();
            }
        }

        /// <summary>
        /// Dispose the instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases memory
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this._document = null;
                    this._eventsHeader.Dispose();
                    if (_eventsSerialization != null)
                    {
                        // Each event is disposed and its slot cleared before the list itself is
                        // emptied and dropped, so the list is null after disposal.
                        for (int i = 0; i < _eventsSerialization.Count; i++)
                        {
                            _eventsSerialization[i].Dispose();
                            _eventsSerialization[i] = null;
                        }
                        _eventsSerialization.Clear();
                        _eventsSerialization = null;
                    }
                }

                this.disposed = true;
            }
        }
    }
}
