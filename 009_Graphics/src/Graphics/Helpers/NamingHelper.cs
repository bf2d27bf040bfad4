/*
 * Gathers names already used in the project so callers can avoid clashes. These are graphic (.gra)
 * and template (.tplt) file names under the project's Graphics and Templates folders, and the
 * screen-tag keys of a single graphic document. The CanUse methods answer false when the proposed
 * name is already taken, and CanUseTagName also rejects a name equal to the document name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Graphics.Helpers
{
    public abstract class NamingHelper
    {
        public static List<string> GetCurrentProjectGraphicsAndTemplatesNames()
        {
            List<string> result = new List<string>();

            // Subfolders are included, and only base names are kept. A graphic and a template with
            // the same name appear once, in first-seen order.
            foreach (string fList in Kernel.Helpers.Paths.GetFiles(Kernel.Helpers.Paths.ProjectPath + "Graphics\\", "*.gra", SearchOption.AllDirectories).ToList())
            {
                // For example, "C:\Proj\Graphics\Sub\Main.gra" becomes "Main".
                string value = Path.GetFileName(fList).Replace(".gra", "");

                if (!result.Contains(value)) result.Add(value);
            }

            foreach (string fList in Kernel.Helpers.Paths.GetFiles(Kernel.Helpers.Paths.ProjectPath + "Templates\\", "*.tplt", SearchOption.AllDirectories).ToList())
            {
                string value = Path.GetFileName(fList).Replace(".tplt", "");

                if (!result.Contains(value)) result.Add(value);
            }

            return result;
        }

        public static List<string> GetCurrentProjectGraphicsAndTemplatesFullPaths()
        {
            List<string> result = new List<string>();

            // Unlike the name list, these are full paths with graphics first, then templates, and
            // no duplicates removed.
            List<string> grafiles = Kernel.Helpers.Paths.GetFiles(Kernel.Helpers.Paths.ProjectPath + "Graphics\\", "*.gra", SearchOption.AllDirectories).ToList();
            List<string> tpltfiles = Kernel.Helpers.Paths.GetFiles(Kernel.Helpers.Paths.ProjectPath + "Templates\\", "*.tplt", SearchOption.AllDirectories).ToList();

            result.AddRange(grafiles);
            result.AddRange(tpltfiles);


            return result;
        }

        public static List<string> GetCurrentProjectScreenTagsNames(string path)
        {
            List<string> result = new List<string>();

            // Both branches open the file as a GDocument in the same way. The document is closed
            // and disposed once its tag keys are copied.
            if (path.EndsWith(".gra"))
            {
                GDocument doc = new GDocument(true).Open(path) as GDocument;

                foreach (string gName in doc.ScreenTags.Dic.Keys)
                {
                    result.Add(gName);
                }
                doc.Close();
                doc.Dispose();
            }
            else
            {
                GDocument doc = new GDocument(true).Open(path) as GDocument;

                foreach (string gName in doc.ScreenTags.Dic.Keys)
                {
                    result.Add(gName);
                }
                doc.Close();
                doc.Dispose();
            }

            return result;
        }

        public static bool CanUseDocumentName(string path, string name)
        {
            // The path is opened on every call. List.Contains compares case-sensitively, so "Tag1"
            // does not block "tag1".
            if (GetCurrentProjectScreenTagsNames(path).Contains(name)) { return false; };
            return true;
        }

        public static bool CanUseDocumentName(GDocument document, string name)
        {
            // Same check against an already open document, which is left open.
            if (GetCurrentProjectScreenTagsNames(document).Contains(name)) { return false; };
            return true;
        }

        public static List<string> GetCurrentProjectScreenTagsNames(GDocument document)
        {
            List<string> result = new List<string>();

            foreach (string gName in document.ScreenTags.Dic.Keys)
            {
                result.Add(gName);
            }

            return result;
        }

        public static bool CanUseTagName(string documentName, string name)
        {
            // The comparison ignores case, so "Pump" is refused in document "PUMP", while any
            // other name is allowed.
            if (documentName.ToLower() == name.ToLower()) { return false; };
            return true;
        }
    }
}
