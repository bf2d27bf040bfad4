/*
 * Serves the tag part of the gRPC API: creating and deleting tag documents, tags, arrays and
 * dynamic tags, reading tag details, and managing tag groups, their notifications and alarm and
 * history configuration. Almost every RPC hands its request fields straight to TagManager, SVTags
 * or TagsGroupUtil and wraps the result in a reply with Task.FromResult, so no call does real
 * asynchronous work. Tag deletion and SendActionInfoToClients push change notices to client
 * callbacks that RegisterClientCallback and UnregisterClientCallback add to and remove from the
 * shared callbackList and callbackCollection. ReadAllUDTs serves UdtsStream in chunks through one
 * shared buffer.
 */
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Tag;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Kernel.Collections;
using ZentaDex.Libs;
using TagsGroupEditor.Util;
using System;
using System.Linq;
using Google.Protobuf;
using GrpcService.HelpersGrpc;

namespace GrpcService.Services
{
  public partial class TagsService : Tags.TagsBase
  {
    /// <summary>
    /// Reads the next chunk of UdtsStream into ManagersBuffer and puts the chunk length in the
    /// first two bytes, high byte first, so a caller can tell how much of the fixed-size array is
    /// valid; returns null when there is no stream or the read returns no bytes.
    /// </summary>
    public byte[] ReadAllUDTs()
    {
      if (UdtsStream == null) return null;
      // The buffer is created once and reused on every call, so each returned array is overwritten
      // by the next read, and bytes past the prefixed length may still hold data from an earlier
      // chunk.
      if (ManagersBuffer == null) ManagersBuffer = new byte[16384];

      // Reading starts at offset 2 and is capped at Length - 2 (16382 bytes), which keeps the
      // prefix slots free and ensures the length always fits in two bytes.
      int len = UdtsStream.Read(ManagersBuffer, 2, ManagersBuffer.Length - 2);
      if (len > 0)
      {
        // Big-endian length prefix: for len = 300 (0x012C), byte 0 is 0x01 and byte 1 is 0x2C.
        ManagersBuffer[0] = (byte)((len & 0xFF00) >> 8);
        ManagersBuffer[1] = (byte)(len & 0xFF);
        return ManagersBuffer;
      }
      return null;
    }
    #region 'rpc - def'

    public override Task<CreateTagDocumentReply> CreateTagDocument(CreateTagDocumentRequest request, ServerCallContext context)
    {
      bool created = TagManager.Create(request.DocName, true);
      return Task.FromResult(new CreateTagDocumentReply { HasCreated = created });
    }

    public override Task<CreateTagReply> CreateTag(CreateTagRequest request, ServerCallContext context)
    {
      bool created = TagManager.CreateTag(request.DocName, request.TagName, request.Type);
      return Task.FromResult(new CreateTagReply { HasCreated = created });
    }

    public override Task<CreateArrayReply> CreateArray(CreateArrayRequest request, ServerCallContext context)
    {
      bool created = TagManager.CreateArray(request.DocName, request.TagName, request.Type, request.Dim1, request.Dim2, request.Dim3);
      return Task.FromResult(new CreateArrayReply { HasCreated = created });
    }

    public override Task<CreateDynamicTagReply> CreateDynamicTag(CreateDynamicTagRequest request, ServerCallContext context)
    {
      bool created = TagManager.CreateDynamicTag(request.DocName, request.TagName, request.Type);
      return Task.FromResult(new CreateDynamicTagReply { HasCreated = created });
    }

    /// <summary>
    /// Deletes a tag by name and, only when the delete succeeds, hands a one-item change notice
    /// with Action 1 and the deleted name as Key to AddStateInfoToAllTags.
    /// </summary>
    public override Task<DeleteTagReply> DeleteTag(DeleteTagRequest request, ServerCallContext context)
    {
      var name = request.TagName;
      var deleted = TagManager.DeleteTag(name);
      if (deleted)
      {
        var changedEvent = new ServiceCommonTypes.Tags.StateInfoWithTypeServer
        {
          TagsData = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer[1],
          Action = 1
        };

        changedEvent.TagsData[0] = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer
        {
          Key = name
        };

        AddStateInfoToAllTags(changedEvent);
      }
      return Task.FromResult(new DeleteTagReply { HasDeleted = deleted });
    }

