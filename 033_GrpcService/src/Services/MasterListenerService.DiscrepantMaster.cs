/*
 * Keeps three static multicast callbacks that supply discrepant history, alarm and event records,
 * and handles the gRPC calls that start, stop and query redundancy. Add and remove update each
 * callback field with a compare-and-swap loop. Register first removes entries with the same
 * method, then adds the handler. Invoke calls the combined delegate, or returns an empty
 * collection when nothing is registered. SetMasterServer stores the master's address and project,
 * triggers activation and sets the activation system tags. StopRedundancyServer reads and resets
 * the activation time, optionally clears redundancy, and always deactivates the runtime through
 * StopListener.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Kernel.Alarm;
using Kernel.History;

using GrpcProto.Protos;

namespace GrpcService.Services
{
	public partial class MasterListenerService : GrpcProto.Protos.MasterListener.MasterListenerBase
	{
		//GetDiscrepantHistory
		private static void AddHistoryHandler(GetDiscrepantHistoryHandler value)
		{
			// This is a lock-free update: read the current delegate, build a combined one, and
			// publish it only if the field still holds the value that was read. Otherwise another
			// thread changed it in between, so the loop retries with the new value.
			GetDiscrepantHistoryHandler fnCurrentVersion;
			while (true)
			{
				fnCurrentVersion = discrepantHistoryCallbacks;
				if (Interlocked.CompareExchange(ref discrepantHistoryCallbacks, (GetDiscrepantHistoryHandler)Delegate.Combine(fnCurrentVersion, value), fnCurrentVersion) == fnCurrentVersion)
				{
					break;
				}
			}
		}

		private static void RemoveHistoryHandler(GetDiscrepantHistoryHandler value)
		{
			GetDiscrepantHistoryHandler fnCurrentVersion;
			while (true)
			{
				fnCurrentVersion = discrepantHistoryCallbacks;
				// Delegate.Remove returns the list unchanged when value is not in it, so the swap
				// still succeeds and the loop ends.
				if (Interlocked.CompareExchange(ref discrepantHistoryCallbacks, (GetDiscrepantHistoryHandler)Delegate.Remove(fnCurrentVersion, value), fnCurrentVersion) == fnCurrentVersion)
				{
					break;
				}
			}
		}

		private static Dictionary<string, List<HistoryItem> > InvokeHistoryHandler(List<string> vecTags, DateTime dtStart, DateTime dtEnd)
		{
			// When several handlers are combined, all of them run and the caller gets only the
			// last one's dictionary.
			if (discrepantHistoryCallbacks != null)
				return discrepantHistoryCallbacks(vecTags, dtStart, dtEnd);
			else
				return new Dictionary<string, List<HistoryItem>>();
        }

		/// <summary>
		/// Removing any entry with the same method before adding keeps one copy of the handler, so
		/// calling register twice does not make the callback run twice.
		/// </summary>
		public static void RegisterOnGetDiscrepantHistory(GetDiscrepantHistoryHandler handler)
		{
			if (discrepantHistoryCallbacks == null)
			{
				AddHistoryHandler(handler);
			}
			else
			{
				UnregisterOnGetDiscrepantHistory(handler);
				AddHistoryHandler(handler);
			}
        }

        public static void UnregisterOnGetDiscrepantHistory(GetDiscrepantHistoryHandler handler)
        {
			if (discrepantHistoryCallbacks == null)
				return;

			// GetInvocationList returns a snapshot, so the removals below do not affect this loop.
			Delegate[] dels = discrepantHistoryCallbacks.GetInvocationList();
			for (int i = 0; i < dels.Length; ++i)
			{
				var del = dels[i];

				// Entries match by method alone, but each match removes handler itself.
				// Delegate.Remove drops the last entry equal to it (same target and method), so
				// each matching entry triggers one removal attempt.
				if (del.Method == handler.Method)
				{
					RemoveHistoryHandler(handler);
				}
			}
        }


		//GetDiscrepantAlarm
		private static void AddAlarmHandler(GetDiscrepantAlarmHandler value)
		{
			// The alarm callbacks use the same compare-and-swap add, remove and register rules as
			// the history callbacks above.
			GetDiscrepantAlarmHandler fnCurrentVersion;
			while (true)
			{
				fnCurrentVersion = discrepantAlarmCallbacks;
				if (Interlocked.CompareExchange(ref discrepantAlarmCallbacks, (GetDiscrepantAlarmHandler)Delegate.Combine(fnCurrentVersion, value), fnCurrentVersion) == fnCurrentVersion)
				{
					break;
				}
			}
		}

		private static void RemoveAlarmHandler(GetDiscrepantAlarmHandler value)
		{
			GetDiscrepantAlarmHandler fnCurrentVersion;
			while (true)
			{
				fnCurrentVersion = discrepantAlarmCallbacks;
				if (Interlocked.CompareExchange(ref discrepantAlarmCallbacks, (GetDiscrepantAlarmHandler)Delegate.Remove(fnCurrentVersion, value), fnCurrentVersion) == fnCurrentVersion)
				{
					break;
				}
			}
		}

		/// <summary>
		/// This returns an empty dictionary when no handler is registered, so
		/// DownloadAlarmFilesStream still sends a reply with no items.
		/// </summary>
		private static Dictionary<string, List<AlarmEngItem> > InvokeAlarmHandler(List<string> vecTags, DateTime dtStart, DateTime dtEnd)
		{
			if (discrepantAlarmCallbacks != null)
				return discrepantAlarmCallbacks(vecTags, dtStart, dtEnd);
			else
				return new Dictionary<string, List<AlarmEngItem>>();
        }

		public static void RegisterOnGetDiscrepantAlarm(GetDiscrepantAlarmHandler handler)
		{
            if (discrepantAlarmCallbacks == null)
            {
                AddAlarmHandler(handler);
            }
            else
            {
                UnregisterOnGetDiscrepantAlarm(handler);
                AddAlarmHandler(handler);
            }
        }

        public static void UnregisterOnGetDiscrepantAlarm(GetDiscrepantAlarmHandler handler)
        {
            if (discrepantAlarmCallbacks == null)
                return;

            Delegate[] dels = discrepantAlarmCallbacks.GetInvocationList();
            for (int i = 0; i < dels.Length; ++i)
            {
                var del = dels[i];

                if (del.Method == handler.Method)
                {
                    RemoveAlarmHandler(handler);
                }
            }
        }


		//GetDiscrepantEvent
		private static void AddEventHandler(GetDiscrepantEventHandler value)
		{
			GetDiscrepantEventHandler fnCurrentVersion;
			while (true)
			{
				fnCurrentVersion = discrepantEventCallbacks;
				if (Interlocked.CompareExchange(ref discrepantEventCallbacks, (GetDiscrepantEventHandler)Delegate.Combine(fnCurrentVersion, value), fnCurrentVersion) == fnCurrentVersion)
				{
					break;
				}
			}
		}

		private static void RemoveEventHandler(GetDiscrepantEventHandler value)
		{
			GetDiscrepantEventHandler fnCurrentVersion;
			while (true)
			{
				fnCurrentVersion = discrepantEventCallbacks;
				if (Interlocked.CompareExchange(ref discrepantEventCallbacks, (GetDiscrepantEventHandler)Delegate.Remove(fnCurrentVersion, value), fnCurrentVersion) == fnCurrentVersion)
				{
					break;
				}
			}
		}

		/// <summary>
		/// The event delegate takes only the time range; vecTags is not passed to it.
		/// </summary>
		private static List<EventEngItem> InvokeEventHandler(List<string> vecTags, DateTime dtStart, DateTime dtEnd)
		{
			if (discrepantEventCallbacks != null)
				return discrepantEventCallbacks(dtStart, dtEnd);
			else
				return new List<EventEngItem>();
		}

		public static void RegisterOnGetDiscrepantEvent(GetDiscrepantEventHandler handler)
		{
            if (discrepantEventCallbacks == null)
            {
                AddEventHandler(handler);
            }
            else
            {
                UnregisterOnGetDiscrepantEvent(handler);
                AddEventHandler(handler);
            }
        }

        public static void UnregisterOnGetDiscrepantEvent(GetDiscrepantEventHandler handler)
        {
            if (discrepantEventCallbacks == null)
                return;

            Delegate[] dels = discrepantEventCallbacks.GetInvocationList();
            for (int i = 0; i < dels.Length; ++i)
            {
                var del = dels[i];

                if (del.Method == handler.Method)
                {
                    RemoveEventHandler(handler);
                }
            }
        }


		public override Task<SetMasterServerReply> SetMasterServer(SetMasterServerRequest request, ServerCallContext context)
		{
			// The project identity comes from the request and is stored either as a new MasterInfo
			// or into the existing one.
			var projInfo = new Kernel.ProjectInfo.ProjectInfo(request.Project.ProjectId, request.Project.ProjectName, request.Project.ProjectVersion);

			if(Kernel.Helpers.RedundancyHelper.MasterInfo == null)
			{
				Kernel.Helpers.RedundancyHelper.MasterInfo = new Kernel.ProjectInfo.MasterInfo(projInfo, request.MasterIP, request.MasterPort);
			}
			else
			{
				// The existing object is updated field by field, so code holding a reference to it
				// sees the new master without being given a new object.
				Kernel.Helpers.RedundancyHelper.MasterInfo.ProjInfo = projInfo;
				Kernel.Helpers.RedundancyHelper.MasterInfo.MasterIP = request.MasterIP;
				Kernel.Helpers.RedundancyHelper.MasterInfo.MasterPort = request.MasterPort;
			}

			// Activation runs only after MasterInfo is filled in.
			InvokeActivateRedundancy();

            // The activation time tag is written only when the RedundancyActivated tag exists.
            Kernel.Tag.ITag tagActivated = Kernel.Tag.TagManager.GetSystemTag("RedundancyActivated");
		    if (tagActivated != null)
            {
				tagActivated.Value.Value = true;

                Kernel.Tag.ITag tagActivatedTime = Kernel.Tag.TagManager.GetSystemTag("RedundancyActivatedTime");
                if (tagActivatedTime != null)
                {
                    tagActivatedTime.Value.Value = DateTime.Now;
			    }
            }

			return Task.FromResult(new SetMasterServerReply
			{
				
			});
		}

        public override Task<StopRedundancyServerReply> StopRedundancyServer(StopRedundancyServerRequest request, ServerCallContext context)
        {
			// Ticks 0 is the reply value when the tag is missing or its text does not parse; a
			// failed TryParse also leaves the default value.
			DateTime lastTimeActivationStopped = new DateTime(0);

			try
			{
				Kernel.Tag.ITag tagActivations = Kernel.Tag.TagManager.GetSystemTag("ActivatedTime");

				if (tagActivations != null)
				{
					DateTime.TryParse(tagActivations.Value.Value.ToString(), out lastTimeActivationStopped);
				}

				// The finally makes StopListener run even if ClearRedundancy_ throws; that
				// exception then goes to the outer catch.
				try
				{
					if (request.ClearRedundancy)
					{
						ClearRedundancy_();
					}
				}
				finally
				{
					StopListener();
				}

                // The tag is reset to ticks 0 only when clearing and stopping have finished
                // without an exception.
                if (tagActivations != null)
                    tagActivations.Value.Value = new DateTime(0);
            }
			catch (Exception ex)
			{ 
				Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Redundancy, "MasterListenerService.StopRedundancyServer", ex);
				// Failures are logged and then returned to the client as an Internal gRPC status
				// carrying the exception message.
				throw new RpcException(new Status(StatusCode.Internal, ex.Message));
			}

            // Timestamp.FromDateTime accepts only UTC DateTime values, so the local value is
            // converted first.
            return Task.FromResult(new StopRedundancyServerReply()
			{
			    DateTimeStopped = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(lastTimeActivationStopped.ToUniversalTime())
			});
        }

		
		/// <summary>
		/// The reply holds at most one entry, mapping the master's project ID as a string to its
		/// project version. The map is empty when no master or project is set.
		/// </summary>
		public override Task<HasMasterConfiguredReply> HasMasterConfigured(HasMasterConfiguredRequest request, ServerCallContext context)
		{
			Dictionary<string, int> configuredMaster = new();

            if (Kernel.Helpers.RedundancyHelper.MasterInfo != null && Kernel.Helpers.RedundancyHelper.MasterInfo.ProjInfo != null) {
                configuredMaster.Add(Kernel.Helpers.RedundancyHelper.MasterInfo.ProjInfo.ProjectID.ToString(), Kernel.Helpers.RedundancyHelper.MasterInfo.ProjInfo.ProjectVersion);
            }

			return Task.FromResult(new HasMasterConfiguredReply()
            {
				MasterConfig = { configuredMaster },
			});
		}

		/// <summary>
		/// Exceptions from deactivation are logged here and not rethrown, so this call in the
		/// finally above does not replace an earlier exception.
		/// </summary>
		private void StopListener()
		{
			try
			{
				RunDeactivateRuntime();
			}
			catch (Exception ex)
			{
				Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Redundancy, "MasterListenerService.Stop", ex);
			}
		}
	}
}
