/*
 * Serves several lists to gRPC clients in chunks: all tag names, one manager's tag names, one
 * manager's tag name-to-type map, dynamic vector names, manager names and UDTs. Each Init call
 * builds its list, serializes it with protobuf-net into a MemoryStream kept in an instance field,
 * rewinds it and reports HasInitialized. Each Read call returns the next chunk of that stream with
 * a two-byte length prefix, and an empty reply marks the end. Each Finalize call disposes the
 * stream and nulls its fields. Clients must call Init, then Read until empty, then Finalize, and
 * every caller of this instance shares the same stream for a given list.
 */
using Grpc.Core;
using GrpcProto.Protos;
using Google.Protobuf;
using ProtoBuf;
using Kernel.Tag;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProtoBuf.Meta;
using Kernel;
using System;
using System.Linq;

namespace GrpcService.Services
{
    public partial class TagsService : Tags.TagsBase
    {
        /// <summary>
        /// Builds the names of every tag, optionally including system tags, and stages them as a
        /// serialized string array for ReadAllTagsName to hand out chunk by chunk.
        /// </summary>
        public override Task<InitRetrieveAllTagsNameReply> InitRetrieveAllTagsName(InitRetrieveAllTagsNameRequest request, ServerCallContext context)
        {

            var hasInit = false;

            var allTags = TagManager.RetrieveAllTags(request.IncludeSystemTags);

            // One slot per tag, filled in the same order as RetrieveAllTags returns them.
            var allTagsNames = new string[allTags.Count];

            for (int i = 0; i < allTags.Count; i++)
            {
                allTagsNames[i] = allTags[i].Name.ValueString;
            }

            try
            {
                // A fresh stream on each Init means a later Read starts again from the first
                // chunk.
                AllTagsNameStream = new MemoryStream();

                Serializer.Serialize(AllTagsNameStream, allTagsNames);

                AllTagsNameStream.Seek(0, SeekOrigin.Begin);

                hasInit = true;
            }
            catch {
                // A serialization failure is reported to the client as HasInitialized false
                // instead of as an RPC error.
                hasInit = false;
            }

            return Task.FromResult(
              new InitRetrieveAllTagsNameReply
              {
                  HasInitialized = hasInit,
              });
        }

        public override Task<ReadAllTagsNameReply> ReadAllTagsName(ReadAllTagsNameRequest request, ServerCallContext context)
        {
            var fileBytes = ReadAllTagsName();

            // A null chunk means the stream is missing or fully read, so the reply carries no
            // FileBytes and the client takes that as the end of the data.
            return Task.FromResult(
              fileBytes is null
                  ? new ReadAllTagsNameReply()
                  : new ReadAllTagsNameReply
                  {
                      FileBytes = ByteString.CopyFrom(fileBytes),
                  });
        }

        /// <summary>
        /// Releases the staged stream. Calling it without a prior Init, or twice, does nothing
        /// because of the null check.
        /// </summary>
        public override Task<FinalizeRetrieveAllTagsNameReply> FinalizeRetrieveAllTagsName(FinalizeRetrieveAllTagsNameRequest request, ServerCallContext context)
        {
            if (AllTagsNameStream is not null)
            {
                AllTagsNameStream.Flush();
                AllTagsNameStream.Close();
                AllTagsNameStream.Dispose();

                // With the field null, a later ReadAllTagsName call returns null and the RPC
                // answers with an empty reply.
                AllTagsNameStream = null;
                allTagsNameBuffer = null;
            }

            return Task.FromResult(
              new FinalizeRetrieveAllTagsNameReply {}
            );
        }

