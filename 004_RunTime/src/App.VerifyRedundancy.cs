/*
 * Runs one periodic redundancy check for a two-machine runtime pair, as a System.Timers handler on
 * the App partial class. Each tick polls the peer's status and sends or requests the redundancy
 * project when flagged. It then walks an ordered chain of status comparisons that either leaves
 * this runtime's role unchanged or calls ActivateRedundancyRuntime, DeactivateRedundancyRuntime or
 * StartRedundancyAlone. The role choice depends on shared RedundancyHelper state and on the
 * DefaultMainServer, Server1 and Server2 project settings, matched against this machine's IP
 * addresses. Every path that completes without an exception ends at the Exit label, which
 * publishes the activation system tags and starts the system tag update thread if it does not
 * exist yet.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;

using HistoryEngine;
using AlarmsEngine;
using AlarmsEditor;
using ConfigSuite;
using ConfigSuite.ProjectSettings;

using Editors;

using GrpcService;

using Kernel;
using Kernel.Helpers;
using Kernel.Tag;

using OPCDAClientEngine;
using OPCDAClientEngine.Tag;
using OPCUAClientEngine;

using RecipeEditor.Utils;

using RuleBasedSystemEngine;

using ScriptEngine;
using ScriptEngine.Runtime;

using SimulationEngine;


using TunnelingEngine;

using VXLEngine;
using RecipeEngine;

using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.AppClient;
using EventsEngine;
using ReportEngine;
using DriverEngine;
using WPFHelpers;
using ConfigSuite.Internationalization;
using FunctionLibrary;

namespace RunTime
{
    public partial class App : Application
    {
        /// <summary>
        /// Elapsed handler of a System.Timers timer, so it runs on a thread pool thread and a new
        /// tick can fire while an earlier one is still working; the lock below turns such an
        /// overlapping tick into a no-op.
        /// </summary>
        private void VerifyRedundancyIsOnline(object sender, ElapsedEventArgs e)
        {
            // Non-blocking: if an earlier tick still holds the lock, for example during a 500 ms
            // sleep below, this tick is dropped rather than queued. Returning before the try means
            // the finally never calls Monitor.Exit on a lock this thread does not own.
            if (!Monitor.TryEnter(lockVerifyRedundant))
                return;
            try
            {
                // Captured once so every timestamp tag written in this tick gets the same value.
                DateTime now = DateTime.Now;

                // Cleared before the status query and the project send, so the request check just
                // below reacts only to a request raised after this point in the same tick.
                RedundancyHelper.RequestRedundancyProject = false;
                // Every later decision in this tick compares against this one snapshot of the
                // peer's status; only the master-server branch queries the peer again.
                RedundancyHelper.OtherServerStatus = Client.ServerStatus(1000);
                if (RedundancyHelper.NeedToSendRedundancyProject)
                {
                    // The flag is cleared before sending, so if SendRedundancyProject throws, the
                    // send is not repeated on the next tick unless something sets the flag again.
                    RedundancyHelper.NeedToSendRedundancyProject = false;
                    ProjectHelper.SendRedundancyProject();
                }

                if (RedundancyHelper.RequestRedundancyProject)
                    Client.RequestRedundancyProject();

                // Any state other than Running forces this runtime down before the role checks
                // run.
                if (RedundancyHelper.ServerStatus != RedundancyHelper.StatusOfServer.Running)
                    DeactivateRedundancyRuntime();

                // The peer does not answer (a stopped runtime reads NotAvailable) while this one stands by: it
                // runs alone, as 047's tick takes over from an offline peer.
                if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.NotAvailable &&
                    RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.StandBy)
                {
                    // Goes straight to Exit, skipping the role tags and every later check for this
                    // tick.
                    StartRedundancyAlone();
                    goto Exit;
                }

                // Mirrors the current role into the activation tags; the Exit block writes
                // RedundancyActivated and RedundancyActivatedTime again before the tick ends.
                if (RedundancyHelper.IsRedundancyServer)
                {
                    #region Atualizando os tags de redundância
                    ITag serverActivated = TagManager.GetSystemTag(eSystemTag.RedundancyActivated.ToString());
                    if (serverActivated != null)
                        serverActivated.Value.Value = true;

                    ITag serverActivatedTime = TagManager.GetSystemTag(eSystemTag.RedundancyActivatedTime.ToString());
                    if (serverActivatedTime != null)
                        serverActivatedTime.Value.Value = now;
                    #endregion
                }
                else
                {
                    #region Atualizando os tags de redundância
                    ITag serverActivated = TagManager.GetSystemTag(eSystemTag.RedundancyActivated.ToString());
                    if (serverActivated != null)
                        serverActivated.Value.Value = false;

                    ITag serverActivatedTime = TagManager.GetSystemTag(eSystemTag.RedundancyActivatedTime.ToString());
                    // A default DateTime marks the activation time as unset while this machine
                    // does not hold the server role.
                    if (serverActivatedTime != null)
                        serverActivatedTime.Value.Value = new DateTime();
                    #endregion
                }



                // A machine that claims the server role but is not yet Running re-checks the
                // master project and may hand over to the peer.
                if ((RedundancyHelper.IsRedundancyServer && RedundancyHelper.ServerStatus != RedundancyHelper.StatusOfServer.Running))
                {
                    //obtendo o Id do projeto ativo
                    var proj = Client.HasMasterConfigured();
                    // A Guid mismatch means the registered master belongs to a different project.
                    // The server role is then dropped, and control falls through to the general
                    // checks below instead of exiting.
                    Guid myMasterProject = proj.Key;
                    if (myMasterProject.CompareTo(this.projectInfo.ProjectID) != 0)
                        RedundancyHelper.IsRedundancyServer = false;
                    else
                    {
                        // Int32.Parse throws on a non-numeric RedundancyPort. The catch below logs
                        // it, and the Exit block is skipped for that tick.
                        Client.SetMasterServer(this.projectInfo, NetworkHelper.GetRedundancyLocalIp(), Int32.Parse(RedundancyHelper.RedundancyPort));
                        // Settings are only pulled when the peer answers.
                        if (Client.ServerStatus(1000) != RedundancyHelper.StatusOfServer.NotAvailable)
                        {
                            // Loaded before the DefaultMainServer comparisons just below, which
                            // read CurrentProjectSetting.
                            Client.GetProjectSettings();
                        }

                        // Trace with the peer Running. For "Server 1", a machine that does not own
                        // the Server1 address exits unchanged, while the owner of that address
                        // falls through to the deactivation just after this block; "Server 2"
                        // works the same with Server2. For "None", both owners are deactivated
                        // here and any other machine is deactivated by the next check, as is any
                        // other setting value.
                        if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Running)
                        {
                            if (ProjectSettingsHandler.CurrentProjectSetting.DefaultMainServer == "Server 1")
                            {
                                if (!NetworkHelper.GetLocalIpAddresses().Contains(ProjectSettingsHandler.CurrentProjectSetting.Server1))
                                    goto Exit;
                            }
                            else if (ProjectSettingsHandler.CurrentProjectSetting.DefaultMainServer == "Server 2")
                            {
                                if (!NetworkHelper.GetLocalIpAddresses().Contains(ProjectSettingsHandler.CurrentProjectSetting.Server2))
                                    goto Exit;
                            }
                            else if (ProjectSettingsHandler.CurrentProjectSetting.DefaultMainServer == "None")
                            {
                                if (NetworkHelper.GetLocalIpAddresses().Contains(ProjectSettingsHandler.CurrentProjectSetting.Server1))
                                {
                                    DeactivateRedundancyRuntime();
                                    goto Exit;
                                }
                                else if (NetworkHelper.GetLocalIpAddresses().Contains(ProjectSettingsHandler.CurrentProjectSetting.Server2))
                                {
                                    DeactivateRedundancyRuntime();
                                    goto Exit;
                                }
                            }
                        }

                        if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Running)
                        {
                            DeactivateRedundancyRuntime();
                            goto Exit;
                        }

                        // Reached only when the peer is not Running: this machine keeps the server
                        // role and records the Waiting state.
                        RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Waiting);
                        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Redundancy, "Runtime activated with success.");
                        goto Exit;
                    }
                }

                // From here the checks run in order and the first match ends the tick. A peer that
                // is NotAvailable while this machine is StandBy never gets here, because that case
                // already went to StartRedundancyAlone.
                if ((RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.NotAvailable) &&
                    (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.Running))
                    goto Exit;

                // With "Server 1" as default main server, an unreachable peer leaves this machine
                // in whatever state the earlier steps set, whatever its own status.
                if ((ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.DefaultMainServer == "Server 1") &&
                    (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.NotAvailable))
                    goto Exit;

                if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.ActivateWithoutMaster && RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.StandBy)
                {
                    // Sleeping while holding the lock makes any tick that fires meanwhile skip via
                    // TryEnter.
                    Thread.Sleep(500);
                    goto Exit;
                }

                // An unreachable peer does not disturb a machine already running without a master.
                if ((RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.NotAvailable) &&
                    (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.ActivateWithoutMaster))
                    goto Exit;

                if ((RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.NotAvailable))
                {
                    // Only the remaining unreachable-peer cases arrive here: a status other than
                    // Running, StandBy or ActivateWithoutMaster, with a default main server other
                    // than "Server 1".
                    RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.InactivatedByTimeOut);
                    Thread.Sleep(500);
                    goto Exit;
                }

                // This machine is stopped (stood by: past the first check it is Running or StandBy) while the peer
                // answers; first clear the activation tags, then publish identity and decide the role from the
                // default main server setting.
                if (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.StandBy)
                {
                    Thread.Sleep(500);
                    RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.ServerOffline);
                    #region Ativando TAG de redundancia
                    #region Atualizando os tags de redundância
                    ITag serverActiv = TagManager.GetSystemTag(eSystemTag.RedundancyActivated.ToString());
                    if (serverActiv != null)
                        serverActiv.Value.Value = false;

                    ITag serverActivTime = TagManager.GetSystemTag(eSystemTag.RedundancyActivatedTime.ToString());
                    if (serverActivTime != null)
                        serverActivTime.Value.Value = new DateTime();
                    #endregion

                    #region Obtendo as tags do sistema de redundância
                    // Tags are looked up by the enum member's name string. The null checks let a
                    // project without these tags skip the writes.
                    ITag machineName = TagManager.GetSystemTag(eSystemTag.MachineName.ToString());
                    if (machineName == null)
                        machineName = TagManager.GetSystemTag(eSystemTag.MachineName.ToString());

                    ITag machineIP = TagManager.GetSystemTag(eSystemTag.MachineIP.ToString());
                    if (machineIP == null)
                        machineIP = TagManager.GetSystemTag(eSystemTag.MachineIP.ToString());

                    // ActiveMachine below receives this redundancy IP, while MachineName receives
                    // Environment.MachineName.
                    string machineIPString = NetworkHelper.GetRedundancyLocalIp();
                    if (machineIP != null)
                        machineIP.Value.Value = $"{machineIPString}";

                    if (machineName != null)
                        machineName.Value.Value = $"{Environment.MachineName}";
                    #endregion

                    #region Obtendo as tags do sistema de redundância
                    ITag activeMachine = TagManager.GetSystemTag(eSystemTag.ActiveMachine.ToString());
                    if (activeMachine == null)
                        activeMachine = TagManager.GetSystemTag(eSystemTag.ActiveMachine.ToString());

                    ITag activatedTime = TagManager.GetSystemTag(eSystemTag.ActivatedTime.ToString());
                    if (activatedTime == null)
                        activatedTime = TagManager.GetSystemTag(eSystemTag.ActivatedTime.ToString());

                    // If ActiveMachine is missing, the only fallback is rewriting MachineName with
                    // the same value written above.
                    if (activeMachine != null)
                        activeMachine.Value.Value = $"{machineIPString}";
                    else if (machineName != null)
                    {
                        machineName.Value.Value = $"{Environment.MachineName}";
                    }

                    // Uses the tick's captured time, the same value written to
                    // RedundancyActivatedTime at Exit.
                    if (activatedTime != null)
                        activatedTime.Value.Value = now;
                    #endregion
                    #endregion
                    #region Verificando se pode ativar acomo Master
                    // Example: if Server1 is set to an address this machine holds, it activates as
                    // master; otherwise it is deactivated. The setting is compared by exact string
                    // equality, so any other spelling skips to the next branch.
                    if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.DefaultMainServer == "Server 1")
                    {
                        // Set to the Suite.exe path under the install folder before the role
                        // decision, identically in all three branches.
                        m_sSuitePath = Paths.AppendInstallPath("Suite.exe");
                        try
                        {
                            if (NetworkHelper.GetLocalIpAddresses().Contains(ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.Server1))
                            {
                                ActivateRedundancyRuntime();
                            }
                            else
                            {
                                DeactivateRedundancyRuntime();
                            }
                        }
                        catch
                        {
                        }
                        goto Exit;
                    }
                    #endregion
                    #region Verificando se pode ativar acomo Backup
                    // Same rule with Server2: the machine holding the Server2 address activates
                    // and any other deactivates. Exceptions from the address lookup or the role
                    // change are swallowed, and the tick still ends at Exit.
                    if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.DefaultMainServer == "Server 2")
                    {
                        m_sSuitePath = Paths.AppendInstallPath("Suite.exe");
                        try
                        {
                            if (NetworkHelper.GetLocalIpAddresses().Contains(ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.Server2))
                            {
                                ActivateRedundancyRuntime();
                            }
                            else
                            {
                                DeactivateRedundancyRuntime();
                            }
                        }
                        catch
                        {
                            // nao faz nada
                        }
                        goto Exit;
                    }
                    #endregion
                    #region Verificando se pode ativar como None
                    // Any other DefaultMainServer value, for example "None": a machine holding
                    // either configured address is deactivated, and any other machine is left
                    // unchanged. This branch never activates the machine.
                    m_sSuitePath = Paths.AppendInstallPath("Suite.exe");
                    try
                    {
                        if (NetworkHelper.GetLocalIpAddresses().Contains(ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.Server1))
                        {
                            DeactivateRedundancyRuntime();
                            goto Exit;
                        }
                        else if (NetworkHelper.GetLocalIpAddresses().Contains(ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.Server2))
                        {
                            DeactivateRedundancyRuntime();
                            goto Exit;
                        }
                    }
                    catch
                    {
                        // nao faz nada
                    }
                    goto Exit;
                    #endregion
                }               

            // Every path that completes normally ends here. An exception jumps to the catch
            // instead, so these tags and the thread start are skipped for that tick.
            Exit:
                {
                    // RedundancyActivated ends the tick equal to IsRedundancyServer, whatever the
                    // earlier blocks wrote.
                    ITag s = TagManager.GetSystemTag(eSystemTag.RedundancyActivated.ToString());
                    if (s != null)
                        s.Value.Value = RedundancyHelper.IsRedundancyServer;
                    s = TagManager.GetSystemTag(eSystemTag.RedundancyActivatedTime.ToString());
                    if (s != null)
                        s.Value.Value = now;

                    // The thread is created only while the field is null. The token source and
                    // token are assigned first so they exist when ResumeSystemTagUpdates starts
                    // running.
                    if (updateSystemTagsThread == null)
                    {
                        updateSystemTagsCancellationTokenSource = new CancellationTokenSource();
                        updateSystemTagsCancellationToken = updateSystemTagsCancellationTokenSource.Token;

                        updateSystemTagsThread = new Thread(ResumeSystemTagUpdates);
                        // The name makes the thread identifiable in a debugger.
                        updateSystemTagsThread.Name = "Update System Tags";
                        updateSystemTagsThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged as a warning with the full exception text and the tick ends; the next
                // timer tick runs the whole check again.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Redundancy, ex.ToString());
            }
            finally
            {
                // Runs only after TryEnter succeeded, since the early return sits outside the try.
                Monitor.Exit(lockVerifyRedundant);
            }
        }
    }
}
