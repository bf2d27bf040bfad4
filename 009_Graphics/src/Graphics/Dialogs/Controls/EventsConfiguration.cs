/*
 * Links one CLR event on a type to a GLogic script for that event. Only the type, assembly and
 * event names, the assembly path, the browse flag and the script are serialized. After
 * deserialization, OnDeserialized reloads the assembly and resolves the live Type and EventInfo
 * again. If it cannot, both stay null, and Clone falls back to copying fields. IsEqual compares
 * the event name and script code. CompareTo returns only 0 or 1, so it tests equality of identity
 * fields and gives no sort order.
 */
using Kernel.Messages;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Reflection;
using Kernel.Helpers;
using Kernel.Logic;
using ConfigSuite;
using Kernel.Models;
using Kernel.AppClient;

namespace Graphics.Dialogs.Controls
{
    [DataContract(Name = "EventsConfiguration", Namespace = "Graphics.Dialogs.Controls")]
    public class EventsConfiguration : ICloneable, System.ComponentModel.INotifyPropertyChanged, IComparable, IDisposable
    {
        /// <summary>
        /// These two fields are not DataMembers, so they are lost on serialization and rebuilt only
        /// by OnDeserialized.
        /// </summary>
        private EventInfo _eventsInfo;
        private Type _type;
        [DataMember(Name = "AssemblyName")]
        private string _assemblyName;
        [DataMember(Name = "AssemblyPath")]
        private string _assemblyPath;
        [DataMember(Name = "IsBrowseable")]
        private bool _isBrowseable;
        [DataMember(Name = "TypeName")]
        private string _typeName;
        [DataMember(Name = "EventName")]
        private string _eventName;
        [DataMember(Name = "EventScript")]
        private GLogic _eventLogic;
        private bool _selected = false;
        public EventsConfiguration()
        {
            // DataContractSerializer does not run constructors, so after deserialization
            // _eventLogic holds whatever EventScript contained rather than a fresh GLogic.
            _eventLogic = new GLogic();
        }

        public EventsConfiguration(Type tipo, EventInfo info, bool isbrowseable, string assemblyPath)
        {
            _eventLogic = new GLogic();
            EventInfo = info;
            Tipo = tipo;
            // The names are taken from tipo and info, so both must be non-null here or a
            // NullReferenceException is thrown.
            TypeName = tipo.FullName;
            AssemblyName = tipo.Assembly.FullName;
            EventName = info.Name;
            IsBrowseable = isbrowseable;
            AssemblyPath = assemblyPath;
        }

        public EventInfo EventInfo
        {
            get { return _eventsInfo; }
            private set { _eventsInfo = value; }
        }

        public string EventName
        {
            get { return _eventName; }
            private set
            {
                if (_eventName == value)
                    return;

                _eventName = value;
            }
        }

