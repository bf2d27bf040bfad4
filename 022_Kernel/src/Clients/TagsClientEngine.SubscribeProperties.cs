/*
 * Subscribes tag properties on the tags server and applies the values it returns. FillTagKeys
 * walks a list of tag properties or keys and uses FillTag to register one event per new key in
 * m_Subscriptions. It packs each new key's name and property index into batches whose estimated
 * size stays under 1,500,000. SendSubscribeProperties sends the batches, one thread per batch when
 * there are several, and collects the replies in m_ReceivedPackets. ProcessChangedItems resolves
 * each returned item to a local property, attaches the stored event and sets the value. Reload and
 * SetValueToTagProperties take the same named mutex, so they never overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using Kernel.Engine;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using ServiceCommonTypes;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
	/// <summary>
	/// Represents client side TagsClientEngine class
	/// </summary>
	public partial class TagsClientEngine : AbstractEngine
	{
		#region Methods

		private void FillTagKeys(List<object> tags, List<KeyValuePair<string[], byte[]>> subscribedTagKeys)
		{
			// The index carries over between passes of the outer loop. Each pass builds one batch,
			// and the loop ends once every tag is consumed.
			int index = 0;

			while (index < tags.Count)
			{
				int keysSize = 0;
				int currentKeysSize = 0;
				List<string> tagKeys = new List<string>();
				List<byte> indexes = new List<byte>();
                
                // A tag that would push the batch to the limit breaks out without advancing index,
                // so it opens the next batch. A pass whose tags were all skipped still adds an
                // empty batch.
                while (keysSize < 1500000 && index < tags.Count)
                {
                    Kernel.Tag.IEvent eventObject;
                    object tag = tags[index];
                    string name = "";
                    byte propIndex = 0;
                    FillTag(out eventObject, tag, ref name, ref propIndex);

                    // A null event means the key is already in m_Subscriptions or no event was created;
                    // the tag is skipped and not subscribed again.
                    if (eventObject == null)
                    {
                        name = null;
                        index++;
                        continue;
                    }

                    // The size is estimated as two bytes per character plus four. For example,
                    // "PUMP1" counts 5*2+4 = 14.
                    currentKeysSize = name.Length * 2 + 4;
                    if (keysSize + currentKeysSize < 1500000)
                    {
                        keysSize += currentKeysSize;

                        tagKeys.Add(name);
                        indexes.Add(propIndex);
                        index++;
                    }
                    else
                    {
                        name = null;
                        break;
                    }

                    name = null;
                }

				// The names and property indexes are parallel arrays, so position i in one matches
				// position i in the other.
				subscribedTagKeys.Add(new KeyValuePair<string[], byte[]>(tagKeys.ToArray(), indexes.ToArray()));
			}
		}

		/// <summary>
		/// Builds the TagKey for a tag. For an ITag it uses the upper-cased segment after the first
		/// '/', so "AREA/Pump1" gives "PUMP1". For a vector it uses its upper-cased full name, and
		/// a TagKey is used as it stands. A new event is created and stored only when the key is
		/// not yet subscribed.
		/// </summary>
		private void FillTag(out Kernel.Tag.IEvent eventObject, object tag, ref string name, ref byte propertyIndex)
		{
			ServiceCommonTypes.Tags.TagKey key;

			// The dictionary is created on first use.
			if (m_Subscriptions == null)
				m_Subscriptions = new Dictionary<TagKey, Kernel.Tag.IEvent>();

			key = null;

			if (tag is ITagProperty)
			{
				if (((ITagProperty)tag).Tag != null)
				{
					if (((ITagProperty)tag).Tag is ITag)
					{
						string fullName = ((ITag)((ITagProperty)tag).Tag).Name.ValueString;
						string[] fullNameVal = fullName.Split('/');
						name = fullNameVal[1].ToUpper();
					}
					else if (((ITagProperty)tag).Tag is AbstractVector)
					{
						name = TagManager.GetVectorFullName((DynamicVector)((ITagProperty)tag).Tag).ToUpper();
					}
					else if (((ITagProperty)tag).Tag is TagKey)
					{
						key = (TagKey)((ITagProperty)tag).Tag;

						name = key.Name;
					}
				}

				propertyIndex = ((ITagProperty)tag).Index;

				// A property wrapping an ITag or vector gets a fresh key from the resolved name
				// and the property's own index.
				if (key == null)
					key = new TagKey(name, propertyIndex);
			}
			else if (tag is TagKey)
			{
				key = tag as TagKey;

				name = key.Name;
				propertyIndex = key.PropertyIndex;
			}

			// eventObject comes back null both for an existing key and when CreateEvent gives
			// nothing. In the second case the key is not stored, so a later call can try it again.
			if (!m_Subscriptions.ContainsKey(key))
			{
				eventObject = CreateEvent(EngEventType.Simple, m_EventType);
				if (eventObject != null)
				{
					eventObject.Info = key;
					m_Subscriptions.Add(key, eventObject);
				}
			}
			else
				eventObject = null;
		}

		/// <summary>
		/// With two or more batches, the work runs in parallel. With one batch it is a blocking
		/// call without a deadline, and on failure it logs and calls RestartServers. An empty
		/// request returns an empty list.
		/// </summary>
		private List<ChangedItem> SendSubscribeProperties(List<KeyValuePair<string[], byte[]>> request)
		{
			List<ChangedItem> properties = new List<ChangedItem>();
			if (request.Count > 1)
			{
				// The id keys this call's result list in m_ReceivedPackets, so separate calls do
				// not mix their replies.
				long randomId = GetNextTaskId();
				m_ReceivedPackets.Add(randomId, new List<ChangedItem>());

				using (ThreadingManager threadingManager = new ThreadingManager(DoSendSubscribeProperties, "SendSubscribeProperties Thread"))
				{
					foreach (var b in request)
						threadingManager.CreateThread(ApartmentState.MTA, ThreadPriority.Highest, new object[] { b, randomId });

					threadingManager.Start();
					threadingManager.Join();
				}
				// Join has returned, so every worker is done and the list is read without the
				// lock.
				properties.AddRange(m_ReceivedPackets[randomId]);
				m_ReceivedPackets[randomId].Clear();
				m_ReceivedPackets[randomId] = null;
				m_ReceivedPackets.Remove(randomId);
			}
			else
			{
				foreach (var p in request)
				{
					try
					{
						var bytes = ByteString.CopyFrom(p.Value);
						if (bytes != null)
						{
							var reply = m_TagsServer.Subscribe(
								new SubscribeRequest
								{
									Tags = { p.Key },
									Properties = bytes,
									ViewerId = Program.ProcessGuid
								});
							var items = reply.Items != null ?
								ProtobufConverter.CovertToChangedItems(reply.Items.ToArray()) : new ChangedItem[0];
							properties.AddRange(items);
						}
					}
					catch (Exception ex)
					{
						Logger.LogDumpFile(ex, "SendSubscribeProperties");
						RestartServers();
					}
				}
			}

			return properties;
		}

		/// <summary>
		/// This is the thread body. Its argument is an object array holding a batch and the result
		/// id. Each request has a 60-second deadline. A failed batch is logged and adds nothing to
		/// the results.
		/// </summary>
		private void DoSendSubscribeProperties(object dataObj)
		{
			try
			{
				var obj = dataObj as object[];
				var p = (KeyValuePair<string[], byte[]>)obj[0];
				var randomId = (long)obj[1];

				var reply = m_TagsServer.Subscribe(
					new SubscribeRequest
					{
						Tags = { p.Key },
						Properties = ByteString.CopyFrom(p.Value),
						ViewerId = Program.ProcessGuid
					},
					deadline: DateTime.UtcNow.AddMilliseconds(60000));

				// Several workers append to the same list, so the append is done under a lock on
				// m_ReceivedPackets.
				var locker = m_ReceivedPackets;
				bool lockTaken = false;
				try
				{
					Monitor.Enter(locker, ref lockTaken);
					m_ReceivedPackets[randomId].AddRange(reply.Items != null ?
						ProtobufConverter.CovertToChangedItems(reply.Items.ToArray()) : new ChangedItem[0]);
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(locker);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.DoSendSubscribeProperties");
			}
		}

		/// <summary>
		/// When the viewer tag manager is not running, Key is read as "name;index". For example,
		/// "MOTOR;3" gives MOTOR and property 3, and an unparsable index stays 0. Each processed
		/// item is disposed, and the list is emptied, so the caller's list is empty afterwards.
		/// </summary>
		private void ProcessChangedItems(List<ChangedItem> changedItems)
		{
			for (int i = 0; i < changedItems.Count; i++)
			{
				ChangedItem changedItem = changedItems[i];
				if (changedItem != null && !string.IsNullOrEmpty(changedItem.Key))
				{
					Kernel.Tag.ITagProperty prop = null;
					if (ViewerTagManager.IsRunning)
						prop = ViewerTagManager.GetTagProperty(changedItem.Key, changedItem.PropertyIndex, false);
					else
					{
						string s = changedItem.Key.Split(';')[0];
						byte index = 0;
						byte.TryParse(changedItem.Key.Split(';')[1], out index);
						// Every '@' is removed and one is put in front before the name is
						// enumerated.
						GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + s.Replace('@'.ToString(), ""), null);
						if (tagEnumerator.MoveNext())
						{
							if (tagEnumerator.Current.ErrorCode.Key == 0)
							{
								ITypeString ts = tagEnumerator.FindTag(tagEnumerator.Current);
								if (ts is ITag)
									prop = ((ITag)ts).GetProperty(index);
								else if (ts is DynamicVector)
									prop = ((DynamicVector)ts).Size1;
							}
						}
						tagEnumerator.Dispose();
						tagEnumerator = null;
					}

					ServiceCommonTypes.Tags.TagKey info = new ServiceCommonTypes.Tags.TagKey(changedItem);
					// A value is applied only to keys subscribed through FillTag, whose events are
					// in m_Subscriptions.
					if (prop != null && m_Subscriptions.ContainsKey(info))
					{
						Kernel.Tag.IEvent eventObject = m_Subscriptions[info];
						prop.Subscribe(eventObject, true, false);
						prop.Value = changedItem.Value;
					}

					info = null;
					changedItem.Dispose();
					changedItem = null;
					changedItems[i] = null;
				}
			}
			
			changedItems.Clear();
			changedItems = null;
		}

		/// <summary>
		/// If another holder owns the mutex, the code waits. Servers are stopped, pending items are
		/// cleared under their own lock and persistent tags are reloaded only when the viewer tag
		/// manager is not running. Exceptions are swallowed, and the mutex is released in the
		/// finally block.
		/// </summary>
		protected void Reload()
		{
			bool created;

			Logger.DebugLog(4, "Reload In");

			System.Threading.Mutex mMutex = new System.Threading.Mutex(true, APP_CLIENT_ENGINE_RELOAD, out created);

			if (!created)
				mMutex.WaitOne();

			// _restartingServers is true for the length of the reload.
			_restartingServers = true;

			try
			{
				if (!ViewerTagManager.IsRunning)
				{
					StopServers();

					lock (m_PendingItems)
					{
						m_PendingItems.Clear();
					}

					TagManager.ReloadPersistent("", false);
				}

				OnAppClientEngineReloaded();

				if (!ViewerTagManager.IsRunning)
					RunServers();

				_restartingServers = false;
			}
			catch
			{
			}
			finally
			{
				mMutex.ReleaseMutex();
			}

			Logger.DebugLog(4, "Reload Out");
		}

		/// <summary>
		/// Sends the vector name, index and property map with a 60-second deadline. Nothing is sent
		/// when the tags server is null. A deadline timeout is logged, and any other exception is
		/// dropped without logging.
		/// </summary>
		public void SetValueToTagProperties(string vectorName, int index, Dictionary<string, object> properties)
		{
			bool created;
			System.Threading.Mutex mMutex = new System.Threading.Mutex(true, APP_CLIENT_ENGINE_RELOAD, out created);

			if (!created)
				mMutex.WaitOne();

			try
			{
				if (!IsTagsServerNull)
				{
					m_TagsServer.SetValuesToTagProperties(
						new SetValuesToTagPropertiesRequest
						{
							VectorName = vectorName,
							Index = index,
							Properties = { ProtobufConverter.ConvertToMapField(properties) }
						},
						deadline: DateTime.UtcNow.AddMilliseconds(60000));
				}

				return;
			}
			catch (Grpc.Core.RpcException RPCEx) when (RPCEx.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
			{
				Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RPCEx, "TagsClientEngine.SetValueToTagProperties");
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				mMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// The base start runs first, and then the servers start.
		/// </summary>
		protected override void Starting()
		{
			base.Starting();
			RunServers();
		}

		/// <summary>
		/// The servers stop before the base shutdown runs, the reverse of Starting.
		/// </summary>
		protected override void Stopping()
		{
			StopServers();
			base.Stopping();
		}
        #endregion
    }
}
