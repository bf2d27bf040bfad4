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
    [DataContract(Name = "PropertiesConfiguration", Namespace = "Graphics.Dialogs.Controls")]
    public class PropertiesConfiguration : ICloneable, INotifyPropertyChanged, IComparable, IDisposable
    {
        PropertyInfo fPropertyInfo;
#if false // repeat of PropertiesConfiguration.cs
        Type tipo;
#endif

        [DataMember(Name = "AssemblyName")]
        string AssemblyNameAux;
        [DataMember(Name = "AssemblyPath")]
        string assemblyPath;
        [DataMember(Name = "IsBrowseable")]
        bool flg;
        [DataMember(Name = "TypeName")]
        string typeName;
        [DataMember(Name = "PropertyName")]
        string propertyName;
        [DataMember(Name = "PropTag")]
        string propertyTag;
        [DataMember(Name = "PropertyType")]
        string propertyType;

        IEvent evt;

#if false // repeat of PropertiesConfiguration.cs
        public PropertiesConfiguration()
        {
        }

        public PropertiesConfiguration(Type tipo, PropertyInfo info, bool isbrowseable, string assemblyPath)
        {
            this.PTipo = tipo;
            this.TypeName = tipo.FullName;
            this.AssemblyName = tipo.Assembly.FullName;
            this.PropertyInfo = info;
            this.PropertyName = info.Name;
            this.PropertyType = info.PropertyType.Name;
            this.IsBrowseable = isbrowseable;
            this.AssemblyPath = assemblyPath;
        }
#endif

        #region Properties

#if false // repeat of PropertiesConfiguration.cs
        public PropertyInfo PropertyInfo
        {
            get { return fPropertyInfo; }
            private set { fPropertyInfo = value; }
        }

        public string PropertyName
        {
            get { return propertyName; }
            private set { propertyName = value; }
        }

        public string PropertyType
        {
            get { return propertyType; }
            set { propertyType = value; }
        }

        public string PropertyTag
        {
            get { return propertyTag; }
            set { propertyTag = value; }
        }
#endif

        private string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

#if false // repeat of PropertiesConfiguration.cs
        private string AssemblyName
        {
            get { return AssemblyNameAux; }
            set { AssemblyNameAux = value; }
        }

        public string AssemblyPath
        {
            get
            {
                if (!string.IsNullOrEmpty(assemblyPath))
                {
                    if (File.Exists(assemblyPath))
                    {
                        return assemblyPath;
                    }
                    else 
                    {
                        var aux = Path.Combine(Paths.NetControlPath, Path.GetFileName(assemblyPath));
                        if (File.Exists (aux))
                        // versionamento
                        {
                            assemblyPath = aux; 
                        }
                        return assemblyPath;
                    }
                }
                else
                {
                    return assemblyPath;
                }
            }
            set { assemblyPath = value; }
        }

        private bool IsBrowseable
        {
            get { return flg; }
            set { flg = value; }
        }
#endif

        private Type PTipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        private bool isSelected = false;
#if false // repeat of PropertiesConfiguration.cs
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                SetChanged("IsSelected");
            }
        }

        public bool IsConstant
        {
            get
            {
                if (PropertyTag == null)
                    return false;
                string propTag = PropertyTag.ToUpper();
                if (propTag.StartsWith("@"))
                {
                    propTag = propTag.Substring(1);
                }

                var tagProperty = Kernel.Tag.ViewerTagManager.GetTagProperty(propTag);
                if (tagProperty == null)
                {
                    return true;
                }

                else return false;                
            }
        }
#endif
        
        #endregion

        #region Serialization
        [OnSerializing()]
        void OnSerializingMethod(StreamingContext context)
        {
            if (HasError)
            {
                List<MessageData> error = new List<MessageData>();
                Validate("", ref error);
                error.Clear();
            }
        }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            
            if (string.IsNullOrEmpty(assemblyPath) == false || string.IsNullOrEmpty(AssemblyName) == false)
            {
                Assembly nAssembly = null;

                if (!IsBrowseable)
                {
                    nAssembly = Assembly.Load(AssemblyName);
                }
                else if (Kernel.Logic.LogicalHelper.IsAssemblyLoaded(AssemblyName))
                {
                    if (string.IsNullOrEmpty(AssemblyName) == false)
                    {
                        nAssembly = Kernel.Logic.LogicalHelper.GetLoadedAssembly(AssemblyName);
                    }
                }
                else if (string.IsNullOrEmpty(AssemblyPath) == false)
                {
                    if (Paths.Exists(AssemblyPath))
                    {
                        byte[] buf = null;
                        if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                        {
                            Stream stream = new RStream(AssemblyPath,null,false);
                            buf = new byte[stream.Length];
                            stream.Read(buf, 0, (int)stream.Length);
                            stream.Close();
                        }
                        else
                        {
                            buf = File.ReadAllBytes(AssemblyPath);
                        }
                        nAssembly = Assembly.Load(buf);
                        buf = null;
                    }
                }
                else
                {
                    nAssembly = Assembly.Load(AssemblyName);
                }

                if (nAssembly != null)
                {
                    Type tipo = nAssembly.GetType(TypeName);
                    if (tipo != null)
                    {
                        PTipo = tipo;
                        PropertyInfo = tipo.GetProperty(PropertyName);
                    }
                }
            }
        }
        #endregion

        #region IsEqual

