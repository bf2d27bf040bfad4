/*
 * Wraps one string property, Text, whose new values can be checked by registered
 * AcceptValueHandler callbacks before they are stored. When Text is assigned, the candidate goes
 * into NewValue and OnAcceptValue asks the handlers. If they refuse or throw
 * InvalidGraphicObjectNameException, the old text stays and AcceptValue becomes false. The
 * IDataErrorInfo indexer turns that flag into an error string for bound editors. Validate runs the
 * same check on demand, adds a formatted MessageData to the caller's list, and is also run before
 * serialization. IsNew lets code such as Clone store text without asking the handlers.
 */
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Composition;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Graphics.Objects.Properties
{
    /// <returns>true if the value is accepted or no common choice is choosed, otherwise false</returns>
    public delegate bool AcceptValueHandler(GValidatedPropEdit property);

    [DataContract(Name = "GValidatedPropEdit", Namespace = "Graphics.Objects.Properties")]
    public class GValidatedPropEdit : AbstractPropertyContainer, IDataErrorInfo, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// While true, the Text setter skips the accept handlers and stores the value directly.
        /// </summary>
        private bool mIsNew;

        [DataMember(Name = "Text")]
        private string mText;

        [Editors.HideProperty()]
        public virtual string Text
        {
            get
            {
                return mText;
            }

            set
            {
                // Handlers run while Text still returns the previous value; the candidate is
                // visible to them only through NewValue.
                if (!IsNew)
                {
                    try
                    {
                        NewValue = value;

                        mAcceptValue = true;

                        // A refused or throwing check leaves mText unchanged and raises no change
                        // notification.
                        if (!OnAcceptValue(this))
                        {
                            mAcceptValue = false;
                            return;
                        }
                    }
                    catch (InvalidGraphicObjectNameException)
                    {
                        mAcceptValue = false;
                        return;
                    }
                }

                if (mText != null && mText != value)
                    SetChanged("Text");

                if (mText == null || !mText.Equals(value))
                {
                    // mOldValue is seeded only on the first stored value; after that the indexer
                    // updates it when Text validates.
                    if (mOldValue == null)
                        mOldValue = value;

                    // SetChanging is skipped during undo/redo, but SetChanged below still fires.
                    if (!InUndoRedo)
                        SetChanging("Text");

                    mText = value;

                    SetChanged("Text");
                }
            }
        }

        /// <summary>
        /// Holds the value being proposed to the accept handlers; it is set on every non-IsNew
        /// assignment, even one that is then refused.
        /// </summary>
        public string NewValue;

        private string mOldValue;

        private bool disposed;

        /// <summary>
        /// Clears the refusal flag, so the indexer reports no error for Text until the next refused
        /// assignment.
        /// </summary>
        public void Refresh()
        {
            mAcceptValue = true;
        }

        private bool mAcceptValue = false;
        /// <summary>
        /// Result of the most recent Text assignment check; it starts false and becomes true only
        /// through an accepted assignment or Refresh.
        /// </summary>
        public bool AcceptValue
        {
            get
            {
                return mAcceptValue;
            }
        }

        public bool IsNew
        {
            get
            {
                return mIsNew;
            }

            set
            {
                if (mIsNew != value)
                {
                    mIsNew = value;

                    SetChanged("IsNew");
                }
            }
        }

        private event AcceptValueHandler mOnAcceptValue;

        /// <summary>
        /// With several handlers, invoking the multicast delegate returns only the last handler's
        /// result; with none, any value is accepted.
        /// </summary>
        public bool OnAcceptValue(GValidatedPropEdit property)
        {
            if (mOnAcceptValue != null)
                return mOnAcceptValue(property);
            else
                return true;
        }

        /// <summary>
        /// Removes the first existing handler with the same Method before adding, so one method is
        /// not registered twice. Matching ignores the target: registering b.Check when a.Check is
        /// present replaces a.Check.
        /// </summary>
        public void RegisterOnAcceptValue(AcceptValueHandler handler)
        {
            if (null != mOnAcceptValue)
            {
                UnregisterOnAcceptValue(handler);
            }

            this.mOnAcceptValue += handler;
        }

        public void UnregisterOnAcceptValue(AcceptValueHandler handler)
        {
            if (null != mOnAcceptValue)
            {
                var invocationList = mOnAcceptValue.GetInvocationList();
                for (int i = 0; i < invocationList.Length; ++i)
                {
                    var handlerToCheck = invocationList[i];

                    // Compares only the MethodInfo, so the first entry for that method is removed
                    // whatever instance it is bound to.
                    if (handlerToCheck.Method == handler.Method)
                    {
                        mOnAcceptValue -= (AcceptValueHandler)handlerToCheck;
                        break;
                    }
                }
            }
        }

        public bool IsOnAcceptValueRegistered(AcceptValueHandler handler)
        {
            if (mOnAcceptValue != null)
            {
                foreach (var del in mOnAcceptValue.GetInvocationList())
                {
                    // Matching is by method name alone, so any registered method with the same
                    // name, from any class or overload, counts as registered.
                    if (((AcceptValueHandler)del).Method.Name == handler.Method.Name)
                        return true;
                }
            }

            return false;
        }

        [DataMember(Name = "HasError")]
        private bool mHasError = false;

        [Browsable(false)]
        public string LastValue
        {
            get
            {
                return mOldValue;
            }
        }
        [Browsable(false)]
        public string Error
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Only "Text" can produce an error. A refused last assignment yields the localized
        /// invalid-name text, and a valid state records the current Text as LastValue.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                if (columnName == "Text")
                {
                    if (mOnAcceptValue != null)
                    {
                        try
                        {
                            if (!mAcceptValue)
                            {
                                result = StringTable.InvalidGraphicObjectNameException_Text;
                            }
                        }
                        catch (InvalidGraphicObjectNameException e)
                        {
                            result = e.Message;
                        }
                    }
                    else if (!OnAcceptValue(this))
                        result = StringTable.InvalidGraphicObjectNameException_Text;

                    if (null == result)
                        mOldValue = Text;
                }

                return result;
            }
        }

        /// <summary>
        /// Tests only equality and gives no ordering: a different type, null, or different text
        /// gives 1, and equal text (two nulls included) gives 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (null == (obj as GValidatedPropEdit))
                return 1;

            if (!string.Equals(((GValidatedPropEdit)obj).Text, Text))
                return 1;

            return 0;
        }

        /// <summary>
        /// Builds an instance of the same runtime type through its parameterless constructor. Text
        /// is copied with IsNew set so no handler runs, then the clone is made normal. Handlers are
        /// not copied; CloneValidationEvents does that.
        /// </summary>
        public object Clone()
        {
            var newObject = Activator.CreateInstance(this.GetType()) as GValidatedPropEdit;

            newObject.IsNew = true;

            newObject.Text = Text;

            newObject.IsNew = false;

            return newObject;
        }

        /// <summary>
        /// Assigning Text runs the accept check, but SetChanged("Text") is raised afterwards even
        /// if the value was refused.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var newObject = newValue as GValidatedPropEdit;
            if (null != newObject)
            {
                this.Text = newObject.Text;

                SetChanged("Text");
            }
        }

        public GValidatedPropEdit()
        {
            NewValue = "";
            // New instances count as equal across a multi-selection until told otherwise.
            mIsCommonPropertyEqual = true;
        }

        private bool mIsCommonPropertyEqual;
        [Browsable(false)]
        public bool IsCommonPropertyEqual 
        { 
            get
            {
                return mIsCommonPropertyEqual;
            }
            set
            {
                if (mIsCommonPropertyEqual != value)
                {
                    mIsCommonPropertyEqual = value;

                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Each handler is copied through RegisterOnAcceptValue, so a method already on the target
        /// replaces the target's entry instead of being duplicated.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
            var propTargetObject = oTargetObject as GValidatedPropEdit;

            if (propTargetObject == null)
                return;

            if (null != mOnAcceptValue)
            {
                foreach (var eventMethod in mOnAcceptValue.GetInvocationList())
                {
                    if (eventMethod is AcceptValueHandler)
                        propTargetObject.RegisterOnAcceptValue((AcceptValueHandler)eventMethod);
                }
            }
        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return mHasError;
            }
        }

        /// <summary>
        /// Runs before the data members are written. When an error was recorded, it re-runs
        /// Validate so the serialized HasError reflects the current handler result. The collected
        /// messages are discarded.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext sc)
        {
            if (mHasError)
            {
                List<MessageData> errors = new List<MessageData>();
                Validate(mText, ref errors);

                errors.Clear();

                errors = null;
            }
        }

        /// <summary>
        /// The check asks the handlers about this instance's current state. The result message is
        /// placed into GeneralValidation_Error with objectName and propertyName, and fileName is
        /// attached to the MessageData. Returns true and clears mHasError when the value is
        /// accepted.
        /// </summary>
        virtual public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            string result = "";
            try
            {
                if (!OnAcceptValue(this))
                    result = StringTable.InvalidGraphicObjectNameException_Text;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (InvalidGraphicObjectNameException e)
            {
                result = e.Message;
            }

            if (!string.IsNullOrEmpty(result))
            {
                // errors must be non-null here; it is only touched when a failure was found.
                errors.Add(new MessageData(
                    string.Format(StringTable.GeneralValidation_Error,
                                  result,
                                  objectName,
                                  propertyName),
                                  fileName));
                mHasError = true;
            }
            else
                mHasError = false;

            return !mHasError;
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls no-ops, and base.Dispose runs once whether or
            // not managed cleanup was requested.
            if (!disposed)
            {
                if (disposing)
                {
                    mText = null;
                    mOldValue = null;
                    NewValue = null;
                }
                base.Dispose(disposing);
                disposed = true;
            }
        }
    }
}
