using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Editors;
using Kernel.Helpers;
using Graphics.Converters;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    [ DataContract(Name = "GTemplateParent", Namespace = "Graphics.Objects.Properties") ]
    public class GTemplateParent : AbstractPropertyContainer, ICloneable, IComparable,
        IGraphicProperty, ICommonProperty
    {
        #region Data Members

#if false // repeat of GTemplateParent.cs
        [ DataMember(Name = "ParentName") ]
        protected string m_sParentName;
#endif

        [ DataMember(Name = "ParentVersion") ]
        private int m_nParentVersion;

#if false // repeat of GTemplateParent.cs
        [ DataMember(Name = "IsEnabled") ]
        private bool m_bIsEnabled;
#endif

        #endregion //Data Members

        #region IGraphicProperty members

        /// <summary>
        /// Not a data member, so it is neither serialized nor copied by Clone.
        /// </summary>
        private IGraphicObject m_oParent;
#if false // repeat of GTemplateParent.cs
        protected bool m_bIsCommonPropertyEqual;

        [ DataMember(Name = "HasError") ]
        protected bool m_bHasError;
#endif

        #endregion //IGraphicProperty members

        private bool m_bIsDisposed;

#if false // repeat of GTemplateParent.cs
        /// <summary>
        /// Starts with an empty name rather than null, with the link enabled and the common value
        /// treated as equal.
        /// </summary>
        public GTemplateParent()
        {
            m_sParentName = "";
            m_bIsEnabled = true;
            m_bIsCommonPropertyEqual = true;
        }

        [  HidePropertyAttribute ]
        public virtual string ParentName
        {
			get
			{return m_sParentName;}
            set
            {
                if (m_sParentName != value)
                {
                    // SetChanging is skipped while InUndoRedo is set; SetChanged still fires
                    // afterwards.
                    if (!InUndoRedo)
                        SetChanging("ParentName");
                    m_sParentName = value;
                    SetChanged("ParentName");
                }
            }
        }

        [  HidePropertyAttribute ]
        public virtual int ParentVersion
        {
			get
			{return m_nParentVersion;}
            set
            {
                if (m_nParentVersion == value)
                    return;
                if (!InUndoRedo)
                    SetChanging("ParentVersion");
                m_nParentVersion = value;
                SetChanged("ParentVersion");
            }
        }

        [  HidePropertyAttribute ]
        public bool IsEnabled
        {
			get
			{return m_bIsEnabled;}
            set
            {
                if (m_bIsEnabled == value)
                    return;
                m_bIsEnabled = value;
                SetChanged("IsEnabled");
            }
        }

        public IGraphicObject Parent
        {
			get
			{return m_oParent;}
            set
            {
                if (m_oParent == value)
                    return;
                m_oParent = value;
            }
        }

        public virtual object Clone()
        {
            // Creates an instance of the runtime type, so derived classes also clone to their own
            // type; they need a public parameterless constructor. Only name, version and the
            // enabled flag are copied; Parent and the error flag keep the new instance's defaults.
            var cloned = Activator.CreateInstance(GetType()) as GTemplateParent;
            cloned.ParentName = ParentName;
            cloned.ParentVersion = ParentVersion;
            cloned.IsEnabled = IsEnabled;
            return cloned;
        }

        /// <summary>
        /// Returns 0 only when both name and version match; IsEnabled is not compared. A null
        /// argument or another type returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            GTemplateParent aTemplate = obj as GTemplateParent;
            if (aTemplate == null)
                return 1;

            if (aTemplate.ParentVersion != ParentVersion)
                return 1;
            if (aTemplate.ParentName != ParentName)
                return 1;
            return 0;
        }

        public void SetValue(object newValue, string propertyName)
        {
            // A null argument, or one of another type, leaves this block untouched.
            var aTemplateParent = newValue as GTemplateParent;
            if (aTemplateParent == null)
                return;

            if (propertyName == "ParentName")
            {
                ParentName = aTemplateParent.ParentName;
                // The setter only notifies when the value differs, so this call makes sure
                // listeners hear about the property even when the copied value was equal.
                SetChanged("ParentName");
                return;
            }

            if (propertyName == "ParentVersion")
            {
                ParentVersion = aTemplateParent.ParentVersion;
                SetChanged("ParentVersion");
                return;
            }

            if (propertyName == "IsEnabled")
            {
                IsEnabled = aTemplateParent.IsEnabled;
                SetChanged("IsEnabled");
                return;
            }


            // Any property name other than the three known ones copies all three values.
            ParentName = aTemplateParent.ParentName;
            ParentVersion = aTemplateParent.ParentVersion;
            IsEnabled = aTemplateParent.IsEnabled;
            // The same applies here: all three notifications are raised whether or not the values
            // changed.
            SetChanged("ParentName");
            SetChanged("ParentVersion");
            SetChanged("IsEnabled");
        }
#endif

        #region ICommonProperty members

#if false // repeat of GTemplateParent.cs
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }
#endif

        #endregion


#if false // repeat of GTemplateParent.cs
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
#endif

        #region Validation members

        /// <summary>
        /// Runs during serialization, and only when HasError is set. The collected messages are
        /// cleared afterwards and not returned to the caller.
        /// </summary>
        [OnSerializing]
        private void Validate(StreamingContext ctx)
        {
            List<MessageData> aMessages=null;
	        if(m_bHasError)
            {
                aMessages = new List<MessageData>();
                Validate("",ref aMessages);
                aMessages.Clear();
                aMessages = null;
            }
        }

#if false // repeat of GTemplateParent.cs
        [Browsable(false)]
        public bool HasError
        {
            get { return m_bHasError; }
        }

	    public virtual bool Validate( string text, ref List<MessageData> errors, string propertyName = "",
	        string objectName = "", string fileName = "", string filePath = "" )
	    {
	        return true;
	    }
#endif

        #endregion //Validation members

#if false // repeat of GTemplateParent.cs
        protected override void Dispose( bool disposing )
        {
            // Guards against repeated Dispose calls; the flag is set only after the base class has
            // run.
            if (m_bIsDisposed)
                return;

            if (disposing)
            {
                //dispose managed resources
	            if ( m_sParentName != null )
                {
                    m_sParentName = null;
                }
            }

            base.Dispose(disposing);
            m_bIsDisposed = true;
        }
#endif
    }
}