#if false // repeat of PropertiesConfiguration.cs
        public bool IsEqual(PropertiesConfiguration p)
        {
            if (PropertyName != p.PropertyName)
                return false;
            if (PropertyTag != p.PropertyTag)
                return false;

            return true;
        }
#endif

        #endregion

        #region IComparable Members

#if false // repeat of PropertiesConfiguration.cs
        public int CompareTo(object obj)
        {
            PropertiesConfiguration other = obj as PropertiesConfiguration;

            if (other != null && AssemblyName == other.AssemblyName && AssemblyPath == other.AssemblyPath &&
                IsBrowseable == other.IsBrowseable && TypeName == other.TypeName &&
                PropertyName == other.PropertyName && PropertyType == other.PropertyType)
                return 0;

            return 1;
        }
#endif

        #endregion

        #region ICloneable Membres

#if false // repeat of PropertiesConfiguration.cs
        public object Clone()
        {
            if (PTipo == null || PropertyInfo == null)
            {
                return new PropertiesConfiguration()
                {
                    PTipo = this.PTipo,
                    PropertyInfo = this.PropertyInfo,
                    TypeName = this.TypeName,
                    AssemblyName = this.AssemblyName,
                    PropertyName = this.PropertyName,
                    IsBrowseable = this.IsBrowseable,
                    AssemblyPath = this.AssemblyPath,
                    PropertyTag = this.PropertyTag,
                    PropertyType = this.PropertyType
                };
            }
            return new PropertiesConfiguration(PTipo, PropertyInfo, IsBrowseable, AssemblyPath)
            { 
                PropertyTag = this.PropertyTag,
                PropertyType = this.PropertyType
            };
        }
#endif

        #endregion

        #region INotifyPropertyChanged Members

#if false // repeat of PropertiesConfiguration.cs
        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
#endif
        #endregion

#if false // repeat of PropertiesConfiguration.cs
        public void Subscribe(IEngine eng, bool activate, int index, Kernel.Tag.IEventHandler handler)
        {
            string name = PropertyTag;
            if (!string.IsNullOrEmpty(PropertyTag))
            {
                if (name.StartsWith("@"))
                {
                    name = name.Substring(1);
                }
                name = TagKey.FormatTagName(name);
                ITagProperty tp = Kernel.Tag.ViewerTagManager.GetTagProperty(name);
                if (tp != null)
                {
                    if (activate)
                    {
                        evt = eng.CreateEvent(EngEventType.EngEventCurrent, TagEventType.ActionEvent);
                        evt.Id = index;
                        evt.Handler = handler;
                        evt.Info = tp;
                        evt.Aux = "Prop";
                        evt.Set();
                    }
                    tp.Subscribe(evt, activate, false);
                }
            }
        }
#endif

        #region Validation

#if false // repeat of PropertiesConfiguration.cs
        public bool HasError
        {
            get { return hasError; }
        }

        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "")
        {
            if ( !string.IsNullOrEmpty(PropertyTag))
            {
                TagEnumerator tEnum = new TagEnumerator("@"+PropertyTag.Replace("@", ""));
                if (tEnum.MoveNext())
                {
                    if (tEnum.Current != null && tEnum.Current.ErrorCode.Key != 0)
                    {
                        KeyValuePair<EnumTagStringErrors, string> prop = tEnum.Current.ErrorCode;
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error,
                                                          string.Format("{0} - {1}", prop.Key, prop.Value),
                                                          objectName, propertyName), fileName, null));
                        hasError = true;
                    }
                    else
                    {
                        hasError = false;
                    }
                }
                tEnum.Dispose();
            }
            else
            {
                hasError = false;
            }
            return !hasError;
        }
#endif

        [DataMember(Name = "HasError")]
        private bool hasError;
        #endregion

        #region IDisposable Members
#if false // repeat of PropertiesConfiguration.cs
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
#endif

        private bool disposed = false;
#if false // repeat of PropertiesConfiguration.cs
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    fPropertyInfo = null;
                    tipo = null;
                    AssemblyNameAux = null;
                    typeName = null;
                    propertyName = null;
                    propertyTag = null;
                    propertyType = null;
                    if (evt != null)
                    {
                        evt = null;
                    }
                }

                disposed = true;
            }
        }
#endif
        #endregion
    }
}
