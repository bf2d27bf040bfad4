/*
 * Wraps gRPC calls to a tags server that return lists of names for chart categories, chart values
 * and managers. Each method sends no request and returns emptyDynamicTagsNames when
 * CheckServerAvailability returns true. Each request gets a 60-second deadline, and failures are
 * logged and fall back to the same empty array. The multi-tag value lookup is a three-step
 * exchange (init, repeated reads of framed byte chunks, then finalize) run while holding a named
 * mutex, so concurrent callers do not interleave those steps. The collected bytes are deserialized
 * with protobuf-net into a string array.
 */
using System;
using System.IO;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using ProtoBuf;
using System.Linq;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        public string[] GetChartCategoryTagNames(string tagName)
        {
            try
            {
                // A true result means no request is sent and the shared empty array is returned
                // instead.
                if (CheckServerAvailability())
                {
                    return emptyDynamicTagsNames;
                }

                // The deadline is fixed at 60000 ms from the current UTC time, so a stalled server
                // surfaces as an exception that the catch below logs.
                var reply = m_TagsServer.GetChartCategoryTagNames(new GetChartCategoryTagNamesRequest
                    { TagName = tagName },deadline: DateTime.UtcNow.AddMilliseconds(60000));
                return reply.Categories.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.GetChartCategoryTagName");
            }

            return emptyDynamicTagsNames;
        }




        public string[] GetChartValuesName(string tagName, int chartType, string serieName)
        {
            try
            {
                if (CheckServerAvailability())
                    return emptyDynamicTagsNames;

                var reply = m_TagsServer.GetChartValuesName(new GetChartValuesNameRequest
                {
                    TagName = tagName,
                    ChartType = chartType,
                    SerieName = serieName
                },deadline: DateTime.UtcNow.AddMilliseconds(60000));
                return reply.Values.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.GetChartValuesName");
            }

            return emptyDynamicTagsNames;
        }

        public string[] GetChartValuesName(string[] tagNames, int chartType, string serieName)
        {
            if (CheckServerAvailability())
                return emptyDynamicTagsNames;

            string[] retValues;
            Mutex m = null;
            try
            {
                // The name in m_GetChartValuesName ties every caller to the same mutex. If it
                // already existed, this call blocks in WaitOne until the holder releases it, and
                // the outer finally releases it on every exit path.
                m = new Mutex(initiallyOwned: true, m_GetChartValuesName, out var created);
                if (!created)
                    m.WaitOne();

                // The finalize request in the inner finally is sent only once this check has
                // passed, because an early return here happens before that try block is entered.
                if (!m_TagsServer.InitGetChartValuesNameVector(new InitGetChartValuesNameVectorRequest
                {
                    TagNames = { tagNames },
                    ChartType = chartType,
                    SerieName = serieName
                },deadline: DateTime.UtcNow.AddMilliseconds(60000)).HasInitialized) return emptyDynamicTagsNames;

                MemoryStream ms = null;

                try
                {
                    try
                    {
                        ms = new MemoryStream();
                        int length = 0;

                        while (true)
                        {
                            var reply =
                                m_TagsServer.ReadChartValuesNameVector(new ReadChartValuesNameVectorRequest(),deadline: DateTime.UtcNow.AddMilliseconds(60000));
                            // A null payload ends the stream and makes the method return null
                            // rather than the empty array.
                            if (reply.FileBytes == null)
                            {
                                ms = null;
                                break;
                            }
                            var bytes = reply.FileBytes.ToByteArray();

                            if (bytes == null) break;
                            if (bytes.Length == 0) break;
                            // Each chunk starts with a two-byte big-endian length: bytes 0x01,
                            // 0x2C give 300, so 300 payload bytes starting at offset 2 are
                            // appended. An empty chunk ends the loop normally.
                            length = bytes[0] << 8;
                            length |= bytes[1];

                            ms.Write(bytes, 2, length);
                        }

                        if (ms == null)
                            return null;

                        // Rewinding is needed because writing left the position at the end, where
                        // Deserialize would find nothing to read.
                        ms.Seek(0, SeekOrigin.Begin);
                        retValues = Serializer.Deserialize<string[]>(ms);
                        return retValues;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.GetChartValuesName - Internal");
                    }

                    return emptyDynamicTagsNames;
                }
                finally
                {
                    // This runs before the outer finally releases the mutex, so the server-side
                    // vector is finalized while this caller still holds it.
                    m_TagsServer.FinalizeGetChartValuesNameVector(new FinalizeGetChartValuesNameVectorRequest(),deadline: DateTime.UtcNow.AddMilliseconds(60000));
                    ms?.Close();
                    ms?.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.GetChartValuesNames");
            }
            finally
            {
                if (m != null)
                {
                    m.ReleaseMutex();
                    m = null;
                }
            }

            return emptyDynamicTagsNames;
        }






        public string[] RetrieveAllManagersNames()
        {
            try
            {
                // The condition is inverted compared with the other methods, but the rule is the
                // same: a request is sent only when CheckServerAvailability returns false.
                if (!CheckServerAvailability())
                {
                    var reply = m_TagsServer.RetrieveAllManagersNames(new RetrieveAllManagersNamesRequest(),deadline: DateTime.UtcNow.AddMilliseconds(60000));
                    return reply.Managers.ToArray();
                }
                return emptyDynamicTagsNames;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.RetrieveAllManagersNames");
                return emptyDynamicTagsNames;
            }
        }

    }

}
