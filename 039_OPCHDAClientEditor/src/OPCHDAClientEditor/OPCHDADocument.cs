using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Editors;
using OPCHDAClientEditor.OPCHDAKernel;
using OPCHDAClientEditor.Controls;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Windows.Threading;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Logic;
using Kernel.Tag;
using Editors.Controls;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Dialogs;
using System.Windows.Controls.Primitives;

namespace OPCHDAClientEditor
{
	[DataContract(Name = "OPCHDADocument", Namespace = "OPCHDAClientEditor")]
	public partial class OPCHDADocument : AbstractDocument, IReferencedObject, IHDADocumentHelper
	{
		FillView m_handler;

		[DataMember(Name = "IsDriverDevice")]
		bool isDriverDevice;

		public OPCHDA_Contract contract;
		static LogicalFactory LogicalFactory = new LogicalFactory();
		ILogicalCompiler compiler;
		private EventHandler m_Saved;
		bool disposed;

		/// <summary>
		/// This event is used to updated all subscribers with the new document data.
		/// </summary>
		public event FillView FillViewEvent
		{
			// Lock-free add: read the current handler, combine, then swap only if no other thread
			// changed the field in between. Otherwise retry with the value CompareExchange
			// returned.
			add
			{
				FillView prev, newEvt, lst;

				lst = this.m_handler;

				do
				{
					prev = lst;
					newEvt = (FillView)Delegate.Combine(prev, value);
					lst = Interlocked.CompareExchange(ref this.m_handler, newEvt, prev);
				}
				while (lst != prev);
			}
			// Mirror of add. Delegate.Remove is retried until the swap is made against the value
			// it was computed from.
			remove
			{
				FillView prev, newEvt, lst;

				lst = this.m_handler;

				do
				{
					prev = lst;
					newEvt = (FillView)Delegate.Remove(prev, value);
					lst = Interlocked.CompareExchange(ref this.m_handler, newEvt, prev);
				}
				while (lst != prev);
			}
		}

		public void RegisterFillViewEvent(FillView handler)
		{
			// While the application is being validated, no view is attached, so registration is
			// ignored.
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}

			// Unregister first so the same handler method is never invoked twice per notification.
			if (m_handler != null)
			{
				UnregisterFillViewEvent(handler);
			}
			FillViewEvent += handler;
		}

		public void UnregisterFillViewEvent(FillView handler)
		{
			if (m_handler == null)
			{
				return;
			}

			// Every subscriber whose method matches the handler's method is removed, whatever
			// object it is bound to. Registering replaces any earlier handler with the same method
			// instead of stacking a second one.
			Delegate[] invocationList = m_handler.GetInvocationList();
			for (int i = 0; i < invocationList.Length; i++)
			{
				Delegate del = invocationList[i];
				if (del.Method == handler.Method)
				{
					FillViewEvent -= (FillView)del;
				}
			}
		}

		public override void Subscribe(IEngine eng, bool activate)
		{
			if (contract.OPCHDASerialization.EnableLogic != null)
			{
				contract.OPCHDASerialization.EnableLogic.Subscribe(eng, this, (int)Editors.ExplorerElement.TypeIcon.Comm, activate);
			}
		}

		public void ClearExpression()
		{
			if (compiler == null)
				return;

			// Unloads the compiled logic from the last BuildDll. Without a build, nothing happens.
			compiler.Unload();
		}
			

		public bool Expression
		{
			// Runs the compiled enable logic. EnableLogic must be set, or this throws.
			get { return contract.OPCHDASerialization.EnableLogic.Execute<bool>(); }
		}

		public void EnableChanged()
		{
			// The result is stored as bool.ToString(), that is "True" or "False", which Validate
			// treats as a literal.
			contract.OPCHDASerialization.Enable = contract.OPCHDASerialization.EnableLogic.Execute<bool>().ToString();
		}

