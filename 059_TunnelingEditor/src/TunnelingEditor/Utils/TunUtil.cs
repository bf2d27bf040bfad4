/*
 * Creates and deletes tunneling documents in Paths.TunnelingPath without an open editor.
 * CreateTunneling wraps the given items in a new TunDocument tied to a fresh TunEditor, numbers
 * them and saves it. RemoveTunneling deletes the document file and the dll file named by a
 * LogicalCompiler built from the same name. Both methods log any exception and return false
 * instead of throwing.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Helpers;
using System;
using System.IO;

namespace TunnelingEditor.Utils
{
    public class TunUtil
    {
        public static bool CreateTunneling(string docName, string enable, TunItem[] items)
        {
            try
            {
                if (string.IsNullOrEmpty(docName)) throw new ArgumentException(StringTable.TunUtil_NameArgException, nameof(docName));
                if (items == null || items.Length == 0) throw new ArgumentException(StringTable.TunUtil_TagsArgException, nameof(items));
                TunEditor editor = new TunEditor();
                var doc = new TunDocument
                {
                    Editor = editor,
                    Path = Path.Combine(Paths.TunnelingPath, docName)
                };
                // The editor's extension is added only when the name does not already end with it.
                if (!docName.EndsWith(editor.Extention)) doc.Path += "." + editor.Extention;
                // Enable is left at the document's own value when the argument is null or empty.
                if (!string.IsNullOrEmpty(enable)) doc.Enable = enable;
                var values = items;
                int row = 0;
                // Items are changed in place: rows become 0, 1, 2 in array order and error flags
                // are cleared.
                foreach (TunItem item in values)
                {
                    item.ItemRow = row;
                    item.HasError = false;
                    doc.InternalItems.Add(item);
                    row++;
                }
                doc.SaveAs(docName);
                doc = null;
                return true;
            }
            catch (Exception ex)
            {
                // The argument checks throw into this handler, so an empty name or empty item
                // array is logged and yields false.
                RuntimeLogger.Log(MessageSeverity.ERR, Kernel.Messages.RuntimeSource.EditorCode, ex);
                return false;
            }
        }

        public static bool RemoveTunneling(string docName)
        {
            try
            {
                if (string.IsNullOrEmpty(docName)) throw new ArgumentException("Tunneling document name must be set", nameof(docName));
                TunEditor editor = new TunEditor();
                var docPath = Path.Combine(Paths.TunnelingPath, docName);
                if (!docName.EndsWith(editor.Extention)) docPath += "." + editor.Extention;
                if (File.Exists(docPath)) File.Delete(docPath);

                // DllFilename is taken from a compiler named after docName, and the dll is looked
                // up in the same folder.
                var compiler = new Kernel.Logic.LogicalCompiler { Name = docName };
                // remove dll
                docPath = Path.Combine(Paths.TunnelingPath, compiler.DllFilename);
                if (File.Exists(docPath)) File.Delete(docPath);

                return true;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.ERR, Kernel.Messages.RuntimeSource.EditorCode, ex);
                return false;
            }
        }
    }
}
