/*
 * Re-reads a recipe's backing file into a scratch RichTextBox and runs each non-empty smart item's
 * anchors over it, either to load tag values or, when saving, to write the result back.
 * LoadSaveSmart resolves the path, fills BackupText, calls SetTagIntoAnchor per item and, for a
 * save, hands the text to DoAtomicWrite. IsBackupEnabled and IsBackupValid report the outcome.
 */
using Kernel.Tag; 
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using RecipeEditor.Objects.Properties;
using System.Text;
using System.Threading;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using ConfigSuite.Internationalization;

namespace RecipeEditor
{
    /// <summary>
    ///   Recipe document
    /// </summary>
	public partial class RecipeDocument : Editors.AbstractDocument, IReferencedObject
	{
        /// <summary>
        /// isSave picks the direction passed to SetTagIntoAnchor and whether the file is rewritten;
        /// any exception escaping the steps below ends the call silently, leaving the flags as set
        /// so far.
        /// </summary>
        public void LoadSaveSmart(bool isSave)
        {
            try
            {
                IsBackupEnabled = true;
                IsBackupValid = true;

                BackupText = new RichTextBox();

                BackupText.IsUndoEnabled = false;
                BackupText.UndoLimit = 0;

                string path = RecipePath;

                if (!string.IsNullOrEmpty(path))
                {
                    // A leading @ marks a tag name whose current value string becomes the path; an
                    // unknown tag leaves the name unchanged.
                    if (path.StartsWith("@"))
                    {                                               
                        ITag valueTag = TagManager.GetITag(path);

                        if (valueTag != null)
                            path = valueTag.Value.ValueString;  
                    }
                }

                // Uri resolution drops the base's last segment unless it ends in a separator:
                // Folder C:\Proj\Recipes with a.txt gives C:\Proj\a.txt, while C:\Proj\Recipes\
                // gives C:\Proj\Recipes\a.txt; an absolute path replaces the base.
                if (IsRelativePath)
                {
                    path = new Uri(new Uri(Folder), path).LocalPath;
                }
                else
                {
                    path = new Uri(new Uri(Paths.ProjectPath), path).LocalPath;  //Buscamos la carpeta en el proyecto                   
                }

                if (!File.Exists(path))
                {
                    IsBackupEnabled = false;
                    IsBackupValid = false;
                    return;
                }

                TextRange tr = null;

                try
                {
                    tr = new TextRange(BackupText.Document.ContentStart, BackupText.Document.ContentEnd);

                    using (StreamReader sr = new StreamReader(path, Encoding.Default))
                    {
                        tr.Text = sr.ReadToEnd();
                        sr.Close();
                        sr.Dispose();
                    }
                }
                catch (Exception)
                {
                    RuntimeLogger.Log(
                      LogLevel.MessageSeverity.ERROR,
                      RuntimeSource.Content_Editors,
                      String.Format(StringTable.RecipeView_SaveDocException, path));  

                    // A load carries on after a read failure, but a save stops here so the file is
                    // not rewritten from an unread box.
                    if (isSave)
                    {
                        IsBackupValid = false;
                        BackupText = null;
                        return;
                    }
                }

                foreach (SmartItem si in SmartConfig.SmartItems)
                {
                    if (!si.IsEmpty())
                    {
                        SetTagIntoAnchor(BackupText, si, si.Anchors.ToList(), isSave);
                    }
                }

                if (isSave)
                {
                    // A failed read returns before this point, so tr holds the file's text here.
                    DoAtomicWrite(path, tr.Text, BackupText);
                }

                path = null;

                tr.ClearAllProperties();
                tr = null;

                BackupText = null;
            }
            catch (Exception) { }
        }

        private void DoAtomicWrite(string path, string text, RichTextBox richTextBox)
        {                       
            Mutex documentMutex = null;

            try
            {
                // One named mutex per file path serializes writers across processes; backslashes
                // are swapped because Windows reads a backslash in a kernel object name as a
                // namespace separator.
                documentMutex = new Mutex(true, path.Replace("\\", "/"), out bool createdNew);

                // When the mutex already existed, initial ownership was not granted, so this waits
                // for the current holder.
                if (!createdNew)
                {
                    documentMutex.WaitOne();
                }

                // Encoding.Default matches the read, so the text round-trips in the same encoding.
                File.WriteAllText(path, text, Encoding.Default);
            }
            catch (Exception ex)
            {
                // Every failure marks the backup invalid, but only access denial is logged.
                IsBackupValid = false;

                if (ex is UnauthorizedAccessException)
                {
                    Logger.Log(
                        LogLevel.MessageSeverity.WARNING,
                        new MessageData(
                            StringTable.Warning_NotAuthorizedAcess,
                            this.Name,
                            ex));
                }
            }
            finally
            {
                if (documentMutex != null)
                {
                    documentMutex.ReleaseMutex();
                    documentMutex = null;
                }
            }
        }
    }
}
