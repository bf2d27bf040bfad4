using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Clients;
using Kernel.Tag.Retentive;
using ServiceCommonTypes.Tags;
using TagTypes;

namespace Kernel.Tag
{
    /// <summary>
    /// The members the pieces of ViewerTagManager use and none declares.
    /// </summary>
    public partial class ViewerTagManager
    {
        // The counter GetId draws the ids of the multithreaded reads from.
        private static long lastId;

        // CurrentUserName, CurrentUserProfileName, LastActivatedTime, LastUserInteraction.
        private static string _currentUserName;
        private static string _currentUserProfileName;
        private static DateTime _lastActivatedTime;
        private static DateTime _lastUserInteraction;

        // Sample tags GetFakeTag hands out, one a type (with newTag, newDateTimeTag and
        // newFloatTag of ViewerTagManager.cs).
        private static TagInteger newIntegerTag;
        private static TagString newStringTag;

        // The viewer's own tags and those of them whose value is retained, as the engine lists
        // them (FillViewerTags).
        private static List<string> viewerTags = new List<string>();
        private static List<string> viewerRetentiveTags = new List<string>();

        /// <summary>
        /// Asks the engine for the viewer's own tags and the retained ones among them, and opens
        /// the store of the retained values (a JSON file of the local application data).
        /// </summary>
        private static void FillViewerTags()
        {
            if (m_oTagClient == null)
                return;
            List<string> retentives = new List<string>();
            List<string> tags = m_oTagClient.GetViewerTags(ref retentives);
            viewerTags = tags ?? new List<string>();
            viewerRetentiveTags = retentives ?? new List<string>();
            retentiveTags = new RetentiveValue(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Kernel", "ViewerRetentive.json"));
        }

        /// <summary>
        /// True for a tag of the viewer itself: one the engine lists as such, or a viewer system
        /// tag (current user, viewer address...).
        /// </summary>
        public static bool IsViewerTag(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            return viewerTags.Contains(name, StringComparer.OrdinalIgnoreCase)
                || TagManager.ViewerSystemTags.Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        private static bool IsViewerRetentive(string name)
        {
            return retentiveTags != null && name != null && viewerRetentiveTags.Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The retained value of a retained viewer tag, or null.
        /// </summary>
        private static object LoadViewerTagRetentive(string name)
        {
            return IsViewerRetentive(name) ? retentiveTags.Get(name) : null;
        }

        /// <summary>
        /// Keeps the new value of a retained viewer tag.
        /// </summary>
        public static void CheckViewerTagRetentive(string name, object value)
        {
            if (IsViewerRetentive(name))
                retentiveTags.Set(name, value);
        }

        /// <summary>
        /// Drops the cached properties of one alarm of a tag ("LoLo", "Hi", "True", ...), so they
        /// are read again once the engine has changed the alarm.
        /// </summary>
        private static void PrepareEvent(string tagName, string alarm)
        {
            foreach (int index in GetAlarmPropsIndex(tagName, alarm))
                RemoveSubscription(new TagKey(tagName, (byte)index));
        }
    }
}
