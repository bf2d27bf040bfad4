/*
 * Exposes fields of the current project setting as static properties, so callers never touch
 * CurrentProjectSetting directly. Getters return a fixed default when no project is loaded: false,
 * 0, "1500", an empty string or a fresh empty object. Setters ignore writes when no project is
 * loaded. Scalar and string setters write and call saveProjectSettings only when the value
 * differs, while collection and object setters always write and save. The two Aux scaling values
 * live in static fields, are never saved, and read as zero when the viewer was opened by the
 * runtime.
 */
using ConfigSuite.Log;
using ConfigSuite.Notifications;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using System.Collections.Generic;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// Reads false with no project. The setter saves only on a real change, so assigning true
        /// twice in a row saves once.
        /// </summary>
        public static bool ShowTooltip
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.ShowTooltip;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if(value != CurrentProjectSetting.ShowTooltip)
                {
                    CurrentProjectSetting.ShowTooltip = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Same read-or-default and save-on-change pattern as ShowTooltip, applied to the scaling
        /// flag stored in the project.
        /// </summary>
        public static bool UsingScalingModifier
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.UsingScalingModifier;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.UsingScalingModifier)
                {
                    CurrentProjectSetting.UsingScalingModifier = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Backed by a static field rather than the project setting, so setting it never calls
        /// saveProjectSettings and the value does not depend on which project is loaded.
        /// </summary>
        public static double AuxScalingModifierHeight
        {
            get
            {
                // Both flags must be true for the stored value to be hidden. When they are, reads
                // give 0, but the setter still stores the value, and it shows again once either
                // flag is false.
                if (RuntimeConfiguration.Program.IsViewer && RuntimeConfiguration.Program.ViewerOpenedByRuntime)
                {
                    return 0;
                }
                return _auxScalingModifierHeight;
            }
            set
            {
                _auxScalingModifierHeight = value;
            }
        }
        /// <summary>
        /// Width counterpart of AuxScalingModifierHeight, with the same viewer check and no
        /// persistence.
        /// </summary>
        public static double AuxScalingModifierWidth
        {
            get
            {
                if (RuntimeConfiguration.Program.IsViewer && RuntimeConfiguration.Program.ViewerOpenedByRuntime)
                {
                    return 0;
                }
                return _auxScalingModifierWidth;
            }
            set
            {
                _auxScalingModifierWidth = value;
            }
        }

        /// <summary>
        /// Reads 0 with no project. The setter compares doubles exactly, so 1.0 over a stored 1.0
        /// saves nothing, but any difference in the last bit counts as a change and saves.
        /// </summary>
        public static double ScalingModifierHeight
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return 0;
                }
                return CurrentProjectSetting.ScalingModifierHeight;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Skipping the save on an equal value keeps repeated assignments, for example from
                // a UI that pushes the same number again, from rewriting the settings each time.
                if (value != CurrentProjectSetting.ScalingModifierHeight)
                {
                    CurrentProjectSetting.ScalingModifierHeight = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Width counterpart of ScalingModifierHeight, with the same exact comparison and
        /// save-on-change.
        /// </summary>
        public static double ScalingModifierWidth
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return 0;
                }
                return CurrentProjectSetting.ScalingModifierWidth;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.ScalingModifierWidth)
                {
                    CurrentProjectSetting.ScalingModifierWidth = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Boolean stored in the project. Reads false with no project and saves only when the
        /// assigned value differs.
        /// </summary>
        public static bool KeepAspectRatio
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.KeepAspectRatio;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.KeepAspectRatio)
                {
                    CurrentProjectSetting.KeepAspectRatio = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Reads false with no project, so audit reads as disabled until a project is loaded.
        /// </summary>
        public static bool AuditEnabled
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.AuditEnabled;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.AuditEnabled)
                {
                    CurrentProjectSetting.AuditEnabled = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Reads "" with no project. The string comparison is ordinal and case-sensitive, so
        /// changing only the letter case counts as a change and saves.
        /// </summary>
        public static string AuditDatabase
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return "";
                }
                return CurrentProjectSetting.AuditDatabase;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.AuditDatabase)
                {
                    CurrentProjectSetting.AuditDatabase = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Public name differs from the stored field EngineeringAccess. This property reads and
        /// writes that field, defaulting to false with no project.
        /// </summary>
        public static bool HasEngineeringAccess
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return false;
                }
                return CurrentProjectSetting.EngineeringAccess;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.EngineeringAccess)
                {
                    CurrentProjectSetting.EngineeringAccess = value;
                    saveProjectSettings();
                }
            }
        }
        /// <summary>
        /// Reads "" with no project, the same value an empty stored password gives, so callers
        /// cannot tell the two cases apart from this getter.
        /// </summary>
        public static string EngineeringAccessPassword
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return "";
                }
                return CurrentProjectSetting.EngineeringAccessPassword;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.EngineeringAccessPassword)
                {
                    CurrentProjectSetting.EngineeringAccessPassword = value;
                    // Runs after the new value is stored and before the save, so UpdateEPHC
                    // already sees the new password in CurrentProjectSetting. Equal assignments
                    // skip both calls.
                    UpdateEPHC();
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Kept as a string. Reads "1500" both with no project and when the stored value is null or
        /// empty, so a stored "" reads back as "1500".
        /// </summary>
        public static string EngineeringNumberOfTags
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return "1500";
                }
                if (string.IsNullOrEmpty(CurrentProjectSetting.EngineeringNumberOfTags))
                {
                    return "1500";
                }
                return CurrentProjectSetting.EngineeringNumberOfTags;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Compares against the raw stored value, not the defaulted one. With "" stored,
                // assigning "1500" counts as a change, stores "1500" and saves. Assigning ""
                // stores "" and the getter still reports "1500".
                if (value != CurrentProjectSetting.EngineeringNumberOfTags)
                {
                    CurrentProjectSetting.EngineeringNumberOfTags = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Also covers a project whose stored dictionary is null. That case, like the no-project
        /// case, yields a new empty dictionary on each read.
        /// </summary>
        public static Dictionary<string,List<string>> DataBaseConnections
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new Dictionary<string,List<string>>();
                }
                // The fallback dictionary is not stored in the project, so entries added to it are
                // lost. Only the stored dictionary, when present, is returned by reference and
                // shared.
                return CurrentProjectSetting.DataBaseConnections ?? new Dictionary<string, List<string>>();
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Setters for the collections and objects below always save, even when the same
                // instance is assigned again. Without a project the write is ignored.
                CurrentProjectSetting.DataBaseConnections = value;
                // Adding to or removing from the dictionary returned by the getter changes project
                // state without calling saveProjectSettings. Assigning it back through this setter
                // is what triggers the save.
                saveProjectSettings();
            }
        }
        /// <summary>
        /// With no project, each read returns a new empty list, so additions to it are discarded.
        /// Otherwise the stored list is returned as it is, with no null fallback as in
        /// DataBaseConnections.
        /// </summary>
        public static List<EmailSetting> Emails
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new List<EmailSetting>();
                }
                return CurrentProjectSetting.Emails;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Stores the list reference itself, so later edits by the caller to the same list
                // change project state without another save.
                CurrentProjectSetting.Emails = value;
                saveProjectSettings();
            }
        }
        /// <summary>
        /// Same pattern as Emails, applied to the WhatsApp entries.
        /// </summary>
        public static List<WhatsAppSetting> WhatsApps
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new List<WhatsAppSetting>();
                }
                return CurrentProjectSetting.WhatsApps;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                CurrentProjectSetting.WhatsApps = value;
                saveProjectSettings();
            }
        }
        /// <summary>
        /// With no project, a new default SecuritySettings instance is returned on each read, so
        /// changes made to it are not kept anywhere.
        /// </summary>
        public static SecuritySettings SecuritySettings
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new SecuritySettings();
                }
                return CurrentProjectSetting.SecuritySettings;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                // Replaces the whole object reference in the project and then saves. Changing
                // members of the object returned by the getter does not save by itself.
                CurrentProjectSetting.SecuritySettings = value;
                saveProjectSettings();
            }
        }
        /// <summary>
        /// With no project, returns a new empty dictionary. Otherwise returns the stored dictionary
        /// directly, so the same in-place edit rules as DataBaseConnections apply.
        /// </summary>
        public static Dictionary<string,string> DicCacheWindows
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new Dictionary<string, string>();
                }
                return CurrentProjectSetting.DicCacheWindows;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                CurrentProjectSetting.DicCacheWindows = value;
                saveProjectSettings();
            }
        }
        /// <summary>
        /// Uses the RemoteToolsSetting class from the Classes namespace. With no project, each read
        /// creates a fresh default instance.
        /// </summary>
        public static Classes.RemoteToolsSetting RemoteToolsSetting
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new Classes.RemoteToolsSetting();
                }
                return CurrentProjectSetting.RemoteToolsSetting;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                CurrentProjectSetting.RemoteToolsSetting = value;
                saveProjectSettings();
            }
        }
        /// <summary>
        /// With no project, returns a new empty list. The setter replaces the stored list reference
        /// and always saves, even when the same list is assigned again.
        /// </summary>
        public static List<string> AlarmEnumerationConfig 
        { 
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return new List<string>();
                }
                return CurrentProjectSetting.AlarmEnumerationConfig;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                CurrentProjectSetting.AlarmEnumerationConfig = value;
                saveProjectSettings();
            }
        }
    }
}
