/*
 * Holds the e-signature setting for a graphic object: a flag for whether a signature is required
 * and a message text whose "{value}" placeholder is filled from ValueParam when read through
 * GetMessage. HasEsign and Message go through the container's change tracking, recording the old
 * state before a change unless an undo or redo is running. Clone, CompareTo and SetValue work only
 * on those two properties. ValueParam is neither serialized, cloned nor change-tracked.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Editors;
using Kernel;
using Kernel.Helpers;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    public class GEsignConfig : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        [DataMember(Name = "HasEsign")]
        private bool m_HasEsign = true;
        protected bool m_bIsCommonPropertyEqual = true;
        /// <summary>
        /// An equal value returns before any notification, so setting the current value again
        /// leaves the undo history untouched.
        /// </summary>
        public bool HasEsign
        {
            get { return m_HasEsign; }
            set
            {
                if (m_HasEsign == value)
                    return;
                if (!InUndoRedo)
                {
                    SetChanging("HasEsign");
                }
                m_HasEsign = value;
                SetChanged("HasEsign");
            }
        }
        [DataMember(Name = "Message")]
        private string m_oMessage = "";
        private string m_sValueParam = "";

        public string Message
        {
            get { return m_oMessage; }
            set
            {
                if (m_oMessage != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Message");
                    }
                    m_oMessage = value;
                    SetChanged("Message");
                }
            }
        }
        /// <summary>
        /// Plain assignment with no SetChanging or SetChanged, so changing it never reaches undo or
        /// change listeners.
        /// </summary>
        public string ValueParam
        {
            get { return m_sValueParam; }
            set
            {
                m_sValueParam = value;
            }
        }
        /// <summary>
        /// For example, Message "Sign for {value}" with ValueParam "Valve 3" gives "Sign for Valve
        /// 3". A null Message, as after Dispose, gives "".
        /// </summary>
        public string GetMessage()
        {
            if (m_oMessage != null)
            {
                if (m_oMessage.Contains("{value}"))
                {
                    return m_oMessage.Replace("{value}", m_sValueParam);
                }
                else
                {
                    return m_oMessage;
                }

            }
            return "";
        }
        /// <summary>
        /// Creating the instance from GetType() keeps a derived runtime type, which needs a public
        /// parameterless constructor. ValueParam and IsCommonPropertyEqual keep their defaults.
        /// </summary>
        public virtual object Clone()
        {
            GEsignConfig _clone = (GEsignConfig)System.Activator.CreateInstance(GetType());
            _clone.HasEsign = HasEsign;
            _clone.Message = Message;
            return _clone;
        }

        /// <summary>
        /// The new object takes this instance's runtime type but the values of obj. A null obj or
        /// one of another type gives null.
        /// </summary>
        public virtual object Clone(object obj)
        {
            if (obj is GEsignConfig)
            {
                GEsignConfig _clone = (GEsignConfig)System.Activator.CreateInstance(GetType());
                _clone.HasEsign = (obj as GEsignConfig).HasEsign;
                _clone.Message = (obj as GEsignConfig).Message;
                return _clone;
            }
            return null;
        }

        /// <summary>
        /// Gives 0 when both HasEsign and Message match, otherwise 1, never -1. This makes it an
        /// equality test rather than an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GEsignConfig _objCasted = obj as GEsignConfig;

            if (_objCasted == null)
                return 1;
            if (_objCasted.HasEsign.Equals(HasEsign))
                if (string.Equals(_objCasted.Message, Message))
                    return 0;
            return 1;
        }

        /// <summary>
        /// Copies only the one property named by propertyName from newValue. Unknown names and
        /// values that are not GEsignConfig are ignored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GEsignConfig _newValue = newValue as GEsignConfig;
            if (_newValue == null)
                return;
            if (propertyName == "HasEsign")
            {
                HasEsign = _newValue.HasEsign;
                SetChanged("HasEsign");
            }
            if (propertyName == "Message")
            {
                Message = _newValue.Message;
                SetChanged("Message");
            }
        }
        /// <summary>
        /// Changing it raises only SetChanged, with no SetChanging, so it does not take part in
        /// undo.
        /// </summary>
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

        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }

        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(StreamingContext context)
        {

        }

        [DataMember(Name = "HasError")]
        protected bool m_bHasError = false;
        [Browsable(false)]
        public bool HasError
        {
            get { return m_bHasError; }
        }

        /// <summary>
        /// Always reports valid and leaves errors unchanged. Derived types can override it to add
        /// checks.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", String fileName = "", String filePath = "")
        {
            return true;
        }

        bool m_bDisposed = false;

        /// <summary>
        /// The flag makes repeated calls return early, and base.Dispose runs only on the first
        /// call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_bDisposed)
                return;

            if (disposing)
            {
                m_oMessage = null;
            }

            base.Dispose(disposing);
            m_bDisposed = true;
        }
    }
}
