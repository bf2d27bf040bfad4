/*
 * Models a button's content setting as two child property objects: a combo choosing among six
 * text/image layouts, and a file browser for a source file. The class listens to change events
 * from both children and re-raises them under its own property names. A content-style change also
 * switches the browser's SrcEnabled flag. SetNotificationChanges must run before any child event
 * reaches the class. Clone, CompareTo and SetValue pass their work on to the two children. A
 * deserialization hook rebuilds whatever the serializer left empty.
 */
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.AttributeHelper;
using Kernel.Logic;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// Only the two DataMember fields are serialized; the four bool flags are not, so they come
    /// back false after deserialization.
    /// </summary>
    [DataContract(Namespace = "Graphics.Objects", Name = "GButtonContentStyle")]
    public class GButtonContentStyle : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        /// <summary>
        /// Holds the last value passed to SetNotificationChanges and is read only there.
        /// </summary>
        private bool isSubscribed;
        private bool isCommonPropertyEqual;
        private bool inUndoRedo;
        /// <summary>
        /// Makes Dispose(bool) run its cleanup once; later calls do nothing.
        /// </summary>
        private bool disposed;

        #region "Public properties"

        [DataMember(Name = "ContentStyle")]
        private GPropCombo contentStyle = new GPropCombo();
        [AttributeDescription("Description_ContentStyle")]
        [AttributeDisplayName("DisplayName_ContentStyle")]
        public GPropCombo ContentStyle
        {
            get { return contentStyle; }
            set { contentStyle = value; }
        }

        [DataMember(Name = "SrcFile")]
        private GBrowser srcFile = new GBrowser();
        [AttributeTooltip("PropertyGrid_Config_SourceFile")]
        [AttributeDisplayName("DisplayName_BtnSrcFile")]
        [AttributeDescription("Description_BtnSrcFile")]
        public GBrowser SrcFile
        {
            get { return srcFile; }
            set { srcFile = value; }
        }

        #endregion "Public properties"

        #region "Operations"
        /// <summary>
        /// Both flags start true here, but a deserialized instance skips the constructor and keeps
        /// them false.
        /// </summary>
        public GButtonContentStyle()
        {
            isCommonPropertyEqual = true;
            inUndoRedo = true;

            // The order sets the combo indices: index 0 is the text-only style, which
            // ProcessPropertyChanged treats specially.
            List<string> options = new List<string>() { StringTable.ContentStyleOnlyText,
                                         StringTable.ContentStyleOnlyImage,
                                         StringTable.ContentStyleTextAndImageVertical,
                                         StringTable.ContentStyleTextAndImageHorizontal,
                                         StringTable.ContentStyleImageAndTextVertical,
                                         StringTable.ContentStyleImageAndTextHoriziontal};

            contentStyle.Options = options;
        }

        #endregion "Operations"



        #region "Notifications"


        /// <summary>
        /// Changed handlers are attached to both children on every call. Changing handlers are
        /// attached only when subscribed is false, because the early return skips them otherwise.
        /// Repeated calls do not stack handlers, since the children's Register methods are assumed
        /// to replace an existing entry.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            isSubscribed = subscribed;
            contentStyle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            srcFile.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            if (isSubscribed)
            {
                return;
            }

            contentStyle.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            srcFile.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
        }

        #region "PropertyChanged"
        /// <summary>
        /// Drops notifications about IsCommonPropertyEqual and Error, so these internal flags are
        /// not re-raised as edits to this object.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (e.PropertyName == "Error")
                return;

            //button style broser.
            if (obj == srcFile)
            {
                // This method itself sets SrcEnabled in the contentStyle branch below; ignoring
                // that name keeps the toggle from being reported as a SrcFile edit, if the browser
                // raises it.
                if (e.PropertyName == "SrcEnabled")
                    return;

                SetChanged("SrcFile");


                return;
            }

            if (obj == contentStyle)
            {
                // The browser is enabled for every style except index 0 (text only). For example,
                // SelectedIndex 1 (image only) gives true, while 0 gives false.
                srcFile.SrcEnabled = contentStyle.SelectedIndex != 0;
                SetChanged("ContentStyle");
            }
        }

        #region "INotifyPropertyChanged"

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(String name)
        {
            if (PropertyChanged == null)
                return;


            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Registration is skipped entirely while LogicalCompiler.ValidatingApplication is true.
        /// Otherwise, any entry with the same method is removed before adding, so registering one
        /// handler twice leaves a single subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged == null)
                PropertyChanged += handler;
            else
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Matching is by method only, not by target, so handlers bound to other instances with the
        /// same method are removed too. Because of this, Dispose can unregister using freshly
        /// created delegates.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            // The loop walks a snapshot of the invocation list, so removing entries during
            // iteration is allowed.
            Delegate[] invocationList = PropertyChanged.GetInvocationList();

            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate r = invocationList[i];

                if (r.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)r;
                }
            }
        }

        #endregion "INotifyPropertyChanged"

        #endregion "PropertyChanged"

        #region "PropertyChanging"
        /// <summary>
        /// Changing notifications are re-raised with the names BSrcFile and BContentStyle, which
        /// differ from the names used by the changed events.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == srcFile)
            {
                SetChanging("BSrcFile");
                return;
            }

            if (obj == contentStyle)
            {
                SetChanging("BContentStyle");
            }

            return;
        }

        #region "INotifyPropertyChanging"
        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(String name)
        {
            if (PropertyChanging == null)
                return;

            PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Same rules as RegisterOnPropertyChanged: skipped during validation, and de-duplicated by
        /// method.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanging == null)
                PropertyChanging += handler;
            else
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            Delegate[] invocationList = PropertyChanging.GetInvocationList();

            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate r = invocationList[i];

                if (r.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)r;
                }
            }
        }

        #endregion "INotifyPropertyChanging"

        #endregion "PropertyChanging"

        #endregion "Notifications"



        #region "Clone, Comparator and Update methods"

        /// <summary>
        /// The new instance runs the constructor, so its default options are built and then
        /// replaced by the cloned combo. The clone carries no subscriptions and its flags are the
        /// constructor defaults.
        /// </summary>
        public virtual object Clone()
        {
            GButtonContentStyle oGButtonStyle = new GButtonContentStyle();
            oGButtonStyle.ContentStyle = this.contentStyle.Clone() as GPropCombo;
            oGButtonStyle.SrcFile = this.srcFile.Clone() as GBrowser;
            return oGButtonStyle;
        }
        /// <summary>
        /// Returns only 0 or 1, never a negative value, so it works as an equality test rather than
        /// an ordering. A null argument or another type counts as different.
        /// </summary>
        public int CompareTo(object obj)
        {
            GButtonContentStyle oGButtonContentStyle = obj as GButtonContentStyle;

            if (oGButtonContentStyle == null)
                return 1;

            if (this.contentStyle.CompareTo(oGButtonContentStyle.contentStyle) != 0)
                return 1;

            if (this.srcFile.CompareTo(oGButtonContentStyle.srcFile) != 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// A known name copies just that child. A null or empty name copies both children with that
        /// same name. Any other name, such as "Foo", changes nothing, and so does a newValue of
        /// another type.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GButtonContentStyle oGButtonStyle = newValue as GButtonContentStyle;
            if (oGButtonStyle == null)
                return;

            if (propertyName == "ContentStyle")
            {
                contentStyle.SetValue(oGButtonStyle.contentStyle, propertyName);
                return;
            }

            if (propertyName == "SrcFile")
            {
                srcFile.SetValue(oGButtonStyle.srcFile, propertyName);
                return;
            }

            if (!string.IsNullOrEmpty(propertyName))
                return;

            contentStyle.SetValue(oGButtonStyle.contentStyle, propertyName);
            srcFile.SetValue(oGButtonStyle.srcFile, propertyName);
        }

        #endregion "Clone, Comparator and Update methods"



        #region "IUndoRedo Members"

        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            // Raises a change only when the value actually changes; setting true twice fires once.
            set
            {
                if (isCommonPropertyEqual == value)
                    return;

                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        [Browsable(false)]
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            // Unlike IsCommonPropertyEqual, changes here raise no notification.
            set
            {
                if (inUndoRedo == value)
                    return;

                inUndoRedo = value;
            }
        }

        #endregion "IUndoRedo Members"

        #region "IValidation Members"

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Accepts every input and adds nothing to errors, whatever the arguments.
        /// </summary>
        public bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        #endregion "IValidation Members"

        #region "IDisposable Members"

        /// <summary>
        /// The finalizer call is suppressed because cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Children are unsubscribed before being disposed and nulled. After this, ContentStyle and
        /// SrcFile return null, and the methods that use the children throw.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (contentStyle != null)
                    {
                        // A new delegate works here because unsubscription compares only the
                        // method.
                        contentStyle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        contentStyle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        contentStyle.Dispose();
                        contentStyle = null;
                    }

                    if (srcFile != null)
                    {
                        srcFile.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        srcFile.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        srcFile.Dispose();
                        srcFile = null;
                    }
                }

                disposed = true;
            }
        }

        #endregion "IDisposable Members"



        #region "OnDeserialized"



        /// <summary>
        /// The data-contract serializer does not run the constructor or field initializers, so
        /// fields missing from the stream stay null. This hook replaces them before the object is
        /// used.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (srcFile == null)
                srcFile = new GBrowser();
            if (contentStyle == null)
                contentStyle = new GPropCombo();

            // The options are restored only when absent or empty, so a non-empty list read from
            // the stream is kept as is.
            if (contentStyle.Options == null || contentStyle.Options.Count == 0)
            {
                List<string> options = new List<string>() { StringTable.ContentStyleOnlyText,
                                         StringTable.ContentStyleOnlyImage,
                                         StringTable.ContentStyleTextAndImageVertical,
                                         StringTable.ContentStyleTextAndImageHorizontal,
                                         StringTable.ContentStyleImageAndTextVertical,
                                         StringTable.ContentStyleImageAndTextHoriziontal};
                contentStyle.Options = options;
            }
        }

        #endregion "OnDeserialized"
    }
}