    public override Task<GetCommunicationInfoReply> GetCommunicationInfo(GetCommunicationInfoRequest request, ServerCallContext context)
    {
      // The collection initializer adds every item that SVTags returns to the repeated Info field;
      // the other info RPCs below follow the same pattern.
      var info = SVTags.GetCommunicationInfo(request.TagName);
      return Task.FromResult(new GetCommunicationInfoReply
      {
        Info = { info }
      });
    }

    public override Task<GetSimulationInfoReply> GetSimulationInfo(GetSimulationInfoRequest request, ServerCallContext context)
    {
      var info = SVTags.GetSimulationInfo(request.TagName);
      return Task.FromResult(new GetSimulationInfoReply
      {
        Info = { info }
      });
    }

    public override Task<GetHistoryInfoReply> GetHistoryInfo(GetHistoryInfoRequest request, ServerCallContext context)
    {
      var info = SVTags.GetHistoryInfo(request.TagName);
      return Task.FromResult(new GetHistoryInfoReply
      {
        Info = { info }
      });
    }

    public override Task<GetAlarmHistoryInfoReply> GetAlarmHistoryInfo(GetAlarmHistoryInfoRequest request, ServerCallContext context)
    {
      var info = SVTags.GetAlarmHistoryInfo(request.TagName);
      return Task.FromResult(new GetAlarmHistoryInfoReply
      {
        Info = { info }
      });
    }

    public override Task<GetAlarmInfoReply> GetAlarmInfo(GetAlarmInfoRequest request, ServerCallContext context)
    {
      var info = SVTags.GetAlarmInfo(request.TagName);
      return Task.FromResult(new GetAlarmInfoReply
      {
        Info = { info }
      });
    }

    public override Task<GetTriggersInfoReply> GetTriggersInfo(GetTriggersInfoRequest request, ServerCallContext context)
    {
      var info = SVTags.GetTriggersInfo(request.TagName);
      return Task.FromResult(new GetTriggersInfoReply
      {
        Info = { info }
      });
    }

    public override Task<GetListOfTagsReply> GetListOfTags(GetListOfTagsRequest request, ServerCallContext context)
    {
      var info = SVTags.GetListOfTags(request.DocName);
      return Task.FromResult(new GetListOfTagsReply
      {
        Tags = { info }
      });
    }


    /// <summary>
    /// Registration relies on OperationContext.Current; when it is null, as happens outside a WCF
    /// operation, nothing is added, but an empty reply is still returned.
    /// </summary>
    public override Task<RegisterClientCallbackReply> RegisterClientCallback(RegisterClientCallbackRequest request, ServerCallContext context)
    {
      lock (callbackList)
      {
        if (OperationContext.Current != null)
        {
          // The same callback channel goes into both collections, so each unregister has to remove
          // it from both.
          callbackList.Add(OperationContext.Current.GetCallbackChannel<ServiceCommonTypes.Tags.ITagChangedCallback>());
          callbackCollection.Add(OperationContext.Current.GetCallbackChannel<ServiceCommonTypes.Tags.ITagChangedCallback>());
        }
      }
      return Task.FromResult(new RegisterClientCallbackReply());
    }

    public override Task<UnregisterClientCallbackReply> UnregisterClientCallback(UnregisterClientCallbackRequest request, ServerCallContext context)
    {
      lock (callbackList)
      {
        if (OperationContext.Current != null)
        {
          callbackList.Remove(OperationContext.Current.GetCallbackChannel<ServiceCommonTypes.Tags.ITagChangedCallback>());
          callbackCollection.Remove(OperationContext.Current.GetCallbackChannel<ServiceCommonTypes.Tags.ITagChangedCallback>());
        }
      }
      return Task.FromResult(new UnregisterClientCallbackReply());
    }

