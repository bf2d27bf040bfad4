/*
 * Reads the current Windows mouse speed through SystemParametersInfo and turns a failed call into
 * a Win32Exception.
 */
using System.Runtime.InteropServices;

namespace WPFHelpers.Utils;

public abstract class GetMouseSpeedHelper
{
  public const int SPI_GETMOUSESPEED = 112;
  public const int SPIF_SENDCHANGE = 2;

  [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
  private static extern bool SystemParametersInfo(
    int uiAction,
    int uiParam,
    ref int pvParam,
    int fWinIni);

  public static int GetSpeed()
  {
    int pvParam = 10;
    // The literals equal SPI_GETMOUSESPEED and SPIF_SENDCHANGE, and on success the speed is
    // written into pvParam.
    if (!GetMouseSpeedHelper.SystemParametersInfo(112, 0, ref pvParam, 2))
      throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
    return pvParam;
  }
}
