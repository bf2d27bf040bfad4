/*
 * Sends blocking gRPC requests that read a dynamic vector's length or a tag's size in one
 * dimension, or that clear a vector or remove one element from it. The two queries return 0 both
 * when disconnected and on any failure, which a caller cannot tell apart from a real zero. The two
 * commands return nothing, so their failures show only in the log.
 */
namespace Kernel.Clients;

using System;
using Grpc.Core;
using GrpcProto.Protos;
using Logger = Kernel.Helpers.Logger;

// The dynamic vector calls ViewerTagManager makes on the tags client and no piece declares; they
// follow AddTagToDynamicVector: skipped while disconnected, one minute deadline, failures logged.
public partial class TagsClientEngine
{
    /// <summary>
    /// The number of elements of a dynamic vector; 0 when disconnected or on failure.
    /// </summary>
    public int DynamicLength(string tagName)
    {
        try
        {
            // This early return skips logging, unlike the failure path below.
            if (IsDisconnected())
            {
                return 0;
            }

            // Each call sets its own deadline 60 s after it starts. If the service has not
            // answered by then, gRPC throws DeadlineExceeded, which the catch turns into 0.
            return _clientGrpc.DynamicLength(new DynamicLengthRequest() { TagName = tagName },
                deadline: DateTime.UtcNow.AddMilliseconds(60000)).Length;
        }
        catch (Exception ex)
        {
            // Errors here are logged at Error level, while the alarm toggles in the other part log
            // at Trace.
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.DynamicLength");
            return 0;
        }
    }

    /// <summary>
    /// The size of a tag in one of its dimensions; 0 when disconnected or on failure.
    /// </summary>
    public int GetTagSize(string tagName, int dim)
    {
        try
        {
            if (IsDisconnected())
            {
                return 0;
            }

            // dim is sent unchecked, so any range rule for it is left to the service.
            return _clientGrpc.GetTagSize(new GetTagSizeRequest() { TagName = tagName, Dim = dim },
                deadline: DateTime.UtcNow.AddMilliseconds(60000)).TagSize;
        }
        catch (Exception ex)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.GetTagSize");
            return 0;
        }
    }

    public void ClearDynamicVector(string vectorName, bool isRemovingTun, bool canPauseUnpause = true)
    {
        try
        {
            if (IsDisconnected())
            {
                return;
            }

            // canPauseUnpause is true when the caller leaves it out, and it is sent as is.
            _clientGrpc.ClearDynamicVector(new ClearDynamicVectorRequest()
            {
                VectorName = vectorName,
                IsRemovingTun = isRemovingTun,
                CanPauseUnpause = canPauseUnpause
            },
            deadline: DateTime.UtcNow.AddMilliseconds(60000));
        }
        catch (Exception ex)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.ClearDynamicVector");
        }
    }

    public void RemoveTagFromDynamicVector(string vectorName, int index, bool isRemovingTun, bool canPauseUnpause = true)
    {
        try
        {
            if (IsDisconnected())
            {
                return;
            }

            // index is not checked here, so a bad index only shows up as an exception logged
            // below.
            _clientGrpc.RemoveTagFromDynamicVector(new RemoveTagFromDynamicVectorRequest()
            {
                VectorName = vectorName,
                Index = index,
                IsRemovingTun = isRemovingTun,
                CanPauseUnpause = canPauseUnpause
            },
            deadline: DateTime.UtcNow.AddMilliseconds(60000));
        }
        catch (Exception ex)
        {
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RemoveTagFromDynamicVector");
        }
    }
}
