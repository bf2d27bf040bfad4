/*
 * Stores the parent-template attributes of a graphic, which are a parent name, a parent version
 * and an enabled flag, together with a common-property flag and an error flag, and serializes them
 * as a data contract. Each property setter returns early on an equal value and otherwise reports
 * the change through the base container's SetChanging and SetChanged. Clone, CompareTo and
 * SetValue copy, compare or assign the name, version and enabled flag between instances. A
 * serialization hook re-runs Validate when the error flag is set, and Dispose clears the name only
 * once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using Editors;
using Kernel;
using System.Windows;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Provides the basic attributes for all Graphics
    /// </summary>
    [DataContract(Name = "GTemplateParent",
    Namespace = "Graphics.Objects.Properties")]
    public class GTemplateParent : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// The predefined value of parent name
        /// </summary>
        [DataMember(Name = "ParentName")]
        protected string m_sParentName;

        /// <summary>
        /// The predefined value of parent version
        /// </summary>
        [DataMember(Name = "ParentVersion")]
        private int m_iParentVersion;

        /// <summary>
        /// The predefined value of IsEnabled
        /// </summary>
        [DataMember(Name = "IsEnabled")]
        private bool m_bIsEnabled;

        /// <summary>
        /// The parent reference has no DataMember attribute, so it is not serialized, and Clone
        /// does not copy it either.
        /// </summary>
        IGraphicObject m_pParent = null;

        /// <summary>
        /// The bool to check if the common properties are equal
        /// </summary>
        protected bool m_bIsCommonPropertyEqual;

        /// <summary>
        /// The bool to check if the graphic has error
        /// </summary>
        [DataMember(Name = "HasError")]
        protected bool m_bHasError;

        /// <summary>
        /// Set the name of the parent
        /// </summary>
        [Editors.HidePropertyAttribute()]
        public virtual string ParentName
        {
            get
            {
                return m_sParentName;
            }
            set
            {
                // Assigning the current value returns here, so no SetChanging or SetChanged
                // notification is raised for a no-op assignment.
                if ((m_sParentName == value))
                    return;
                // SetChanging is skipped while an undo or redo is running, but SetChanged on the
                // next lines still fires in that case.
                if (!this.InUndoRedo)
                    this.SetChanging("ParentName");
                m_sParentName = value;
                this.SetChanged("ParentName");
            }
        }

        /// <summary>
        /// Set the version of the parent
        /// </summary>
        [Editors.HidePropertyAttribute()]
        public virtual int ParentVersion
        {
            get
            {
                return m_iParentVersion;
            }
            set
            {
                if ((m_iParentVersion == value))
                    return;
                if (!this.InUndoRedo)
                    this.SetChanging("ParentVersion");
                m_iParentVersion = value;
                this.SetChanged("ParentVersion");
            }
        }

        /// <summary>
        /// Set if the instance is IsEnabled
        /// </summary>
        [Editors.HidePropertyAttribute()]
        public bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            set
            {
                // Unlike ParentName and ParentVersion, this setter calls only SetChanged and never
                // SetChanging, whether or not an undo or redo is running.
                if ((m_bIsEnabled == value))
                    return;
                m_bIsEnabled = value;
                this.SetChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The parent graphic object
        /// </summary>
        public IGraphicObject Parent
        {
            get
            {
                return m_pParent;
            }
            set
            {
                m_pParent = value;
            }
        }
		
		public virtual object Clone()
        {
            // CreateInstance builds the object's runtime type, so every subclass needs a public
            // parameterless constructor. Only the three values below are copied; Parent, HasError,
            // IsCommonPropertyEqual and any subclass fields keep their constructor values.
            GTemplateParent _OAtmp = (GTemplateParent)System.Activator.CreateInstance(this.GetType());
            // On the fresh copy, a setter raises notifications only where the value differs from
            // the constructor defaults of "", 0 and true.
            _OAtmp.ParentName = this.ParentName;
            _OAtmp.ParentVersion = this.ParentVersion;
            _OAtmp.IsEnabled = this.IsEnabled;
            return _OAtmp;
        }

        /// <summary>
        /// Only 0 (equal) or 1 is ever returned, so this gives an equality test rather than an
        /// ordering. IsEnabled is ignored: name "A" with version 2 against "A" with version 3 gives
        /// 1, while two instances differing only in IsEnabled give 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            GTemplateParent _OAtmp = obj as GTemplateParent;
            if ((_OAtmp == null))
                return 1;
            if ((!(_OAtmp.ParentName == this.ParentName)))
                return 1;
            if ((_OAtmp.ParentVersion != this.ParentVersion))
                return 1;
            return 0;
        }

        public void SetValue(object newValue, string propertyName)
        {
            // A newValue that is null or not a GTemplateParent is ignored without error.
            GTemplateParent _pNewValue = newValue as GTemplateParent;
            if ((_pNewValue == null))
                return;
            if ((propertyName == "ParentName"))
            {
                this.ParentName = _pNewValue.ParentName;
                // SetChanged is raised again explicitly, so a notification fires even when the
                // setter returned early because the value was unchanged.
                this.SetChanged("ParentName");
                return;
            }
            if ((propertyName == "ParentVersion"))
            {
                this.ParentVersion = _pNewValue.ParentVersion;
                this.SetChanged("ParentVersion");
                return;
            }
            if ((propertyName == "IsEnabled"))
            {
                this.IsEnabled = _pNewValue.IsEnabled;
                this.SetChanged("IsEnabled");
                return;
            }
            // Any other propertyName, including "", copies all three values and raises a
            // SetChanged for each one.
            this.ParentName = _pNewValue.ParentName;
            this.ParentVersion = _pNewValue.ParentVersion;
            this.IsEnabled = _pNewValue.IsEnabled;
            this.SetChanged("ParentName");
            this.SetChanged("ParentVersion");
            this.SetChanged("IsEnabled");
        }

        /// <summary>
        /// Determines whether the graphic templates match the common property.	
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;
            }
            set
            {
                if ((m_bIsCommonPropertyEqual == value))
                    return;
                m_bIsCommonPropertyEqual = value;
                this.SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// The base implementation does nothing; it only gives subclasses a point to override.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// This hook runs before the object is written. It only does work when m_bHasError is true,
        /// and it discards the collected messages, so any effect comes from a subclass's Validate
        /// override.
        /// </summary>
        [OnSerializing()]
        void On_initSerialitzing(StreamingContext context)
        {
            if ((this.m_bHasError == false))
                return;
            List<Kernel.Messages.MessageData> _vMessageDataList = new List<Kernel.Messages.MessageData>();
            this.Validate("", ref _vMessageDataList);
            _vMessageDataList.Clear();
            _vMessageDataList = null;
        }

        /// <summary>
        /// The property has no setter; the value comes only from deserialized data or from
        /// subclasses writing the protected field.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return m_bHasError;
            }
        }

        /// <summary>
        /// Check property values in this class
        /// </summary>
        /// <param name="text">the source text (optional)</param>
        /// <param name="errors">the error message list</param>
        /// <param name="propertyName">the property name (optional)</param>
        /// <param name="objectName">the object name (optional)</param>
        /// <param name="fileName">the file name (optional)</param>
        /// <param name="filePath">the file path (optional)</param>
        public virtual bool Validate(String text, ref List<Kernel.Messages.MessageData> errors, String propertyName = "", String objectName = "", String fileName = "", String filePath = "")
        {
            // The base version adds no messages and always reports the object as valid.
            return true;
        }

        private bool m_disposed;

        protected override void Dispose(bool disposing)
        {
            // The flag makes a repeated Dispose return at once, so base.Dispose runs only on the
            // first call.
            if (m_disposed == true)
                return;
            if (disposing)
            {
                if ((this.m_sParentName != null))
                {
                    this.m_sParentName = null;
                }
            }
            base.Dispose(disposing);
            m_disposed = true;
        }

        public GTemplateParent()
        {
            // DataContractSerializer does not run constructors, so these defaults apply only to
            // objects that are built directly. After deserialization, m_bIsCommonPropertyEqual,
            // which is not a data member, is false.
            this.m_sParentName = "";
            this.m_bIsEnabled = true;
            this.m_bIsCommonPropertyEqual = true;
        }
    }
}
