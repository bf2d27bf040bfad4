/*
 * These methods turn alarm settings for a named tag on and off on a remote tags server through
 * gRPC calls. The settings cover the LoLo, Lo, HiHi and Hi limits, deviation, watchdog and freeze.
 * Every method follows the same pattern. It returns at once when IsTagsServerNull reports no
 * server stub. Otherwise it builds one request message and sends it on m_TagsServer with a
 * deadline 60 seconds from now. Any exception is caught and logged at Trace severity. Nothing is
 * returned, so callers cannot tell whether the server applied the change.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Grpc.Net.Client;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using System;
using Google.Protobuf;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Sends only the tag name. The Lo, HiHi and Hi variants below do the same with their own
        /// request types.
        /// </summary>
        public void DisableLoLo(string tag)
        {
            try
            {
                // Without a server stub the call does nothing and leaves no trace. The request is
                // not queued or retried, so a change made before the stub exists is lost.
                if (IsTagsServerNull) return;
                // The deadline is an absolute UTC time: the current time plus 60000 ms, which is
                // 60 seconds. A server that does not answer in time produces a gRPC
                // DeadlineExceeded error, which lands in the catch below.
                m_TagsServer.DisableLoLo(new DisableLoLoRequest { Tag = tag }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                // Every failure is swallowed here, including timeouts, connection errors and
                // server-side rejections. It is logged only at Trace level, so it may go unseen
                // unless tracing is on.
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableLoLo");
            }
        }

        public void DisableLo(string tag)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.DisableLo(new DisableLoRequest { Tag = tag }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableLo");
            }
        }

        public void DisableHiHi(string tag)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.DisableHiHi(new DisableHiHiRequest { Tag = tag }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableHiHi");
            }
        }

        public void DisableHi(string tag)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.DisableHi(new DisableHiRequest { Tag = tag }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableHi");
            }
        }

        /// <summary>
        /// This overload also carries an alarm message and priority, so it uses the
        /// EnableDeviationEx call rather than plain EnableDeviation.
        /// </summary>
        public void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int priority)
        {
            try
            {
                if (IsTagsServerNull) return;
                // Variance and timeToLevelUp are passed through unchanged with no client-side
                // checks. Zero, negative or out-of-range values therefore reach the server exactly
                // as given.
                m_TagsServer.EnableDeviationEx(
                    new EnableDeviationExRequest
                    {
                        Tag = tag,
                        Variance = variance,
                        TimeToLevelUp = timeToLevelUp,
                        Message = message,
                        Priority = priority,
                    }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.EnbleDeviation");
            }
        }

        /// <summary>
        /// The shorter overload sends only the tag, variance and timeToLevelUp, without a message
        /// or priority.
        /// </summary>
        public void EnableDeviation(string tag, double variance, int timeToLevelUp)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.EnableDeviation(new EnableDeviationRequest
                {
                    Tag = tag,
                    Variance = variance,
                    TimeToLevelUp = timeToLevelUp
                },
                deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.EnableDeviation");
            }
        }

        /// <summary>
        /// Turns off deviation monitoring for the tag using only its name, whichever enable
        /// overload switched it on.
        /// </summary>
        public void DisableDeviation(string tag)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.DisableDeviation(new DisableDeviationRequest { Tag = tag }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableDeviation");
            }
        }

        /// <summary>
        /// Sends the watchdog time together with a message and priority through EnableWatchDogEx.
        /// The time is an int passed straight to the server, and its unit is set by the server.
        /// </summary>
        public void EnableWatchDog(string tag, int time, string message, int priority)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.EnableWatchDogEx(new EnableWatchDogExRequest
                {
                    Tag = tag,
                    Time = time,
                    Message = message,
                    Priority = priority,
                }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.EnableWatchDog");
            }
        }

        /// <summary>
        /// Same as above but without a message or priority, so the plain EnableWatchDog call is
        /// used.
        /// </summary>
        public void EnableWatchDog(string tag, int time)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.EnableWatchDog(new EnableWatchDogRequest { Tag = tag, Time = time },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.EnableWatchDog");
            }
        }

        /// <summary>
        /// Disables the watchdog for the tag, using only its name.
        /// </summary>
        public void DisableWatchDog(string tag)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.DisableWatchDog(new DisableWatchDogRequest { Tag = tag },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableWatchDog");
            }
        }

        /// <summary>
        /// Freeze monitoring takes a deadband and a time, plus a message and priority for the Ex
        /// request. None of these values is validated before it is sent.
        /// </summary>
        public void EnableFreeze(string tag, double deadband, int time, string message, int priority)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.EnableFreezeEx(new EnableFreezeExRequest
                {
                    Tag = tag,
                    Deadband = deadband,
                    Time = time,
                    Message = message,
                    Priority = priority,
                }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.EnableFreeze");
            }
        }

        /// <summary>
        /// Freeze overload without message and priority, calling the plain EnableFreeze RPC.
        /// </summary>
        public void EnableFreeze(string tag, double deadband, int time)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.EnableFreeze(new EnableFreezeRequest
                {
                    Tag = tag,
                    Deadband = deadband,
                    Time = time
                },
                deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.EnableFreeze");
            }
        }

        /// <summary>
        /// Disables freeze monitoring for the tag. As everywhere in this file, a failure is only
        /// logged.
        /// </summary>
        public void DisableFreeze(string tag)
        {
            try
            {
                if (IsTagsServerNull) return;
                m_TagsServer.DisableFreeze(new DisableFreezeRequest { Tag = tag },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSeverity.Trace, e, "TagsClientEngine.DisableFreeze");
            }
        }
    }
}
