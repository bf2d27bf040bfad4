/*
 * Forwards tag-catalogue queries and alarm enable/disable requests from static ViewerTagManager
 * methods to the shared client held in m_oTagClient. Catalogue queries test that client for null
 * first. When it is missing they return a one-element array holding the localized engine error
 * text, an empty dictionary, or false, instead of calling it. The Enable and Disable methods for
 * LoLo, Lo, Hi, HiHi, Deviation, WatchDog, Freeze and Boolean alarms use the client directly, so
 * it must be set beforehand. Several of them first call PrepareEvent with the tag and an
 * alarm-kind string.
 */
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
        /// <summary>
        /// Without a client the result has length one and holds the error text, so a caller cannot
        /// tell it from a single real manager name by length alone.
        /// </summary>
        public static string[] RetrieveAllManagersNames()
        {
            if (m_oTagClient != null)
                return m_oTagClient.RetrieveAllManagersNames();
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        /// <summary>
        /// managerName and flatTags are passed through unchanged, and what flatTags selects is
        /// decided by the client. Without a client the same one-element error array as
        /// RetrieveAllManagersNames is returned.
        /// </summary>
        public static string[] RetrieveTagsNameByManager(string managerName, bool flatTags)
        {
            if (m_oTagClient != null)
                return m_oTagClient.RetrieveTagsNameByManager(managerName, flatTags);
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        /// <summary>
        /// Unlike the array queries, the fallback here is an empty dictionary, so a missing client
        /// reads the same as a manager with no tags.
        /// </summary>
        public static Dictionary<string, string> RetrieveTagsNameTypeByManager(string managerName, bool flatTags)
        {
            if (m_oTagClient != null)
                return m_oTagClient.RetrieveTagsNameTypeByManager(managerName, flatTags);
            else
                return new Dictionary<string, string>();
        }

        public static string[] GetManagers()
        {
            if (m_oTagClient != null)
                return m_oTagClient.GetManagers();
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        public static string[] GetUDTs()
        {
            if (m_oTagClient != null)
                return m_oTagClient.GetUDTs();
            else
                return new string[] { StringTable.ViewerTagManager_EngineError };
        }

        /// <summary>
        /// With no client, every manager name reports as invalid.
        /// </summary>
        public static bool IsManagerValid(string managerName)
        {
            if (m_oTagClient != null)
                return m_oTagClient.IsManagerValid(managerName);
            return false;
        }

        /// <summary>
        /// This short overload forwards straight to the client with no PrepareEvent call.
        /// m_oTagClient is used without a null check, so a null client throws
        /// NullReferenceException here.
        /// </summary>
        public static void EnableLoLo(string tag, double limit)
        {
            m_oTagClient.EnableLoLo(tag, limit);
        }

        /// <summary>
        /// PrepareEvent runs before the client call, receiving the tag and the kind "LoLo". Most
        /// other message-and-priority overloads follow this order with their matching kind string.
        /// </summary>
        public static void EnableLoLo(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "LoLo");

            m_oTagClient.EnableLoLo(tag, limit, message, priority);
        }

        public static void DisableLoLo(string tag)
        {
            m_oTagClient.DisableLoLo(tag);
        }

        public static void EnableLo(string tag, double limit)
        {
            m_oTagClient.EnableLo(tag, limit);
        }

        public static void EnableLo(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "Lo");

            m_oTagClient.EnableLo(tag, limit, message, priority);
        }

        public static void DisableLo(string tag)
        {
            m_oTagClient.DisableLo(tag);
        }

        public static void EnableHi(string tag, double limit)
        {
            m_oTagClient.EnableHi(tag, limit);
        }

        public static void EnableHi(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "Hi");

            m_oTagClient.EnableHi(tag, limit, message, priority);
        }

        /// <summary>
        /// This Disable method also calls PrepareEvent, with "Hi", before forwarding, as
        /// DisableHiHi does with "HiHi". The other Disable methods forward directly.
        /// </summary>
        public static void DisableHi(string tag)
        {
            PrepareEvent(tag, "Hi");

            m_oTagClient.DisableHi(tag);
        }

        public static void EnableHiHi(string tag, double limit)
        {
            m_oTagClient.EnableHiHi(tag, limit);
        }

        public static void EnableHiHi(string tag, double limit, string message, int priority)
        {
            PrepareEvent(tag, "HiHi");

            m_oTagClient.EnableHiHi(tag, limit, message, priority);
        }

        public static void DisableHiHi(string tag)
        {
            PrepareEvent(tag, "HiHi");

            m_oTagClient.DisableHiHi(tag);
        }

        /// <summary>
        /// variance and timeToLevelUp are forwarded as given. Any units or range checks belong to
        /// the client.
        /// </summary>
        public static void EnableDeviation(string tag, double variance, int timeToLevelUp)
        {
            m_oTagClient.EnableDeviation(tag, variance, timeToLevelUp);
        }

        public static void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int priority)
        {
            PrepareEvent(tag, "Deviation");

            m_oTagClient.EnableDeviation(tag, variance, timeToLevelUp, message, priority);
        }

        public static void DisableDeviation(string tag)
        {
            m_oTagClient.DisableDeviation(tag);
        }

        public static void EnableWatchDog(string tag, int time)
        {
            m_oTagClient.EnableWatchDog(tag, time);
        }

        public static void EnableWatchDog(string tag, int time, string message, int priority)
        {
            PrepareEvent(tag, "WatchDog");

            m_oTagClient.EnableWatchDog(tag, time, message, priority);
        }

        public static void DisableWatchDog(string tag)
        {
            m_oTagClient.DisableWatchDog(tag);
        }

        /// <summary>
        /// deadband and time reach the client unchanged, and nothing here checks their sign or
        /// size.
        /// </summary>
        public static void EnableFreeze(string tag, double deadband, int time)
        {
            m_oTagClient.EnableFreeze(tag, deadband, time);
        }

        public static void EnableFreeze(string tag, double deadband, int time, string message, int priority)
        {
            PrepareEvent(tag, "Freeze");

            m_oTagClient.EnableFreeze(tag, deadband, time, message, priority);
        }

        public static void DisableFreeze(string tag)
        {
            m_oTagClient.DisableFreeze(tag);
        }

        public static void EnableBooleanTrue(string tag)
        {
            m_oTagClient.EnableBooleanTrue(tag);
        }

        /// <summary>
        /// The kind string given to PrepareEvent is "True", not the method name.
        /// </summary>
        public static void EnableBooleanTrue(string tag, string message, int priority)
        {
            PrepareEvent(tag, "True");

            m_oTagClient.EnableBooleanTrue(tag, message, priority);
        }

        public static void DisableBooleanTrue(string tag)
        {
            m_oTagClient.DisableBooleanTrue(tag);
        }

        /// <summary>
        /// Here the short overload calls PrepareEvent with "False", while the message-and-priority
        /// overload below forwards without it.
        /// </summary>
        public static void EnableBooleanFalse(string tag)
        {
            PrepareEvent(tag, "False");

            m_oTagClient.EnableBooleanFalse(tag);
        }

        public static void EnableBooleanFalse(string tag, string message, int priority)
        {
            m_oTagClient.EnableBooleanFalse(tag, message, priority);
        }

        public static void DisableBooleanFalse(string tag)
        {
            m_oTagClient.DisableBooleanFalse(tag);
        }
    }
}
