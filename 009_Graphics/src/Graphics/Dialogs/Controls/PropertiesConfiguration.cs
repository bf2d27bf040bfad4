/*
 * Links one property of a .NET type, found by reflection, to a tag name, and keeps it through
 * DataContract serialization. Only the names of the assembly, type and property, the assembly
 * path, the tag and the error flag are written out. After loading, InitAfterLoading loads the
 * assembly again and rebuilds the Type and PropertyInfo from those names. Validate parses the tag
 * and sets the error flag, and the serializing hook reads that flag. Subscribe uses the same tag
 * name to join an engine event to the tag.
 */
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Graphics.Dialogs.Controls
{
    /// <summary>
    /// Only fields marked DataMember are written out, so the reflection objects, the engine event
    /// and the selection state have to be rebuilt or reset after loading.
    /// </summary>
    [DataContract(Name = "PropertiesConfiguration", Namespace = "Graphics.Dialogs.Controls")]
    public class PropertiesConfiguration : ICloneable, INotifyPropertyChanged, IComparable, System.IDisposable
    {
        /// <summary>
        /// Runtime reflection data, not serialized; InitAfterLoading fills it in again from the
        /// stored names and leaves it null if they cannot be resolved.
        /// </summary>
        PropertyInfo _propertyInfo = null;
        Type tipo;

        [DataMember(Name = "AssemblyName")]
        string _assemblyName;
        [DataMember(Name = "AssemblyPath")]
        string AssemblyPath_1;

        [DataMember(Name = "IsBrowseable")]
        bool _isbrowseable;

        [DataMember(Name = "TypeName")]
        string _typeName;
        [DataMember(Name = "PropertyName")]
        string _propertyName;
        [DataMember(Name = "PropTag")]
        string _tag_member = null;
        /// <summary>
        /// Holds the short type name (PropertyType.Name, e.g. "Int32"), not the full name.
        /// </summary>
        [DataMember(Name = "PropertyType")]
        string PropertyType_1;

        
        /// <summary>
        /// Set only by Subscribe with activate true; a later call with activate false passes this
        /// same event to the tag.
        /// </summary>
        IEvent iEvent;
        bool _isSelected;

        /// <summary>
        /// Serialized so that, after loading, the serializing hook knows whether the tag must be
        /// checked again.
        /// </summary>
        [DataMember(Name = "HasError")]
        bool _hasError;
        bool isDisposed;

        public PropertiesConfiguration() { 
        }
        /// <summary>
        /// Stores the full type name and the full assembly name so that InitAfterLoading can find
        /// the type again. tipo and info must not be null.
        /// </summary>
        public PropertiesConfiguration(Type tipo, PropertyInfo info, bool isbrowseable, string assemblyPath)
        {
            Tipo = tipo.FullName;
            AssemblyName = tipo.Assembly.FullName;
            IsBrowseable = isbrowseable;
            AssemblyPath = assemblyPath;
            Type = tipo;
            PropertyInfo = info;
            PropertyName = info.Name;
            PropertyType = info.PropertyType.Name;
        }
        public PropertyInfo PropertyInfo
        {
            get
            {
                return _propertyInfo;
            }
            private set
            {
                _propertyInfo = value;
            }
        }
        public string PropertyName
        {
            get { return _propertyName; }
            private set
            {
                _propertyName = value;
            }
        }
        public string PropertyType
        {
            get { return PropertyType_1; }

            set
            {
                PropertyType_1 = value;
            }
        }
        public string PropertyTag
        {
            get { return _tag_member; }
            set
            {
                _tag_member = value;
            }
        }
        string Tipo
        {
            get { return _typeName; }
            set { _typeName = value; }
        }
        string AssemblyName
        {
            get { return _assemblyName; }
            set
            {
                _assemblyName = value;
            }
        }
        /// <summary>
        /// If the stored path is not empty but the file is gone, the getter looks for the same file
        /// name under Paths.NetControlPath. If it finds the file there, it overwrites the stored
        /// field, so later reads and serialization use the new path. Example: a missing
        /// "D:\old\Ctl.dll" becomes NetControlPath\Ctl.dll.
        /// </summary>
        public string AssemblyPath
        {
            get
            {
                string pr = null;
                if (!File.Exists(AssemblyPath_1) && !string.IsNullOrEmpty(AssemblyPath_1))
                {
                    pr = Path.Combine(Paths.NetControlPath, System.IO.Path.GetFileName(AssemblyPath_1));
                    if (File.Exists(pr))
                        AssemblyPath_1 = pr;
                }
                return AssemblyPath_1;

            }
            set
            {
                AssemblyPath_1 = value;
            }
        }
        bool IsBrowseable
        {
            get { return _isbrowseable; }
            set { _isbrowseable = value; }
        }

        Type Type
        {
            get { return tipo; }
            set { tipo = value; }
        }
        /// <summary>
        /// The only setter that raises PropertyChanged.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                SetChanged("IsSelected");
            }
        }
        public bool IsConstant
        {
            get
            {

                if (PropertyTag != null)
                {
                    string tagName = PropertyTag.ToUpper();
                    if(tagName.StartsWith("@"))
                    tagName = tagName.Substring(1);
                    if (ViewerTagManager.GetTagProperty(tagName, 0, true) != null)
                        return false;
                    else
                        return true;

                }
                else
                    return false;

            }
        }

        /// <summary>
        /// Runs before the object is written. If an error was flagged, the tag is validated again
        /// so that the stored HasError shows the current state; the messages are thrown away.
        /// </summary>
        [OnSerializing]
        private void InitAfterDeserializing(StreamingContext context)
        {
            List<MessageData> errors;
            if (HasError)
            {
                errors = new List<MessageData>();
                Validate("", ref errors, "", "", "");
                errors.Clear();
                errors = null;
            }

        }

        /// <summary>
        /// Picks where to load the assembly from, in order: by name when the property is not
        /// browsable; the already loaded copy; by name when there is no path; or the raw bytes of
        /// an existing file. If none of these applies, Type and PropertyInfo stay null, and Clone
        /// handles that case.
        /// </summary>
        [OnDeserialized]
        private void InitAfterLoading(StreamingContext context)
        {
            Assembly assembly = null;
            byte[] data = null;
            Stream stream;
            Type type;
            if (string.IsNullOrEmpty(AssemblyPath_1) && string.IsNullOrEmpty(AssemblyName))
                return;
            if (!IsBrowseable)
            {
                assembly = Assembly.Load(AssemblyName);
            }
            else if (LogicalHelper.IsAssemblyLoaded(AssemblyName))
            {
                if (!string.IsNullOrEmpty(AssemblyName))
                    assembly = LogicalHelper.GetLoadedAssembly(AssemblyName);
            }
            else if (string.IsNullOrEmpty(AssemblyPath))
            {
                assembly = Assembly.Load(AssemblyName);
            }
            else if (Paths.Exists(AssemblyPath))
            {
                data = null;
                // In remote mode the file is read through RStream into a buffer the size of the
                // stream; otherwise it is read from the local disk.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                {
                    stream = new Kernel.AppClient.RStream(AssemblyPath, null, false);
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                    stream.Close();
                }
                else
                {
                    data = File.ReadAllBytes(AssemblyPath);
                }
                assembly = Assembly.Load(data);
                data = null;
            }
            if (assembly != null)
            {
                // GetType and GetProperty return null for names they cannot find; Type is only
                // replaced when the type resolves.
                type = assembly.GetType(Tipo);
                if (type != null)
                {
                    Type = type;
                    PropertyInfo = type.GetProperty(PropertyName);
                }

            }
        }
        /// <summary>
        /// Checks only the property name and the tag, which is a looser test than CompareTo.
        /// </summary>
        public bool IsEqual(PropertiesConfiguration p)
        {
            if (PropertyName != p.PropertyName)
                return false;
            if (PropertyTag != p.PropertyTag)
                return false;
            return true;
        }
        /// <summary>
        /// Returns 0 only when the assembly name, path, browsable flag, type name, property name
        /// and property type all match, and 1 otherwise. It never returns a negative value and
        /// ignores the tag. The path is read through the AssemblyPath getter, so the comparison may
        /// move a stored path to its new place first.
        /// </summary>
        public int CompareTo(object obj)
        {
            PropertiesConfiguration size = obj as PropertiesConfiguration;
            if (size != null)
                if (this.AssemblyName == size.AssemblyName)
                    if (this.AssemblyPath == size.AssemblyPath)
                        if (this.IsBrowseable == size.IsBrowseable)
                            if (this.Tipo == size.Tipo)
                                if (this.PropertyName == size.PropertyName)
                                    if (this.PropertyType== size.PropertyType)
                                        return 0;
            return 1;
        }
        /// <summary>
        /// If the reflection data is missing, the stored strings are copied through the private
        /// setters. Otherwise the constructor derives the names again from Type and PropertyInfo.
        /// IsSelected and HasError are not copied in either case.
        /// </summary>
        public object Clone()
        {
            if (this.Type == null || this.PropertyInfo == null)
                return new PropertiesConfiguration() { Tipo = this.Tipo, AssemblyName = this.AssemblyName, IsBrowseable = this.IsBrowseable, AssemblyPath = this.AssemblyPath, PropertyName = this.PropertyName, PropertyTag = this.PropertyTag, PropertyType = PropertyType };
            // PropertyType is copied after the constructor so that any value stored earlier
            // replaces the one derived from PropertyInfo.
            return new PropertiesConfiguration(this.Type, this.PropertyInfo, this.IsBrowseable, this.AssemblyPath) { PropertyTag = this.PropertyTag, PropertyType=PropertyType};
        }

        /// <summary>
        /// Reads the event handler once and does nothing when no one has subscribed.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Removes one leading "@", normalizes the name with TagKey.FormatTagName and looks up the
        /// tag. When activate is true, it creates a cyclic asynchronous event that carries the
        /// index, the tag object, the marker "Prop" and the handler. In both cases the stored event
        /// is then passed to the tag's Subscribe.
        /// </summary>
        public void Subscribe(IEngine eng, bool activate, int index, IEventHandler handler)
        {
            if (!string.IsNullOrEmpty(PropertyTag))
            {
                string m_tag = PropertyTag;
                if (m_tag.StartsWith("@"))
                    m_tag = m_tag.Substring(1);

                m_tag = TagKey.FormatTagName(m_tag);


                ITagProperty m_tagObject = ViewerTagManager.GetTagProperty(m_tag, 0, true);
                if (activate)
                {
                    iEvent = eng.CreateEvent(EngEventType.Cyclic, TagEventType.Asynchronous);
                    iEvent.Id = index;
                    iEvent.Info = m_tagObject;
                    iEvent.Aux = "Prop";
                    iEvent.Handler = handler;
                    iEvent.Set();
                }
                m_tagObject.Subscribe(iEvent, activate, false);
            }
        }


        public bool HasError
        {
            get { return _hasError; }
        }

        /// <summary>
        /// With no tag the result is valid and any earlier error is cleared. Otherwise only the
        /// first item from the tag enumerator is checked, and an error code adds one localized
        /// message. If the enumerator yields nothing, HasError keeps its earlier value.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {

            if (string.IsNullOrEmpty(PropertyTag))
            {
                _hasError = false;
                return true;
            }
            // Every "@" is removed before a single one is put in front, so "@@T1" and "T1" both
            // become "@T1".
            using (TagEnumerator tag = new TagEnumerator("@" + PropertyTag.Replace("@", ""), null))
            {

                if (tag.MoveNext())
                {
                    if (tag.Current != null && tag.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error,
                                            string.Format("{0} - {1}", tag.Current.ErrorCode.Key, tag.Current.ErrorCode.Value),
                                           objectName, propertyName), fileName, null, ""));
                        _hasError = true;
                    }
                    else
                        _hasError = false;
                }
                return !_hasError;
            }

          
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Can be called more than once; after the first call it returns at once. Managed
        /// references are cleared only when disposing, but the event reference is dropped in both
        /// cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;

            if (disposing)
            {
                _propertyInfo = null;
                tipo = null;
                _assemblyName = null;
                _typeName = null;
                _propertyName = null;
                _tag_member = null;
                PropertyType_1 = null;
            }

            iEvent = null;
            isDisposed = true;
        }
    }
}
