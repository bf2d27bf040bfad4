/*
 * Serves gRPC calls that change and read tag properties through TagManager, plus a chunked
 * protocol for bulk property reads. InitializeGetPropertiesFromTags or
 * InitializeGetPropertyFromTags collects property values for a list of tags and serializes them
 * with protobuf-net into a MemoryStream. The stream is kept in the shared openStreams dictionary
 * under an id from NextRequestId. The client then calls ReadGetPropertiesFromTags with that id
 * until no bytes come back, and FinalizeGetPropertiesFromTags disposes the stream and removes it.
 * Entries that cannot be resolved stay in the output with an empty Key, so positions still line up
 * with the request.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Globalization;
using GrpcProto.Protos;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using Google.Protobuf;
using ProtoBuf;
using System.IO;
using GrpcService.HelpersGrpc;

namespace GrpcService.Services
{
  public partial class TagsService : Tags.TagsBase
  {
    public override Task<ChangeTagPropertyExReply> ChangeTagPropertyEx(ChangeTagPropertyExRequest request, ServerCallContext context)
    {
      try
      {
        // Any failure during conversion or the property change is reported to the client as an
        // error status.
        var r = ConvertProtobuf.ConvertToDicStringObject(request.Properties);
        TagManager.ChangeTagProperty(r);
      }
      catch (RpcException)
      {
        // An RpcException already carries its own status, so it is rethrown unchanged instead of
        // being wrapped as Internal.
        throw;
      }
      catch (Exception ex)
      {
        throw new RpcException(new Status(StatusCode.Internal, ex.Message));
      }
      return Task.FromResult(new ChangeTagPropertyExReply());
    }

    public override Task<GetTagValuesReply> GetTagValues(GetTagValuesRequest request, ServerCallContext context)
    {
      var res = TagManager.GetTagValues(request.TagName, request.Members);
      return Task.FromResult(new GetTagValuesReply { Values = { res } });
    }

    public override Task<SetValuesToTagPropertiesReply> SetValuesToTagProperties(SetValuesToTagPropertiesRequest request, ServerCallContext context)
    {
      var properties = ConvertProtobuf.ConvertToDicStringObject(request.Properties);
      // The incoming properties are converted to a string-keyed dictionary and applied to the
      // entry at Index of the named vector.
      TagManager.SetValueToTagProperties(request.VectorName, request.Index, properties);

      return Task.FromResult(new SetValuesToTagPropertiesReply());
    }

    public override Task<InitializeGetPropertiesFromTagsReply> InitializeGetPropertiesFromTags(InitializeGetPropertiesFromTagsRequest request, ServerCallContext context)
    {
      // The id is taken before the work starts, and -1 replaces it if anything in the try block
      // throws, so the client can detect the failure.
      var id = NextRequestId();
      try
      {
        var memoryStream = new MemoryStream();
        var changedItems = BuildChangedItems(request.TagNames.ToArray());

        ProtoBuf.Serializer.Serialize( memoryStream, changedItems);
        // Rewinding here lets the first ReadGetPropertiesFromTags call start at the first
        // serialized byte.
        memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
        // The stream stays registered until FinalizeGetPropertiesFromTags removes it.
        openStreams.Add(id, memoryStream);

        // The items are needed only to produce the serialized bytes, so they are disposed as soon
        // as those bytes are in the stream.
        if ( changedItems != null)
        {
          for (var i = 0; i < changedItems.Length; i++)
          {
            if ( changedItems[i] != null)
            {
              changedItems[i].Dispose();
              changedItems[i] = null;
            }
          }
          changedItems = null;
        }
      }
      catch
      {
        id = -1;
      }
      return Task.FromResult(new InitializeGetPropertiesFromTagsReply { Id = id });
    }

    public override Task<InitializeGetPropertyFromTagsReply> InitializeGetPropertyFromTags(InitializeGetPropertyFromTagsRequest request, ServerCallContext context)
    {
      var id = NextRequestId();
      try
      {
        var memoryStream = new MemoryStream();
        // Each byte of Properties is one property index, and each index is requested from every
        // tag name.
        var properties = request.Properties.ToByteArray();
        var changedItems = GetPropertyFromTags(request.TagNames.ToArray(), properties);
        ProtoBuf.Serializer.Serialize( memoryStream, changedItems);
        memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

        openStreams.Add(id, memoryStream);
        if (changedItems != null)
        {
          for (var i = 0; i < changedItems.Length; i++)
          {
            if (changedItems[i] != null)
            {
              changedItems[i].Dispose();
              changedItems[i] = null;
            }
          }
          changedItems = null;
        }
      }
      catch
      {
        id = -1;
      }
      return Task.FromResult(new InitializeGetPropertyFromTagsReply { Id = id });
    }

    public override Task<ReadGetPropertiesFromTagsReply> ReadGetPropertiesFromTags(ReadGetPropertiesFromTagsRequest request, ServerCallContext context)
    {
      var bytes = ReadGetPropertiesFromTags(request.Id);
      // A null result, from an unknown id or a stream read to its end, yields a reply without
      // FileBytes, which marks the end of the data.
      var response = (bytes == null) ? new ReadGetPropertiesFromTagsReply() : new ReadGetPropertiesFromTagsReply { FileBytes = ByteString.CopyFrom(bytes) };
      return Task.FromResult(response);
    }

    public override Task<FinalizeGetPropertiesFromTagsReply> FinalizeGetPropertiesFromTags(FinalizeGetPropertiesFromTagsRequest request, ServerCallContext context)
    {
      // An unknown or already finalized id is ignored, so a repeated call does nothing.
      if ( openStreams.ContainsKey(request.Id))
      {
        var r = openStreams[request.Id];
        r.Flush();
        r.Close();
        r.Dispose();
        r = null;
        openStreams.Remove(request.Id);
      }
      return Task.FromResult(new FinalizeGetPropertiesFromTagsReply());
    }

    public override Task<GetAlarmPropsIndexReply> GetAlarmPropsIndex(GetAlarmPropsIndexRequest request, ServerCallContext context)
    {
      var result = TagManager.GetAlarmPropsIndex(request.TagName, request.Prop);
      var response = new GetAlarmPropsIndexReply { Indexes = { result } };
      return Task.FromResult(response);
    }

    /// <summary>
    /// Each entry must look like "name;index", for example "Pump1;3", where the index parses as a
    /// byte from 0 to 255. There is one output item per input entry, and an empty Key marks an
    /// entry that is malformed, unknown, a dummy tag or lacks that property. A null array gives an
    /// empty result.
    /// </summary>
    private ServiceCommonTypes.Tags.ChangedItemWithTypeServer[] BuildChangedItems(string[] tagNames)
    {
      if ( tagNames != null)
      {
        Dictionary<string, ITag> listTags = new Dictionary<string, ITag>();
        var result = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer[tagNames.Length];

        ITag tmpTag;
        for (int i = 0; i < tagNames.Length; i++)
        {
          var s = tagNames[i].Split(';');
          result[i] = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer();
          if (s.Length == 2)
          {
            if (!string.IsNullOrEmpty(s[0]))
            {
              if (byte.TryParse(s[1], out var propertyIndex))
              {
                // Resolved tags, null results included, are cached for the length of this call, so
                // a name repeated with several indexes is looked up only once.
                if (listTags.ContainsKey(s[0]))
                {
                  tmpTag = listTags[s[0]];
                }
                else
                {
                  tmpTag = TagManager.GetRuntimeTagFromTagName(s[0]) as ITag;
                  listTags.Add(s[0], tmpTag);
                }
                if (tmpTag == null)
                {
                  result[i].Key = "";
                }
                else if (TagManager.IsDummyTag(tmpTag))
                {
                  result[i].Key = "";
                }
                else
                {
                  var property = tmpTag.GetProperty(propertyIndex);
                  if (property != null)
                  {
                    // The key is upper-cased, while GetPropertyFromTags keeps the caller's casing.
                    result[i].Key = s[0].ToUpper();
                    result[i].PropertyIndex = property.Index;
                    result[i].Type = (int)property.Type;
                    if (property.Type == EnumTagType.TagTypeDateTime)
                    {
                      // DateTime values are sent as text in the project's historics format, using
                      // the invariant culture, so they don't depend on the server's locale.
                      result[i].Value = property.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                      result[i].Value = property.Value;
                    }
                  }
                  else
                  {
                    result[i].Key = "";
                  }
                }
              }
              else
              {
                result[i].Key = "";
              }
            }
            else
            {
              result[i].Key = "";
            }
          }
          else
          {
            result[i].Key = "";
          }
        }
        listTags.Clear();
        return result;
      }
      else
      {
        return new ServiceCommonTypes.Tags.ChangedItemWithTypeServer[0];
      }
    }

    /// <summary>
    /// Builds the cross product of tags and property indexes in tag-major order, at position i *
    /// properties.Length + j. For example, 2 tags and 3 indexes give 6 items, and tag 1 with index
    /// 2 lands at position 5. Tags are looked up again for each property, and a null tagNames gives
    /// null.
    /// </summary>
    public ServiceCommonTypes.Tags.ChangedItemWithTypeServer[] GetPropertyFromTags(string[] tagNames, byte[] properties)
    {
      if ( tagNames != null)
      {
        var result = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer[tagNames.Length * properties.Length];

        int index = 0;
        for (int i = 0; i < tagNames.Length; i++)
        {
          for (byte j = 0; j < properties.Length; j++)
          {
            result[index] = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer();
            if (string.IsNullOrEmpty(tagNames[i]))
            {
              result[index].Key = "";
            }
            else
            {
              var tmpTag = TagManager.GetRuntimeTagFromTagName(tagNames[i]) as ITag;
              if (tmpTag == null)
              {
                result[index].Key = "";
              }
              else if (TagManager.IsDummyTag(tmpTag))
              {
                result[index].Key = "";
              }
              else
              {
                var tmpTagProp = tmpTag.GetProperty(properties[j]);
                if (tmpTagProp != null)
                {
                  result[index].Key = tagNames[i];
                  result[index].PropertyIndex = properties[j];
                  result[index].Type = (int)tmpTagProp.Type;
                  if (tmpTagProp.Type == EnumTagType.TagTypeDateTime)
                  {
                    result[index].Value = tmpTagProp.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);
                  }
                  else
                  {
                    result[index].Value = tmpTagProp.Value;
                  }
                }
                else
                {
                  result[index].Key = "";
                }
              }
            }
            index++;
          }
          // The processed name is cleared in the caller's array. The caller here passes a copy
          // made by ToArray.
          tagNames[i] = null;
        }
        return result;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Returns the next chunk of a registered stream. The first 4 bytes hold the count of data
    /// bytes that follow, and null means the id is unknown or nothing is left to read.
    /// </summary>
    public byte[] ReadGetPropertiesFromTags(long id)
    {
      if (!openStreams.ContainsKey(id))
      {
        return null;
      }
      var memoryStream = openStreams[id];
      // The buffer is capped at 1,500,000 bytes, which leaves 1,499,996 for data. A 2,000,000-byte
      // stream comes back as 1,499,996 bytes, then 500,004 bytes, then null. Because Length is the
      // full stream length and not the remaining part, a final chunk can carry zero padding after
      // the counted bytes.
      var length = Math.Min(1500000, memoryStream.Length + 4);
      var bytes = new byte[length];
      var read = memoryStream.Read(bytes, 4, bytes.Length - 4);
      if (read <= 0)
      {
        return null;
      }
      else
      {
        // The count is written big-endian. For example, 300 (0x12C) becomes 0, 0, 1, 0x2C.
        bytes[0] = (byte) ((read & 0xff000000u) >> 24);
        bytes[1] = (byte) ((read & 0x00ff0000u) >> 16);
        bytes[2] = (byte) ((read & 0x0000ff00u) >> 8);
        bytes[3] = (byte) ((read & 0x000000ffu));
        return bytes;
      }
    }

    private long NextRequestId()
    {
      // The atomic increment gives each concurrent call its own id.
      return System.Threading.Interlocked.Increment(ref lastStreamId);
    }
  }
}
