/*
 * Treats two GHotKeys as equal when their key and Alt, Ctrl and Shift flags all match, so hashed
 * collections can match hotkeys by key combination.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Graphics.Objects.Properties {
  public class HotKeyComparer : IEqualityComparer<GHotKeys> {
    public bool Equals(GHotKeys x, GHotKeys y) => x.HKKey == y.HKKey && x.HasAltMod == y.HasAltMod && x.HasCtrlMod == y.HasCtrlMod && x.HasShiftMod == y.HasShiftMod;
    /// <summary>
    /// Sums the same four field hashes Equals compares, so equal hotkeys always hash alike.
    /// </summary>
    public int GetHashCode(GHotKeys obj) => obj.HKKey.GetHashCode() + obj.HasAltMod.GetHashCode() + obj.HasCtrlMod.GetHashCode() + obj.HasShiftMod.GetHashCode();
  }
}
