/*
 * Saves a document by serializing it with DataContractSerializer to its file, guarded by a ".bak"
 * copy taken first and either restored or removed at the end. Save keeps the backup, makes sure
 * the target folder exists, may fill in the engineering password, then writes the file and raises
 * the saved notification; a document without a file goes to SaveAs instead. The cleanup also
 * checks "flb" documents against the file names in the service folder and treats a name clash like
 * a failed write.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Windows;
using WPFHelpers.MockHelper;
using System.Windows.Threading;
using WPFHelpers.Utils;


namespace Editors
{
    public abstract partial class AbstractDocument : IDocument
    {
        #region Virtual methods

        /// <summary>
        /// Base version returns an empty list, so the name-clash check in Save finds nothing unless
        /// a derived document supplies its function names.
        /// </summary>
        public virtual List<string> GetUserFunctionName()
        {
            return new List<string>();
        }

        public virtual void Save()
        {
           FileStream stream = null;
           XmlDictionaryWriter writer = null;
           bool writing = false;
           // For example, "C:\proj\main.flb" is backed up as "C:\proj\main.flb.bak"; this copy is
           // what the finally block restores or deletes.
           string backUpFilePath = string.Format("{0}.bak", _filePath);
           if (File.Exists(_filePath))
           {
              // File.Copy does not overwrite, so an old backup has to be removed before the new
              // copy is taken.
              if (File.Exists(backUpFilePath))
              {
                 File.Delete(backUpFilePath);
              }

              File.Copy(_filePath, backUpFilePath);
           }

           if (!Directory.Exists(System.IO.Path.GetDirectoryName(Path)))
           {
              try
              {
                 Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
              }
              catch
              {
                 // This return comes before the try block, so none of the cleanup runs and a
                 // backup just taken stays on disk.
                 return;
              }
           }

           if (string.IsNullOrEmpty(EngineeringPassword))
           {
              // The project's engineering password is adopted only when no hash is stored or the
              // stored hash passes ValidateEPHC(null); UpdateEPHC then refreshes the hash.
              if (string.IsNullOrEmpty(EPHC) || ValidateEPHC(null))
              {
                 EngineeringPassword = ProjectSettingsHandler.EngineeringAccessPassword;
                 UpdateEPHC();
              }
           }

           try
           {
              if (_filePath != null)
              {

                 if (_hasFile)
                 {
                    string path;
                    // A rooted path containing no dot is taken as a folder in itself; anything
                    // else is reduced to its parent folder, and Editor.Path is used when that
                    // comes out empty.
                    if (System.IO.Path.IsPathRooted(Path) && !Path.Contains("."))
                    {
                       path = Path;
                    }
                    else
                    {
                       path = System.IO.Path.GetDirectoryName(Path);
                    }
                    if (string.IsNullOrEmpty(path))
                    {
                       path = Editor.Path;
                    }
                    if (!Directory.Exists(path))
                    {
                       Directory.CreateDirectory(path);
                    }

                    // Set before the file is truncated, so any failure from here until WriteObject
                    // succeeds leaves it true and the finally block copies the backup back over
                    // the partial file.
                    writing = true;
                    File.WriteAllText(_filePath, string.Empty);
                    stream = new FileStream(_filePath, FileMode.OpenOrCreate);
                    writer = XmlDictionaryWriter.CreateTextWriter(stream);
                    // The serializer is built for the runtime type, so the members of the derived
                    // document class are written, not only those of this base class.
                    DataContractSerializer serializer = new DataContractSerializer(this.GetType());
                    try
                    {
                       serializer.WriteObject(writer, this);
                       // Cleared only after WriteObject succeeds, so a serialization
                       // error still restores the backup.
                       writing = false;
                       writer.Close();
                       writer = null;
                       stream.Close();
                       stream.Dispose();
                       stream = null;
                    }
                    catch
                    {
                       throw;
                    }

                    // The dirty flag is cleared and the project is saved only when serialization
                    // succeeded.
                    IsDirty = false;
                    if (_saved != null)
                    {
                       _saved(this, new EventArgs());
                    }

                    if (ProjectInfo.Info != null)
                    {
                       ProjectInfo.Info.Save(true);
                    }
                 }
                 else
                 {
                    // Marks the file as new before SaveAs, so the flb check in the finally block
                    // can delete it again if its function names clash with service files.
                    _newFile = true;
                    SaveAs();
                 }
              }
           }
           catch (ThreadAbortException)
           {
           }
           catch (Exception ex)
           {
              // The alert is sent through the auxiliary dispatcher when one exists. Outside
              // runtime mode it is owned by the main window.
              Dispatcher s = UIHelper.AuxDispatcher ?? Dispatcher.CurrentDispatcher;
              var p = Program.IsRuntime ? null : Application.Current.MainWindow;
              if (s != null)
              {
                 s.Invoke(() => Mock.notification.Show(p, string.Format(StringTable.AbstractDocument_Save_Exception_Alert, ex.ToString())));
              }
              else
              {
                 Mock.notification.Show(p, string.Format(StringTable.AbstractDocument_Save_Exception_Alert, ex.ToString()));
              }
           }
           finally
           {
              // Reset on every save, so _hasError only reflects the name check made in this call.
              _hasError = false;
              if (Extension == "flb")
              {
                 List<string> serviceFileNames = new List<string>();
                 for (int i = 0; i < Paths.GetFiles(Paths.ServicePath, "*").Length; i++)
                 {
                    FileInfo serviceFile = new FileInfo(Paths.GetFiles(Paths.ServicePath, "*")[i]);
                    // Names are cut at their first dot, so "Motor.svc.xml" is compared as "Motor"
                    // and "Pump" stays "Pump".
                    int dotIndex = serviceFile.Name.IndexOf(".");
                    serviceFileNames.Add(dotIndex >= 0 ? serviceFile.Name.Substring(0, dotIndex) : serviceFile.Name);
                 }

                 List<string> UserFunctionNameList = GetUserFunctionName();
                 for (int j = 0; j < UserFunctionNameList.Count; j++)
                 {
                    if (serviceFileNames.Contains(UserFunctionNameList[j].ToString()))
                    {
                       // Setting writing here makes the restore step below treat a clash as a
                       // failed save and put the backup back.
                       writing = true;
                       try
                       {
                          // _messagedisplayed is never reset in this method, so the clash message
                          // appears at most once per document instance.
                          if (_messagedisplayed == false)
                          {
                             Mock.notification.Show(
                                string.Format(StringTable.Invalid_DocumentName_Text, UserFunctionNameList[j].ToString()),
                                StringTable.Invalid_DocumentName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                             _messagedisplayed = true;
                          }
                       }
                       catch
                       { }

                       _hasError = true;
                       break;
                    }
                 }

                 if (_hasError)
                 {
                    // A newly created file that clashes is deleted, while a file that already
                    // existed is left for the restore step. With no clash the new-file flag is
                    // cleared.
                    if (_newFile)
                    {
                       File.Delete(_filePath);
                    }
                 }
                 else if (_newFile)
                 {
                    _newFile = false;
                 }
              }

              // These are only non-null when serialization threw before the success path could
              // close them.
              if (writer != null)
              {
                 writer.Close();
                 writer = null;
              }

              if (stream != null)
              {
                 stream.Close();
                 stream.Dispose();
                 stream = null;
              }

              try
              {
                 // If the save failed or clashed, the backup replaces the file. If it succeeded,
                 // the backup is deleted, and any error during this cleanup is ignored.
                 if (writing)
                 {
                    if (File.Exists(backUpFilePath))
                    {
                       if (File.Exists(_filePath))
                       {
                          File.Delete(_filePath);
                       }

                       File.Copy(backUpFilePath, _filePath);
                    }
                 }
                 else if (File.Exists(backUpFilePath))
                 {
                    File.Delete(backUpFilePath);
                 }
              }
              catch
              { }
           }
        }

        #endregion
    }
}