        /// <summary>
        /// Stages the tag names of one manager. An unknown ManagerName gives HasInitialized false
        /// and leaves any earlier stream as it was.
        /// </summary>
        public override Task<InitRetrieveTagsNameByManagerReply> InitRetrieveTagsNameByManager(InitRetrieveTagsNameByManagerRequest request, ServerCallContext context)
        {
            var hasInit = false;

            if (TagManager.Managers.ContainsKey(request.ManagerName))
            {
                string[] tagsNames = null;

                var tagManager = TagManager.Managers[request.ManagerName];

                // FlatTags takes the names from RetrieveTagsByManager's flattened list. Otherwise
                // the manager's own Tags are used, named by their AtomicName.
                if (request.FlatTags)
                {
                    var flatTags = TagManager.RetrieveTagsByManager(tagManager.Name);

                    tagsNames = new string[flatTags.Count];

                    for (int i = 0; i < flatTags.Count; i++)
                    {
                        tagsNames[i] = flatTags[i].Name.ValueString;
                    }
                }
                else
                {
                    tagsNames = new string[tagManager.Count];

                    var tags = tagManager.Tags;
                    for (int i = 0; i < tags.Count; i++)
                    {
                        // Each tag is cast to ITypeString to get its AtomicName.
                        tagsNames[i] = (tags[i] as ITypeString).AtomicName;
                    }
                }

                try
                {
                    TagsByManagerStream = new MemoryStream();

                    Serializer.Serialize(TagsByManagerStream, tagsNames);

                    TagsByManagerStream.Seek(0, SeekOrigin.Begin);

                    hasInit = true;
                }
                catch {}
            }

            return Task.FromResult(
              new InitRetrieveTagsNameByManagerReply
              {
                  HasInitialized = hasInit,
              });
        }

        public override Task<ReadTagsNameByManagerReply> ReadTagsNameByManager(ReadTagsNameByManagerRequest request, ServerCallContext context)
        {
            var fileBytes = ReadTagsNameByManager();

            return Task.FromResult(
              fileBytes is null
                  ? new ReadTagsNameByManagerReply()
                  : new ReadTagsNameByManagerReply
                  {
                      FileBytes = ByteString.CopyFrom(fileBytes),
                  });
        }

        public override Task<FinalizeRetrieveTagsNameByManagerReply> FinalizeRetrieveTagsNameByManager(FinalizeRetrieveTagsNameByManagerRequest request, ServerCallContext context)
        {
            if (TagsByManagerStream is not null)
            {
                TagsByManagerStream.Flush();
                TagsByManagerStream.Close();
                TagsByManagerStream.Dispose();

                TagsByManagerStream = null;
                TagsByManagerBuffer = null;
            }

            return Task.FromResult(
              new FinalizeRetrieveTagsNameByManagerReply { }
            );
        }

        /// <summary>
        /// Stages a dictionary from tag name to its StringType for one manager, using the same flat
        /// or direct choice as InitRetrieveTagsNameByManager.
        /// </summary>
        public override Task<InitRetrieveTagsNameTypeByManagerReply> InitRetrieveTagsNameTypeByManager(InitRetrieveTagsNameTypeByManagerRequest request, ServerCallContext context)
        {
            var hasInit = false;

            if (TagManager.Managers.ContainsKey(request.ManagerName))
            {
                Dictionary<string, string> tagsAndTypeNameDictionary = new Dictionary<string, string>();

                var tagManager = TagManager.Managers[request.ManagerName];

                if (request.FlatTags)
                {
                    var flatTags = TagManager.RetrieveTagsByManager(tagManager.Name);

                    for (int i = 0; i < flatTags.Count; i++)
                    {
                        // Dictionary.Add throws on a repeated name. That throw happens outside the
                        // try, so it ends the call as an RPC error rather than as HasInitialized
                        // false.
                        tagsAndTypeNameDictionary.Add(flatTags[i].Name.ValueString, flatTags[i].StringType);
                    }
                }
                else
                {
                    var tags = tagManager.Tags;
                    for (int i = 0; i < tags.Count; i++)
                    {
                        // Direct tags are keyed by AtomicName, so two tags with the same atomic
                        // name hit the same Add exception.
                        tagsAndTypeNameDictionary.Add((tags[i] as ITypeString).AtomicName, (tags[i] as ITypeString).StringType);
                    }
                }

                try
                {
                    TagsNameTypeStream = new MemoryStream();

                    Serializer.Serialize(TagsNameTypeStream, tagsAndTypeNameDictionary);

                    TagsNameTypeStream.Seek(0, SeekOrigin.Begin);

                    hasInit = true;
                }
                catch {}
            }

            return Task.FromResult(
              new InitRetrieveTagsNameTypeByManagerReply
              {
                  HasInitialized = hasInit,
              });
        }

