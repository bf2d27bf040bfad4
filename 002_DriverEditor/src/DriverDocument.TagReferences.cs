/*
 * Connects a driver document to the tag system. It lists the tags whose communication address
 * points at this document, subscribes the document's enable logic, property logics and read/write
 * trigger tags to an engine, and finds, and optionally renames, tag references in its texts and
 * tag lists. Subscription resolves a tag name through GeneralTagEnumerator to one tag, a tag
 * manager or a run of elements of a 1-, 2- or 3-dimensional vector, then hands each resulting tag
 * to the per-tag SubscribeTag. That method shares state with its callers through _valueEvent,
 * keyed first by the document Path and then by tag name, so an unsubscribe must use the same Path,
 * tag name and aux as its subscribe. GetTagReferences collects every match in one list and
 * compares its size before and after each search to tell which property matched.
 */
namespace DriverEditor
{
	public partial class DriverDocument
	{
		/// <summary>
		/// False for the OPCDA, OPCUA and OPCHDA driver types and true for every other type.
		/// </summary>
		public bool ShowPort {
			get {
				return Type != Kernel.Helpers.DriverTypes.OPCDA && Type != Kernel.Helpers.DriverTypes.OPCUA && Type != Kernel.Helpers.DriverTypes.OPCHDA;
			}
		}

		/// <summary>
		/// Does nothing when no compiler has been created.
		/// </summary>
		public void ClearExpression()
		{
			if (compiler != null)
				compiler.Unload();
		}

		/// <summary>
		/// A document without enable logic counts as enabled; otherwise the logic is run on each
		/// read, with a null argument, so the result can differ between reads.
		/// </summary>
		public bool IsEnabled {
			get {
				if (enableLogic == null)
					return true;
				return enableLogic.Execute<bool>(null);
			}
		}

		/// <summary>
		/// Re-runs the enable logic and keeps its result in enableDefault; unlike IsEnabled it
		/// needs enableLogic to be set.
		/// </summary>
		public void EnableChanged()
		{
			enableDefault = enableLogic.Execute<bool>(null);
		}

		/// <summary>
		/// Keeps the tags and dynamic vectors whose CommUri has this editor's server and this
		/// document's full name as group. Items that are neither ITag nor DynamicVector, including
		/// those that are not ITypeString and so become null, are skipped. Any exception ends the
		/// scan, and whatever was found up to then is returned.
		/// </summary>
		public override System.Collections.Generic.IList<object> getLogicalObjects()
		{
			System.Collections.Generic.List<object> objects = new System.Collections.Generic.List<object>();
			System.Collections.Generic.Dictionary<string, Kernel.Tag.TagManager> managers = Kernel.Tag.TagManager.Managers;
			try {
				foreach (Kernel.Tag.TagManager manager in managers.Values) {
					System.Collections.Generic.IList<object> tags = manager.Tags;
					for (int index = 0; index < tags.Count; index++) {
						Kernel.Tag.ITypeString item = tags[index] as Kernel.Tag.ITypeString;
						if (item is Kernel.Tag.ITag tag) {
							if (tag.CommUri.Server == Editor.Server && tag.CommUri.Group == FullNameDocument)
								objects.Add(item);
						} else if (item is Kernel.Tag.DynamicVector vector && vector.CommUri.Server == Editor.Server && vector.CommUri.Group == FullNameDocument) {
							objects.Add(item);
						}
					}
				}
			} catch (System.Exception) {
			}
			return objects;
		}

		/// <summary>
		/// Tags are described by their name; any other object falls back to ToString, so the
		/// argument must not be null.
		/// </summary>
		public override string getLogicalObjectDescription(object logicalObject)
		{
			Kernel.Tag.ITag tag = logicalObject as Kernel.Tag.ITag;
			if (tag == null)
				return logicalObject.ToString();
			return tag.Name.ValueString;
		}

		/// <summary>
		/// Every logical object gets the same driver editor icon; the argument is not used.
		/// </summary>
		public override System.Windows.Media.Imaging.BitmapImage getLogicalObjectIcon(object logicalObject)
		{
			return WPFHelpers.Res.LoadBmpPackedImage("/Icons/DriverEditor.ico", "DriverEditor");
		}

