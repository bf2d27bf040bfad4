/*
 * Holds the view state for an images document. It has two mode flags, and each flag's setter
 * drives the same pair of Visibility properties, so one of the thumbnail or windows panels is
 * shown and the other hidden. Every property setter reports its change through SetChanged. The
 * document never reports itself dirty, and disposal is guarded so the base cleanup runs once.
 */
using Editors;
using System;
using System.Windows;
namespace ImagesEditor
{
    public class ImagesDocument : AbstractDocument
    {
        private bool isThumbnail;
        private bool isWindows = true;
        private Visibility visibilityThumbnail = Visibility.Hidden;
        /// <summary>
        /// Left at its default, Visibility.Visible, so the windows panel starts shown, matching
        /// isWindows starting true.
        /// </summary>
        private Visibility visibilityWindows;
        private bool disposed;
        public bool IsThumbnail
        {
            get { return isThumbnail; }
            // True shows thumbnails and hides windows, and false does the reverse. The isWindows
            // flag itself is not changed here; only the shared visibilities are.
            set
            {
                isThumbnail = value;
                if (isThumbnail)
                {
                    this.VisibilityThumbnail = Visibility.Visible;
                    this.VisibilityWindows = Visibility.Hidden;
                }
                else
                {
                    this.VisibilityThumbnail = Visibility.Hidden;
                    this.VisibilityWindows = Visibility.Visible;
                }
                SetChanged("IsThumbnail");
            }
        }
        public bool IsWindows
        {
            get { return isWindows; }
            // Mirror of IsThumbnail: true shows windows and hides thumbnails.
            set
            {
                isWindows = value;
                if (isWindows)
                {
                    VisibilityThumbnail = Visibility.Hidden;
                    VisibilityWindows = Visibility.Visible;
                }
                else
                {
                    VisibilityThumbnail = Visibility.Visible;
                    VisibilityWindows = Visibility.Hidden;
                }
                SetChanged("IsWindows");
            }
        }
        public Visibility VisibilityThumbnail
        {
            get
            {
                return visibilityThumbnail;
            }
            set
            {
                visibilityThumbnail = value;
                SetChanged("VisibilityThumbnail");
            }
        }
        public Visibility VisibilityWindows
        {
            get
            {
                return visibilityWindows;
            }
            set
            {
                visibilityWindows = value;
                SetChanged("VisibilityWindows");
            }
        }
        public override Boolean IsDirty
        {
            get
            {
                return false;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early, so base.Dispose runs at most once.
            if (disposed)
                return;
            base.Dispose(disposing);
            disposed = true;
        }
        public override void Save()
        {
        }
        public override void SaveAs()
        {
        }
    }
}
