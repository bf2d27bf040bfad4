/*
 * Holds the viewer's session state in static fields and publishes it to a fixed set of viewer
 * system tags kept in TagList. UpdateViewerTags turns the current user name, profile and
 * timestamps into values (seconds, ticks or strings), then refreshes the host name and IPv4 tags
 * through UpdateViewerIPName. Each value goes through UpdateViewerTag, which writes into an
 * existing tag entry. If the tag has no entry yet, it only fetches a property with GetTagProperty
 * and adds it, so the value is written on a later call. UnsubscribeAll and RetrieveAllTagsName
 * pass work to the shared tag client m_oTagClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using ConfigSuite.Internationalization;
using Kernel.Clients;
using ServiceCommonTypes.Tags;

namespace Kernel.Tag;

public partial class ViewerTagManager
{
    /// <summary>
    /// A null or empty name means no user is logged in, and UpdateViewerTags then blanks every
    /// user-related tag.
    /// </summary>
    public static string CurrentUserName
    {
        get
        {
            return _currentUserName;
        }
        set
        {
            _currentUserName = value;
        }
    }

    public static string CurrentUserProfileName
    {
        get
        {
            return _currentUserProfileName;
        }
        set
        {
            _currentUserProfileName = value;
        }
    }

    /// <summary>
    /// Start point for the UserActiveTime seconds; its ticks are also published as
    /// UserActivatedTime.
    /// </summary>
    public static DateTime LastActivatedTime
    {
        get
        {
            return _lastActivatedTime;
        }
        set
        {
            _lastActivatedTime = value;
        }
    }

    /// <summary>
    /// Published as InactiveTime ticks; UpdateViewerTag resets it to now when InactiveTime leaves
    /// zero.
    /// </summary>
    public static DateTime LastUserInteraction
    {
        get
        {
            return _lastUserInteraction;
        }
        set
        {
            _lastUserInteraction = value;
        }
    }

    /// <summary>
    /// Does nothing when TagList is null; entries stay in TagList after they are unsubscribed.
    /// </summary>
    public static void UnsubscribeAll()
    {
        if (TagList == null)
        {
            return;
        }
        using Dictionary<TagKey, ITagProperty>.Enumerator enumerator = TagList.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<TagKey, ITagProperty> current = enumerator.Current;
            m_oTagClient.UnsubscribeProperty(current.Value);
        }
    }

    public static void UpdateViewerTags()
    {
        // Without a runtime connection nothing is written, not even the IP and machine name tags.
        if (!HelpersServiceClients.HasRuntimeConnection())
        {
            return;
        }
        if (string.IsNullOrEmpty(CurrentUserName))
        {
            UpdateViewerTag("CurrentUser", "");
            UpdateViewerTag("CurrentUserProfile", "");
            // These zeros are ints, not longs, so UpdateViewerTag turns UserActivatedTime into
            // DateTime.MinValue and InactiveTime into 0.
            UpdateViewerTag("UserActiveTime", 0);
            UpdateViewerTag("UserActivatedTime", 0);
            UpdateViewerTag("InactiveTime", 0);
        }
        else
        {
            UpdateViewerTag("CurrentUser", CurrentUserName);
            UpdateViewerTag("CurrentUserProfile", CurrentUserProfileName);
            string viewerTag = "UserActiveTime";
            // Whole seconds since activation; the int cast truncates, so 90.7 seconds becomes 90.
            TimeSpan timeSpan = DateTime.Now - LastActivatedTime;
            UpdateViewerTag(viewerTag, (int)timeSpan.TotalSeconds);
            string viewerTag2 = "UserActivatedTime";
            DateTime lastActivatedTime = LastActivatedTime;
            // Passed as a long tick count because UpdateViewerTag accepts only long values for
            // this tag.
            UpdateViewerTag(viewerTag2, lastActivatedTime.Ticks);
            string viewerTag3 = "InactiveTime";
            // The variable is reused for the last interaction time; UpdateViewerTag turns its
            // ticks into seconds elapsed.
            lastActivatedTime = LastUserInteraction;
            UpdateViewerTag(viewerTag3, lastActivatedTime.Ticks);
        }
        UpdateViewerIPName();
    }

    public static void UpdateViewerIPName()
    {
        string name = GetHostName();
        UpdateViewerTag("ViewerIP", GetHostLocalIP(name));
        UpdateViewerTag("ViewerMachineName", name);
    }

    private static string GetHostLocalIP(object hostName)
    {
        // Takes the first IPv4 address in resolver order and skips IPv6 entries; falls back to
        // loopback when none exists.
        IPAddress[] addressList = Dns.GetHostEntry((string)hostName).AddressList;
        for (int i = 0; i < addressList.Length; i++)
        {
            IPAddress iPAddress = addressList[i];
            if (iPAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                return iPAddress.ToString();
            }
        }
        return "127.0.0.1";
    }

    private static string GetHostName()
    {
        return Dns.GetHostName();
    }

    /// <summary>
    /// Silently ignores null names and names missing from TagManager.ViewerSystemTags; the empty
    /// catch swallows any exception raised while a tag is written or created.
    /// </summary>
    public static void UpdateViewerTag(string viewerTag, object value)
    {
        if (viewerTag == null)
        {
            return;
        }
        if (!TagManager.ViewerSystemTags.Contains(viewerTag))
        {
            return;
        }
        try
        {
            if (TagList == null)
            {
                return;
            }
            if ("CurrentUser" == viewerTag)
            {
                // TagList keys are the upper-cased tag names.
                TagKey tagKey = new TagKey("CurrentUser".ToUpper());
                if (TagList.ContainsKey(tagKey))
                {
                    TagList[tagKey].Value = value?.ToString() ?? "";
                    return;
                }
                // When the entry is missing, the passed value is dropped; the new property is only
                // registered. The key is checked again before Add because Dictionary.Add throws on
                // an existing key.
                ITagProperty tagProperty = GetTagProperty(tagKey, false);
                if (!TagList.ContainsKey(tagKey))
                {
                    TagList.Add(tagKey, tagProperty);
                }
            }
            else if ("CurrentUserProfile" == viewerTag)
            {
                TagKey tagKey2 = new TagKey("CurrentUserProfile".ToUpper());
                if (TagList.ContainsKey(tagKey2))
                {
                    TagList[tagKey2].Value = value?.ToString() ?? "";
                    return;
                }
                ITagProperty tagProperty2 = GetTagProperty(tagKey2, false);
                if (!TagList.ContainsKey(tagKey2))
                {
                    TagList.Add(tagKey2, tagProperty2);
                }
            }
            else if ("UserActiveTime" == viewerTag)
            {
                TagKey tagKey3 = new TagKey("UserActiveTime".ToUpper());
                // A null entry counts as missing: it is removed and replaced with a fresh
                // property.
                if (TagList.ContainsKey(tagKey3) && TagList[tagKey3] != null)
                {
                    // Any non-int value, including a long, is stored as 0.
                    if (value != null && value is int)
                    {
                        TagList[tagKey3].Value = (int)value;
                    }
                    else
                    {
                        TagList[tagKey3].Value = 0;
                    }
                    return;
                }
                if (TagList.ContainsKey(tagKey3))
                {
                    TagList.Remove(tagKey3);
                }
                ITagProperty tagProperty3 = GetTagProperty(tagKey3, false);
                if (!TagList.ContainsKey(tagKey3))
                {
                    TagList.Add(tagKey3, tagProperty3);
                }
            }
            else if ("UserActivatedTime" == viewerTag)
            {
                TagKey tagKey4 = new TagKey("UserActivatedTime".ToUpper());
                if (TagList.ContainsKey(tagKey4))
                {
                    // Zero or negative ticks, or a value that is not a long, leave the tag at
                    // DateTime.MinValue.
                    TagList[tagKey4].Value = DateTime.MinValue;
                    if (value != null && value is long)
                    {
                        TagList[tagKey4].Value = (((long)value <= 0L) ? DateTime.MinValue : new DateTime(long.Parse(value.ToString())));
                        return;
                    }
                    TagList[tagKey4].Value = DateTime.MinValue;
                    return;
                }
                ITagProperty tagProperty4 = GetTagProperty(tagKey4, false);
                if (!TagList.ContainsKey(tagKey4))
                {
                    TagList.Add(tagKey4, tagProperty4);
                }
            }
            else if ("InactiveTime" == viewerTag)
            {
                TagKey tagKey6 = new TagKey("InactiveTime".ToUpper());
                if (TagList.ContainsKey(tagKey6))
                {
                    // Stores 0 when no user is logged in or the value is not a long tick count.
                    if (value == null || !(value is long) || string.IsNullOrEmpty(CurrentUserName))
                    {
                        TagList[tagKey6].Value = 0;
                        return;
                    }
                    // Seconds since the last interaction, e.g. ticks from five minutes ago give
                    // 300; non-positive ticks give 0.
                    long num = (((long)value > 0L) ? ((int)(DateTime.Now - new DateTime(long.Parse(value.ToString()))).TotalSeconds) : 0);
                    object currentValue = TagList[tagKey6].Value;
                    // The stored value is an int only after the zero branch above wrote it. A gap
                    // of more than one second then moves LastUserInteraction to now, and the tag
                    // afterwards holds a long.
                    if (currentValue is int && (int)currentValue == 0 && num > 1L)
                    {
                        LastUserInteraction = DateTime.Now;
                    }
                    TagList[tagKey6].Value = num;
                    return;
                }
                ITagProperty tagProperty6 = GetTagProperty(tagKey6, false);
                if (!TagList.ContainsKey(tagKey6))
                {
                    TagList.Add(tagKey6, tagProperty6);
                }
            }
            else if ("ViewerIP" == viewerTag)
            {
                // Upper-casing viewerTag yields the same key as the literal name, because this
                // branch only runs when they are equal.
                TagKey tagKey7 = new TagKey(viewerTag.ToUpper());
                if (TagList.ContainsKey(tagKey7))
                {
                    TagList[tagKey7].Value = value?.ToString() ?? "";
                    return;
                }
                ITagProperty tagProperty7 = GetTagProperty(tagKey7, false);
                if (!TagList.ContainsKey(tagKey7))
                {
                    TagList.Add(tagKey7, tagProperty7);
                }
            }
            else if ("ViewerMachineName" == viewerTag)
            {
                TagKey tagKey8 = new TagKey(viewerTag.ToUpper());
                if (TagList.ContainsKey(tagKey8))
                {
                    TagList[tagKey8].Value = value?.ToString() ?? "";
                    return;
                }
                ITagProperty tagProperty8 = GetTagProperty(tagKey8, false);
                if (!TagList.ContainsKey(tagKey8))
                {
                    TagList.Add(tagKey8, tagProperty8);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// With no tag client, returns a one-element array holding a localized error message instead of
    /// tag names.
    /// </summary>
    public static string[] RetrieveAllTagsName(bool includeSystemTags = true)
    {
        if (m_oTagClient != null)
        {
            return m_oTagClient.RetrieveAllTagsName(includeSystemTags);
        }
        return new string[1] { StringTable.ViewerTagManager_EngineError };
    }
}