		/// <summary>
		/// Same packed resource as getLogicalObjectIcon, returned as a URI instead of a loaded
		/// image.
		/// </summary>
		public override System.Uri getLogicalObjectIconUri(object logicalObject)
		{
			return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/DriverEditor.ico", "DriverEditor");
		}

		/// <summary>
		/// Subscribes, or with activate false unsubscribes, the enable logic, each property logic
		/// and then the trigger tags. The two logic kinds differ only in the third info value:
		/// false for enable, true for properties. Triggers are passed with every index at -1, so a
		/// trigger naming a vector subscribes nothing.
		/// </summary>
		public void Subscribe(Kernel.Engine.IEngine eng, bool activate, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Kernel.Tag.ITagEvent>> _valueEvent)
		{
            enableLogic.Subscribe(eng, new object[] { this, null, false }, 2, activate);
			foreach (System.Collections.Generic.KeyValuePair<int, Kernel.Logic.ILogicalExpr> logic in propsDocumentLogics) {
                logic.Value.Subscribe(eng, new object[] { this, null, true }, 2, activate);
			}
			// A trigger is handled only when it is switched on and has a name. The aux "Write" or
			// "Read" gives its events Id 3 and a key suffix, so a tag used as both triggers keeps
			// two separate events.
			if (IsTriggerWrite && !string.IsNullOrEmpty(TriggerWrite))
				SubscribeTag(eng, activate, _valueEvent, TriggerWrite, "Write", -1, -1, -1, -1);
			if (IsTriggerRead && !string.IsNullOrEmpty(TriggerRead))
				SubscribeTag(eng, activate, _valueEvent, TriggerRead, "Read", -1, -1, -1, -1);
		}

