/*
 * Serves the alarm part of the tags gRPC service, mostly by handing each request's fields on to
 * SVAlarms, TagManager, SVTags, MultiTagViewerHelper and RedundancyHelper. The Enable and Disable
 * handlers call SVAlarms and return an empty reply; each Ex variant also passes the request's
 * message and priority. The alarm query handlers convert the request's optional start date and
 * type filter, call TagManager inside a try block, and return an empty list, zero or an empty
 * string if anything throws. GetRowStructTypeFromTagName works out a numeric row structure code
 * from the tag name and the runtime object it resolves to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GrpcProto.Protos;
using ServiceCommonTypes.Tags;
using GrpcService.HelpersGrpc;
using Grpc.Core;
using Kernel.Alarm;
using Kernel.Tag;
using System.Linq;
using Kernel.Helpers;
using ZentaDex.Libs;
using Google.Protobuf.WellKnownTypes;

namespace GrpcService.Services
{
	public partial class TagsService : Tags.TagsBase
	{
		#region Services connected
		/// <summary>
		/// There is no try block here or in the other Enable and Disable handlers, so an exception
		/// from SVAlarms leaves the handler and fails the call, instead of returning an empty
		/// reply.
		/// </summary>
		public override Task<EnableLoLoReply> EnableLoLo(EnableLoLoRequest request, ServerCallContext context)
		{
			SVAlarms.EnableLoLo(request.Tag, request.Limit);
			return Task.FromResult(new EnableLoLoReply());
		}

		/// <summary>
		/// Takes the same tag and limit as EnableLoLo, plus the request's message and priority.
		/// </summary>
		public override Task<EnableLoLoExReply> EnableLoLoEx(EnableLoLoExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableLoLo(request.Tag, request.Limit, request.Message, request.Priority);
			return Task.FromResult(new EnableLoLoExReply());
		}

		public override Task<DisableLoLoReply> DisableLoLo(DisableLoLoRequest request, ServerCallContext context)
		{
			SVAlarms.DisableLoLo(request.Tag);
			return Task.FromResult(new DisableLoLoReply());
		}

		public override Task<EnableLoReply> EnableLo(EnableLoRequest request, ServerCallContext context)
		{
			SVAlarms.EnableLo(request.Tag, request.Limit);
			return Task.FromResult(new EnableLoReply());
		}

		public override Task<EnableLoExReply> EnableLoEx(EnableLoExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableLo(request.Tag, request.Limit, request.Message, request.Priority);
			return Task.FromResult(new EnableLoExReply());
		}

		public override Task<DisableLoReply> DisableLo(DisableLoRequest request, ServerCallContext context)
		{
			SVAlarms.DisableLo(request.Tag);
			return Task.FromResult(new DisableLoReply());
		}

		public override Task<EnableHiHiReply> EnableHiHi(EnableHiHiRequest request, ServerCallContext context)
		{
			SVAlarms.EnableHiHi(request.Tag, request.Limit);
			return Task.FromResult(new EnableHiHiReply());
		}

		public override Task<EnableHiHiExReply> EnableHiHiEx(EnableHiHiExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableHiHi(request.Tag, request.Limit, request.Message, request.Priority);
			return Task.FromResult(new EnableHiHiExReply());
        }

		public override Task<DisableHiHiReply> DisableHiHi(DisableHiHiRequest request, ServerCallContext context)
		{
			SVAlarms.DisableHiHi(request.Tag);
			return Task.FromResult(new DisableHiHiReply());
        }

		public override Task<EnableHiReply> EnableHi(EnableHiRequest request, ServerCallContext context)
		{
			SVAlarms.EnableHi(request.Tag, request.Limit);
			return Task.FromResult(new EnableHiReply());
        }

		public override Task<EnableHiExReply> EnableHiEx(EnableHiExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableHi(request.Tag, request.Limit, request.Message, request.Priority);
			return Task.FromResult(new EnableHiExReply());
        }

		public override Task<DisableHiReply> DisableHi(DisableHiRequest request, ServerCallContext context)
		{
			SVAlarms.DisableHi(request.Tag);
			return Task.FromResult(new DisableHiReply());
        }

		/// <summary>
		/// A deviation alarm is set from a variance and a TimeToLevelUp value, not from a single
		/// limit.
		/// </summary>
		public override Task<EnableDeviationReply> EnableDeviation(EnableDeviationRequest request, ServerCallContext context)
		{
			SVAlarms.EnableDeviation(request.Tag, request.Variance, request.TimeToLevelUp);
			return Task.FromResult(new EnableDeviationReply());
        }
        
		public override Task<EnableDeviationExReply> EnableDeviationEx(EnableDeviationExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableDeviation(request.Tag, request.Variance, request.TimeToLevelUp, request.Message, request.Priority);
			return Task.FromResult(new EnableDeviationExReply());
		}

		public override Task<DisableDeviationReply> DisableDeviation(DisableDeviationRequest request, ServerCallContext context)
		{
			SVAlarms.DisableDeviation(request.Tag);
			return Task.FromResult(new DisableDeviationReply());
        }

		/// <summary>
		/// A watchdog alarm takes only a time value besides the tag.
		/// </summary>
		public override Task<EnableWatchDogReply> EnableWatchDog(EnableWatchDogRequest request, ServerCallContext context)
		{
			SVAlarms.EnableWatchDog(request.Tag, request.Time);
			return Task.FromResult(new EnableWatchDogReply());
        }

		public override Task<EnableWatchDogExReply> EnableWatchDogEx(EnableWatchDogExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableWatchDog(request.Tag, request.Time, request.Message, request.Priority);
			return Task.FromResult(new EnableWatchDogExReply());
        }

		public override Task<DisableWatchDogReply> DisableWatchDog(DisableWatchDogRequest request, ServerCallContext context)
		{
			SVAlarms.DisableWatchDog(request.Tag);
			return Task.FromResult(new DisableWatchDogReply());
        }

		/// <summary>
		/// A freeze alarm takes both a deadband and a time, in that order.
		/// </summary>
		public override Task<EnableFreezeReply> EnableFreeze(EnableFreezeRequest request, ServerCallContext context)
		{
			SVAlarms.EnableFreeze(request.Tag, request.Deadband, request.Time);
			return Task.FromResult(new EnableFreezeReply());
        }

		public override Task<EnableFreezeExReply> EnableFreezeEx(EnableFreezeExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableFreeze(request.Tag, request.Deadband, request.Time, request.Message, request.Priority);
			return Task.FromResult(new EnableFreezeExReply());
        }

		public override Task<DisableFreezeReply> DisableFreeze(DisableFreezeRequest request, ServerCallContext context)
		{
			SVAlarms.DisableFreeze(request.Tag);
			return Task.FromResult(new DisableFreezeReply());
        }

		/// <summary>
		/// Boolean alarms take no limit, only the tag, plus message and priority in the Ex form.
		/// </summary>
		public override Task<EnableBooleanTrueReply> EnableBooleanTrue(EnableBooleanTrueRequest request, ServerCallContext context)
		{
			SVAlarms.EnableBooleanTrue(request.Tag);
			return Task.FromResult(new EnableBooleanTrueReply());
        }

		public override Task<EnableBooleanTrueExReply> EnableBooleanTrueEx(EnableBooleanTrueExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableBooleanTrue(request.Tag, request.Message, request.Priority);
			return Task.FromResult(new EnableBooleanTrueExReply());
        }

		public override Task<DisableBooleanTrueReply> DisableBooleanTrue(DisableBooleanTrueRequest request, ServerCallContext context)
		{
			SVAlarms.DisableBooleanTrue(request.Tag);
			return Task.FromResult(new DisableBooleanTrueReply());
        }

		public override Task<EnableBooleanFalseReply> EnableBooleanFalse(EnableBooleanFalseRequest request, ServerCallContext context)
		{
			SVAlarms.EnableBooleanFalse(request.Tag);
			return Task.FromResult(new EnableBooleanFalseReply());
        }

		public override Task<EnableBooleanFalseExReply> EnableBooleanFalseEx(EnableBooleanFalseExRequest request, ServerCallContext context)
		{
			SVAlarms.EnableBooleanFalse(request.Tag, request.Message, request.Priority);
			return Task.FromResult(new EnableBooleanFalseExReply());
        }

		public override Task<DisableBooleanFalseReply> DisableBooleanFalse(DisableBooleanFalseRequest request, ServerCallContext context)
		{
			SVAlarms.DisableBooleanFalse(request.Tag);
			return Task.FromResult(new DisableBooleanFalseReply());
        }

		public override Task<GetAllAlarmedTagsReply> GetAllAlarmedTags(GetAllAlarmedTagsRequest request, ServerCallContext context)
		{
			// Starts as an empty list, so if the lookup throws, the reply carries no tag names
			// instead of failing.
			IEnumerable<string> tagNames = new List<string>();

			try
			{
				// A protobuf repeated field is an empty collection when the client sets nothing,
				// so an absent filter reaches TagManager as an empty list, not null.
				List<string> alarmTypes = request.AlarmTypes != null ? request.AlarmTypes.ToList() : null;
				// StartDate is a Timestamp message and is null when unset. ToDateTime gives a UTC
				// DateTime, and ToLocalTime converts it to server local time before the filter
				// sees it.
				DateTime? startDate = request.StartDate == null ? null : request.StartDate.ToDateTime().ToLocalTime();

				// ToList forces the enumeration inside the try block, so errors raised while it is
				// evaluated are also swallowed.
				tagNames = TagManager.GetAllAlarmedTags(startDate, alarmTypes, request.State).ToList();
			}
			catch
			{ }

			// TagNames is a read-only repeated field, so the collection initializer adds the names
			// to it instead of assigning a new list.
			return Task.FromResult(new GetAllAlarmedTagsReply()
			{
				TagNames = { tagNames.ToList() }
			});
		}

		public override Task<GetAllAcknowledgedTagsReply> GetAllAcknowledgedTags(GetAllAcknowledgedTagsRequest request, ServerCallContext context)
		{
			IEnumerable<string> tagNames = new List<string>();

			try
			{
				List<string> alarmTypes = request.AlarmTypes != null ? request.AlarmTypes.ToList() : null;
				DateTime? startDate = request.StartDate == null ? null : request.StartDate.ToDateTime().ToLocalTime();

                // Same conversion and error handling as GetAllAlarmedTags, applied to acknowledged
                // tags.
                tagNames = TagManager.GetAllAcknowledgedTags(startDate, alarmTypes, request.State).ToList();
			}
			catch { }

			return Task.FromResult(new GetAllAcknowledgedTagsReply()
			{
				TagNames = { tagNames.ToList() }
			});
        }

		public override Task<GetAllNormalizedTagsReply> GetAllNormalizedTags(GetAllNormalizedTagsRequest request, ServerCallContext context)
		{
			IEnumerable<string> tagNames = new List<string>();

			try
			{
				List<string> alarmTypes = request.AlarmTypes != null ? request.AlarmTypes.ToList() : null;
				DateTime? startDate = request.StartDate == null ? null : request.StartDate.ToDateTime().ToLocalTime();

				// Same conversion and error handling, applied to tags that have returned to
				// normal.
				tagNames = TagManager.GetAllNormalizedTags(startDate, alarmTypes, request.State).ToList();
			}
			catch { }
			return Task.FromResult(new GetAllNormalizedTagsReply()
			{
				TagNames = { tagNames.ToList() }
			});
		}

		public override Task<GetAlarmedTagsNumberReply> GetAlarmedTagsNumber(GetAlarmedTagsNumberRequest request, ServerCallContext context)
		{
			// Zero is both the answer for no matching tags and the answer when the lookup throws,
			// so a client cannot tell the two apart.
			int result = 0;

			try
			{
				List<string> alarmTypes = request.AlarmTypes != null ? request.AlarmTypes.ToList() : null;
				DateTime? startDate = request.StartDate == null ? null : request.StartDate.ToDateTime().ToLocalTime();

                // Counts the same set of tags that GetAllAlarmedTags returns for the same start
                // date, types and state.
                result = TagManager.GetAllAlarmedTags(startDate, alarmTypes, request.State).Count;
            }
            catch { }

            return Task.FromResult(new GetAlarmedTagsNumberReply() 
			{ 
				Number = result
			});
		}

		public override Task<GetAcknowledgedTagsNumberReply> GetAcknowledgedTagsNumber(GetAcknowledgedTagsNumberRequest request, ServerCallContext context)
		{
			int result = 0;

			try
			{
				List<string> alarmTypes = request.AlarmTypes != null ? request.AlarmTypes.ToList() : null;
				DateTime? startDate = request.StartDate == null ? null : request.StartDate.ToDateTime().ToLocalTime();

                // Counts the set that GetAllAcknowledgedTags would list for the same filters.
                result = TagManager.GetAllAcknowledgedTags(startDate, alarmTypes, request.State).Count;
            }
            catch { }

			return Task.FromResult(new GetAcknowledgedTagsNumberReply()
            {
                Number = result
            });
        }

		public override Task<GetNormalizedTagsNumberReply> GetNormalizedTagsNumber(GetNormalizedTagsNumberRequest request, ServerCallContext context)
		{
			int result = 0;

			try
			{
				List<string> alarmTypes = request.AlarmTypes != null ? request.AlarmTypes.ToList() : null;
				DateTime? startDate = request.StartDate == null ? null : request.StartDate.ToDateTime().ToLocalTime();

                // Counts the set that GetAllNormalizedTags would list for the same filters.
                result = TagManager.GetAllNormalizedTags(startDate, alarmTypes, request.State).Count;
            }
			catch { }

			return Task.FromResult(new GetNormalizedTagsNumberReply()
			{
				Number = result
			});
		}

		public override Task<GetTagAlarmStatusReply> GetTagAlarmStatus(GetTagAlarmStatusRequest request, ServerCallContext context)
		{
			// An empty string is returned when TagManager throws, for example for a tag or alarm
			// type it cannot resolve.
			string status = "";

			try
			{
				status = TagManager.GetTagAlarmStatus(request.TagName, request.AlarmType);
			}
			catch { }
			

			return Task.FromResult(new GetTagAlarmStatusReply()
			{
				Status = status
			});
		}

		public override Task<GetTagAlarmsByStateReply> GetTagAlarmsByState(GetTagAlarmsByStateRequest request, ServerCallContext context)
		{
			// Starts as an empty list, so a failed lookup gives an empty AlarmTypes field.
			List<string> alarmTypes = new();

			try
			{
				alarmTypes = TagManager.GetTagAlarmsByState(request.TagName,request.State);
			}
			catch { }

			return Task.FromResult(new GetTagAlarmsByStateReply()
			{
				AlarmTypes = { alarmTypes }
			});
		}

		public override Task<AckReply> Ack(AckRequest request, ServerCallContext context)
		{
			try
			{
				// Errors are swallowed, so the client gets the same empty reply whether or not the
				// acknowledgement took effect.
				TagManager.Ack(request.TagName, request.AlarmTypes.ToList());
			}
			catch { }
			
			return Task.FromResult(new AckReply());
		}

		public override Task<GetRowStructTypeFromTagNameReply> GetRowStructTypeFromTagName(GetRowStructTypeFromTagNameRequest request, ServerCallContext context)
		{
			// -1 is the reply when neither the operator check nor the runtime lookup below matches
			// anything.
			int rowStructType = -1;
			string tagName = request.TagName;

			// Adds the '@' prefix if it is missing before both checks, so "Tank1" and "@Tank1" are
			// looked up the same way.
			if (!tagName.StartsWith('@'))
				tagName = $"@{tagName}";

			// A name with any arithmetic operator gets 8, for example "@A+B". A later match on a
			// runtime tag overwrites this code.
			var selector = new List<string>() { "+", "-", "*", "/" };
			if (selector.Any(tagName.Contains))
			{
				rowStructType = 8;
			}

			var valueTag = TagManager.GetRuntimeTagFromTagName(tagName);
			// A missing or dummy tag keeps the earlier code, which is 8 or -1.
			if (valueTag != null && !TagManager.IsDummyTag(valueTag))
			{
			    // ITag is tested first, so an object that is also one of the vector types or a
			    // TagManager still gets 0 or 7.
			    if (valueTag is ITag)
			    {
				    // A dotted name whose property part resolves gets 7, for example
				    // "@Pump.Speed". A dotted name whose property does not resolve falls back to
				    // 0.
				    if (tagName.Contains('.') && TagManager.GetRuntimeTagPropertyFromTagName(tagName, false) != null)
				    {
						rowStructType = 7;
				    }
				    else
				    {
						rowStructType = 0;
				    }
			    }
			    else if (valueTag is DynamicVector)
			    {
                    // DynamicVector is tested before the fixed-dimension vectors, so it gets 4
                    // even if it also matches one of those types.
                    rowStructType = 4;
                }
			    else if (valueTag is Vector1Dim)
			    {
					// Vector1Dim, Vector2Dim and Vector3Dim map to 1, 2 and 3 in the same order as
					// their dimension count.
					rowStructType = 1;
			    }
			    else if (valueTag is Vector2Dim)
			    {
					rowStructType = 2;
			    }
			    else if (valueTag is Vector3Dim)
			    {
					rowStructType = 3;
			    }
                else if(valueTag is TagManager)
                {
					// A name that resolves to a manager object gets 5.
					rowStructType = 5;
				}
            }

			return Task.FromResult(new GetRowStructTypeFromTagNameReply()
			{
				RowStructType = rowStructType
			});
		}

		public override Task<IsValidTagReply> IsValidTag(IsValidTagRequest request, ServerCallContext context)
		{
			return Task.FromResult(new IsValidTagReply()
			{
				Error = TagManager.IsValidTag(request.TagName, request.Type, request.AdressesITag
					, request.AcceptTagIndex, request.AcceptsScreenTag, request.AcceptsDynamicVector)
			});
		}

		public override Task<GetMTVColumnsFieldsReply> GetMTVColumnsFields(GetMTVColumnsFieldsRequest request, ServerCallContext context)
		{
			// The repeated ColumnsPaths field is copied to an array because the helper takes an
			// array. There is no try block, so helper errors fail the call.
			List<string> fields = MultiTagViewerHelper.GetMTVColumnsFields(request.DataSource, request.ColumnsPaths.ToArray());

			return Task.FromResult(new GetMTVColumnsFieldsReply()
			{
				MtvColumns = { fields }
			});
		}

		public override Task<GetMTVRowConfigurationReply> GetMTVRowConfiguration(GetMTVRowConfigurationRequest request, ServerCallContext context)
		{
			// LastIndex is passed to the helper together with the data source and the column
			// paths.
			ServiceCommonTypes.Tags.MultiTagViewerConfig rowsConfig = MultiTagViewerHelper.GenerateMTVRows(request.DataSource, request.ColumnsPaths.ToArray(), request.LastIndex);
			// The helper builds the shared MultiTagViewerConfig type, which has to be converted to
			// its protobuf form before it can be placed in the reply.
			MultiTagViewerConfigProto mtvConfigProto = ConvertProtobuf.ConvertMultiTagViewerConfigToProto(rowsConfig);

			return Task.FromResult(new GetMTVRowConfigurationReply()
			{
				Config = mtvConfigProto
			});
		}

		public override Task<IsManagerValidReply> IsManagerValid(IsManagerValidRequest request, ServerCallContext context)
		{
			// The name is upper-cased before the lookup, so "pump" and "PUMP" give the same answer
			// provided the Managers keys are stored in upper case.
			return Task.FromResult(new IsManagerValidReply()
			{
				IsValid = TagManager.Managers.ContainsKey(request.ManagerName.ToUpper())
			});
		}

		public override Task<RemoveManagerReply> RemoveManager(RemoveManagerRequest request, ServerCallContext context)
		{
			// Unlike the query handlers, this has no try block, so a failed removal fails the
			// call.
			TagManager.RemoveManager(request.Name, request.Udt, true);

			return Task.FromResult(new RemoveManagerReply());
		}

		public override Task<CanConnectReply> CanConnect(CanConnectRequest request, ServerCallContext context)
		{
			bool canConnect = true;
			// Only the Server1Inactive status refuses connections. Every other redundancy status,
			// including ones this code does not name, allows them.
			if (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.Server1Inactive)
				canConnect = false;

            return Task.FromResult(new CanConnectReply
			{ 
				CanConnectToServer = canConnect
			});
		}

		public override Task<DynamicLengthReply> DynamicLength(DynamicLengthRequest request, ServerCallContext context)
		{
			// The length comes straight from SVTags, with no '@' normalisation and no error
			// handling here.
			return Task.FromResult(new DynamicLengthReply()
			{
				Length = SVTags.DynamicLength(request.TagName)
			});
		}
		#endregion
	}
}
