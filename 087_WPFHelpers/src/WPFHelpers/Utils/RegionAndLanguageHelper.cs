/*
 * Gets the user's nation-level geographic ID and default locale from kernel32, then has GetGeoInfo
 * write that location's name, in the locale's language, into a 100-character buffer, and returns
 * it trimmed.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WPFHelpers.Utils
{
public abstract class RegionAndLanguageHelper
{
	private enum GeoClass
	{
		Nation = 16
	}

	[DllImport("kernel32", ExactSpelling=true, SetLastError = true, CallingConvention=CallingConvention.StdCall)]
	private static extern int GetUserGeoID(GeoClass geoClass);

	[DllImport("kernel32")]
	private static extern int GetUserDefaultLCID();

	[DllImport("kernel32")]
	private static extern int GetGeoInfo(int location, int geoType, StringBuilder geoData, int length, int langId);

	/// <summary>
	/// Gets the friendly name of the user's current geographic location.
	/// </summary>
	/// <returns>The location's name.</returns>
	public static string GetMachineCurrentLocation()
	{
		int num = GetUserGeoID(GeoClass.Nation);
		int userDefaultLCID = GetUserDefaultLCID();
		StringBuilder stringBuilder = new StringBuilder(100);
		// Capacity is passed as the buffer length, so the native call writes no more than the
		// StringBuilder has room for.
		GetGeoInfo(num, 8, stringBuilder, stringBuilder.Capacity, userDefaultLCID);
		return stringBuilder.ToString().Trim();
	}
}
}
