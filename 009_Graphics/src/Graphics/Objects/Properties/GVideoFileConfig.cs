/*
 * Holds one GVideoBrowser in mGrid, serialized under the contract name "SrcFile", and passes
 * validation, error state, value copying, comparison and cloning on to it. SetNotificationChange
 * connects the change events of the browser and of its SourceFile to ProcessPropertyChanging and
 * ProcessPropertyChanged. Those handlers report every such change as a change of "SrcFile" through
 * the base container. No handlers are attached while LogicalCompiler.ValidatingApplication is set.
 * Dispose detaches the browser's handlers and disposes it once.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using Kernel.Logic;
using Kernel.Messages;
using Editors;
using Kernel.Helpers;
using ConfigSuite.RuntimeConfiguration;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GVideoFileConfig", Namespace = "Graphics.Objects.ChartObjects")]
    public class GVideoFileConfig : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// The field name differs from its DataMember name; keep "SrcFile" so existing serialized
        /// data still maps onto this field.
        /// </summary>
        [DataMember(Name = "SrcFile")]
        private GVideoBrowser mGrid;

        /// <summary>
        /// Starts true and is changed only through IsCommonPropertyEqual, which raises a
        /// notification on an actual change.
        /// </summary>
        private bool bIsCommonPropertyEqual = true;
        private bool disposed_Value;


        public GVideoFileConfig()
            : base()
        {
            // Gives SrcFile a value after construction; SetValue, CompareTo and Clone dereference
            // SrcFile directly and depend on this.
            mGrid = new GVideoBrowser();
        }

        /// <summary>
        /// Attaches to the browser assigned at call time, and the SrcFile setter does not attach,
        /// so call this again after replacing the browser. It returns true whether or not anything
        /// was attached.
        /// </summary>
        public bool SetNotificationChange()
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (mGrid != null)
                {
                    mGrid.RegisterOnPropertyChanged(ProcessPropertyChanged);

                    if (mGrid.SourceFile != null)
                        mGrid.SourceFile.RegisterOnPropertyChanged(ProcessPropertyChanged);

                    // Changing handlers are added only outside runtime and only when IsSubscribed
                    // is false, while changed handlers are added whenever validation is not
                    // running.
                    if (!IsSubscribed && !Program.IsRuntime)
                    {
                        mGrid.RegisterOnPropertyChanging(ProcessPropertyChanging);

                        if (mGrid.SourceFile != null)
                            mGrid.SourceFile.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                }
            }

            return true;
        }

        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // The browser and its source file both map to "SrcFile", so listeners see one property
            // whichever inner object changed. mGrid.SourceFile is read only when obj is not mGrid.
            if (obj == mGrid)
            {
                SetChanging("SrcFile");
            }
            else if (obj == mGrid.SourceFile)
            {
                SetChanging("SrcFile");
            }
        }

        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == mGrid)
            {
                SetChanged("SrcFile");
            }
            else if (obj == mGrid.SourceFile)
            {
                SetChanged("SrcFile");
            }
        }




        public override bool InUndoRedo
        {
            get
            {
                return m_bInUndoRedo;
            }
            set
            {
                m_bInUndoRedo = value;
            }
        }

        public GVideoBrowser SrcFile
        {
            get
            {
                return mGrid;
            }
            set
            {
                // The check compares references, so assigning the same instance raises no
                // notification.
                if (mGrid == value)
                    return;

                mGrid = value;

                SetChanged("SrcFile");
            }
        }


        #region IGraphicProperty Members

        public Visibility DynamicVisibility => Visibility.Collapsed;

        [Browsable(false)]
        public bool HasError => mGrid != null && mGrid.HasError;

        public bool Validate(string text, ref System.Collections.Generic.List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return mGrid == null || mGrid.Validate(text, ref errors, propertyName, objectName, fileName, filePath);
        }


        public void SetValue(object newValue, string propertyName)
        {
            GVideoFileConfig newLocalConfig = newValue as GVideoFileConfig;

            if (newLocalConfig == null)
            {
                return;
            }

            // A null, "SrcFile" or empty name all pass the other browser to SrcFile.SetValue with
            // that same name. Any other name, or a value that is not a GVideoFileConfig, leaves
            // this object unchanged.
            if (propertyName == null)
            {
                SrcFile.SetValue(newLocalConfig.SrcFile, propertyName);
                return;
            }

            if (propertyName == "SrcFile")
            {
                SrcFile.SetValue(newLocalConfig.SrcFile, propertyName);
                return;
            }

            if (propertyName.Length == 0)
            {
                SrcFile.SetValue(newLocalConfig.SrcFile, propertyName);
                return;
            }
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return bIsCommonPropertyEqual;
            }
            set
            {
                if (bIsCommonPropertyEqual == value)
                    return;

                bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        #endregion

        #region ICommonProperty Members

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Returns only 0 or 1, so it serves as an equality test and not as an ordering. It returns
        /// 1 for a non-config argument or when the other browser's CompareTo against this browser
        /// is nonzero.
        /// </summary>
        public int CompareTo(object obj)
        {

            GVideoFileConfig newValue = obj as GVideoFileConfig;

            if (newValue == null)
            {
                return 1;
            }

            if (newValue.SrcFile.CompareTo(SrcFile) != 0)
                return 1;

            return 0;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            GVideoFileConfig newConfig = new GVideoFileConfig();
            // The new config already holds a fresh browser from its constructor. The setter
            // replaces it with a clone of this one and raises SetChanged on the copy. No event
            // handlers are attached to the copy.
            newConfig.SrcFile = SrcFile.Clone() as GVideoBrowser;
            
            return newConfig;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed_Value)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if (mGrid != null)
                    {
                        mGrid.UnregisterOnPropertyChanged(ProcessPropertyChanged);

                        mGrid.UnregisterOnPropertyChanging(ProcessPropertyChanging);


                        mGrid.Dispose();
                        mGrid = null;
                    }
                }

                // Call base class implementation.
                base.Dispose(disposing);

                // Set after the base call, so any later Dispose call does nothing.
                disposed_Value = true;
            }
        }
    }
}
