/*
 * Holds a serializable group entry with a communication URI string and a tag path, and a generic
 * routine that saves the document to a file. Both GroupItem fields are data members, so they
 * round-trip through DataContractSerializer. Save serializes the document into memory, then writes
 * the bytes either unchanged or re-encoded as text, and clears the modified state. Save failures
 * are reported through a UI notification instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;

namespace Editors {
    [KnownType(typeof(GroupItem))]
    public abstract partial class AbstractDocument : IDocument {
        [DataContract(Namespace = "Editors", Name = "GroupItem")]
        private partial class GroupItem : IGroupItem {
            [DataMember(Name = "Uri")]
            string _uri;

            public ICommURI CommUri {
                // Each read builds a new CommURI from the stored string; the setter keeps only
                // value.Uri.
                get { return new CommURI(this._uri); }
                set { this._uri = value.Uri; }
            }

            [DataMember(Name = "TagName")]
            string _tagName = "";

            public string TagName {
                get {
                    return this._tagName;
                }
                set {
                    this._tagName = value;
                }
            }

            /// <summary>
            /// tag
            /// </summary>
            public ITag? Tag {
                get {
                    // Resolved on every read rather than cached, so it may return null if the path
                    // no longer resolves.
                    return TagManager.GetFromFullPath(TagName, false);
                }
            }

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            bool _disposed = false;
            /// <summary>
            /// A repeated call returns early; fields are cleared only when disposing is true.
            /// </summary>
            protected virtual void Dispose(Boolean disposing) {
                if (this._disposed)
                    return;
                if (disposing) {
                    this._uri = null;
                    _tagName = null;
                }
                this._disposed = true;
            }
        }

        /// <summary>
        /// save a document
        /// </summary>
        /// <param name="file">file</param>
        protected void Save<T, TD>(FileInfo file)
            where TD : AbstractDocument, new() {
            // A null file does nothing, and the modified state is left as it was.
            if (file != null) {
                try {
                    // The contract comes from TD, so this instance must be serializable as TD.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(TD));

                    Encoding encoding = Encoding.Unicode;
                    MemoryStream ms = new MemoryStream();
                    serializer.WriteObject(ms, this);

                    byte[] bytes;
                    // GetBuffer can be longer than the data written, which is why the scan is
                    // bounded by ms.Length.
                    bytes = ms.GetBuffer();
                    bool is_text = false;
                    int lbyt;
                    // Stops at the first byte that is 0 or 1; only a 1 found first selects the
                    // verbatim write.
                    for (lbyt = 0; lbyt < ms.Length; lbyt++) {
                        if (bytes[lbyt] == 0) {
                            break;
                        }
                        if (bytes[lbyt] == 1) {
                            is_text = true;
                            break;
                        }
                    }
                    if (is_text) {
                        System.IO.File.WriteAllBytes(file.FullName, ms.ToArray());
                    }
                    else {
                        string content;
                        // The serialized bytes are decoded as UTF-8 and rewritten as UTF-16 text.
                        content = Encoding.UTF8.GetString(ms.ToArray());
                        System.IO.File.WriteAllText(file.FullName, content, encoding);
                    }
                    ms.Close();
                    // Reached only when serialization and the write succeed.
                    this.ResetModifiedState();
                }
                catch (Exception ex) {
                    // The exception is swallowed; when Application.Current is null, nothing is
                    // shown.
                    Application.Current?.Dispatcher.BeginInvoke(() => {
                        WPFHelpers.MockHelper.Mock.notification.Show(Application.Current.MainWindow, String.Format(StringTable.AbstractDocument_Save_Exception_Alert, ex.ToString()));
                    });
                }
            }
        }
    }
}
