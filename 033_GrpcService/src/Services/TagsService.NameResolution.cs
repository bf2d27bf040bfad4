/*
 * Implements gRPC handlers on the tags service and helpers that turn a tag reference into a list
 * of element tag names. The simulation and communication handlers pass the request's tag name
 * straight to TagManager. The manager-list handler returns the keys of TagManager.Managers.
 * ResolveTagNames first calls ResolveIndexPlaceholders to replace index expressions containing '@'
 * with the current values of the tags they name, then looks up the rewritten tag and lists one
 * name per element. ReadFramedChunk reads the shared bufferOne stream into a reused array and
 * prefixes each chunk with its byte count.
 */
using Grpc.Core;
using GrpcProto.Protos;
using System;
using System.Linq;
using ZentaDex.Libs;
using System.IO.Compression;
using ProtoBuf;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    public partial class TagsService
        : GrpcProto.Protos.Tags.TagsBase
    {
        /// <summary>
        /// The reply is empty, so the client gets no confirmation of whether the tag name matched
        /// anything.
        /// </summary>
        public override Task<StartStopTagSimulationReply> StartStopTagSimulation(StartStopTagSimulationRequest request, ServerCallContext context)
        {
            TagManager.StartStopTagSimulation(request.TagName, request.StartSimulation);

            return Task.FromResult(new StartStopTagSimulationReply
            {
            });
        }

        public override Task<RemoveTagCommunicationReply> RemoveTagCommunication(RemoveTagCommunicationRequest request, ServerCallContext context)
        {
            TagManager.RemoveTagCommunication(request.TagName);

            return Task.FromResult(new RemoveTagCommunicationReply
            {
            });
        }
        public override Task<RetrieveAllManagersNamesReply> RetrieveAllManagersNames(RetrieveAllManagersNamesRequest request, ServerCallContext context)
        {
            var managersNames = new List<string>();
            // Names are collected in the enumeration order of the Managers collection.
            foreach (var foundManager in TagManager.Managers)
            {
                managersNames.Add(foundManager.Key);
            }

            return Task.FromResult(new RetrieveAllManagersNamesReply
            {
                Managers = { managersNames.ToArray() },
            });
        }

        /// <summary>
        /// Returns null after logging an error in three cases: the name cannot be resolved, the tag
        /// has no parent manager, or the tag is a DynamicVector. The serie argument is only used in
        /// that error message.
        /// </summary>
        private string[] ResolveTagNames(string field, string serie)
        {
            string tagName = field;
            object tag = null;
            int size = 0;
            TagManager parent = null;
            VectorTagEnumerator en = new VectorTagEnumerator(tagName, null);
            en.AllowTagInIndex = true;
            if (en.MoveNext())
            {
                if (en.Current.Indexes.Length != 0)
                {
                    // Placeholders in the tag's own indexes and in its member's indexes are both
                    // substituted into field, which is rewritten in place.
                    ResolveIndexPlaceholders(ref field, en.Current.Indexes);
                }
                if (en.Current.Member != null && en.Current.Member.Indexes.Length != 0)
                {
                    ResolveIndexPlaceholders(ref field, en.Current.Member.Indexes);
                }

                // The name is parsed again because field may now hold literal index values in
                // place of tag references.
                en = new VectorTagEnumerator(field, null);
                en.AllowTagInIndex = true;
                if (en.MoveNext())
                {
                    GeneralTagEnumerator finder = new GeneralTagEnumerator(field, null);
                    // The tag is searched for only when the general parse reports no error, so an
                    // invalid name leaves tag null and ends in the logged error below.
                    if (finder.MoveNext() && finder.Current.ErrorCode.Key == EnumTagStringErrors.NONE)
                    {
                        tag = finder.FindTag(en.Current);
                    }
                    finder.Dispose();
                }
            }

            if (tag != null)
            {
                parent = ((ITypeString)tag).GetParent();
            }

            if (tag == null || parent == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.INTERNAL, string.Format(StringTable.Graphics_Chart_InvalidTagInSerie, field, serie));
                return null;
            }

            if (tag is DynamicVector)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.INTERNAL, StringTable.Chart_DynamicVector);
                return null;
            }
            else if (tag is Vector1Dim)
            {
                size = (tag as Vector1Dim).Size1.ValueInt;
            }
            else if (tag is Vector2Dim)
            {
                // The array length is the product of the dimension sizes; for example, a
                // Vector2Dim of sizes 3 and 4 gives 12 names.
                size = (tag as Vector2Dim).Size1.ValueInt * (tag as Vector2Dim).Size2.ValueInt;
            }
            else if (tag is Vector3Dim)
            {
                size = (tag as Vector3Dim).Size1.ValueInt * (tag as Vector3Dim).Size2.ValueInt * (tag as Vector3Dim).Size3.ValueInt;
            }
            else if (tag is TagManager)
            {
                size = (tag as TagManager).FlatTags.Count;
            }
            else
            {
                // Any tag type not matched above is treated as a single element.
                size = 1;
            }

            string[] elmts = new string[size];

            if (tag is TagManager)
            {
                int counter = 0;
                var tags = (tag as TagManager).FlatTags;
                foreach (var value in tags)
                {
                    elmts[counter] = value.Name.ValueString;
                    counter++;
                }
                return elmts;
            }
            else if (tag is AbstractVector)
            {
                AbstractVector vector = tag as AbstractVector;
                // Reset makes enumeration start from the first element, so elements fill the array
                // in the vector's own order.
                vector.Reset();
                int counter = 0;
                while (vector.MoveNext())
                {
                    elmts[counter] = ((ITag)vector.Current).Name.ValueString;
                    counter++;
                }
                return elmts;
            }
            else if (tag is ITag)
            {
                elmts[0] = (tag as ITag).Name.ValueString;
                return elmts;
            }

            return elmts;
        }

        void ResolveIndexPlaceholders(ref string tagName, string[] indexes)
        {
            for (int i = 0; i < indexes.Length; i++)
            {
                string field = indexes[i];
                string usedTagPath = field;
                if (!field.Contains("@"))
                {
                    continue;
                }

                VectorTagEnumerator subIterator = new VectorTagEnumerator(field, null);
                subIterator.AllowTagInIndex = true;
                if (!subIterator.MoveNext())
                {
                    continue;
                }

                GeneralTagEnumerator subEnumerator = new GeneralTagEnumerator(field, null);
                object subField = subEnumerator.FindTag(subIterator.Current);
                if (subField == null)
                {
                    subEnumerator.Dispose();
                    continue;
                }

                TagManager parent = ((ITypeString)subField).GetParent();
                if (subIterator.Current.IsValid)
                {
                    if (subIterator.Current.Indexes.Length != 0)
                    {
                        // References nested inside this index are resolved first, recursively, and
                        // only usedTagPath is rewritten; tagName still holds the original index
                        // text.
                        ResolveIndexPlaceholders(ref usedTagPath, subIterator.Current.Indexes);
                    }
                    if (subIterator.Current.Member != null && subIterator.Current.Member.Indexes.Length != 0)
                    {
                        ResolveIndexPlaceholders(ref usedTagPath, subIterator.Current.Member.Indexes);
                    }

                    // The leading '@' marks a reference, so it is stripped before the lookup.
                    if (usedTagPath.StartsWith("@"))
                    {
                        usedTagPath = usedTagPath.Substring(1);
                    }

                    // The lookup is made in the manager that owns the referenced tag, not in any
                    // global scope.
                    ITag subTag = parent.GetTag(usedTagPath, false);
                    if (subTag == null)
                    {
                        continue;
                    }

                    // Only the first occurrence of the index text in tagName is replaced.
                    int indexPosition = tagName.IndexOf(field);
                    if (indexPosition >= 0)
                    {
                        tagName = tagName.Remove(indexPosition, field.Length);
                        tagName = tagName.Insert(indexPosition, subTag.Value.Value.ToString());
                    }
                }
                subEnumerator.Dispose();
            }
        }

        /// <summary>
        /// Returns null when there is no buffer or nothing was read. The same 16384-byte array is
        /// returned on every call, so callers must use a chunk before asking for the next one.
        /// </summary>
        private byte[] ReadFramedChunk()
        {
            if (bufferOne == null)
                return null;

            if (bytesOne == null)
            {
                bytesOne = new byte[16384];
            }
            // Data is written from offset 2 so the first two bytes can hold the length. At most
            // 16382 bytes are read, which always fits in two bytes.
            int numbytes = bufferOne.Read(bytesOne, 2, bytesOne.Length - 2);
            if (numbytes > 0)
            {
                // The count is stored big-endian; for example, 300 bytes read gives 0x01 then
                // 0x2C. Bytes past 2 plus the count may hold data left over from an earlier chunk.
                bytesOne[0] = (byte)((numbytes & 0xFF00) >> 8);
                bytesOne[1] = (byte)(numbytes & 0xFF);
            }
            else
            {
                return null;
            }

            return bytesOne;
        }
    }
}
