using Kernel;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Logic;

namespace Graphics.Dialogs.Controls
{
    [DataContract(Name = "EventsConfiguration", Namespace = "Graphics.Dialogs.Controls")]
    public class EventsConfiguration : ICloneable, INotifyPropertyChanged, IComparable, IDisposable
    {
        #region Constructors and Initializing

#if false // repeat of EventsConfiguration.cs
        public EventsConfiguration()
        {
            EventsScript = new GLogic();
        }

        public EventsConfiguration(Type tipo, EventInfo info, bool isbrowseable, string assemblyPath)
        {
            EventsScript = new GLogic();
            Type = tipo;
            TypeName = tipo.FullName;
            AssemblyName = tipo.Assembly.FullName;
            EventInfo = info;
            IsBrowseable = isbrowseable;
            EventName = info.Name;
            AssemblyPath = assemblyPath;
        }
#endif

        #endregion

        #region Properties

#if false // repeat of EventsConfiguration.cs
        [IgnoreDataMember]
        public EventInfo EventInfo
        {
            get { return eventInfo; }
            private set { eventInfo = value; }
        }

        public string EventName
        {
            get { return eventName; }
            private set
            {
                if (eventName != value)
                    eventName = value;
            }
        }

        [DataMember(Name = "TypeName")]
        private string TypeName { get; set; }

        [DataMember(Name = "AssemblyName")]
        private string AssemblyName { get; set; }


        [DataMember(Name = "AssemblyPath")]
        private string _assemblyPath;

        public string AssemblyPath
        {
            get
            {
                string path = null;
                if (!File.Exists(_assemblyPath))
                {
                    if (!string.IsNullOrEmpty(_assemblyPath))
                    {
                        path = Path.Combine(Paths.NetControlPath, Path.GetFileName(_assemblyPath));
                        if (File.Exists(path))
                            _assemblyPath = path;
                    }
                }
                return _assemblyPath;
            }
            set { _assemblyPath = value; }
        }

        [DataMember(Name = "IsBrowseable")]
        private bool IsBrowseable { get; set; }
#endif

        [IgnoreDataMember]
        private Type Type
        {
            get { return _type; }
            set { _type = value; }
        }

#if false // repeat of EventsConfiguration.cs
        [DataMember(Name = "EventScript")]
        public GLogic EventsScript
        {
            get { return _eventsscript; }
            set
            {
                if (_eventsscript != value)
                    _eventsscript = value;
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                SetChanged(nameof(IsSelected));
            }
        }
#endif

        #endregion

        #region Public Methods

#if false // repeat of EventsConfiguration.cs
        public bool IsEqual(EventsConfiguration e)
        {
            if (EventName != e.EventName)
                return false;

            if (EventsScript.Code != e.EventsScript.Code)
                return false;

            return true;
        }
#endif

        #endregion

#if false // repeat of EventsConfiguration.cs
        [OnDeserialized]
        void OnDeserialized(StreamingContext ctx)
        {
            if (string.IsNullOrEmpty(_assemblyPath) && string.IsNullOrEmpty(AssemblyName))
                return;

            Assembly assemb = null;
            if (!IsBrowseable)
                assemb = Assembly.Load(AssemblyName);
            else if (LogicalHelper.IsAssemblyLoaded(AssemblyName))
            {
                if (!string.IsNullOrEmpty(AssemblyName))
                    assemb = LogicalHelper.GetLoadedAssembly(AssemblyName);
            }
            else if (!string.IsNullOrEmpty(AssemblyPath))
            {
                if (Paths.Exists(AssemblyPath))
                {
                    byte[] bytes = null;
                    if (Program.IsRemote)
                    {
                        Stream stream = new RStream(AssemblyPath, (FileServiceClients)null, false);
                        bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, (int)stream.Length);
                        stream.Close();
                    }
                    else
                        bytes = File.ReadAllBytes(AssemblyPath);
                    assemb = Assembly.Load(bytes);
                }
            }
            else
                assemb = Assembly.Load(AssemblyName);

            if (assemb != null)
            {
                Type type = assemb.GetType(TypeName);
                if (type != null)
                {
                    Type = type;
                    EventInfo = type.GetEvent(EventName);
                }
            }
        }
#endif


        #region notifications

#if false // repeat of EventsConfiguration.cs
        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
#endif

        #endregion

        #region INotifyPropertyChanged event and methods

#if false // repeat of EventsConfiguration.cs
        public event PropertyChangedEventHandler PropertyChanged;
#endif

        #endregion

        #region ICloneable members

#if false // repeat of EventsConfiguration.cs
        public object Clone()
        {
            var event_ = Type != null && EventInfo != null
                ? new EventsConfiguration(Type, EventInfo, IsBrowseable, AssemblyPath)
                : new EventsConfiguration
                {
                    TypeName = TypeName,
                    AssemblyName = AssemblyName,
                    IsBrowseable = IsBrowseable,
                    AssemblyPath = AssemblyPath,
                    EventName = EventName,
                    Type = Type,
                    EventInfo = EventInfo
                };
            var events = EventsScript != null ? EventsScript.Clone() as GLogic : null;
            event_.EventsScript = events;
            return event_;
        }
#endif
        #endregion

        #region IComparable members

#if false // repeat of EventsConfiguration.cs
        public int CompareTo(object obj)
        {
            EventsConfiguration con = obj as EventsConfiguration;
            if (con != null)
            {
                if (AssemblyName == con.AssemblyName &&
                    AssemblyPath == con.AssemblyPath &&
                    IsBrowseable == con.IsBrowseable &&
                    TypeName == con.TypeName &&
                    EventName == con.EventName)
                {
                    return 0;
                }
            }
            return 1;
        }
#endif

        #endregion

#if false // repeat of EventsConfiguration.cs
        public bool HasError
        {
            get
            {
                if (_eventsscript != null)
                {
                    return _eventsscript.HasError;
                }
                return false;
            }
        }
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            return _eventsscript.Validate(_eventsscript.Code, ref errors, propertyName, objectName, fileName);
        }
#endif

        #region private members

        private bool _isSelected;

        private EventInfo eventInfo;

        [DataMember(Name = "EventName")]
        private string eventName;

#if false // repeat of EventsConfiguration.cs
        private Type _type;
#endif

        private GLogic _eventsscript;

        private bool disposed;

        #endregion

        #region IDisposable members

#if false // repeat of EventsConfiguration.cs
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    TypeName = null;
                    AssemblyName = null;
                    eventName = null;
                    if (EventsScript != null)
                        _eventsscript.Dispose();
                    _eventsscript = null;
                }
                disposed = true;
            }
        }
#endif
        #endregion
    }
}
