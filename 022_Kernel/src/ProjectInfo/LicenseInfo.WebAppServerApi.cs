namespace Kernel.ProjectInfo;

/// <summary>
/// The web API's (086) form of the viewer registration: a browser is known by its address, which is
/// both its id and its ip, and is always a web viewer. The viewer count stays under the same rules.
/// </summary>
public partial class LicenseInfo
{
	public static void AddViewerConnected(string ip)
	{
		AddViewerConnected(ip, true, ip);
	}

	public static void UpdateConnectedViewerPing(string ip)
	{
		UpdateConnectedViewerPing(ip, true, ip);
	}
}
