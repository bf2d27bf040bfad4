using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using ProtoBuf;
using Logger = Kernel.Helpers.Logger;


namespace Kernel.Clients
{
	/// <summary>
	/// Client for Communicate gRPC alarms and alarmshist methods and props
	/// </summary>
	public partial class AlarmServiceClients
	{
		private GrpcProto.Protos.Alarms.AlarmsClient _client;
		private readonly string _address;

		public GrpcProto.Protos.Alarms.AlarmsClient Client
		{
			get
			{
				// Lazy creation is not synchronized, so two threads seeing null at once can each
				// build a channel; the last assignment wins.
				if (_client == null)
				{
					var channel = _address == null ? GrpcCertificateHelper.CreateGrpcChannel(false) : GrpcCertificateHelper.CreateGrpcChannel(_address, false);
					_client = new GrpcProto.Protos.Alarms.AlarmsClient(channel);
				}

				return _client;
			}
		}

		#region Alarm Hist

		/// <summary>
		/// Method to get query result for alarmhist table
		/// </summary>
		/// <param name="itemsName">Names of alarms by list</param>
        /// <param name="start">start time as DateTime</param>
        /// <param name="end">end time as DateTime</param>
        /// <param name="id">unique id for the file to help identifier distinct request</param>
        /// <param name="alarmHistFilter">filters as a List of Keyvaluepair as Tagname and SqlParameter list</parame>
        /// <returns>alarm events array</returns>
        public Kernel.Alarm.AlarmHistItem[] getAlarmHistory(List<Tuple<string, AlarmFields>> itemsName, DateTime start, DateTime end, int id, Kernel.Alarm.AlarmHistFilter alarmHistFilter)
		{
			try
			{
				return GetAlarmHistory(itemsName, start, end, id, alarmHistFilter);
			}
			catch (Exception ex)
			{
				// Thread abort and interrupt exceptions are swallowed without logging; every other
				// exception is logged and an empty array is returned.
				if (ex is ThreadAbortException || ex is ThreadInterruptedException) ;
				else Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmEventClientHelper.getAlarmHistory");
			}

			return new AlarmHistItem[0];
		}

