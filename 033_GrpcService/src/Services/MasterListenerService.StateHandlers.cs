/*
 * Keeps static, process-wide callback lists for runtime deactivation, stand-by, project-saved and
 * secondary-alone events, and fires them. Each list is a multicast delegate field that this code
 * changes through a compare-and-swap loop, so concurrent adds and removes cannot overwrite each
 * other's result. Public Register/Unregister methods wrap private Add/Remove helpers, and private
 * Run/Invoke methods call whatever list is current. Deactivation also updates the redundancy
 * status and logs, but only after its handlers return.
 */
using System;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.ProjectSettings;

namespace GrpcService.Services
{
    public partial class MasterListenerService : GrpcProto.Protos.MasterListener.MasterListenerBase
    {
        #region RegisterMethodEvent
        /// <summary>
        /// A match is found by comparing MethodInfo only. The loop walks a snapshot of the
        /// invocation list taken before any removal, so removing inside the loop does not disturb
        /// iteration. One Remove call is made for each matching entry.
        /// </summary>
        public static void UnregisterOnActivateRuntime(ActivateRuntimeHandler handler)
        {
            // Null means nothing is registered, and GetInvocationList cannot be called on a null
            // field.
            if (activateRuntimeCallbacks == null) return;

            var methods = activateRuntimeCallbacks.GetInvocationList();
            for (int i = 0; i < methods.Length; i++)
            {
                Delegate? method = methods[i];
                if (method.Method == handler.Method)
                {
                    RemoveActivateRuntimeHandler(handler);
                }
            }
        }

        /// <summary>
        /// Unregistering first keeps registration idempotent. For example, registering H twice
        /// leaves the list as [H] rather than [H, H], so H runs once per deactivation.
        /// </summary>
        public static void RegisterOnDeactivateRuntime(DeactivateRuntimeHandler handler)
        {
            UnregisterOnDeactivateRuntime(handler);
            AddDeactivateRuntimeHandler(handler);
        }

        public static void UnregisterOnDeactivateRuntime(DeactivateRuntimeHandler handler)
        {
            if (deactivateRuntimeCallbacks == null) return;

            var methods = deactivateRuntimeCallbacks.GetInvocationList();
            for (int i = 0; i < methods.Length; i++)
            {
                Delegate? method = methods[i];
                if (method.Method == handler.Method)
                {
                    RemoveDeactivateRuntimeHandler(handler);
                }
            }
        }

        /// <summary>
        /// Delegates are immutable, so Combine builds a new list from the snapshot. CompareExchange
        /// stores it only if the field still holds that snapshot. If another thread changed the
        /// field in between, the loop retries with the fresh value. Combining onto a null field
        /// yields just the new handler.
        /// </summary>
        private static void AddDeactivateRuntimeHandler(DeactivateRuntimeHandler value)
        {
            DeactivateRuntimeHandler? handler;
            DeactivateRuntimeHandler? newValue;
            do
            {
                handler = deactivateRuntimeCallbacks;
                newValue = (DeactivateRuntimeHandler)Delegate.Combine(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref deactivateRuntimeCallbacks, newValue, handler) != handler);
        }

        /// <summary>
        /// Same retry pattern as the add. Delegate.Remove returns null once the last handler is
        /// removed, which is why the cast is nullable. Removing a delegate that is not in the list
        /// returns the list unchanged.
        /// </summary>
        private static void RemoveDeactivateRuntimeHandler(DeactivateRuntimeHandler value)
        {
            DeactivateRuntimeHandler? handler;
            DeactivateRuntimeHandler? newValue;
            do
            {
                handler = deactivateRuntimeCallbacks;
                newValue = (DeactivateRuntimeHandler?)Delegate.Remove(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref deactivateRuntimeCallbacks, newValue, handler) != handler);
        }

        /// <summary>
        /// The redundancy flags and the success log run only when at least one handler exists. They
        /// run after every handler has returned, so a throwing handler leaves the status unchanged.
        /// </summary>
        private static void RunDeactivateRuntime()
        {
            if (deactivateRuntimeCallbacks != null)
            {
                deactivateRuntimeCallbacks();
                RedundancyHelper.IsRedundancyServer = true;
                RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Deactivated;

                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, RuntimeSource.Redundancy, "Runtime deactivated with success.");
            }
        }