		/// <summary>
		/// Resolves tagName and subscribes each resulting tag through the per-tag overload. Only
		/// the first parsed item is used, and only when it parsed without error. A vector is used
		/// only when the indexes it needs are in range; the index of its last dimension starts a
		/// run along that dimension while the others stay fixed.
		/// </summary>
		public void SubscribeTag(Kernel.Engine.IEngine eng, bool activate, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Kernel.Tag.ITagEvent>> _valueEvent, string tagName, string aux, int startIndex = -1, int middleIndex = -1, int endIndex = -1, int qty = -1)
		{
			string prefix = '@'.ToString();
			string name = tagName;
			// One leading '@' is stripped and then put back, so "Tank" and "@Tank" resolve alike.
			if (name.StartsWith(prefix))
				name = name.Substring(1);
			Kernel.Tag.GeneralTagEnumerator enumerator = new Kernel.Tag.GeneralTagEnumerator(prefix + name, null);
			if (enumerator.MoveNext() && enumerator.Current.ErrorCode.Key == Kernel.Tag.EnumTagStringErrors.NoError) {
				Kernel.Tag.ITypeString found = enumerator.FindTag(enumerator.Current);
				if (found is Kernel.Tag.ITag tag) {
					SubscribeTag(tag, null, eng, activate, _valueEvent, tagName, aux);
				} else if (found is Kernel.Tag.TagManager manager) {
					foreach (Kernel.Tag.ITag managerTag in manager.FlatTags) {
						if (managerTag != null)
							SubscribeTag(managerTag, manager, eng, activate, _valueEvent, tagName, aux);
					}
				} else if (found is Kernel.Tag.Vector1Dim vector1 && startIndex > -1 && startIndex < vector1.GetLength(0)) {
					if (vector1[startIndex] is Kernel.Tag.ITagComm first) {
						// The run length is qty for SNMP services (1 when qty is not positive),
						// otherwise the Length of a TagsGridModbusItem built from the first
						// element's URI and tagName.
						int count = Type == Kernel.Helpers.DriverTypes.SNMP_Services ? (qty > 0 ? qty : 1) : new Editors.Controls.Driver.TagsGridModbusItem(first.CommUri.Uri, tagName).Length;
						// The run is cut at the end of the vector: startIndex 2 and count 3 on a
						// vector of length 4 covers indexes 2 and 3 only.
						for (int index = startIndex; index < count + startIndex && index < vector1.GetLength(0); index++) {
							// The first element decides how the whole run is handled; an element
							// of another kind becomes a null tag, which the per-tag overload
							// ignores, or fails the TagManager test and is skipped.
							if (first is Kernel.Tag.ITag) {
								SubscribeTag(vector1[index] as Kernel.Tag.ITag, first, eng, activate, _valueEvent, tagName, aux);
							} else if (first is Kernel.Tag.TagManager && vector1[index] is Kernel.Tag.TagManager itemManager) {
								foreach (Kernel.Tag.ITag managerTag in itemManager.FlatTags) {
									if (managerTag != null)
										SubscribeTag(managerTag, itemManager, eng, activate, _valueEvent, tagName, aux);
								}
							}
						}
					}
				} else if (found is Kernel.Tag.Vector2Dim vector2 && startIndex > -1 && startIndex < vector2.GetLength(0) && middleIndex > -1 && middleIndex < vector2.GetLength(1)) {
					if (vector2[startIndex, middleIndex] is Kernel.Tag.ITagComm first) {
						int count = Type == Kernel.Helpers.DriverTypes.SNMP_Services ? (qty > 0 ? qty : 1) : new Editors.Controls.Driver.TagsGridModbusItem(first.CommUri.Uri, tagName).Length;
						// As in the 1-dimensional case, but startIndex fixes the row and the run
						// moves along the second dimension from middleIndex.
						for (int index = middleIndex; index < count + middleIndex && index < vector2.GetLength(1); index++) {
							if (first is Kernel.Tag.ITag) {
								SubscribeTag(vector2[startIndex, index] as Kernel.Tag.ITag, first, eng, activate, _valueEvent, tagName, aux);
							} else if (first is Kernel.Tag.TagManager && vector2[startIndex, index] is Kernel.Tag.TagManager itemManager) {
								foreach (Kernel.Tag.ITag managerTag in itemManager.FlatTags) {
									if (managerTag != null)
										SubscribeTag(managerTag, itemManager, eng, activate, _valueEvent, tagName, aux);
								}
							}
						}
					}
				} else if (found is Kernel.Tag.Vector3Dim vector3 && startIndex > -1 && startIndex < vector3.GetLength(0) && middleIndex > -1 && middleIndex < vector3.GetLength(1) && endIndex > -1 && endIndex < vector3.GetLength(2)) {
					if (vector3[startIndex, middleIndex, endIndex] is Kernel.Tag.ITagComm first) {
						int count = Type == Kernel.Helpers.DriverTypes.SNMP_Services ? (qty > 0 ? qty : 1) : new Editors.Controls.Driver.TagsGridModbusItem(first.CommUri.Uri, tagName).Length;
						// Here startIndex and middleIndex stay fixed and the run moves along the
						// third dimension from endIndex.
						for (int index = endIndex; index < count + endIndex && index < vector3.GetLength(2); index++) {
							if (first is Kernel.Tag.ITag) {
								SubscribeTag(vector3[startIndex, middleIndex, index] as Kernel.Tag.ITag, first, eng, activate, _valueEvent, tagName, aux);
							} else if (first is Kernel.Tag.TagManager && vector3[startIndex, middleIndex, index] is Kernel.Tag.TagManager itemManager) {
								foreach (Kernel.Tag.ITag managerTag in itemManager.FlatTags) {
									if (managerTag != null)
										SubscribeTag(managerTag, itemManager, eng, activate, _valueEvent, tagName, aux);
								}
							}
						}
					}
				}
			}
			// The enumerator is disposed whether or not the name resolved to anything.
			enumerator.Dispose();
		}

