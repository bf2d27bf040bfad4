/*
 * Produces a display title for an IDocument. It subscribes to the document's PropertyChanged and
 * re-raises a Title change whenever IsDirty or Path changes. Title is rebuilt from FullName on
 * every read. After Dispose drops the document reference, Title reads as an empty string.
 */
using System;
using System.ComponentModel;

namespace Editors
{
    public class DocumentTitle : INotifyPropertyChanged, IDisposable
    {
        private IDocument _doc;
        public DocumentTitle(IDocument doc)
        {
            doc.PropertyChanged += new PropertyChangedEventHandler(DocPropertyChanged);
            _doc = doc;
        }
        private void DocPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property of the document leave the title unchanged, so no
            // notification is sent.
            if (e.PropertyName.Equals("IsDirty") || e.PropertyName.Equals("Path"))
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Title"));
        }
        public string Title
        {
            get
            {
                string title;
                if (_doc != null)
                {
                    title = _doc.FullName;
                    // Keeps only the text after the last backslash, then the text after the last
                    // slash, so either separator yields the bare name; C:\docs\report.txt gives
                    // report.txt.
                    var i = title.LastIndexOf("\\");
                    if (i > 0)
                        title = title.Substring(i + 1, title.Length - i - 1);
                    i = title.LastIndexOf("/");
                    if (i > 0)
                        title = title.Substring(i + 1, title.Length - i - 1);
                }
                else
                    return string.Empty;
                // Names longer than 30 characters are cut to 27 plus "...", so a 40-character name
                // becomes exactly 30.
                if (title.Length >30)
                {
                    title = title.Substring(0, 27) + "...";
                }
                // A trailing asterisk marks unsaved changes, e.g. report.txt*.
                if (_doc.IsDirty)
                    return title + "*";
                return title;
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
            _doc = null;
        }
    }
}
