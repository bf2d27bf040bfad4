/*
 * Holds an image file name for a graphic element, relative to the images folder, and reports edits
 * through the base class's SetChanging and SetChanged calls. Path turns that name into a full file
 * path, and falls back to a packed transparent image when the name is empty. Config lets the user
 * pick a new file in an ImagesBrowser dialog, or clears the name when called with a null sender.
 * Clone, CompareTo and SetValue all work on SourceFile alone.
 */
namespace Graphics
{

    [System.Runtime.Serialization.DataContractAttribute(Name = "GBrowser", Namespace = "Graphics")]
    public class GBrowser : Editors.AbstractPropertyContainer, System.ICloneable, System.IComparable, Objects.Properties.IGraphicProperty, Kernel.Helpers.ICommonProperty
    {
        private string sourceFile;

        private bool srcEnabled;

        private bool isCommonPropertyEqual;

        private bool disposed;

        public GBrowser()
        {
            this.sourceFile = string.Empty;
            this.isCommonPropertyEqual = true;
        }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "SourceFile", Order = 1)]
        public string SourceFile
        {
            get
            {
                // The getter never returns null. After Dispose sets the field to null, it still
                // returns an empty string.
                if (this.sourceFile != null)
                {
                    return this.sourceFile;
                }

                return string.Empty;
            }

            set
            {
                // The string != operator compares by ordinal value, so assigning an equal name
                // raises no change calls.
                if (!(this.sourceFile != value))
                {
                    return;
                }

                // During undo or redo, only SetChanged is called. Outside of that, SetChanging
                // runs before the field is assigned and SetChanged runs after it.
                if (this.InUndoRedo)
                {
                    this.sourceFile = value;
                    this.SetChanged("SourceFile");
                    return;
                }

                this.SetChanging("SourceFile");
                this.sourceFile = value;
                this.SetChanged("SourceFile");
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "SrcEnabled")]
        public bool SrcEnabled
        {
            get
            {
                return this.srcEnabled;
            }

            set
            {
                // Unlike SourceFile, this setter calls only SetChanged and never SetChanging.
                if (this.srcEnabled == value)
                {
                    return;
                }

                this.srcEnabled = value;
                this.SetChanged("SrcEnabled");
            }
        }

        /// <summary>
        /// Retorna el path completo
        /// </summary>
        public string Path
        {
            get
            {
                // SourceFile maps null to an empty string, so both a null and an empty name take
                // this fallback.
                if (this.SourceFile == string.Empty)
                {
                    return WPFHelpers.Res.GetBmpPackedImageUri(
                        "/Icons/TransparentImage.png",
                        "Graphics").LocalPath;
                }

                // Plain concatenation with no separator inserted. For example, ImagesPath +
                // "logo.png" is only a valid path if ImagesPath already ends with a separator.
                return Kernel.Helpers.Paths.ImagesPath + this.SourceFile;
            }
        }

        public override void Config(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog is built before the sender check, but it is shown only when sender is
            // non-null.
            var browser = new WPFHelpers.Controls.ImagesBrowser(this.SourceFile, true);
            browser.Owner = System.Windows.Application.Current.MainWindow;
            browser.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // A null sender clears the file name without showing the dialog. Changed is set true
            // around the update and reset to false afterwards.
            if (sender == null)
            {
                this.Changed = true;
                this.SourceFile = string.Empty;
                this.SetValue(this, this.SourceFile);
                this.Changed = false;
                return;
            }

            System.Nullable<bool> result = browser.ShowDialog();
            // Cancelling or closing the dialog leaves SourceFile unchanged, and so do an empty
            // selection and the same file.
            if (!result.Value)
            {
                return;
            }

            if (string.IsNullOrEmpty(browser.FilePath))
            {
                return;
            }

            // String.CompareTo uses culture-sensitive comparison, unlike the ordinal check in the
            // setter.
            if (this.SourceFile.CompareTo(browser.FilePath) == 0)
            {
                return;
            }

            this.Changed = true;
            this.SourceFile = browser.FilePath;
            this.SetValue(this, browser.FilePath);
            this.Changed = false;
        }

        public object Clone()
        {
            var obj = new GBrowser();
            // Only SourceFile is copied. SrcEnabled falls back to false and IsCommonPropertyEqual
            // falls back to true on the copy.
            obj.SourceFile = this.SourceFile.Clone() as string;
            return obj;
        }

        /// <summary>
        /// Works as an equality test, not an ordering. It returns 0 only for another GBrowser with
        /// an ordinally equal SourceFile, and returns 1 in every other case, including null. It
        /// never returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as GBrowser;
            if (other == null)
            {
                return 1;
            }

            if (!other.SourceFile.Equals(this.SourceFile))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// propertyName is ignored. A newValue that is not a GBrowser leaves this object untouched.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var other = newValue as GBrowser;
            if (other == null)
            {
                return;
            }

            this.SourceFile = other.SourceFile;
        }

        [System.ComponentModel.BrowsableAttribute(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return this.isCommonPropertyEqual;
            }

            set
            {
                if (this.isCommonPropertyEqual == value)
                {
                    return;
                }

                this.isCommonPropertyEqual = value;
                this.SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// CloneValidationEvents - Clone events for validate
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [System.ComponentModel.BrowsableAttribute(false)]
        public bool HasError
        {
            // Always false. Validate below always returns true and adds nothing to errors.
            get
            {
                return false;
            }
        }

        public bool Validate(
            string text,
            ref System.Collections.Generic.List<Kernel.Messages.MessageData> errors,
            string propertyName = "",
            string objectName = "",
            string fileName = "",
            string filePath = "")
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early, so base.Dispose runs only once per instance.
            if (this.disposed)
            {
                return;
            }

            // The name is cleared only on an explicit Dispose, not during finalization.
            if (disposing)
            {
                this.sourceFile = null;
            }

            base.Dispose(disposing);
            this.disposed = true;
        }
    }
}
