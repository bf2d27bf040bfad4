/*
 * Forwards tag operations to a remote tags server over gRPC and turns each reply into a plain .NET
 * value. Every method first calls IsDisconnected, builds a protobuf request from its arguments,
 * sends it through the shared m_TagsServer stub, and unpacks one field of the reply. Exceptions
 * never leave these methods: they are caught, sometimes logged, and replaced by a fallback such as
 * false, an empty list, null or a numeric code. Some calls carry a 60-second deadline and others
 * have none, so a stalled server can block the latter indefinitely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Messages;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using System.Runtime.Loader;
using ConfigSuite.ProjectSettings;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Asks the server to start or stop simulation for one tag and returns nothing, so callers
        /// cannot tell whether the request was sent, skipped because the client is disconnected, or
        /// failed.
        /// </summary>
        public void StartStopTagSimulation(string tagName, bool startSimulation)
        {
            try
            {
                if (!IsDisconnected())
                {
                    // The gRPC deadline is an absolute UTC instant, here 60 seconds from now; if
                    // the server has not answered by then the call throws and the catch below logs
                    // it.
                    m_TagsServer.StartStopTagSimulation(new GrpcProto.Protos.StartStopTagSimulationRequest { TagName = tagName, StartSimulation = startSimulation }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.MessageSeverity.ERROR, exception, $"TagsClientEngine.StartStopTagSimulation");
            }
        }

        /// <summary>
        /// Tells the server to drop communication settings for a tag. An empty name is rejected
        /// locally with a runtime-log error and no request is sent; a null name throws at the
        /// Equals call and is swallowed without any log.
        /// </summary>
        public void RemoveTagCommunication(string tagName)
        {
            try
            {
                if (tagName.Equals(""))
                {
                    // The format string gets the field label and the script-level function name,
                    // so the runtime log names the failing function and argument.
                    string runtimeMessage = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "tag name", "SVTags.RemoveTagCommunication");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, runtimeMessage);
                }
                else
                {
                    if (!IsDisconnected())
                    {
                        m_TagsServer.RemoveTagCommunication(new GrpcProto.Protos.RemoveTagCommunicationRequest { TagName = tagName });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when disconnected or when the call or conversion fails,
        /// so callers must null-check; an empty list means the server answered with no items.
        /// </summary>
        public List<DataWatcherItem> LoadAllTagsDataWatcher(bool loadSystemTags, bool loadlAll = true, List<string> tagsToImport = null)
        {
            List<DataWatcherItem> returnValue = null;

            try
            {
                if (!IsDisconnected())
                {
                    // The collection initializer below adds the list's items to a protobuf
                    // repeated field, which does not accept null, so a missing list is replaced by
                    // an empty one.
                    if (tagsToImport == null)
                    {
                        tagsToImport = new List<string>();
                    }

                    var request = new GrpcProto.Protos.LoadAllTagsDataWatcherRequest
                    {
                        LoadSystemTags = loadSystemTags,
                        LoadAll = loadlAll,
                        TagsToImport = { tagsToImport }
                    };

                    // The reply's protobuf items are copied into a list and mapped to
                    // DataWatcherItem objects by ProtobufConverter.
                    returnValue = ProtobufConverter.ConvertToListDataWatcherItem(m_TagsServer.LoadAllTagsDataWatcher(request).Items.ToList());
                }
            }
            catch (Exception)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Creates a tag document with the given name and returns the server's HasCreated flag;
        /// false also covers disconnection and any exception, which is logged.
        /// </summary>
        public bool Create(string docName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    // The do-while body runs once and returns, so the loop never repeats.
                    do
                    {
                        return m_TagsServer.CreateTagDocument(new GrpcProto.Protos.CreateTagDocumentRequest { DocName = docName }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).HasCreated;
                    }
                    while (false);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.MessageSeverity.ERROR, exception, $"TagsClientEngine.Create");
            }

            return false;
        }

        /// <summary>
        /// Creates a single tag of the named type inside a document, with the same false-on-failure
        /// and logging pattern as Create.
        /// </summary>
        public bool CreateTag(string docName, string tagName, string type)
        {
            try
            {
                if (!IsDisconnected())
                {
                    do
                    {
                        return m_TagsServer.CreateTag(new GrpcProto.Protos.CreateTagRequest { DocName = docName, TagName = tagName, Type = type }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).HasCreated;
                    }
                    while (false);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.MessageSeverity.ERROR, exception, $"TagsClientEngine.CreateTag");
            }

            return false;
        }

        /// <summary>
        /// Creates an array tag whose three dimensions are passed through unchanged; no range check
        /// happens here, so any validation of values such as 0 or negatives is left to the server.
        /// </summary>
        public bool CreateArray(string docName, string tagName, string type, int dim1, int dim2, int dim3)
        {
            try
            {
                if (!IsDisconnected())
                {
                    do
                    {
                        return m_TagsServer.CreateArray(new GrpcProto.Protos.CreateArrayRequest { DocName = docName, TagName = tagName, Type = type, Dim1 = dim1, Dim2 = dim2, Dim3 = dim3 }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).HasCreated;
                    }
                    while (false);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.MessageSeverity.ERROR, exception, $"TagsClientEngine.CreateArray");
            }

            return false;
        }

        /// <summary>
        /// Unlike the other create calls this one has no deadline and discards exceptions without
        /// logging, so a failure looks the same as the server refusing.
        /// </summary>
        public bool CreateDynamicTag(string docName, string tagName, string type)
        {
            try
            {
                if (!IsDisconnected())
                {
                    do
                    {
                        return m_TagsServer.CreateDynamicTag(new GrpcProto.Protos.CreateDynamicTagRequest { DocName = docName, TagName = tagName, Type = type }).HasCreated;
                    }
                    while (false);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the server's HasDeleted flag; false is also returned when disconnected or after
        /// a logged exception.
        /// </summary>
        public bool DeleteTag(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    do
                    {
                        return m_TagsServer.DeleteTag(new GrpcProto.Protos.DeleteTagRequest { TagName = tagName }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).HasDeleted;
                    }
                    while (false);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.MessageSeverity.ERROR, exception, $"TagsClientEngine.DeleteTag");
            }

            return false;
        }

        /// <summary>
        /// The Get...Info methods below share one shape: they return the server's Info strings, or
        /// an empty list both when disconnected and on any error, so an empty result does not prove
        /// the tag has no settings.
        /// </summary>
        public List<string> GetCommunicationInfo(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetCommunicationInfo(new GrpcProto.Protos.GetCommunicationInfoRequest { TagName = tagName }).Info.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        public List<string> GetSimulationInfo(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetSimulationInfo(new GrpcProto.Protos.GetSimulationInfoRequest { TagName = tagName }).Info.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        public List<string> GetHistoryInfo(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetHistoryInfo(new GrpcProto.Protos.GetHistoryInfoRequest { TagName = tagName }).Info.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        public List<string> GetAlarmHistoryInfo(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetAlarmHistoryInfo(new GrpcProto.Protos.GetAlarmHistoryInfoRequest { TagName = tagName }).Info.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        public List<string> GetAlarmInfo(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetAlarmInfo(new GrpcProto.Protos.GetAlarmInfoRequest { TagName = tagName }).Info.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        public List<string> GetTriggersInfo(string tagName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetTriggersInfo(new GrpcProto.Protos.GetTriggersInfoRequest { TagName = tagName }).Info.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns the tag names of a document. A name that is empty or contains whitespace is
        /// logged as invalid, yet the request is still sent, e.g. "Doc 1" produces a log entry and
        /// is then queried anyway.
        /// </summary>
        public List<string> GetListOfTags(string docName)
        {
            try
            {
                // A null document name throws here and the method returns an empty list without
                // logging.
                if ((docName.Any(System.Char.IsWhiteSpace)) || (docName.Equals("")))
                {
                    string runtimeMessage = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "document name", "SVTags.GetListOfTags");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, runtimeMessage);
                }

                if (!IsDisconnected())
                {
                    return m_TagsServer.GetListOfTags(new GrpcProto.Protos.GetListOfTagsRequest { DocName = docName }).Tags.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        /// <summary>
        /// Same validate-then-still-query pattern as GetListOfTags, for a group name; showError is
        /// forwarded for the server to use.
        /// </summary>
        public List<string> GetTagsFromGroup(string groupName, bool showError)
        {
            try
            {
                if ((groupName.Any(System.Char.IsWhiteSpace)) || (groupName.Equals("")))
                {
                    string runtimeMessage = string.Format(StringTable.SVTags_Exception_InvalidCharacteres, "group Name", "SVTags.GetTagsFromGroup");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, runtimeMessage);
                }

                if (!IsDisconnected())
                {
                    return m_TagsServer.GetTagsFromGroup(new GrpcProto.Protos.GetTagsFromGroupRequest { GroupName = groupName, ShowError = showError }).Tags.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        /// <summary>
        /// Looks up tags by group id with no local validation of the id.
        /// </summary>
        public List<string> GetTagsFromGroupId(string groupId)
        {
            try
            {
                if (!IsDisconnected())
                {
                    return m_TagsServer.GetTagsFromGroupId(new GrpcProto.Protos.GetTagsFromGroupIdRequest { GroupId = groupId }).Tags.ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns a numeric status from copying data types from one tag to another. The server's
        /// Error value is passed through, any exception gives 1, and a disconnected client gives
        /// -1, so, for example, a timeout yields 1 while no connection yields -1.
        /// </summary>
        public Int32 CopyDataTypes(string tagToCopy, string tagToPaste, bool copyAllProperties)
        {
            try
            {
                if (!IsDisconnected())
                {
                    do
                    {
                        return m_TagsServer.CopyDataTypes(new GrpcProto.Protos.CopyDataTypesRequest { TagToCopy = tagToCopy, TagToPaste = tagToPaste, CopyAllProperties = copyAllProperties }).Error;
                    }
                    while (false);
                }
            }
            catch
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Creates a tag group and returns the server's Created flag, or false when disconnected or
        /// on any unlogged exception; no deadline is set on this call.
        /// </summary>
        public bool CreateTagsGroup(string groupName)
        {
            try
            {
                if (!IsDisconnected())
                {
                    do
                    {
                        return m_TagsServer.CreateTagsGroup(new GrpcProto.Protos.CreateTagsGroupRequest { GroupName = groupName }).Created;
                    }
                    while (false);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

    }
}
