/*
 * Manages a database document's ties to its channel. It blocks saving when other .db files share
 * the channel's folder tree, and it rejects save-dialog paths that lack a channel subfolder under
 * the editor root. Device settings are moved as a flat JSON string through GetDeviceInfo and
 * SetDeviceInfo. They are copied in from the channel document by CopyDeviceValue and pushed out by
 * SendDeviceValue, first to every .db file under Folder and then to any open views of that
 * channel. GetChannelName supplies the channel path that the save check and both copy methods use.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;

using Editors;
using Microsoft.Win32;
using WPFHelpers.Dialogs;
using System.IO;
using System.ComponentModel;

using Newtonsoft.Json;
using System.Text.Json;
using System.Collections.Generic;
using Kernel.Helpers;
using System.Text.Json.Nodes;

namespace DatabaseEditor
{
	public partial class DBDocument : AbstractDocument, Kernel.Tag.IReferencedObject, IDriverAsDeviceDocument
	{
		protected override bool CannotSave()
		{
			bool cannotSave = base.CannotSave();
			if (!cannotSave)
			{
				// The channel check runs only when the base check passed and the channel file
				// exists on disk.
				string text = GetChannelName(true);
				if (File.Exists(text))
				{
					string folder = System.IO.Path.GetDirectoryName(text);
					if (Directory.Exists(folder))
					{
						// Any other database document anywhere under the channel folder blocks the save.
						string[] files = Directory.GetFiles(folder, "*.db", SearchOption.AllDirectories);
						// Paths are compared as full paths, ignoring case, so this document's own
						// file is never counted as another.
						string ownFile = System.IO.Path.GetFullPath(Path);
						int others = 0;
						foreach (string file in files)
							if (!string.Equals(System.IO.Path.GetFullPath(file), ownFile, System.StringComparison.OrdinalIgnoreCase))
								others++;
						if (others != 0)
						{
							CustomMessageBox.Show(string.Format(StringTable.Channel_CannotSave_MoreThanOne, "Database"), StringTable.Information, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
							cannotSave = true;
						}
					}
				}
			}
			return cannotSave;
		}

		public void SaveForced()
		{
			if (HasFile)
			{
				Save();
				return;
			}
			// A document without a file is marked as having one before saving.
			HasFile = true;
			Save();
		}

		public override void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
		{
			if (sender is SaveFileDialog dialog)
			{
				// The base handler runs first, and its cancellation is respected.
				base.SaveFileDialog_FileOk(sender, e);
				if (e.Cancel)
					return;

				// The extra 1 skips the separator after the editor root. For example, with root
				// C:\Proj, the name C:\Proj\x.db leaves "x.db", which is one segment and is
				// rejected; C:\Proj\Chan\x.db leaves two segments and is accepted.
				int skipLength = Editor.Path.Length + 1;
				if (dialog.FileName.Length < skipLength)
					return;

				string text = dialog.FileName;
				int skip = skipLength;
				int length = text.Length;
				if (text.Substring(skip, length - skip).Split('\\') is string[] { Length: < 2 })
				{
					CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(StringTable.SaveFile_ChannelNotFound, Editor.Path), StringTable.SaveFile_InvalidDirectory_Caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
					e.Cancel = true;
				}
			}
		}

		public string GetDeviceInfo()
		{
			var json = new JsonObject
			{
				{ "ConnItem", connectionItem },
				{ "ConnString", connectionString },
				{ "RetryInterval", RetryInterval2 },
				{ "TimeOut", timeOut },
				{ "ColumnPrefix", columnPrefix },
				{ "ColumnSuffix", columnSuffix },
				{ "VarName", _VarName },
				{ "VarIncrement", varIncrement },
				{ "SupportMS", _SupportMS },
				{ "DbFilePath", dbFilePath },
				{ "IsRelativePath", relativePath },
				{ "SelectedSource", (int) selectedSource },
				{ "SelectedProvider", (int) selectedProvider },
				{ "Queries", JsonConvert.SerializeObject(_Queries) }
			};
			return json.ToString();
		}
		public void SetDeviceInfo(JsonObject json)
		{
			// Fields are assigned in order, so an exception partway through leaves the earlier
			// fields updated and the rest unchanged.
			try
			{
				connectionItem = json["ConnItem"]?.ToString();
				connectionString = json["ConnString"]?.ToString();

				// When a value is missing or unparsable, TryParse writes 0 or false into the
				// field.
				int.TryParse(json["RetryInterval"]?.ToString(), out RetryInterval2);
				int.TryParse(json["TimeOut"]?.ToString(), out timeOut);

				columnPrefix = json["ColumnPrefix"]?.ToString();
				columnSuffix = json["ColumnSuffix"]?.ToString();
				_VarName = json["VarName"]?.ToString();
				bool.TryParse(json["VarIncrement"]?.ToString(), out varIncrement);
				bool.TryParse(json["SupportMS"]?.ToString(), out _SupportMS);
				dbFilePath = json["DbFilePath"]?.ToString();
				bool.TryParse(json["IsRelativePath"]?.ToString(), out relativePath);

				int.TryParse(json["SelectedSource"]?.ToString(), out int selSource);
				// Enums come back from their integer form with no range check.
				selectedSource = (DBSource) selSource;
				int.TryParse(json["SelectedProvider"]?.ToString(), out int selProvider);
				selectedProvider = (DBProvider) selProvider;

				string value = json["Queries"]?.ToString();
				_Queries = JsonConvert.DeserializeObject<Dictionary<string, DBQuery>>(value);
			}
			catch
			{
				// no-op
			}
		}

		public string GetChannelName(bool isFullPath)
		{
			string source = FullNameDocument;
			string[] nameStrings = source.Split(System.IO.Path.DirectorySeparatorChar);

			if (nameStrings.Length == 0)
				return source;

			string path = isFullPath ? Kernel.Helpers.Paths.DatabasePath : string.Empty;
			// The first path segment is taken as the channel name. For example, Plant1\sub\a.db
			// gives Plant1\Plant1.chnl.
			string channelName = System.IO.Path.Combine(nameStrings[0], $"{nameStrings[0]}.chnl");
			return System.IO.Path.Combine(path, channelName);
		}
		public void CopyDeviceValue()
		{
			string name = GetChannelName(true);

			if (base.Editor == null)
				return;

			DBDocument document = base.Editor.CreateDocument(name) as DBDocument;
			if (document == null)
				return;

			// The channel document's settings overwrite this document's fields directly, bypassing
			// the property setters.
			connectionItem = document.ConnectionItem;
			connectionString = document.ConnectionString;
			RetryInterval2 = document.RetryInterval;
			timeOut = document.TimeOut;
			columnPrefix = document.ColumnPrefix;
			columnSuffix = document.ColumnSuffix;
			_VarName = document.VarName;
			varIncrement = document.VarIncrement;
			_SupportMS = document.SupportMS;
			dbFilePath = document.DBFilePath;
			relativePath = document.IsRelativePath;
			selectedSource = document.SelectedSource;
			selectedProvider = document.SelectedProvider;
			CopyQueries(document._Queries);
		}
		public void SendDeviceValue()
		{
			var files = Directory.GetFiles(Folder, "*.db", SearchOption.AllDirectories);
			for (int i = 0; i < files.Length; i++)
			{
				string name = files[i];
				if (base.Editor == null)
					continue;

				DBDocument document = base.Editor.CreateDocument(name) as DBDocument;
				if (document == null)
					continue;

				// Every .db file under Folder, this document included, receives a copy of the
				// state.
				CopyStateTo(document, true);
			}

			string channelName = GetChannelName(true);
			IEditor editor = base.Editor;
			IViewContainer container = editor?.Container;
			if (container is null)
				return;

			var views = editor?.Container.GetChannelDriversOpened(channelName);
			if (views is null)
				return;

			foreach (IView item in views)
			{
				var doc = item?.Document as DBDocument;
				if (doc is null)
					continue;

				// The dirty flag is saved and restored so that pushing settings into an open view
				// does not mark it as modified.
				bool isDirty = doc.IsDirty;
				CopyStateTo(doc, false);
				doc.IsDirty = isDirty;
			}
		}
	}
}
