using System;
using WPFHelpers.Helpers;
using Graphics.Logic;
using Kernel;
using Kernel.Messages;
using System.ComponentModel;
using System.Collections.Generic;
using Kernel.Logic;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using System.Runtime.Serialization;
using Configuration = ConfigSuite.StringTable;
using Runtime = ConfigSuite.RuntimeConfiguration.Program;
using WPFHelpers.Controls;
using System.Windows;
using Messages = Editors.ValidationMessages;
using Editors;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// A class for configuring objects that need to have source files, so called bitmaps.
    /// </summary>
    [DataContract]
    public class GBitmapConfig : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region DataMembers
        [DataMember(Name = "IsDynamic")]
        private GPropBool m_IsDynamic = new GPropBool();
        [DataMember(Name = "SrcFile")]
        private GBrowser m_SrcFile = new GBrowser();
        [DataMember(Name = "DynamicSource")]
        private GGenericDynamicImage m_pDynamicSource = new GGenericDynamicImage();
        private string m_strInitialValue;
        private bool m_bIsCommonPropertyEqual = true;
        private bool m_bDisposed;
        #endregion
        #region BrowsableFalseProperties

        /// <summary>
        /// Gets the tooltip source file.
        /// </summary>
        /// <value>The tooltip source file.</value>
        [Browsable(false)]
        public string TooltipSourceFile
        {
            get
            {
                // Returns null when tooltips are turned off in the project settings, which hides
                // the tooltip.
                return ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip ? StringTable.PropertyGrid_Config_SourceFile : null;
            }
        }

        /// <summary>
        /// A getter for the Initial Value of the Object 
        /// </summary>
        [Browsable(false)]
        public string InitialValue { get { return m_strInitialValue; } }
        #endregion

        #region Changed/Changing

        /// <summary>
        /// Sets the notification change.
        /// </summary>
        /// <returns>true, if set notification change was successful</returns>
        public bool SetNotificationChange()
        {
            // While the application is validated no handlers are attached, since no edits are
            // tracked then.
            if (!LogicalCompiler.ValidatingApplication)
            {
                DynamicSource.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_IsDynamic.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_SrcFile.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // Changing handlers feed undo recording, so they are registered once per
                // subscription and never at run time, where no editing happens.
                if (!IsSubscribed && !Runtime.IsRuntime)
                {
                    DynamicSource.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    m_IsDynamic.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    m_SrcFile.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }
            // Runs even while the application is being validated, so the dynamic source always
            // learns the current subscription state.
            DynamicSource.SetNotificationChanges(IsSubscribed);
            return true;
        }

        /// <summary>
        /// Processes the property changing.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangingEventArgs"/> instance containing the event data.</param>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == m_SrcFile)
            {
                SetChanging("SrcFile");
                return;
            }
            else if (obj == DynamicSource)
            {
                // The changing and changed notifications both use "DynamicSource".
                SetChanging("DynamicSource");
                return;
            }
            else if (obj == m_IsDynamic)
            {
                SetChanging("IsDynamic");
                return;
            }
        }

        /// <summary>
        /// Processes the property changed.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == m_IsDynamic)
            {
                // InUndoRedo is raised around these edits so that clearing or seeding the image
                // list and expression is not recorded as separate undo steps; the toggle of
                // IsDynamic itself is the only recorded change.
                DynamicSource.InUndoRedo = true;
                if (m_IsDynamic.Value == false)
                {
                    // Switching to a fixed file discards every dynamic row and the expression, so
                    // switching back to dynamic starts from a single default row.
                    DynamicSource.DynamicImage.Clear();
                    DynamicSource.InUndoRedo = false;
                    DynamicSource.DynamicExpression.InUndoRedo = true;
                    DynamicSource.DynamicExpression.Expression = "";
                    DynamicSource.DynamicExpression.InUndoRedo = false;
                }
                else
                {
                    // A dynamic image always needs at least one row, so an empty list gets a
                    // "_default_" entry at index 0 as the fallback choice.
                    if (DynamicSource.DynamicImage.Count == 0)
                        DynamicSource.DynamicImage.Add(new DynamicImagesColumns { Value = "_default_", Image = "", Index = 0 });
                    DynamicSource.InUndoRedo = false;
                }
                // DynamicSource keeps its own IsDynamic copy; it is written only when it differs,
                // which avoids a redundant change notification.
                if (DynamicSource.IsDynamic != m_IsDynamic.Value)
                {
                    DynamicSource.InUndoRedo = true;
                    DynamicSource.IsDynamic = m_IsDynamic.Value;
                    DynamicSource.InUndoRedo = false;
                }
                SetChanged("IsDynamic");
                // DynamicVisibility is derived from IsDynamic, so the grid must be told it changed
                // whenever IsDynamic changes.
                SetChanged("DynamicVisibility");
            }
            else if (obj == m_SrcFile)
            {
                SetChanged("SrcFile");
            }
            else if (obj == DynamicSource)
            {
                SetChanged("DynamicSource");
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the Properties are in an undo/redo-state.
        /// </summary>
        /// <value><c>true</c> if [in undo redo]; otherwise, <c>false</c>.</value>
        public override bool InUndoRedo
        {
            get
            {
                return m_bInUndoRedo;
            }
            set
            {
                m_bInUndoRedo = value;
                // Passed down to the children so that their own changes are also kept out of the
                // undo history.
                IsDynamic.InUndoRedo = value;
                DynamicSource.InUndoRedo = value;
            }
        }

        #region Properties

        /// <summary>
        /// Indicates, whether the Object is dynamic or not. So the properties, depending on Dynamic Source will be set.
        /// </summary>
        public GPropBool IsDynamic
        {
            get { return m_IsDynamic; }
            set
            {
                // Reference comparison: assigning the same instance sends no notification, while a
                // different instance with equal content still does.
                if (m_IsDynamic == value)
                    return;
                m_IsDynamic = value;
                SetChanged("IsDynamic");
                // DynamicVisibility depends on IsDynamic and must be refreshed with it.
                SetChanged("DynamicVisibility");
            }
        }

        /// <summary>
        /// Source of the BitmapPicture
        /// </summary>
        public GBrowser SrcFile
        {
            get { return m_SrcFile; }
            set
            {
                if (m_SrcFile == value)
                    return;
                m_SrcFile = value;
                SetChanged("SrcFile");
            }
        }

        /// <summary>
        /// The Dynamic source (i.e. the program should get the picture-source from a dynamic evaluated string).
        /// </summary>
        public GGenericDynamicImage DynamicSource
        {
            get { return m_pDynamicSource; }
            set
            {
                if (m_pDynamicSource == value)
                    return;
                m_pDynamicSource = value;
                SetChanged("DynamicSource");
            }
        }

        /// <summary>
        /// Sets the visibility of the DynamicSource, if IsDynamic is true visibility is visible else the content is collapsed.
        /// </summary>
        public Visibility DynamicVisibility
        {
            get
            {
                if (IsDynamic.Value == true)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        #endregion

        #region Serialization

        [OnDeserialized]
        void OnDeserialized(StreamingContext a_Context)
        {
            // The file loaded from storage is remembered as the initial value; it is set only on
            // deserialization, so a new instance has a null initial value.
            m_strInitialValue = SrcFile.SourceFile;
        }
        #endregion

        /// <summary>
        /// Sets the Value for the property changed if it is in the list of properties
        /// </summary>
        /// <param name="newValue">The new value. It contains the new value of the object Value. It is usually cast to the current type.</param>
        /// <param name="propertyName">Name of the property that should be changed.</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Anything that is not a GBitmapConfig, including null, is ignored.
            GBitmapConfig pNewValue = newValue as GBitmapConfig;
            if (pNewValue == null)
                return;

            switch (propertyName)
            {
                case "IsDynamic":
                    IsDynamic.SetValue(pNewValue.IsDynamic, propertyName);
                    return;
                case "SrcFile":
                    SrcFile.SetValue(pNewValue.SrcFile, propertyName);
                    return;
                case "DynamicSource":
                    DynamicSource.SetValue(pNewValue.DynamicSource, propertyName);
                    return;
                // Any other property name copies the whole setting: IsDynamic first, then only the
                // source that the new IsDynamic value makes active, so the inactive source keeps
                // its old content.
                default:
                    IsDynamic.SetValue(pNewValue.IsDynamic, propertyName);
                    if (pNewValue.IsDynamic.Value == true)
                        DynamicSource.SetValue(pNewValue.DynamicSource, propertyName);
                    else
                        SrcFile.SetValue(pNewValue.SrcFile, propertyName);
                    return;
            }
        }

        /// <summary>
        /// Determines if properties use common values. 
        /// This is used in the case where objects of different types have the same property.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                if (m_bIsCommonPropertyEqual == value)
                    return;
                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Clones the validation events.
        /// </summary>
        /// <param name="oTargetObject">Target object where the events should be cloned.</param>
        public virtual void CloneValidationEvents(Object oTargetObject)
        {
            return;
        }

        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        [Browsable(false)]
        public bool HasError
        {
            // Errors come only from the dynamic source.
            get { return DynamicSource.HasError; }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Only the dynamic source is validated; the text argument is not used and a fixed
            // source file is never checked here.
            return DynamicSource.Validate("", ref errors, propertyName, objectName, fileName, "");
        }

        /// <summary>
        /// Compares this configuration with another one.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>0 if both configurations are equal, otherwise 1.</returns>
        public int CompareTo(object obj)
        {
            GBitmapConfig pOther = obj as GBitmapConfig;
            if (pOther == null)
                return 1;
            // Returns 1 for any difference, so this gives equality only and no ordering; sorting
            // with it is not meaningful.
            if (pOther.SrcFile.CompareTo(SrcFile) != 0)
                return 1;
            if (pOther.IsDynamic.CompareTo(IsDynamic) != 0)
                return 1;
            if (DynamicSource.CompareTo(pOther.DynamicSource) != 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Creates a copy of this configuration.
        /// </summary>
        /// <returns>The copy.</returns>
        public object Clone()
        {
            GBitmapConfig pClone = new GBitmapConfig();
            pClone.IsDynamic = IsDynamic.Clone() as GPropBool;
            // Only the active source is copied; the other one stays at its new default, so a clone
            // can compare unequal to its original when the inactive source held data.
            if (IsDynamic.Value)
                pClone.DynamicSource = DynamicSource.Clone() as GGenericDynamicImage;
            else
                pClone.SrcFile = SrcFile.Clone() as GBrowser;
            return pClone;
        }

        /// <summary>
        /// Releases the sub properties and their event registrations.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (m_bDisposed)
                return;
            if (disposing)
            {
                // Handlers are removed before each child is disposed and the field set to null, so
                // a disposed child can no longer call back into this object; any property access
                // afterwards finds null.
                if (m_IsDynamic != null)
                {
                    m_IsDynamic.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_IsDynamic.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_IsDynamic.Dispose();
                    m_IsDynamic = null;
                }
                if (m_SrcFile != null)
                {
                    m_SrcFile.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_SrcFile.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_SrcFile.Dispose();
                    m_SrcFile = null;
                }
                if (m_pDynamicSource != null)
                {
                    m_pDynamicSource.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_pDynamicSource.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_pDynamicSource.Dispose();
                    m_pDynamicSource = null;
                }
            }
            // The base is called even when disposing is false; only then is the object marked
            // disposed.
            base.Dispose(disposing);
            m_bDisposed = true;
        }
    }
}
