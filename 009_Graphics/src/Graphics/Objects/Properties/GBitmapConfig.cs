/*
 * Holds the image source settings for a graphic object: a flag that picks static or dynamic mode,
 * a file browser for the static image, and a dynamic image table with its expression. Callers must
 * invoke SetNotificationChange to hook the three child properties. ProcessPropertyChanged then
 * keeps the dynamic table in step with the flag and reports each change under its serialized name.
 * SetValue and Clone copy the flag plus only the branch the flag selects. Dispose unhooks the
 * handlers and releases the children.
 */
using System;
using System.Runtime.Serialization;
using Editors;
using System.Collections.Generic;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using ConfigSuite;
using Editors.Properties;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties {
    public class GBitmapConfig : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip {

        [DataMember(Name = "IsDynamic")]
        private GPropBool m_IsDynamic = new GPropBool();

        [DataMember(Name = "SrcFile")]
        private GBrowser m_SrcFile = new GBrowser();

        [DataMember(Name = "DynamicSource")]
        private GGenericDynamicImage m_oDynamicSource = new GGenericDynamicImage();

        /// <summary>
        /// Stays null unless deserialization loads a non-dynamic config, in which case it holds the
        /// file path read at load time.
        /// </summary>
        private string m_sInitialValue;
        /// <summary>
        /// Starts true, meaning the values are treated as equal until IsCommonPropertyEqual is set
        /// otherwise.
        /// </summary>
        private bool m_bEqualValues = true;

        private bool m_bDisposed = false;

        [System.ComponentModel.Browsable(false)]
        public string TooltipSourceFile {
            get {
                // Returns null when the project setting disables tooltips, and otherwise the
                // localized source-file caption.
                bool bReturn = true;

                bReturn &= ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip;

                if (!bReturn) {
                    return null;
                }

                return ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_SourceFile;  
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string InitialValue {
            get {
                return m_sInitialValue;
            }
        }

        public GBitmapConfig() {
        }

        public bool SetNotificationChange() {
            // While the application is being validated, nothing is registered here. Only the final
            // SetNotificationChanges call below still runs.
            if (!LogicalCompiler.ValidatingApplication) {
                m_oDynamicSource.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_IsDynamic.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_SrcFile.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // Changing handlers are added only outside runtime and when the base reports no
                // existing subscription. Changed handlers are added in both cases.
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime) {
                    m_oDynamicSource.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    m_IsDynamic.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    m_SrcFile.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }

            m_oDynamicSource.SetNotificationChanges(IsSubscribed);

            return true;
        }

        protected void ProcessPropertyChanging(object obj, System.ComponentModel.PropertyChangingEventArgs e) {
            // Senders are matched by reference to the current child instances. A sender that
            // matches none of them is ignored.
            if (obj == m_SrcFile) {
                SetChanging("SrcFile");
            }
            else if (obj == m_oDynamicSource) {
                SetChanging("DynamicSource");
            }
            else if (obj == m_IsDynamic) {
                SetChanging("IsDynamic");
            }
        }

        protected void ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e) {
            if (obj == m_IsDynamic) {
                // Turning dynamic mode on seeds one "_default_" row with an empty image at index
                // 0, but only if the table is empty. Existing rows are kept.
                if (IsDynamic.Value) {
                    // Each programmatic edit in this handler is wrapped in InUndoRedo true/false
                    // on the object being edited.
                    m_oDynamicSource.InUndoRedo = true;

                    if (m_oDynamicSource.DynamicImage.Count == 0) {
                        m_oDynamicSource.DynamicImage.Add(new DynamicImagesColumns() { Value = "_default_", Image = "", Index = 0 });
                    }

                    m_oDynamicSource.InUndoRedo = false;
                }
                else {
                    // Turning dynamic mode off clears every row and blanks the expression, so a
                    // later switch back on starts from the single default row.
                    m_oDynamicSource.InUndoRedo = true;
                    m_oDynamicSource.DynamicImage.Clear();
                    m_oDynamicSource.InUndoRedo = false;

                    m_oDynamicSource.DynamicExpression.InUndoRedo = true;
                    m_oDynamicSource.DynamicExpression.Expression = "";
                    m_oDynamicSource.DynamicExpression.InUndoRedo = false;
                }

                // The flag is copied into the dynamic source only when the two differ.
                if (m_oDynamicSource.IsDynamic != IsDynamic.Value) {
                    m_oDynamicSource.InUndoRedo = true;
                    m_oDynamicSource.IsDynamic = IsDynamic.Value;
                    m_oDynamicSource.InUndoRedo = false;
                }

                SetChanged("IsDynamic");
                // DynamicVisibility has no setter and is derived from IsDynamic, so its change
                // notice is raised here by hand.
                SetChanged("DynamicVisibility");
            }
            else if (obj == m_SrcFile) {
                SetChanged("SrcFile");
            }
            else if (obj == m_oDynamicSource) {
                SetChanged("DynamicSource");
            }
        }

        /// <summary>
        /// The setter passes the flag to IsDynamic and DynamicSource but not to SrcFile.
        /// </summary>
        public override bool InUndoRedo {
            get {
                return m_bInUndoRedo;
            }
            set {
                m_bInUndoRedo = value;

                IsDynamic.InUndoRedo = value;

                DynamicSource.InUndoRedo = value;
            }
        }
        
        public GPropBool IsDynamic {
            get {
                return m_IsDynamic;
            }
            set {
                // Setters compare by reference, so assigning the same instance raises nothing.
                if (m_IsDynamic == value) {
                    return;
                }

                m_IsDynamic = value;

                SetChanged("IsDynamic");
                SetChanged("DynamicVisibility");
            }
        }

        public GBrowser SrcFile {
            get {
                return m_SrcFile;
            }
            set {
                if (m_SrcFile == value) {
                    return;
                }

                m_SrcFile = value;

                SetChanged("SrcFile");
            }
        }

        public GGenericDynamicImage DynamicSource {
            get {
                return m_oDynamicSource;
            }
            set {
                if (m_oDynamicSource == value) {
                    return;
                }

                m_oDynamicSource = value;

                SetChanged("DynamicSource");
            }
        }

        public System.Windows.Visibility DynamicVisibility {
            get {
                if (IsDynamic.Value) {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;                
            }
        }

        /// <summary>
        /// The initial value is captured only for static configs. For dynamic ones, InitialValue
        /// stays null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext a) {
            if (!IsDynamic.Value) {
                m_sInitialValue = SrcFile.SourceFile;
            }
        }

        /// <summary>
        /// Arguments that are not a GBitmapConfig are ignored. A recognized name copies that one
        /// child. Any other name copies the flag and then the branch it selects. For example, an
        /// empty name with o.IsDynamic true copies IsDynamic and DynamicSource and leaves SrcFile
        /// untouched.
        /// </summary>
        public void SetValue(object newValue, string propertyName) {
            GBitmapConfig o = null;

            o = newValue as GBitmapConfig;

            if (o == null) {
                return;
            }

            if (propertyName == "IsDynamic") {
                IsDynamic.SetValue(o.IsDynamic, propertyName);
            }
            else if (propertyName == "SrcFile") {
                SrcFile.SetValue(o.SrcFile, propertyName);
            }
            else if (propertyName == "DynamicSource") {
                DynamicSource.SetValue(o.DynamicSource, propertyName);
            }
            else {
                IsDynamic.SetValue(o.IsDynamic, propertyName);
                if (o.IsDynamic.Value) {
                    DynamicSource.SetValue(o.DynamicSource, propertyName);
                }
                else {
                    SrcFile.SetValue(o.SrcFile, propertyName);
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsCommonPropertyEqual {
            get {
                return m_bEqualValues;
            }
            set {
                if (m_bEqualValues == value) {
                    return;
                }

                m_bEqualValues = value;

                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Does nothing here.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject) {
        }

        public void UpdateTooltip() {
            // Raises "TooltipName", which this class does not declare.
            SetChanged("TooltipName");
        }

        [System.ComponentModel.Browsable(false)]
        public bool HasError {
            get {
                // Errors come only from the dynamic source. The static file is not checked.
                return m_oDynamicSource.HasError;
            }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "") {
            // The text and filePath arguments are not forwarded; empty strings are passed in their
            // place.
            return m_oDynamicSource.Validate("", ref errors, propertyName, objectName, fileName, "");
        }

        /// <summary>
        /// Returns only 0 or 1, so this works as an equality test rather than an ordering. A null
        /// argument or another type yields 1. SrcFile is compared even in dynamic mode.
        /// </summary>
        public int CompareTo(object obj) {
            GBitmapConfig o = null;

            o = obj as GBitmapConfig;

            if (o == null) {
                return 1;
            }

            // The first two checks call CompareTo on the other object, while the last calls it on
            // this one. Only zero versus nonzero matters.
            if (o.SrcFile.CompareTo(SrcFile) != 0) {
                return 1;
            }

            if (o.IsDynamic.CompareTo(IsDynamic) != 0) {
                return 1;
            }

            if (DynamicSource.CompareTo(o.DynamicSource) != 0) {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// The clone gets the flag plus only the active branch. The inactive branch is a fresh
        /// default instance, and InitialValue is not carried over. No handlers are registered on
        /// the clone until its SetNotificationChange is called.
        /// </summary>
        public object Clone() {
            GBitmapConfig o = new GBitmapConfig();

            o.IsDynamic = IsDynamic.Clone() as GPropBool;

            if (IsDynamic.Value) {
                o.DynamicSource = DynamicSource.Clone() as GGenericDynamicImage;
            }
            else {
                o.SrcFile = SrcFile.Clone() as GBrowser;
            }

            return o;
        }

        protected override void Dispose(bool disposing) {
            // Repeated calls return at once.
            if (m_bDisposed) {
                return;
            }

            if (disposing) {
                // For each child, both handlers are removed before it is disposed, and then the
                // field is nulled. Each child is skipped if it is already null.
                if (m_IsDynamic != null) {
                    m_IsDynamic.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_IsDynamic.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_IsDynamic.Dispose();
                    m_IsDynamic = null;
                }

                if (m_SrcFile != null) {                    
                    m_SrcFile.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_SrcFile.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_SrcFile.Dispose();
                    m_SrcFile = null;
                }

                if (m_oDynamicSource != null) {
                    m_oDynamicSource.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_oDynamicSource.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_oDynamicSource.Dispose();
                    m_oDynamicSource = null;
                }
            }

            // The base class is disposed even when disposing is false. The guard flag is set only
            // afterwards.
            base.Dispose(disposing);

            m_bDisposed = true;
        }
    }
}
