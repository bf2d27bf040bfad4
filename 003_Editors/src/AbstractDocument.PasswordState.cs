/*
 * Stores a document's engineering-password hash, grid size and dirty, read-only and file flags,
 * and runs the Save As dialog. The hash is the lowercase MD5 hex of the password: UpdateEPHC
 * stores it and ValidateEPHC compares against it. SaveAs shows a file dialog whose FileOk handler
 * checks the chosen name, then sets Path, asks CannotSave, and calls Save, putting the old path
 * back if saving is refused.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Kernel;
using Kernel.Helpers;
using Microsoft.Win32;
using WPFHelpers;

namespace Editors
{
	public abstract partial class AbstractDocument : IDocument, INotifyPropertyChanging, INotifyPropertyChanged, ISelectable, IDisposable
	{
		#region IDocument Members

		public bool ValidateEPHC(string encryptedPassword = null)
		{
			// A null hash means no password was recorded, so any input validates.
			if (EPHC == null) return true;
			if (EngineeringPassword == null && EPHC != String.Empty && string.IsNullOrEmpty(encryptedPassword)) return false;

			// A value passed in takes precedence over the stored password and is hashed the same
			// way before comparing.
			string pwd = encryptedPassword ?? EngineeringPassword;
			return EPHC == EncryptMD5(pwd);
		}

		public void UpdateEPHC()
		{
			EPHC = EncryptMD5(EngineeringPassword);
		}

		private string EncryptMD5(string encryptableString)
		{
			byte[] hashmd5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(encryptableString));
			StringBuilder sBuilder = new StringBuilder();
			for (int i = 0; i < hashmd5.Length; i++)
			{
				// "x2" writes two lowercase hex digits per byte, so the 16-byte digest becomes 32
				// characters.
				sBuilder.Append(hashmd5[i].ToString("x2"));
			}
			return sBuilder.ToString();
		}

		public string EPHC { get { return _engineeringPasswordHashCode; } set { _engineeringPasswordHashCode = value; } }

		public int GridSize
		{
			// An unset size reads as 10 but stays null, so a first assignment of 10 still differs
			// and raises change events.
			get { return _gridSize ?? 10; }
			set
			{
				if (_gridSize != value)
				{
					SetChanging("GridSize");
					_gridSize = value;
					SetChanged("GridSize");
				}
			}
		}

		public string EngineeringPassword
		{
			get { return _engineeringPassword ?? ""; }
			set
			{
				_engineeringPassword = value;
			}
		}

		public bool HasFile
		{
			get { return _hasFile; }
			set { _hasFile = value; }
		}
		
		public virtual bool IsDirty
		{
			get { return _isDirty; }
			set
			{
				if (_isDirty != value)
				{
					_isDirty = value;
					// The flag is still stored; only the change notification is skipped for
					// read-only documents.
					if (IsReadOnly) return; // Ignore if this is a read-only document.

					SetChanged("IsDirty");
				}
			}
		}
		
		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			protected set { _isReadOnly = value; }
		}

		public void Delete()
		{
			HasFile = false;
			IsDirty = true;
		}

		public virtual void Rename(string newPath)
		{
			_isRenaming = true;
			Path = newPath;
			_isRenaming = false;
		}
		
		public virtual bool SaveCancel
		{
			get { return saveCancel; }
			set
			{
				saveCancel = value;
			}
		}

		public virtual void SaveAs()
		{
			try
			{
				if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(Path)))
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
				}
				var dlg = new SaveFileDialog();
				dlg.InitialDirectory = Paths.GetFolderFromPath(Path);
				dlg.DefaultExt = "." + Editor.Extention;

				dlg.Filter = Editor.Name + " document (*." + Editor.Extention + ") | *." + Editor.Extention;
				dlg.FilterIndex = 0;
				
				dlg.FileName = Name;
				
				// The handler can cancel FileOk, which keeps the dialog open for another name.
				dlg.FileOk += SaveFileDialog_FileOk;
				bool? result = dlg.ShowDialog();
				
				if (result.HasValue && result.Value)
				{
					var oldPath = Path;
					saveCancel = false;

					this.Path = dlg.FileName;
					if (CannotSave())
					{
						// When saving is refused, the earlier path is restored and nothing is
						// written.
						Path = oldPath;
						return;
					}
					HasFile = true;
					Save();
					OnRenameDocument(Path, null);
				}
				else
				{
					// Records the cancellation so callers can tell the user backed out.
					saveCancel = true;
				}
			}
			catch (PathTooLongException)
			{
				WPFHelpers.Dialogs.CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, ConfigSuite.Internationalization.StringTable.SaveFile_PathTooLong, ConfigSuite.Internationalization.StringTable.SaveFile_InvalidDirectory_Caption);		
			}
		}

		#endregion
	}
}
