using System;
using System.Collections.Generic;
using System.IO;

namespace ZentaDex.Libs
{
    /// <summary>
    /// An static class that provides function for tag alarms.
    /// </summary>
    [BriteDex]
    public abstract class SVAlarms
    {
    #region Tags Alarms
        /// <summary>
        /// Enable LoLo alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableLoLo(string tag, double limit, string message, int priority)", "ZentaDex_PHITag_EnableLoLo2")]
        public static void EnableLoLo(string tag, double limit, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableLoLo(tag, limit, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableLoLo(tag, limit, message, priority);
        }

        /// <summary>
        /// Enable LoLo alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        [DrasaLin(@"void EnableLoLo(string tag, double limit)", "ZentaDex_PHITag_EnableLoLo1")]
        public static void EnableLoLo(string tag, double limit)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableLoLo(tag, limit);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableLoLo(tag, limit);
        }

        /// <summary>
        /// Disables LoLo alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableLoLo(string tag)", "ZentaDex_PHITag_DisableLoLo")]
        public static void DisableLoLo(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableLoLo(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableLoLo(tag);
        }

        /// <summary>
        /// Enable Lo alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableLo(string tag, double limit, string message, int priority)", "ZentaDex_PHITag_EnableLo2")]
        public static void EnableLo(string tag, double limit, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableLo(tag, limit, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableLo(tag, limit, message, priority);
        }

        /// <summary>
        /// Enable Lo alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        [DrasaLin(@"void EnableLo(string tag, double limit)", "ZentaDex_PHITag_EnableLo1")]
        public static void EnableLo(string tag, double limit)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableLo(tag, limit);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableLo(tag, limit);
        }

        /// <summary>
        /// Disables Lo alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableLo(string tag)", "ZentaDex_PHITag_DisableLo")]
        public static void DisableLo(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableLo(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableLo(tag);
        }

        /// <summary>
        /// Enable HiHi alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableHiHi(string tag, double limit, string message, int priority)", "ZentaDex_PHITag_EnableHiHi2")]
        public static void EnableHiHi(string tag, double limit, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableHiHi(tag, limit, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableHiHi(tag, limit, message, priority);
        }

        /// <summary>
        /// Enable HiHi alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        [DrasaLin(@"void EnableHiHi(string tag, double limit)", "ZentaDex_PHITag_EnableHiHi1")]
        public static void EnableHiHi(string tag, double limit)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableHiHi(tag, limit);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableHiHi(tag, limit);
        }

        /// <summary>
        /// Disables HiHi alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableHiHi(string tag)", "ZentaDex_PHITag_DisableHiHi")]
        public static void DisableHiHi(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableHiHi(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableHiHi(tag);
        }

        /// <summary>
        /// Enable Hi alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableHi(string tag, double limit, string message, int priority)", "ZentaDex_PHITag_EnableHi2")]
        public static void EnableHi(string tag, double limit, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableHi(tag, limit, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableHi(tag, limit, message, priority);
        }

        /// <summary>
        /// Enable Hi alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="limit">The limit for which the tag, if exceeded, will become alarmed.</param>
        [DrasaLin(@"void EnableHi(string tag, double limit)", "ZentaDex_PHITag_EnableHi1")]
        public static void EnableHi(string tag, double limit)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableHi(tag, limit);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableHi(tag, limit);
        }

        /// <summary>
        /// Disables Hi alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableHi(string tag)", "ZentaDex_PHITag_DisableHi")]
        public static void DisableHi(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableHi(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableHi(tag);
        }

        /// <summary>
        /// Enable Deviation alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="variance">The variance from the last(stable) value.</param>
        /// <param name="timeToLevelUp">Time it takes for its priority to increase when alarm is no longer acknowledged.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int priority)", "ZentaDex_PHITag_EnableDeviation1")]
        public static void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableDeviation(tag, variance, timeToLevelUp, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableDeviation(tag, variance, timeToLevelUp, message, priority);
        }

        /// <summary>
        /// Enable Deviation alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="variance">The variance from the last(stable) value.</param>
        /// <param name="timeToLevelUp">Time it takes for its priority to increase when alarm is no longer acknowledged.</param>
        [DrasaLin(@"void EnableDeviation(string tag, double variance, int timeToLevelUp)", "ZentaDex_PHITag_EnableDeviation2")]
        public static void EnableDeviation(string tag, double variance, int timeToLevelUp)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableDeviation(tag, variance, timeToLevelUp);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableDeviation(tag, variance, timeToLevelUp);
        }

        /// <summary>
        /// Disables Deviation alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableDeviation(string tag)", "ZentaDex_PHITag_DisableDeviation")]
        public static void DisableDeviation(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableDeviation(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableDeviation(tag);
        }
        
        /// <summary>
        /// Enable Freeze alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="deadband">The deadband value which this tag must pass in order to not be freeze for a certain amount of time.</param>
        /// <param name="time">Time interval in which this tag must exceed the deadband limit to not cause an alarm notification.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableFreeze(string tag, double deadband, int time, string message, int priority)", "ZentaDex_PHITag_EnableFreeze2")]
        public static void EnableFreeze(string tag, double deadband, int time, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableFreeze(tag, deadband, time, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableFreeze(tag, deadband, time, message, priority);
        }

        /// <summary>
        /// Enable Freeze alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="deadband">The deadband value which this tag must pass in order to not be freeze for a certain amount of time.</param>
        /// <param name="time">Time interval in which this tag must exceed the deadband limit to not cause an alarm notification.</param>
        [DrasaLin(@"void EnableFreeze(string tag, double deadband, int time)", "ZentaDex_PHITag_EnableFreeze1")]
        public static void EnableFreeze(string tag, double deadband, int time)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableFreeze(tag, deadband, time);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableFreeze(tag, deadband, time);
        }

        /// <summary>
        /// Disables Freeze alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableFreeze(string tag)", "ZentaDex_PHITag_DisableFreeze")]
        public static void DisableFreeze(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableFreeze(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableFreeze(tag);
        }

        /// <summary>
        /// Enable WatchDog alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="time">Time interval in which a new value for this tag must arrive to not cause an alarm notification.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableWatchDog(string tag, int time, string message, int priority)", "ZentaDex_PHITag_EnableWatchDog2")]
        public static void EnableWatchDog(string tag, int time, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableWatchDog(tag, time, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableWatchDog(tag, time, message, priority);
        }

        /// <summary>
        /// Enable WatchDog alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="time">Time interval in which a new value for this tag must arrive to not cause an alarm notification.</param>
        [DrasaLin(@"void EnableWatchDog(string tag, int time)", "ZentaDex_PHITag_EnableWatchDog1")]
        public static void EnableWatchDog(string tag, int time)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableWatchDog(tag, time);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableWatchDog(tag, time);
        }

        /// <summary>
        /// Disables WatchDog alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableWatchDog(string tag)", "ZentaDex_PHITag_DisableWatchDog")]
        public static void DisableWatchDog(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableWatchDog(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableWatchDog(tag);
        }

        /// <summary>
        /// Enable BooleanTrue alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableBooleanTrue(string tag, string message, int priority)", "ZentaDex_PHITag_EnableBooleanTrue2")]
        public static void EnableBooleanTrue(string tag, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableBooleanTrue(tag, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableBooleanTrue(tag, message, priority);
        }

        /// <summary>
        /// Enable BooleanFalse alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        /// <param name="message">Message to be displayed when alarm is triggered.</param>
        /// <param name="priority">Priority of the alarm when it is triggered.</param>
        [DrasaLin(@"void EnableBooleanFalse(string tag, string message, int priority)", "ZentaDex_PHITag_EnableBooleanFalse2")]
        public static void EnableBooleanFalse(string tag, string message, int priority)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableBooleanFalse(tag, message, priority);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableBooleanFalse(tag, message, priority);
        }

        /// <summary>
        /// Enable BooleanTrue alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void EnableBooleanTrue(string tag)", "ZentaDex_PHITag_EnableBooleanTrue1")]
        public static void EnableBooleanTrue(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableBooleanTrue(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableBooleanTrue(tag);
        }

        /// <summary>
        /// Enable BooleanFalse alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void EnableBooleanFalse(string tag)", "ZentaDex_PHITag_EnableBooleanFalse1")]
        public static void EnableBooleanFalse(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.EnableBooleanFalse(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.EnableBooleanFalse(tag);
        }

        /// <summary>
        /// Disables BooleanTrue alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableBooleanTrue(string tag)", "ZentaDex_PHITag_DisableBooleanTrue")]
        public static void DisableBooleanTrue(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableBooleanTrue(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableBooleanTrue(tag);
        }

        /// <summary>
        /// Disables BooleanFalse alarm for a tag.
        /// </summary>
        /// <param name="tag">Name of the tag.</param>
        [DrasaLin(@"void DisableBooleanFalse(string tag)", "ZentaDex_PHITag_DisableBooleanFalse")]
        public static void DisableBooleanFalse(string tag)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.DisableBooleanFalse(tag);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.DisableBooleanFalse(tag);
        }
    #endregion Tags Alarms


    #region Alarms Groups
        /// <summary>
        /// Gets all the alarmed tags no matter the alarm type or state.
        /// </summary>
        [DrasaLin(@"List<string> GetAllAlarmedTags()", "ZentaDex_PHIAlarm_GetAllAlarmedTags")]
        public static List<string> GetAllAlarmedTags()
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAllAlarmedTags(null, null, 0);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAllAlarmedTags(null, null, 0);
        }

        /// <summary>
        /// Gets all the alarmed tags filters by alarm types and state and also gets the tags where an active alarm
        /// was triggered after a specified DateTime.
        /// Pass null in each of the params to ignore any filter.
        /// </summary>
        [DrasaLin(@"List<string> GetAllAlarmedTags(DateTime startDate, List<string> types, int state)", "ZentaDex_PHIAlarm_GetAllAlarmedTags1")]
        public static List<string> GetAllAlarmedTags(DateTime? startDate, List<string> types, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAllAlarmedTags(startDate, types, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAllAlarmedTags(startDate, types, state);
        }

        /// <summary>
        /// Gets all the acknowledged tags no matter the alarm type or state.
        /// </summary>
        [DrasaLin(@"List<string> GetAllAcknowledgedTags()", "ZentaDex_PHIAlarm_GetAllAcknowledgedTags")]
        public static List<string> GetAllAcknowledgedTags()
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAllAcknowledgedTags(null, null, 0);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAllAcknowledgedTags(null, null, 0);
        }

        /// <summary>
        /// Gets all the acknowledged tags filters by alarm types and state and also gets the tags where an active alarm
        /// was triggered after a specified DateTime.
        /// Pass null in each of the params to ignore any filter.
        /// </summary>
        [DrasaLin(@"List<string> GetAllAcknowledgedTags(DateTime startDate, List<string> types, int state)", "ZentaDex_PHIAlarm_GetAllAcknowledgedTags1")]
        public static List<string> GetAllAcknowledgedTags(DateTime? startDate, List<string> types, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAllAcknowledgedTags(startDate, types, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAllAcknowledgedTags(startDate, types, state);
        }

        /// <summary>
        /// Gets all the normalized tags no matter the alarm type or state.
        /// </summary>
        [DrasaLin(@"List<string> GetAllNormalizedTags()", "ZentaDex_PHIAlarm_GetAllNormalizedTags")]
        public static List<string> GetAllNormalizedTags()
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAllNormalizedTags(null, null, 0);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAllNormalizedTags(null, null, 0);
        }

        /// <summary>
        /// Gets all the normalized tags filters by alarm types and state and also gets the tags where an active alarm
        /// was triggered after a specified DateTime.
        /// Pass null in each of the params to ignore any filter.
        /// </summary>
        [DrasaLin(@"List<string> GetAllNormalizedTags(DateTime startDate, List<string> types, int state)", "ZentaDex_PHIAlarm_GetAllNormalizedTags1")]
        public static List<string> GetAllNormalizedTags(DateTime? startDate, List<string> types, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAllNormalizedTags(startDate, types, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAllNormalizedTags(startDate, types, state);
        }

        /// <summary>
        /// Gets the number of alarmed tags no matter the alarm type.
        /// </summary>
        [DrasaLin(@"int GetAlarmedTagsNumber()", "ZentaDex_PHIAlarm_GetAlarmedTagsNumber")]
        public static int GetAlarmedTagsNumber()
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAlarmedTagsNumber(null, null, 0);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAlarmedTagsNumber(null, null, 0);
        }

        /// <summary>
        /// Gets the number of alarmed tags filtered by alarm types and state and also gets the tags where an active alarm
        /// was triggered after a specified DateTime.
        /// Pass null in each of the params to ignore any filter.
        /// </summary>
        [DrasaLin(@"int GetAlarmedTagsNumber(DateTime startDate, List<string> types, int state)", "ZentaDex_PHIAlarm_GetAlarmedTagsNumber1")]
        public static int GetAlarmedTagsNumber(DateTime? startDate, List<string> types, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAlarmedTagsNumber(startDate, types, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAlarmedTagsNumber(startDate, types, state);
        }

        /// <summary>
        /// Gets the number of acknowledged tags no matter the alarm type.
        /// </summary>
        [DrasaLin(@"int GetAcknowledgedTagsNumber()", "ZentaDex_PHIAlarm_GetAcknowledgedTagsNumber")]
        public static int GetAcknowledgedTagsNumber()
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAcknowledgedTagsNumber(null, null, 0);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAcknowledgedTagsNumber(null, null, 0);
        }

        /// <summary>
        /// Gets the number of acknowledged tags filtered by alarm types and state and also gets the tags where an active alarm
        /// was triggered after a specified DateTime.
        /// Pass null in each of the params to ignore any filter.
        /// </summary>
        [DrasaLin(@"int GetAcknowledgedTagsNumber(DateTime startDate, List<string> types, int state)", "ZentaDex_PHIAlarm_GetAcknowledgedTagsNumber1")]
        public static int GetAcknowledgedTagsNumber(DateTime? startDate, List<string> types, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetAcknowledgedTagsNumber(startDate, types, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetAcknowledgedTagsNumber(startDate, types, state);
        }

        /// <summary>
        /// Gets the number of normalized tags no matter the alarm type.
        /// </summary>
        [DrasaLin(@"int GetNormalizedTagsNumber()", "ZentaDex_PHIAlarm_GetNormalizedTagsNumber")]
        public static int GetNormalizedTagsNumber()
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetNormalizedTagsNumber(null, null, 0);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetNormalizedTagsNumber(null, null, 0);
        }

        /// <summary>
        /// Gets the number of normalized tags filtered by alarm types and state and also gets the tags where an active alarm
        /// was triggered after a specified DateTime.
        /// Pass null in each of the params to ignore any filter.
        /// </summary>
        [DrasaLin(@"int GetNormalizedTagsNumber(DateTime startDate, List<string> types, int state)", "ZentaDex_PHIAlarm_GetNormalizedTagsNumber1")]
        public static int GetNormalizedTagsNumber(DateTime? startDate, List<string> types, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetNormalizedTagsNumber(startDate, types, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetNormalizedTagsNumber(startDate, types, state);
        }
    #endregion Alarms Groups


    #region Single Tag Operations
        /// <summary>
        /// Gets the alarm status for a tag.
        /// Returns the following states depending on the alarm status of the tag: Normalized, Alarmed, Acknowledged, AckAlmDisabled.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="type">Alarm type. OnlyAlarm or OnlyEvent.</param>
        [DrasaLin(@"string GetTagAlarmStatus(string tagName, string type)", "ZentaDex_PHIAlarm_GetTagAlarmStatus")]
        public static string GetTagAlarmStatus(string tagName, string type)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetTagAlarmStatus(tagName, type);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetTagAlarmStatus(tagName, type);
        }

        /// <summary>
        /// Gets the alarm types(deviation,freeze, etc.) filtered by state.
        /// Returns the alarm types as string values.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="state">The alarm state of the tag in the viewer. Can be Normalized(-1), Alarmed(0) or Acknowledged(1).</param>
        [DrasaLin(@"List<string> GetTagAlarmsByState(string tagName, int state)", "ZentaDex_PHIAlarm_GetTagAlarmsByState")]
        public static List<string> GetTagAlarmsByState(string tagName, int state)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                return Kernel.Tag.ViewerTagManager.GetTagAlarmsByState(tagName, state);
            // If it is in configuration, use TagManager.
            else
                return Kernel.Tag.TagManager.GetTagAlarmsByState(tagName, state);
        }

        /// <summary>
        /// Acknowledge (stop rising flag) alarms for tag. Pass null in type param in order to ack all the alarm types for that tag.
        /// </summary>
        /// <param name="tagName">The name of the tag to acknowledge the alarm.</param>
        /// <param name="types">List of alarm types to acknowledge.</param>
        [DrasaLin(@"void Ack(string tagName, List<string> type)", "ZentaDex_PHIAlarm_Ack")]
        public static void Ack(string tagName, List<string> types)
        {
            // If it is in runtime use ViewerTagManager.
            if (Kernel.Tag.ViewerTagManager.IsRunning)
                Kernel.Tag.ViewerTagManager.Ack(tagName, types);
            // If it is in configuration, use TagManager.
            else
                Kernel.Tag.TagManager.Ack(tagName, types);
        }
    #endregion Single Tag Operations

    #region Alarm Export

    /// <summary>
    /// Returns the tag list of an alarm history definition. In runtime it asks the alarm service;
    /// in configuration it asks the alarms editor utility. The service client is closed only when
    /// the call returns normally.
    /// </summary>
    public static List<string> GetAlarmHistoryTagsList(string alarmName)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            List<string> csvHeaders = alarmServiceClients.GetAlarmHistoryTagsList(alarmName);
            alarmServiceClients.Close();

            return csvHeaders;
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.GetAlarmHistoryTagsList(alarmName);
        }
    }

    /// <summary>
    /// Same runtime/configuration split as GetAlarmHistoryTagsList, but returns the header fields
    /// stored for the named alarm history.
    /// </summary>
    public static List<string> GetAlarmHistoryHeader(string alarmName)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            List<string> csvHeaders = alarmServiceClients.GetAlarmHistoryHeader(alarmName);
            alarmServiceClients.Close();

            return csvHeaders;
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.GetAlarmHistoryHeader(alarmName);
        }
    }

    /// <summary>
    /// Returns the stored properties of one tag inside the named alarm history, taken from the
    /// service in runtime and from the editor utility otherwise.
    /// </summary>
    public static List<string> GetAlarmHistoryTagProperties(string alarmName, string tagName)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            List<string> csvTagProperties = alarmServiceClients.GetAlarmHistoryTagProperties(alarmName, tagName);
            alarmServiceClients.Close();

            return csvTagProperties;
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.GetAlarmHistoryTagProperties(alarmName, tagName);
        }
    }

