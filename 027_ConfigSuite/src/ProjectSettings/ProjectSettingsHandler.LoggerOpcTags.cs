/*
 * Exposes the runtime logger's source filters for the current project as static properties that
 * read from and write to CurrentProjectSetting. Boolean getters report false, and collection
 * getters report an empty list or null, when no project is loaded. Each setter skips work when the
 * new value equals the stored one; otherwise it stores the value and calls saveProjectSettings, so
 * every real change is persisted at once. Turning on any individual boolean source also switches
 * RuntimeLoggerSourceAll off.
 */
using System.Collections.Generic;

namespace ConfigSuite.ProjectSettings;

public abstract partial class ProjectSettingsHandler
{    

    /// <summary>
    /// Pattern shared by the boolean properties below: the getter's null check makes it return
    /// false with no project loaded, while the setter reads CurrentProjectSetting directly and so
    /// expects a project to be present.
    /// </summary>
    public static bool RuntimeLoggerSourceOPCRead
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceOPCRead();
        set
        {
            // Returning early on an unchanged value avoids a redundant save and leaves
            // RuntimeLoggerSourceAll untouched, for example when true is assigned to a source that
            // is already true.
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceOPCRead()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceOPCRead(value);
            // Only a true value clears RuntimeLoggerSourceAll; setting a source to false leaves
            // the catch-all flag as it is. For example, enabling OPC reads while All is true ends
            // with OPC reads true and All false.
            if (value) RuntimeLoggerSourceAll = false;
            // saveProjectSettings runs after the All flag is adjusted, so the state it persists
            // includes both changes.
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceOPCWrite
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceOPCWrite();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceOPCWrite()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceOPCWrite(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerEnableOPC
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerEnableOPC();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerEnableOPC()) return;
            CurrentProjectSetting.SetRuntimeLoggerEnableOPC(value);
            // RuntimeLoggerEnableOPC follows the same rule as the source flags, so enabling it
            // also clears RuntimeLoggerSourceAll.
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceTrigger
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceTrigger();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceTrigger()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceTrigger(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceViewer
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceViewer();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceViewer()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceViewer(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceWeb
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceWeb();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceWeb()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceWeb(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceOpcUaClient
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceOpcUaClient();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceOpcUaClient()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceOpcUaClient(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceOpcUaServer
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceOpcUaServer();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceOpcUaServer()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceOpcUaServer(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceUserMessage
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceUserMessage();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceUserMessage()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceUserMessage(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceAudit
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceAudit();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceAudit()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceAudit(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceTags
    {
        get => CurrentProjectSetting != null && CurrentProjectSetting.GetRuntimeLoggerSourceTags();
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceTags()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceTags(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    /// <summary>
    /// The collection properties below do not touch RuntimeLoggerSourceAll; they only store and
    /// save the given collection.
    /// </summary>
    public static List<string> RuntimeLoggerSourceTagsConfigured
    {
        // With no project loaded this returns a fresh empty list that callers can enumerate,
        // whereas the two dictionary properties below return null in the same case.
        get => CurrentProjectSetting != null ? CurrentProjectSetting.GetRuntimeLoggerSourceTagsConfigured() : new List<string>();
        set
        {
            // The == check compares references, not contents, so only assigning the very instance
            // already stored skips the save; a new list with identical entries is still stored and
            // saved.
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceTagsConfigured()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceTagsConfigured(value);
            saveProjectSettings();
        }
    }

    public static Dictionary<string, List<string>> RuntimeLoggerSourceDriversConfigured
    {
        // Returns null rather than an empty dictionary when no project is loaded, so callers must
        // check before indexing.
        get => CurrentProjectSetting != null ? CurrentProjectSetting.GetRuntimeLoggerSourceDriversConfigured() : null;
        set
        {
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceDriversConfigured()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceDriversConfigured(value);
            saveProjectSettings();
        }
    }

    public static Dictionary<string, List<string>> RuntimeLoggerSourceRbsConfigured
    {
        get => CurrentProjectSetting != null ? CurrentProjectSetting.GetRuntimeLoggerSourceRbsConfigured() : null;
        set
        {
            // As with the other collections, equality here is by reference, so the save is skipped
            // only when the same dictionary instance is assigned back.
            if (value == CurrentProjectSetting.GetRuntimeLoggerSourceRbsConfigured()) return;
            CurrentProjectSetting.SetRuntimeLoggerSourceRbsConfigured(value);
            saveProjectSettings();
        }
    }
}
