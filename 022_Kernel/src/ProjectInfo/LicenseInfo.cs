using Kernel.Messages;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
namespace Kernel.ProjectInfo;

public partial class LicenseInfo
{
	public static string LicenseVersion
	{
		get
		{
			// Falls back to a fixed placeholder string until a version is assigned.
			return _licenseVersion ?? "4.0.X.Y";
		}
		set
		{
			_licenseVersion = value;
		}
	}

	/// <summary>
	/// Tag limit checked by CanCreateNewTagRT.
	/// </summary>
	public static int NumberOfTags = 1000;
	/// <summary>
	/// Viewer limit; CheckNumberOfViewers allows another viewer only while the map holds fewer
	/// entries than this.
	/// </summary>
	public static int NumberOfViewers = 2;
	public static bool Educational = false;
	public static string LicenseSerialNumber;
	public static string LicenseType = string.Empty;
	public static DateTime LicenseExpirationDate;

	public static ConnectedViewers MapIdsConnected = new ConnectedViewers();

	public static List<string> lWebUrls = new List<string>();
	
	private static string _licenseVersion;

	private static List<string> lIPConnectionDisabled;

	public static void UpdateConnectedViewerPing(string id, bool isWeb, string ip)
	{
		if (string.IsNullOrEmpty(id))
		{
			return;
		}
		ConnectedViewers mapIdsConnected = MapIdsConnected;
		// The lock makes the lookup and the add or update one step, so two pings for the same id
		// cannot both add it. The lock is re-entrant, so AddViewerConnected can take it again.
		lock (mapIdsConnected)
		{
			ConnectedViewer connectedViewer = MapIdsConnected.GetConnectedViewer(id);
			if (connectedViewer != null)
			{
				connectedViewer.IsWeb = isWeb;
				connectedViewer.LastPingTime = DateTime.Now;
			}
			else
			{
				AddViewerConnected(id, isWeb, ip);
			}
		}
	}

