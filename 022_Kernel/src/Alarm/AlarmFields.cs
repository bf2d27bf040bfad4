using System;

namespace Kernel.Alarm
{
    /// <summary>
    /// Kind of an alarm, one bit a kind so that sets of kinds can be tested with
    /// AlarmUtils.IsChecked. The other names are spellings of the same kinds used by the code.
    /// </summary>
    [Flags]
    public enum AlarmFields
    {
        None = 0,
        HiHi = 1,
        Hi = 2,
        Lo = 4,
        LoLo = 8,
        Deviation = 16,
        Freeze = 32,
        WatchDog = 64,
        AlarmTrue = 128,
        AlarmFalse = 256,
        Enumeration = 512,

        LimitHiHi = HiHi,
        Hihi = HiHi,
        HIHI = HiHi,
        LimitHi = Hi,
        LimitLo = Lo,
        LimitLoLo = LoLo,
        Lolo = LoLo,
        LOLO = LoLo,
        Frozen = Freeze,
        Watchdog = WatchDog,
        True = AlarmTrue,
        BooleanTrue = AlarmTrue,
        False = AlarmFalse,
        BooleanFalse = AlarmFalse,
        BoolFalse = AlarmFalse,
        ENUMERATION = Enumeration,

        Limit = HiHi | Hi | Lo | LoLo,
        Bool = AlarmTrue | AlarmFalse,
    }
}