    /// <summary>
    /// Builds one change notice holding every name in tagNames, each with Value -999 and the given
    /// action, and sends that same object to each registered callback. A null tagNames throws at
    /// Length; an empty array still sends a notice with no items.
    /// </summary>
    public static void SendActionInfoToClients(string[] tagNames, ServiceCommonTypes.Tags.ActionType action)
    {
      lock (callbackCollection)
      {
        var stateInfo = new ServiceCommonTypes.Tags.StateInfoWithTypeServer();
        stateInfo.TagsData = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer[tagNames.Length];
        stateInfo.Action = (int)action;

        var index = 0;
        foreach (var name in tagNames)
        {
          stateInfo.TagsData[index] = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer();
          stateInfo.TagsData[index].Key = name;
          stateInfo.TagsData[index].Value = -999;
          index++;
        }

        var i = 0;
        // i advances only after a successful call. When a callback throws, it is removed and the
        // next callback slides into index i, so the loop still ends. Example with three callbacks
        // where the second throws: index 0 succeeds and i becomes 1; index 1 throws and is
        // removed; the former third callback is now at index 1, succeeds, and i becomes 2, which
        // equals the count of 2.
        while (i < callbackCollection.Count)
        {
          var ctag = callbackCollection[i];
          try
          {
            ctag.UpdateChangedTags(stateInfo);
            i++;
          }
          catch
          {
            callbackCollection.Remove(ctag);
          }
        }
      }
    }

    #endregion

    public override Task<GetTagsFromGroupReply> GetTagsFromGroup(GetTagsFromGroupRequest request, ServerCallContext context)
    {
      var info = TagsGroupUtil.GetTagsFromGroup(request.GroupName, request.ShowError);
      return Task.FromResult(new GetTagsFromGroupReply
      {
        Tags = { info }
      });
    }

    public override Task<GetTagsFromGroupIdReply> GetTagsFromGroupId(GetTagsFromGroupIdRequest request, ServerCallContext context)
    {
      var info = TagsGroupUtil.GetTagsFromGroupId(request.GroupId);
      return Task.FromResult(new GetTagsFromGroupIdReply
      {
        Tags = { info }
      });
    }

    /// <summary>
    /// Returns whatever error value TagManager gives for copying the data types from one tag to
    /// another; this layer does not check it.
    /// </summary>
    public override Task<CopyDataTypesReply> CopyDataTypes(CopyDataTypesRequest request, ServerCallContext context)
    {
      var error = TagManager.CopyDataTypes(request.TagToCopy, request.TagToPaste, request.CopyAllProperties);
      return Task.FromResult(new CopyDataTypesReply
      {
        Error = error
      });
    }

    #region TagsGroup

    public override Task<CreateTagsGroupReply> CreateTagsGroup(CreateTagsGroupRequest request, ServerCallContext context)
    {
      var created = TagsGroupUtil.CreateTagsGroup(request.GroupName);
      return Task.FromResult(new CreateTagsGroupReply
      {
        Created = created
      });
    }

    public override Task<DeleteTagsGroupReply> DeleteTagsGroup(DeleteTagsGroupRequest request, ServerCallContext context)
    {
      var deleted = TagsGroupUtil.DeleteTagsGroup(request.GroupName);
      return Task.FromResult(new DeleteTagsGroupReply
      {
        Deleted = deleted
      });
    }

    public override Task<AddTagsToGroupReply> AddTagsToGroup(AddTagsToGroupRequest request, ServerCallContext context)
    {
      // The repeated TagsName field is copied into a List because TagsGroupUtil takes a list.
      var created = TagsGroupUtil.AddTagsToGroup(request.GroupName, request.TagsName.ToList());
      return Task.FromResult(new AddTagsToGroupReply
      {
        Added = created
      });
    }

    public override Task<RemoveTagsFromGroupReply> RemoveTagsFromGroup(RemoveTagsFromGroupRequest request, ServerCallContext context)
    {
      var deleted = TagsGroupUtil.RemoveTagsFromGroup(request.GroupName, request.TagsName.ToList());
      return Task.FromResult(new RemoveTagsFromGroupReply
      {
        Removed = deleted
      });
    }

    public override Task<GetNotificationsInfoReply> GetNotificationsInfo(GetNotificationsInfoRequest request, ServerCallContext context)
    {
      var info = TagsGroupUtil.GetNotificationInfo(request.GroupName);

      // A group without notification info yields an empty list instead of an error.
      var notifications = info != null
        ? ConvertProtobuf.ConvertAlarmNotificationItemListProto(info)
        : new List<AlarmNotificationItemProto>();

      return Task.FromResult(new GetNotificationsInfoReply
      {
        Notifications = { notifications }
      });
    }

