using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using WPFHelpers.Controls;

namespace Graphics
{
    /// <summary>
    /// Defines a browser object.
    /// </summary>
    [DataContract(Name = "GBrowser", Namespace = "Graphics")]
    public class GBrowser : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// SourceFile property.
        /// </summary>

        [DataMember(Name = "SourceFile", Order = 1)]
        public string SourceFile
        {
            get
            {
                // A null field reads as an empty string, so callers can compare and call members
                // on SourceFile without a null check.
                if (m_strSourceFile != null)
                {
                    return m_strSourceFile;
                }
                return "";
            }

            set
            {
                // Assigning the same value raises no change notification at all.
                if (m_strSourceFile != value)
                {
                    // During undo or redo the changing notification is skipped, while the changed
                    // notification below is still raised.
                    if (!InUndoRedo)
                    {
                        SetChanging("SourceFile");
                    }

                    m_strSourceFile = value;
                    SetChanged("SourceFile");
                }
            }
        }

        /// <summary>
        /// SrcEnabled property.
        /// </summary>

        [DataMember(Name = "SrcEnabled")]
        public bool SrcEnabled
        {
            get
            {
                return m_bSrcEnabled;
            }

            set
            {
                if (m_bSrcEnabled != value)
                {
                    m_bSrcEnabled = value;
                    SetChanged("SrcEnabled");
                }
            }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public string Path
        {
            get
            {
                // An empty SourceFile means no image was picked; a packed transparent image stands
                // in so the drawing still has a path to load.
                if (SourceFile == "")
                {
                    return Res.GetBmpPackedImageUri("/Icons/TransparentImage.png", "Graphics").LocalPath;
                }

                // SourceFile holds a path relative to the images folder; with ImagesPath "C:\Img\"
                // and SourceFile "pumps\valve.png" this gives "C:\Img\pumps\valve.png".
                return string.Concat(Paths.ImagesPath, SourceFile);
            }
        }

        /// <summary>
        /// Runs the property browser configuration utility.
        /// </summary>
        /// <param name="sender">Null if this method was called by the teBrowserSrcEnabledStrip.</param>
        /// <param name="e"></param>
        public override void Config(Object sender, RoutedEventArgs e)
        {
            ImagesBrowser pb = new(SourceFile, true);
            pb.Owner = Application.Current.MainWindow;
            pb.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? returnFromDialog;

            // A null sender clears the image without opening the browser; any other sender shows
            // the dialog.
            if (sender != null)
            {
                returnFromDialog = pb.ShowDialog();

                // The dialog result is only read for true; a closed or cancelled dialog leaves
                // SourceFile unchanged.
                if (returnFromDialog.Value == true)
                {
                    // An empty pick or the file already set is ignored, so no change is recorded
                    // for it.
                    if ((string.IsNullOrEmpty(pb.FilePath) == false)
                        && (SourceFile.CompareTo(pb.FilePath) != 0))
                    {
                        // Changed is raised around the assignment and SetValue and lowered
                        // afterwards, so the update is reported as a user change.
                        Changed = true;
                        SourceFile = pb.FilePath;
                        SetValue(this, pb.FilePath);
                        Changed = false;
                    }
                }
            }
            else
            {
                Changed = true; // Call SetChanged() if called by teBrowserSrcEnabledStrip
                // Drawing initialization treats an empty SourceFile as no image.
                SourceFile = ""; // Check SourceFile for empty in drawing initialization.
                SetValue(this, SourceFile);
                Changed = false;
            }
        }

        #region interface

        /// <summary>
        /// Returns a copy of the object.
        /// </summary>
        public object Clone()
        {
            GBrowser ln = new GBrowser();
            // Only SourceFile is copied; SrcEnabled and IsCommonPropertyEqual take the constructor
            // values in the copy.
            ln.SourceFile = SourceFile.Clone() as string;

            return ln;
        }

        /// <summary>
        /// Compares two instances of the same object and determines whether they are the "same".
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Returns 0 only for another GBrowser with the same SourceFile by ordinal equality;
            // anything else, including null, gives 1, so this is an equality test rather than an
            // ordering.
            if (obj != null)
            {
                GBrowser gl = obj as GBrowser;

                if (gl != null)
                {
                    if ((gl != null) && gl.SourceFile.Equals(SourceFile))
                    {
                        return 0;
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Performs an individual property transfer given its property name and value.
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="propertyName"></param>
        public void SetValue(object newValue, string propertyName)
        {
            GBrowser gbrowser;

            if (newValue != null)
            {
                // Values of any type other than GBrowser are ignored, and propertyName is not
                // used.
                gbrowser = newValue as GBrowser;

                if (gbrowser != null)
                {
                    SourceFile = gbrowser.SourceFile;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the values are equal by comparing all properties.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;
            }
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Clones the validation events for validating text.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// True if the property has an error, otherwise false.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Validates a text with the validation rules.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="errors"></param>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        #endregion interface

        #region IDisposable

        /// <summary>
        /// Disposes the object. Release all resources (except memory) inside it here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call skips the cleanup and the base call.
            if (!m_bIsDisposed)
            {
                if (disposing)
                {
                    // Nulling the field keeps SourceFile readable after disposal, since the getter
                    // then returns an empty string.
                    m_strSourceFile = null;
                }

                // Mark the object as disposed for the base object.
                base.Dispose(disposing);
            }

            // Mark this object as disposed.
            m_bIsDisposed = true;
        }

        #endregion IDispose

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public GBrowser()
        {
            // Starts empty so the no-image branch of Path applies until a file is chosen.
            m_strSourceFile = "";
            m_bIsCommonPropertyEqual = true;
        }

        /// <summary>
        /// Data member defines.
        /// </summary>

        private string m_strSourceFile;
        private bool m_bSrcEnabled;
        private bool m_bIsCommonPropertyEqual;
        private bool m_bIsDisposed;
    }

}