		public OPCHDADocument()
		{
			contract = new OPCHDA_Contract();
			contract.Document = this;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this document is a driver-device document.
		/// </summary>
		public bool IsDriverDevice
		{
			get { return isDriverDevice; }
			set
			{
				if (value == isDriverDevice)
					return;

				isDriverDevice = value;
			}
		}

		public string GetHDADocAction()
		{
			return contract.OPCHDASerialization.Action;
		}

		public string GetServer()
		{
			return contract.OPCHDASerialization.Server;
		}

		public string GetRemotePC()
		{
			return contract.OPCHDASerialization.RemotePC;
		}

		public bool SaveAs(OPCHDAProperties headerProperties, IList<object> originalItems, List<IndexOPCHDAItemWrapper> changedItems,
			List<object> removedItems, string cmd, ref Dictionary<OPCHDAItemProperties, TGAction> tagsToUpdate)
		{
			object temp = null;
			ObservableCollection<OPCHDAItemProperties> itemsList = new ObservableCollection<OPCHDAItemProperties>();

			// For each changed entry, a non-null Wrapper wins over Index. Index is only used to
			// pick from originalItems when it lies within 0..Count-1.
			for (int i = 0; i < changedItems.Count; i++)
			{
				temp = null;
				if (changedItems[i] != null)
				{
					if (changedItems[i].Wrapper != null)
					{
						temp = changedItems[i].Wrapper;
					}
					else if (changedItems[i].Index >= 0 && changedItems[i].Index < originalItems.Count)
					{
						temp = originalItems[changedItems[i].Index];
					}
				}

				// An entry that resolves to no item is skipped.
				if (temp == null)
				{
					continue;
				}

				// Changing each item in changedItemlist to OPCHDAItemWrapper type, and getting selected OPCHDAItemProperties.
				itemsList.Add(temp is OPCHDAItemProperties
					? temp as OPCHDAItemProperties
					: (temp as OPCHDAItemWrapper).ItemAllocator.Selected as OPCHDAItemProperties);

				if (tagsToUpdate != null)
				{
					OPCHDAItemProperties item = itemsList[itemsList.Count - 1];

					// Index -1 marks an item that was not in originalItems, so it gets AddTag. An
					// existing item gets UpdateTag when it had an OldTag, or when it had none but
					// now has a Tag. Otherwise no action is recorded. Dictionary.Add throws if the
					// same item is added twice.
					if (changedItems[i].Index == -1) // New item
					{
						tagsToUpdate.Add(item, TGAction.AddTag);
					}
					else if (!string.IsNullOrEmpty(item.OldTag)) // Already configured item
					{
						tagsToUpdate.Add(item, TGAction.UpdateTag);
					}
					else if (changedItems[i].Index > -1 && string.IsNullOrEmpty(item.OldTag) && !string.IsNullOrEmpty(item.Tag))
					{
						tagsToUpdate.Add(item, TGAction.UpdateTag);
					}
				}
			}

			// Overlaps are checked before anything on the contract is touched, so a rejected edit
			// leaves the document's header and items unchanged.
			if (!VerifyCompetition(itemsList))
			{
				return false;
			}

			// Removed items are wrappers and are queued for DeleteTag.
			if (tagsToUpdate != null)
			foreach (var rItem in removedItems)
			{
				tagsToUpdate.Add((rItem as OPCHDAItemWrapper).ItemAllocator.Selected as OPCHDAItemProperties, TGAction.DeleteTag);
			}

			//Change Server property
			contract.OPCHDASerialization.Server = headerProperties.Server;

			//Change RemotePC property
			contract.OPCHDASerialization.RemotePC = headerProperties.RemotePC;

			//Change Trigger property
			contract.OPCHDASerialization.Trigger = headerProperties.Trigger;

			//Change Action property
			contract.OPCHDASerialization.Action = headerProperties.Action;

			//Change Enable property
			contract.OPCHDASerialization.Enable = headerProperties.Enable;

			//Change EnableLogic property
			contract.OPCHDASerialization.EnableLogic = headerProperties.EnableLogic;

			//Clean itemsList after changes have been saved.
			contract.OPCHDASerialization.ItemsList.Clear();

			//Add all items to opc_server
			foreach (OPCHDAItemProperties item in itemsList)
			{
				contract.OPCHDASerialization.ItemsList.Add(item);
			}

			// Only "Save" and "SaveAll" write in place. Any other command goes through SaveAs.
			if (cmd == "Save" || cmd == "SaveAll")
			{
				Save();
			}
			else
			{
				SaveAs();
			}

			// SaveCancel is read after saving, so a cancelled dialog reports failure even though
			// the contract already holds the new values.
			if (SaveCancel)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rejects item sets whose tags collide, counting every array element an item covers.
		/// Example: Tag "Area.Val[3]" with NumValues 4 claims "Area.Val[3]" plus "Area.Val[4]",
		/// "Area.Val[5]" and "Area.Val[6]". A second item on "Area.Val[5]" is then refused.
		/// </summary>
		public bool VerifyCompetition(ObservableCollection<OPCHDAItemProperties> itemsList)
		{		
			bool result = true;
			string tagWithoutIndex = "";
			List<string> tags = new List<string>();

			foreach (OPCHDAItemProperties item in itemsList)
			{
				// An exact repeat of a tag string is a collision.
				if (!tags.Contains(item.Tag))
				{
					tags.Add(item.Tag);
				}
				else
				{
					CustomMessageBox.Show(StringTable.HdaCompetitionsItemsOPCHDADoc, StringTable.Warning);
					return false;
				}

				int minArrayIndex = -1;

				// An index counts only when the last '[' comes after the last '.', so brackets in
				// an earlier path segment are kept as part of the name.
				if (item.Tag.Contains("[") && item.Tag.LastIndexOf('[') > item.Tag.LastIndexOf('.')) // Try to verify if has any arrays
				{
					// Multi-dimensional indexes such as "[1,2]" are refused.
					if (item.Tag.Substring(item.Tag.LastIndexOf('[') + 1, item.Tag.LastIndexOf(']') - item.Tag.LastIndexOf('[') - 1).Contains(","))
					{
						CustomMessageBox.Show(StringTable.HDADimensionError);
						return false;
					}
					// Splitting "A[3]" on the brackets gives "A", "3" and "", so Length-2 = 1
					// selects "3". A non-numeric index makes the check fail without a message.
					int len = (item.Tag.Split(new char[] { '[', ']' }).Length - 2);
					if ((len >= 0) && (!Int32.TryParse(item.Tag.Split(new char[] { '[', ']' })[len], out minArrayIndex)))
					{
						return false;
					}
					tagWithoutIndex = item.Tag.Remove(item.Tag.LastIndexOf('['));
				}
				else
				{
					tagWithoutIndex = item.Tag;
				}

				// Without an index, minArrayIndex stays -1 and elements start at 0. Example: Tag
				// "X" with NumValues 3 claims "X", "X[0]" and "X[1]". NumValues of 1 or less
				// claims only the tag itself.
				for (int arrayIndex = minArrayIndex + 1; arrayIndex < minArrayIndex + item.NumValues; arrayIndex++)
				{
					string completeArrayTag = tagWithoutIndex + "[" + arrayIndex.ToString() + "]";
					if (!tags.Contains(completeArrayTag))
					{
						tags.Add(completeArrayTag);
					}
					else
					{
						CustomMessageBox.Show(StringTable.HdaCompetitionsItemsOPCHDADoc, StringTable.Warning);
						return false;
					}
				}
			}

			return result;
		}

		override public void Save()
		{
			// The target directory is created so contract.Save cannot fail on a missing folder.
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(this.Path)))
			{
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.Path));
			}

			// The engineering password is filled from project settings only when the document has
			// none. It also requires that no EPHC is set or that the current one validates. The
			// EPHC is refreshed right after.
			if (string.IsNullOrEmpty(this.contract.OPCHDASerialization.EngineeringPassword))
			{
				//  Check if have the permission to save the file
				if (string.IsNullOrEmpty(this.EPHC) || this.ValidateEPHC())
				{
					this.contract.OPCHDASerialization.EngineeringPassword = ProjectSettingsHandler.EngineeringAccessPassword;
					this.contract.OPCHDASerialization.UpdateEPHC();
				}
			}

			// A document without a file has no Path to write to, so the request becomes SaveAs.
			if (!this.HasFile)
			{
				SaveAs();
				return;
			}

			try
			{
				// The enable logic is compiled before the contract is written. If compilation or
				// saving throws, the error is only logged, IsDirty stays true and Saved is not
				// raised.
				this.BuildDll();
				{
					this.contract.Save(this.Path);
					this.IsDirty = false;
				}
				if (m_Saved != null)
				{
					m_Saved(this, null);
				}
			}
			catch (Exception e)
			{
				Logger.Log(LogLevel.MessageSeverity.error, new MessageData(e, FullNameDocument, GetEditorReference()));
			}
		}

		/// <summary>
		/// Marks the document as having a file so base.Save runs without the SaveAs branch this
		/// override takes.
		/// </summary>
		public void SaveForced()
		{
			if (!this.HasFile)
			{
				this.HasFile = true;
			}

			base.Save();
		}

		/// <summary>
		/// Same CompareExchange retry pattern as FillViewEvent, so Saved subscriptions from
		/// different threads are not lost.
		/// </summary>
		override public event EventHandler Saved
		{
			add
			{
				EventHandler prev, newEvt, lst;

				lst = this.m_Saved;

				do
				{
					prev = lst;
					newEvt = (EventHandler)Delegate.Combine(prev, value);
					lst = Interlocked.CompareExchange(ref this.m_Saved, newEvt, prev);
				}
				while (lst != prev);
			}
			remove
			{
				EventHandler prev, newEvt, lst;

				lst = this.m_Saved;

				do
				{
					prev = lst;
					newEvt = (EventHandler)Delegate.Remove(prev, value);
					lst = Interlocked.CompareExchange(ref this.m_Saved, newEvt, prev);
				}
				while (lst != prev);
			}
		}

		/// <summary>
		/// Gets a generic list with all necessary items to the logic editor
		/// </summary>
		/// <returns>A generic list that contains all logical items</returns>
		public override IList<object> getLogicalObjects()
		{
			List<object> logicalObjects = new List<object>();

			// Lists that will keep all ITags and DynamicVectors from TagManagers
			List<ITag> tags = new List<ITag>();
			List<DynamicVector> arrTags = new List<DynamicVector>();

			// Loop that will iterate all Tag Managers
			foreach (TagManager manager in TagManager.Managers.Values)
			{
				IList<object> flatTags = manager.Tags;
				// Loop that will iterate all objects from the IList of Tag Manager
				for (int i = 0; i < flatTags.Count; i++)
				{
					object word = flatTags[i];

					// If it's an ITag, just add it to tags list
					if (word is ITag)
					{
						tags.Add(word as ITag);
					}
					// Otherwise, if it's an AbstractVector
					else if (word is AbstractVector)
					{
						// If too, it's a DynamicVector, just add it to arrTags list
						if (word is DynamicVector)
						{
							arrTags.Add(word as DynamicVector);
						}
						// Otherwise
						else
						{
							// Iterate through the AbstractVector until there's nothing
							(word as AbstractVector).Reset();
							while ((word as AbstractVector).MoveNext())
							{
								object innerWord = (word as AbstractVector).Current;
								// If it's an ITag, just add the ITag to tags lists
								if (innerWord is ITag)
								{
									tags.Add(innerWord as ITag);
								}
								// Else if it's a TagManager, then add all Flat Tags from the InnerVector
								// (One InnerVector can only have Tags or 1 level of InnerVectors)
								else if (innerWord is TagManager)
								{
									foreach (ITag tag in (innerWord as TagManager).FlatTags)
									{
										tags.Add(tag);
									}
								}
							}
						}
					}
					// Otherwhise, if it's a TagManager, Add it to list
					else if (word is TagManager)
					{
						foreach (ITag tag in (word as TagManager).FlatTags)
						{
							tags.Add(tag);
						}
					}
				}
			}


			// Loop to add the ITags contained in the List that was created
			for (int i = 0; i < tags.Count; i++)
			{
				ITag tag = tags[i];

				// Only the last path segment of the group is compared. For example, "Station\\Doc"
				// becomes "Doc". The split also cuts at single '/'.
				string group = tag.CommUri.Group;

				if (group.Contains("\\") || group.Contains("/"))
				{
					string[] temp = group.Split(new char[] { '\\', '/' });
					group = temp[temp.Length - 1];
				}

				// If the server is the same, the FolderPath is not Null or empty and
				// the actual FolderPath or the PreviousStationPath is the same as the path passed
				if (tag.CommUri.Server == "OpcHDA" && group != null && group != "" && group == this.FullNameDocument)
				{
					OPCHDAItemProperties tempOPCHDAItemPropeties =
						new OPCHDAItemProperties(tag.CommUri.Uri, tag.AtomicName);

					// Add the Tag to the logicalObjects List
					logicalObjects.Add(tempOPCHDAItemPropeties);
				}
			}

			// Loop to add the DynamicVectors contained in the list that was created
			for (int i = 0; i < arrTags.Count; i++)
			{
				DynamicVector vector = arrTags[i];

				string group = vector.CommUri.Group;

				if (group.Contains("\\") || group.Contains("/"))
				{
					string[] temp = group.Split(new char[] { '\\', '/' });
					group = temp[temp.Length - 1];
				}


				// If the server is the same, the FolderPath is not Null or empty and
				// the actual FolderPath or the PreviousStationPath is the same as the path passed
				if (vector.CommUri.Server == "OpcHDA" && group != null && group != "" && group == this.FullNameDocument)
				{
					OPCHDAItemProperties tempOPCHDAItemPropeties =
						new OPCHDAItemProperties(vector.CommUri.Uri, vector.AtomicName);

					// Add the Tag to the logicalObjects List
					logicalObjects.Add(tempOPCHDAItemPropeties);
				}
			}

			return logicalObjects;
		}

		public override string getLogicalObjectDescription(object logicalObject)
		{
			if (logicalObject is AbstractOPCHDA)
			{
				return ((AbstractOPCHDA)logicalObject).ItemsList.ToString();
			}
			else if (logicalObject is OPCHDAItemProperties)
			{
				return string.Format("{0} - {1}", ((OPCHDAItemProperties)logicalObject).Tag, ((OPCHDAItemProperties)logicalObject).Item);
			}
			return logicalObject.ToString();
		}

		public override BitmapImage getLogicalObjectIcon(object logicalObject)
		{
			return Res.LoadBmpPackedImage("/Icons/Comm.ico", "OPCDAClientEditor");
		}

		public override System.Uri getLogicalObjectIconUri(object logicalObject)
		{
			return Res.GetBmpPackedImageUri("/Icons/Comm.ico", "OPCDAClientEditor");
		}

		/// <summary>
		/// Finds, and with replace renames, tag references in item initial tags, start and end date
		/// tags, the Enable expression and the Trigger. Matches are detected by comparing the list
		/// size before and after each SearchTags call.
		/// </summary>
		public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
		{
			List<MessageData> returnValue = new List<MessageData>();
			// delimiter character
			char delimiter = '@';
			// control variable to know if 1 or more tags were renamed
			bool outReplace = false;
			// control variable to know the size of a list
			int previousSize = 0;

			// TagManager memory
			List<ITag> tags = new List<ITag>();
			List<DynamicVector> arrTags = new List<DynamicVector>();

			// Fill the TagsMaps with the used Tags
			foreach (var tagMan in TagManager.TagsMap.Values)
			{
				// If the object is a tag
				if (tagMan is ITag)
				{
					// Add the tag to the tags list
					tags.Add(tagMan as ITag);
				}
				// If the object is a AbstractVector
				else if (tagMan is AbstractVector)
				{
					// But is really a DynamicVector
					if (tagMan is DynamicVector)
					{
						// Add the DynamicVector to the arrTags list
						arrTags.Add(tagMan as DynamicVector);
					}
					// It's a static vector
					else
					{
						// Iterate thhrough the vector until there's nothing to iterate
						(tagMan as AbstractVector).Reset();
						while ((tagMan as AbstractVector).MoveNext())
						{
							//Get the current object
							object temp = (tagMan as AbstractVector).Current;
							// If temp is a tag, add it to the list of Tags
							if (temp is ITag)
							{
								tags.Add(temp as ITag);
							}
							// Else if it's a TagManager, add all the Flat Tags to the list
							// (An InnerVector can only have Tags or 1 level of InnerVectors)
							else if (temp is TagManager)
							{
								foreach (var tagMan2 in (temp as TagManager).FlatTags)
								{
									tags.Add(tagMan2);
								}
							}
						}
					}
				}
				// If the object is a TagManager
				else if (tagMan is TagManager)
				{
					// Add all the Flat Tags to the Tags List
					foreach (var tagMan2 in (tagMan as TagManager).FlatTags)
					{
						tags.Add(tagMan2);
					}
				}
			}

			List<TagManager> tagManagers = new List<TagManager>(); // Store the modified Tag Managers

			// Loop to iterate the arrTag List
			foreach (var tag in arrTags)
			{
				string group = tag.CommUri.Group;

				if (group.Contains("\\") || group.Contains("/"))
				{
					string[] temp = group.Split(new char[] { '\\', '/' });
					group = temp[temp.Length - 1];
				}

				//If the Tag is from this editor
				if (tag.CommUri.Server == "OpcHDA" && group != null && group != "")
				{
					HdaURI url = new HdaURI(tag.CommUri.Uri);

					// Search the tag in item InitialTag
					previousSize = returnValue.Count;

					// The initial tag is searched only for tags of this document. The start and
					// end date names are searched for any "OpcHDA" tag that has a group.
					if (this.FullNameDocument == group)
					{
						this.SearchTags(searchEntry, url.InitialTag.Contains(delimiter) ? url.InitialTag : delimiter + url.InitialTag,
							returnValue, GetEditorReference("Tag"), isCaseSensitive, isMatchWholeWord);
					}
					
					if (returnValue.Count > previousSize)
					{
						if (replace)
						{
							outReplace = true;
							// Renaming rewrites the URI part and writes the whole URI back. The
							// owning manager is collected so it can be saved afterwards.
							url.InitialTag = newName;
							tag.Comm = url.Uri;
							tagManagers.Add(TagManager.GetManagerFromTagName(tag.AtomicName));
						}
						(returnValue[returnValue.Count - 1].m_Reference as OPCHDAEditorReference).Tag = url.InitialTag;
					}

					// Start time and End time
					if (url.IndexStartDate == 1)
					{
						// Search the tag in item StartDate
						previousSize = returnValue.Count;

						this.SearchTags(searchEntry, url.StartDateTagName.Contains(delimiter.ToString()) ? url.StartDateTagName : delimiter + url.StartDateTagName,
							returnValue, GetEditorReference("Start Time"), isCaseSensitive, isMatchWholeWord);

						if (returnValue.Count > previousSize)
						{
							if (replace)
							{
								outReplace = true;
								url.StartDateTagName = newName;
								tag.Comm = url.Uri;
								tagManagers.Add(TagManager.GetManagerFromTagName(tag.AtomicName));
							}
							(returnValue[returnValue.Count - 1].m_Reference as OPCHDAEditorReference).Tag = url.InitialTag;
						}
					}
					if (url.IndexEndDate == 1)
					{
						// Search the tag in item EndDate
						previousSize = returnValue.Count;

						this.SearchTags(searchEntry, url.EndDateTagName.Contains(delimiter.ToString()) ? url.EndDateTagName : delimiter + url.EndDateTagName,
							returnValue, GetEditorReference("End Time"), isCaseSensitive, isMatchWholeWord);

						if (returnValue.Count > previousSize)
						{
							if (replace)
							{
								outReplace = true;
								url.EndDateTagName = newName;
								tag.Comm = url.Uri;
								tagManagers.Add(TagManager.GetManagerFromTagName(tag.AtomicName));
							}
							(returnValue[returnValue.Count - 1].m_Reference as OPCHDAEditorReference).Tag = url.InitialTag;
						}
					}
				}
			}
			// Do the same process but for the Tags List
			foreach (var tag in tags)
			{
				string group = tag.CommUri.Group;

				if (group.Contains("\\") || group.Contains("/"))
				{
					string[] temp = group.Split(new char[] { '\\', '/' });
					group = temp[temp.Length - 1];
				}

				//If the Tag is from this editor
				if (tag.CommUri.Server == "OpcHDA" && group != null && group != "")
				{
					//Get the uri of the tag
					HdaURI url = new HdaURI(tag.CommUri.Uri);

					// Search the tag in item InitialTag
					previousSize = returnValue.Count;

					if (this.FullNameDocument == group)
					{
						this.SearchTags(searchEntry, url.InitialTag.Contains(delimiter) ? url.InitialTag : delimiter + url.InitialTag,
							returnValue, GetEditorReference("Tag"), isCaseSensitive, isMatchWholeWord);
					}
					
					if (returnValue.Count > previousSize)
					{
						if (replace)
						{
							outReplace = true;
							url.InitialTag = newName;
							tag.Comm.Value = url.Uri;
							tagManagers.Add(TagManager.GetManagerFromTagName(tag.AtomicName));
						}
						(returnValue[returnValue.Count - 1].m_Reference as OPCHDAEditorReference).Tag = url.InitialTag;
					}

					// Start time and End time
					if (url.IndexStartDate == 1)
					{
						// Search the tag in item StartDate
						previousSize = returnValue.Count;

						this.SearchTags(searchEntry, url.StartDateTagName.Contains(delimiter.ToString()) ? url.StartDateTagName : delimiter + url.StartDateTagName,
							returnValue, GetEditorReference("Start Time"), isCaseSensitive, isMatchWholeWord);

						if (returnValue.Count > previousSize)
						{
							if (replace)
							{
								outReplace = true;
								url.StartDateTagName = newName;
								tag.Comm.Value = url.Uri;
								tagManagers.Add(TagManager.GetManagerFromTagName(tag.AtomicName));
							}
							(returnValue[returnValue.Count - 1].m_Reference as OPCHDAEditorReference).Tag = url.InitialTag;
						}
					}
					if (url.IndexEndDate == 1)
					{
						// Search the tag in item EndDate
						previousSize = returnValue.Count;

						this.SearchTags(searchEntry, url.EndDateTagName.Contains(delimiter.ToString()) ? url.EndDateTagName : delimiter + url.EndDateTagName,
							returnValue, GetEditorReference("End Time"), isCaseSensitive, isMatchWholeWord);

						if (returnValue.Count > previousSize)
						{
							if (replace)
							{
								outReplace = true;
								url.EndDateTagName = newName;
								tag.Comm.Value = url.Uri;
								tagManagers.Add(TagManager.GetManagerFromTagName(tag.AtomicName));
							}
							(returnValue[returnValue.Count - 1].m_Reference as OPCHDAEditorReference).Tag = url.InitialTag;
						}
					}
				}
			}

			if ((contract != null) && (contract.OPCHDASerialization != null))
			{
				// Enable is searched only if it contains a tag, so literal values are skipped.
				if (contract.OPCHDASerialization.Enable.Contains(delimiter))
				{
					previousSize = returnValue.Count;
					SearchTags(searchEntry, contract.OPCHDASerialization.Enable, returnValue, GetEditorReference("Enable"),
						isCaseSensitive, isMatchWholeWord);
					if (replace && returnValue.Count > previousSize)
					{
						outReplace = true;
						// Every match is rewritten, last first, so the columns of the earlier ones stay
						// valid. The character at Column is kept, the following Length-1 characters are
						// replaced by newName. Column counts within its line, so the start of that line
						// is added.
						List<int> lineOffsets = GetMatchLineOffsets(searchEntry, contract.OPCHDASerialization.Enable, "Enable", isCaseSensitive, isMatchWholeWord);
						for (int i = returnValue.Count - 1; i >= previousSize; i--)
						{
							OPCHDAEditorReference tempReference = returnValue[i].m_Reference as OPCHDAEditorReference;
							int lineOffset = lineOffsets[i - previousSize];
							contract.OPCHDASerialization.Enable = contract.OPCHDASerialization.Enable.Remove(lineOffset + tempReference.Column + 1, tempReference.Length - 1);
							contract.OPCHDASerialization.Enable = contract.OPCHDASerialization.Enable.Insert(lineOffset + tempReference.Column + 1, newName);
						}
					}
				}
				previousSize = returnValue.Count;
				SearchTags(searchEntry, contract.OPCHDASerialization.Trigger.Contains(delimiter) ? contract.OPCHDASerialization.Trigger : delimiter + contract.OPCHDASerialization.Trigger, returnValue,
					GetEditorReference("Trigger"), isCaseSensitive, isMatchWholeWord);

				if (replace && returnValue.Count > previousSize)
				{
					outReplace = true;
					// The trigger holds a single tag name, so a match replaces it whole.
					contract.OPCHDASerialization.Trigger = newName;
				}
			}

			// Refresh the visuals with the new names
			if (outReplace)
			{
				// RefreshFillViewEvent saves the document and then updates views. It runs on the
				// dispatcher of the calling thread.
				Dispatcher.CurrentDispatcher.Invoke(RefreshFillViewEvent);
			}

			// Serializate all modified tag managers
			if (outReplace && tagManagers.Count > 0)
			{
				// A manager appears once per replacement, so it may be saved several times. The
				// lock keeps concurrent saves of one manager apart.
				foreach (var tagMan in tagManagers)
				{
					Dispatcher.CurrentDispatcher.Invoke(
						delegate
						{
							lock (tagMan)
							{
								tagMan.Save();
							}
						});
				}

				// Empty tagManagers
				tagManagers.Clear();
			}

			// Remove all repetead tag references
			if (returnValue.Count > 1)
			{
				List<MessageData> tempreturnValue = new List<MessageData>();
				tempreturnValue.Add(returnValue[0]);
				for (int i = 1; i < returnValue.Count; i++)
				{
					if (returnValue[i].m_sMessage.ToString() != returnValue[i - 1].m_sMessage.ToString())
					{
						tempreturnValue.Add(returnValue[i]);
					}
				}
				returnValue = tempreturnValue;
			}

			return returnValue;
		}

		public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord,
			int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
		{
			if (string.IsNullOrEmpty(property) && property.Contains('@'))
				return;

			// Each line of a multi-line property is scanned on its own.
			List<string> lst = property.Split('\n').ToList();
			foreach (var item in lst)
			{
				TagEnumerator tagsEnumerator = new TagEnumerator(item);

				while (tagsEnumerator.MoveNext())
				{
					string currentValue = "";
					string searchEntryValue = "";
					//CHECK IF should be  Case Sensetive True OR False
					if (isCaseSensitive)
					{
						currentValue = tagsEnumerator.Current.TagFull;
						searchEntryValue = searchEntry;
					}
					else
					{
						currentValue = tagsEnumerator.Current.TagFull.ToUpper();
						searchEntryValue = searchEntry.ToUpper();
					}

					//CHECK IF the currentValue and searchEntryValue start with '@'
					//TO REMOVE '@'
					if (currentValue.StartsWith('@'))
					{
						//REMOVE '@'
						currentValue = currentValue.Substring(1);
					}
					if (searchEntryValue.StartsWith('@'))
					{
						//REMOVE '@'
						searchEntryValue = searchEntryValue.Substring(1);
					}

					//CHECK IF (MatchWholeWord)
					//ADD the MessageData in the List
					if (isMatchWholeWord)
					{
						// A whole-word match needs equality, or the entry "*" matches every tag.
						if (currentValue.Equals(searchEntryValue) || (searchEntry == "*"))
						{
							// The last argument is false only for Enable references.
							list.Add(CreateTagReference(tagsEnumerator.Current.TagFull,
								new OPCHDAEditorReference((ed as OPCHDAEditorReference).OPCHDAId, tagsEnumerator.Current.Position, tagsEnumerator.Current.TagFull.Length,
								(ed as OPCHDAEditorReference).m_sInfo, ed.GetReferenceInfo() == "Enable" ? false : true)));
						}

					}
					//Else ADD the MessageData in the List
					else
					{
						//CHECK IF the searchEntryValue start with '@'
						//TO Remove the First '@'
						//AND SearchFilter will be start by searchEntryValue
						if (searchEntryValue.StartsWith('@' + ""))
						{
							searchEntryValue = searchEntryValue.Substring(1);

							// Non-bitwise '|' evaluates both operands. "@*" matches every tag.
							if (currentValue.StartsWith(searchEntryValue) | searchEntry == "@*")
							{
								list.Add(CreateTagReference(tagsEnumerator.Current.TagFull,
									new OPCHDAEditorReference((ed as OPCHDAEditorReference).OPCHDAId, tagsEnumerator.Current.Position, searchEntry.Length + 1,
									(ed as OPCHDAEditorReference).m_sInfo, ed.GetReferenceInfo() == "Enable" ? false : true)));
							}
						}
						//CHECK IF
						//THE '*' on the beginning and on the end
						//AND SearchFilter will be Contains of searchEntryValue
						else if (searchEntryValue.StartsWith("*") && searchEntryValue.EndsWith("*"))
						{
							searchEntryValue = searchEntryValue.Replace("*", "");
							if (currentValue.Contains(searchEntryValue))
							{
								list.Add(CreateTagReference(tagsEnumerator.Current.TagFull,
									new OPCHDAEditorReference((ed as OPCHDAEditorReference).OPCHDAId, tagsEnumerator.Current.Position, searchEntry.Length + 1,
									(ed as OPCHDAEditorReference).m_sInfo, ed.GetReferenceInfo() == "Enable" ? false : true)));
							}
						}
						//Check '*' IF it's only  start '*'
						//WITHOUT '*' in the end of the searchEntryValue
						//AND SearchFilter will endsWith of searchEntryValue
						else if (searchEntryValue.StartsWith("*"))
						{
							searchEntryValue = searchEntryValue.Substring(1);
							if (currentValue.EndsWith(searchEntryValue))
							{
								list.Add(CreateTagReference(tagsEnumerator.Current.TagFull,
									new OPCHDAEditorReference((ed as OPCHDAEditorReference).OPCHDAId, tagsEnumerator.Current.Position, searchEntry.Length + 1,
									(ed as OPCHDAEditorReference).m_sInfo, ed.GetReferenceInfo() == "Enable" ? false : true)));
							}
						}
						//Check '*' IF it's only  END '*'
						//AND SearchFilter will beginsWith of searchEntryValue
						else if (searchEntryValue.EndsWith("*"))
						{
							searchEntryValue = searchEntryValue.Replace("*", "");
							if (currentValue.StartsWith(searchEntryValue))
							{
								list.Add(CreateTagReference(tagsEnumerator.Current.TagFull,
									new OPCHDAEditorReference((ed as OPCHDAEditorReference).OPCHDAId, tagsEnumerator.Current.Position, searchEntry.Length + 1,
									(ed as OPCHDAEditorReference).m_sInfo, ed.GetReferenceInfo() == "Enable" ? false : true)));
							}
						}
						//all field will beginsWith of searchEntryValue AND ALL
						//SearchFilter will Contains of searchEntryValue OR IF searchEntryValue IS EQUAL ALL
						//ADD the MessageData in the List
						else if (currentValue.Contains(searchEntryValue) || (searchEntry == "*"))
						{
							list.Add(CreateTagReference(tagsEnumerator.Current.TagFull,
								new OPCHDAEditorReference((ed as OPCHDAEditorReference).OPCHDAId, tagsEnumerator.Current.Position, searchEntry.Length + 1,
								(ed as OPCHDAEditorReference).m_sInfo, ed.GetReferenceInfo() == "Enable" ? false : true)));
						}
					}
				}
				tagsEnumerator.Dispose();
				tagsEnumerator = null;
			}
		}

		///<summary>
		/// This method returns the default reference to this editor
		///</summary>
		public override EditorReference GetEditorReference()
		{
			return new OPCHDAEditorReference();
		}
		///<summary>
		/// This method returns the reference for this editor
		///</summary>
		public EditorReference GetEditorReference(string info)
		{
			return new OPCHDAEditorReference(info);
		}

		/// <summary>
		/// The start of the line of each match, in the order SearchTags reports the matches.
		/// </summary>
		private List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive, bool isMatchWholeWord)
		{
			int offset = 0;
			List<int> offsets = new List<int>();
			foreach (string line in property.Split('\n'))
			{
				List<MessageData> found = new List<MessageData>();
				SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord);
				foreach (MessageData match in found)
					offsets.Add(offset);
				offset += line.Length + 1;
			}

			return offsets;
		}

		///<summary>
		/// This method returns the reference for this editor
		///</summary>
		public EditorReference GetEditorReference(string info, System.Guid id)
		{
			return new OPCHDAEditorReference(info, id);
		}

		public override bool Validate(ref List<MessageData> errors, bool detailedValition)
		{
			bool returnValue = base.Validate(ref errors, detailedValition);

			// Validate Enable property
			if (!string.IsNullOrEmpty(contract.OPCHDASerialization.Enable))
			{
				if (!(contract.OPCHDASerialization.Enable.ToUpper().Equals("TRUE")))
				{
					if (!(contract.OPCHDASerialization.Enable.ToUpper().Equals("FALSE")))
					{
						TagEnumerator tagsEnumerator = new TagEnumerator(contract.OPCHDASerialization.Enable);
						while (tagsEnumerator.MoveNext())
						{
							if (tagsEnumerator.Current != null)
							{
								KeyValuePair<EnumTagStringErrors, string> ErrorCode = tagsEnumerator.Current.ErrorCode;

								if (ErrorCode.Key != EnumTagStringErrors.NoError)
								{
									errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", ErrorCode.Key, ErrorCode.Value), Name, "Enable"), FullNameDocument, GetEditorReference("Enable")));
									returnValue = false;
								}
							}
						}
						tagsEnumerator.Dispose();
						tagsEnumerator = null;
					}
				}
			}

			if (!string.IsNullOrEmpty(contract.OPCHDASerialization.Trigger))
			{

				// The trigger is checked as one tag: every '@' is removed and exactly one is
				// prefixed.
				TagEnumerator tagsEnumerator = new TagEnumerator("@" + contract.OPCHDASerialization.Trigger.Replace("@", ""));

				while (tagsEnumerator.MoveNext())
				{
					if (tagsEnumerator.Current != null)
					{
						KeyValuePair<EnumTagStringErrors, string> ErrorCode = tagsEnumerator.Current.ErrorCode;

						if (ErrorCode.Key != EnumTagStringErrors.NoError)
						{
							errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", ErrorCode.Key, ErrorCode.Value), Name, "Trigger"), FullNameDocument, GetEditorReference("Trigger")));
							returnValue = false;
						}
					}
				}
				tagsEnumerator.Dispose();
				tagsEnumerator = null;
			}

			return returnValue;
		}

		/// <summary>
		/// A new compiler is created on every build. EnableLogic is refreshed from the compiled
		/// group name before it is added as a unit.
		/// </summary>
		override public bool BuildDll(bool isRuntime = false)
		{
			this.compiler = OPCHDADocument.LogicalFactory.CreateCompiler(true);

			this.compiler.GenerateDll = true;

			contract.OPCHDASerialization.UpdateEnableLogic(Paths.ReturnCompiledGroupName(FullName, Editor.DocDirectory));

			this.compiler.Units.Add(contract.OPCHDASerialization.EnableLogic);
			this.compiler.Name = Name;
			this.compiler.Path = Folder;

			// At runtime, an existing "SmartView.CustomLogic.<Name>.dll" in the folder is loaded
			// instead of being recompiled.
			if (isRuntime)
			{
				if (File.Exists(System.IO.Path.Combine(this.Folder, "SmartView.CustomLogic." + this.Name) + ".dll"))
				{
					return this.compiler.Load();
				}
			}

			return this.compiler.Compile();

		}

		/// <summary>
		/// Frees all resources used by this instance.
		/// </summary>
		/// <param name="disposing">Whether to free managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls return here. After the first call, compiler and contract are
			// null.
			if (this.disposed)
			{
				return;
			}

			if (disposing)
			{
				// dispose managed resources here
				if (this.compiler != null)
				{
					this.compiler.Dispose();
					this.compiler = null;
				}

				if (this.contract != null)
				{
					this.contract.Dispose();
					this.contract = null;
				}
			}

			base.Dispose(disposing);

			this.disposed = true;
		}

		private void RefreshFillViewEvent()
		{
			Save();
			if (m_handler != null)
			{
				m_handler(this, false);
			}
		}
	}
}
