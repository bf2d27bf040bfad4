using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;

namespace Graphics
{
    /// <summary>
    /// The source of a video player (GVideoFileConfig.SrcFile): declared nowhere in the first commit,
    /// written from its callers. Its SourceFile is an expression: a video file's path, a stream or
    /// camera link (http, https, rtsp) or a YouTube link, or an expression over tags giving one; the
    /// player reads SourceFile.Expression when it loads the media. Config picks a video file, or, without
    /// a sender, clears the source (the property grid's two buttons).
    /// </summary>
    [DataContract(Name = "GVideoBrowser", Namespace = "Graphics")]
    public class GVideoBrowser : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        public const string VideoFilter = "Videos|*.mp4;*.m4v;*.avi;*.mkv;*.webm;*.mov;*.wmv;*.mpg;*.mpeg;*.ts|*.*|*.*";

        [DataMember(Name = "SourceFile", Order = 1)]
        private GExpr sourceFile;

        private bool isCommonPropertyEqual = true;

        public GVideoBrowser()
        {
            sourceFile = NewSource();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (sourceFile == null)
                sourceFile = NewSource();
        }

        private static GExpr NewSource()
        {
            GExpr source = new GExpr();
            source.PropertyName = "SourceFile";
            return source;
        }

        public GExpr SourceFile
        {
            get { return sourceFile; }
            set
            {
                if (sourceFile == value)
                    return;
                if (!InUndoRedo)
                    SetChanging("SourceFile");
                sourceFile = value;
                SetChanged("SourceFile");
            }
        }

        /// <summary>
        /// Picks a video file for the source; with no sender the source is cleared.
        /// </summary>
        public override void Config(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                Changed = true;
                sourceFile.Expression = string.Empty;
                Changed = false;
                return;
            }

            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = VideoFilter, CheckFileExists = true };
            if (!string.IsNullOrEmpty(Paths.VideosPath))
                dialog.InitialDirectory = Paths.VideosPath;
            if (dialog.ShowDialog() != true || string.IsNullOrEmpty(dialog.FileName))
                return;
            if (string.Equals(sourceFile.Expression, dialog.FileName, StringComparison.Ordinal))
                return;

            Changed = true;
            sourceFile.Expression = dialog.FileName;
            Changed = false;
        }

        public object Clone()
        {
            GVideoBrowser clone = new GVideoBrowser();
            clone.sourceFile = sourceFile?.Clone() as GExpr ?? NewSource();
            return clone;
        }

        /// <summary>
        /// 0 when both give the same source, else 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            GVideoBrowser other = obj as GVideoBrowser;
            if (other == null)
                return 1;
            return string.Equals(other.sourceFile?.Expression, sourceFile?.Expression, StringComparison.Ordinal) ? 0 : 1;
        }

        public void SetValue(object newValue, string propertyName)
        {
            GVideoBrowser other = newValue as GVideoBrowser;
            if (other == null || other.sourceFile == null)
                return;
            sourceFile.Expression = other.sourceFile.Expression;
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual == value)
                    return;
                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError
        {
            get { return sourceFile != null && sourceFile.HasError; }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return sourceFile == null || sourceFile.Validate(text, ref errors, propertyName, objectName, fileName, filePath);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && sourceFile != null)
            {
                sourceFile.Dispose();
                sourceFile = null;
            }
            base.Dispose(disposing);
        }
    }
}
