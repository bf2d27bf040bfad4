/*
 * Treats two hotkeys as equal when their key and Alt, Ctrl and Shift modifier flags all match, for
 * use by hashed collections.
 */
using System.Collections.Generic;

namespace Graphics.Objects.Properties {
	public class HotKeyComparer : IEqualityComparer<GHotKeys> {
		public bool Equals(GHotKeys x, GHotKeys y) {
			if (x.HKKey == y.HKKey && x.HasAltMod == y.HasAltMod && x.HasCtrlMod == y.HasCtrlMod && x.HasShiftMod == y.HasShiftMod) { return true; }
			return false;
		}

		public int GetHashCode(GHotKeys obj) {
			// Sums the hashes of the same four fields Equals compares, so equal hotkeys always get
			// equal hash codes.
			return obj.HKKey.GetHashCode() + obj.HasAltMod.GetHashCode() + obj.HasCtrlMod.GetHashCode() + obj.HasShiftMod.GetHashCode();
		}
	}
}