		/// <summary>
		/// Adds or removes one tag's event under _valueEvent[Path] and subscribes or unsubscribes
		/// tag.Value with it. A null tag does nothing, which lets callers pass unchecked casts.
		/// </summary>
		public void SubscribeTag(Kernel.Tag.ITag tag, Kernel.Tag.ITagComm mainTag, Kernel.Engine.IEngine eng, bool activate, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Kernel.Tag.ITagEvent>> _valueEvent, string tagName, string aux)
		{
			if (tag == null)
				return;
			if (activate) {
				string key = tag.Name.ValueString;
				Kernel.Tag.ITagEvent tagEvent = eng.CreateEvent(Kernel.Engine.EngEventType.TagEvent, Kernel.Tag.TagEventType.Asynchronous) as Kernel.Tag.ITagEvent;
				// Read and Write events get Id 3 and a suffixed key, so tag "Level" with aux
				// "Read" is stored as "Level_Read". "TagChanged" gets Id 1 and the bare name; any
				// other aux keeps the Id from CreateEvent and the bare name.
				if (aux.Equals("Read") || aux.Equals("Write")) {
					tagEvent.Id = 3;
					key = key + "_" + aux;
				} else if (aux.Equals("TagChanged")) {
					tagEvent.Id = 1;
				}
				tagEvent.Tag = tag;
				tagEvent.Aux = aux;
				// Info carries this document and the vector element or manager the tag came from,
				// null for a single tag.
				tagEvent.Info = new object[] { this, mainTag };
				System.Collections.Generic.Dictionary<string, Kernel.Tag.ITagEvent> events;
				// The inner dictionary for this document is made on first use. Subscribing again
				// with the same key replaces the stored event, so only the latest one is found
				// when unsubscribing.
				if (_valueEvent.ContainsKey(Path)) {
					events = _valueEvent[Path];
				} else {
					events = new System.Collections.Generic.Dictionary<string, Kernel.Tag.ITagEvent>();
					_valueEvent.Add(Path, events);
				}
				if (events.ContainsKey(key))
					events[key] = tagEvent;
				else
					events.Add(key, tagEvent);
				tag.Value.Subscribe(tagEvent, activate, false);
				return;
			}
			// Nothing happens when _valueEvent is null or has no entry for Path. The key is
			// rebuilt exactly as above; if it is not stored, tagEvent stays null for the Subscribe
			// call.
			if (_valueEvent != null && _valueEvent.ContainsKey(Path)) {
				Kernel.Tag.ITagEvent tagEvent = null;
				System.Collections.Generic.Dictionary<string, Kernel.Tag.ITagEvent> events = _valueEvent[Path];
				string key = tag.Name.ValueString;
				if (aux.Equals("Read") || aux.Equals("Write"))
					key = key + "_" + aux;
				if (events.ContainsKey(key)) {
					tagEvent = events[key];
					events.Remove(key);
				}
				// The document's entry goes once its last event is removed, so ContainsKey(Path)
				// also tells whether it still has events.
				if (events.Values.Count == 0)
					_valueEvent.Remove(Path);
				tag.Value.Subscribe(tagEvent, activate, false);
			}
		}

		public Kernel.Messages.EditorReference GetEditorReference(string info)
		{
			return new Kernel.Messages.DriverEditorReference(Name, info);
		}