        /// <summary>
        /// Method to get query result for alarmhist table
        /// </summary>
        /// <param name="itemsName">Names of alarms by list</param>
        /// <param name="start">start time as DateTime</param>
        /// <param name="end">end time as DateTime</param>
        /// <param name="id">unique id for the file to help identifier distinct request</param>
        /// <param name="alarmHistFilter">filters as a List of Keyvaluepair as Tagname and SqlParameter list</parame>
        /// <returns>alarm events array</returns>
        private Kernel.Alarm.AlarmHistItem[] GetAlarmHistory(List<Tuple<string, Kernel.Alarm.AlarmFields>> itemsName, DateTime start, DateTime end, int id, Kernel.Alarm.AlarmHistFilter alarmHistFilter)
		{
			Mutex mutex = null;
			try
			{
				// The mutex name combines a per-process prefix with the caller's id, so concurrent
				// history reads in this process with the same id run one at a time; a different id
				// runs in parallel. Acquiring ownership at creation means the WaitOne below is
				// only needed when another holder already existed.
				mutex = new Mutex(true, _getAlarmHistoryId + id.ToString(), out var bWait);
				// When the mutex already existed, initial ownership was not granted, so this
				// blocks until the current holder releases it; the finally block must release it
				// on every path or later callers with the same id wait forever.
				if (!bWait) mutex.WaitOne();

				AlarmHistFilterProto alarmHistFilterProto = ProtobufConverter.ConvertListToAlarmItemProto(alarmHistFilter);
                List<AlarmItemProto> alarmItemProto = ProtobufConverter.ConvertListToAlarmItemProto(itemsName);

                // The server returns a handle for a prepared result; a negative id means nothing
                // was prepared and the method falls through to return null. Times are sent as UTC
                // because Timestamp.FromDateTime accepts only UTC kinds.
                var idS = Client.InitializeGetAlarmsItems(new InitializeGetAlarmsItemsRequest() { AlarmItem = { alarmItemProto }, Start = Timestamp.FromDateTime(start.ToUniversalTime()), End = Timestamp.FromDateTime(end.ToUniversalTime()), Filter = alarmHistFilterProto }, null, DateTime.UtcNow.AddMilliseconds(60000)).Id;

				if (idS >= 0)
				{
					MemoryStream ms = null;
					try
					{
						ms = new MemoryStream();
						// read file
						byte[] buffer = null;
						// The result arrives as repeated reads on the same handle until an empty
						// or null chunk; each chunk starts with a two-byte big-endian payload
						// length, so a first byte of 0x01 and second of 0x2C means 300 payload
						// bytes follow.
						ReadGetAlarmsItemsReply reply = Client.ReadGetAlarmsItems(new ReadGetAlarmsItemsRequest() { Id = idS}, null, DateTime.UtcNow.AddMilliseconds(60000));
						if (reply.FileBytes != null)
						{
							buffer = reply.FileBytes.ToByteArray();
						}
						else
						{
							ms = null;
						}
						// An empty first chunk leaves an empty stream, which deserializes to an
						// empty array rather than null.
						while (buffer != null && buffer.Length != 0)
						{
							//mount Int16
							int bufferLenght = buffer[0] << 8;
							bufferLenght |= buffer[1];
							// writing result
							ms.Write(buffer, 2, bufferLenght);

							//read
							reply = Client.ReadGetAlarmsItems(new ReadGetAlarmsItemsRequest() { Id = idS}, null, DateTime.UtcNow.AddMilliseconds(60000));
							if (reply.FileBytes != null)
							{
								buffer = reply.FileBytes.ToByteArray();
							}
							else
							{
								buffer = null;
							}
						}

						if (ms != null)
						{
							ms.Seek(0, SeekOrigin.Begin);
							// The concatenated payloads form one protobuf-net message for the
							// whole array, so it can only be read after every chunk is written and
							// the stream rewound.
							var retVal = Serializer.Deserialize<AlarmHistItem[]>(ms);

							return retVal;
						}
					}
					catch (Exception e)
					{
						Logger.Log(LogLevel.MessageSeverity.ERROR, e, "AlarmServiceClient.GetAlarmHistory - Internal");
					}
					finally
					{
						// finalize
						Client.FinalizeGetAlarmsItems(new FinalizeGetAlarmsItemsRequest() { Id = idS}, null, DateTime.UtcNow.AddMilliseconds(60000));
						if (ms != null)
						{
							ms.Flush();
							ms.Close();
							ms.Dispose();
							ms = null;
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Log(LogLevel.MessageSeverity.ERROR, e, "AlarmServiceClient.GetAlarmHistory");
			}
			finally
			{
				if (mutex != null)
				{
					// Released on the same thread that acquired it, since a Mutex can only be
					// released by its owning thread.
					mutex.ReleaseMutex();
					mutex = null;
				}
			}

			// Null is returned on any failure or negative handle; the public wrapper only
			// substitutes an empty array when an exception escapes, so callers can still receive
			// null.
			return null;
		}
		#endregion

		#region Alarms Events

		/// <summary>
        /// Method to get oldest event saved on table
        /// </summary>
        /// <returns>The oldest date saved on table</returns>
        public DateTime getOldestEvent()
		{
			// On failure the current local time is returned, so callers cannot tell an error apart
			// from history that starts now.
			DateTime result = new DateTime();
            try
            {
                result = Client.getOldestEvent(new getOldestEventRequest(), null, DateTime.UtcNow.AddMilliseconds(60000)).OldestEventDate.ToDateTime();
                // The server sends a UTC timestamp; the result is converted to local time to match
                // the local DateTime values passed to the queries.
                result = result.ToLocalTime();
            }
            catch (Exception ex)
			{
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmEventClientHelper.getOldestEvent");
                result = DateTime.Now;
			}
            return result;
		}

        /// <summary>
        /// Method to get query result for events table
        /// </summary>
        /// <param name="start">start time as DateTime</param>
        /// <param name="end">end time as DateTime</param>
        /// <param name="eventHistFilter">filters as a List of Keyvaluepair as Tagname and SqlParameter list</parame>
        /// <returns>alarm events array</returns>
        public EventItem[] getEvents(DateTime start, DateTime end, AlarmHistFilter eventHistFilter)
		{
			try
			{
				return GetEvents(start, end, eventHistFilter);
			}
			catch (Exception ex)
			{
				if (ex is ThreadAbortException || ex is ThreadInterruptedException) ;
				else Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmEventClientHelper.getEvents");
			}

			return new EventItem[0];
		}

        /// <summary>
        /// Method to get query result for events table
        /// </summary>
        /// <param name="start">start time as DateTime</param>
        /// <param name="end">end time as DateTime</param>
        /// <param name="eventHistFilter">filters as a List of Keyvaluepair as Tagname and SqlParameter list</parame>
        /// <returns>alarm events array</returns>
        private EventItem[] GetEvents(DateTime start, DateTime end, AlarmHistFilter eventHistFilter)
		{
			Mutex mutex = null;
			try
			{
				// Unlike the history query, this name carries no caller id, so all event queries
				// in this process are serialized.
				mutex = new Mutex(true, _getEventsId, out var bWait);
				if (!bWait) mutex.WaitOne();
				// call start

				AlarmHistFilterProto alarmHistFilterProto = ProtobufConverter.ConvertListToAlarmItemProto(eventHistFilter);

                // Same handle protocol as the history read: initialize, read length-prefixed
                // chunks until empty, then finalize.
                var id = Client.InitializeGetEvents(new InitializeGetEventsRequest() { Start = Timestamp.FromDateTime(start.ToUniversalTime()), End = Timestamp.FromDateTime(end.ToUniversalTime()), Filter = alarmHistFilterProto }, null, DateTime.UtcNow.AddMilliseconds(60000)).Id;

				if (id >= 0)
				{
					MemoryStream ms = null;
					try
					{
						ms = new MemoryStream();
						// read file
						byte[] buffer = null;
						ReadGetEventsReply reply = Client.ReadGetEvents(new ReadGetEventsRequest() { Id = id }, null, DateTime.UtcNow.AddMilliseconds(60000));
						if (reply.FileBytes != null)
						{
							buffer = reply.FileBytes.ToByteArray();
						}
						else
						{
							ms = null;
						}
						while (buffer != null && buffer.Length != 0)
						{
							//mount Int16
							int bufferLenght = buffer[0] << 8;
							bufferLenght |= buffer[1];
							// writing result
							ms.Write(buffer, 2, bufferLenght);

							//read
							reply = Client.ReadGetEvents(new ReadGetEventsRequest() { Id = id }, null, DateTime.UtcNow.AddMilliseconds(60000));
							if (reply.FileBytes != null)
							{
								buffer = reply.FileBytes.ToByteArray();
							}
							else
							{
								buffer = null;
							}
						}

						if (ms != null)
						{
							ms.Seek(0, SeekOrigin.Begin);
							var retVal = Serializer.Deserialize<EventItem[]>(ms);

							return retVal;
						}
					}
					catch (Exception e)
					{
						Logger.Log(LogLevel.MessageSeverity.ERROR, e, "AlarmServiceClient.GetEvents - Internal");
					}
					finally
					{
						Client.FinalizeGetEvents(new FinalizeGetEventsRequest() { Id = id }, null, DateTime.UtcNow.AddMilliseconds(60000));
						if (ms != null)
						{
							ms.Close();
							ms.Dispose();
							ms = null;
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Log(LogLevel.MessageSeverity.ERROR, e, "AlarmServiceClient.GetEvents");
			}
			finally
			{
				if (mutex != null)
				{
					mutex.ReleaseMutex();
					mutex = null;
				}
			}

			// Null on failure or negative handle; the public wrapper returns an empty array only
			// when an exception escapes.
			return null;
		}

        /// <summary>
        /// Method to register new event
        /// </summary>
        /// <param name="eventItem">event item struct</param>
        public void setEvent(Kernel.Alarm.EventItem eventItem)
		{
			try
			{
				Client.setEvent(new setEventRequest { EventItem = ProtobufConverter.ConvetToEventItemProto(eventItem) }, null, DateTime.UtcNow.AddMilliseconds(60000));
			}
			catch (Exception ex)
			{
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmEventClientHelper.setEvent");
			}
		}
        #endregion
        #region AlarmsProps

        /// <summary>
        /// Method to get headers event with option activated
        /// </summary>
        /// <returns>list of header names</returns>
        public List<string> GetEventProperties()
		{
			try
			{
				// No deadline is passed here, unlike the chunked reads, which allow 60 seconds per
				// call.
				return Client.GetEventProperties(new GetEventPropertiesRequest(), null).HeadersEvent.ToList();

			}
			catch (Exception ex)
			{
				// Dropping the cached client makes the next access to Client build a fresh
				// channel, so a broken connection is not reused. This pattern repeats in the catch
				// blocks below.
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.GetEventProperties");
			}
			return null;
		}

        /// <summary>
        /// Method to save event properties options on table
        /// </summary>
        /// <param name="saveEventsToDisk">save event when server is off boolean</param>
        /// <param name="neverDeleteEventsHistory">mantain event record forever boolean</param>
        /// <param name="daysToKeepEvents">days to keep event</param>
        /// <param name="databaseConnection">database connection name</param>
        /// <returns>true if update has success</returns>
        public bool SetEventProperties(bool saveEventsToDisk, bool neverDeleteEventsHistory, int daysToKeepEvents, string databaseConnection)
		{
			var retv = false;
			try
			{
                Client.SetEventProperties(new SetEventPropertiesRequest() { SaveEventsToDisk = saveEventsToDisk, NeverDeleteEventsHistory = neverDeleteEventsHistory, DaysToKeepEvents = daysToKeepEvents, DatabaseConnection = databaseConnection }, null);
				retv = true;
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.SetEventProperties");
			}
			return retv;
		}
		#endregion

		public event OnReceiveEventItemHandler OnReceiveEventItemEvent;

		/// <summary>
		/// async void: the caller cannot await this or observe its errors, and every exception
		/// while reading the stream is swallowed, so the loop simply ends when the stream breaks.
		/// </summary>
		public async void CheckEventsStream(string alarmName)
		{
			// The client id pairs this viewer's id with the alarm name, so each alarm opens its
			// own stream per viewer.
			using (AsyncServerStreamingCall<CheckEventsStreamReply> rStream = Client.CheckEventsStream(new CheckEventsStreamRequest { ClientId = $"{ViewerTagManager.Id}-{alarmName}" }))
			{
				try
				{
					await foreach (CheckEventsStreamReply r in rStream.ResponseStream.ReadAllAsync())
					{
						EventItem eventItem = ProtobufConverter.ConvetToEventItem(r.Event);

						if (eventItem != null)
						{
							// The handler is copied before the null check so an unsubscribe
							// between check and call cannot cause a null invocation.
							var handler = OnReceiveEventItemEvent;
							if (handler != null)
							{
								handler(eventItem);
							}
						}
					}
				}
				catch
				{
				}
			}
		}

		#region AlarmHistProps
		/// <summary>
		/// Method to get alarmHist table list of tags
		/// </summary>
		/// <param name="alarmName">name of alarm</param>
		/// <returns>list of tags</returns>
		public List<string> GetAlarmHistoryTagsList(string alarmName)
		{
			try
			{
				return Client.GetAlarmHistoryTagsListAlarm(new GetAlarmHistoryTagsListAlarmRequest { AlarmName = alarmName }, null).TagsAlarm.ToList();
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.GetAlarmHistoryTagsList");
			}
			return null;
		}

		/// <summary>
		/// Method to get alarmhist table header
		/// </summary>
		/// <param name="alarmName">name of alarm</param>
		/// <returns>list of headers</returns>
		public List<string> GetAlarmHistoryHeader(string alarmName)
		{
			try
			{
				return Client.GetAlarmHistoryHeaderAlarm(new GetAlarmHistoryHeaderAlarmRequest { AlarmName = alarmName }, null).HeadersAlarm.ToList();
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.GetAlarmHistoryHeader");
			}
			return null;
		}

		/// <summary>
		/// Method to get properties tags on alarmhist
		/// </summary>
		/// <param name="alarmName">name of alarm</param>
		/// <param name="tagName">name of tag</param>
		/// <returns>list of properties</returns>
		public List<string> GetAlarmHistoryTagProperties(string alarmName, string tagName)
		{
			try
			{
				return Client.GetAlarmHistoryTagProperties(new GetAlarmHistoryTagPropertiesRequest { AlarmName = alarmName, TagName = tagName }, null).TagsAlarmProperties.ToList();
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.GetAlarmHistoryTagProperties");
			}
			return null;
		}

		/// <summary>
		/// Method to update alarmheader arlamhist
		/// </summary>
		/// <param name="alarmName">name of alarm</param>
		/// <param name="connectionItem">value to update on connectionitem column</param>
		public void SetAlarmHistoryHeader(string alarmName, string connectionItem)
		{
			try
			{
				Client.SetAlarmHistoryHeader(new SetAlarmHistoryHeaderRequest { AlarmName = alarmName, ConnectionItem = connectionItem});
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.SetAlarmHistoryHeader");
			}
		}
		#endregion

		#region Configuration Alarms
		/// <summary>
		/// Method to get alarm configuration of tag
		/// </summary>
		/// <param name="tagName">unique name of tag</param>
		/// <returns>value of fields, 0 if not exist and error</returns>
		public int GetAlarmConfiguration(string tagName)
		{
			// Zero is returned both when the tag has no configuration and when the call fails.
			int retValue = 0;
			try
			{
				retValue = Client.GetAlarmConfiguration(new GetAlarmConfigurationRequest() { TagName = tagName}, null).Fields;
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.GetAlarmConfiguration");
			}
			return retValue;
		}

		/// <summary>
		/// Method to get those alarm configuration at once
		/// </summary>
		/// <param name="tagsName">list of tags names</param>
		/// <returns>list of configurations related to those tags</returns>
		public List<AlarmConfigItem> GetAlarmsConfiguration(List<string> tagsName)
		{
			List<AlarmConfigItem> retArray = null;
			try
			{
				// gets the id of the file
				var id = Client.InitializeGetAlarmConfigurationItems(new InitializeGetAlarmConfigurationItemsRequest() { TagsName = { tagsName } }, null, DateTime.UtcNow.AddMilliseconds(60000)).Id;

				// Check if the id of the file is bigger then 0
				if (id >= 0)
				{
					MemoryStream ms = null;
					try
					{
						ms = new MemoryStream();
						// read file
						byte[] buffer = null;
						ReadGetAlarmConfigurationItemsReply reply = Client.ReadGetAlarmConfigurationItems(new ReadGetAlarmConfigurationItemsRequest() { Id = id }, null, DateTime.UtcNow.AddMilliseconds(60000));
						if (reply.FileBytes != null)
						{
							buffer = reply.FileBytes.ToByteArray();
						}
						else
						{
							ms = null;
						}
						while (buffer != null && buffer.Length != 0)
						{
							//mount Int16
							int bufferLenght = buffer[0] << 8;
							bufferLenght |= buffer[1];
							// writing result
							ms.Write(buffer, 2, bufferLenght);

							//read
							reply = Client.ReadGetAlarmConfigurationItems(new ReadGetAlarmConfigurationItemsRequest() { Id = id }, null, DateTime.UtcNow.AddMilliseconds(60000));
							if (reply.FileBytes != null)
							{
								buffer = reply.FileBytes.ToByteArray();
							}
							else
							{
								buffer = null;
							}
						}

						if (ms != null)
						{
							ms.Seek(0, SeekOrigin.Begin);
							// If the first chunk is null, the stream is dropped and null is
							// returned; an empty first chunk yields an empty list.
							retArray = Serializer.Deserialize<List<AlarmConfigItem>>(ms);
						}
					}
					catch (Exception e)
					{
						Logger.Log(LogLevel.MessageSeverity.ERROR, e, "AlarmsServiceClient.GetAlarmsConfiguration - Internal");
					}
					finally
					{
						// finalize
						Client.FinalizeGetAlarmConfigurationItems(new FinalizeGetAlarmConfigurationItemsRequest() { Id = id }, null, DateTime.UtcNow.AddMilliseconds(60000));
						if (ms != null)
						{
							ms.Close();
							ms.Dispose();
							ms = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.GetAlarmsConfiguration");
			}
			// Null on any failure; the cached client is also dropped so the next call reconnects.
			return retArray;
		}
		#endregion

		#region Commentary
		/// <summary>
		/// Method to get alarm commentary
		/// </summary>
		/// <param name="tagName">unique name of tag</param>
		/// <param name="type">is production or service</param>
		/// <returns>value as a string</returns>
		public string GetCommentary(string tagName, string type)
		{
			string retValue = "";
			try
			{
				retValue = Client.GetCommentary(new GetCommentaryRequest() { TagName = tagName, Type = type}, null).Commentary;
			}
			catch (Exception ex)
			{
				_client = null;
				// Failure and an empty commentary both return an empty string.
				retValue = "";
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.SetCommentary");
			}
			return retValue;
		}

		/// <summary>
		/// Method to set alarm commentary
		/// </summary>
		/// <param name="tagName">unique name of tag</param>
		/// <param name="type">is production or service</param>
		/// <param name="commentary">device commentary</param>
		public void SetCommentary(string tagName, string type, string commentary)
		{
			try
			{
				Client.SetCommentary(new SetCommentaryRequest() { TagName = tagName, Type = type, Commentary = commentary });
			}
			catch (Exception ex)
			{
				_client = null;

				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.SetCommentary");
			}
		}

		#endregion

		private readonly string _getAlarmHistoryId;
		private readonly string _getEventsId;

		/// <summary>
		/// Default conector
		/// </summary>
		public AlarmServiceClients()
		{
			// Prefixing with the process guid keeps these named mutexes private to this process,
			// since named mutexes are visible system-wide.
			_getAlarmHistoryId = "AlarmsClientEngine_GetAlarms" + Program.ProcessGuid;
			_getEventsId = "AlarmsClientEngine_GetEvents" + Program.ProcessGuid;
		}

		/// <summary>
		/// Overloaded conector
		/// </summary>
		/// <param name="ip"></param>
		public AlarmServiceClients(string ip)
		{
			// This constructor binds to a specific host at once; the default constructor instead
			// creates its channel lazily on first use of Client.
			_address = $"https://{ip}:{ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort.ToString()}";
			var channel = GrpcCertificateHelper.CreateGrpcChannel(_address, false);
			_client = new GrpcProto.Protos.Alarms.AlarmsClient(channel);

			_getAlarmHistoryId = "AlarmsClientEngine_GetAlarms" + Program.ProcessGuid;
			_getEventsId = "AlarmsClientEngine_GetEvents" + Program.ProcessGuid;
		}

		#region Create and Delete Alarm
		/// <summary>
		/// Method to create new alarmhist and evenment table
		/// </summary>
		/// <param name="alarmName">name of table</param>
		/// <param name="connectionItem">conection item value if has in case if shared</param>
		/// <returns></returns>
		public bool Create(string alarmName, string connectionItem)
		{
			bool retValue = false;
			try
			{
				// A null connection item is sent as an empty string because protobuf string fields
				// reject null.
				retValue = Client.CreateAlarm(new CreateAlarmRequest() { AlarmName = alarmName, ConnectionItem = connectionItem ?? ""}, null, DateTime.UtcNow.AddMilliseconds(60000)).HasCreated;
			}
			catch (Exception ex)
			{
				_client = null;
				retValue = false;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.Create");
			}
			return retValue;
		}

		/// <summary>
		/// Method to delete alarmhist and event by name
		/// </summary>
		/// <param name="alarmName">name of alarm</param>
		/// <returns></returns>
		public bool Delete(string alarmName)
		{
			bool retValue = false;
			try
			{
				retValue = Client.DeleteAlarm(new DeleteAlarmRequest() { AlarmName = alarmName }, null, DateTime.UtcNow.AddMilliseconds(60000)).HasDeleted;
			}
			catch (Exception ex)
			{
				// this exception can happen if the server close before this method postbacj
				_client = null;
				retValue = false;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.Delete");
			}
			return retValue;
		}
		#endregion

		#region Tags
		/// <summary>
		/// Method to update or append tags on alarmhist (sqlite and s7) and event (sqlite)
		/// </summary>
		/// <param name="alarmName">name of device</param>
		/// <param name="tags">Dictionary of tagname and a list of ints (Column Index)</param>
		/// <param name="neverDelete">keep data at the determined time or just multiply of days (value 1 or 0 int)</param>
		/// <param name="daysToKeep">number of days</param>
		/// <returns></returns>
		public bool UpdateTags(string alarmName, Dictionary<string, List<int>> tags, bool neverDelete, int daysToKeep)
		{
			try
			{
				List<UpdateTagProto> tagsProto = ProtobufConverter.ConvertDicToUpdateTagProto(tags);
				// Any failure, including in tag conversion, returns false.
				return Client.UpdateTagsAlarms(new UpdateTagsAlarmsRequest { AlarmName = alarmName, Tags = { tagsProto }, NeverDelete = neverDelete, DaysToKeep = daysToKeep }, null, DateTime.UtcNow.AddMilliseconds(60000)).HasUpdated;
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.AppendTags");
			}

			return false;
		}

		/// <summary>
		/// Method to remove tags from alarmhist (sqlite and s7) and event (sqlite)
		/// </summary>
		/// <param name="alarmName">name of device</param>
		/// <param name="tagNames">list of tags names</param>
		/// <returns></returns>
		public bool RemoveTags(string alarmName, List<string> tagNames)
		{
			try
			{
				return Client.RemoveTagsAlarms(new RemoveTagsAlarmsRequest { AlarmName = alarmName, TagNames = { tagNames } }, null, DateTime.UtcNow.AddMilliseconds(60000)).HasRemoved;
			}
			catch (Exception ex)
			{
				_client = null;
				Logger.Log(LogLevel.MessageSeverity.ERROR, ex, "AlarmsServiceClient.RemoveTags");
			}
			return false;
		}
		#endregion

		public void Close()
		{
			// The next use of Client creates a new channel to the same host this instance was
			// built with, or the default settings when none was given.
			_client = null;
		}
	}
}