    public override Task<GetNotificationInfoReply> GetNotificationInfo(GetNotificationInfoRequest request, ServerCallContext context)
    {
      var info = TagsGroupUtil.GetNotificationInfo(request.GroupName, request.NotificationAlias);
      // A missing notification yields an empty AlarmNotificationItemProto, so a caller can only
      // spot the miss by its default field values.
      var notification = info != null ?
        ConvertProtobuf.ConvertAlarmNotificationItemProto(info)
        : new AlarmNotificationItemProto();

      return Task.FromResult(new GetNotificationInfoReply
      {
        Notification = notification
      });
    }

    public override Task<CreateNotificationReply> CreateNotification(CreateNotificationRequest request, ServerCallContext context)
    {
      // The protobuf property map is turned into a dictionary before it goes to TagsGroupUtil, and
      // its error value is passed back unchanged.
      var dictionary = ConvertProtobuf.ConvertToDictionary(request.Properties);
      var error = TagsGroupUtil.CreateNotification(request.GroupName, request.Alias, dictionary);
      return Task.FromResult(new CreateNotificationReply
      {
        Error = error
      });
    }

    public override Task<DeleteNotificationReply> DeleteNotification(DeleteNotificationRequest request, ServerCallContext context)
    {
      var error = TagsGroupUtil.DeleteNotification(request.GroupName, request.Alias);
      return Task.FromResult(new DeleteNotificationReply
      {
        Error = error
      });
    }

    #endregion
    
    /// <summary>
    /// Returns the viewer tag names and, as a subset, the names of retentive tags. Each name is cut
    /// to its last path segment and upper-cased, for example "Area/Line1/Motor" becomes "MOTOR".
    /// Names are not deduplicated, so two tags whose names end in the same segment both appear
    /// under it.
    /// </summary>
    public override Task<GetViewerTagsReply> GetViewerTags(GetViewerTagsRequest request, ServerCallContext context)
    {
      var tags = TagManager.GetViewerTags();
      var names = new List<string>();
      var retentives = new List<string>();

      foreach (var ctag in tags)
      {
        var name = ctag.Name.ValueString;
        if (name.Contains("/"))
          name = name.Split("/").Last();

        names.Add(name.ToUpper());

        // A retentive name goes through the same trimming and upper-casing, so it matches its
        // entry in names.
        if (ctag.RetentiveValue.ValueBool)
        {
          retentives.Add(name.ToUpper());
        }
      }

      return Task.FromResult<GetViewerTagsReply>(new GetViewerTagsReply
      {
        Tags = { names },
        Retentives = { retentives }
      });
    }

    public override Task<GetAlarmConfigReply> GetAlarmConfig(GetAlarmConfigRequest request, ServerCallContext context)
    {
      var data = SVTags.GetAlarmConfig(request.DocName);
      GetAlarmConfigReply rep;

      // A null result from SVTags is reported only through HasError, with Config left empty.
      if (data == null)
      {
        rep = new GetAlarmConfigReply();
        rep.HasError = true;
      }
      else
      {
        rep = new GetAlarmConfigReply();
        rep.Config.Add(data);
        rep.HasError = false;
      }
      return Task.FromResult(rep);
    }

    public override Task<SetAlarmConfigReply> SetAlarmConfig(SetAlarmConfigRequest request, ServerCallContext context)
    {
      // The boolean that SVTags returns is passed through as Ok with no further checks.
      var data = ZentaDex.Libs.SVTags.SetAlarmConfig(request.DocName, request.SaveType, request.ConnItem);
      return Task.FromResult(new SetAlarmConfigReply
      {
        Ok = data
      });
    }

    public override Task<GetSaveHistReply> GetSaveHist(GetSaveHistRequest request, ServerCallContext context)
    {
      var data = SVTags.GetSaveHist(request.TagName);
      GetSaveHistReply rep;

      // Same null-to-HasError pattern as GetAlarmConfig, applied to the save-history settings of a
      // single tag.
      if (data == null)
      {
        rep = new GetSaveHistReply();
        rep.HasError = true;
      }
      else
      {
        rep = new GetSaveHistReply();
        rep.Config.Add(data);
        rep.HasError = false;
      }
      return Task.FromResult(rep);
    }
  }
}