		/// <summary>
		/// The start of the line of each match, in the order SearchTags reports the matches.
		/// </summary>
		private System.Collections.Generic.List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive, bool isMatchWholeWord)
		{
			int offset = 0;
			System.Collections.Generic.List<int> offsets = new System.Collections.Generic.List<int>();
			// Splitting on '\n' leaves any '\r' inside the line, where it counts in the length;
			// the +1 steps over the '\n'. For "ab\n@x" the lines start at 0 and 3.
			foreach (string line in property.Split('\n')) {
				System.Collections.Generic.List<Kernel.Messages.MessageData> found = new System.Collections.Generic.List<Kernel.Messages.MessageData>();
				// Each line is searched as written, without the '@' that GetTagReferences puts in
				// front.
				SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord);
				foreach (Kernel.Messages.MessageData match in found)
					offsets.Add(offset);
				offset += line.Length + 1;
			}
			return offsets;
		}

		public Kernel.Messages.EditorReference GetEditorReference(string info, string tag)
		{
			return new Kernel.Messages.DriverEditorReference(Name, info, tag);
		}

		/// <summary>
		/// Searches the trigger, enable, status and property texts and this driver's tags for
		/// searchEntry, adding one MessageData per match. With replace, a matching trigger or
		/// status is overwritten whole by newName, while Enable and property texts get only the
		/// matched names spliced. Tags themselves are only searched, never renamed here.
		/// </summary>
		public override System.Collections.Generic.List<Kernel.Messages.MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
		{
			System.Collections.Generic.List<Kernel.Messages.MessageData> messages = new System.Collections.Generic.List<Kernel.Messages.MessageData>();
			char prefix = '@';
			System.Collections.Generic.List<Kernel.Tag.ITag> tags = new System.Collections.Generic.List<Kernel.Tag.ITag>();
			bool changed = false;
			// count holds the list size before each search, so messages.Count > count means that
			// search alone added a match.
			int count = messages.Count;
			if (!string.IsNullOrEmpty(TriggerRead)) {
				// A missing '@' is put in front, so TriggerRead "Tank.Level" is searched as
				// "@Tank.Level".
				SearchTags(searchEntry, TriggerRead.StartsWith(prefix.ToString()) ? TriggerRead : prefix.ToString() + TriggerRead, messages, GetEditorReference("TriggerRead"), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
				if (messages.Count > count && replace) {
					changed = true;
					// The whole value becomes newName, not only the matched part.
					TriggerRead = newName;
				}
			}
			count = messages.Count;
			if (!string.IsNullOrEmpty(TriggerWrite)) {
				SearchTags(searchEntry, TriggerWrite.StartsWith(prefix.ToString()) ? TriggerWrite : prefix.ToString() + TriggerWrite, messages, GetEditorReference("TriggerWrite"), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
				if (messages.Count > count && replace) {
					changed = true;
					TriggerWrite = newName;
				}
			}
			count = messages.Count;
			// Enable is searched only when it contains '@'.
			if (Enable != null && Enable.Contains('@')) {
				SearchTags(searchEntry, Enable.StartsWith(prefix.ToString()) ? Enable : prefix.ToString() + Enable, messages, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
				if (replace && messages.Count > count) {
					changed = true;
					// Keeps the character at Column and swaps the Length-1 characters after it for
					// newName. For example, with Column 5 and Length 5, the text from 6 to 9 is
					// removed and newName goes in at 6. Every match is rewritten, last first, so the
					// columns of the earlier matches stay valid. The offsets come from Enable as
					// written, so they pair with the last messages added (a match made only by the
					// '@' put in front for the search comes first and is left alone). Column counts
					// within its line, so the start of that line is added.
					System.Collections.Generic.List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Enable, "Enable", isCaseSensitive, isMatchWholeWord);
					for (int i = lineOffsets.Count - 1; i >= 0; i--) {
						Kernel.Messages.DriverEditorReference reference = (Kernel.Messages.DriverEditorReference)messages[messages.Count - lineOffsets.Count + i].m_Reference;
						Enable = Enable.Remove(lineOffsets[i] + reference.Column + 1, reference.Length - 1);
						Enable = Enable.Insert(lineOffsets[i] + reference.Column + 1, newName);
					}
				}
			}
			count = messages.Count;
			if (!string.IsNullOrEmpty(Status)) {
				SearchTags(searchEntry, Status.StartsWith(prefix.ToString()) ? Status : prefix.ToString() + Status, messages, GetEditorReference("Status"), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
				if (messages.Count > count && replace) {
					changed = true;
					Status = newName;
				}
			}
			foreach (System.Collections.Generic.KeyValuePair<int, Kernel.Logic.ILogicalExpr> logic in propsDocumentLogics) {
				count = messages.Count;
				// Property values are searched only when they contain '@', and their matches are
				// reported under the property's Name.
				string value = GetPropsDocumentValue(logic.Key);
				if (value != null && value.Contains('@')) {
					Objects.Properties.DriverDocumentProperty property = propsDocument[logic.Key];
					SearchTags(searchEntry, value.StartsWith(prefix.ToString()) ? value : prefix.ToString() + value, messages, GetEditorReference(property.Name), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
					if (replace && messages.Count > count) {
						// Splices the property text the same way as Enable, every match, last first,
						// keeping the character at Column. These edits do not set changed.
						System.Collections.Generic.List<int> lineOffsets = GetMatchLineOffsets(searchEntry, property.Value, property.Name, isCaseSensitive, isMatchWholeWord);
						for (int i = lineOffsets.Count - 1; i >= 0; i--) {
							Kernel.Messages.DriverEditorReference reference = (Kernel.Messages.DriverEditorReference)messages[messages.Count - lineOffsets.Count + i].m_Reference;
							property.Value = property.Value.Remove(lineOffsets[i] + reference.Column + 1, reference.Length - 1);
							property.Value = property.Value.Insert(lineOffsets[i] + reference.Column + 1, newName);
						}
					}
				}
			}
			// Only trigger, status and Enable replacements set changed; ApplyPendingFill then runs
			// synchronously through the current thread's Dispatcher.
			if (changed)
				System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(new System.Action(ApplyPendingFill));
			// Tags belong to this driver when their CommUri server is "Driver" and their group is
			// DriverType, a backslash and Name; DriverType "Modbus" and Name "PLC1" give
			// "Modbus\PLC1".
			string group = DriverType + "\\" + Name;
			// Plain tags are gathered and searched after this loop, while tags inside managers,
			// alone or as vector elements, are searched here under "Driver Tags List".
			foreach (object entry in Kernel.Tag.TagManager.TagsMap.Values) {
				if (entry is Kernel.Tag.ITag) {
					tags.Add(entry as Kernel.Tag.ITag);
				} else if (entry is Kernel.Tag.AbstractVector vector) {
					// Reset moves the vector's enumeration back to its start before all its
					// elements are walked.
					vector.Reset();
					while (vector.MoveNext()) {
						object item = vector.Current;
						if (item is Kernel.Tag.ITag) {
							tags.Add(item as Kernel.Tag.ITag);
						} else if (item is Kernel.Tag.TagManager itemManager) {
							foreach (Kernel.Tag.ITag managerTag in itemManager.FlatTags) {
								if (managerTag.CommUri.Server == "Driver" && managerTag.CommUri.Group != null && managerTag.CommUri.Group == group) {
									// A name starting with '@' is used without it; otherwise the
									// manager's name and a dot go in front, so tag "Speed" in
									// manager "Motor" is searched as "@Motor.Speed".
									string tagPath = managerTag.AtomicName.StartsWith(prefix.ToString()) ? managerTag.AtomicName.Substring(1) : itemManager.AtomicName + "." + managerTag.AtomicName;
									SearchTags(searchEntry, prefix.ToString() + tagPath, messages, GetEditorReference("Driver Tags List", tagPath), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
								}
							}
						}
					}
				} else if (entry is Kernel.Tag.TagManager manager) {
					foreach (Kernel.Tag.ITag managerTag in manager.FlatTags) {
						if (managerTag.CommUri.Server == "Driver" && managerTag.CommUri.Group != null && managerTag.CommUri.Group == group) {
							string tagPath = managerTag.AtomicName.StartsWith(prefix.ToString()) ? managerTag.AtomicName.Substring(1) : manager.AtomicName + "." + managerTag.AtomicName;
							SearchTags(searchEntry, prefix.ToString() + tagPath, messages, GetEditorReference("Driver Tags List", tagPath), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
						}
					}
				}
			}
			// Plain tags keep their own name, minus a leading '@', and are reported under "Tags
			// List".
			foreach (Kernel.Tag.ITag tag in tags) {
				if (tag.CommUri.Server == "Driver" && tag.CommUri.Group != null && tag.CommUri.Group == group) {
					new Kernel.Helpers.DriverModbusURI(tag.CommUri.Uri);
					string tagPath = tag.AtomicName.StartsWith(prefix.ToString()) ? tag.AtomicName.Substring(1) : tag.AtomicName;
					SearchTags(searchEntry, prefix.ToString() + tagPath, messages, GetEditorReference("Tags List", tagPath), isCaseSensitive, isMatchWholeWord, -1, -1, -1, -1, -1, -1, -1);
				}
			}
			return messages;
		}
	}
}
