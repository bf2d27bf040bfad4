/*
 * Wraps a shared gRPC engine-control client in static methods that start, stop or restart a named
 * engine, pause or unpause engines, and stop the app. Every call goes through the Client property,
 * which builds the client on first use from a channel made by GrpcCertificateHelper. Each call
 * carries a ten-second deadline and returns the boolean flag from the reply. On any exception the
 * method logs it, clears the cached client so the next call builds a fresh channel, and returns
 * false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace Kernel.AppClient
{
    public abstract class EngineClientHelper
    {
        /// <summary>
        /// Cached client shared by all methods. Null means the next Client access creates a new
        /// one.
        /// </summary>
        static GrpcProto.Protos.Engines.EnginesClient client = null;

        public static GrpcProto.Protos.Engines.EnginesClient Client
        {
            get
            {
                // Runs on the first access and again after a failure or Close has cleared the
                // field.
                if (client is null) client = new GrpcProto.Protos.Engines.EnginesClient(Kernel.Helpers.GrpcCertificateHelper.CreateGrpcChannel(false));

                return client;
            }
        }

        public static bool StartEngine(string engine)
        {
            var result = false;

            try
            {
                // The null argument sends no extra metadata headers. The deadline is an absolute
                // UTC time 10000 ms after the call starts, so the call fails if the server has not
                // replied within ten seconds.
                result = Client.StartEngine(new GrpcProto.Protos.StartEngineRequest
                {
                    EngineName = engine
                },
                null,
                DateTime.UtcNow.AddMilliseconds(10000)
                ).HasStarted;
            }
            catch (Exception e)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, e, "EngineClientHelper.StartEngine");
                // Dropping the client means the next call builds a new channel instead of reusing
                // one that just failed.
                client = null;

                result = false;
            }

            return result;
        }

        public static bool StopEngine(string engine)
        {
            var result = false;

            try
            {
                result = Client.StopEngine(new GrpcProto.Protos.StopEngineRequest
                {
                    EngineName = engine
                },
                null,
                DateTime.UtcNow.AddMilliseconds(10000)
                ).HasStopped;
            }
            catch (Exception e)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, e, "EngineClientHelper.StopEngine");
                client = null;

                result = false;
            }

            return result;
        }

        public static bool RestartEngine(string engine)
        {
            var result = false;

            try
            {
                result = Client.RestartEngine(new GrpcProto.Protos.RestartEngineRequest
                {
                    EngineName = engine
                },
                null,
                DateTime.UtcNow.AddMilliseconds(10000)
                ).HasRestarted;
            }
            catch (Exception e)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, e, "EngineClientHelper.RestartEngine");
                client = null;

                result = false;
            }

            return result;
        }

        public static bool StopApp()
        {
            // Stays false when the call throws, because it is only assigned when a reply arrives.
            var result = false;

            try
            {

                result = Client.StopApp(new GrpcProto.Protos.StopAppRequest(), 
                                        null, 
                                        DateTime.UtcNow.AddMilliseconds(10000)).HasStoped;
            }
            catch (Exception e)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, e, "EngineClientHelper.StopApp");
                client = null;
            }

            return result;
        }

        public static bool PauseEngines()
        {
            // Left unassigned here because both the try and the catch set it before the return.
            bool result;

            try
            {
                result = Client.PauseEngines(new GrpcProto.Protos.PauseEnginesRequest(), null, DateTime.UtcNow.AddMilliseconds(10000)).HasPaused;
            }
            catch (Exception e)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, e, "EngineClientHelper.PauseEngines");
                client = null;

                result = false;
            }

            return result;
        }

        public static bool UnpauseEngines()
        {
            // As in StopApp, a thrown exception leaves this at false.
            var result = false;

            try
            {
                result = Client.UnpauseEngines(new GrpcProto.Protos.UnpauseEnginesRequest(), null, DateTime.UtcNow.AddMilliseconds(10000)).HasUnpaused;
            }
            catch (Exception e)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, e, "EngineClientHelper.UnpauseEngines");
                client = null;
            }

            return result;
        }

        /// <summary>
        /// Only clears the cached client, so the next call through Client builds a new channel.
        /// </summary>
        public static void Close() 
        {
            client = null;
        }
    }
}
