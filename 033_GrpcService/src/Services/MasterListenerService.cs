/*
 * Holds process-wide callback lists that a gRPC master-listener service raises when it is asked to
 * change redundancy or runtime state. Each Register method adds a handler after first removing any
 * entry with the same method, and the matching Unregister method does that removal by walking the
 * invocation list. Handler methods raise the events. Activating runtime also marks this machine as
 * the active, non-redundant master, rewrites several system tags and sets the redundancy status to
 * waiting for a peer. All state is static, so every service instance sees the same subscribers.
 */
using System;
using System.IO;
using ConfigSuite.ProjectSettings;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Core = Kernel;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;

namespace GrpcService.Services;

public partial class MasterListenerService : MasterListener.MasterListenerBase
{
    /// <summary>
    /// These events are static, so a handler registered once is shared by every service instance
    /// the gRPC host creates.
    /// </summary>
    static event ActivateRedundancyHandler    activateRedundancyCallbacks;
    static event DeactivateRedundancyHandler  deactivateRedundancyCallbacks;
    static event ActivateRuntimeHandler       activateRuntimeCallbacks;
    
    static event DeactivateRuntimeHandler     deactivateRuntimeCallbacks;
    
    static event StandByHandler               standByCallbacks;
    
    static event ProjectSavedHandler          projectSavedCallbacks;
    
    static event StartSecondaryAloneHandler   startSecondaryAloneCallbacks;

    /// <summary>
    /// Callbacks for discrepant history, alarm and event requests, each with its own delegate type.
    /// </summary>
    static event GetDiscrepantHistoryHandler  discrepantHistoryCallbacks;
    static event GetDiscrepantAlarmHandler    discrepantAlarmCallbacks;
    static event GetDiscrepantEventHandler    discrepantEventCallbacks;
    
    static MemoryStream                       memoryBuffer    = new();
    
    /// <summary>
    /// Created once, when the type is first used, and kept for the life of the process.
    /// </summary>
    static MasterListenerService              currentInstance = new();
    
    #region DELEGATES
    public static void RegisterOnActivateRedundancy(ActivateRedundancyHandler handler)
    {
        // An empty event has nothing to deduplicate, so the handler is added directly.
        if (activateRedundancyCallbacks == null)
            activateRedundancyCallbacks += handler;
        else
        {
            // Removing before adding stops a handler that registers again from being invoked
            // twice.
            UnregisterOnActivateRedundancy(handler);
            activateRedundancyCallbacks += handler;
        }
    }

    public static void UnregisterOnActivateRedundancy(ActivateRedundancyHandler handler)
    {
        if (activateRedundancyCallbacks == null)
            return;

        // This array is a snapshot, so subtracting from the event inside the loop does not change
        // what the loop iterates over.
        var delegates = activateRedundancyCallbacks.GetInvocationList();
        for (var i = 0; i < delegates.Length; i++)
        {
            var delegateHandler = delegates[i];
            // Only the target method is compared. Each match causes one subtraction of the passed
            // handler, so a handler added twice is removed twice.
            if (delegateHandler.Method != handler.Method)
                continue;
            
            // Subtraction removes the last matching occurrence from the chain and does nothing if
            // none is left.
            activateRedundancyCallbacks -= handler;
        }
    }
    
    /// <summary>
    /// Uses the same remove-then-add pattern as activate redundancy, here for the
    /// deactivate-redundancy event.
    /// </summary>
    public static void RegisterOnDeactivateRedundancy(DeactivateRedundancyHandler handler)
    {
        if (deactivateRedundancyCallbacks == null)
            deactivateRedundancyCallbacks += handler;
        else
        {
            UnregisterOnDeactivateRedundancy(handler);
            deactivateRedundancyCallbacks += handler;
        }
    }

    public static void UnregisterOnDeactivateRedundancy(DeactivateRedundancyHandler handler)
    {
        if (deactivateRedundancyCallbacks == null)
            return;

        var delegates = deactivateRedundancyCallbacks.GetInvocationList();
        for (var i = 0; i < delegates.Length; i++)
        {
            var delegateHandler = delegates[i];
            if (delegateHandler.Method != handler.Method)
                continue;

            deactivateRedundancyCallbacks -= handler;
        }
    }

    public static void RegisterOnActivateRuntime(ActivateRuntimeHandler handler)
    {
        if (activateRuntimeCallbacks == null)
            activateRuntimeCallbacks += handler;
        else
        {
            // Duplicate removal for the runtime event goes through UnregisterOnActivateRuntime.
            UnregisterOnActivateRuntime(handler);
            activateRuntimeCallbacks += handler;
        }

    }

    #endregion

    #region HANDLERS

    static void InvokeActivateRedundancy()
    {
        // The null-conditional call makes raising the event a no-op when nobody is subscribed.
        activateRedundancyCallbacks?.Invoke();
    }
    
    static void OnDeactivateRedundancy()
    {
        deactivateRedundancyCallbacks?.Invoke();
    }
    
    static void ActivateRuntimeState()
        {
           // The state changes below happen only when at least one subscriber exists. With none,
           // only a log line is written.
           if (activateRuntimeCallbacks != null)
            {
                // Subscribers run synchronously before any flag or tag is touched, so an exception
                // from one of them skips every update below.
                activateRuntimeCallbacks();

                // Marks this node as the acting master rather than the standby and records the
                // local address as the master's.
                RedundancyHelper.IsRedundancyServer = false;
                RedundancyHelper.MasterInfo.MasterIP = NetworkHelper.LocalIPAddress;

                // Each system tag is looked up by name and written only if it exists, so a project
                // lacking a tag just skips it.
                var redundancyActivated = TagManager.GetSystemTag("RedundancyActivated");
                if (redundancyActivated != null)
                    redundancyActivated.Value.Value = false;

                var redundancyActivatedTime = TagManager.GetSystemTag("RedundancyActivatedTime");
                if (redundancyActivatedTime != null)
                    redundancyActivatedTime.Value.Value = new DateTime(0);

                var activeMachine = TagManager.GetSystemTag("ActiveMachine");
                if (activeMachine != null)
                    activeMachine.Value.Value = String.Format("{0}/{1}", NetworkHelper.LocalIPAddress, Environment.MachineName);

                var machineName = TagManager.GetSystemTag("MachineName");
                if (machineName != null)
                    machineName.Value.Value = String.Format("{0}", Environment.MachineName);

                var machineIP = TagManager.GetSystemTag("MachineIP");
                if (machineIP != null)
                    machineIP.Value.Value = String.Format("{0}", NetworkHelper.LocalIPAddress);

                var activatedTime = TagManager.GetSystemTag("ActivatedTime");
                if (activatedTime != null)
                    activatedTime.Value.Value = DateTime.Now;

                // Active together with WaitingForPeer means this node runs the project and expects
                // a standby to connect.
                RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Active;

                RedundancyHelper.SetRedundancyServerStatusAndLog(
                    RedundancyHelper.StatusOfRedundancy.WaitingForPeer);

                RuntimeLogger.Log(LogLevel.MessageSeverity.INF, RuntimeSource.System,
                    "Runtime activated with success.");
            }
           else
           {
               RuntimeLogger.Log(LogLevel.MessageSeverity.INF, RuntimeSource.System,
                   "Runtime activation failed.");
           }
        }

    #endregion
}
