/*
 * Exposes alarm, group, notification and tag-definition operations as static members. Most of them
 * pass their arguments unchanged to the shared m_oTagClient and return its result. The tag-changed
 * handler reads the event's Value text, maps it to an EnumSignalType and removes the subscription
 * keyed by the tag's full name and that signal type. GetFakeTag keeps one lazily built tag object
 * per known type name in static fields shared by all callers. The creation, deletion, info and
 * group-edit wrappers test m_oTagClient for null first and then yield false or an empty list. The
 * alarm queries, Ack, Filter, notification calls, group lookups and CopyDataTypes call the client
 * without that test.
 */
using Kernel.Clients;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using TagTypes;

namespace Kernel.Tag
{
	public partial class ViewerTagManager
	{
		/// <summary>
		/// Handles a tag-change event by dropping one subscription. For example, a Value of "HiHi"
		/// on tag A builds TagKey(A, HiHi) and passes it to RemoveSubscription. A Value that
		/// matches none of the nine cases, including the same word in different letter case, leaves
		/// every subscription in place.
		/// </summary>
		private static void Callback_TagChangedEventHandler(object sender, TagChangedEventArgs eventArgs)
		{
			switch (eventArgs.Value)
			{
				case "Hi":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.Hi));
					break;

				case "HiHi":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.HiHi));
					break;
				case "LoLo":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.LoLo));
					break;
				case "Deviation":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.Deviation));
					break;
				case "Lo":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.Lo));
					break;

				case "True":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.True));
					break;
				case "False":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.False));
					break;

				case "WatchDog":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.WatchDog));
					break;

				case "Freeze":
					RemoveSubscription(new TagKey(eventArgs.TagValue.TagFullName, EnumSignalType.Freeze));
					break;
			}
		}

		/// <summary>
		/// Each of these six alarm queries passes the start date, type list and state number
		/// through unchanged. The ones ending in Number return a count, while the others return a
		/// list of strings.
		/// </summary>
		public static List<string> GetAllAlarmedTags(DateTime? startDate, List<string> types, int state)
		{
			return m_oTagClient.GetAllAlarmedTags(startDate, types, state);
		}

		public static List<string> GetAllAcknowledgedTags(DateTime? startDate, List<string> types, int state)
		{
			return m_oTagClient.GetAllAcknowledgedTags(startDate, types, state);
		}

		public static List<string> GetAllNormalizedTags(DateTime? startDate, List<string> types, int state)
		{
			return m_oTagClient.GetAllNormalizedTags(startDate, types, state);
		}

		public static int GetAlarmedTagsNumber(DateTime? startDate, List<string> types, int state)
		{
			return m_oTagClient.GetAlarmedTagsNumber(startDate, types, state);
		}

		public static int GetAcknowledgedTagsNumber(DateTime? startDate, List<string> types, int state)
		{
			return m_oTagClient.GetAcknowledgedTagsNumber(startDate, types, state);
		}

		public static int GetNormalizedTagsNumber(DateTime? startDate, List<string> types, int state)
		{
			return m_oTagClient.GetNormalizedTagsNumber(startDate, types, state);
		}

		public static string GetTagAlarmStatus(string tagName, string type)
		{
			return m_oTagClient.GetTagAlarmStatus(tagName, type);
		}

		public static List<string> GetTagAlarmsByState(string tagName, int state)
		{
			return m_oTagClient.GetTagAlarmsByState(tagName, state);
		}

		/// <summary>
		/// Forwards the acknowledgement for the given types of one tag and returns nothing to the
		/// caller.
		/// </summary>
		public static void Ack(string tagName, List<string> types)
		{
			m_oTagClient.Ack(tagName, types);
		}

		/// <summary>
		/// ToList copies the client's result into a new List, so the caller gets its own list
		/// instance.
		/// </summary>
		public static List<string> Filter(string tagName, Dictionary<string, List<string>> filters, bool satisfies, bool excludeMembers)
		{
			return m_oTagClient.Filter(tagName, filters, satisfies, excludeMembers).ToList();
		}

		/// <summary>
		/// showError defaults to true and is handed to the client unchanged.
		/// </summary>
		public static List<string> GetTagsFromGroup(string groupName, bool showError = true)
		{
			return m_oTagClient.GetTagsFromGroup(groupName, showError);
		}

		public static List<string> GetTagsFromGroupId(string groupId)
		{
			return m_oTagClient.GetTagsFromGroupId(groupId);
		}

		/// <summary>
		/// Without an alias, a list of string dictionaries comes back; the overload below takes an
		/// alias and returns a single dictionary.
		/// </summary>
		public static List<Dictionary<string, string>> GetNotificationInfo(string groupName)
		{
			return m_oTagClient.GetNotificationInfo(groupName);
		}

		public static Dictionary<string, string> GetNotificationInfo(string groupName, string notificationAlias)
		{
			return m_oTagClient.GetNotificationInfo(groupName, notificationAlias);
		}

		public static int CreateNotification(string groupName, string alias, Dictionary<string, string> properties)
		{
			return m_oTagClient.CreateNotification(groupName, alias, properties);
		}

		public static int DeleteNotification(string groupName, string alias)
		{
			return m_oTagClient.DeleteNotification(groupName, alias);
		}

		/// <summary>
		/// Returns a shared placeholder tag for the named type. The first "Float" call builds a
		/// TagFloat through TagFactory and stores it in newFloatTag. Later "Float" calls return
		/// that same object, so changes one caller makes to it are seen by the next. Any other name
		/// gets a fresh EnumTagType.None tag on each call, which is not cached. A TagFactory is
		/// built on every call, even when a cached tag is returned.
		/// </summary>
		public static ITypeString GetFakeTag(string tagType)
		{
			TagFactory factory = new TagFactory();

			switch (tagType)
			{
				case "Integer":
					if (newIntegerTag == null)
						newIntegerTag = factory.Create(EnumTagType.Integer) as TagInteger;
					return newIntegerTag;

				case "Boolean":
					if (newTag == null)
						newTag = factory.Create(EnumTagType.Boolean) as TagBool;
					return newTag;

				case "DateTime":
					if (newDateTimeTag == null)
						newDateTimeTag = factory.Create(EnumTagType.DateTime) as TagDateTime;
					return newDateTimeTag;

				case "Float":
					if (newFloatTag == null)
						newFloatTag = factory.Create(EnumTagType.Float) as TagFloat;
					return newFloatTag;

				case "String":
					if (newStringTag == null)
						newStringTag = factory.Create(EnumTagType.String) as TagString;
					return newStringTag;
			}

			return factory.Create(EnumTagType.None);
		}

		/// <summary>
		/// The &amp;&amp; short-circuits: with no client this returns false without calling it, so
		/// false means either no client or a failed create.
		/// </summary>
		public static bool Create(string docName)
		{
			return m_oTagClient != null && m_oTagClient.Create(docName);
		}

		public static bool CreateTag(string docName, string tagName, string type)
		{
			return m_oTagClient != null && m_oTagClient.CreateTag(docName, tagName, type);
		}

		public static bool CreateArray(string docName, string tagName, string type, int dim1, int dim2, int dim3)
		{
			return m_oTagClient != null && m_oTagClient.CreateArray(docName, tagName, type, dim1, dim2, dim3);
		}

		/// <summary>
		/// Returns the client's int unchanged, and CopyAllProperties is forwarded as given.
		/// </summary>
		public static int CopyDataTypes(string tagToCopy, string tagToPaste, bool CopyAllProperties) 
		{
			return m_oTagClient.CopyDataTypes(tagToCopy, tagToPaste, CopyAllProperties)
			;
		}

		public static bool CreateDynamicTag(string docName, string tagName, string type)
		{
			return m_oTagClient != null && m_oTagClient.CreateDynamicTag(docName, tagName, type);
		}

		public static bool DeleteTag(string tagName)
		{
			return m_oTagClient != null && m_oTagClient.DeleteTag(tagName);
		}

		/// <summary>
		/// With no client this returns a new empty list rather than null, so callers can iterate
		/// the result. The info getters below and GetListOfTags follow the same pattern.
		/// </summary>
		public static List<string> GetCommunicationInfo(string tagName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetCommunicationInfo(tagName);
		}

		public static List<string> GetSimulationInfo(string tagName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetSimulationInfo(tagName);
		}

		public static List<string> GetHistoryInfo(string tagName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetHistoryInfo(tagName);
		}

		public static List<string> GetAlarmHistoryInfo(string tagName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetAlarmHistoryInfo(tagName);
		}

		public static List<string> GetAlarmInfo(string tagName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetAlarmInfo(tagName);
		}

		public static List<string> GetTriggersInfo(string tagName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetTriggersInfo(tagName);
		}

		public static List<string> GetListOfTags(string docName)
		{
			if (m_oTagClient == null)
				return new List<string>();

			return m_oTagClient.GetListOfTags(docName);
		}

		/// <summary>
		/// Group creation and deletion use the same short-circuit as Create.
		/// </summary>
		public static bool CreateTagsGroup(string groupName)
		{
			return m_oTagClient != null && m_oTagClient.CreateTagsGroup(groupName);
		}

		public static bool DeleteTagsGroup(string groupName)
		{
			return m_oTagClient != null && m_oTagClient.DeleteTagsGroup(groupName);
		}

		/// <summary>
		/// Adding or removing group members returns false when there is no client, and otherwise
		/// returns the client's result.
		/// </summary>
		public static bool AddTagsToGroup(string groupName, List<string> tagsName)
		{
			if (m_oTagClient == null)
				return false;

			return m_oTagClient.AddTagsToGroup(groupName, tagsName);
		}

		public static bool RemoveTagsFromGroup(string groupName, List<string> tagsName)
		{
			if (m_oTagClient == null)
				return false;

			return m_oTagClient.RemoveTagsFromGroup(groupName, tagsName);
		}
	}
}
