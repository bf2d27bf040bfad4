using System.Runtime.InteropServices;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// A class to help with setting mouse speed programmattically
    /// </summary>
    public abstract class SetMouseSpeedHelper
    {
        /// <summary>
        /// Sets the speed flag
        /// </summary>
        public const uint SPI_SETMOUSESPEED = 0x0071;

        /// <summary>
        /// Imports SystemParametersInfo from the user32.dll
        /// </summary>
        /// <param name="uiAction"></param>
        /// <param name="uiParam"></param>
        /// <param name="pvParam"></param>
        /// <param name="fWinIni"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, uint pvParam, uint fWinIni);

        /// <summary>
        /// Sets the speed
        /// </summary>
        /// <param name="args"></param>
        public static void SetSpeed(string[] args)
        {
            _ = SystemParametersInfo(SPI_SETMOUSESPEED, 0, uint.Parse(args[0]), 0);
        }
    }
}
