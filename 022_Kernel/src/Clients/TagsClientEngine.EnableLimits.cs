/*
 * Manages which tag properties this client subscribes to, checks whether the gRPC tag server can
 * be reached, and asks that server to set alarm limits on tags. Subscribing adds a TagKey to the
 * shared subscribedTags set while holding a Monitor lock on that set, and can push pending
 * properties right away. Subscription checks look in subscribedTags and then in subscribedEvents.
 * The two static connection probes each build a channel through GrpcCertificateHelper and call
 * CanConnect. The eight limit setters each send one request with a 60-second deadline unless in
 * design mode, and log any failure as a warning instead of throwing.
 */
using Google.Protobuf.Collections;
using GrpcProto.Protos;
using static GrpcProto.Protos.Tags;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using ProjectSettings = ConfigSuite.ProjectSettings;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        #region Public

        /// <summary>
        /// Adds the key built from name and index to subscribedTags; a key already present is
        /// skipped, with no lock and no send. With syncSubscription true, SendPendingProperties
        /// runs while the lock is still held, so the new key is sent before the method returns.
        /// </summary>
        public void AddPropertyToSubscribe(string name, byte index, bool syncSubscription = false)
        {
            // Records whether Monitor.Enter ran, so the finally block only exits a lock this call
            // took; the path for an already known key never locks.
            var signalLockTaken = false;
            try
            {
                var tagKey = new TagKey(name, index);

                if (!subscribedTags.Contains(tagKey))
                {
                    Monitor.Enter(subscribedTags);
                    signalLockTaken = true;

                    subscribedTags.Add(tagKey);

                    if (syncSubscription)
                    {
                        SendPendingProperties();
                    }
                }
            }
            finally
            {
                // Releases the lock even when SendPendingProperties throws, so later subscribers
                // are not blocked.
                if (signalLockTaken) Monitor.Exit(subscribedTags);
            }
        }

        /// <summary>
        /// Returns true if the key is in subscribedTags or, failing that, in subscribedEvents; a
        /// hit in the first set skips the second lookup.
        /// </summary>
        public bool IsPropertySubscribed(string name, byte index)
        {
            var result = false;

            var tagKey = new TagKey(name, index);

            result = subscribedTags.Contains(tagKey);

            if (!result)
            {
                result = subscribedEvents.ContainsKey(tagKey);
            }

            return result;
        }

        /// <summary>
        /// Static probe that needs no engine instance; it returns true only when the server reply
        /// sets CanConnectToServer.
        /// </summary>
        public static bool CanConnect()
        {
            var status = false;

            try
            {
                var channel = GrpcCertificateHelper.CreateGrpcChannel(false);
                TagsClient tagsClient = new TagsClient(channel);

                // The deadline is 1000 * 60 ms, that is 60 seconds from now in UTC; a null reply
                // counts as false.
                var canConnectReply = tagsClient.CanConnect(new CanConnectRequest(), null, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                status = canConnectReply?.CanConnectToServer ?? false;
            }
            catch
            {
                status = false;
                // Any failure, including a timeout, makes the probe return false instead of
                // throwing, after the channel is handed to GrpcCertificateHelper to close.
                GrpcCertificateHelper.CloseGrpcChannel();
            }

            return status;
        }

        /// <summary>
        /// Check if can connect sending a empty message, then check the response for errors
        /// </summary>
        /// <returns>The error due the connection, null if everything is OK</returns>
        public static Exception CanConnectError()
        {
            Exception ex = null;

            try
            {
                var channel = GrpcCertificateHelper.CreateGrpcChannel(false);
                TagsClient tagsClient = new TagsClient(channel);

                // Ignore the result, an error on call will throw the exception
                var _ = tagsClient.CanConnect(new CanConnectRequest());
            }
            catch (Exception e)
            {
                ex = e;
            }

            return ex;
        }

        /// <summary>
        /// Sends a low-low limit with its alarm message and priority through the extended
        /// EnableLoLoEx call.
        /// </summary>
        public void EnableLoLo(string tag,
                               double limit,
                               string message,
                               int priority)
        {
            try
            {
                // In design mode no request is sent and the call silently does nothing.
                if (!IsInDesignMode)
                {
                    tagsClient.EnableLoLoEx(new EnableLoLoExRequest
                    {
                        Tag = tag,
                        Limit = limit,
                        Message = message,
                        Priority = priority
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnableLoLo");
            }
        }

        /// <summary>
        /// Same pattern as the extended low-low setter, sending a low limit, message and priority
        /// through EnableLoEx.
        /// </summary>
        public void EnableLo(string tag,
                             double limit,
                             string message,
                             int priority)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableLoEx(new EnableLoExRequest
                    {
                        Tag = tag,
                        Limit = limit,
                        Message = message,
                        Priority = priority
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnableLo");
            }
        }

        /// <summary>
        /// Same pattern, sending a high-high limit, message and priority through EnableHiHiEx.
        /// </summary>
        public void EnableHiHi(string tag,
                               double limit,
                               string message,
                               int priority)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableHiHiEx(new EnableHiHiExRequest
                    {
                        Tag = tag,
                        Limit = limit,
                        Message = message,
                        Priority = priority
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnebleHiHi");
            }
        }

        /// <summary>
        /// Same pattern, sending a high limit, message and priority through EnableHiEx.
        /// </summary>
        public void EnableHi(string tag,
                             double limit,
                             string message,
                             int priority)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableHiEx(new EnableHiExRequest
                    {
                        Tag = tag,
                        Limit = limit,
                        Message = message,
                        Priority = priority
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnebleHi");
            }
        }

        /// <summary>
        /// Overload without message or priority: it sends only tag and limit through the plain
        /// EnableLoLo call, not the extended one.
        /// </summary>
        public void EnableLoLo(string tag, double limit)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableLoLo(new EnableLoLoRequest
                    {
                        Tag = tag,
                        Limit = limit
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnebleLoLo");
            }
        }

        /// <summary>
        /// Sends only tag and limit through the plain EnableLo call; design mode and error handling
        /// follow the other setters.
        /// </summary>
        public void EnableLo(string tag, double limit)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableLo(new EnableLoRequest
                    {
                        Tag = tag,
                        Limit = limit
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnableLo");
            }
        }

        /// <summary>
        /// Sends only tag and limit through the plain EnableHiHi call, skipped in design mode, with
        /// failures logged as warnings.
        /// </summary>
        public void EnableHiHi(string tag, double limit)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableHiHi(new EnableHiHiRequest
                    {
                        Tag = tag,
                        Limit = limit
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnebleHiHi");
            }
        }

        /// <summary>
        /// Sends only tag and limit through the plain EnableHi call, with the same 60-second
        /// deadline and the same logging of failures.
        /// </summary>
        public void EnableHi(string tag, double limit)
        {
            try
            {
                if (!IsInDesignMode)
                {
                    tagsClient.EnableHi(new EnableHiRequest
                    {
                        Tag = tag,
                        Limit = limit
                    }, deadline: DateTime.UtcNow.AddMilliseconds(1000 * 60));
                }
            }
            catch (Exception e)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, e, "TagsClientEngine.EnebleHi");
            }
        }
        #endregion
    }
}
