/*
 * Keeps a static cache of tag document names read from a shared editor, then uses it to open or
 * delete a tag document by file name. The list is loaded on first access and reloaded whenever the
 * time since the stored update timestamp exceeds five minutes. Removal runs under the program's
 * tag document lock.
 */
using ConfigSuite.RuntimeConfiguration;

using System;
using System.Collections.Generic;
using System.Linq;

using TagsEditor.Design;

namespace TagsEditor.Utils
{
    public class TagsUtil
    {
        private static DateTime _lastUpdateTagFilesTime;
        private static TimeSpan _checkRefreshFilesTimeSpan;
        private static IList<string> _lstTagDocuments;
        private static TEditor _editor;

        static TagsUtil()
        {
            _lastUpdateTagFilesTime = new DateTime();
            _editor = new TEditor(false);
            // Refresh interval of five minutes used by TagDocs.
            _checkRefreshFilesTimeSpan = new TimeSpan(0, 5, 0);
        }

        public TagsUtil()
        {
        }

        public static IList<string> TagDocs
        {
            get
            {
                bool change = false;
                if (_lstTagDocuments == null)
                {
                    change = true;
                }
                else
                {
                    if (DateTime.Now - _lastUpdateTagFilesTime > _checkRefreshFilesTimeSpan)
                        change = true;
                }

                if (change)
                {
                    _lstTagDocuments = _editor.GetAllDocuments();
                }

                return _lstTagDocuments;
            }
        }

        public static TDocument GetTagDocument(string TagFile)
        {
            // The name is upper-cased before the lookup, so a match depends on the cached list
            // holding upper-case names; the document itself is created from the name as given.
            if (TagDocs.Contains(TagFile.ToUpper()))
            {
                return _editor.CreateDocument(TagFile) as TDocument;
            }

            return null;
        }

        public static void RemoveTagDocument(string tagFile)
        {
            lock (Program._tagDocLocker)
            {
                TDocument doc = GetTagDocument(tagFile);
                if (doc != null)
                {
                    // Save managers for the path are removed before the file is deleted.
                    Kernel.Tag.TagManager.RemoveManagersToSave(doc.Path);
                    System.IO.File.Delete(doc.Path);
                }
            }
        }
    }
}
