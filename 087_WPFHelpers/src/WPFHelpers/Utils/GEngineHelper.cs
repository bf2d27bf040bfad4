/*
 * Keeps a static, name-keyed queue of actions that ExecutePendingActions runs once and then
 * empties. Registering a name again replaces its action. A removal request made while the queue is
 * running marks the name as done, so the loop skips it instead of changing the dictionary. A name
 * whose action threw is remembered, and while such a name is queued again, later runs log an error
 * for every remembered name and discard the queue without running anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;
using Kernel.Messages;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace WPFHelpers.Utils
{
  public class GEngineHelper
  {
    /// <summary>
    /// Pending actions keyed by name, locked on the dictionary instance while entries are added,
    /// removed or run.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, System.Action> openAfterError = new System.Collections.Generic.Dictionary<string, System.Action>();
    /// <summary>
    /// True only while ExecutePendingActions is running; it switches RemoveOnOpenActionToExecute
    /// from deleting to marking.
    /// </summary>
    private static bool showDebugInfo = false;
    /// <summary>
    /// Names already run, or asked to be removed, during the current pass; cleared together with
    /// the queue.
    /// </summary>
    private static List<string> funcInit = new List<string>();
    /// <summary>
    /// Names whose action threw; this class only ever adds to it.
    /// </summary>
    private static List<string> funcError = new List<string>();

    public static void AddOnOpenActionToExecute(string name, System.Action oAction)
    {
      if (GEngineHelper.openAfterError == null)
        GEngineHelper.openAfterError = new System.Collections.Generic.Dictionary<string, System.Action>();
      System.Collections.Generic.Dictionary<string, System.Action> obj = GEngineHelper.openAfterError;
      lock (obj)
      {
        if (GEngineHelper.openAfterError.ContainsKey(name))
        {
          GEngineHelper.openAfterError.Remove(name);
          GEngineHelper.openAfterError.Add(name, oAction);
        }
        else
          GEngineHelper.openAfterError.Add(name, oAction);
      }
    }

    public static void RemoveOnOpenActionToExecute(string name, System.Action oAction)
    {
      if (GEngineHelper.openAfterError == null)
        return;
      System.Collections.Generic.Dictionary<string, System.Action> obj = GEngineHelper.openAfterError;
      lock (obj)
      {
        if (!GEngineHelper.openAfterError.ContainsKey(name))
          return;
        // During a run the entry stays in place and is only marked, so the index walk is not
        // shifted; the queue is cleared afterwards anyway.
        if (GEngineHelper.showDebugInfo)
        {
          if (!GEngineHelper.funcInit.Contains(name))
            GEngineHelper.funcInit.Add(name);
        }
        else
          GEngineHelper.openAfterError.Remove(name);
      }
    }

    public static void ExecutePendingActions()
    {
      GEngineHelper.showDebugInfo = true;
      if (GEngineHelper.openAfterError == null || GEngineHelper.openAfterError.Count <= 0)
      {
        GEngineHelper.showDebugInfo = false;
        return;
      }
      // Looks for an earlier failed name that has been queued again; finding none lets the queue
      // run.
      if (GEngineHelper.funcError.FirstOrDefault<string>(sActionwithError => GEngineHelper.openAfterError.ContainsKey(sActionwithError)) == null)
      {
        string name = "";
        System.Collections.Generic.Dictionary<string, System.Action> obj = GEngineHelper.openAfterError;
        lock (obj)
        {
          try
          {
            // Count and ElementAt are read on each pass. For example, with queue {A, B}, if A's
            // action asks to remove B, then B lands in funcInit and is skipped.
            for (int index = 0; index < GEngineHelper.openAfterError.Count; ++index)
            {
              if (GEngineHelper.funcInit.Contains(GEngineHelper.openAfterError.Keys.ElementAt<string>(index)))
                continue;
              name = GEngineHelper.openAfterError.Keys.ElementAt<string>(index);
              GEngineHelper.funcInit.Add(name);
              GEngineHelper.openAfterError.Values.ElementAt<System.Action>(index)();
            }
            GEngineHelper.openAfterError.Clear();
            GEngineHelper.funcInit.Clear();
          }
          catch (Exception ex)
          {
            // name holds the key whose action threw, and any actions after it are dropped unrun.
            GEngineHelper.funcError.Add(name);
            GEngineHelper.openAfterError.Clear();
            GEngineHelper.funcInit.Clear();
            RuntimeLogger.Log(MessageSeverity.Error, new MessageData(string.Format(StringTable.MsgError_GraphicDllDoesntExist, name, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort), name, ex));
          }
        }
      }
      else
      {
        for (int index = 0; index < GEngineHelper.funcError.Count; ++index)
        {
          GEngineHelper.openAfterError.Clear();
          GEngineHelper.funcInit.Clear();
          RuntimeLogger.Log(MessageSeverity.Error, new MessageData(string.Format(StringTable.MsgError_GraphicDllDoesntExist, GEngineHelper.funcError[index], NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort), GEngineHelper.funcError[index]));
        }
      }
      GEngineHelper.showDebugInfo = false;
    }
  }
}