        public override Task<ReadTagsNameTypeByManagerReply> ReadTagsNameTypeByManager(ReadTagsNameTypeByManagerRequest request, ServerCallContext context)
        {
            var fileBytes = ReadTagsNameTypeByManager();

            return Task.FromResult(
              fileBytes is null
                  ? new ReadTagsNameTypeByManagerReply()
                  : new ReadTagsNameTypeByManagerReply
                  {
                      FileBytes = ByteString.CopyFrom(fileBytes),
                  });
        }

        public override Task<FinalizeRetrieveTagsNameTypeByManagerReply> FinalizeRetrieveTagsNameTypeByManager(FinalizeRetrieveTagsNameTypeByManagerRequest request, ServerCallContext context)
        {
            if (TagsNameTypeStream is not null)
            {
                TagsNameTypeStream.Flush();
                TagsNameTypeStream.Close();
                TagsNameTypeStream.Dispose();

                TagsNameTypeStream = null;
                tagsNameTypeBuffer = null;
            }

            return Task.FromResult(
              new FinalizeRetrieveTagsNameTypeByManagerReply { }
            );
        }

        /// <summary>
        /// Returns the next chunk of the staged name-to-type stream, or null once it is exhausted
        /// or was never created. Each chunk is a new 16384-byte array: bytes 0 and 1 hold the
        /// payload length big-endian, and up to 16382 payload bytes follow from index 2. For a
        /// 20000-byte stream, the first call reads 16382 bytes with prefix 0x3F 0xFE, the second
        /// reads 3618 with prefix 0x0E 0x22, and the third reads 0 and returns null.
        /// </summary>
        public byte[] ReadTagsNameTypeByManager()
        {
            int bytesRead;

            if (TagsNameTypeStream is null)
            {
                return null;
            }

            // A new array on each call leaves the bytes after the payload as zeros. The whole
            // array is always returned, so the client must trim by the prefix.
            tagsNameTypeBuffer = new byte[16 * 1024];

            // The body returns on its first pass, so this loop behaves like a single if: one read
            // per call.
            while ((bytesRead = TagsNameTypeStream.Read(tagsNameTypeBuffer, 2, tagsNameTypeBuffer.Length - 2)) > 0 && tagsNameTypeBuffer is not null)
#pragma warning disable 618
            {
                // The high byte of the count. 16382 fits in two bytes, so no length is truncated.
                tagsNameTypeBuffer[0] = (byte)((bytesRead & 0xFF00) >> 8);
                tagsNameTypeBuffer[1] = (byte)((bytesRead & 0x00FF));
                return tagsNameTypeBuffer;
            }

            return null;
        }

        /// <summary>
        /// Collects dynamic vector names from every manager and stages them as a string array.
        /// </summary>
        public override Task<InitRetrieveDynamicTagsNamesReply> InitRetrieveDynamicTagsNames(InitRetrieveDynamicTagsNamesRequest request, ServerCallContext context)
        {
            var hasInit = false;

            var allTags = new List<string>();

            foreach (var tagManager in TagManager.Managers.Values)
            {
                var allDynamicVectors = tagManager.FlatDynamicVectors;

                foreach (var dynamicVectors in allDynamicVectors)
                {

                    // Unless RetriveDataType is set, a vector with both a parent and a grandparent
                    // is skipped. Only vectors with no parent, or whose parent has no parent, are
                    // kept.
                    if (!request.RetriveDataType && 
                        dynamicVectors.GetParent() is not null && dynamicVectors.GetParent().GetParent() is not null)
                    {
                        continue;
                    }

                    var dynamicVectorName = TagManager.GetVectorFullName(dynamicVectors);

                    // A full name such as "A/B/C" is reduced to its second segment, "B". Names
                    // without '/' are kept whole.
                    if (dynamicVectorName.Contains('/'))
                    {
                        dynamicVectorName = dynamicVectorName.Split('/')[1];
                    }

                    allTags.Add(dynamicVectorName);
                }
            }

            try
            {
                DynamicTagsNamesStream = new MemoryStream();

                Serializer.Serialize(DynamicTagsNamesStream, allTags.ToArray());

                DynamicTagsNamesStream.Seek(0, SeekOrigin.Begin);

                hasInit = true;
            }
            catch
            {
            }
            finally
            {
                // Empties the temporary list whether or not serialization succeeded. The
                // serialized array is already in the stream by then.
                if (allTags is not null)
                {
                    allTags.Clear();
                    allTags = null;
                }
            }

            return Task.FromResult(
              new InitRetrieveDynamicTagsNamesReply
              {
                  HasInitialized = hasInit,
              });
        }

