/*
 * Wraps Win32 keyboard-layout handles from user32.dll. An instance comes only from GetCurrent,
 * which reads the layout of the calling thread, or from Load, which asks the system to load a
 * layout named after a culture's LCID. Activate passes the stored handle back to
 * ActivateKeyboardLayout.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Graphics
{
	/// <summary>
	/// Represents keyboard layout.
	/// </summary>
	public class KeyboardLayout
	{
		private readonly uint handle;

		#region Imported methods

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint LoadKeyboardLayout(
			StringBuilder pwszKLID,	// keyboard-layout name
			uint Flags);			// options

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint GetKeyboardLayout(uint idThread);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint ActivateKeyboardLayout(
			uint hkl,	// keyboard-layout handle
			uint Flags);// keyboard-layout activation flags

		#endregion
		private KeyboardLayout(CultureInfo cultureInfo) {
			StringBuilder builder;
			int cultureKey = cultureInfo.LCID;

			// The LCID becomes an eight-digit lowercase hex layout name, so LCID 1033 gives
			// "00000409".
			builder = new StringBuilder(cultureKey.ToString("x8"));
			handle = LoadKeyboardLayout(builder, 1);
		}

		/// <summary>
		/// Wraps a handle the system has already given, without loading anything.
		/// </summary>
		private KeyboardLayout(uint hkl) {
			this.handle = hkl;
		}

		/// <summary>
		/// Gets handle.
		/// </summary>
		public uint Handle
		{
			get { return handle; }
		}

		/// <summary>
		/// Returns current keyboard layout.
		/// </summary>
		public static KeyboardLayout GetCurrent()
		{
			// Thread id 0 asks for the layout of the calling thread.
			return new KeyboardLayout(GetKeyboardLayout(0));
		}

		public static KeyboardLayout Load(CultureInfo culture)
		{
			return new KeyboardLayout(culture);
		}

		public void Activate() {
			ActivateKeyboardLayout(handle, 0x100);
		}
	}
}
