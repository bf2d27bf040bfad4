/*
 * Locates and deletes tag documents through one shared TEditor. TagDocs caches the editor's
 * document list, GetTagDocument opens a document only if its upper-cased name is in that list, and
 * RemoveTagDocument uses that lookup to delete the file under a program-wide lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TagsEditor;

namespace TagsEditor.Utils
{
    public class TagsUtil
    {
        private static DateTime flushTimer = DateTime.MinValue;
        private static TimeSpan tagDocListTimer = new TimeSpan(0, 5, 0);
        private static IList<string> _tagDocs = null;
        private static TEditor editor = new TEditor(false);

        public static IList<string> TagDocs
        {
            get
            {
                // The list is rebuilt when it has never been loaded or when more than five minutes
                // have passed since flushTimer.
                bool rebuildCache = false;
                if (_tagDocs == null)
                {
                    rebuildCache = true;
                }
                else if (DateTime.Now - flushTimer > tagDocListTimer)
                {
                    rebuildCache = true;
                }
                if (rebuildCache)
                {
                    _tagDocs = editor.GetAllDocuments();
                }
                return _tagDocs;
            }
        }

        public static TDocument GetTagDocument(string TagFile)
        { 
            TDocument doc;

            // Contains is case-sensitive, so list entries must be upper-case for a name to be
            // found; a null TagFile throws here.
            if (!TagDocs.Contains(TagFile.ToUpper()))
                return null;

            doc = editor.CreateDocument(TagFile) as TDocument;
            return doc;
        }
        public static void RemoveTagDocument(string tagFile)
        {
            lock (ConfigSuite.RuntimeConfiguration.Program._tagDocLocker)
            {
                TDocument doc = GetTagDocument(tagFile);

                if (doc != null)
                {
                    // The document is dropped from the managers pending save before its file is
                    // deleted.
                    Kernel.Tag.TagManager.RemoveManagersToSave(doc.Path);
                    File.Delete(doc.Path);
                }
            }
        }
    }
}