        public override Task<ReadDynamicTagsNamesReply> ReadDynamicTagsNames(ReadDynamicTagsNamesRequest request, ServerCallContext context)
        {
            var fileBytes = ReadDynamicTagsNames();

            return Task.FromResult(
              fileBytes is null
                  ? new ReadDynamicTagsNamesReply()
                  : new ReadDynamicTagsNamesReply
                  {
                      FileBytes = ByteString.CopyFrom(fileBytes),
                  });
        }

        public override Task<FinalizeRetrieveDynamicTagsNamesReply> FinalizeRetrieveDynamicTagsNames(FinalizeRetrieveDynamicTagsNamesRequest request, ServerCallContext context)
        {
            if (DynamicTagsNamesStream is not null)
            {
                DynamicTagsNamesStream.Flush();
                DynamicTagsNamesStream.Close();
                DynamicTagsNamesStream.Dispose();

                DynamicTagsNamesStream = null;
                DynamicTagsNamesBuffer = null;
            }

            return Task.FromResult(
              new FinalizeRetrieveDynamicTagsNamesReply { }
            );
        }

        /// <summary>
        /// Stages the names of all managers as a string array for ReadAllManagers.
        /// </summary>
        public override Task<InitGetManagersReply> InitGetManagers(InitGetManagersRequest request, ServerCallContext context)
        {
            var hasInit = false;

            var allManagers = TagManager.Managers.Values;

            var allManagerNames = new string[allManagers.Count];

            for (int i = 0; i < allManagers.Count; i++)
            {
                // Backslashes become forward slashes, so "Plant\Line1" is sent as "Plant/Line1".
                // ElementAt walks the value collection from its start on every index.
                allManagerNames[i] = allManagers.ElementAt(i).Name.Replace("\\", '/'.ToString());
            }

            try
            {
                ManagersStream = new MemoryStream();

                Serializer.Serialize(ManagersStream, allManagerNames);

                ManagersStream.Seek(0, SeekOrigin.Begin);

                hasInit = true;
            }
            catch
            {
            }

            return Task.FromResult(
              new InitGetManagersReply
              {
                  HasInitialized = hasInit,
              });
        }

        public override Task<ReadAllManagersReply> ReadAllManagers(ReadAllManagersRequest request, ServerCallContext context)
        {
            var fileBytes = ReadAllManagers();

            return Task.FromResult(
              fileBytes is null
                  ? new ReadAllManagersReply()
                  : new ReadAllManagersReply
                  {
                      FileBytes = ByteString.CopyFrom(fileBytes),
                  });
        }

        /// <summary>
        /// Disposes the managers stream and nulls it, ending ReadAllManagers output.
        /// </summary>
        public override Task<FinalizeGetManagersReply> FinalizeGetManagers(FinalizeGetManagersRequest request, ServerCallContext context)
        {
            if (ManagersStream is not null)
            {
                ManagersStream.Flush();
                ManagersStream.Close();
                ManagersStream.Dispose();

                ManagersStream = null;
                ManagersBuffer = null;
            }

            return Task.FromResult(
              new FinalizeGetManagersReply { }
            );
        }

        /// <summary>
        /// Stages every entry of UDTList, copied to an array. The elements must be serializable by
        /// protobuf-net, or the catch leaves HasInitialized false.
        /// </summary>
        public override Task<InitGetUDTsReply> InitGetUDTs(InitGetUDTsRequest request, ServerCallContext context)
        {
            var hasInit = false;

            var allUDTs = TagManager.UDTList.ToArray();

            try
            {
                UdtsStream = new MemoryStream();

                Serializer.Serialize(UdtsStream, allUDTs);

                UdtsStream.Seek(0, SeekOrigin.Begin);

                hasInit = true;
            }
            catch
            {
            }

            return Task.FromResult(
              new InitGetUDTsReply
              {
                  HasInitialized = hasInit,
              });
        }

        public override Task<ReadAllUDTsReply> ReadAllUDTs(ReadAllUDTsRequest request, ServerCallContext context)
        {
            var fileBytes = ReadAllUDTs();

            return Task.FromResult(
              fileBytes is null
                  ? new ReadAllUDTsReply()
                  : new ReadAllUDTsReply
                  {
                      FileBytes = ByteString.CopyFrom(fileBytes),
                  });
        }

