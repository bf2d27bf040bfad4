/*
 * Exposes the runtime logger source switches as static properties backed by CurrentProjectSetting,
 * and persists each change through saveProjectSettings. The "all sources" switch and the
 * individual source switches exclude each other: turning All on clears every individual flag and
 * the selection and override maps, while turning any single source on sets All to false. Getters
 * return defaults when no project setting is loaded (All true, every source false). Setters
 * dereference CurrentProjectSetting without a null check, so a project setting must be loaded
 * before any switch is written.
 */
using System.Collections.Generic;

using Microsoft.Extensions.Configuration;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        #region properties

        /// <summary>
        /// Master switch for logging every source; its setter is also what the individual source
        /// setters call to leave all-sources mode.
        /// </summary>
        public static bool RuntimeLoggerSourceAll
        {
            get
            {
                // With no project setting loaded, reports true, so callers see all-sources mode as
                // the default.
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceAll());

                return true;
            }
            set
            {
                // Writing the value it already holds does nothing, so no redundant save happens.
                // When a source setter sets All to false while All is already false, this guard
                // also makes the call a no-op.
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceAll())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceAll(value);

                    if (value)
                    {
                        // Entering all-sources mode resets every individual flag, both the named
                        // sources and the numbered options, so none of them stays on beside All.
                        CurrentProjectSetting.SetRuntimeLoggerSourceAlarm(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption01(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceDatabase(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption02(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption03(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption04(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption05(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceGraphics(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption06(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceOPC(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption07(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption08(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption09(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption10(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption11(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption12(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption13(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption14(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption15(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption16(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption17(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption18(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption19(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceSecurity(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceService(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceSystem(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption20(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption21(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceTunneling(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption22(false);
                        CurrentProjectSetting.SetRuntimeLoggerSourceVXL(false);
                        CurrentProjectSetting.SetRuntimeLoggerOption23(false);
                        // In all-sources mode the selection and override maps are set to null
                        // instead of being left holding entries.
                        CurrentProjectSetting.SetRuntimeLoggerSourceSelection(null);
                        CurrentProjectSetting.SetRuntimeLoggerSourceOverrides(null);
                    }
                    else
                    {
                        // Leaving all-sources mode replaces both maps with new empty dictionaries,
                        // which discards any earlier entries and leaves them non-null.
                        CurrentProjectSetting.SetRuntimeLoggerSourceSelection(new Dictionary<string, List<string>>());
                        CurrentProjectSetting.SetRuntimeLoggerSourceOverrides(new Dictionary<string, List<string>>());
                    }

                    // Only reached when the value changed, so each real change is persisted
                    // exactly once by this setter.
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// OPC source switch; it uses the same pattern as the other per-source properties below:
        /// the getter defaults to false, and the setter writes only on change, drops All when
        /// enabling, and saves.
        /// </summary>
        public static bool RuntimeLoggerSourceOPC
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceOPC());
                
                // False when no project setting is loaded, which matches the All getter defaulting
                // to true.
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceOPC())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceOPC(value);

                    // Only enabling a source clears All. Disabling a source never turns All back
                    // on, even when this leaves every source off.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }

            }
        }
        /// <summary>
        /// Database source switch, kept in step with All in the same way as OPC.
        /// </summary>
        public static bool RuntimeLoggerSourceDatabase
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceDatabase());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceDatabase())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceDatabase(value);

                    // Example: with All true, setting this to true stores the flag, then the All
                    // setter stores false, gives the maps fresh empty dictionaries and saves; the
                    // save below then runs as well.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }

            }
        }

        /// <summary>
        /// VXL source switch; enabling it leaves all-sources mode.
        /// </summary>
        public static bool RuntimeLoggerSourceVXL
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceVXL());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceVXL())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceVXL(value);

                    // Ordering matters: the flag is stored before All is cleared. All's setter
                    // only resets flags when it is set to true, so this new value survives.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }

            }
        }

        /// <summary>
        /// Graphics source switch, following the shared per-source pattern.
        /// </summary>
        public static bool RuntimeLoggerSourceGraphics
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceGraphics());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceGraphics())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceGraphics(value);

                    // Turning this on while All is false changes nothing beyond this flag, because
                    // All's own guard skips the reset.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }

            }
        }

        /// <summary>
        /// Security source switch, following the shared per-source pattern.
        /// </summary>
        public static bool RuntimeLoggerSourceSecurity
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceSecurity());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceSecurity())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceSecurity(value);

                    // Enabling drops all-sources mode so that Security is logged as an explicit
                    // selection.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }

            }
        }

        /// <summary>
        /// Tunneling source switch, following the shared per-source pattern.
        /// </summary>
        public static bool RuntimeLoggerSourceTunneling
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceTunneling());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceTunneling())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceTunneling(value);

                    // Turning this off never touches All or the selection maps.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Alarm source switch, following the shared per-source pattern.
        /// </summary>
        public static bool RuntimeLoggerSourceAlarm
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceAlarm());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceAlarm())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceAlarm(value);

                    // Example: with All false and Alarm false, setting true stores it and saves
                    // once; setting true again is ignored by the guard above.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }
            }
        }
        /// <summary>
        /// System source switch, following the shared per-source pattern.
        /// </summary>
        public static bool RuntimeLoggerSourceSystem
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceSystem());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceSystem())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceSystem(value);

                    // Leaves all-sources mode on enable, like each of the other sources.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Service source switch, following the shared per-source pattern.
        /// </summary>
        public static bool RuntimeLoggerSourceService
        {
            get
            {
                if (CurrentProjectSetting != null) return (CurrentProjectSetting.GetRuntimeLoggerSourceService());
                
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetRuntimeLoggerSourceService())
                {
                    CurrentProjectSetting.SetRuntimeLoggerSourceService(value);

                    // Enabling clears All; the numbered options are changed only by the All setter
                    // in this file, not here.
                    if (value) RuntimeLoggerSourceAll = false;

                    saveProjectSettings();
                }
            }
        }

        #endregion
    }
}
