using Kernel.Clients;

using System.Collections.Generic;

using ConfigSuite.Internationalization;

namespace Kernel.Tag
{
    /// <summary>
    /// Classe del handler TagManager
    /// </summary>
    public partial class ViewerTagManager
    {
        public static string[] RetrieveAllManagersNames()
        {
            // When no engine is connected, this returns a one-element array holding the localized
            // engine error instead of throwing. Callers that list the result will show that text
            // as if it were a manager name.
            if (hGVJz3qZMs != null)
                return hGVJz3qZMs.RetrieveAllManagersNames();
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        public static string[] RetrieveTagsNameByManager(string managerName, bool flatTags)
        {
            if (hGVJz3qZMs != null)
                return hGVJz3qZMs.RetrieveTagsNameByManager(managerName, flatTags);
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        /// <summary>
        /// With no engine this returns an empty dictionary, not the error text used by the
        /// array-returning methods. So an empty result can mean either no tags or no connection.
        /// </summary>
        public static Dictionary<string, string> RetrieveTagsNameTypeByManager(string managerName, bool flatTags)
        {
            if (hGVJz3qZMs != null)
                return hGVJz3qZMs.RetrieveTagsNameTypeByManager(managerName, flatTags);
            else
                return new Dictionary<string, string>();
        }

        public static string[] GetManagers()
        {
            if (hGVJz3qZMs != null)
                return hGVJz3qZMs.GetManagers();
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        public static string[] GetUDTs()
        {
            if (hGVJz3qZMs != null)
                return hGVJz3qZMs.GetUDTs();
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        /// <summary>
        /// Returns false when no engine is connected, so an unknown manager and a missing engine
        /// look the same to the caller.
        /// </summary>
        public static bool IsManagerValid(string managerName)
        {
            if (hGVJz3qZMs != null)
                return hGVJz3qZMs.IsManagerValid(managerName);
            // Reached only when the engine reference is null.
            return false;
        }

        /// <summary>
        /// Unlike the query methods above, the alarm methods do not check the engine reference.
        /// Calling them while it is null throws a NullReferenceException.
        /// </summary>
        public static void EnableLoLo(string tag, double limit)
        {
            hGVJz3qZMs.EnableLoLo(tag, limit);
        }

        /// <summary>
        /// The overload with message and priority calls PrepareEvent with the condition name before
        /// handing the limit to the engine. The name passed ("LoLo", "Lo", "Hi", "HiHi",
        /// "Deviation", "WatchDog", "Freeze", "True", "False") is a plain string literal, so it
        /// must be kept in step with whatever PrepareEvent matches on.
        /// </summary>
        public static void EnableLoLo(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "LoLo");

            hGVJz3qZMs.EnableLoLo(tag, limit, message, priority);
        }

        public static void DisableLoLo(string tag)
        {
            hGVJz3qZMs.DisableLoLo(tag);
        }

        public static void EnableLo(string tag, double limit)
        {
            hGVJz3qZMs.EnableLo(tag, limit);
        }

        public static void EnableLo(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "Lo");

            hGVJz3qZMs.EnableLo(tag, limit, message, priority);
        }

        public static void DisableLo(string tag)
        {
            hGVJz3qZMs.DisableLo(tag);
        }

        public static void EnableHi(string tag, double limit)
        {
            hGVJz3qZMs.EnableHi(tag, limit);
        }

        public static void EnableHi(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "Hi");

            hGVJz3qZMs.EnableHi(tag, limit, message, priority);
        }

        /// <summary>
        /// This Disable method also calls PrepareEvent before the engine call, as DisableHiHi does;
        /// the other Disable methods do not.
        /// </summary>
        public static void DisableHi(string tag)
        {
            PrepareEvent(tag, "Hi");

            hGVJz3qZMs.DisableHi(tag);
        }

        public static void EnableHiHi(string tag, double limit)
        {
            hGVJz3qZMs.EnableHiHi(tag, limit);
        }

        public static void EnableHiHi(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "HiHi");

            hGVJz3qZMs.EnableHiHi(tag, limit, message, priority);
        }

        public static void DisableHiHi(string tag)
        {
            PrepareEvent(tag, "HiHi");

            hGVJz3qZMs.DisableHiHi(tag);
        }

        /// <summary>
        /// timeToLevelUp is passed to the engine unchanged; its unit is not set here.
        /// </summary>
        public static void EnableDeviation(string tag, double variance, int timeToLevelUp)
        {
            hGVJz3qZMs.EnableDeviation(tag, variance, timeToLevelUp);
        }

        public static void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int priority)
        {
            PrepareEvent(tag, "Deviation");

            hGVJz3qZMs.EnableDeviation(tag, variance, timeToLevelUp, message, priority);
        }

        public static void DisableDeviation(string tag)
        {
            hGVJz3qZMs.DisableDeviation(tag);
        }

        /// <summary>
        /// The time value is forwarded as is, with no range check.
        /// </summary>
        public static void EnableWatchDog(string tag, int time)
        {
            hGVJz3qZMs.EnableWatchDog(tag, time);
        }

        public static void EnableWatchDog(string tag, int time, string message, int priority)
        {
            PrepareEvent(tag, "WatchDog");

            hGVJz3qZMs.EnableWatchDog(tag, time, message, priority);
        }

        public static void DisableWatchDog(string tag)
        {
            hGVJz3qZMs.DisableWatchDog(tag);
        }

        public static void EnableFreeze(string tag, double deadband, int time)
        {
            hGVJz3qZMs.EnableFreeze(tag, deadband, time);
        }

        public static void EnableFreeze(string tag, double deadband, int time, string message, int priority)
        {
            PrepareEvent(tag, "Freeze");

            hGVJz3qZMs.EnableFreeze(tag, deadband, time, message, priority);
        }

        public static void DisableFreeze(string tag)
        {
            hGVJz3qZMs.DisableFreeze(tag);
        }

        public static void EnableBooleanTrue(string tag)
        {
            hGVJz3qZMs.EnableBooleanTrue(tag);
        }

        public static void EnableBooleanTrue(string tag, string message, int priority)
        {
            PrepareEvent(tag, "True");

            hGVJz3qZMs.EnableBooleanTrue(tag, message, priority);
        }

        public static void DisableBooleanTrue(string tag)
        {
            hGVJz3qZMs.DisableBooleanTrue(tag);
        }

        /// <summary>
        /// Here the overload without message and priority is the one that calls PrepareEvent, the
        /// reverse of the other condition pairs.
        /// </summary>
        public static void EnableBooleanFalse(string tag)
        {
            PrepareEvent(tag, "False");

            hGVJz3qZMs.EnableBooleanFalse(tag);
        }

        public static void EnableBooleanFalse(string tag, string message, int priority)
        {
            hGVJz3qZMs.EnableBooleanFalse(tag, message, priority);
        }

        public static void DisableBooleanFalse(string tag)
        {
            hGVJz3qZMs.DisableBooleanFalse(tag);
        }
    }
}