	public static void AddViewerConnected(string id, bool isWeb, string ip)
	{
		if (string.IsNullOrEmpty(id))
		{
			return;
		}
		ConnectedViewers mapIdsConnected = MapIdsConnected;
		lock (mapIdsConnected)
		{
			// An id that is already present only has its ping time refreshed, and nothing is
			// logged.
			if (!MapIdsConnected.ContainsKey(id))
			{
				if (isWeb)
				{
					if (lWebUrls == null)
					{
						lWebUrls = new List<string>();
					}
					if (!lWebUrls.Contains(id))
					{
						lWebUrls.Add(id);
					}
					string value2 = string.Format(StringTable.WebStarting, id);
					RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.Web, value2);
				}
				else
				{
					// Appends the IP as a second format argument after the localized connected
					// text.
					string value = string.Format(StringTable.Runtime_ViewerConnected + ". {1}", id, ip);
					RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Viewer, value);
				}
				MapIdsConnected.Add(id, isWeb, ip);
			}
			else
			{
				MapIdsConnected.GetConnectedViewer(id).LastPingTime = DateTime.Now;
			}
		}
	}

	public static void RemoveViewer(string id)
	{
		ConnectedViewers mapIdsConnected = MapIdsConnected;
		lock (mapIdsConnected)
		{
			MapIdsConnected.Remove(id);
		}
	}

	public static void tryRemoveViewerConnected()
	{
		lock (MapIdsConnected)
		{
			// Each timed-out id is logged by whether lWebUrls holds it, then removed from the map,
			// and its tag subscriptions are dropped.
			foreach (string current in MapIdsConnected.GetTimeoutedViews())
			{
				if (lWebUrls != null && lWebUrls.Contains(current))
				{
					lWebUrls.Remove(current);
					string value2 = string.Format(StringTable.WebStopping, current);
					RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.Web, value2);
				}
				else
				{
					string value = string.Format(StringTable.Runtime_ViewerDisconnected, current);
					RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Viewer, value);
				}
				MapIdsConnected.Remove(current);
				TagManager.UnsubscribeFromViewerClosed(current);
			}
		}
	}

	public static int NumberOfViewersConnected()
	{
		return MapIdsConnected.Count();
	}

	public static bool CheckNumberOfViewers()
	{
		// The comparison is strict: with a limit of 2 and 2 entries, this returns false.
		return MapIdsConnected.Count() < NumberOfViewers;
	}

	public static bool CanAddNewViewer(string ip)
	{
		// A key that is already known passes whatever the limit.
		if (MapIdsConnected.ContainsKey(ip))
		{
			return true;
		}
		return CheckNumberOfViewers();
	}

	public static bool CheckEngineeringLicense()
	{
		// True for any license type other than "RT" or "RED", including the empty default.
		if (LicenseType != "RT")
		{
			return LicenseType != "RED";
		}
		return false;
	}

	public static bool CanCreateNewTagRT(int qtdeTags)
	{
		bool result = false;
		int num = TagManager.findNumberOfTags();
		// Example: with a limit of 1000 and 990 existing tags, a request for 10 gives 1000 >=
		// 1000, which is true; a request for 11 gives false.
		if (NumberOfTags >= num + qtdeTags)
		{
			result = true;
		}
		return result;
	}

	public static bool CanCreateNewTag(int qtdeTags)
	{
		bool result = false;
		// A setting that does not parse as an int yields false.
		if (int.TryParse(ProjectSettingsHandler.EngineeringNumberOfTags, out var result2))
		{
			int num = TagManager.findNumberOfTags();
			if (result2 >= num + qtdeTags)
			{
				result = true;
			}
		}
		return result;
	}

	public static List<string> GetConnectedViewers(bool formatted)
	{
		lock (MapIdsConnected)
		{
			return MapIdsConnected.GetConnectedViewers(formatted);
		}
	}

	public static List<string> GetViewersIdByIp(string ip)
	{
		return MapIdsConnected?.GetViewersIdByIp(ip);
	}

	/// <summary>
	/// Adds the IP to the block list, plus both loopback names when it is the local address, and
	/// then asks the map to disconnect. Returns the map's result, or 0 when there is no map.
	/// </summary>
	public static int DisconnectWebByIp(string ip)
	{
		if (lIPConnectionDisabled == null)
		{
			lIPConnectionDisabled = new List<string>();
		}
		if (!lIPConnectionDisabled.Contains(ip))
		{
			lIPConnectionDisabled.Add(ip);
		}
		if (NetworkHelper.LocalIPAddress == ip)
		{
			if (!lIPConnectionDisabled.Contains("localhost"))
			{
				lIPConnectionDisabled.Add("localhost");
			}
			if (!lIPConnectionDisabled.Contains("127.0.0.1"))
			{
				lIPConnectionDisabled.Add("127.0.0.1");
			}
		}
		if (MapIdsConnected != null)
		{
			return MapIdsConnected.DisconnectWebByIp(ip);
		}
		return 0;
	}

	public static bool CheckDisconnectedIpAtWeb(string ip)
	{
		if (lIPConnectionDisabled == null)
		{
			return false;
		}
		if (lIPConnectionDisabled.Contains(ip))
		{
			return true;
		}
		// For the local address, a block on either loopback name also counts as a block.
		if (NetworkHelper.LocalIPAddress == ip)
		{
			if (!lIPConnectionDisabled.Contains("localhost"))
			{
				return lIPConnectionDisabled.Contains("127.0.0.1");
			}
			return true;
		}
		return false;
	}

	public static void RemoveDisconnectedIpAtWeb(string ip)
	{
		if (lIPConnectionDisabled != null)
		{
			lIPConnectionDisabled.Remove(ip);
			// Unblocking the local address clears both loopback entries that DisconnectWebByIp
			// added.
			if (NetworkHelper.LocalIPAddress == ip)
			{
				lIPConnectionDisabled.Remove("localhost");
				lIPConnectionDisabled.Remove("127.0.0.1");
			}
		}
	}
}