        /// <summary>
        /// There is no prior unregister here, so registering the same handler twice makes it run
        /// twice per stand-by.
        /// </summary>
        public static void RegisterOnStandBy(StandByHandler handler)
        {
            AddStandByHandler(handler);
        }

        private static void AddStandByHandler(StandByHandler value)
        {
            StandByHandler? handler;
            StandByHandler? newValue;
            do
            {
                handler = standByCallbacks;
                newValue = (StandByHandler)Delegate.Combine(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref standByCallbacks, newValue, handler) != handler);
        }

        private static void RemoveStandByHandler(StandByHandler value)
        {
            StandByHandler? handler;
            StandByHandler? newValue;
            do
            {
                handler = standByCallbacks;
                newValue = (StandByHandler?)Delegate.Remove(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref standByCallbacks, newValue, handler) != handler);
        }

        /// <summary>
        /// With no handlers registered, this does nothing.
        /// </summary>
        private static void InvokeStandByHandlers()
        {
            if (standByCallbacks != null)
            {
                standByCallbacks();
            }
        }

        /// <summary>
        /// Like stand-by, a handler registered twice will run twice.
        /// </summary>
        public static void RegisterOnProjectSaved(ProjectSavedHandler handler)
        {
            AddProjectSavedHandler(handler);
        }

        private static void AddProjectSavedHandler(ProjectSavedHandler value)
        {
            ProjectSavedHandler? handler;
            ProjectSavedHandler? newValue;
            do
            {
                handler = projectSavedCallbacks;
                newValue = (ProjectSavedHandler)Delegate.Combine(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref projectSavedCallbacks, newValue, handler) != handler);
        }

        private static void RemoveProjectSavedHandler(ProjectSavedHandler value)
        {
            ProjectSavedHandler? handler;
            ProjectSavedHandler? newValue;
            do
            {
                handler = projectSavedCallbacks;
                newValue = (ProjectSavedHandler?)Delegate.Remove(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref projectSavedCallbacks, newValue, handler) != handler);
        }

        private static void InvokeProjectSavedHandlers()
        {
            if (projectSavedCallbacks != null)
            {
                projectSavedCallbacks();
            }
        }
        #endregion event

        public static void RegisterStartSecondaryAloneHandler(StartSecondaryAloneHandler handler)
        {
            AddStartSecondaryAloneHandler(handler);
        }

        /// <summary>
        /// The early return covers the case where nothing has ever been registered.
        /// </summary>
        public static void UnRegisterStartSecondaryAloneHandler(StartSecondaryAloneHandler handler)
        {
            if (startSecondaryAloneCallbacks == null)
            {
                return;
            }

            // If the handler was added more than once, Delegate.Remove drops only its last
            // occurrence, so one call per registration is needed to clear it.
            RemoveStartSecondaryAloneHandler(handler);
        }

        private static void AddStartSecondaryAloneHandler(StartSecondaryAloneHandler value)
        {
            StartSecondaryAloneHandler? handler;
            StartSecondaryAloneHandler? newValue;
            do
            {
                handler = startSecondaryAloneCallbacks;
                newValue = (StartSecondaryAloneHandler?)Delegate.Combine(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref startSecondaryAloneCallbacks, newValue, handler) != handler);
        }

        private static void RemoveStartSecondaryAloneHandler(StartSecondaryAloneHandler value)
        {
            StartSecondaryAloneHandler? handler;
            StartSecondaryAloneHandler? newValue;
            do
            {
                handler = startSecondaryAloneCallbacks;
                newValue = (StartSecondaryAloneHandler?)Delegate.Remove(handler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref startSecondaryAloneCallbacks, newValue, handler) != handler);
        }

        /// <summary>
        /// Handlers run synchronously in registration order on the calling thread, and the first
        /// exception stops the remaining ones.
        /// </summary>
        private static void InvokeStartSecondaryAloneHandlers()
        {
            if (startSecondaryAloneCallbacks != null)
            {
                startSecondaryAloneCallbacks();
            }
        }
    }
}