        private string TypeName { get => _typeName; set => _typeName = value; }
        private string AssemblyName { get => _assemblyName; set => _assemblyName = value; }
        public string AssemblyPath
        {
            // If the stored file is missing, the same file name is tried under
            // Paths.NetControlPath. For example, a missing C:\old\Ctl.dll becomes
            // NetControlPath\Ctl.dll when that file exists. The field is overwritten, so later
            // reads and Clone return the new path. If neither file exists, the old path is
            // returned unchanged.
            get
            {
                if (File.Exists(_assemblyPath))
                    return _assemblyPath;
                if (string.IsNullOrEmpty(_assemblyPath))
                    return _assemblyPath;
                string newPath = null;

                newPath = Path.Combine(Paths.NetControlPath, Path.GetFileName(_assemblyPath));
                if (File.Exists(newPath))
                    _assemblyPath = newPath;
                return _assemblyPath;
            }
            set
            {
                if (_assemblyPath == value)
                    return;

                _assemblyPath = value;
            }
        }
        private bool IsBrowseable { get => _isBrowseable; set => _isBrowseable = value; }
        private Type Tipo { get => _type; set => _type = value; }
        public GLogic EventsScript { get => _eventLogic; set => _eventLogic = value; }
        public bool IsSelected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                SetChanged("IsSelected");
            }
        }
        /// <summary>
        /// Type and assembly are not compared. A null argument or a null script on either side
        /// throws.
        /// </summary>
        public bool IsEqual(EventsConfiguration e)
        {
            if (this.EventName != e.EventName)
                return false;
            if (this.EventsScript.Code != e.EventsScript.Code)
                return false;

            return true;
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // With neither a path nor an assembly name there is nothing to resolve, so Tipo and
            // EventInfo stay null.
            if (string.IsNullOrEmpty(_assemblyPath) && string.IsNullOrEmpty(AssemblyName))
                return;

            Assembly ensamblado = null;
            // For browseable entries, an assembly already loaded under the same full name is
            // reused first. With no path it is loaded by name; otherwise it is loaded from the
            // file's bytes. Non-browseable entries are always loaded by name.
            if (IsBrowseable)
            {
                if (LogicalHelper.IsAssemblyLoaded(AssemblyName))
                {
                    if (!string.IsNullOrEmpty(AssemblyName))
                        ensamblado = LogicalHelper.GetLoadedAssembly(AssemblyName);
                }
                else if (string.IsNullOrEmpty(AssemblyPath))
                {
                    ensamblado = Assembly.Load(AssemblyName);
                }
                else if (Paths.Exists(AssemblyPath))
                {
                    byte[] datos = null;
                    // In remote mode the file is read through RStream with one Read call of the
                    // whole length cast to int. Locally it is read with File.ReadAllBytes.
                    if (RuntimeConfiguration.Program.IsRemote)
                    {
                        RStream stream = new RStream(AssemblyPath, null, false);
                        datos = new byte[stream.Length];
                        stream.Read(datos, 0, (int)stream.Length);
                        stream.Close();
                    }
                    else
                    {
                        datos = File.ReadAllBytes(AssemblyPath);
                    }

                    // Loading from a byte array means the assembly is not tied to the file on
                    // disk.
                    ensamblado = Assembly.Load(datos);

                    datos = null;
                }
            }
            else
            {
                ensamblado = Assembly.Load(AssemblyName);
            }
            // A failed load or an unknown type leaves Tipo and EventInfo null without any error.
            if (ensamblado == null)
                return;

            Type tyype = ensamblado.GetType(TypeName);

            if (tyype == null)
                return;

            Tipo = tyype;

            // GetEvent returns null when the type has no public event with this name.
            EventInfo = tyype.GetEvent(EventName);
        }




        /////////////////////////////INotifyPropertyChanged/////////////////////////////
        #region INotifyPropertyChanged
        protected void SetChanged(string name)
        {
            // IsSelected calls this on every set, even when the value is unchanged.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Cloneable
        public object Clone()
        {
            // When Type or EventInfo is unresolved, the fields are copied directly, because the
            // four-argument constructor would dereference the null tipo. The script is deep-cloned
            // in both branches, and a null script stays null.
            if (Tipo == null || EventInfo == null)
                return new EventsConfiguration() { _type = Tipo, _eventsInfo = EventInfo, _typeName = _typeName, _assemblyName = _assemblyName, _eventName = _eventName, _isBrowseable = _isBrowseable, _assemblyPath = AssemblyPath, EventsScript = (this.EventsScript != null ? (this.EventsScript.Clone() as GLogic) : null) };
            return new EventsConfiguration(Tipo, EventInfo, IsBrowseable, AssemblyPath) { EventsScript = (this.EventsScript != null ? (this.EventsScript.Clone() as GLogic) : null) };
        }
        #endregion
        #region IComparable
        /// <summary>
        /// Any difference, or a non-EventsConfiguration argument, gives 1 and never -1. Reading
        /// AssemblyPath here may rewrite the stored path on either object.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as EventsConfiguration;

            if (other == null)
                return 1;
            if (AssemblyName != other.AssemblyName)
                return 1;
            if (AssemblyPath != other.AssemblyPath)
                return 1;
            if (_typeName != other._typeName)
                return 1;
            if (EventName != other.EventName)
                return 1;
            if (IsBrowseable != other.IsBrowseable)
                return 1;
            return 0;
        }
        #endregion

        public bool HasError
        {
            get
            {
                // Without a script there is nothing that can fail, so this reports false.
                if (this.EventsScript != null)
                    return this.EventsScript.HasError;
                return false;
            }
        }
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            // The script's own Code is validated and the text argument is not used. A null
            // EventsScript throws.
            return this.EventsScript.Validate(this.EventsScript.Code, ref errors, propertyName, objectName, fileName);
        }


        #region Dispose

        public void Dispose()
        {
            Dispose(true);
    
            GC.SuppressFinalize(this);
        }

        private bool disposedValue = false;
        /// <summary>
        /// A second call does nothing. Names and the script are cleared only on the disposing path,
        /// and the script is disposed before its reference is dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue)
                return;
            if (disposing)
            {
                _typeName = null;
                _eventName = null;

                _assemblyName = null;
                if (EventsScript != null)
                    EventsScript.Dispose();
                EventsScript = null;
            }
            disposedValue = true;
        }
        #endregion
    }

}
