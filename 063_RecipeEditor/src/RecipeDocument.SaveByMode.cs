/*
 * Saves a recipe document's tag values to a file chosen by path. SaveRecipe resolves the target
 * path, which may be given as an '@' tag reference holding the real path, and makes it absolute
 * against the document folder or the project path. It then gathers every item's tag into a Recipe
 * and hands it to the writer for the current SaveMode. _saveResult is set true at the start and
 * cleared by any failure in either method, so callers can read it after the call. Save_Text forces
 * the .rpf extension, creates a missing folder and overwrites any existing file.
 */
using Editors;
using Kernel.Messages;
using Kernel.Tag;
using Kernel;
using Microsoft.Win32;
using ConfigSuite.Internationalization;
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System.Windows.Controls;
using ConfigSuite;

namespace RecipeEditor
{
    public partial class RecipeDocument : AbstractDocument, Kernel.Tag.IReferencedObject
    {       
        public void SaveRecipe(string sPath)
        {
            // A path starting with '@' names a tag whose value string becomes the path; if no such
            // tag is found, the '@' text stays as the path.
            if (!string.IsNullOrEmpty(sPath) && sPath.StartsWith('@'.ToString()))
            {
                ITag i = TagManager.GetITag(sPath);

                if (i != null)
                {
                    sPath = i.Value.ValueString;
                }
            }

            _saveResult = true;

            // When sPath is already absolute, the Uri combination returns it unchanged and the
            // base is ignored.
            if (IsRelativePath)                                          
                sPath = new Uri(new Uri(Folder), sPath).LocalPath;
            else
                sPath = new Uri(new Uri(Paths.ProjectPath), sPath).LocalPath;

            StringBuilder tagList = new StringBuilder();

            foreach (RcpItem item in RecipeItems)
            {
                if (!string.IsNullOrEmpty(item.TagName))
                {
                    // Items with tag names A and B give "@A+@B+"; items without a tag name are
                    // left out of the list.
                    tagList.Append(string.Format("{0}{1}+", '@', item.TagName));
                }
            }

            GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator(tagList.ToString(), null);
            Recipe r = new Recipe();

            // A failed tag lookup is logged and clears _saveResult, but the loop goes on, so the
            // recipe is still saved with the tags that were found.
            while (tagEnumerator.MoveNext())
            {
                try
                {
                    ITypeString tag = tagEnumerator.FindTag(tagEnumerator.Current);
                    r.AddItems(tag);
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RECIPE_EDITOR, StringTable.RecipeDocument_ErrorFileNotFound, ex);
                    _saveResult = false;
                }
            }

            tagEnumerator.Dispose();

            // Modes other than File and XML write nothing and leave the flag as it is.
            RecipeSaveMode saveMode = SaveMode;
            switch (saveMode)
            {
                case RecipeSaveMode.File:
                    Save_Text(sPath, r);
                    break;

                case RecipeSaveMode.XML:
                    // XML mode passes the built recipe to the two-argument SaveRecipe overload.
                    SaveRecipe(sPath, r);
                    break;
            }
        }

        private void Save_Text(string path, Recipe recipe)
        {
            // Create file and file stream (overrides preexisting)

            StreamWriter writer  = null;

            string fileName,    // Cleaned up file named used for error handling.
                   p,    // Success message,
                   z;    // Error Message

            FileStream stream = null;

            try
            {
                // An empty path fails the save without logging anything.
                if (string.IsNullOrEmpty(path))
                {
                    _saveResult = false;
                    return;
                }

                // The tag is looked up by full path without its leading '@'; if the lookup yields
                // null, the exception is caught and logged below.
                if (path.StartsWith('@'.ToString()))
                    path = TagManager.GetFromFullPath(path.Substring(1), false).Value.Value.ToString();

                fileName = path.Replace("/", "\\");

                #region Clean up file name
                if (fileName.Contains("\\"))
                {
                    // Only the part after the last separator is checked for an extension, so a dot
                    // in a folder name does not count; "C:\data.v1\mix" keeps "\mix".
                    fileName = fileName.Substring(fileName.LastIndexOf("\\"));
                }
                if (fileName.Contains('.'))
                {
                    if (!fileName.EndsWith(".rpf", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // "C:\data\mix.txt" becomes "C:\data\mix.rpf", "mix.RPF" is kept because
                        // the comparison ignores case, and "C:\data\mix" gets ".rpf" appended.
                        path = path.Substring(0, path.LastIndexOf('.')) + ".rpf";  // Forces the ".rpf" extension
                    }
                }
                else
                    path += ".rpf";
                #endregion
                
                string folder;

                #region Create/Overwrite file handling. 
                folder = System.IO.Path.GetDirectoryName(path);
                
                if (!System.IO.Directory.Exists(folder))
                {
                    // Only IOException gets the directory-specific message here; other failures,
                    // such as missing access rights, reach the outer catch.
                    try
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                    catch (System.IO.IOException)
                    {
                        z = string.Format(StringTable.Recipe_Save_Error_Directory, folder, this.Name);

                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RECIPE_EDITOR, z);
                        _saveResult = false;
                        return;
                    }
                }

                // FileMode.Create truncates an existing file, so a failure partway through leaves
                // it partly written.
                stream = new FileStream(path, FileMode.Create);

                writer = new StreamWriter(stream);
                #endregion

                foreach (RecipeItem current in recipe.Items)
                {
                    // Writes one line per item, in the order of recipe.Items, using the text from
                    // WriteToFile.
                    writer.WriteLine(current.WriteToFile());
                }

                p = string.Format(StringTable.SVRecipe_SuccessfulSave, path);

                RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.RECIPE_EDITOR, p);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RECIPE_EDITOR, string.Format(StringTable.RecipeDocument_ErrorProcessingDocument, this.Name), ex);
                _saveResult = false;
            }
            finally
            {
                // The writer is closed before the stream so its buffered text is flushed into the
                // file.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                }
            }
        }
            
    }
}
