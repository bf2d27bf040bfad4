/*
 * Wraps calls to the remote tag service held in m_TagsServer, each sent with a deadline 60000 ms
 * after the call starts. Most methods first check IsEnabledAndIsServerConnected. On failure they
 * log the exception and return a fallback such as an empty string, empty array, null or -1 instead
 * of throwing. IsValidTag, GetManagerNameFromTagName, GetRowStructTypeFromTagName and
 * RetrieveFeederItems each hold their own named Mutex around the remote work, so calls using the
 * same name run one at a time across threads and processes. RetrieveFeederItems gets a serialized
 * list in length-prefixed frames between an Initialize and a Finalize request, then deserializes
 * it with protobuf-net.
 */
using ConfigSuite.ProjectSettings;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using ProtoBuf;
using Google.Protobuf;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;


namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {

		/// <summary>
		/// Returns the size property name for the tag. Both "not connected" and "call failed" give
		/// an empty string, so callers cannot tell those cases apart from an empty reply.
		/// </summary>
		public string GetSizePropertyName(string tagName)
		{
			string result = "";

			if (!IsEnabledAndIsServerConnected())
			{
				result = "";
			}
			else
			{
				try
				{
                    GetSizePropertyNameReply reply = m_TagsServer.GetSizePropertyName(new GetSizePropertyNameRequest {TagName = tagName }, null, DateTime.UtcNow.AddMilliseconds(60000));
                    result = reply.SizePropName;
				}
				catch (Exception ex)
				{
					Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.GetSizePropertieFromName");
					result = "";
				}
			}

			return result;
		}

        /// <summary>
        /// Makes a single GetDynamicSizeProperty request and converts its TagSizeProp with
        /// CovertToChangedItemWithTypeServer. Null means disabled, disconnected, or that the
        /// request or conversion threw.
        /// </summary>
        public ChangedItemWithTypeServer SubscribeDynamicSize(string tagName)
        {
            ChangedItemWithTypeServer result = null;

            if (!IsEnabledAndIsServerConnected())
            {
                result = null;
            }
            else
            {
                try
                {
                    result = m_TagsServer.GetDynamicSizeProperty(new GetDynamicSizePropertyRequest { TagName = tagName }, null, DateTime.UtcNow.AddMilliseconds(60000)).TagSizeProp.CovertToChangedItemWithTypeServer();
                }
                catch (Exception ex)
                {
                    Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.SubscribeDynamicSize");
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// The array created first is always replaced: the fallback is the shared
        /// emptyDynamicTagsNames field, and a success gives the reply's Values. The members string
        /// is passed through unchanged.
        /// </summary>
        public string[] GetTagValues(string tagName, string members)
		{
			string[] result = new string[] { };

			if (!IsEnabledAndIsServerConnected())
			{
				result = emptyDynamicTagsNames;
			}
			else
			{
				try
				{
                    result = (m_TagsServer.GetTagValues(new GetTagValuesRequest { TagName = tagName, Members = members }, null, DateTime.UtcNow.AddMilliseconds(60000))).Values.ToArray();
				}
				catch (Exception ex)
				{
					Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.GetTagValues");
					result = emptyDynamicTagsNames;
				}
			}

			return result;
		}

		/// <summary>
		/// Same fallback pattern as GetTagValues, returning the reply's Members list as an array.
		/// </summary>
		public string[] GetTagMembers(string tagName)
		{
			string[] result = new string[] { };

			if (!IsEnabledAndIsServerConnected())
			{
				result = emptyDynamicTagsNames;
			}
			else
			{
				try
				{
                    GetTagMembersReply reply = m_TagsServer.GetTagMembers(new GetTagMembersRequest { TagName = tagName }, null, DateTime.UtcNow.AddMilliseconds(60000));
                    result = reply.Members.ToArray();
				}
				catch (Exception ex)
				{
					Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.GetTagMember");
					result = emptyDynamicTagsNames;
				}
			}
			
			return result;
		}

		public string GetTagType(string tagName)
		{
			string result = "";

			if (!IsEnabledAndIsServerConnected())
			{
				result = "";
			}
			else
			{
				try
				{
                    result = m_TagsServer.GetTagType(new GetTagTypeRequest { TagName = tagName }, null, DateTime.UtcNow.AddMilliseconds(60000)).TagType;
				}
				catch (Exception ex)
				{
					Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.GetTagType");
					result = "";
				}
			}

			return result;
		}

		/// <summary>
		/// Unlike its neighbours, this method does not check IsEnabledAndIsServerConnected, so it
		/// always tries the remote call. Any exception, including one from a disconnected server,
		/// yields an empty array.
		/// </summary>
		public int[] GetAlarmPropsIndex(string tagName, string prop)
		{
			int[] result = new int[] { };
			try
            {
                result = m_TagsServer.GetAlarmPropsIndex(new GetAlarmPropsIndexRequest { TagName = tagName, Prop = prop }, null, DateTime.UtcNow.AddMilliseconds(60000)).Indexes.ToArray();
			}
			catch (Exception ex)
			{
				Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.GetAlarmPropsIndex");
				result = new int[0];
			}
			return result;
		}

		/// <summary>
		/// Returns an empty list when disabled or disconnected. It returns null when the server
		/// does not report HasOpened, or when reading or deserializing fails.
		/// </summary>
		public List<TagPickerFeederItem> RetrieveFeederItems()
		{
			if (!IsEnabledAndIsServerConnected())
			{
				return new List<TagPickerFeederItem>();
			}

			List<TagPickerFeederItem> retValue = null;

			Mutex serviceValuesFilterMutex = null;

			try
			{
				bool isMutexNewlyCreated = false;
				// With initiallyOwned true, a newly created mutex is already owned by this thread.
				// Otherwise WaitOne blocks until the current holder releases it. In both cases
				// this thread ends up owning it, which the ReleaseMutex in the outer finally
				// relies on.
				serviceValuesFilterMutex = new Mutex(true, "TagsClientEngine_FilterMutex", out isMutexNewlyCreated);

				if (!isMutexNewlyCreated)
				{
					serviceValuesFilterMutex.WaitOne();
				}

                // If the transfer was not opened, nothing is read and Finalize is not sent, so
                // retValue stays null.
                if (m_TagsServer.InitializeRetrieveFeederItems(new InitializeRetrieveFeederItemsRequest(), null, DateTime.UtcNow.AddMilliseconds(60000)).HasOpened)
				{
					MemoryStream _memoryStreamForPacketOperations = null;

					try
					{
						_memoryStreamForPacketOperations = new MemoryStream();
						byte[] frame = null;

						// The first frame is read before the loop. If FileBytes is null the stream
						// is dropped, so the deserialize step is skipped and null is returned.
						ReadFeededItemsReply reply = m_TagsServer.ReadFeededItems(new ReadFeededItemsRequest(), null, DateTime.UtcNow.AddMilliseconds(60000));
                        if (reply.FileBytes != null)
                        {
                            frame = reply.FileBytes.ToByteArray();
                        }
                        else
                        {
                            _memoryStreamForPacketOperations = null;
                        }

                        while (frame != null && frame.Length > 0)
						{
							// |2 Byte Size|Bytes|

							int size = frame[0] << 8;
							size |= frame[1];

							// Each frame carries a 2-byte big-endian length and then the payload.
							// For example, frame[0]=0x01 and frame[1]=0x2C give 256+44=300, so
							// bytes 2 to 301 are appended. A frame shorter than size+2 makes Write
							// throw; the inner catch logs it and retValue stays null.
							_memoryStreamForPacketOperations.Write(frame, 2, size);

							// Frames are requested until FileBytes is null or empty, which ends
							// the transfer.
							reply = m_TagsServer.ReadFeededItems(new ReadFeededItemsRequest(), null, DateTime.UtcNow.AddMilliseconds(60000));
                            if (reply.FileBytes != null)
                            {
                                frame = reply.FileBytes.ToByteArray();
                            }
                            else
                            {
                                frame = null;
                            }
						}

						if (_memoryStreamForPacketOperations != null)
						{
							// Writing left the position at the end, so the stream is rewound
							// before the concatenated payloads are read back as one serialized
							// list.
							_memoryStreamForPacketOperations.Seek(0, SeekOrigin.Begin);

							retValue = Serializer.Deserialize<List<TagPickerFeederItem>>(_memoryStreamForPacketOperations);
						}
					}
					catch (Exception exp)
					{
						Logger.Log(MessageSeverity.error, exp, "TagsClientEngine.RetrieveFeederItems - Internal");
					}
					finally
                    {
                        // Finalize is sent whenever the transfer was opened, even after a read or
                        // deserialize error. If Finalize itself throws, the stream cleanup below
                        // is skipped and the outer catch logs the exception.
                        m_TagsServer.FinalizeRetrieveFeederItems(new FinalizeRetrieveFeederItemsRequest(), null, DateTime.UtcNow.AddMilliseconds(60000));

                        if (_memoryStreamForPacketOperations != null)
						{
							_memoryStreamForPacketOperations.Close();
							_memoryStreamForPacketOperations.Dispose();
							_memoryStreamForPacketOperations = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.RetrieveFeederItems");
			}
			finally
			{
				if (serviceValuesFilterMutex != null)
				{
					// Releases the ownership gained either at construction or through WaitOne.
					// This is skipped if the Mutex constructor threw.
					serviceValuesFilterMutex.ReleaseMutex();
					serviceValuesFilterMutex = null;
				}
			}

			return retValue;
		}

		/// <summary>
		/// Returns the Error text from the server. Disabled or disconnected gives an empty string.
		/// An exception is returned as its Message, so to the caller a failed call looks like a
		/// validation error.
		/// </summary>
		public string IsValidTag(
			string tagName,
			string type,
			bool adressesITag,
			bool acceptTagIndex,
			bool acceptsScreenTag,
			bool acceptsDynamicVector
			)
		{
			string retValue = "";

			if (!IsEnabledAndIsServerConnected())
			{
				retValue = "";
			}
			else
			{
				Mutex serviceValuesFilterMutex = null;

				try
				{
					bool isMutexNewlyCreated = false;
					// The mutex name differs from the one in RetrieveFeederItems, so validation
					// calls do not wait on feeder retrieval.
					serviceValuesFilterMutex = new Mutex(true, "TagsClientEngine_valueRequestMutex", out isMutexNewlyCreated);

					if (!isMutexNewlyCreated)
					{
						serviceValuesFilterMutex.WaitOne();
					}

                    // A null type is sent as an empty string because Google.Protobuf generated
                    // string setters reject null.
                    retValue = m_TagsServer.IsValidTag(new IsValidTagRequest
                    {
                        TagName = tagName,
                        Type = type ?? "",
                        AdressesITag = adressesITag,
                        AcceptTagIndex = acceptTagIndex,
                        AcceptsScreenTag = acceptsScreenTag,
                        AcceptsDynamicVector = acceptsDynamicVector
                    }, null, DateTime.UtcNow.AddMilliseconds(60000)).Error;
				}
				catch (Exception ex)
				{
					retValue = ex.Message;

					Logger.Log(MessageSeverity.error, ex, "TagsClientEngine.IsValidTag");
				}
				finally
				{
					if (serviceValuesFilterMutex != null)
					{
						serviceValuesFilterMutex.ReleaseMutex();
						serviceValuesFilterMutex = null;
					}
				}

			}

			return retValue;
		}

		/// <summary>
		/// Disabled or disconnected returns an empty string, but a failed call returns null, so
		/// callers must handle both.
		/// </summary>
		public string GetManagerNameFromTagName(string tagName)
		{
			string ret_val = "";

			if (!IsEnabledAndIsServerConnected())
			{
				ret_val = "";
			}
			else
			{
				Mutex serviceValuesFilterMutex = null;

				try
				{
					bool isMutexNewlyCreated = false;

					serviceValuesFilterMutex = new Mutex(true, "GetManagerNameFromTagNameClientMutex", out isMutexNewlyCreated);

					if (!isMutexNewlyCreated)
					{
						serviceValuesFilterMutex.WaitOne();
					}

                    ret_val = m_TagsServer.GetManagerNameFromTagName(new GetManagerNameFromTagNameRequest { TagName = tagName }, null, DateTime.UtcNow.AddMilliseconds(60000)).ManagerName;
				}
				catch (Exception exp)
				{
					Logger.Log(MessageSeverity.error, exp, "TagsClientEngine.GetManagerNameFromTag");
					ret_val = null;
				}
				finally
				{
					if (serviceValuesFilterMutex != null)
					{
						serviceValuesFilterMutex.ReleaseMutex();
						serviceValuesFilterMutex = null;
					}
				}
			}

			return ret_val;
		}

        /// <summary>
        /// -1 is the sentinel both when disabled or disconnected and when the remote call fails.
        /// Any other value is whatever RowStructType the server returned.
        /// </summary>
        public Int32 GetRowStructTypeFromTagName(string tagName)
        {
            Int32 intRowStructType = -1;

            if (!IsEnabledAndIsServerConnected())
            {
                intRowStructType = -1;
            }
            else
            {
                Mutex serviceValuesFilterMutex = null;

                try
                {
                    bool isMutexNewlyCreated = false;

                    serviceValuesFilterMutex = new Mutex(true, "GetRowStructTypeFromTagNameClientMutex", out isMutexNewlyCreated);

                    if (!isMutexNewlyCreated)
                    {
                        serviceValuesFilterMutex.WaitOne();
                    }

                    intRowStructType = m_TagsServer.GetRowStructTypeFromTagName(new GetRowStructTypeFromTagNameRequest { TagName = tagName }, null, DateTime.UtcNow.AddMilliseconds(60000)).RowStructType;
                }
                catch (Exception exp)
                {
                    Logger.Log(MessageSeverity.error, exp, "TagsClientEngine.GetRowStructTypeFromTagName");
                    intRowStructType = -1;
                }
                finally
                {
                    if (serviceValuesFilterMutex != null)
                    {
                        serviceValuesFilterMutex.ReleaseMutex();
                        serviceValuesFilterMutex = null;
                    }
                }
            }

            return intRowStructType;
        }
    }
}