    /// <summary>
    /// In runtime the service client created here is never closed, unlike in the other calls of
    /// this region.
    /// </summary>
    public static void SetAlarmHistoryHeader(string alarmName, string connectionItem)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
            new Kernel.Clients.AlarmServiceClients().SetAlarmHistoryHeader(alarmName, connectionItem);
        else
            AlarmsEditor.Util.AlarmsUtil.SetAlarmHistoryHeader(alarmName, connectionItem);
    }

    /// <summary>
    /// Creates the alarm history with an empty connection item. Everything is forwarded to the
    /// two-argument overload.
    /// </summary>
    public static bool Create(string alarmName)
    {
        return Create(alarmName, "");
    }
    /// <summary>
    /// result starts false and is replaced only by the service reply in runtime. In configuration
    /// the editor utility's answer is returned directly.
    /// </summary>
    public static bool Create(string alarmName, string connectionItem)
    {
        bool result = false;
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            result = alarmServiceClients.Create(alarmName, connectionItem);
            alarmServiceClients.Close();
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.Create(alarmName, connectionItem);
        }
        return result;
    }

    /// <summary>
    /// Removes the named alarm history definition. The result comes from the service in runtime and
    /// from the editor utility otherwise.
    /// </summary>
    public static bool Delete(string alarmName)
    {
        bool result = false;
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            result = alarmServiceClients.Delete(alarmName);
            alarmServiceClients.Close();

            return result;
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.Delete(alarmName);
        }
    }

    /// <summary>
    /// Defaults: neverDelete is false and daysToKeep is 1, so records of a tag added this way are
    /// kept for one day.
    /// </summary>
    public static bool UpdateTags(string alarmName, string tagName, List<int> types)
    {
        return UpdateTags(alarmName, tagName, types, false, 1);
    }
    public static bool UpdateTags(string alarmName, string tagName, List<int> types, bool neverDelete, int daysToKeep)
    {
        // Wraps a single tag into the dictionary form. A null tagName throws here, because
        // Dictionary keys cannot be null.
        Dictionary<string, List<int>> tags = new();
        tags.Add(tagName, types);

        return UpdateTags(alarmName, tags, neverDelete, daysToKeep);
    }
    /// <summary>
    /// Same defaults as the single-tag overload: neverDelete false and daysToKeep 1.
    /// </summary>
    public static bool UpdateTags(string alarmName, Dictionary<string, List<int>> tags)
    {
        return UpdateTags(alarmName, tags, false, 1);
    }
    /// <summary>
    /// All tag overloads end here. The whole dictionary is sent in one call, either to the service
    /// or to the editor utility.
    /// </summary>
    public static bool UpdateTags(string alarmName, Dictionary<string, List<int>> tags, bool neverDelete, int daysToKeep)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            bool result = alarmServiceClients.UpdateTags(alarmName, tags, neverDelete, daysToKeep);
            alarmServiceClients.Close();

            return result;
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.UpdateTags(alarmName, tags, neverDelete, daysToKeep);
        }
    }

    /// <summary>
    /// Wraps one tag name in a list so both overloads share one path.
    /// </summary>
    public static bool RemoveTags(string alarmName, string tagName)
    {
        return RemoveTags(alarmName, new List<string>() { tagName });
    }
    /// <summary>
    /// Removes the given tags from the named alarm history in one call. The result comes from the
    /// service in runtime and from the editor utility otherwise.
    /// </summary>
    public static bool RemoveTags(string alarmName, List<string> tagNames)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            bool result = alarmServiceClients.RemoveTags(alarmName, tagNames);
            alarmServiceClients.Close();

            return result;
        }
        else
        {
            return AlarmsEditor.Util.AlarmsUtil.RemoveTags(alarmName, tagNames);
        }
    }

    /// <summary>
    /// Resolves the export filters into one alarm history query. Groups are expanded into tags,
    /// tags are crossed with the selected alarm types, and priorities become a filter. Any
    /// exception in this method is swallowed and yields null, so callers cannot tell an empty query
    /// from a failed one. The filePath argument is not used here; the file is written by the
    /// caller.
    /// </summary>
    public static Kernel.Alarm.AlarmHistItem[] GetAlarmsToCsv(string filePath, List<string> tags, List<string> groups, List<string> alarmTypes, List<int> priorities, DateTime start, DateTime end)
    {
        Kernel.Alarm.AlarmHistItem[] result = null;
        try
        {
            // Alarm type names are matched case-insensitively against the keys of
            // AlarmFieldsMappings. A null alarmTypes list would throw here, so callers must pass
            // an empty list to mean "no type filter".
            HashSet<string> hashAlarmTypes = new(alarmTypes, StringComparer.OrdinalIgnoreCase);

            // Group members are appended to the caller's own tags list, so the list passed in is
            // changed by this call. The Contains check keeps each tag only once, but it is a
            // linear scan, so expanding many large groups costs time that grows with the square of
            // the tag count.
            if (groups.Count > 0)
            {
                foreach (string group in groups)
                {
                    // In runtime the group members come from ViewerTagManager; in configuration
                    // they come from the groups editor utility. The second argument is passed as
                    // false on both paths so the two sources are asked the same way.
                    foreach (string tag in Kernel.Tag.ViewerTagManager.IsRunning
                            ? Kernel.Tag.ViewerTagManager.GetTagsFromGroup(group, false)
                            : TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroup(group, false)
                            )
                    {
                        if (!tags.Contains(tag))
                            tags.Add(tag);
                    }
                }
            }

            // Each entry pairs a tag with one alarm field. For 3 tags and 2 matching alarm types,
            // the query gets 6 pairs. When no alarm types are given, every mapping is included for
            // every tag.
            List<Tuple<string, Kernel.Alarm.AlarmFields>> tagFields = new();

            // If both tags and groups are empty, tagFields stays empty, and the history query is
            // still sent with no tag/field pairs.
            foreach (string tag in tags)
            {
                foreach (KeyValuePair<string, Kernel.Alarm.AlarmFields> item in Kernel.Helpers.Constants.AlarmFieldsMappings)
                {
                    // An empty alarmTypes list means every alarm type. A non-empty list with no
                    // names matching a mapping key leaves tagFields empty.
                    if (alarmTypes.Count == 0 || hashAlarmTypes.Contains(item.Key))
                        tagFields.Add(new Tuple<string, Kernel.Alarm.AlarmFields>(tag, item.Value));
                }
            }

            // Filters added to this object are combined with And. Only Priority is added here;
            // with no priorities given, the filter has no entries.
            Kernel.Alarm.AlarmHistFilter filter = new(0);

            if (priorities.Count > 0)
            {
                // The filter takes its values as objects, so each int priority is boxed into a
                // List<object>.
                List<object> priorityList = new();

                foreach (int item in priorities)
                    priorityList.Add(item);

                filter.Filters.Add("Priority", priorityList);
            }

            // The history query always goes through the alarm service client, even when
            // ViewerTagManager is not running, unlike the other methods in this class, which
            // switch to the editor utilities in configuration. If getAlarmHistory throws, Close is
            // skipped and the exception is swallowed by the catch below.
            Kernel.Clients.AlarmServiceClients alarmServiceClients = new();
            // The literal 97847 is passed unchanged to getAlarmHistory as its fourth argument.
            result = alarmServiceClients.getAlarmHistory(tagFields, start, end, 97847, filter);
            alarmServiceClients.Close();
        }
        catch
        {
        }

        // Null here means the query threw. Otherwise this is whatever array the service returned.
        return result;
    }

    /// <summary>
    ///Outputs the csv representing the alarms history between two dates.
    ///Tags, Groups, Alarm Types and Alarm Priorities arguments are filters to be applied to the queried alarms.
    /// </summary>
    /// <param name="filePath">File path to reside the output file.</param>
    /// <param name="tags">List of tags from where to recover the alarm history records.</param>
    /// <param name="alarmTypes">List of alarm types to filter the output.</param>
    /// <param name="groups">List of groups to filter to alarms that belongs to the groups.</param>
    /// <param name="priorities">List of priorities of the alarms to filter the output.</param>
    /// <param name="start">Start datetime to query the alarm history records</param>
    /// <param name="end">End time to query the alarm history records</param>
    /// <param name="downloadWeb">Download CSV File if project is WebApp (Default: False).</param>
    [DrasaLin(@"bool ExportAlarmsToCsv(string filePath, List<string> tags, List<string> groups, List<string> alarmTypes, List<int> priorities, DateTime start, DateTime end, bool downloadWeb = false)", "TalleFen_SVAlarms_ExportAlarmsToCsv")]
    public static bool ExportAlarmsToCsv(string filePath, List<string> tags, List<string> groups, List<string> alarmTypes, List<int> priorities, DateTime start, DateTime end, bool downloadWeb = false)
    {
        // A null or empty path is rejected before anything else runs. It is logged with source
        // Other and no file is touched.
        if (string.IsNullOrEmpty(filePath))
        {
            string log = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_InvalidParam_Empty, "filePath", "SVAlarms.ExportAlarmsToCsv");
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Other, log);
            return false;
        }

        // The extension check is case-insensitive because the path is upper-cased first.
        // "report.csv" and "REPORT.Csv" both pass, and "report.txt" fails. This failure is logged
        // with source Project rather than Other.
        if (!filePath.ToUpper().EndsWith(".CSV"))
        {
            string log = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_InvalidParam_WrongExtension, "filePath", "SVAlarms.ExportAlarmsToCsv");
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Project, log);
            return false;
        }

        // Nunca debera ser igual a null
        if (tags == null)
            tags = new();

        // Nunca debera ser igual a null
        if (groups == null)
            groups = new();

        // Nunca debera ser igual a null
        if (alarmTypes == null)
            alarmTypes = new();

        // Nunca debera ser igual a null
        if (priorities == null)
            priorities = new();

        // tags may now contain the members of the requested groups, because GetAlarmsToCsv adds
        // them to the same list object the caller passed in.
        Kernel.Alarm.AlarmHistItem[] alarmHistItemCollection = GetAlarmsToCsv(filePath, tags, groups, alarmTypes, priorities, start, end);

        // A null result means the query threw inside GetAlarmsToCsv. That error was swallowed, so
        // this return of false is not logged.
        if (alarmHistItemCollection == null)
            return false;

        // Any existing file at filePath is deleted only after the query succeeds, so a failed
        // query leaves the previous file in place.
        try
        {
            // Check if file already exists. If yes, delete it.
            if (File.Exists(filePath))
                File.Delete(filePath);

            // Create a new file     
            using StreamWriter sw = File.CreateText(filePath);

            // The header line and every data row use the same project-wide export separator, so
            // the columns stay aligned. Field values are joined without quoting, so a value that
            // contains the separator would shift the columns of its row.
            string separator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator;
            // The header comes from the fixed CsvAlarmsHeaders list. Each data row must produce
            // its fields in the same order for the columns to line up.
            string csvHeaderLine = string.Join(separator, Kernel.Helpers.Constants.CsvAlarmsHeaders);

            sw.WriteLine(csvHeaderLine);

            foreach (Kernel.Alarm.AlarmHistItem alarmHist in alarmHistItemCollection)
            {
                // ConvertToCsvLineFields is called with null for every row.
                object[] csvObjs = alarmHist.ConvertToCsvLineFields(null);
                sw.WriteLine(string.Join(separator, csvObjs));
            }

            // The using declaration disposes the writer as this method leaves, which flushes and
            // closes the file after true is returned. A write error raised at that point is not
            // caught by the catch below.
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions from deleting, creating or writing the file are logged with their message
            // and reported as false. The file may then be left partly written.
            string log = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_Exception, ex.Message);
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Other, log);
            return false;
        }
    }

    /// <summary>
    /// Outputs the csv representing the alarms history between two dates.
    /// Tags, and Groups arguments are filters to be applied to the queried alarms.
    /// </summary>
    /// <param name="filePath">File path to reside the output file.</param>
    /// <param name="tags">List of tags from where to recover the alarm history records.</param>
    /// <param name="groups">List of groups to filter to alarms that belongs to the groups.</param>
    /// <param name="start">Start datetime to query the alarm history records</param>
    /// <param name="end">End time to query the alarm history records</param>
    [DrasaLin(@"bool ExportAlarmsToCsv(string filePath, List<string> tags, List<string> groups, DateTime start, DateTime end)", "TalleFen_SVAlarms_ExportAlarmsToCsv1")]
    public static bool ExportAlarmsToCsv(string filePath, List<string> tags, List<string> groups, DateTime start, DateTime end)
    {
        // Passing null for alarmTypes and priorities turns off those filters. The full overload
        // replaces the nulls with empty lists.
        return ExportAlarmsToCsv(filePath, tags, groups, null, null, start, end);
    }

    /// <summary>
    /// Outputs the csv representing the alarms history between current time and 100 years before. 
    /// Tags, and Groups arguments are filters to be applied to the queried alarms.
    /// </summary>
    /// <param name="filePath">File path to reside the output file.</param>
    /// <param name="tags">List of tags from where to recover the alarm history records.</param>
    /// <param name="groups">List of groups to filter to alarms that belongs to the groups.</param>
    [DrasaLin(@"bool ExportAlarmsToCsv(string filePath, List<string> tags, List<string> groups)", "TalleFen_SVAlarms_ExportAlarmsToCsv2")]
    public static bool ExportAlarmsToCsv(string filePath, List<string> tags, List<string> groups)
    {
        // The range runs from 100 years before now to 100 years after. DateTime.Now is read twice,
        // so the two bounds can differ by a few ticks from an exact 200-year span. The 100-year
        // forward end also includes records with future timestamps.
        return ExportAlarmsToCsv(filePath, tags, groups, null, null, DateTime.Now.AddYears(-100), DateTime.Now.AddYears(100));
    }
    #endregion
}
}
