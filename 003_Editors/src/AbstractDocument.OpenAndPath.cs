namespace Editors;

using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Threading;
using Kernel;
using Kernel.Messages;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using System.Runtime.Serialization;

public abstract partial class AbstractDocument : IDocument {
#region IDocument Members

	#region /// impl. IDocument ///

	#region IDocument Members

	/// <summary>
	/// Opens a document. The Path must be set before calling Open.
	/// </summary>
	/// <returns>
	/// Document in sucessfull case <see cref="NULL"/> otherwise.
	/// </returns>
	public virtual IDocument Open(string path) {
		Exception exc = null;
		string strErrorText = null;
        XmlDictionaryReaderQuotas quotas;
        IDocument restoredDocument = null;
        string backupPath;
        string tempPath;
        DateTime creationTime, lastTime;
        IDocument backupDocument = null;
        string backupErrorText;
        TimeSpan diff;
        Stream input = null;
        XmlDictionaryReader reader = null;
        object lockThis = _openLock;
        bool lockTaken = false;

        try {
            Monitor.Enter(lockThis, ref lockTaken);
            try {

			    // set path of file
			    this.Path = path;

                // Templates must already exist and are opened with FileMode.Open; any other path
                // uses OpenOrCreate, so a missing document file is created before it is read.
                if (path.EndsWith(".tplt")) {
                    if (!File.Exists(path)) {
                        throw new FileNotFoundException(string.Format(StringTable.TemplateNotFoundException, Name), Name + ".tplt");
                    }
                    input = Kernel.Helpers.Paths.GetStream(path, FileMode.Open);
                } else {
                    input = Kernel.Helpers.Paths.GetStream(path, FileMode.OpenOrCreate);
                }

		        // read file
                quotas = new XmlDictionaryReaderQuotas();
                // Quotas raised so larger documents deserialize: depth up to 1024, arrays up to
                // 4194304 elements, string content up to 10485760 characters.
                quotas.MaxDepth = 1024;
                quotas.MaxArrayLength = 4194304;
                quotas.MaxStringContentLength = 10485760;
                reader = XmlDictionaryReader.CreateTextReader(input, quotas);
                // ReadObject builds a new instance of the runtime type, so the caller's state is
                // not reused; Editor and Path are copied onto it below.
                restoredDocument = (AbstractDocument)new DataContractSerializer(GetType()).ReadObject(reader);
                reader.Close();
                reader = null;
                input.Close();
                input.Dispose();
                input = null;


                AbstractDocument doc = (AbstractDocument)restoredDocument;
                doc.Editor = Editor;
                doc.Path = path;
                doc._hasFile = true;
                restoredDocument = doc;
                return restoredDocument;

		    } catch (Exception e) {
			    exc = e;
            } finally {
                // Releases the reader and stream when deserialization threw before the explicit
                // close; on success both are already null here.
                if (reader != null && reader.ReadState != ReadState.Closed) {
                    reader.Close();
                }
                if (input != null) {
                    input.Close();
                    input.Dispose();
                    input = null;
                }
            }
        } finally {
            if (lockTaken) {
                Monitor.Exit(lockThis);
            }
        }

		#region /// backup handling ///

        // The flag is set while a backup restore is in progress, so the nested Open call cannot
        // start another restore.
        if (!_restoringBackup) {
            backupPath = string.Format("{0}.bak", _filePath);
            if (File.Exists(backupPath)) {
                try {
                    // A matching message counts as a retry; a third matching failure falls through
                    // to the restore prompt instead of retrying.
                    if (exc.Message.StartsWith(_fileInUseMessageStart) && exc.Message.EndsWith(_fileInUseMessageEnd)) {
                        _fileInUseCount++;
                        if (_fileInUseCount <= 2) {
                            // wait one second before retrying
                            creationTime = DateTime.Now;
                            lastTime = DateTime.Now;
                            diff = lastTime.Subtract(creationTime);
                            // Busy-waits about one second on the UI thread; diff.Seconds reaches 1
                            // once a full second has passed.
                            while (diff.Seconds < 1) {
                                lastTime = DateTime.Now;
                                diff = lastTime.Subtract(creationTime);
                            }
                            // The retry runs after the lock has been released, so the recursive
                            // Open can enter it again.
                            restoredDocument = Open(path);
                            return restoredDocument;
                        }
                    }

                    if (CustomMessageBox.Show(
                        string.Format(StringTable.Error_Open_Document_Restore_Backup, FullNameDocument),
                        StringTable.Error_Open_Document,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes) {
                        _restoringBackup = true;
                        // The current file is kept as .tmp so it survives if the backup also fails
                        // to load; an older .tmp is deleted first because File.Copy does not
                        // overwrite.
                        tempPath = string.Format("{0}.tmp", _filePath);

                        if (File.Exists(tempPath)) {
                            File.Delete(tempPath);
                        }
                        File.Copy(_filePath, tempPath);
                        File.Delete(_filePath);
                        // The backup replaces the document file, then the document is opened again
                        // from the same path.
                        File.Copy(backupPath, _filePath);

                        backupDocument = Open(path);
                        // Only a successful load removes the .tmp copy and the .bak file; on
                        // failure both stay on disk.
                        if (backupDocument != null) {
                            File.Delete(tempPath);
                            File.Delete(backupPath);
                            _restoringBackup = false;

                            restoredDocument = backupDocument;
                            return restoredDocument;
                        }
                        _restoringBackup = false;
                    }
                } catch (Exception e2) {
                    backupErrorText = string.Format(StringTable.Backup_Error, e2.Message);
                    Kernel.Helpers.Logger.Log(MessageSeverity.ERROR, new MessageData(backupErrorText, Name));
                }
            }
        }

        #endregion

		strErrorText = StringTable.Error_Open_Document + ": '" + exc.Message + "'";
        // A matching message that was retried is not logged; it is logged only once the retry
        // count has passed 2.
        if (exc.Message.StartsWith(_fileInUseMessageStart) && exc.Message.EndsWith(_fileInUseMessageEnd)) {
            if (_fileInUseCount > 2) {
                Kernel.Helpers.Logger.Log(MessageSeverity.ERROR, new MessageData(strErrorText, Name));
            }
            return null;
        }
		Kernel.Helpers.Logger.Log(MessageSeverity.ERROR, new MessageData(strErrorText, Name));
		return null;
	}

	/// <summary>
	/// Closes the document.
	/// </summary>
	/// <returns>
	/// <c>true</c>.
	/// </returns>
	public virtual bool Close() {
		if (_closed != null) {
			_closed(this, new EventArgs());
		}
		return true;
	}

	/// <summary>
	/// Gets the folder.
	/// </summary>
	/// <value>
	/// The folder of the document as string.
	/// </value>
	public virtual string Folder {
		get { return Kernel.Helpers.Paths.GetFolderFromPath(Path); }
	}

	/// <summary>
	/// Gets the relative folder.
	/// </summary>
	/// <value>
	/// The relative folder of the document as string.
	/// </value>
	public virtual string RelativeFolder {
		get {
			if (String.IsNullOrEmpty(_filePath)) {
				return "";
			}
			return Kernel.Helpers.Paths.GetRelativeFolderFromPath(_filePath.Replace("/", @"\"));
		}
	}

	/// <summary>
	/// Gets or sets the document name.
	/// </summary>
	/// <value>
	/// The document name.
	/// </value>
	public virtual string Name {
		get { return Kernel.Helpers.Paths.GetNameFromPath(Path); }
		set {
			var name = Name;
			// Strips the old name, the dot and the extension from the end of Path, e.g.
			// "a/doc.xml" with name "doc" leaves "a/"; assumes Path ends in the current name and
			// extension.
			var folder = Path.Substring(0, Path.Length - name.Length - _editor.Extention.Length - 1);
			folder += value;
			Path = folder + @"." + _editor.Extention;

			if (_renamed == null) {
				return;
			}
            _renamed(this, new EventArgs());
		}
	}

	/// <summary>
	/// Gets or sets the path of the document.
	/// </summary>
	/// <value>
	/// Path and the document name.
	/// </value>
	public virtual string Path {
		get { return _filePath; }
		set {
			// Notifications fire only on a real change, and only when ba is set; Name, FullName
			// and the folders derive from Path, so they are raised together.
			bool pathChanged = _filePath != value;
			_filePath = value;
			if (ba != null && pathChanged) {
				SetChanged("Path");
				SetChanged("Name");
				SetChanged("FullName");
				SetChanged("RelativeFolder");
				SetChanged("Folder");
			}
		}
	}

	/// <summary>
	/// Gets the full filename (prefixed with '/').
	/// </summary>
	/// <value>
	/// The full name.
	/// </value>
	public virtual string FullName {
		// Backslashes become forward slashes so the full name uses '/' separators.
		get { return Kernel.Helpers.Paths.GetFullNameFromPath(Path).Replace('\\', '/'); }
	}

	///<summary>
	/// Returns the actual document name, e.g. "/editor1/doc6"
	///</summary>
    public virtual string FullNameDocument {
		get {
			if (Editor == null) {
				return "";
			}
			return Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Extension);
		}
	}

	/// <summary>
	/// Returns an editor reference that corresponds with the open document
	/// if available or null.
	/// </summary>
	/// <returns></returns>
	public virtual EditorReference GetEditorReference() {
		return null;
	}

	/// <summary>
	/// get the extension of the document name
	/// </summary>
    protected virtual string Extension {
        get {
			// i > 0 means a dot at index 0 is not taken as an extension start; no dot yields "".
			int i = Path.LastIndexOf('.');
			if (i > 0)
				return Path.Substring(i + 1);
			return "";
		}
	}
	#endregion

	/// <summary>
	/// Stores the activation flag and notifies the subscription state.
	/// </summary>
	/// <param name="eng">Engine to use for communications.</param>
	/// <param name="activate">The activation flag to store.</param>
	public virtual void Subscribe(Kernel.Engine.IEngine eng, bool activate) {
		_isSubscribed = activate;
	    SetChanged("IsSubscribed");
	}

	#endregion

	#endregion
}