        /// <summary>
        /// Disposes the UDT stream and nulls the field, so later ReadAllUDTs calls yield empty
        /// replies.
        /// </summary>
        public override Task<FinalizeGetUDTsReply> FinalizeGetUDTs(FinalizeGetUDTsRequest request, ServerCallContext context)
        {
            if (UdtsStream is not null)
            {
                UdtsStream.Flush();
                UdtsStream.Close();
                UdtsStream.Dispose();

                UdtsStream = null;
                ManagersBuffer = null;
            }

            return Task.FromResult(
              new FinalizeGetUDTsReply { }
            );
        }

        /// <summary>
        /// Chunks the all-tag-names stream in the same 16384-byte, two-byte-prefix format as
        /// ReadTagsNameTypeByManager, returning null at the end or before Init.
        /// </summary>
        public byte[] ReadAllTagsName()
        {
            int bytesRead;

            if (AllTagsNameStream is null)
            {
                return null;
            }

            allTagsNameBuffer = new byte[16 * 1024];

            while ((bytesRead = AllTagsNameStream.Read(allTagsNameBuffer, 2, allTagsNameBuffer.Length - 2)) > 0 && allTagsNameBuffer is not null)
            #pragma warning disable 618
            {
                allTagsNameBuffer[0] = (byte)((bytesRead & 0xFF00) >> 8);
                allTagsNameBuffer[1] = (byte)((bytesRead & 0x00FF));
                return allTagsNameBuffer;
            }

            return null;
        }

        /// <summary>
        /// Gives the next prefixed chunk of one manager's tag names in the same format, or null
        /// when there is nothing left.
        /// </summary>
        public byte[] ReadTagsNameByManager()
        {
            int bytesRead;

            if (TagsByManagerStream is null)
            {
                return null;
            }

            TagsByManagerBuffer = new byte[16 * 1024];

            while ((bytesRead = TagsByManagerStream.Read(TagsByManagerBuffer, 2, TagsByManagerBuffer.Length - 2)) > 0 && TagsByManagerBuffer is not null)
            #pragma warning disable 618
            {
                TagsByManagerBuffer[0] = (byte)((bytesRead & 0xFF00) >> 8);
                TagsByManagerBuffer[1] = (byte)((bytesRead & 0x00FF));
                return TagsByManagerBuffer;
            }

            return null;
        }

        /// <summary>
        /// Gives the next prefixed chunk of the dynamic vector names, or null once the stream is
        /// exhausted or has been finalized.
        /// </summary>
        public byte[] ReadDynamicTagsNames()
        {
            int bytesRead;

            if (DynamicTagsNamesStream is null)
            {
                return null;
            }

            DynamicTagsNamesBuffer = new byte[16 * 1024];

            while ((bytesRead = DynamicTagsNamesStream.Read(DynamicTagsNamesBuffer, 2, DynamicTagsNamesBuffer.Length - 2)) > 0 && DynamicTagsNamesBuffer is not null)
#pragma warning disable 618
            {
                DynamicTagsNamesBuffer[0] = (byte)((bytesRead & 0xFF00) >> 8);
                DynamicTagsNamesBuffer[1] = (byte)((bytesRead & 0x00FF));
                return DynamicTagsNamesBuffer;
            }

            return null;
        }

        /// <summary>
        /// Gives the next prefixed chunk of the manager names. The buffer is reallocated on each
        /// call, so a returned array is not overwritten by the next read.
        /// </summary>
        public byte[] ReadAllManagers()
        {
            int bytesRead;

            if (ManagersStream is null)
            {
                return null;
            }

            ManagersBuffer = new byte[16 * 1024];

            while ((bytesRead = ManagersStream.Read(ManagersBuffer, 2, ManagersBuffer.Length - 2)) > 0 && ManagersBuffer is not null)
#pragma warning disable 618
            {
                ManagersBuffer[0] = (byte)((bytesRead & 0xFF00) >> 8);
                ManagersBuffer[1] = (byte)((bytesRead & 0x00FF));
                return ManagersBuffer;
            }

            return null;
        }
    }
}
