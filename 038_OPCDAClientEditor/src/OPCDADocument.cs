/*
 * Holds the settings of one OPC DA client document: server, remote PC, sync-write, update rate,
 * the ForceV2 flag and action, an Enable expression, and status tag strings. Each public property
 * setter wraps its field change in SetChanging/SetChanged. The Enable text is kept in a logical
 * expression that BuildDll compiles on every Save. Save also syncs the device settings. A
 * driver-device document pushes them to the other .opcdacl files and open views of its channel.
 * Any other document copies them from the channel's .chnl document. Tag search and replace,
 * validation of tag strings, and reflection-based header updates complete the editor support.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Win32;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace OPCDAClientEditor
{
	/// <summary>
	/// The contract name and namespace identify saved files to DataContractSerializer, so changing
	/// them stops existing files from loading. LogicalExpr is listed because enableLogic is
	/// declared by its interface type.
	/// </summary>
	[DataContract(Name = "OPCDocument", Namespace = "OPCClientEditor")]
	[KnownType(typeof(Kernel.Logic.LogicalExpr))]
	public class OPCDADocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
	{
		#region Fields
		/// <summary>
		/// Not serialized. UpdateDocDeviceInfo sets it around a target document's Save, so that
		/// Save skips CopyDeviceValue and does not overwrite the values just pushed with the
		/// channel's.
		/// </summary>
		private bool isUpdatingDeviceInfo;
		/// <summary>
		/// Serialized fields are written directly on load, bypassing the setters. No change events
		/// or UpdateEnableLogic run during deserialization.
		/// </summary>
		[DataMember(Name = "OpcServer")]
		private string opcServer;
		[DataMember(Name = "RemotePC")]
		private string remotePC;
		[DataMember(Name = "SyncWrite")]
		private string syncWrite;
		[DataMember(Name = "UpdateRate")]
		private int updateRate;
		[DataMember(Name = "Enable")]
		private string enable;
		/// <summary>
		/// Serialized with the document. When null, it is created lazily by UpdateEnableLogic.
		/// </summary>
		[DataMember(Name = "EnableLogic")]
		private ILogicalExpr enableLogic;
		[DataMember(Name = "Status")]
		private string status;
		[DataMember(Name = "StatusRead")]
		private string statusRead;
		[DataMember(Name = "StatusWrite")]
		private string statusWrite;
		[DataMember(Name = "ForceV2")]
		private bool forceV2;
		private Brush foreground;
		/// <summary>
		/// Shared by every instance and created once in the static constructor.
		/// </summary>
		private static LogicalFactory logicalFactory;
		/// <summary>
		/// Replaced by a new compiler on each BuildDll call and disposed in Dispose.
		/// </summary>
		private ILogicalCompiler compiler;
		private bool disposed;
		/// <summary>
		/// Chooses the Save path: a driver device pushes its settings outward, while any other
		/// document pulls them from the channel.
		/// </summary>
		[DataMember(Name = "IsDriverDevice")]
		private bool isDriverDevice;

		/// <summary>
		/// Maps external header keys, matched case-insensitively, to property names read by
		/// reflection. For example, "UPDATERATE" resolves to UpdateRateString. Every target is
		/// string-typed, so UpdateDocProperty can pass raw text to setters that parse it.
		/// </summary>
		private static readonly Dictionary<string, string> headerProperties = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
			{ "enable", "Enable" },
			{ "server", "Server" },
			{ "remotepc", "RemotePC" },
			{ "action", "ActionString" },
			{ "syncwrite", "SyncWrite" },
			{ "updaterate", "UpdateRateString" },
			{ "forcev2", "ForceV2String" },
		};
		#endregion

		#region Properties

		/// <summary>
		/// Plain flag with no change notification.
		/// </summary>
		public bool IsUpdateingDeviceInfo
		{
			get
			{
				return isUpdatingDeviceInfo;
			}
			set
			{
				isUpdatingDeviceInfo = value;
			}
		}

		/// <summary>
		/// Gets or sets the value that enables/disables the communication.
		/// </summary>
		public string Enable
		{
			get
			{
				// A null field (after Dispose, or absent in the file) reads as an empty string.
				return enable ?? "";
			}
			set
			{
				if (enable != value)
				{
                    // UpdateEnableLogic runs after the field is assigned and before SetChanged, so
                    // listeners see an expression source that already matches the new text.
                    SetChanging("Enable");
					enable = value;
					UpdateEnableLogic();
					SetChanged("Enable");
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the OPC DA server.
		/// </summary>
		public string Server
		{
			get
			{
				return opcServer ?? "";
			}
			set
			{
				if (opcServer != value)
				{
					SetChanging("Server");
					opcServer = value;
					SetChanged("Server");
				}
			}
		}

		/// <summary>
		/// Gets or sets the PC name.
		/// </summary>
		public string RemotePC
		{
			get
			{
				// Null or empty reads as "localhost", so this getter never returns an empty
				// string.
				if (!string.IsNullOrEmpty(remotePC))
					return remotePC;
				else
					return "localhost";
			}
			set
			{
				if (remotePC != value)
				{
					SetChanging("RemotePC");
					remotePC = value;
					SetChanged("RemotePC");
				}
			}
		}

		/// <summary>
		/// Gets or sets the client action.
		/// </summary>
		public string ActionString
		{
			get
			{
				// Any Action other than Read or Write, including ReadWrite, shows the read/write
				// text.
				switch (Action)
				{
				case Actions.Read:
					return StringTable.VXL_OPCDA_DB_ReadOption;
				case Actions.Write:
					return StringTable.VXL_OPCDA_DB_WriteOption;
				default:
					return StringTable.VXL_OPCDA_DB_ReadWriteOption;
				}
			}
			set
			{
				// Compares against the localized option texts ignoring case. Text that matches
				// none of them leaves Action unchanged.
				value = value.ToLower();
				if (value == StringTable.VXL_OPCDA_DB_ReadOption.ToLower())
					Action = Actions.Read;
				else if (value == StringTable.VXL_OPCDA_DB_WriteOption.ToLower())
					Action = Actions.Write;
				else if (value == StringTable.VXL_OPCDA_DB_ReadWriteOption.ToLower())
					Action = Actions.ReadWrite;
			}
		}

		/// <summary>
		/// Gets or sets the synchronous write status option.
		/// </summary>
		public string SyncWrite
		{
			get
			{
				return syncWrite ?? "";
			}
			set
			{
				if (syncWrite != value)
				{
					SetChanging("SyncWrite");
					syncWrite = value;
					SetChanged("SyncWrite");
				}
			}
		}

		/// <summary>
		/// Gets or sets the client update rate.
		/// </summary>
		public int UpdateRate
		{
			get
			{
				return updateRate;
			}
			set
			{
				// Negative rates are clamped, so -5 is stored as 0. On load, OnDeserialized turns
				// a 0 into 1000.
				if (value < 0)
					value = 0;
				if (updateRate != value)
				{
					SetChanging("UpdateRate");
					updateRate = value;
					SetChanged("UpdateRate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the client update rate.
		/// </summary>
		public string UpdateRateString
		{
			get
			{
				return UpdateRate.ToString();
			}
			set
			{
				int valueInt;
				// Text that is not an integer is ignored and the rate stays as it was. For
				// example, "abc" changes nothing, while "-5" becomes 0 through UpdateRate.
				if (Int32.TryParse(value, out valueInt))
				{
					UpdateRate = valueInt;
				}
			}
		}

		/// <summary>
		/// Gets or sets the V2 client usage option.
		/// </summary>
		public bool ForceV2
		{
			get
			{
				return forceV2;
			}
			set
			{
				if (forceV2 != value)
				{
					SetChanging("ForceV2");
					forceV2 = value;
					SetChanged("ForceV2");
				}
			}
		}

		/// <summary>
		/// Gets or sets the V2 client usage option as a string.
		/// </summary>
		public string ForceV2String
		{
			get
			{
				// Yields "true" or "false". bool.TryParse in the setter ignores case, so the
				// string round-trips.
				return ForceV2.ToString().ToLower();
			}
			set
			{
				bool valueBool;
				if (bool.TryParse(value, out valueBool))
				{
					ForceV2 = valueBool;
				}
			}
		}

		/// <summary>
		/// Gets or sets the property that check if this channel document is a driver Device and should not be shown in saved list.
		/// </summary>
		public bool IsDriverDevice
		{
			get
			{
				return isDriverDevice;
			}
			// No change notification is raised for this flag.
			set
			{
				isDriverDevice = value;
			}
		}

		/// <summary>
		/// Gets the server Uri.
		/// </summary>
		public string ServerUri
		{
			get
			{
				// RemotePC is never empty, so this always builds "Server:RemotePC". An unset
				// remote PC with server "Srv.1" gives "Srv.1:localhost".
				string serverUri = null;
				if (RemotePC.Length > 0)
					serverUri = Server + ":" + RemotePC;
				else
					serverUri = Server;
				return serverUri;
			}
		}

		public Brush Foreground
		{
			get { return foreground; }
			set
			{
				if (foreground == value)
					return;
				// The dirty flag is saved and restored so that recolouring the document does not
				// mark it modified, while SetChanged still updates bindings.
				var isdirty = IsDirty;
				foreground = value;
				IsDirty = isdirty;
				SetChanged("Foreground");
			}
		}

		/// <summary>
		/// Gets or sets the status of the current document.
		/// </summary>
		public string Status
		{
			get
			{
				if (status != null)
					return status;
				else
					return "";
			}
			set
			{
				if (status != value)
				{
					SetChanging("Status");
					status = value;
					SetChanged("Status");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Status Read associated with the current channel.
		/// </summary>
		public string StatusRead
		{
			get
			{
				if (statusRead != null)
					return statusRead;
				else
					return "";
			}
			set
			{
				if (statusRead != value)
				{
					SetChanging("StatusRead");
					statusRead = value;
					SetChanged("StatusRead");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Status Write associated with the current channel.
		/// </summary>
		public string StatusWrite
		{
			get
			{
				if (statusWrite != null)
					return statusWrite;
				else
					return "";
			}
			set
			{
				if (statusWrite != value)
				{
					SetChanging("StatusWrite");
					statusWrite = value;
					SetChanged("StatusWrite");
				}
			}
		}
		#endregion

		#region Methods - Public

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="OPCDADocument"/> class.
		/// </summary>
		public OPCDADocument() : base()
		{
			// These fields can not be null strings after a new channel is created
			opcServer = "";
			remotePC = "localhost";
			syncWrite = "FALSE";
			// Same 1000 ms default that OnDeserialized applies when a loaded rate is 0.
			updateRate = 1000;
			enable = "TRUE";
			status = "";
			statusRead = "";
			statusWrite = "";
			foreground = Brushes.Black;
		}

		/// <summary>
		/// Initializes the <see cref="OPCDADocument"/> class.
		/// </summary>
		static OPCDADocument()
		{
			// Runs once per process before first use of the type, giving all documents one
			// factory.
			logicalFactory = new LogicalFactory();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Updates the enable logic object ILogicalExpr.
		/// </summary>
		public void UpdateEnableLogic()
		{
			// The expression is named from the compiled group name of FullName plus "_Enable".
			// Editor may be null here, in which case a null directory is passed.
			if (enableLogic == null)
			{
				enableLogic = logicalFactory.CreateExpr(Paths.ReturnCompiledGroupName(this.FullName, Editor?.DocDirectory) + "_Enable", false);
			}
			bool enable;
			// A literal boolean is lowercased, so "TRUE" becomes source "true". Any other text,
			// such as a tag expression, is used as written.
			if (bool.TryParse(Enable, out enable))
			{
				enableLogic.SourceCode = Enable.ToLower();
				return;
			}
			enableLogic.SourceCode = Enable;
		}

		/// <summary>
		/// Reprocess the Enable property, updating the Enable logic experssion.
		/// </summary>
		public void EnableChanged(string sourceCode = null)
		{
			// Optionally replaces the expression source, evaluates it, and writes the result back
			// through Enable. bool.ToString gives "True", so Enable ends as "True" or "False" and
			// UpdateEnableLogic then sets the source to "true" or "false".
			if (enableLogic == null)
			{
				UpdateEnableLogic();
			}
			if (sourceCode != null)
				enableLogic.SourceCode = sourceCode;
			var enable = enableLogic.Execute<bool>(null);
			Enable = enable.ToString();
		}

		/// <summary>
		/// Gets the Enable logic expression.
		/// </summary>
		public ILogicalExpr EnableLogic
		{
			get { return enableLogic; }
		}

		/// <summary>
		/// Subscribes the specified group.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="eng">The eng.</param>
		/// <param name="activate">if set to <c>true</c> [activate].</param>
		public void Subscribe(object group, IEngine eng, bool activate)
		{
			if (enableLogic == null)
			{
				UpdateEnableLogic();
			}
			// The argument array carries the group, this document and the current expression
			// source.
			enableLogic.Subscribe(eng, new object[] { group, this, enableLogic.SourceCode }, 2, activate);
		}

		/// <summary>
		/// Opens a search item in browser and returns the string with item id concatenated with @@ and
		/// Description.
		/// </summary>
		/// <param name="parent">Parent window.</param>
		/// <param name="item">Item that will initially be searched in the browser.</param>
		/// <returns>
		/// Selected Item string.
		/// </returns>
		public override string BrowseItem(Window parent, string item)
		{
			// The original item is returned unless the dialog is confirmed. The raw fields are
			// passed, so an empty remotePC reaches the browser as is rather than as "localhost".
			string result = item;
			try
			{
				OPCDABrowser browser = new OPCDABrowser(remotePC, opcServer, item, forceV2);
				bool? dialogResult = browser.ShowDialog();
				if (dialogResult == null)
				{
					result = item;
				}
				else if (dialogResult.Value)
				{
					result = browser.SelectedItem;
				}
				else
				{
					result = item;
				}
			}
			catch (Exception ex)
			{
				// Browser failures are logged and the caller gets the item it passed in.
				Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Exception,
										string.Format(StringTable.OpcDa_Browser_Error, ex.Message));
				result = item;
			}
			return result;
		}

		/// <summary>
		/// Gets the tag references.
		/// </summary>
		/// <param name="searchEntry">The search entry.</param>
		/// <param name="isCaseSensitive">The value that checks if this is case sensitive.</param>
		/// <param name="isMatchWholeWord">The value that checks if this is match whole word.</param>
		/// <param name="replace">The value that checks if this is to replace.</param>
		/// <param name="newName">The new name.</param>
		public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
		{
			// Enable and SyncWrite are searched, and rewritten when replacing, only if they
			// contain '@'. Tag-grid entries are then appended to the same list but not rewritten.
			// The document is saved only after an actual replacement.
			List<MessageData> reference = new List<MessageData>();
			var isDirty = false;
			var count = 0;

			if (this.Enable.Contains('@'))
			{
				// Marks where this field's matches begin in the shared list. Only entries from
				// this index on belong to Enable.
				count = reference.Count;
				SearchTags(searchEntry, this.Enable, reference, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);
				if (replace && reference.Count > count)
				{
					isDirty = true;
					// Column + 1 skips the leading '@' of the matched tag, so Length - 1
					// characters of the old name are replaced with newName while the '@' stays in
					// place. Every reference added for this field is rewritten, last first, so
					// the columns of the earlier matches stay valid.
					// Column counts within its line, so the start of that line is added.
					var lineOffsets = GetMatchLineOffsets(searchEntry, this.Enable, "Enable", isCaseSensitive, isMatchWholeWord);
					for (int i = reference.Count - 1; i >= count; i--)
					{
						// SearchTags always builds OPCDAEditorReference, so the cast holds. The
						// index i - count lines up with GetMatchLineOffsets because both searches
						// walk the same lines in the same order.
						var editorReference = (OPCDAEditorReference)reference[i].m_Reference;
						var lineOffset = lineOffsets[i - count];
						// Each Remove and each Insert goes through the Enable setter, so change
						// events and UpdateEnableLogic run twice per match.
						this.Enable = this.Enable.Remove(lineOffset + editorReference.Column + 1, editorReference.Length - 1);
						this.Enable = this.Enable.Insert(lineOffset + editorReference.Column + 1, newName);
					}
				}
			}
			if (this.SyncWrite.Contains('@'))
			{
				count = reference.Count;
				SearchTags(searchEntry, this.SyncWrite, reference, GetEditorReference("Sync Write"), isCaseSensitive, isMatchWholeWord);
				if (replace && reference.Count > count)
				{
					isDirty = true;
					// Same splice as for Enable: the '@' at Column is kept and only the name after
					// it is swapped, and every match found in SyncWrite is rewritten, last first.
					var lineOffsets = GetMatchLineOffsets(searchEntry, this.SyncWrite, "Sync Write", isCaseSensitive, isMatchWholeWord);
					for (int i = reference.Count - 1; i >= count; i--)
					{
						// The cast and the i - count indexing follow the same reasoning as the
						// Enable loop above.
						var editorReference = (OPCDAEditorReference)reference[i].m_Reference;
						var lineOffset = lineOffsets[i - count];
						// Writing through the SyncWrite setter raises change events for each
						// splice step.
						this.SyncWrite = this.SyncWrite.Remove(lineOffset + editorReference.Column + 1, editorReference.Length - 1);
						this.SyncWrite = this.SyncWrite.Insert(lineOffset + editorReference.Column + 1, newName);
					}
				}
			}

			// Grid tags are reported under "Tags List" and are never rewritten by the replace
			// logic above.
			GetFromTagList(reference, searchEntry, isCaseSensitive, isMatchWholeWord);

			if (isDirty)
			{
				// Runs Save through the calling thread's dispatcher, so the rewritten fields are
				// persisted before the list is returned.
				Dispatcher.CurrentDispatcher.Invoke(new Action(() => { Save(); }));
			}

			return reference;
		}
		#endregion

		#region Protected
		/// <summary>
		/// Saves the opened document at the defined path.
		/// </summary>
		public override void Save()
		{
			// Creates the document's folder on first save so base.Save can write the file.
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(Path)))
			{
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
			}

			// Device values are settled before BuildDll and base.Save, so the saved file carries
			// them. A clean driver device pushes nothing, and a document being updated by a push
			// does not copy back from the channel.
			if (IsDriverDevice)
			{
				if (IsDirty)
				{
					SendDeviceValue();
				}
			}
			else if (!IsUpdateingDeviceInfo)
			{
				CopyDeviceValue();
			}

			// Always compiles here, since isRuntime is false. The compile result is not checked.
			BuildDll(false);
			base.Save();
		}

		public override void SaveAs()
		{
			// Driver devices go through the base device save-as path, and everything else through
			// the normal save-as.
			if (IsDriverDevice)
			{
				base.SaveAsDevice();
			}
			else
			{
				base.SaveAs();
			}
		}

		public void SaveForced()
		{
			// Forces HasFile so base.Save writes the file, skipping device sync and BuildDll.
			if (!HasFile)
			{
				HasFile = true;
			}
			base.Save();
		}

		protected override bool CannotSave()
		{
            // A veto from the base class wins before the channel checks run.
            var cannotSave = base.CannotSave();
			if (!cannotSave)
			{
				//verify the channel data exist
				var chnlPath = GetChannelName(true);
				// Once a .chnl file exists, any other .opcdacl already under its folder blocks the
				// save, so this check permits only one client file per channel.
				if (File.Exists(chnlPath))
				{
					// All .opcdacl files under the channel's folder are counted, including
					// subfolders. Full paths are compared ignoring case, so this document's own
					// file does not block its save.
					var directory = System.IO.Path.GetDirectoryName(chnlPath);
					if (Directory.Exists(directory))
					{
						var projectFiles = Directory.GetFiles(directory, "*.opcdacl", SearchOption.AllDirectories);
						if (projectFiles != null)
						{
							if (projectFiles.Any(file => !string.Equals(System.IO.Path.GetFullPath(file), System.IO.Path.GetFullPath(Path), StringComparison.OrdinalIgnoreCase)))
							{
								// Shows the "more than one" message and vetoes the save.
								CustomMessageBox.Show(string.Format(StringTable.Channel_CannotSave_MoreThanOne, "OPC DA Client"), StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Error);
								cannotSave = true;
							}
						}
					}
				}
			}
			return cannotSave;
		}

		public override void SaveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var dialog = sender as SaveFileDialog;
			if (dialog == null)
				return;

			// A cancel from the base handler ends the check here.
			base.SaveFileDialog_FileOk(sender, e);
			if (e.Cancel)
				return;

			// Adds one for the separator after the editor root. With Editor.Path "C:\P" (length
			// 4), the offset is 5. "C:\P\Ch\a.opcdacl" leaves "Ch\a.opcdacl", two parts, and is
			// accepted. "C:\P\a.opcdacl" leaves one part and is rejected.
			var filter = Editor.Path.Length + 1;
			// Names shorter than the root plus separator are not checked further.
			if (dialog.FileName.Length < filter)
				return;
			var path = dialog.FileName;
			var length = path.Length - filter;
			var isNameLengthInvalid = path.Substring(filter, length).Split('\\').Length < 2;
			if (isNameLengthInvalid)
			{
				CustomMessageBox.Show(Application.Current.MainWindow,
					string.Format(StringTable.SaveFile_ChannelNotFound, Editor.Path), StringTable.SaveFile_InvalidDirectory_Caption, MessageBoxButton.OK, MessageBoxImage.Error);

				e.Cancel = true;
				return;
			}
		}


		public string GetDeviceInfo()
		{
			// Keys match those read by SetDeviceInfo. Raw fields are written, so a null string
			// stays null and Action is stored as its integer value.
			JsonObject obj = new JsonObject();
			obj["OpcServer"] = opcServer;
			obj["RemotePC"] = remotePC;
			obj["SyncWrite"] = syncWrite;
			obj["UpdateRate"] = updateRate;
			obj["ForceV2"] = forceV2;
			obj["Action"] = (int)Action;
			return obj.ToString();
		}

		public void SetDeviceInfo(JsonObject json)
		{
			// Fields are assigned directly, so no change events fire and the dirty flag is
			// untouched. A missing string key sets the field to null. An exception is swallowed,
			// leaving the fields set before it unchanged from the JSON.
			if (json == null) return;
			try
			{
				opcServer = json["OpcServer"] != null ? json["OpcServer"].ToString() : null;
				remotePC = json["RemotePC"]?.ToString();
				syncWrite = json["SyncWrite"] != null ? json["SyncWrite"].ToString() : null;
				// TryParse sets its out value to 0 or false on failure, so a missing "UpdateRate"
				// gives a rate of 0 here. OnDeserialized's 1000 default does not apply.
				int.TryParse(json["UpdateRate"] != null ? json["UpdateRate"].ToString() : null, out updateRate);
				bool.TryParse(json["ForceV2"] != null ? json["ForceV2"].ToString() : null, out forceV2);
				var actionString = json["Action"];
				int action;
				// A missing or unparsable "Action" yields 0, which is cast to Actions.
				int.TryParse(actionString != null ? actionString.ToString() : null, out action);
				Action = (Actions)action;
			}
			catch (Exception)
			{
			}
		}

		public string GetChannelName(bool isFullPath)
		{
			// The first path segment of FullNameDocument names the channel. "Chan1\Client.opcdacl"
			// gives "Chan1\Chan1.chnl", placed under OPCDAClientPath when a full path is
			// requested.
			var fullName = FullNameDocument;
			var fullNameNames = fullName.Split(System.IO.Path.DirectorySeparatorChar);
			string path = null;
			if (isFullPath)
			{
				path = Paths.OPCDAClientPath;
			}
			else
			{
				path = "";
			}
			if (fullNameNames.Length > 0)
			{
				var name = System.IO.Path.Combine(fullNameNames[0], fullNameNames[0] + ".chnl");
				return System.IO.Path.Combine(path, name);
			}
			return fullName;
		}

		public void CopyDeviceValue()
		{
			var channelPath = GetChannelName(true);
			if (Editor == null) return;
			// Loads the channel document through the editor and copies its values. Fields are
			// assigned directly, so no change events fire except for the Action property.
			var advDocument = Editor.CreateDocument(channelPath) as OPCDADocument;
			if (advDocument == null) return;
			opcServer = advDocument.Server;
			remotePC = advDocument.RemotePC;
			syncWrite = advDocument.SyncWrite;
			updateRate = advDocument.UpdateRate;
			forceV2 = advDocument.ForceV2;
			Action = advDocument.Action;
		}

		public void SendDeviceValue()
		{
			// Every .opcdacl file under this document's folder, subfolders included, is loaded and
			// saved with this document's device values.
			var files = Directory.GetFiles(this.Folder, "*.opcdacl", SearchOption.AllDirectories);
			var channelPath = GetChannelName(true);
			for (int i = 0; i < files.Length; i++)
			{
				var file = files[i];
				var doc = Editor?.CreateDocument(file) as OPCDADocument;

				if (doc == null) continue;
				// save is true, so each file on disk is written immediately.
				UpdateDocDeviceInfo(doc, true);
			}

			// Documents already open in views of this channel get the values in memory only.
			var drivers = Editor?.Container?.GetChannelDriversOpened(channelPath);
			if (drivers == null) return;
			foreach (IView view in drivers)
			{
				if (view == null) continue;
				OPCDADocument doc = view.Document as OPCDADocument;
				if (doc == null) continue;
				// The dirty flag is restored so pushed values do not mark open editors as
				// modified.
				bool isDirty = doc.IsDirty;
				UpdateDocDeviceInfo(doc, false);
				doc.IsDirty = isDirty;
			}
		}

		private void UpdateDocDeviceInfo(OPCDADocument doc, bool save)
		{
			if (doc == null) return;
			// Setters are used, so open views are notified of each changed value.
			doc.Server = opcServer;
			doc.RemotePC = remotePC;
			doc.SyncWrite = syncWrite;
			doc.UpdateRate = updateRate;
			doc.ForceV2 = forceV2;
			doc.Action = this.Action;
			if (save)
			{
				// The flag keeps the target's Save from calling CopyDeviceValue and overwriting
				// these values with the channel's. It is cleared again after the save.
				doc.IsUpdateingDeviceInfo = true;
				doc.Save();
				doc.IsUpdateingDeviceInfo = false;
			}
		}
		#endregion

		#endregion

		public override bool Validate(ref List<MessageData> errors, bool detailedValition)
		{
			// Base errors come first. Every tag error found here is appended to the same list, and
			// any error makes the result false.
			bool isOk = base.Validate(ref errors, detailedValition);

			if (!String.IsNullOrEmpty(this.Enable))
			{
				// A literal TRUE or FALSE, in any case, is not tag-checked. Any other Enable text
				// is parsed as tags.
				if (!this.Enable.ToUpper().Equals("TRUE") && !this.Enable.ToUpper().Equals("FALSE"))
				{
					// Each tag the enumerator yields carries an error code. Only codes other than
					// NoError are reported, attributed to the Enable field.
					TagEnumerator myEnumerator = new TagEnumerator(this.Enable);
					while (myEnumerator.MoveNext())
					{
						if (myEnumerator.Current == null)
							continue;

						KeyValuePair<EnumTagStringErrors, string> error = myEnumerator.Current.ErrorCode;
						if (error.Key != EnumTagStringErrors.NoError)
						{
							errors.Add(new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error,
											String.Format("{0} - {1}", error.Key, error.Value), Name, "Enable"),
											 FullNameDocument, GetEditorReference("Enable")));
							isOk = false;
						}
					}
					myEnumerator.Dispose();
				}
			}

			if (!String.IsNullOrEmpty(this.Status))
			{
				// The status strings are always tag-checked when non-empty, unlike Enable.
				TagEnumerator myEnumerator = new TagEnumerator(this.Status);
				while (myEnumerator.MoveNext())
				{
					if (myEnumerator.Current == null)
						continue;

					KeyValuePair<EnumTagStringErrors, string> error = myEnumerator.Current.ErrorCode;
					if (error.Key != EnumTagStringErrors.NoError)
					{
						errors.Add(new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error,
										String.Format("{0} - {1}", error.Key, error.Value), Name, "Status"),
										 FullNameDocument, GetEditorReference("Status")));
						isOk = false;
					}
				}
				myEnumerator.Dispose();
			}

			if (!String.IsNullOrEmpty(this.StatusRead))
			{
				TagEnumerator myEnumerator = new TagEnumerator(this.StatusRead);
				while (myEnumerator.MoveNext())
				{
					if (myEnumerator.Current == null)
						continue;

					KeyValuePair<EnumTagStringErrors, string> error = myEnumerator.Current.ErrorCode;
					if (error.Key != EnumTagStringErrors.NoError)
					{
						errors.Add(new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error,
										String.Format("{0} - {1}", error.Key, error.Value), Name, "StatusRead"),
										 FullNameDocument, GetEditorReference("StatusRead")));
						isOk = false;
					}
				}
				myEnumerator.Dispose();
			}


			if (!String.IsNullOrEmpty(this.StatusWrite))
			{
				TagEnumerator myEnumerator = new TagEnumerator(this.StatusWrite);
				while (myEnumerator.MoveNext())
				{
					if (myEnumerator.Current == null)
						continue;

					KeyValuePair<EnumTagStringErrors, string> error = myEnumerator.Current.ErrorCode;
					if (error.Key != EnumTagStringErrors.NoError)
					{
						errors.Add(new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_Error,
										String.Format("{0} - {1}", error.Key, error.Value), Name, "StatusWrite"),
										 FullNameDocument, GetEditorReference("StatusWrite")));
						isOk = false;
					}
				}
				myEnumerator.Dispose();
			}

			return isOk;
		}

		#region Methods - Private
		public override bool BuildDll(bool isRuntime = false)
		{
			// A fresh compiler is built each call. The expression is refreshed from Enable first,
			// so the compiled unit matches the current text.
			compiler = logicalFactory.CreateCompiler(true);
			compiler.GenerateDll = true;
			UpdateEnableLogic();
			compiler.Units.Add(enableLogic);
			compiler.Name = Paths.ReturnCompiledGroupName(this.Name, Editor.DocDirectory);
			compiler.Path = Folder;
			// A non-runtime build always compiles.
			if (!isRuntime)
			{
				return compiler.Compile(true);
			}
			// A runtime build compiles only when "SmartView.CustomLogic.<Name>.dll" is missing
			// from the folder. Otherwise it loads the existing DLL.
			if (!File.Exists(System.IO.Path.Combine(this.Folder, "SmartView.CustomLogic.") + compiler.Name + ".dll"))
				return compiler.Compile(true);
			return compiler.Load();
		}

		/// <summary>
		/// Called when deserializing is finished.
		/// </summary>
		/// <param name="context">Deserialization context.</param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// DataContractSerializer does not run the constructor, so its defaults are restored
			// here. A stored rate of 0 reloads as 1000, and null status strings become empty.
			if (updateRate == 0)
				updateRate = 1000;
			if (status == null)
			{
				status = "";
			}
			if (statusRead == null)
			{
				statusRead = "";
			}
			if (statusWrite == null)
			{
				statusWrite = "";
			}
		}

		#endregion

		#region IDisposable
		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// A repeat call returns at once, so the base Dispose is not run twice.
			if (disposed)
				return;

			if (disposing)
			{
				// Dispose managed resources
				if (enableLogic != null)
				{
					enableLogic.Dispose();
					enableLogic = null;
				}
				if (compiler != null)
				{
					compiler.Dispose();
					compiler = null;
				}
				// The getters still return "" or "localhost" for these nulled fields.
				enable = null;
				opcServer = null;
				remotePC = null;
				syncWrite = null;
				status = null;
				statusRead = null;
				statusWrite = null;
				foreground = null;
			}

			// The base cleanup runs after this class releases its own members, and only then is
			// the instance marked disposed.
			base.Dispose(disposing);
			disposed = true;
		}

		#endregion

		/// <summary>
		/// Gets the given header of a PropertyInfo (field or property).
		/// </summary>
		/// <param name="name">Property or field name to get PropertyInfo from.</param>
		/// <returns>The PropertyInfo object or null if not existing</returns>
		public System.Reflection.PropertyInfo GetHeaderPropertyInfo(string name)
		{
			string fname;
			// Unknown keys return null. Lookup ignores case because of the dictionary's comparer.
			if (!headerProperties.TryGetValue(name, out fname))
				return null;
			return this.GetType().GetProperty(fname);
		}

		/// <summary>
		/// Updates a document header value.
		/// </summary>
		/// <param name="key">Document property key.</param>
		/// <param name="value">Document property new value.</param>
		public override bool UpdateDocProperty(string key, string value)
		{
			PropertyInfo pi = GetHeaderPropertyInfo(key);
			if (pi == null)
				return false;
			Type type = pi.PropertyType;
			// Every mapped property is a string, so the text passes through unchanged and the
			// setter does any parsing. A null value makes ChangeType return null, and the method
			// reports false.
			object valu = Convert.ChangeType(value, type);
			if (valu == null)
				return false;
			// The before and after text are compared, so the result is true only when the setter
			// actually changed the effective value. For example, UpdateRateString "abc" leaves the
			// rate unchanged and yields false.
			string oldvalue = pi.GetValue(this).ToString();
			pi.SetValue(this, valu);
			string newvalue = pi.GetValue(this).ToString();
			if (oldvalue != newvalue)
			{
				return true;
			}
			return false;
		}

		public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1,
												int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
		{
			// Text without '@' holds no tags and yields nothing. Each line is enumerated on its
			// own, so reported positions are within that line.
			if (string.IsNullOrEmpty(property))
				return;
			if (property.Contains('@'))
			{
				var liens = property.Split('\n').ToList();
				foreach (var item in liens)
				{
					TagEnumerator tagEnumerator = new TagEnumerator(item);
					while (tagEnumerator.MoveNext())
					{
						string tagFull = "";
						string tagSearch = "";
						// Without case sensitivity, both sides are uppercased before comparing.
						if (isCaseSensitive)
						{
							tagFull = tagEnumerator.Current.TagFull;
							tagSearch = searchEntry;
						}
						else
						{
							tagFull = tagEnumerator.Current.TagFull.ToUpper();
							tagSearch = searchEntry.ToUpper();
						}

						// One leading '@' is stripped from both sides, so "@Tank" and "Tank"
						// compare alike.
						if (tagFull.StartsWith('@'.ToString()))
							tagFull = tagFull.Substring(1);

						if (tagSearch.StartsWith('@'.ToString()))
							tagSearch = tagSearch.Substring(1);

						if (isMatchWholeWord)
						{
							// Whole-word mode needs exact equality, or the entry "*" to match
							// every tag. The reported length is the full tag text, while other
							// modes report searchEntry.Length + 1.
							if (tagFull.Equals(tagSearch) || searchEntry == "*")
							{
								// The last constructor argument is false only for the Enable and
								// Sync Write references.
								list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new OPCDAEditorReference(ed.GetReferenceInfo(), tagEnumerator.Current.Position,
									tagEnumerator.Current.TagFull.Length, tagFull, (ed.GetReferenceInfo() != "Enable") && (ed.GetReferenceInfo() != "Sync Write"))));
							}
						}
						else if (tagSearch.StartsWith('@'.ToString()))
						{
							tagSearch = tagSearch.Substring(1);
							if (tagFull.StartsWith(tagSearch) || searchEntry == "@*")
							{
								list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new OPCDAEditorReference(ed.GetReferenceInfo(), tagEnumerator.Current.Position,
									searchEntry.Length + 1, tagFull, (ed.GetReferenceInfo() != "Enable") && (ed.GetReferenceInfo() != "Sync Write"))));
							}
						}
						else if (tagSearch.StartsWith("*") && tagSearch.EndsWith("*"))
						{
							// All '*' characters are removed, so "*ab*" becomes a contains-test
							// for "ab".
							tagSearch = tagSearch.Replace("*", "");
							if (tagFull.Contains(tagSearch))
							{
								list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new OPCDAEditorReference(ed.GetReferenceInfo(), tagEnumerator.Current.Position,
									searchEntry.Length + 1, tagFull, (ed.GetReferenceInfo() != "Enable") && (ed.GetReferenceInfo() != "Sync Write"))));
							}
						}
						else if (tagSearch.StartsWith("*"))
						{
							// A leading '*' means suffix matching: "*01" matches "@Pump01".
							tagSearch = tagSearch.Substring(1);
							if (tagFull.EndsWith(tagSearch))
							{
								list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new OPCDAEditorReference(ed.GetReferenceInfo(), tagEnumerator.Current.Position,
									searchEntry.Length + 1, tagFull, (ed.GetReferenceInfo() != "Enable") && (ed.GetReferenceInfo() != "Sync Write"))));
							}
						}
						else if (tagSearch.EndsWith("*"))
						{
							// A trailing '*' means prefix matching: "Tank*" matches "@Tank1".
							tagSearch = tagSearch.Replace("*", "");
							if (tagFull.StartsWith(tagSearch))
							{
								list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new OPCDAEditorReference(ed.GetReferenceInfo(), tagEnumerator.Current.Position,
									searchEntry.Length + 1, tagFull, (ed.GetReferenceInfo() != "Enable") && (ed.GetReferenceInfo() != "Sync Write"))));
							}
						}
						else
						{
							// An entry with no wildcard matches any tag containing it.
							if (tagFull.Contains(tagSearch) || searchEntry == "*")
							{
								list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new OPCDAEditorReference(ed.GetReferenceInfo(), tagEnumerator.Current.Position,
									searchEntry.Length + 1, tagFull, (ed.GetReferenceInfo() != "Enable") && (ed.GetReferenceInfo() != "Sync Write"))));
							}
						}
					}
					// Each line's enumerator is disposed before the next line is read.
					tagEnumerator.Dispose();
					tagEnumerator = null;
				}
			}
		}

		private void GetFromTagList(List<MessageData> list, string searchEntry, bool isCaseSensitive, bool isMatchWholeWord)
		{
			var doc = FullNameDocument;
			var serverType = ServerType.Opcda.ToString();
			// Lists tag-grid entries for this document under the OPC DA server type.
			foreach (var item in TagsGrid.SearchTagsGrid(serverType, doc))
			{
				// A '@' is added where missing, so SearchTags' '@' gate passes for plain grid
				// names.
				SearchTags(searchEntry, item.StartsWith('@'.ToString()) ? item : '@' + item, list, GetEditorReference("Tags List"), isCaseSensitive, isMatchWholeWord);
			}
		}

		/// <summary>
		/// Gets a new instance of the Editor Reference.
		/// </summary>
		public override EditorReference GetEditorReference()
		{
			return new OPCDAEditorReference();
		}

		/// <summary>
		/// Gets a new instance of the Editor Reference.
		/// </summary>
		public EditorReference GetEditorReference(string info)
		{
			return new OPCDAEditorReference(info);
		}

		/// <summary>
		/// The start of the line of each match, in the order SearchTags reports the matches.
		/// </summary>
		private List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive, bool isMatchWholeWord)
		{
			// Runs the same search on each line and records that line's start offset once per
			// match. The + 1 accounts for the '\n' removed by Split. For "@A\n@BB", the lines
			// start at 0 and 3. It must run before the field is modified, with the same search
			// arguments.
			var offset = 0;
			var offsets = new List<int>();
			foreach (var line in property.Split('\n'))
			{
				var found = new List<MessageData>();
				SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord);
				foreach (var match in found)
					offsets.Add(offset);
				offset += line.Length + 1;
			}

			return offsets;
		}

		public override IList<object> getLogicalObjects()
		{
			// Collects the tags of every manager whose server equals the editor's and whose group
			// ends with this document's full name.
			var myLogicals = new List<object>();
			var managers = TagManager.Managers;
			try
			{
				foreach (var manager in managers.Values)
				{
					var tags = manager.Tags;
					for (int i = 0; i < tags.Count; i++)
					{
						if (tags[i] is ITag tag)
						{
							if (tag.CommUri.Server == Editor.Server && tag.CommUri.Group.EndsWith(this.FullNameDocument))
							{
								myLogicals.Add(tag);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return myLogicals;
		}

		public override string getLogicalObjectDescription(object logicalObject)
		{
			// Tags are described by their name value, and any other object by ToString.
			if (logicalObject is ITag tag)
				return (logicalObject as ITag).Name.ValueString;
			else
				return logicalObject.ToString();
		}

		/// <summary>
		/// Gets the logical objects' icon.
		/// </summary>
		public override BitmapImage getLogicalObjectIcon(object logicalObject)
		{
			// Every logical object gets the same packed communication icon.
			return Res.LoadBmpPackedImage("/Icons/Comm.ico", "OPCDAClientEditor");
		}

		public override Uri getLogicalObjectIconUri(object logicalObject)
		{
			// Returns the URI of that same icon.
			return Res.GetBmpPackedImageUri("/Icons/Comm.ico", "OPCDAClientEditor");
		}
	}
}
